/*
 * Builds and reads connection strings for a provider of Microsoft Excel file data, as a
 * DbConnectionStringBuilder with one typed property per option. Each property setter first writes
 * its backing field and then records the value through SetValue under the option's spaced display
 * name, so the typed field and the stored key/value entry change together. Reading
 * ConnectionString walks the stored keys, lowercases them, turns each value into invariant-culture
 * text and joins them through ConnectionStringBuilder, then appends any undocumented options.
 * Writing ConnectionString runs the text through ConnectionStringParser and hands the rebuilt
 * string to the base class. The attributes on each property supply property-grid metadata:
 * category, display name, description, default, candidate values and editors.
 */
using EvdeFen.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing.Design;
using System.Globalization;

namespace ZenraRa {
  [System.ComponentModel.DefaultProperty("AuthScheme")]
  [System.ComponentModel.TypeConverterAttribute(typeof(ExcelConnectionStringBuilderPropertySorter))]
  public partial class ExcelConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {
    /// <summary>
    /// Backing fields, one per typed property below, and each getter returns its field directly.
    /// Strings start as null, bools as false and ints as 0 whatever the DefaultValue attributes
    /// say, because DefaultValue only informs designers and serialization and never assigns a value
    /// itself.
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
    private int _BatchSize;
    private string _BrowsableSchemas;
    private bool _BufferChanges;
    private string _CacheConnection;
    private string _CacheDriver;
    private string _CacheLocation;
    private bool _CacheMetadata;
    private string _CacheProvider;
    private int _CacheTolerance;
    private string _CallbackURL;
    private string _Charset;
    private string _ClientCulture;
    private string _ConnectionType;
    private string _Culture;
    private string _CustomHeaders;
    private string _CustomUrlParams;
    private string _DefaultDomain;
    private string _DefineTables;
    private string _EmptyValueMode;
    private bool _EnableForeignKeyDetection;
    private bool _EnableOleDbCompatibility;
    private string _ExcelFile;
    private string _FirewallPassword;
    private int _FirewallPort;
    private string _FirewallServer;
    private string _FirewallType;
    private string _FirewallUser;
    private bool _HasCrossSheetReferences;
    private string _Header;
    private bool _IgnoreCalcError;
    private bool _IncludeCustomNames;
    private bool _IncludeDropboxTeamResources;
    private bool _IncludeDualTable;
    private string _InitiateOAuth;
    private string _KerberosKDC;
    private string _KerberosKeytabFile;
    private string _KerberosRealm;
    private string _KerberosServiceKDC;
    private string _KerberosServiceRealm;
    private string _KerberosSPN;
    private string _KerberosTicketCache;
    private int _LimitKeySize;
    private string _Location;
    private string _Logfile;
    private string _LogModules;
    private bool _MapBigintToVarchar;
    private bool _MapToInt;
    private string _MapToLongVarchar;
    private bool _MapToWVarchar;
    private int _MaximumColumnSize;
    private int _MaxLogFileCount;
    private string _MaxLogFileSize;
    private int _MaxRows;
    private string _MFASerialNumber;
    private string _MFAToken;
    private string _NullValueMode;
    private string _NullValues;
    private string _OAuthAccessTokenURL;
    private string _OAuthAuthorizationURL;
    private string _OAuthClientId;
    private string _OAuthClientSecret;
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
    private string _OAuthRefreshTokenURL;
    private string _OAuthRequestTokenURL;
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
    private string _SQLDBMSName;
    private string _SSHAuthMode;
    private string _SSHClientCert;
    private string _SSHClientCertPassword;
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
    private bool _UpperCaseIdentifiers;
    private string _URI;
    private bool _UseFastInsert;
    private string _User;
    private string _UserDefinedViews;
    private bool _UseVirtualHosting;
    private string _Verbosity;
    private string _Views;

