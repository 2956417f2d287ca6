using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using AmazonS3Metadata;

namespace ZenraRa {
  /// <summary>
  /// The Amazon S3 ODBC Driver has the following connection properties.
  /// </summary>
  [TypeConverter(typeof(AmazonS3ConnectionStringBuilderPropertySorter))]
  [DefaultProperty("CustomURL")]
  public class AmazonS3ConnectionStringBuilder : DbConnectionStringBuilder {

    /// <summary>
    /// An empty string is passed on to the other constructor, which leaves every property at its
    /// default.
    /// </summary>
    public AmazonS3ConnectionStringBuilder() : this("") {
    }

    /// <summary>
    /// Clear runs first so that every backing field holds its default before the connection string
    /// is applied. Keys absent from the string then keep their defaults.
    /// </summary>
    public AmazonS3ConnectionStringBuilder(string connString) {
      Clear();
      ConnectionString = connString;
    }

    /// <summary>
    /// The scheme used for authentication. Accepted entries are: Auto, , AwsRootKeys , AwsIAMRoles , AwsEC2Roles , AwsMFA , ADFS, Okta, PingFederate , AwsCredentialsFile , AwsCognitoBasic , AwsCognitoSrp.
    /// </summary>
    /// <remarks>
    ///<para><b>Possible Values: </b></para>
    ///<para>Auto, AwsRootKeys, AwsIAMRoles, AwsEC2Roles, AwsMFA, AwsCredentialsFile, Okta, TemporaryCredentials, PingFederate, AwsCognitoBasic, AwsCognitoSrp</para>
    ///<para><b>Default Value: "Auto"</b></para>
    ///<para>The scheme used for authentication. Accepted entries are: Auto, <c>EvdeFen.ODBC.Core.AmazonS3+AuthSchemes.None</c>, <c>EvdeFen.ODBC.Core.AmazonS3+AuthSchemes.AwsRootKeys</c> , <c>EvdeFen.ODBC.Core.AmazonS3+AuthSchemes.AwsIAMRoles</c> , <c>EvdeFen.ODBC.Core.AmazonS3+AuthSchemes.AwsEC2Roles</c> , <c>EvdeFen.ODBC.Core.AmazonS3+AuthSchemes.AwsMFA</c> , <c>EvdeFen.ODBC.Core.AmazonS3+AuthSchemes.ADFS</c>, <c>EvdeFen.ODBC.Core.AmazonS3+AuthSchemes.Okta</c>, <c>EvdeFen.ODBC.Core.AmazonS3+AuthSchemes.PingFederate</c> , <c>EvdeFen.ODBC.Core.AmazonS3+AuthSchemes.AwsCredentialsFile</c> , <c>EvdeFen.ODBC.Core.AmazonS3+AuthSchemes.AwsCognitoBasic</c> , <c>EvdeFen.ODBC.Core.AmazonS3+AuthSchemes.AwsCognitoSrp</c>.</para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("Auth Scheme")]
    [DescriptionAttribute("The scheme used for authentication. Accepted entries are: Auto, , AwsRootKeys , AwsIAMRoles , AwsEC2Roles , AwsMFA , ADFS, Okta, PingFederate , AwsCredentialsFile , AwsCognitoBasic , AwsCognitoSrp.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("Auto")]
    [TypeConverterAttribute(typeof(AmazonS3ConnectionStringBuilderConverter))]
    [CandidateValueAttribute("Auto,ADFS,AwsRootKeys,AwsIAMRoles,AwsEC2Roles,AwsMFA,AwsCredentialsFile,Okta,TemporaryCredentials,PingFederate,AwsCognitoBasic,AwsCognitoSrp")]
    public String AuthScheme {
      get { return _AuthScheme; }
      set {
        _AuthScheme = value;
        SetValue("Auth Scheme", value);
      }
    }
    String _AuthScheme;

    /// <summary>
    /// Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: False</b></para>
    ///<para>If AutoCache is <c>true</c>, each query (SELECT statement) is cached in the database specified by the CacheConnection and CacheProvider properties. Otherwise, each query executed by the connection will pull from the results cached in the CacheConnection database. If the database specified in CacheConnection doesn't exist, it will be created.</para>
    ///</remarks>
    [CategoryAttribute("Caching")]
    [DisplayName("Auto Cache")]
    [DescriptionAttribute("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool AutoCache {
      get { return _AutoCache; }
      set {
        _AutoCache = value;
        SetValue("Auto Cache", value);
      }
    }
    bool _AutoCache;

    /// <summary>
    /// Your AWS account access key. This value is accessible from your AWS security credentials page.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>Your AWS Account access key. This value is accessible from your <a href="https://aws-portal.amazon.com/gp/aws/securityCredentials">AWS security credentials page</a></para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("AWS Access Key")]
    [DescriptionAttribute("Your AWS account access key. This value is accessible from your AWS security credentials page.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    [MyBrowsable]
    public String AWSAccessKey {
      get { return _AWSAccessKey; }
      set {
        _AWSAccessKey = value;
        SetValue("AWS Access Key", value);
      }
    }
    String _AWSAccessKey;

    /// <summary>
    /// The hosting region for AWS Cognito.
    /// </summary>
    /// <remarks>
    ///<para><b>Possible Values: </b></para>
    ///<para>OHIO, NORTHERNVIRGINIA, NORTHERNCALIFORNIA, OREGON, CAPETOWN, HONGKONG, MUMBAI, OSAKA, SEOUL, SINGAPORE, SYDNEY, TOKYO, CENTRAL, BEIJING, NINGXIA, FRANKFURT, IRELAND, LONDON, MILAN, PARIS, STOCKHOLM, BAHRAIN, SAOPAULO, GOVCLOUDEAST, GOVCLOUDWEST</para>
    ///<para><b>Default Value: "NORTHERNVIRGINIA"</b></para>
    ///<para>The Cognito region for your application pool. Accepted entries are: OHIO NORTHERNVIRGINIA NORTHERNCALIFORNIA OREGON CAPETOWN HONGKONG MUMBAI OSAKA SEOUL SINGAPORE SYDNEY TOKYO CENTRAL BEIJING NINGXIA FRANKFURT IRELAND LONDON MILAN PARIS STOCKHOLM BAHRAIN SAOPAULO GOVCLOUDEAST GOVCLOUDWEST</para>
    ///<para>If this property is not set, the us-east-1 region will be used. Specify the region corresponding to your AWS account.</para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("AWS Cognito Region")]
    [DescriptionAttribute("The hosting region for AWS Cognito.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [TypeConverterAttribute(typeof(AmazonS3ConnectionStringBuilderConverter))]
    [DefaultValue("NORTHERNVIRGINIA")]
    [CandidateValueAttribute("OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,STOCKHOLM,BAHRAIN,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST")]
    public String AWSCognitoRegion {
      get { return _AWSCognitoRegion; }
      set {
        _AWSCognitoRegion = value;
        SetValue("AWS Cognito Region", value);
      }
    }
    String _AWSCognitoRegion;

    /// <summary>
    /// A unique identifier that might be required when you assume a role in another account.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>If the administrator of the account to which the role belongs provided you with an external ID, supply it in connecting. The external Id prevents the confused deputy problem.</para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("AWS External Id")]
    [DescriptionAttribute("A unique identifier that might be required when you assume a role in another account.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    [MyBrowsable]
    public String AWSExternalId {
      get { return _AWSExternalId; }
      set {
        _AWSExternalId = value;
        SetValue("AWS External Id", value);
      }
    }
    String _AWSExternalId;

    /// <summary>
    /// The Identity Pool Id.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>A user may create one or more identity pool ids in their AWS account using Cognito management console.</para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("AWS Identity Pool Id")]
    [DescriptionAttribute("The Identity Pool Id.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String AWSIdentityPoolId {
      get { return _AWSIdentityPoolId; }
      set {
        _AWSIdentityPoolId = value;
        SetValue("AWS Identity Pool Id", value);
      }
    }
    String _AWSIdentityPoolId;

    /// <summary>
    /// The ARN of the SAML Identity provider in your AWS account.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>If the administrator of the account to which the role belongs provided you with the ARN of an identity provider, supply it in connecting. The identity provider is an entity in IAM that describes an external identity provider service that supports the SAML 2.0.</para>
    ///<para></para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("AWS Principal ARN")]
    [DescriptionAttribute("The ARN of the SAML Identity provider in your AWS account.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String AWSPrincipalARN {
      get { return _AWSPrincipalARN; }
      set {
        _AWSPrincipalARN = value;
        SetValue("AWS Principal ARN", value);
      }
    }
    String _AWSPrincipalARN;

    /// <summary>
    /// The hosting region for your Amazon Web Services.
    /// </summary>
    /// <remarks>
    ///<para><b>Possible Values: </b></para>
    ///<para>OHIO, NORTHERNVIRGINIA, NORTHERNCALIFORNIA, OREGON, CAPETOWN, HONGKONG, JAKARTA, MUMBAI, OSAKA, SEOUL, SINGAPORE, SYDNEY, TOKYO, CENTRAL, BEIJING, NINGXIA, FRANKFURT, IRELAND, LONDON, MILAN, PARIS, STOCKHOLM, ZURICH, BAHRAIN, UAE, SAOPAULO, GOVCLOUDEAST, GOVCLOUDWEST</para>
    ///<para><b>Default Value: "NORTHERNVIRGINIA"</b></para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("AWS Region")]
    [DescriptionAttribute("The hosting region for your Amazon Web Services.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [TypeConverterAttribute(typeof(AmazonS3ConnectionStringBuilderConverter))]
    [DefaultValue("NORTHERNVIRGINIA")]
    [CandidateValueAttribute("OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,JAKARTA,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,STOCKHOLM,ZURICH,BAHRAIN,UAE,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST")]
    [MyBrowsable]
    public String AWSRegion {
      get { return _AWSRegion; }
      set {
        _AWSRegion = value;
        SetValue("AWS Region", value);
      }
    }
    String _AWSRegion;

    /// <summary>
    /// The Amazon Resource Name of the role to use when authenticating.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>If the administrator of the account to which the role belongs provided you with an ARN for a role, supply the string in this field in connecting. The role ARN looks something like: arn:aws:iam::123456789012:role/example-role-name.</para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("AWS Role ARN")]
    [DescriptionAttribute("The Amazon Resource Name of the role to use when authenticating.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    [MyBrowsable]
    public String AWSRoleARN {
      get { return _AWSRoleARN; }
      set {
        _AWSRoleARN = value;
        SetValue("AWS Role ARN", value);
      }
    }
    String _AWSRoleARN;

    /// <summary>
    /// Your AWS account secret key. This value is accessible from your AWS security credentials page.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>Your AWS Account secret key. This value is accessible from your <a href="https://aws-portal.amazon.com/gp/aws/securityCredentials">AWS security credentials page</a></para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("AWS Secret Key")]
    [DescriptionAttribute("Your AWS account secret key. This value is accessible from your AWS security credentials page.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    [MyBrowsable]
    public String AWSSecretKey {
      get { return _AWSSecretKey; }
      set {
        _AWSSecretKey = value;
        SetValue("AWS Secret Key", value);
      }
    }
    String _AWSSecretKey;

    /// <summary>
    /// Your AWS session token.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>This field is used only for authentication schemes that return a session token, such as temporary credentials.</para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("AWS Session Token")]
    [DescriptionAttribute("Your AWS session token.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String AWSSessionToken {
      get { return _AWSSessionToken; }
      set {
        _AWSSessionToken = value;
        SetValue("AWS Session Token", value);
      }
    }
    String _AWSSessionToken;

    /// <summary>
    /// The User Pool Client App Id.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>A user may create one or more User pool client's App Ids (AWS application clients) in their AWS account using Cognito management console.</para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("AWS User Pool Client App Id")]
    [DescriptionAttribute("The User Pool Client App Id.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String AWSUserPoolClientAppId {
      get { return _AWSUserPoolClientAppId; }
      set {
        _AWSUserPoolClientAppId = value;
        SetValue("AWS User Pool Client App Id", value);
      }
    }
    String _AWSUserPoolClientAppId;

    /// <summary>
    /// Optional. The User Pool Client App Secret.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>A user may create one or more User pool client's App secrets (AWS application clients) in their AWS account using Cognito management console.</para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("AWS User Pool Client App Secret")]
    [DescriptionAttribute("Optional. The User Pool Client App Secret.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String AWSUserPoolClientAppSecret {
      get { return _AWSUserPoolClientAppSecret; }
      set {
        _AWSUserPoolClientAppSecret = value;
        SetValue("AWS User Pool Client App Secret", value);
      }
    }
    String _AWSUserPoolClientAppSecret;

    /// <summary>
    /// The User Pool Id.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>A user may create one or more User pool ids in their AWS account using Cognito management console.</para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("AWS User Pool Id")]
    [DescriptionAttribute("The User Pool Id.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String AWSUserPoolId {
      get { return _AWSUserPoolId; }
      set {
        _AWSUserPoolId = value;
        SetValue("AWS User Pool Id", value);
      }
    }
    String _AWSUserPoolId;

    /// <summary>
    /// This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>You can configure the driver to return only a subset of all available tables by setting this property.  This property accepts a list of comma-separated schemas. If this property is set, the driver will report a non-empty list of objects for the specified schemas.</para>
    ///</remarks>
    [CategoryAttribute("Schema")]
    [DisplayName("Browsable Schemas")]
    [DescriptionAttribute("This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String BrowsableSchemas {
      get { return _BrowsableSchemas; }
      set {
        _BrowsableSchemas = value;
        SetValue("Browsable Schemas", value);
      }
    }
    String _BrowsableSchemas;

    /// <summary>
    /// The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>This connection string has the following format if you're using the SQLite database: Data Source=C:/path/to/your/cachedfile.db; Cache=Shared; Journal Mode=WAL; If the file doesn't exist, a new database will be created for caching purposes.</para>
    ///<para>Be sure to set CacheProvider to the name of the provider you wish to cache the data to in addition to CacheConnection. If CacheConnection is set but CacheProvider is not, the data will be cached in CacheLocation.</para>
    ///</remarks>
    [CategoryAttribute("Caching")]
    [DisplayName("Cache Connection")]
    [DescriptionAttribute("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String CacheConnection {
      get { return _CacheConnection; }
      set {
        _CacheConnection = value;
        SetValue("Cache Connection", value);
      }
    }
    String _CacheConnection;

    /// <summary>
    /// Specifies the path to the cache when caching to a file.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: "%APPDATA%\CData\AmazonS3 Data Provider"</b></para>
    ///<para>The string may contain <a href='https://docs.microsoft.com/en-us/dotnet/standard/base-types/composite-formatting'>variables</a> as part of the path, e.g. C:\{Directory(100)}\CachedTable.txt.</para>
    ///</remarks>
    [CategoryAttribute("Caching")]
    [DisplayName("Cache Location")]
    [DescriptionAttribute("Specifies the path to the cache when caching to a file.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("%APPDATA%\\EvdeFen\\AmazonS3 Data Provider")]
    [EditorAttribute(typeof(FolderSelector), typeof(UITypeEditor))]
    public String CacheLocation {
      get { return _CacheLocation; }
      set {
        _CacheLocation = value;
        SetValue("Cache Location", value);
      }
    }
    String _CacheLocation;

    /// <summary>
    /// This property determines whether or not to cache the table metadata to a file store.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: False</b></para>
    ///<para>Requires a valid CacheLocation to be set that points to the file where the metadata should be cached.</para>
    ///</remarks>
    [CategoryAttribute("Caching")]
    [DisplayName("Cache Metadata")]
    [DescriptionAttribute("This property determines whether or not to cache the table metadata to a file store.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool CacheMetadata {
      get { return _CacheMetadata; }
      set {
        _CacheMetadata = value;
        SetValue("Cache Metadata", value);
      }
    }
    bool _CacheMetadata;

    /// <summary>
    /// The name of the provider to be used to cache data.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>Be sure to set CacheConnection to the connection string for the database you wish to cache the data to in addition to CacheProvider . If CacheProvider is set but CacheConnection is not, the data will be cached to CacheLocation.</para>
    ///</remarks>
    [CategoryAttribute("Caching")]
    [DisplayName("Cache Provider")]
    [DescriptionAttribute("The name of the provider to be used to cache data.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String CacheProvider {
      get { return _CacheProvider; }
      set {
        _CacheProvider = value;
        SetValue("Cache Provider", value);
      }
    }
    String _CacheProvider;

    /// <summary>
    /// The tolerance for stale data in the cache specified in seconds when using AutoCache .
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: 600</b></para>
    ///<para>If AutoCache is set, subsequent requests for the same data pull from the cache if it is within the specified tolerance. If the data in the cache is older than the CacheTolerance property dictates, new data is retrieved from the data source and stored in the cache.</para>
    ///</remarks>
    [CategoryAttribute("Caching")]
    [DisplayName("Cache Tolerance")]
    [DescriptionAttribute("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue(600)]
    public int CacheTolerance {
      get { return _CacheTolerance; }
      set {
        _CacheTolerance = value;
        SetValue("Cache Tolerance", value);
      }
    }
    int _CacheTolerance;

    /// <summary>
    /// Automatically create the destination folder during execution of DownloadObjects Stored Procedure.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: False</b></para>
    ///<para>CreateFoldersOnDownload must be set to true in order to automatically create the folders required for downloading to the specified path.</para>
    ///</remarks>
    [CategoryAttribute("")]
    [DisplayName("Create Folders On Download")]
    [DescriptionAttribute("Automatically create the destination folder during execution of DownloadObjects Stored Procedure.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool CreateFoldersOnDownload {
      get { return _CreateFoldersOnDownload; }
      set {
        _CreateFoldersOnDownload = value;
        SetValue("Create Folders On Download", value);
      }
    }
    bool _CreateFoldersOnDownload;

    /// <summary>
    /// The location of the settings file where MFA credentials are saved.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: "%APPDATA%\CData\AmazonS3 Data Provider\CredentialsFile.txt"</b></para>
    ///<para>The default location is %AppData%\CData\AmazonS3 Data Provider\CredentialsFile.txt.</para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("Credentials Location")]
    [DescriptionAttribute("The location of the settings file where MFA credentials are saved.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("%APPDATA%\\EvdeFen\\AmazonS3 Data Provider\\CredentialsFile.txt")]
    [EditorAttribute(typeof(FileSelector), typeof(UITypeEditor))]
    public String CredentialsLocation {
      get { return _CredentialsLocation; }
      set {
        _CredentialsLocation = value;
        SetValue("Credentials Location", value);
      }
    }
    String _CredentialsLocation;

    /// <summary>
    /// The custom URL to the S3 based service.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>Specify this URL if the S3 based service has a different URL from the 'amazonaws.com'. Make sure to specify the full URL. For example: CustomURL=http://127.0.0.1:9000. Please note that in a custom S3 based service, views other than Buckets and Objects might not be supported to work with or might need to be configured on the custom service itself.</para>
    ///</remarks>
    [CategoryAttribute("Connection")]
    [DisplayName("Custom URL")]
    [DescriptionAttribute("The custom URL to the S3 based service. Specify this URL if the S3 based service has a different URL from the 'amazonaws.com'. Make sure to specify the full URL. For example: CustomURL=http://127.0.0.1:9000. Please note that in a custom S3 based service, views other than Buckets and Objects might not be supported to work with or might need to be configured on the custom service itself.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String CustomURL {
      get { return _CustomURL; }
      set {
        _CustomURL = value;
        SetValue("Custom URL", value);
      }
    }
    String _CustomURL;

    /// <summary>
    /// Determines if the local file path in DownloadObjects Stored Procedure should be encoded.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: True</b></para>
    ///<para>Determines if the local file path in DownloadObjects should be encoded. If this property is set to False, the local file path should only contain ASCII characters.</para>
    ///</remarks>
    [CategoryAttribute("")]
    [DisplayName("Encode Filename")]
    [DescriptionAttribute("Determines if the local file path in DownloadObjects Stored Procedure should be encoded.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue(true)]
    public bool EncodeFilename {
      get { return _EncodeFilename; }
      set {
        _EncodeFilename = value;
        SetValue("Encode Filename", value);
      }
    }
    bool _EncodeFilename;

    /// <summary>
    /// A password used to authenticate to a proxy-based firewall.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>This property specifies a password value for a specific firewall type. The firewall type is defined by the FirewallType property. If the FirewallType property is set, this property is required. FirewallType is set to TUNNEL, SOCKS4, or SOCKS5. In this case, the user needs to provide values for both FirewallUser and FirewallPassword.</para>
    ///</remarks>
    [CategoryAttribute("Firewall")]
    [DisplayName("Firewall Password")]
    [DescriptionAttribute("A password used to authenticate to a proxy-based firewall.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    public String FirewallPassword {
      get { return _FirewallPassword; }
      set {
        _FirewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }
    String _FirewallPassword;

    /// <summary>
    /// The TCP port for a proxy-based firewall.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: 0</b></para>
    ///<para>This property specifies a TCP port for a specific firewall type. The firewall type is defined by the FirewallType property. If FirewallType is set, this property is required. FirewallType is set to TUNNEL, SOCKS4, or SOCKS5.</para>
    ///</remarks>
    [CategoryAttribute("Firewall")]
    [DisplayName("Firewall Port")]
    [DescriptionAttribute("The TCP port for a proxy-based firewall.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue(0)]
    public int FirewallPort {
      get { return _FirewallPort; }
      set {
        _FirewallPort = value;
        SetValue("Firewall Port", value);
      }
    }
    int _FirewallPort;

    /// <summary>
    /// The name or IP address of a proxy-based firewall.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>This property specifies server values for a specific firewall type. The firewall type is defined by the FirewallType property. If FirewallType is set, this property is required. FirewallType is set to TUNNEL, SOCKS4, or SOCKS5.</para>
    ///</remarks>
    [CategoryAttribute("Firewall")]
    [DisplayName("Firewall Server")]
    [DescriptionAttribute("The name or IP address of a proxy-based firewall.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String FirewallServer {
      get { return _FirewallServer; }
      set {
        _FirewallServer = value;
        SetValue("Firewall Server", value);
      }
    }
    String _FirewallServer;

    /// <summary>
    /// The protocol used by a proxy-based firewall.
    /// </summary>
    /// <remarks>
    ///<para><b>Possible Values: </b></para>
    ///<para>NONE, TUNNEL, SOCKS4, SOCKS5</para>
    ///<para><b>Default Value: "NONE"</b></para>
    ///<para>Unless you set this property, no firewall is used.</para>
    ///<para></para>
    ///<para>When this property (FirewallType) is set to a setting other than NONE, you must set FirewallServer to the authenticating server and FirewallPort to the port of the server.</para>
    ///</remarks>
    [CategoryAttribute("Firewall")]
    [DisplayName("Firewall Type")]
    [DescriptionAttribute("The protocol used by a proxy-based firewall.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [TypeConverterAttribute(typeof(AmazonS3ConnectionStringBuilderConverter))]
    [DefaultValue("NONE")]
    [CandidateValueAttribute("NONE,TUNNEL,SOCKS4,SOCKS5")]
    public String FirewallType {
      get { return _FirewallType; }
      set {
        _FirewallType = value;
        SetValue("Firewall Type", value);
      }
    }
    String _FirewallType;

    /// <summary>
    /// The user name to use to authenticate with a proxy-based firewall.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>This property specifies a user value for a specific firewall type. The firewall type is defined by the FirewallType property. If FirewallType is set, this property is required. FirewallType is set to TUNNEL, SOCKS4, or SOCKS5.</para>
    ///</remarks>
    [CategoryAttribute("Firewall")]
    [DisplayName("Firewall User")]
    [DescriptionAttribute("The user name to use to authenticate with a proxy-based firewall.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String FirewallUser {
      get { return _FirewallUser; }
      set {
        _FirewallUser = value;
        SetValue("Firewall User", value);
      }
    }
    String _FirewallUser;

    /// <summary>
    /// A path to the directory that contains the schema files defining tables, views, and stored procedures.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: "%APPDATA%\CData\AmazonS3 Data Provider\Schema"</b></para>
    ///<para>Specify the full path of a read/write directory to use when generating and storing schema files: C:\MySchemaFiles, for instance in Windows or /home/MySchemaFiles in *nix.</para>
    ///</remarks>
    [CategoryAttribute("Schema")]
    [DisplayName("Location")]
    [DescriptionAttribute("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("%APPDATA%\\EvdeFen\\AmazonS3 Data Provider\\Schema")]
    [EditorAttribute(typeof(FolderSelector), typeof(UITypeEditor))]
    public String Location {
      get { return _Location; }
      set {
        _Location = value;
        SetValue("Location", value);
      }
    }
    String _Location;

    /// <summary>
    /// A filepath which designates the name and location of the log file.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>The name and location of the log file.</para>
    ///</remarks>
    [CategoryAttribute("Logging")]
    [DisplayName("Logfile")]
    [DescriptionAttribute("A filepath which designates the name and location of the log file.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [EditorAttribute(typeof(FileSelector), typeof(UITypeEditor))]
    [DefaultValue("")]
    public String Logfile {
      get { return _Logfile; }
      set {
        _Logfile = value;
        SetValue("Logfile", value);
      }
    }
    String _Logfile;

    /// <summary>
    /// Core modules to be included in the log file.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>Normally, it suffices to provide the 'All' value to this property.  Specific modules can also be specified as a comma-separated list if you wish to refine the log further.</para>
    ///<para></para>
    ///<para>This can also be set dynamically using RSBCommands: #CreateLog | logfile-path | append | connection | query | querydetail, where each module is separated by '|'.</para>
    ///</remarks>
    [CategoryAttribute("Logging")]
    [DisplayName("Log Modules")]
    [DescriptionAttribute("Core modules to be included in the log file.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String LogModules {
      get { return _LogModules; }
      set {
        _LogModules = value;
        SetValue("Log Modules", value);
      }
    }
    String _LogModules;

    /// <summary>
    /// The maximum column size.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: 16000</b></para>
    ///<para>The maximum column size. If this value is set, the driver truncates all the columns to the desired maximum column size.</para>
    ///</remarks>
    [CategoryAttribute("")]
    [DisplayName("Maximum Column Size")]
    [DescriptionAttribute("The maximum column size.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue(16000)]
    public int MaximumColumnSize {
      get { return _MaximumColumnSize; }
      set {
        _MaximumColumnSize = value;
        SetValue("Maximum Column Size", value);
      }
    }
    int _MaximumColumnSize;

    /// <summary>
    /// A string specifying the maximum file count of log files.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: "-1"</b></para>
    ///<para></para>
    ///<para>This interacts with <see cref="MaxLogFileSize"/>.  This property specifies the number of log files that are left around when log rollover happens. That is, when the log file reaches the threshold set by MaxLogFileSize, it is renamed with a numbered extension (lowest number is first non-existing number) and a new file is created to hold the newer log info.</para>
    ///<para></para>
    ///<para>This value constitutes the threshold for the number of log files that will be left around.  Default is -1; meaning files are left around forever.  Other values will mean that number of files are kept around; once MaxLogFileCount is exceeded, the oldest log file (that is, the file with the lowest extension number) is deleted.</para>
    ///</remarks>
    [CategoryAttribute("Logging")]
    [DisplayName("Max Log File Count")]
    [DescriptionAttribute("A string specifying the maximum file count of log files.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue(-1)]
    public int MaxLogFileCount {
      get { return _MaxLogFileCount; }
      set {
        _MaxLogFileCount = value;
        SetValue("Max Log File Count", value);
      }
    }
    int _MaxLogFileCount;

    /// <summary>
    /// A string specifying the maximum size in bytes for a log file (for example, 10 MB).
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: "100MB"</b></para>
    ///<para></para>
    ///<para>When the log file reaches the MaxLogFileSize  threshold, the file gets renamed to include a numbered extension, and a new log file is created to accept incoming new messages.  The numbering influences the renaming:  If RSBLog.txt is the original file, then renamed file will be RSBLog.txt.1 and the next file will be RSBLog.txt.2, and so on.</para>
    ///<para></para>
    ///<para>MaxLogFileSize interacts with MaxLogFileCount , which is the number of individual files that are generated in this manner. The purpose of these two properties is to control the retention of diagnostic message.</para>
    ///<para></para>
    ///<para>For example: If MaxLogFileCount  is set to 10, and  MaxLogFileSize is set to 100MB, then there will be at most 10 files of size 100MB each, resulting in up to 1GB of diagnostic info.  When the 11th file is generated, the 1st file gets deleted, and an 11th gets created.</para>
    ///<para></para>
    ///<para>The default value of MaxLogFileSize is 100Mb (that is, 100 megabytes).</para>
    ///</remarks>
    [CategoryAttribute("Logging")]
    [DisplayName("Max Log File Size")]
    [DescriptionAttribute("A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("100MB")]
    public String MaxLogFileSize {
      get { return _MaxLogFileSize; }
      set {
        _MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }
    String _MaxLogFileSize;

    /// <summary>
    /// Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: "-1"</b></para>
    ///<para>Use this property to limit the number of rows returned. This property is useful when a SELECT * query doesn't have a LIMIT clause.</para>
    ///<para></para>
    ///<para>When MaxRows is set to a positive value, then no more than the  MaxRows number of rows will be returned in a result set. The limit gets applied to all cases except when rows are being counted, or when rows are being aggregated or grouped by.  The limit also does not apply to DML statements.</para>
    ///<para></para>
    ///<para>A value of '-1' (negative one) means no limit is applied.</para>
    ///</remarks>
    [CategoryAttribute("")]
    [DisplayName("Max Rows")]
    [DescriptionAttribute("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue(-1)]
    public int MaxRows {
      get { return _MaxRows; }
      set {
        _MaxRows = value;
        SetValue("Max Rows", value);
      }
    }
    int _MaxRows;

    /// <summary>
    /// Specifies the number of concurrent requests.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: "5"</b></para>
    ///<para>Use this property to specify the number of concurrent threads when upload or download actions are being performed.  Use this property with care.  Setting it too high might cause the service to throttle your client.</para>
    ///</remarks>
    [CategoryAttribute("")]
    [DisplayName("Max Threads")]
    [DescriptionAttribute("Specifies the number of concurrent requests.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("5")]
    public String MaxThreads {
      get { return _MaxThreads; }
      set {
        _MaxThreads = value;
        SetValue("Max Threads", value);
      }
    }
    String _MaxThreads;

    /// <summary>
    /// The serial number of the MFA device if one is being used.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>The ARN of the MFA device to authenticate with. This can either be ARN presented by your Identity and Access Management virtual MFA device or the serial number presented by your physical MFA device.</para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("MFA Serial Number")]
    [DescriptionAttribute("The serial number of the MFA device if one is being used.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    [MyBrowsable]
    public String MFASerialNumber {
      get { return _MFASerialNumber; }
      set {
        _MFASerialNumber = value;
        SetValue("MFA Serial Number", value);
      }
    }
    String _MFASerialNumber;

    /// <summary>
    /// The temporary token available from your MFA device.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>The six digit temporary token that is available from your MFA device.</para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("MFA Token")]
    [DescriptionAttribute("The temporary token available from your MFA device.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    [MyBrowsable]
    public String MFAToken {
      get { return _MFAToken; }
      set {
        _MFAToken = value;
        SetValue("MFA Token", value);
      }
    }
    String _MFAToken;

    /// <summary>
    /// Use offline mode to get the data from the cache instead of the live source.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: False</b></para>
    ///<para>Setting this property to true instructs the provider to get the data from the location specified in CacheLocation instead of connecting to Amazon S3.</para>
    ///</remarks>
    [CategoryAttribute("Caching")]
    [DisplayName("Offline")]
    [DescriptionAttribute("Use offline mode to get the data from the cache instead of the live source.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool Offline {
      get { return _Offline; }
      set {
        _Offline = value;
        SetValue("Offline", value);
      }
    }
    bool _Offline;

    /// <summary>
    /// These hidden properties are used only in specific use cases.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>Specify the desired hidden properties as Name=Value pairs, separated by semicolons (;). Your Technical Support Representative will inform you of the properties that can be used and how they apply to your situation.</para>
    ///</remarks>
    [CategoryAttribute("")]
    [DisplayName("Other")]
    [DescriptionAttribute("These hidden properties are used only in specific use cases.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String Other {
      get { return _Other; }
      set {
        _Other = value;
        SetValue("Other", value);
      }
    }
    String _Other;

    /// <summary>
    /// The password used to authenticate the IDP user via SSO.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>The driver will offer users the chance to enter the IDP password if the property is not set, regardless of whether the IDP requires it for authentication. If the value provided is not accepted, the driver will proceed with authentication by offering up additional SSOProperties that the user can choose to provide. (Such as prompting for a DuoSecurity token.) Some IDPs explicitly support this and enable this functionality automatically.</para>
    ///</remarks>
    [CategoryAttribute("SSO")]
    [DisplayName("Password")]
    [DescriptionAttribute("The password used to authenticate the IDP user via SSO.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [MyBrowsable]
    public String Password {
      get { return _Password; }
      set {
        _Password = value;
        SetValue("Password", value);
      }
    }
    String _Password;

    /// <summary>
    /// The authentication type to use to authenticate to the ProxyServer proxy.
    /// </summary>
    /// <remarks>
    ///<para><b>Possible Values: </b></para>
    ///<para>BASIC, DIGEST, NONE, NEGOTIATE, NTLM, PROPRIETARY</para>
    ///<para><b>Default Value: "BASIC"</b></para>
    ///<para>Specify the scheme to use when authenticating to the proxy server. Specify either BASIC, DIGEST, NEGOTIATE, NONE, NTLM, or PROPRIETARY.</para>
    ///</remarks>
    [CategoryAttribute("Proxy")]
    [DisplayName("Proxy Auth Scheme")]
    [DescriptionAttribute("The authentication type to use to authenticate to the ProxyServer proxy.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [TypeConverterAttribute(typeof(AmazonS3ConnectionStringBuilderConverter))]
    [DefaultValue("BASIC")]
    [CandidateValueAttribute("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    public String ProxyAuthScheme {
      get { return _ProxyAuthScheme; }
      set {
        _ProxyAuthScheme = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }
    String _ProxyAuthScheme;

    /// <summary>
    /// This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: True</b></para>
    ///<para>By default, the connector will attempt to communicate with an HTTP proxy server in the following manner:</para>
    ///<para>1) load the Java system proxy settings; if present connect with those settings - ignore (2)</para>
    ///<para>2) check the connector connection string proxy settings; if present, connect with those settings  - ignore (3)</para>
    ///<para>3) connect with no proxy</para>
    ///</remarks>
    [CategoryAttribute("Proxy")]
    [DisplayName("Proxy Auto Detect")]
    [DescriptionAttribute("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue(true)]
    public bool ProxyAutoDetect {
      get { return _ProxyAutoDetect; }
      set {
        _ProxyAutoDetect = value;
        SetValue("Proxy Auto Detect", value);
      }
    }
    bool _ProxyAutoDetect;

    /// <summary>
    /// A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>Specify a semicolon separated list of destination hosts or IP Addresses for which a ProxyServer should not be used. The pattern *.domain.com can be used to exempt hosts in a specific domain. The pattern 192.168.1.* can be used to exempt a range of IP addresses.</para>
    ///<para></para>
    ///<para>The &lt;local&gt; keyword can be used to exempt all destinations that don't have '.' in the them (All Intranet sites).</para>
    ///</remarks>
    [CategoryAttribute("Proxy")]
    [DisplayName("Proxy Exceptions")]
    [DescriptionAttribute("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String ProxyExceptions {
      get { return _ProxyExceptions; }
      set {
        _ProxyExceptions = value;
        SetValue("Proxy Exceptions", value);
      }
    }
    String _ProxyExceptions;

    /// <summary>
    /// A password to be used to authenticate to the ProxyServer proxy.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>When ProxyAuthScheme is Basic, Digest, NTLM, or Negotiate, this is used in conjunction with ProxyUser for authenticating the proxy.</para>
    ///</remarks>
    [CategoryAttribute("Proxy")]
    [DisplayName("Proxy Password")]
    [DescriptionAttribute("A password to be used to authenticate to the ProxyServer proxy.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    public String ProxyPassword {
      get { return _ProxyPassword; }
      set {
        _ProxyPassword = value;
        SetValue("Proxy Password", value);
      }
    }
    String _ProxyPassword;

    /// <summary>
    /// The TCP port the ProxyServer proxy is running on.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: 80</b></para>
    ///<para>When a non-zero value is specified, ProxyPort specifies the port that the proxy server is listening on.</para>
    ///</remarks>
    [CategoryAttribute("Proxy")]
    [DisplayName("Proxy Port")]
    [DescriptionAttribute("The TCP port the ProxyServer proxy is running on.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue(80)]
    public int ProxyPort {
      get { return _ProxyPort; }
      set {
        _ProxyPort = value;
        SetValue("Proxy Port", value);
      }
    }
    int _ProxyPort;

    /// <summary>
    /// The hostname or IP address of a proxy to route HTTP traffic through.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>Specify the Proxy Server that you want to connect to. By default, the connector will connect to a proxy configured in the OS. If you want to connect to a different proxy you need to set ProxyAutoDetect to FALSE.</para>
    ///</remarks>
    [CategoryAttribute("Proxy")]
    [DisplayName("Proxy Server")]
    [DescriptionAttribute("The hostname or IP address of a proxy to route HTTP traffic through.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String ProxyServer {
      get { return _ProxyServer; }
      set {
        _ProxyServer = value;
        SetValue("Proxy Server", value);
      }
    }
    String _ProxyServer;

    /// <summary>
    /// The SSL type to use when connecting to the ProxyServer proxy.
    /// </summary>
    /// <remarks>
    ///<para><b>Possible Values: </b></para>
    ///<para>AUTO, ALWAYS, NEVER, TUNNEL</para>
    ///<para><b>Default Value: "AUTO"</b></para>
    ///<para>Specifies the SSL type to use when connecting to the ProxyServer proxy specified. Select from the following options:</para>
    ///<para>AUTO: The driver will automatically determine the appropriate level of encryption using the ProxyServer server URI's scheme and the remote endpoint's supported protocols. If the URI scheme is HTTPS, the driver will choose tunneling. Otherwise, the driver will not use SSL.</para>
    ///<para></para>
    ///<para>ALWAYS: The driver attempts a tunnel to the URI's destination using an HTTP CONNECT (must be supported by the proxy). No attempts to negotiate encryption are made in transit unless a SOCKS proxy is being used, in which case the driver will ALWAYS choose tunneling if necessary for SSL servers.</para>
    ///<para></para>
    ///<para>NEVER: The driver will not attempt to use an SSL negotiation in transit (for example, HTTPS). This might prevent you from accessing URIs with an HTTPS scheme. It is recommended that you set tyhe SSLServerCert property to specify the location of the certificate to accept if the remote host supports SSL.</para>
    ///<para></para>
    ///<para>TUNNEL: The driver attempts a tunnel to the URI's destination using an HTTP CONNECT (must be supported by the proxy). Upon acceptable response (200), the driver uses the socket provided by the proxy connection instead of instantiating a new connection to the URI's host (tunnelling).</para>
    ///<para></para>
    ///<para></para>
    ///<para></para>
    ///</remarks>
    [CategoryAttribute("Proxy")]
    [DisplayName("Proxy SSL Type")]
    [DescriptionAttribute("The SSL type to use when connecting to the ProxyServer proxy.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [TypeConverterAttribute(typeof(AmazonS3ConnectionStringBuilderConverter))]
    [DefaultValue("AUTO")]
    [CandidateValueAttribute("AUTO,ALWAYS,NEVER,TUNNEL")]
    public String ProxySSLType {
      get { return _ProxySSLType; }
      set {
        _ProxySSLType = value;
        SetValue("Proxy SSL Type", value);
      }
    }
    String _ProxySSLType;

    /// <summary>
    /// A user name to be used to authenticate to the ProxyServer proxy.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>When ProxyAuto is set to false, this is used in conjunction with ProxyPassword for ProxyServer server authentication.</para>
    ///</remarks>
    [CategoryAttribute("Proxy")]
    [DisplayName("Proxy User")]
    [DescriptionAttribute("A user name to be used to authenticate to the ProxyServer proxy.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String ProxyUser {
      get { return _ProxyUser; }
      set {
        _ProxyUser = value;
        SetValue("Proxy User", value);
      }
    }
    String _ProxyUser;

    /// <summary>
    /// This property indicates whether or not to include pseudo columns as columns to the table.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>Specify a list of comma-separated pseudocolumns to include or leave blank to hide all. For example: PseudoColumns=Amazon_S3.Buckets.ID,Amazon_S3.Objects.Location.</para>
    ///</remarks>
    [CategoryAttribute("")]
    [DisplayName("Pseudo Columns")]
    [DescriptionAttribute("This property indicates whether or not to include pseudo columns as columns to the table.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String PseudoColumns {
      get { return _PseudoColumns; }
      set {
        _PseudoColumns = value;
        SetValue("Pseudo Columns", value);
      }
    }
    String _PseudoColumns;

    /// <summary>
    /// The runtime key used for licensing.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>When using the Amazon S3 Data Provider on a machine where the providers are not  installed, you must set this property to a valid runtime key for distribution, which has been obtained for you from EvdeFen.</para>
    ///</remarks>
    [CategoryAttribute("")]
    [DisplayName("RTK")]
    [DescriptionAttribute("The runtime key used for licensing.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String RTK {
      get { return _RTK; }
      set {
        _RTK = value;
        SetValue("RTK", value);
      }
    }
    String _RTK;

    /// <summary>
    /// When activated, file uploads into Amazon S3 buckets will be server-side encrypted.
    /// </summary>
    /// <remarks>
    ///<para><b>Possible Values: </b></para>
    ///<para>OFF, S3-Managed Keys</para>
    ///<para><b>Default Value: "OFF"</b></para>
    ///<para>When uploading files into an Amazon S3 bucket, the provider can encrypt data on the fly by enabling this option. Setting ServerSideEncryption to S3-Managed Keys will use Amazon server-side encryption using Amazon S3-managed AES256 encryption keys.</para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("Server Side Encryption")]
    [DescriptionAttribute("When activated, file uploads into Amazon S3 buckets will be server-side encrypted.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [TypeConverterAttribute(typeof(AmazonS3ConnectionStringBuilderConverter))]
    [DefaultValue("OFF")]
    [CandidateValueAttribute("OFF,S3-Managed Keys")]
    public String ServerSideEncryption {
      get { return _ServerSideEncryption; }
      set {
        _ServerSideEncryption = value;
        SetValue("Server Side Encryption", value);
      }
    }
    String _ServerSideEncryption;

    /// <summary>
    /// This setting specifies the threshold, in bytes, above which the provider will choose to perform a multipart upload rather than uploading everything in one request.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>Large files can potentially exceed the HTTP timeout on the Amazon S3 Service (60 seconds).  Using the multipart upload feature bypasses this restriction by splitting the upload into separate HTTP requests.</para>
    ///</remarks>
    [CategoryAttribute("Connection")]
    [DisplayName("Simple Upload Limit")]
    [DescriptionAttribute("This setting specifies the threshold, in bytes, above which the provider will choose to perform a multipart upload rather than uploading everything in one request.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String SimpleUploadLimit {
      get { return _SimpleUploadLimit; }
      set {
        _SimpleUploadLimit = value;
        SetValue("Simple Upload Limit", value);
      }
    }
    String _SimpleUploadLimit;

    /// <summary>
    /// The certificate to be accepted from the server when connecting using TLS/SSL.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>If using a TLS/SSL connection, this property can  be used to specify the TLS/SSL certificate to be accepted from the server.</para>
    ///<para></para>
    ///<para>If specified, all other certificates are rejected,  and only a certificate with the given subject is accepted.  Any other properties can be left as the default values.</para>
    ///<para></para>
    ///<para>By default, the connector accepts only certificates signed by a recognized Certificate Authority, and SSLServerCert  should only be used in cases where you are using self-signed certificates or there is no CA available for your certificate.</para>
    ///</remarks>
    [CategoryAttribute("SSL")]
    [DisplayName("SSL Server Cert")]
    [DescriptionAttribute("The certificate to be accepted from the server when connecting using TLS/SSL.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [EditorAttribute(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
    [DefaultValue("")]
    public String SSLServerCert {
      get { return _SSLServerCert; }
      set {
        _SSLServerCert = value;
        SetValue("SSL Server Cert", value);
      }
    }
    String _SSLServerCert;

    /// <summary>
    /// The url used for consuming the SAML response and exchanging it with Amazon S3 specific credentials.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>This property is only needed when using a custom identity provider or if the identity provider's endpoint returning the SAML response is custom specific. In most cases, the endpoint is https://signin.aws.amazon.com/saml.</para>
    ///</remarks>
    [CategoryAttribute("SSO")]
    [DisplayName("SSO Exchange Url")]
    [DescriptionAttribute("The url used for consuming the SAML response and exchanging it with Amazon S3 specific credentials.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String SSOExchangeUrl {
      get { return _SSOExchangeUrl; }
      set {
        _SSOExchangeUrl = value;
        SetValue("SSO Exchange Url", value);
      }
    }
    String _SSOExchangeUrl;

    /// <summary>
    /// The identity provider's login URL.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>This property is required when communicating to a custom SSO identity provider.</para>
    ///</remarks>
    [CategoryAttribute("SSO")]
    [DisplayName("SSO Login URL")]
    [DescriptionAttribute("The identity provider's login URL.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String SSOLoginURL {
      get { return _SSOLoginURL; }
      set {
        _SSOLoginURL = value;
        SetValue("SSO Login URL", value);
      }
    }
    String _SSOLoginURL;

    /// <summary>
    /// Additional properties required to connect to the identity provider in a semicolon-separated list.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>This property lists additional properties required to connect to the identity provider. Example: Property1=value;Property2=value.</para>
    ///</remarks>
    [CategoryAttribute("SSO")]
    [DisplayName("SSO Properties")]
    [DescriptionAttribute("Additional properties required to connect to the identity provider in a semicolon-separated list.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    [MyBrowsable]
    public String SSOProperties {
      get { return _SSOProperties; }
      set {
        _SSOProperties = value;
        SetValue("SSO Properties", value);
      }
    }
    String _SSOProperties;

    /// <summary>
    /// This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>You can configure the driver to return a single table by setting the property to the desired table. You can also configure the driver to return a subset of all available tables by setting the property to a list of tables. For example: Tables=TableA,TableB,TableC.</para>
    ///<para>If the driver can detect a foreign key relationship, it will expose the table as a detail table. For example, OrderDetails would appear as a detail table.</para>
    ///</remarks>
    [CategoryAttribute("Schema")]
    [DisplayName("Tables")]
    [DescriptionAttribute("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String Tables {
      get { return _Tables; }
      set {
        _Tables = value;
        SetValue("Tables", value);
      }
    }
    String _Tables;

    /// <summary>
    /// The amount of time (in seconds) a temporary token will last.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: "3600"</b></para>
    ///<para>The amount of time (in seconds) a temporary token will last.</para>
    ///</remarks>
    [CategoryAttribute("AWS Authentication")]
    [DisplayName("Temporary Token Duration")]
    [DescriptionAttribute("The amount of time (in seconds) a temporary token will last.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("3600")]
    [MyBrowsable]
    public String TemporaryTokenDuration {
      get { return _TemporaryTokenDuration; }
      set {
        _TemporaryTokenDuration = value;
        SetValue("Temporary Token Duration", value);
      }
    }
    String _TemporaryTokenDuration;

    /// <summary>
    /// The value in seconds until the timeout error is thrown, canceling the operation.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: 60</b></para>
    ///<para>If the value of Timeout is exceeded by an operation, a timeout error will be thrown. Note that for paging queries, each page's fetch resets the value of or the next page is returned successfully. If the Timeout is set to 0, the operation will not timeout.</para>
    ///</remarks>
    [CategoryAttribute("")]
    [DisplayName("Timeout")]
    [DescriptionAttribute("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue(60)]
    public int Timeout {
      get { return _Timeout; }
      set {
        _Timeout = value;
        SetValue("Timeout", value);
      }
    }
    int _Timeout;

    /// <summary>
    /// The IDP user used to authenticate the IDP via SSO.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>The IDP user used to authenticate the IDP via SSO.</para>
    ///</remarks>
    [CategoryAttribute("SSO")]
    [DisplayName("User")]
    [DescriptionAttribute("The IDP user used to authenticate the IDP via SSO.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    [MyBrowsable]
    public String User {
      get { return _User; }
      set {
        _User = value;
        SetValue("User", value);
      }
    }
    String _User;

    /// <summary>
    /// A filepath pointing to the JSON configuration file containing your custom views.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>This JSON configuration file is used to define custom views. For details on how to generate the file, see User Defined Views in the help documentation.</para>
    ///</remarks>
    [CategoryAttribute("")]
    [DisplayName("User Defined Views")]
    [DescriptionAttribute("A filepath pointing to the JSON configuration file containing your custom views.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String UserDefinedViews {
      get { return _UserDefinedViews; }
      set {
        _UserDefinedViews = value;
        SetValue("User Defined Views", value);
      }
    }
    String _UserDefinedViews;

    /// <summary>
    /// If true (default), buckets will be referenced in the request using the hosted-style request: http://bucket-name.host/yourobject. If set to false, the bean will use the path-style request: http://host/bucket-name/yourobject.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: True</b></para>
    ///<para>Generally, the hosted-style request is preferred as it allows requests to be directed at the specific region containing the bucket instead of routing through the US Standard region. Path-style requests are the only way to reference the bucket if the bucket name has any upper case letters or contains an underscore or period. Overall, the recommended approach is hosted-style requests unless you have a good reason to use path-style.</para>
    ///</remarks>
    [CategoryAttribute("Connection")]
    [DisplayName("Use Virtual Hosting")]
    [DescriptionAttribute("If true (default), buckets will be referenced in the request using the hosted-style request: http://bucket-name.host/yourobject. If set to false, the bean will use the path-style request: http://host/bucket-name/yourobject.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue(true)]
    public bool UseVirtualHosting {
      get { return _UseVirtualHosting; }
      set {
        _UseVirtualHosting = value;
        SetValue("Use Virtual Hosting", value);
      }
    }
    bool _UseVirtualHosting;

    /// <summary>
    /// The verbosity level that determines the amount of detail included in the log file.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: "1"</b></para>
    ///<para>Verbosity levels range from 1 - 5. The use of log files is targeted at troubleshooting. The logs can contain sensitive information (including private keys if private key authentication is used), so please review the contents of your log files carefully before passing them to our support team.</para>
    ///<para></para>
    ///<para>1-Information: Log informational messages, command succeeded/failed messages, etc.</para>
    ///<para></para>
    ///<para>2-Debug: Detailed information that is useful for troubleshooting.</para>
    ///<para></para>
    ///<para>3-Verbose: All query processing details.</para>
    ///<para></para>
    ///<para>4-Request/Response:  All request processing details (including timing information).</para>
    ///<para></para>
    ///<para>5-Full: Information that can be useful for debugging the internals of the provider.</para>
    ///</remarks>
    [CategoryAttribute("Logging")]
    [DisplayName("Verbosity")]
    [DescriptionAttribute("The verbosity level that determines the amount of detail included in the log file.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("1")]
    public String Verbosity {
      get { return _Verbosity; }
      set {
        _Verbosity = value;
        SetValue("Verbosity", value);
      }
    }
    String _Verbosity;

    /// <summary>
    /// Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.
    /// </summary>
    /// <remarks>
    ///<para><b>Default Value: ""</b></para>
    ///<para>If set to a nonempty value, the driver will return the specified virtual table as native views. In this case, native views are predefined queries on a table or tables. They can be useful for debugging and for accessing stored procedures that don't have to return a result set.</para>
    ///</remarks>
    [CategoryAttribute("Schema")]
    [DisplayName("Views")]
    [DescriptionAttribute("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [DefaultValue("")]
    public String Views {
      get { return _Views; }
      set {
        _Views = value;
        SetValue("Views", value);
      }
    }
    String _Views;

    /// <summary>
    /// A read of an unknown key throws instead of returning null. A hidden key that has not been
    /// set still returns null, because TryGetValue reports success for it.
    /// </summary>
    public override object this[string key] {
      get {
        object value = null;
        if (TryGetValue(key, out value))
          return value;
        // Throwing here makes the read fail loudly for an unrecognized key.
        throw InvalidKeyword(key);
      }
      set {
        if (!TrySetValue(key, value))
          throw InvalidKeyword(key);
      }
    }

    /// <summary>
    /// These defaults mirror the DefaultValue attributes on the properties. The property grid
    /// relies on those attributes to decide whether a value is the default, so the two must stay
    /// identical. The fields are assigned directly rather than through the setters, so nothing is
    /// written into the base dictionary here.
    /// </summary>
    public override void Clear() {
      base.Clear();
      _AuthScheme = "Auto";
      _AutoCache = false;
      _AWSAccessKey = "";
      _AWSCognitoRegion = "NORTHERNVIRGINIA";
      _AWSExternalId = "";
      _AWSIdentityPoolId = "";
      _AWSPrincipalARN = "";
      _AWSRegion = "NORTHERNVIRGINIA";
      _AWSRoleARN = "";
      _AWSSecretKey = "";
      _AWSSessionToken = "";
      _AWSUserPoolClientAppId = "";
      _AWSUserPoolClientAppSecret = "";
      _AWSUserPoolId = "";
      _BrowsableSchemas = "";
      _CacheConnection = "";
      _CacheLocation = "%APPDATA%\\EvdeFen\\AmazonS3 Data Provider";
      _CacheMetadata = false;
      _CacheProvider = "";
      _CacheTolerance = 600;
      _CreateFoldersOnDownload = false;
      _CredentialsLocation = "%APPDATA%\\EvdeFen\\AmazonS3 Data Provider\\CredentialsFile.txt";
      _CustomURL = "";
      _EncodeFilename = true;
      _FirewallPassword = "";
      _FirewallPort = 0;
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _Location = "%APPDATA%\\EvdeFen\\AmazonS3 Data Provider\\Schema";
      _Logfile = "";
      _LogModules = "";
      _MaximumColumnSize = 16000;
      _MaxLogFileCount = -1;
      _MaxLogFileSize = "100MB";
      _MaxRows = -1;
      _MaxThreads = "5";
      _MFASerialNumber = "";
      _MFAToken = "";
      _Offline = false;
      _Other = "";
      _Password = "";
      _ProxyAuthScheme = "BASIC";
      _ProxyAutoDetect = true;
      _ProxyExceptions = "";
      _ProxyPassword = "";
      _ProxyPort = 80;
      _ProxyServer = "";
      _ProxySSLType = "AUTO";
      _ProxyUser = "";
      _PseudoColumns = "";
      _RTK = "";
      _ServerSideEncryption = "OFF";
      _SimpleUploadLimit = "";
      _SSLServerCert = "";
      _SSOExchangeUrl = "";
      _SSOLoginURL = "";
      _SSOProperties = "";
      _Tables = "";
      _TemporaryTokenDuration = "3600";
      _Timeout = 60;
      _User = "";
      _UserDefinedViews = "";
      _UseVirtualHosting = true;
      _Verbosity = "1";
      _Views = "";
    // Dropping the dictionary discards all hidden properties. The UndocumentedProperties getter
    // recreates an empty one on the next access.
    _undocumentedProperties = null;
    }

    /// <summary>
    /// The keyword list is built on first access and then cached as a read-only collection. Its
    /// order is the order in which the ConnectionString getter writes properties. A new property
    /// needs an entry here as well as in Clear, Remove, ContainsKey, TryGetValue and TrySetValue.
    /// </summary>
    public override ICollection Keys {
      get {
        if (_validKeyWords == null) {
          List<string> kw = new List<string>();
          kw.Add("Auth Scheme");
          kw.Add("Auto Cache");
          kw.Add("AWS Access Key");
          kw.Add("AWS Cognito Region");
          kw.Add("AWS External Id");
          kw.Add("AWS Identity Pool Id");
          kw.Add("AWS Principal ARN");
          kw.Add("AWS Region");
          kw.Add("AWS Role ARN");
          kw.Add("AWS Secret Key");
          kw.Add("AWS Session Token");
          kw.Add("AWS User Pool Client App Id");
          kw.Add("AWS User Pool Client App Secret");
          kw.Add("AWS User Pool Id");
          kw.Add("Browsable Schemas");
          kw.Add("Cache Connection");
          kw.Add("Cache Location");
          kw.Add("Cache Metadata");
          kw.Add("Cache Provider");
          kw.Add("Cache Tolerance");
          kw.Add("Create Folders On Download");
          kw.Add("Credentials Location");
          kw.Add("Custom URL");
          kw.Add("Encode Filename");
          kw.Add("Firewall Password");
          kw.Add("Firewall Port");
          kw.Add("Firewall Server");
          kw.Add("Firewall Type");
          kw.Add("Firewall User");
          kw.Add("Location");
          kw.Add("Logfile");
          kw.Add("Log Modules");
          kw.Add("Maximum Column Size");
          kw.Add("Max Log File Count");
          kw.Add("Max Log File Size");
          kw.Add("Max Rows");
          kw.Add("Max Threads");
          kw.Add("MFA Serial Number");
          kw.Add("MFA Token");
          kw.Add("Offline");
          kw.Add("Other");
          kw.Add("Password");
          kw.Add("Proxy Auth Scheme");
          kw.Add("Proxy Auto Detect");
          kw.Add("Proxy Exceptions");
          kw.Add("Proxy Password");
          kw.Add("Proxy Port");
          kw.Add("Proxy Server");
          kw.Add("Proxy SSL Type");
          kw.Add("Proxy User");
          kw.Add("Pseudo Columns");
          kw.Add("RTK");
          kw.Add("Server Side Encryption");
          kw.Add("Simple Upload Limit");
          kw.Add("SSL Server Cert");
          kw.Add("SSO Exchange Url");
          kw.Add("SSO Login URL");
          kw.Add("SSO Properties");
          kw.Add("Tables");
          kw.Add("Temporary Token Duration");
          kw.Add("Timeout");
          kw.Add("User");
          kw.Add("User Defined Views");
          kw.Add("Use Virtual Hosting");
          kw.Add("Verbosity");
          kw.Add("Views");
          _validKeyWords = new ReadOnlyCollection<string>(kw.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
    /// Only the spaced display names ("Auth Scheme", not "AuthScheme") are matched here, with case
    /// ignored. A field is reset to its default only when base.Remove actually removed the key. If
    /// the key was absent, the chain falls through and the method returns false, leaving the field
    /// unchanged.
    /// </summary>
    public override bool Remove(string key) {
      if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
        return true;
      }
      // Each default restored in this chain must equal both the one set in Clear and the
      // DefaultValue attribute on the property. Otherwise a removed key would read back a
      // different value than a fresh builder does.
      if (_comparer.Compare(key, "Auth Scheme") == 0 && base.Remove(key)) {
        _AuthScheme = "Auto";
        return true;
      } else if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
        _AutoCache = false;
        return true;
      } else if (_comparer.Compare(key, "AWS Access Key") == 0 && base.Remove(key)) {
        _AWSAccessKey = "";
        return true;
      } else if (_comparer.Compare(key, "AWS Cognito Region") == 0 && base.Remove(key)) {
        _AWSCognitoRegion = "NORTHERNVIRGINIA";
        return true;
      } else if (_comparer.Compare(key, "AWS External Id") == 0 && base.Remove(key)) {
        _AWSExternalId = "";
        return true;
      } else if (_comparer.Compare(key, "AWS Identity Pool Id") == 0 && base.Remove(key)) {
        _AWSIdentityPoolId = "";
        return true;
      } else if (_comparer.Compare(key, "AWS Principal ARN") == 0 && base.Remove(key)) {
        _AWSPrincipalARN = "";
        return true;
      } else if (_comparer.Compare(key, "AWS Region") == 0 && base.Remove(key)) {
        _AWSRegion = "NORTHERNVIRGINIA";
        return true;
      } else if (_comparer.Compare(key, "AWS Role ARN") == 0 && base.Remove(key)) {
        _AWSRoleARN = "";
        return true;
      } else if (_comparer.Compare(key, "AWS Secret Key") == 0 && base.Remove(key)) {
        _AWSSecretKey = "";
        return true;
      } else if (_comparer.Compare(key, "AWS Session Token") == 0 && base.Remove(key)) {
        _AWSSessionToken = "";
        return true;
      } else if (_comparer.Compare(key, "AWS User Pool Client App Id") == 0 && base.Remove(key)) {
        _AWSUserPoolClientAppId = "";
        return true;
      } else if (_comparer.Compare(key, "AWS User Pool Client App Secret") == 0 && base.Remove(key)) {
        _AWSUserPoolClientAppSecret = "";
        return true;
      } else if (_comparer.Compare(key, "AWS User Pool Id") == 0 && base.Remove(key)) {
        _AWSUserPoolId = "";
        return true;
      } else if (_comparer.Compare(key, "Browsable Schemas") == 0 && base.Remove(key)) {
        _BrowsableSchemas = "";
        return true;
      } else if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
        _CacheConnection = "";
        return true;
      } else if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
        _CacheLocation = "%APPDATA%\\EvdeFen\\AmazonS3 Data Provider";
        return true;
      } else if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) {
        _CacheMetadata = false;
        return true;
      } else if (_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key)) {
        _CacheProvider = "";
        return true;
      } else if (_comparer.Compare(key, "Cache Tolerance") == 0 && base.Remove(key)) {
        _CacheTolerance = 600;
        return true;
      } else if (_comparer.Compare(key, "Create Folders On Download") == 0 && base.Remove(key)) {
        _CreateFoldersOnDownload = false;
        return true;
      } else if (_comparer.Compare(key, "Credentials Location") == 0 && base.Remove(key)) {
        _CredentialsLocation = "%APPDATA%\\EvdeFen\\AmazonS3 Data Provider\\CredentialsFile.txt";
        return true;
      } else if (_comparer.Compare(key, "Custom URL") == 0 && base.Remove(key)) {
        _CustomURL = "";
        return true;
      } else if (_comparer.Compare(key, "Encode Filename") == 0 && base.Remove(key)) {
        _EncodeFilename = true;
        return true;
      } else if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) {
        _FirewallPassword = "";
        return true;
      } else if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) {
        _FirewallPort = 0;
        return true;
      } else if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) {
        _FirewallServer = "";
        return true;
      } else if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) {
        _FirewallType = "NONE";
        return true;
      } else if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) {
        _FirewallUser = "";
        return true;
      } else if (_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
        _Location = "%APPDATA%\\EvdeFen\\AmazonS3 Data Provider\\Schema";
        return true;
      } else if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
        _Logfile = "";
        return true;
      } else if (_comparer.Compare(key, "Log Modules") == 0 && base.Remove(key)) {
        _LogModules = "";
        return true;
      } else if (_comparer.Compare(key, "Maximum Column Size") == 0 && base.Remove(key)) {
        _MaximumColumnSize = 16000;
        return true;
      } else if (_comparer.Compare(key, "Max Log File Count") == 0 && base.Remove(key)) {
        _MaxLogFileCount = -1;
        return true;
      } else if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
        _MaxLogFileSize = "100MB";
        return true;
      } else if (_comparer.Compare(key, "Max Rows") == 0 && base.Remove(key)) {
        _MaxRows = -1;
        return true;
      } else if (_comparer.Compare(key, "Max Threads") == 0 && base.Remove(key)) {
        _MaxThreads = "5";
        return true;
      } else if (_comparer.Compare(key, "MFA Serial Number") == 0 && base.Remove(key)) {
        _MFASerialNumber = "";
        return true;
      } else if (_comparer.Compare(key, "MFA Token") == 0 && base.Remove(key)) {
        _MFAToken = "";
        return true;
      } else if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) {
        _Offline = false;
        return true;
      } else if (_comparer.Compare(key, "Other") == 0 && base.Remove(key)) {
        _Other = "";
        return true;
      } else if (_comparer.Compare(key, "Password") == 0 && base.Remove(key)) {
        _Password = "";
        return true;
      } else if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) {
        _ProxyAuthScheme = "BASIC";
        return true;
      } else if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) {
        _ProxyAutoDetect = true;
        return true;
      } else if (_comparer.Compare(key, "Proxy Exceptions") == 0 && base.Remove(key)) {
        _ProxyExceptions = "";
        return true;
      } else if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) {
        _ProxyPassword = "";
        return true;
      } else if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) {
        _ProxyPort = 80;
        return true;
      } else if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) {
        _ProxyServer = "";
        return true;
      } else if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) {
        _ProxySSLType = "AUTO";
        return true;
      } else if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) {
        _ProxyUser = "";
        return true;
      } else if (_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key)) {
        _PseudoColumns = "";
        return true;
      } else if (_comparer.Compare(key, "RTK") == 0 && base.Remove(key)) {
        _RTK = "";
        return true;
      } else if (_comparer.Compare(key, "Server Side Encryption") == 0 && base.Remove(key)) {
        _ServerSideEncryption = "OFF";
        return true;
      } else if (_comparer.Compare(key, "Simple Upload Limit") == 0 && base.Remove(key)) {
        _SimpleUploadLimit = "";
        return true;
      } else if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key)) {
        _SSLServerCert = "";
        return true;
      } else if (_comparer.Compare(key, "SSO Exchange Url") == 0 && base.Remove(key)) {
        _SSOExchangeUrl = "";
        return true;
      } else if (_comparer.Compare(key, "SSO Login URL") == 0 && base.Remove(key)) {
        _SSOLoginURL = "";
        return true;
      } else if (_comparer.Compare(key, "SSO Properties") == 0 && base.Remove(key)) {
        _SSOProperties = "";
        return true;
      } else if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
        _Tables = "";
        return true;
      } else if (_comparer.Compare(key, "Temporary Token Duration") == 0 && base.Remove(key)) {
        _TemporaryTokenDuration = "3600";
        return true;
      } else if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
        _Timeout = 60;
        return true;
      } else if (_comparer.Compare(key, "User") == 0 && base.Remove(key)) {
        _User = "";
        return true;
      } else if (_comparer.Compare(key, "User Defined Views") == 0 && base.Remove(key)) {
        _UserDefinedViews = "";
        return true;
      } else if (_comparer.Compare(key, "Use Virtual Hosting") == 0 && base.Remove(key)) {
        _UseVirtualHosting = true;
        return true;
      } else if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
        _Verbosity = "1";
        return true;
      } else if (_comparer.Compare(key, "Views") == 0 && base.Remove(key)) {
        _Views = "";
        return true;
      }
      return false;
    }

    /// <summary>
    /// Both the compact form ("AuthScheme") and the spaced form ("Auth Scheme") are accepted, with
    /// case ignored. Any other spelling falls back to the base dictionary.
    /// </summary>
    public override bool ContainsKey(string keyword) {
      if(_comparer.Compare(keyword, "AuthScheme") == 0 || _comparer.Compare(keyword, "Auth Scheme") == 0)
        return true;
      if(_comparer.Compare(keyword, "AutoCache") == 0 || _comparer.Compare(keyword, "Auto Cache") == 0)
        return true;
      if(_comparer.Compare(keyword, "AWSAccessKey") == 0 || _comparer.Compare(keyword, "AWS Access Key") == 0)
        return true;
      if(_comparer.Compare(keyword, "AWSCognitoRegion") == 0 || _comparer.Compare(keyword, "AWS Cognito Region") == 0)
        return true;
      if(_comparer.Compare(keyword, "AWSExternalId") == 0 || _comparer.Compare(keyword, "AWS External Id") == 0)
        return true;
      if(_comparer.Compare(keyword, "AWSIdentityPoolId") == 0 || _comparer.Compare(keyword, "AWS Identity Pool Id") == 0)
        return true;
      if(_comparer.Compare(keyword, "AWSPrincipalARN") == 0 || _comparer.Compare(keyword, "AWS Principal ARN") == 0)
        return true;
      if(_comparer.Compare(keyword, "AWSRegion") == 0 || _comparer.Compare(keyword, "AWS Region") == 0)
        return true;
      if(_comparer.Compare(keyword, "AWSRoleARN") == 0 || _comparer.Compare(keyword, "AWS Role ARN") == 0)
        return true;
      if(_comparer.Compare(keyword, "AWSSecretKey") == 0 || _comparer.Compare(keyword, "AWS Secret Key") == 0)
        return true;
      if(_comparer.Compare(keyword, "AWSSessionToken") == 0 || _comparer.Compare(keyword, "AWS Session Token") == 0)
        return true;
      if(_comparer.Compare(keyword, "AWSUserPoolClientAppId") == 0 || _comparer.Compare(keyword, "AWS User Pool Client App Id") == 0)
        return true;
      if(_comparer.Compare(keyword, "AWSUserPoolClientAppSecret") == 0 || _comparer.Compare(keyword, "AWS User Pool Client App Secret") == 0)
        return true;
      if(_comparer.Compare(keyword, "AWSUserPoolId") == 0 || _comparer.Compare(keyword, "AWS User Pool Id") == 0)
        return true;
      if(_comparer.Compare(keyword, "BrowsableSchemas") == 0 || _comparer.Compare(keyword, "Browsable Schemas") == 0)
        return true;
      if(_comparer.Compare(keyword, "CacheConnection") == 0 || _comparer.Compare(keyword, "Cache Connection") == 0)
        return true;
      if(_comparer.Compare(keyword, "CacheLocation") == 0 || _comparer.Compare(keyword, "Cache Location") == 0)
        return true;
      if(_comparer.Compare(keyword, "CacheMetadata") == 0 || _comparer.Compare(keyword, "Cache Metadata") == 0)
        return true;
      if(_comparer.Compare(keyword, "CacheProvider") == 0 || _comparer.Compare(keyword, "Cache Provider") == 0)
        return true;
      if(_comparer.Compare(keyword, "CacheTolerance") == 0 || _comparer.Compare(keyword, "Cache Tolerance") == 0)
        return true;
      if(_comparer.Compare(keyword, "CreateFoldersOnDownload") == 0 || _comparer.Compare(keyword, "Create Folders On Download") == 0)
        return true;
      if(_comparer.Compare(keyword, "CredentialsLocation") == 0 || _comparer.Compare(keyword, "Credentials Location") == 0)
        return true;
      if(_comparer.Compare(keyword, "CustomURL") == 0 || _comparer.Compare(keyword, "Custom URL") == 0)
        return true;
      if(_comparer.Compare(keyword, "EncodeFilename") == 0 || _comparer.Compare(keyword, "Encode Filename") == 0)
        return true;
      if(_comparer.Compare(keyword, "FirewallPassword") == 0 || _comparer.Compare(keyword, "Firewall Password") == 0)
        return true;
      if(_comparer.Compare(keyword, "FirewallPort") == 0 || _comparer.Compare(keyword, "Firewall Port") == 0)
        return true;
      if(_comparer.Compare(keyword, "FirewallServer") == 0 || _comparer.Compare(keyword, "Firewall Server") == 0)
        return true;
      if(_comparer.Compare(keyword, "FirewallType") == 0 || _comparer.Compare(keyword, "Firewall Type") == 0)
        return true;
      if(_comparer.Compare(keyword, "FirewallUser") == 0 || _comparer.Compare(keyword, "Firewall User") == 0)
        return true;
      if(_comparer.Compare(keyword, "Location") == 0 || _comparer.Compare(keyword, "Location") == 0)
        return true;
      if(_comparer.Compare(keyword, "Logfile") == 0 || _comparer.Compare(keyword, "Logfile") == 0)
        return true;
      if(_comparer.Compare(keyword, "LogModules") == 0 || _comparer.Compare(keyword, "Log Modules") == 0)
        return true;
      if(_comparer.Compare(keyword, "MaximumColumnSize") == 0 || _comparer.Compare(keyword, "Maximum Column Size") == 0)
        return true;
      if(_comparer.Compare(keyword, "MaxLogFileCount") == 0 || _comparer.Compare(keyword, "Max Log File Count") == 0)
        return true;
      if(_comparer.Compare(keyword, "MaxLogFileSize") == 0 || _comparer.Compare(keyword, "Max Log File Size") == 0)
        return true;
      if(_comparer.Compare(keyword, "MaxRows") == 0 || _comparer.Compare(keyword, "Max Rows") == 0)
        return true;
      if(_comparer.Compare(keyword, "MaxThreads") == 0 || _comparer.Compare(keyword, "Max Threads") == 0)
        return true;
      if(_comparer.Compare(keyword, "MFASerialNumber") == 0 || _comparer.Compare(keyword, "MFA Serial Number") == 0)
        return true;
      if(_comparer.Compare(keyword, "MFAToken") == 0 || _comparer.Compare(keyword, "MFA Token") == 0)
        return true;
      if(_comparer.Compare(keyword, "Offline") == 0 || _comparer.Compare(keyword, "Offline") == 0)
        return true;
      if(_comparer.Compare(keyword, "Other") == 0 || _comparer.Compare(keyword, "Other") == 0)
        return true;
      if(_comparer.Compare(keyword, "Password") == 0 || _comparer.Compare(keyword, "Password") == 0)
        return true;
      if(_comparer.Compare(keyword, "ProxyAuthScheme") == 0 || _comparer.Compare(keyword, "Proxy Auth Scheme") == 0)
        return true;
      if(_comparer.Compare(keyword, "ProxyAutoDetect") == 0 || _comparer.Compare(keyword, "Proxy Auto Detect") == 0)
        return true;
      if(_comparer.Compare(keyword, "ProxyExceptions") == 0 || _comparer.Compare(keyword, "Proxy Exceptions") == 0)
        return true;
      if(_comparer.Compare(keyword, "ProxyPassword") == 0 || _comparer.Compare(keyword, "Proxy Password") == 0)
        return true;
      if(_comparer.Compare(keyword, "ProxyPort") == 0 || _comparer.Compare(keyword, "Proxy Port") == 0)
        return true;
      if(_comparer.Compare(keyword, "ProxyServer") == 0 || _comparer.Compare(keyword, "Proxy Server") == 0)
        return true;
      if(_comparer.Compare(keyword, "ProxySSLType") == 0 || _comparer.Compare(keyword, "Proxy SSL Type") == 0)
        return true;
      if(_comparer.Compare(keyword, "ProxyUser") == 0 || _comparer.Compare(keyword, "Proxy User") == 0)
        return true;
      if(_comparer.Compare(keyword, "PseudoColumns") == 0 || _comparer.Compare(keyword, "Pseudo Columns") == 0)
        return true;
      if(_comparer.Compare(keyword, "RTK") == 0 || _comparer.Compare(keyword, "RTK") == 0)
        return true;
      if(_comparer.Compare(keyword, "ServerSideEncryption") == 0 || _comparer.Compare(keyword, "Server Side Encryption") == 0)
        return true;
      if(_comparer.Compare(keyword, "SimpleUploadLimit") == 0 || _comparer.Compare(keyword, "Simple Upload Limit") == 0)
        return true;
      if(_comparer.Compare(keyword, "SSLServerCert") == 0 || _comparer.Compare(keyword, "SSL Server Cert") == 0)
        return true;
      if(_comparer.Compare(keyword, "SSOExchangeUrl") == 0 || _comparer.Compare(keyword, "SSO Exchange Url") == 0)
        return true;
      if(_comparer.Compare(keyword, "SSOLoginURL") == 0 || _comparer.Compare(keyword, "SSO Login URL") == 0)
        return true;
      if(_comparer.Compare(keyword, "SSOProperties") == 0 || _comparer.Compare(keyword, "SSO Properties") == 0)
        return true;
      if(_comparer.Compare(keyword, "Tables") == 0 || _comparer.Compare(keyword, "Tables") == 0)
        return true;
      if(_comparer.Compare(keyword, "TemporaryTokenDuration") == 0 || _comparer.Compare(keyword, "Temporary Token Duration") == 0)
        return true;
      if(_comparer.Compare(keyword, "Timeout") == 0 || _comparer.Compare(keyword, "Timeout") == 0)
        return true;
      if(_comparer.Compare(keyword, "User") == 0 || _comparer.Compare(keyword, "User") == 0)
        return true;
      if(_comparer.Compare(keyword, "UserDefinedViews") == 0 || _comparer.Compare(keyword, "User Defined Views") == 0)
        return true;
      if(_comparer.Compare(keyword, "UseVirtualHosting") == 0 || _comparer.Compare(keyword, "Use Virtual Hosting") == 0)
        return true;
      if(_comparer.Compare(keyword, "Verbosity") == 0 || _comparer.Compare(keyword, "Verbosity") == 0)
        return true;
      if(_comparer.Compare(keyword, "Views") == 0 || _comparer.Compare(keyword, "Views") == 0)
        return true;
      // Hidden properties are not stored in the base dictionary, so this fallback does not report
      // them.
      return base.ContainsKey(keyword);
    }

    /// <summary>
    /// The message quotes the key exactly as the caller passed it, before any normalization.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(TextFormatter.Format("Keyword not supported: '{0}'", new object[] { keyword }));
    }

    /// <summary>
    /// The base dictionary always holds the string form of the value, for example true becomes
    /// "True" and 600 becomes "600". This keeps it in step with the typed backing field. Null is
    /// stored as null rather than as "".
    /// </summary>
    private void SetValue(string key, object value) {
      base[key] = value == null ? null : Convert.ToString(value);
    }

    public override bool TryGetValue(string key, out object value) {
      // Keys are normalized before matching by stripping all whitespace and lowercasing, so "Auth
      // Scheme", "AuthScheme" and "AUTH  SCHEME" all become "authscheme". Every literal compared
      // below must therefore be written without spaces and in lower case.
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      value = null;
      if(_comparer.Compare(key, "authscheme") == 0) {
        value = AuthScheme;
      } else if(_comparer.Compare(key, "autocache") == 0) {
        value = AutoCache;
      } else if(_comparer.Compare(key, "awsaccesskey") == 0) {
        value = AWSAccessKey;
      } else if(_comparer.Compare(key, "awscognitoregion") == 0) {
        value = AWSCognitoRegion;
      } else if(_comparer.Compare(key, "awsexternalid") == 0) {
        value = AWSExternalId;
      } else if(_comparer.Compare(key, "awsidentitypoolid") == 0) {
        value = AWSIdentityPoolId;
      } else if(_comparer.Compare(key, "awsprincipalarn") == 0) {
        value = AWSPrincipalARN;
      } else if(_comparer.Compare(key, "awsregion") == 0) {
        value = AWSRegion;
      } else if(_comparer.Compare(key, "awsrolearn") == 0) {
        value = AWSRoleARN;
      } else if(_comparer.Compare(key, "awssecretkey") == 0) {
        value = AWSSecretKey;
      } else if(_comparer.Compare(key, "awssessiontoken") == 0) {
        value = AWSSessionToken;
      } else if(_comparer.Compare(key, "awsuserpoolclientappid") == 0) {
        value = AWSUserPoolClientAppId;
      } else if(_comparer.Compare(key, "awsuserpoolclientappsecret") == 0) {
        value = AWSUserPoolClientAppSecret;
      } else if(_comparer.Compare(key, "awsuserpoolid") == 0) {
        value = AWSUserPoolId;
      } else if(_comparer.Compare(key, "browsableschemas") == 0) {
        value = BrowsableSchemas;
      } else if(_comparer.Compare(key, "cacheconnection") == 0) {
        value = CacheConnection;
      } else if(_comparer.Compare(key, "cachelocation") == 0) {
        value = CacheLocation;
      } else if(_comparer.Compare(key, "cachemetadata") == 0) {
        value = CacheMetadata;
      } else if(_comparer.Compare(key, "cacheprovider") == 0) {
        value = CacheProvider;
      } else if(_comparer.Compare(key, "cachetolerance") == 0) {
        value = CacheTolerance;
      } else if(_comparer.Compare(key, "createfoldersondownload") == 0) {
        value = CreateFoldersOnDownload;
      } else if(_comparer.Compare(key, "credentialslocation") == 0) {
        value = CredentialsLocation;
      } else if(_comparer.Compare(key, "customurl") == 0) {
        value = CustomURL;
      } else if(_comparer.Compare(key, "encodefilename") == 0) {
        value = EncodeFilename;
      } else if(_comparer.Compare(key, "firewallpassword") == 0) {
        value = FirewallPassword;
      } else if(_comparer.Compare(key, "firewallport") == 0) {
        value = FirewallPort;
      } else if(_comparer.Compare(key, "firewallserver") == 0) {
        value = FirewallServer;
      } else if(_comparer.Compare(key, "firewalltype") == 0) {
        value = FirewallType;
      } else if(_comparer.Compare(key, "firewalluser") == 0) {
        value = FirewallUser;
      } else if(_comparer.Compare(key, "location") == 0) {
        value = Location;
      } else if(_comparer.Compare(key, "logfile") == 0) {
        value = Logfile;
      } else if(_comparer.Compare(key, "logmodules") == 0) {
        value = LogModules;
      } else if(_comparer.Compare(key, "maximumcolumnsize") == 0) {
        value = MaximumColumnSize;
      } else if(_comparer.Compare(key, "maxlogfilecount") == 0) {
        value = MaxLogFileCount;
      } else if(_comparer.Compare(key, "maxlogfilesize") == 0) {
        value = MaxLogFileSize;
      } else if(_comparer.Compare(key, "maxrows") == 0) {
        value = MaxRows;
      } else if(_comparer.Compare(key, "maxthreads") == 0) {
        value = MaxThreads;
      } else if(_comparer.Compare(key, "mfaserialnumber") == 0) {
        value = MFASerialNumber;
      } else if(_comparer.Compare(key, "mfatoken") == 0) {
        value = MFAToken;
      } else if(_comparer.Compare(key, "offline") == 0) {
        value = Offline;
      } else if(_comparer.Compare(key, "other") == 0) {
        value = Other;
      } else if(_comparer.Compare(key, "password") == 0) {
        value = Password;
      } else if(_comparer.Compare(key, "proxyauthscheme") == 0) {
        value = ProxyAuthScheme;
      } else if(_comparer.Compare(key, "proxyautodetect") == 0) {
        value = ProxyAutoDetect;
      } else if(_comparer.Compare(key, "proxyexceptions") == 0) {
        value = ProxyExceptions;
      } else if(_comparer.Compare(key, "proxypassword") == 0) {
        value = ProxyPassword;
      } else if(_comparer.Compare(key, "proxyport") == 0) {
        value = ProxyPort;
      } else if(_comparer.Compare(key, "proxyserver") == 0) {
        value = ProxyServer;
      } else if(_comparer.Compare(key, "proxyssltype") == 0) {
        value = ProxySSLType;
      } else if(_comparer.Compare(key, "proxyuser") == 0) {
        value = ProxyUser;
      } else if(_comparer.Compare(key, "pseudocolumns") == 0) {
        value = PseudoColumns;
      } else if(_comparer.Compare(key, "rtk") == 0) {
        value = RTK;
      } else if(_comparer.Compare(key, "serversideencryption") == 0) {
        value = ServerSideEncryption;
      } else if(_comparer.Compare(key, "simpleuploadlimit") == 0) {
        value = SimpleUploadLimit;
      } else if(_comparer.Compare(key, "sslservercert") == 0) {
        value = SSLServerCert;
      } else if(_comparer.Compare(key, "ssoexchangeurl") == 0) {
        value = SSOExchangeUrl;
      } else if(_comparer.Compare(key, "ssologinurl") == 0) {
        value = SSOLoginURL;
      } else if(_comparer.Compare(key, "ssoproperties") == 0) {
        value = SSOProperties;
      } else if(_comparer.Compare(key, "tables") == 0) {
        value = Tables;
      } else if(_comparer.Compare(key, "temporarytokenduration") == 0) {
        value = TemporaryTokenDuration;
      } else if(_comparer.Compare(key, "timeout") == 0) {
        value = Timeout;
      } else if(_comparer.Compare(key, "user") == 0) {
        value = User;
      } else if(_comparer.Compare(key, "userdefinedviews") == 0) {
        value = UserDefinedViews;
      } else if(_comparer.Compare(key, "usevirtualhosting") == 0) {
        value = UseVirtualHosting;
      } else if(_comparer.Compare(key, "verbosity") == 0) {
        value = Verbosity;
      } else if(_comparer.Compare(key, "views") == 0) {
        value = Views;
      } else if(ProviderUndocumentedPropertyList.Contains(key)) {
        if(UndocumentedProperties.ContainsKey(key)) {
          value = UndocumentedProperties[key];
        } else {
          value = null;
        }
      } else if(key.StartsWith("_persist_")) {
        value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
      } else {
        return false;
      }
      return true;
    }

    #region Implementation

    /// <summary>
    /// The dictionary is created on first access, so the backing field can be null after Clear.
    /// Code outside this getter must go through it rather than use the field directly.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties
    {
      get
      {
        if (_undocumentedProperties == null)
          _undocumentedProperties = new Dictionary<string, string>();
        return  _undocumentedProperties;
      }
    }
    private Dictionary<string, string> _undocumentedProperties;

    /// <summary>
    /// The hidden-key list is built once per instance, on first use.
    /// </summary>
    private List<string> ProviderUndocumentedPropertyList
    {
      get
      {
        if (_providerUndocumentedPropertyList == null)
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        return _providerUndocumentedPropertyList;
      }
    }
    private List<string> _providerUndocumentedPropertyList;

    /// <summary>
    /// Entries are compared against the normalized key, so each one must be lowercase and contain
    /// no whitespace.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList() {
      return new List<string> {
        "accesskey",
        "allowloadlocalinfile",
        "allowlocalinfile",
        "allownormalizebitasbool",
        "allowreadonlycolumnsinupdate",
        "appendzerosuffixtodecimal",
        "batchsize",
        "booleanasbit",
        "booleancolumnsize",
        "cachecommandtimeout",
        "cachedbhaspoolingenabled",
        "cachedriver",
        "cacheoptions",
        "cacheschema",
        "cachestatusconnection",
        "cachestatusprovider",
        "cachetransactionsize",
        "charset",
        "checkpromptmode",
        "class",
        "clientculture",
        "connectionlifetime",
        "connectonopen",
        "connecttimeout",
        "contentbidiformatstr",
        "convertdatetimetogmt",
        "culture",
        "customizeddefaultschemaname",
        "customizedlog",
        "database",
        "datestringformat",
        "datetimestringformat",
        "dbtable",
        "defaultcolumnsize",
        "defaultdecimalprecision",
        "defaultdecimalscale",
        "defaultdomain",
        "defaultlongvarcharcolumnsize",
        "defaulttimestampscale",
        "directquerylimit",
        "disabletelemetry",
        "driver",
        "driverconfigonly",
        "emptydatevalue",
        "enabledscripttypes",
        "enableforeignkeydetection",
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
        "includedualtable",
        "includesynonyms",
        "invariantdecimalstring",
        "jar",
        "jdbcdriverclassname",
        "jdbcurl",
        "limitkeysize",
        "logprefix",
        "mapbiginttovarchar",
        "maptoint",
        "maptolongvarchar",
        "maptowvarchar",
        "maxkeycolumnsize",
        "maxprecision",
        "metadatabidiformatstr",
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
        "poolidletimeout",
        "poolmaxsize",
        "poolminsize",
        "poolwaittime",
        "preferreddateformats",
        "preloaddatalocation",
        "principalarn",
        "prompt",
        "providerpermissions",
        "pwd",
        "query",
        "querycache",
        "readonly",
        "region",
        "remarksreporting",
        "replaceinvaliddateswithnull",
        "replaceinvalidtypeswithnull",
        "replicateignoredeletederrors",
        "replicateinterval",
        "replicatestartdate",
        "reportmetadataexceptions",
        "returncatalog",
        "returnschema",
        "returnviewsastables",
        "rolearn",
        "schemacacheduration",
        "secretkey",
        "selectmethod",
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
        "uppercaseidentifiers",
        "url",
        "usecacheinaccesslinkedmode",
        "usecolumnlabelascolumnname",
        "useconnectionpooling",
        "useinternalsecurityapi",
        "useragent",
        "username",
        "userviewsschemaname",
        "validatestoredprocedureparameters",
      };
    }

    /// <summary>
    /// This routes a normalized key to its typed property, so both the field and the base
    /// dictionary are updated. It returns false for unknown keys, and the indexer turns that into
    /// an ArgumentException. A value that Convert cannot parse, such as "yes" for a bool or "abc"
    /// for an int, throws a FormatException instead of returning false. A null value becomes "",
    /// false or 0, depending on the property type.
    /// </summary>
    private bool TrySetValue(string key, object value) {
      // This uses the same normalization as TryGetValue, so that a key which can be read can also
      // be written. For example, "Proxy Port" and "proxyport" both set ProxyPort.
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      if(_comparer.Compare(key, "authscheme") == 0) {
        AuthScheme = Convert.ToString(value);
      } else if(_comparer.Compare(key, "autocache") == 0) {
        AutoCache = Convert.ToBoolean(value);
      } else if(_comparer.Compare(key, "awsaccesskey") == 0) {
        AWSAccessKey = Convert.ToString(value);
      } else if(_comparer.Compare(key, "awscognitoregion") == 0) {
        AWSCognitoRegion = Convert.ToString(value);
      } else if(_comparer.Compare(key, "awsexternalid") == 0) {
        AWSExternalId = Convert.ToString(value);
      } else if(_comparer.Compare(key, "awsidentitypoolid") == 0) {
        AWSIdentityPoolId = Convert.ToString(value);
      } else if(_comparer.Compare(key, "awsprincipalarn") == 0) {
        AWSPrincipalARN = Convert.ToString(value);
      } else if(_comparer.Compare(key, "awsregion") == 0) {
        AWSRegion = Convert.ToString(value);
      } else if(_comparer.Compare(key, "awsrolearn") == 0) {
        AWSRoleARN = Convert.ToString(value);
      } else if(_comparer.Compare(key, "awssecretkey") == 0) {
        AWSSecretKey = Convert.ToString(value);
      } else if(_comparer.Compare(key, "awssessiontoken") == 0) {
        AWSSessionToken = Convert.ToString(value);
      } else if(_comparer.Compare(key, "awsuserpoolclientappid") == 0) {
        AWSUserPoolClientAppId = Convert.ToString(value);
      } else if(_comparer.Compare(key, "awsuserpoolclientappsecret") == 0) {
        AWSUserPoolClientAppSecret = Convert.ToString(value);
      } else if(_comparer.Compare(key, "awsuserpoolid") == 0) {
        AWSUserPoolId = Convert.ToString(value);
      } else if(_comparer.Compare(key, "browsableschemas") == 0) {
        BrowsableSchemas = Convert.ToString(value);
      } else if(_comparer.Compare(key, "cacheconnection") == 0) {
        CacheConnection = Convert.ToString(value);
      } else if(_comparer.Compare(key, "cachelocation") == 0) {
        CacheLocation = Convert.ToString(value);
      } else if(_comparer.Compare(key, "cachemetadata") == 0) {
        CacheMetadata = Convert.ToBoolean(value);
      } else if(_comparer.Compare(key, "cacheprovider") == 0) {
        CacheProvider = Convert.ToString(value);
      } else if(_comparer.Compare(key, "cachetolerance") == 0) {
        CacheTolerance = Convert.ToInt32(value);
      } else if(_comparer.Compare(key, "createfoldersondownload") == 0) {
        CreateFoldersOnDownload = Convert.ToBoolean(value);
      } else if(_comparer.Compare(key, "credentialslocation") == 0) {
        CredentialsLocation = Convert.ToString(value);
      } else if(_comparer.Compare(key, "customurl") == 0) {
        CustomURL = Convert.ToString(value);
      } else if(_comparer.Compare(key, "encodefilename") == 0) {
        EncodeFilename = Convert.ToBoolean(value);
      } else if(_comparer.Compare(key, "firewallpassword") == 0) {
        FirewallPassword = Convert.ToString(value);
      } else if(_comparer.Compare(key, "firewallport") == 0) {
        FirewallPort = Convert.ToInt32(value);
      } else if(_comparer.Compare(key, "firewallserver") == 0) {
        FirewallServer = Convert.ToString(value);
      } else if(_comparer.Compare(key, "firewalltype") == 0) {
        FirewallType = Convert.ToString(value);
      } else if(_comparer.Compare(key, "firewalluser") == 0) {
        FirewallUser = Convert.ToString(value);
      } else if(_comparer.Compare(key, "location") == 0) {
        Location = Convert.ToString(value);
      } else if(_comparer.Compare(key, "logfile") == 0) {
        Logfile = Convert.ToString(value);
      } else if(_comparer.Compare(key, "logmodules") == 0) {
        LogModules = Convert.ToString(value);
      } else if(_comparer.Compare(key, "maximumcolumnsize") == 0) {
        MaximumColumnSize = Convert.ToInt32(value);
      } else if(_comparer.Compare(key, "maxlogfilecount") == 0) {
        MaxLogFileCount = Convert.ToInt32(value);
      } else if(_comparer.Compare(key, "maxlogfilesize") == 0) {
        MaxLogFileSize = Convert.ToString(value);
      } else if(_comparer.Compare(key, "maxrows") == 0) {
        MaxRows = Convert.ToInt32(value);
      } else if(_comparer.Compare(key, "maxthreads") == 0) {
        MaxThreads = Convert.ToString(value);
      } else if(_comparer.Compare(key, "mfaserialnumber") == 0) {
        MFASerialNumber = Convert.ToString(value);
      } else if(_comparer.Compare(key, "mfatoken") == 0) {
        MFAToken = Convert.ToString(value);
      } else if(_comparer.Compare(key, "offline") == 0) {
        Offline = Convert.ToBoolean(value);
      } else if(_comparer.Compare(key, "other") == 0) {
        Other = Convert.ToString(value);
      } else if(_comparer.Compare(key, "password") == 0) {
        Password = Convert.ToString(value);
      } else if(_comparer.Compare(key, "proxyauthscheme") == 0) {
        ProxyAuthScheme = Convert.ToString(value);
      } else if(_comparer.Compare(key, "proxyautodetect") == 0) {
        ProxyAutoDetect = Convert.ToBoolean(value);
      } else if(_comparer.Compare(key, "proxyexceptions") == 0) {
        ProxyExceptions = Convert.ToString(value);
      } else if(_comparer.Compare(key, "proxypassword") == 0) {
        ProxyPassword = Convert.ToString(value);
      } else if(_comparer.Compare(key, "proxyport") == 0) {
        ProxyPort = Convert.ToInt32(value);
      } else if(_comparer.Compare(key, "proxyserver") == 0) {
        ProxyServer = Convert.ToString(value);
      } else if(_comparer.Compare(key, "proxyssltype") == 0) {
        ProxySSLType = Convert.ToString(value);
      } else if(_comparer.Compare(key, "proxyuser") == 0) {
        ProxyUser = Convert.ToString(value);
      } else if(_comparer.Compare(key, "pseudocolumns") == 0) {
        PseudoColumns = Convert.ToString(value);
      } else if(_comparer.Compare(key, "rtk") == 0) {
        RTK = Convert.ToString(value);
      } else if(_comparer.Compare(key, "serversideencryption") == 0) {
        ServerSideEncryption = Convert.ToString(value);
      } else if(_comparer.Compare(key, "simpleuploadlimit") == 0) {
        SimpleUploadLimit = Convert.ToString(value);
      } else if(_comparer.Compare(key, "sslservercert") == 0) {
        SSLServerCert = Convert.ToString(value);
      } else if(_comparer.Compare(key, "ssoexchangeurl") == 0) {
        SSOExchangeUrl = Convert.ToString(value);
      } else if(_comparer.Compare(key, "ssologinurl") == 0) {
        SSOLoginURL = Convert.ToString(value);
      } else if(_comparer.Compare(key, "ssoproperties") == 0) {
        SSOProperties = Convert.ToString(value);
      } else if(_comparer.Compare(key, "tables") == 0) {
        Tables = Convert.ToString(value);
      } else if(_comparer.Compare(key, "temporarytokenduration") == 0) {
        TemporaryTokenDuration = Convert.ToString(value);
      } else if(_comparer.Compare(key, "timeout") == 0) {
        Timeout = Convert.ToInt32(value);
      } else if(_comparer.Compare(key, "user") == 0) {
        User = Convert.ToString(value);
      } else if(_comparer.Compare(key, "userdefinedviews") == 0) {
        UserDefinedViews = Convert.ToString(value);
      } else if(_comparer.Compare(key, "usevirtualhosting") == 0) {
        UseVirtualHosting = Convert.ToBoolean(value);
      } else if(_comparer.Compare(key, "verbosity") == 0) {
        Verbosity = Convert.ToString(value);
      } else if(_comparer.Compare(key, "views") == 0) {
        Views = Convert.ToString(value);
      } else if(ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
        if(UndocumentedProperties.ContainsKey(key)) {
          UndocumentedProperties[key] = Convert.ToString(value);
        } else {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }
      } else {
        return false;
      }
      return true;
    }

    /// <summary>
    /// This hides the base property, so the custom writer is used only when the builder is accessed
    /// through this type. Through a DbConnectionStringBuilder reference, the base implementation is
    /// used instead.
    /// </summary>
    public new string ConnectionString {
      get {
        ConnectionStringWriter builder = new ConnectionStringWriter();
        // Known properties are written in the order of Keys. Only keys that ShouldSerialize
        // reports as present in the base dictionary are written, which means only properties that
        // have been set. Each keyword is lowercased, for example "Auth Scheme" becomes "auth
        // scheme".
        foreach (string key in Keys) {
          string keyword = key.ToLowerInvariant();
          object value;
          if (ShouldSerialize(keyword) && TryGetValue(keyword, out value)) {
            // Values are formatted with the invariant culture so numbers do not pick up
            // culture-specific formatting. The indexer is read a second time here rather than
            // reusing value.
            builder.Append(keyword, this[keyword] == null ? null: Convert.ToString(this[keyword], System.Globalization.CultureInfo.InvariantCulture));
          }
        }
        // Hidden properties are appended after the documented ones, in the order of the hidden-key
        // list, and only those that have been set. Their keys are already stored lowercased.
        foreach(string key in this.ProviderUndocumentedPropertyList)
        {
          string keyword = key.ToLowerInvariant();
          if (UndocumentedProperties.ContainsKey(keyword))
          {
            builder.Append(keyword, UndocumentedProperties[keyword]);
          }
        }
        return builder.ToConnectionString();
      }
      set {
        // A null or empty string goes straight to the base class without being parsed.
        if (String.IsNullOrEmpty(value)) {
          base.ConnectionString = value;
          return;
        }
        // The string is re-read pair by pair and rebuilt with the writer before it reaches the
        // base class. This way the base class receives it in the writer's format.
        ConnectionStringParser parser = new ConnectionStringParser(value);
        ConnectionStringWriter builder = new ConnectionStringWriter();
        ConnectionStringNameValuePair pair;
        while((pair = parser.ReadNameValuePair()) != null)
          builder.Append(pair.Name, pair.Value);
        base.ConnectionString = builder.ToConnectionString();
      }
    }
    
    #endregion

    /// <summary>
    /// The pattern matches any run of whitespace, so "Proxy  SSL Type" normalizes to
    /// "proxyssltype".
    /// </summary>
    private static Regex regex = new System.Text.RegularExpressions.Regex(@"\s+");
    private ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// Key comparisons ignore case using ordinal rules, so the result does not depend on the
    /// current culture.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
  }
}