    /// <summary>
    /// Extra options that have no typed property. The ConnectionString getter looks them up by
    /// lowercased name, so an entry is written out only if this dictionary matches that lowercase
    /// form.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Names of the undocumented options, in the order they are appended to the connection string;
    /// a name listed here is written only when UndocumentedProperties also holds a value for it.
    /// </summary>
    private System.Collections.Generic.List<string> _providerUndocumentedPropertyList;

    /// <summary>
    /// Chains to the string constructor with an empty string, which ends in the null-or-empty
    /// branch of the ConnectionString setter, so a new builder holds no keys.
    /// </summary>
    public ExcelConnectionStringBuilder() : this("") {
    }

    private ReadOnlyCollection<string> _validKeyWords = null;

    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
    /// <summary>
    /// Clear() runs before the connection string is applied, so the instance holds nothing except
    /// the pairs parsed from connString; a null or empty connString leaves it in that cleared
    /// state.
    /// </summary>
    public ExcelConnectionStringBuilder(string connString) {
      Clear();
      ConnectionString = connString;
    }

    /// <summary>
    /// Declared without override, so this hides the base property: code holding the object as a
    /// DbConnectionStringBuilder reaches base.ConnectionString and skips both the rebuilding in the
    /// getter and the parsing in the setter below.
    /// </summary>
    public string ConnectionString {
      get {
        ConnectionStringBuilder builder = new ConnectionStringBuilder();

        // Emits documented options first, in the order the base Keys collection yields them; a key
        // is skipped unless ShouldSerialize accepts it and TryGetValue finds it. Example: after
        // AuthScheme = "OAuth", the stored key "Auth Scheme" becomes the part ("auth scheme",
        // "OAuth").
        foreach (var key in this.Keys) {
          // The same lowercased name is used for ShouldSerialize, TryGetValue, the indexer and the
          // emitted key, so every documented key in the output is lowercase, for example "cache
          // tolerance".
          string lowKey = ((string)key).ToLowerInvariant();

          if (this.ShouldSerialize(lowKey)) {
            object value;
            if (this.TryGetValue(lowKey, out value)) {
              // A null value stays null, and anything else is converted with the invariant
              // culture, so typed values give the same text on every machine: bool true becomes
              // "True" and int 600 becomes "600".
              builder.AddConnectionStringPart(lowKey, this[lowKey] == null ? null : Convert.ToString(this[lowKey], CultureInfo.InvariantCulture));
            }
          }
        }

        // Undocumented options always come after the documented ones and follow the list's order,
        // not the dictionary's order.
        foreach (string s in this.ProviderUndocumentedPropertyList) {
          string lowKey = s.ToLowerInvariant();

          if (this.UndocumentedProperties.ContainsKey(lowKey)) {
            builder.AddConnectionStringPart(lowKey, this.UndocumentedProperties[lowKey]);
          }
        }

        return builder.ToString();
      }


      set {
        // Null or empty goes straight to the base setter, which empties the builder of all keys.
        if (string.IsNullOrEmpty(value)) {
          base.ConnectionString = value;
        } else {
          // Non-empty text is read pair by pair and rebuilt into a fresh ConnectionStringBuilder,
          // so the base class only ever parses text that ConnectionStringBuilder has produced.
          ConnectionStringParser parser = new ConnectionStringParser(value);
          ConnectionStringBuilder definedBuilder = new ConnectionStringBuilder();
          ConnectionStringPart pair;

          // ReadNext returns null once the input is used up, and that ends the loop; each pair is
          // added in the order it appears in the input.
          while ((pair = parser.ReadNext()) != null) {
            definedBuilder.AddConnectionStringPart(pair.Key, pair.Value);
          }

          // The base setter parses the rebuilt string into its own key/value store; that store is
          // what the getter above walks.
          base.ConnectionString = definedBuilder.ToString();
        }
      }
    }

    /// <summary>
    /// Same pattern as every property here: the getter returns the field, and the setter writes the
    /// field and then the stored entry keyed by the display name.
    /// </summary>
    [Category("Authentication")]
    [DisplayName("Access Key")]
    [Description("Your  account access key. This value is accessible from your security credentials page.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string AccessKey {
      get {
        return _AccessKey;
      }
      set {
        _AccessKey = value;
        // The key passed to SetValue is the spaced display name, not the property name, so a
        // connection string written back by the getter carries it as "access key".
        SetValue("Access Key", value);
      }
    }

    /// <summary>
    /// The bool reaches SetValue boxed, and the ConnectionString getter writes it as "True" or
    /// "False". The DefaultValue of true does not set _AllowFormula, which starts as false.
    /// </summary>
    [Category("Data")]
    [DisplayName("Allow Formula")]
    [Description("Whether or not to treat values starting with an equals (=) sign as formulas during inserts and updates.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    public bool AllowFormula {
      get {
        return _AllowFormula;
      }
      set {
        _AllowFormula = value;
        SetValue("Allow Formula", value);
      }
    }

    /// <summary>
    /// Held only as text; nothing in this class checks it against AuthToken or AuthScheme.
    /// </summary>
    [Category("OAuth")]
    [DisplayName("Auth Key")]
    [Description("The authentication secret used to request and obtain the OAuth Access Token.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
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
    /// The class-level DefaultProperty attribute names this property. CandidateValue carries every
    /// allowed scheme as one comma-separated string for ExcelConnectionStringBuilderConverter; the
    /// setter itself accepts any string, including one outside that list.
    /// </summary>
    [TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
    [Category("Authentication")]
    [CandidateValue("None,AwsRootKeys,Negotiate,AwsEC2Roles,Digest,OAuthJWT,AwsIAMRoles,Azure,ADFS,Okta,PingFederate,AwsMFA,AwsTempCredentials,AwsCredentialsFile,AzureAD,AzureMSI,AzureServicePrincipal,HMAC,OAuth,Basic,OneLogin,SFTP")]
    [DisplayName("Auth Scheme")]
    [Description("The type of authentication to use when connecting to remote services.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("None")]
    public string AuthScheme {
      get {
        return _AuthScheme;
      }
      set {
        _AuthScheme = value;
        SetValue("Auth Scheme", value);
      }
    }

    /// <summary>
    /// Stored and serialized like AuthKey, under the key "Auth Token".
    /// </summary>
    [Category("OAuth")]
    [DisplayName("Auth Token")]
    [Description("The authentication token used to request and obtain the OAuth Access Token.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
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
    /// Only the flag is stored. The CacheLocation, CacheConnection and CacheProvider options named
    /// in the description are separate properties, and this class does not check how they are
    /// combined.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Auto Cache")]
    [Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool AutoCache {
      get {
        return _AutoCache;
      }
      set {
        _AutoCache = value;
        SetValue("Auto Cache", value);
      }
    }

    /// <summary>
    /// Carries MyBrowsable, as AWSRegion, AWSRoleARN and AWSSecretKey do, while AWSPrincipalARN and
    /// AWSSessionToken in the same category do not.
    /// </summary>
    [Category("AWS Authentication")]
    [DisplayName("AWS Access Key")]
    [Description("Your AWS account access key. This value is accessible from your AWS security credentials page.")]
    [MyBrowsable]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string AWSAccessKey {
      get {
        return _AWSAccessKey;
      }
      set {
        _AWSAccessKey = value;
        SetValue("AWS Access Key", value);
      }
    }

    [Category("AWS Authentication")]
    [DisplayName("AWS Principal ARN")]
    [Description("The ARN of the SAML Identity provider in your AWS account.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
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
    /// Candidate values are single upper-case region words. The NORTHERNVIRGINIA default lives only
    /// in the attribute, so _AWSRegion stays null until something sets it.
    /// </summary>
    [Category("AWS Authentication")]
    [DisplayName("AWS Region")]
    [Description("The hosting region for your Amazon Web Services.")]
    [MyBrowsable]
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,STOCKHOLM,BAHRAIN,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST")]
    [TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
    [DefaultValue("NORTHERNVIRGINIA")]
    public string AWSRegion {
      get {
        return _AWSRegion;
      }
      set {
        _AWSRegion = value;
        SetValue("AWS Region", value);
      }
    }

    [Category("AWS Authentication")]
    [DisplayName("AWS Role ARN")]
    [Description("The Amazon Resource Name of the role to use when authenticating.")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    [DefaultValue("")]
    public string AWSRoleARN {
      get {
        return _AWSRoleARN;
      }
      set {
        _AWSRoleARN = value;
        SetValue("AWS Role ARN", value);
      }
    }

    [Category("AWS Authentication")]
    [MyBrowsable]
    [DisplayName("AWS Secret Key")]
    [Description("Your AWS account secret key. This value is accessible from your AWS security credentials page.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string AWSSecretKey {
      get {
        return _AWSSecretKey;
      }
      set {
        _AWSSecretKey = value;
        SetValue("AWS Secret Key", value);
      }
    }

    /// <summary>
    /// Stored under "AWS Session Token"; like the other credential strings it is written into the
    /// connection string returned by ConnectionString.
    /// </summary>
    [Category("AWS Authentication")]
    [DisplayName("AWS Session Token")]
    [Description("Your AWS session token.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string AWSSessionToken {
      get {
        return _AWSSessionToken;
      }
      set {
        _AWSSessionToken = value;
        SetValue("AWS Session Token", value);
      }
    }

    /// <summary>
    /// Azure credential options share the "Azure Authentication" category, and every one of them
    /// except AzureEnvironment carries MyBrowsable.
    /// </summary>
    [Category("Azure Authentication")]
    [DisplayName("Azure Access Key")]
    [Description("The storage key associated with your Microsoft Excel account.")]
    [MyBrowsable]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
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
    /// Offers four candidate environments through the same converter as AuthScheme, with "GLOBAL"
    /// as the declared default.
    /// </summary>
    [Category("Azure Authentication")]
    [DisplayName("Azure Environment")]
    [Description("The Azure Environment to use when establishing a connection.")]
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("GLOBAL,CHINA,USGOVT,USGOVTDOD")]
    [TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
    [DefaultValue("GLOBAL")]
    public string AzureEnvironment {
      get {
        return _AzureEnvironment;
      }
      set {
        _AzureEnvironment = value;
        SetValue("Azure Environment", value);
      }
    }

    [Category("Azure Authentication")]
    [DisplayName("Azure Shared Access Signature")]
    [Description("A shared access key signature that may be used for authentication.")]
    [MyBrowsable]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string AzureSharedAccessSignature {
      get {
        return _AzureSharedAccessSignature;
      }
      set {
        _AzureSharedAccessSignature = value;
        SetValue("Azure Shared Access Signature", value);
      }
    }

    [Category("Azure Authentication")]
    [DisplayName("Azure Storage Account")]
    [Description("The name of your Azure storage account.")]
    [MyBrowsable]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string AzureStorageAccount {
      get {
        return _AzureStorageAccount;
      }
      set {
        _AzureStorageAccount = value;
        SetValue("Azure Storage Account", value);
      }
    }

    [Category("Azure Authentication")]
    [DisplayName("Azure Tenant")]
    [Description("The Microsoft Online tenant being used to access data. If not specified, your default tentant will be used.")]
    [MyBrowsable]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string AzureTenant {
      get {
        return _AzureTenant;
      }
      set {
        _AzureTenant = value;
        SetValue("Azure Tenant", value);
      }
    }


    /// <summary>
    /// Category("") groups this option under an empty category name in a property grid, as it does
    /// for Charset, Culture and the other uncategorized options. A BatchSize of 0 is written out as
    /// "0".
    /// </summary>
    [Category("")]
    [DisplayName("Batch Size")]
    [Description("The maximum size of each batch operation to submit.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(0)]
    public int BatchSize {
      get {
        return _BatchSize;
      }
      set {
        _BatchSize = value;
        SetValue("Batch Size", value);
      }
    }

    /// <summary>
    /// The comma-separated schema list stays one string here; nothing in this class splits or
    /// checks it.
    /// </summary>
    [Category("Schema")]
    [DisplayName("Browsable Schemas")]
    [Description("This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string BrowsableSchemas {
      get {
        return _BrowsableSchemas;
      }
      set {
        _BrowsableSchemas = value;
        SetValue("Browsable Schemas", value);
      }
    }

    /// <summary>
    /// Declared default is true, but the field starts as false, like AllowFormula.
    /// </summary>
    [Category("Connection")]
    [DisplayName("Buffer Changes")]
    [Description("Indicates whether to hold changes to the data in memory until the connection is closed.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    public bool BufferChanges {
      get {
        return _BufferChanges;
      }
      set {
        _BufferChanges = value;
        SetValue("Buffer Changes", value);
      }
    }

    /// <summary>
    /// Its pairing with CacheProvider, and the way the two override CacheLocation, are not enforced
    /// by this class; each property is stored on its own.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Connection")]
    [Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string CacheConnection {
      get {
        return _CacheConnection;
      }
      set {
        _CacheConnection = value;
        SetValue("Cache Connection", value);
      }
    }

    [Category("Caching")]
    [DisplayName("Cache Driver")]
    [Description("The database driver used to cache data.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string CacheDriver {
      get {
        return _CacheDriver;
      }
      set {
        _CacheDriver = value;
        SetValue("Cache Driver", value);
      }
    }

    /// <summary>
    /// FolderSelector is the editor a property grid opens for this value. The %APPDATA% text in the
    /// default is a literal string and is not expanded here.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Location")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("%APPDATA%\\EvdeFen\\Excel Data Provider")]
    public string CacheLocation {
      get {
        return _CacheLocation;
      }
      set {
        _CacheLocation = value;
        SetValue("Cache Location", value);
      }
    }

    [Category("Caching")]
    [DisplayName("Cache Metadata")]
    [Description("This property determines whether or not to cache the table metadata to a file store.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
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
    [DisplayName("Cache Provider")]
    [Description("The name of the provider to be used to cache data.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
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
    /// Serialized as invariant integer text, so the declared default of 600 seconds would appear as
    /// "600".
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Tolerance")]
    [Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(600)]
    public int CacheTolerance {
      get {
        return _CacheTolerance;
      }
      set {
        _CacheTolerance = value;
        SetValue("Cache Tolerance", value);
      }
    }

    [Category("OAuth")]
    [DisplayName("Callback URL")]
    [Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string CallbackURL {
      get {
        return _CallbackURL;
      }
      set {
        _CallbackURL = value;
        SetValue("Callback URL", value);
      }
    }

    /// <summary>
    /// Any string is accepted; no encoding lookup happens when the value is set.
    /// </summary>
    [Category("")]
    [DisplayName("Charset")]
    [Description("Specifies the session character set for encoding and decoding character data transferred to and from the Microsoft Excel file. The default value is UTF-8.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("UTF-8")]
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
    [DisplayName("Client Culture")]
    [Description("This property can be used to specify the format of data (e.g., currency values) that is accepted by the client application.  This property can be used when the client application does not support the machine's culture settings. For example, Microsoft Access requires 'en-US'.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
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
    /// Some candidate values contain spaces, such as "Amazon S3" and "Azure Data Lake Storage Gen2
    /// SSL", so the list is split only on commas and a candidate can never contain a comma.
    /// </summary>
    [Category("Connection")]
    [DisplayName("Connection Type")]
    [Description("The type of connection to use.")]
    [CandidateValue("Auto,Local,Amazon S3,Azure Blob Storage,Azure Data Lake Storage Gen1,Azure Data Lake Storage Gen2,Azure Data Lake Storage Gen2 SSL,Azure Files,Box,Dropbox,FTP,FTPS,Google Cloud Storage,Google Drive,HDFS,HDFS Secure,HTTP,HTTPS,IBM Object Storage Source,OneDrive,Oracle Cloud Storage,SFTP,Sharepoint REST,Sharepoint SOAP,Wasabi")]
    [TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("Auto")]
    public string ConnectionType {
      get {
        return _ConnectionType;
      }
      set {
        _ConnectionType = value;
        SetValue("Connection Type", value);
      }
    }

    /// <summary>
    /// Stored as plain text with no CultureInfo validation here, so a value like "de-DE" is
    /// checked, if at all, by whatever consumes the connection string.
    /// </summary>
    [Category("")]
    [DisplayName("Culture")]
    [Description("This setting can be used to specify culture settings that determine how the provider interprets certain data types that are passed into the provider. For example, setting Culture='de-DE' will output German formats even on an American machine.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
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
    /// The MultilineStringEditor lets a property grid enter several header lines, and the whole
    /// value is stored as one string under "Custom Headers".
    /// </summary>
    [Category("")]
    [DisplayName("Custom Headers")]
    [Description("Other headers as determined by the user (optional).")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string CustomHeaders {
      get {
        return _CustomHeaders;
      }
      set {
        _CustomHeaders = value;
        SetValue("Custom Headers", value);
      }
    }

    [Category("")]
    [DisplayName("Custom Url Params")]
    [Description("The custom query string to be included in the request.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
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
    /// Stored under "Default Domain" like every other string option, and uses no editor or
    /// converter.
    /// </summary>
    [Category("")]
    [DisplayName("Default Domain")]
    [Description("This property is used for the Oracle Database Gateway for ODBC.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string DefaultDomain {
      get {
        return _DefaultDomain;
      }
      set {
        _DefaultDomain = value;
        SetValue("Default Domain", value);
      }
    }

    /// <summary>
    /// The range-to-table mapping is kept as a single string and is not parsed here.
    /// </summary>
    [Category("Connection")]
    [DisplayName("Define Tables")]
    [Description("Map Excel ranges to table names.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string DefineTables {
      get {
        return _DefineTables;
      }
      set {
        _DefineTables = value;
        SetValue("Define Tables", value);
      }
    }

    /// <summary>
    /// Only "ReadAsEmpty" and "ReadAsNull" are offered as candidates, but the setter stores
    /// whatever string it is given.
    /// </summary>
    [Category("Data")]
    [DisplayName("Empty Value Mode")]
    [Description("Indicates whether to read the empty values as empty or as null.")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
    [CandidateValue("ReadAsEmpty,ReadAsNull")]
    [DefaultValue("ReadAsEmpty")]
    public string EmptyValueMode {
      get {
        return _EmptyValueMode;
      }
      set {
        _EmptyValueMode = value;
        SetValue("Empty Value Mode", value);
      }
    }

    /// <summary>
    /// Serialized as "True" or "False" under the key "enable foreign key detection".
    /// </summary>
    [Category("")]
    [DisplayName("Enable Foreign Key Detection")]
    [Description("Whether to detect the foreign keys in ODBC.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool EnableForeignKeyDetection {
      get {
        return _EnableForeignKeyDetection;
      }
      set {
        _EnableForeignKeyDetection = value;
        SetValue("Enable Foreign Key Detection", value);
      }
    }

    /// <summary>
    /// Its display name is split into "Ole Db", so this option's stored key is "Enable Ole Db
    /// Compatibility" and the getter writes it as "enable ole db compatibility".
    /// </summary>
    [Category("Data")]
    [DisplayName("Enable Ole Db Compatibility")]
    [Description("Indicates whether to read the data with the same behavior as the Microsoft OleDB driver.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool EnableOleDbCompatibility {
      get {
        return _EnableOleDbCompatibility;
      }
      set {
        _EnableOleDbCompatibility = value;
        SetValue("Enable Ole Db Compatibility", value);
      }
    }
  }
}
