using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using DataProvider;

namespace ZenraRa {
/// <summary>
/// The class-level type converter controls how a property grid orders and presents the properties
/// declared below.
/// </summary>
[DefaultProperty("Buckets")]
[TypeConverter(typeof(AmazonS3ConnectionStringBuilderPropertySorter))]
public class AmazonS3ConnectionStringBuilder : DbConnectionStringBuilder
{
  /// <summary>
  /// Created lazily by PropertyManagerInternal. The ConnectionString setter replaces it whenever a
  /// non-empty string is assigned, so every typed property then reads from the new instance.
  /// </summary>
  ConnectionPropertyManager _platPropertyManager;
  Dictionary<string, string> _undocumentedProperties;
  CookieJar _userInputProperties;
  List<string> _providerUndocumentedPropertyList;

  /// <summary>
  /// Cached on the first read of Keys. It is never reset, not even by Clear or by assigning a new
  /// connection string.
  /// </summary>
  private ReadOnlyCollection<string> _validKeyWords = null;
  private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
	/// <summary>
	/// Strips every run of whitespace, so "Auth Scheme" and "AuthScheme" both normalise to the
	/// lookup key "authscheme".
	/// </summary>
	static Regex regex = new Regex(@"\s+");

  public AmazonS3ConnectionStringBuilder() : this("")
  {
  }

  public AmazonS3ConnectionStringBuilder(string connString) 
  {
    ConnectionString = connString;
  }
  
  /// <summary>
  /// Hidden from property grids. The typed properties below store their values here, and SetValue
  /// also mirrors them into the base dictionary.
  /// </summary>
  [Browsable(false)] 
  internal ConnectionPropertyManager PropertyManagerInternal 
  {
		get 
		{
			// The first access without a prior connection string builds the manager from null
			// rather than from a platform name.
			if (_platPropertyManager == null) {
				_platPropertyManager = ConnectionPropertyManager.c(null);
			}
			return _platPropertyManager;
		}
	}

  /// <summary>
  /// Scans for the literal "EvdeFenApp", case-sensitive, and returns the text after its first '='
  /// up to the next ';'. For "EvdeFenApp=abc;x=1" it returns "abc". It returns "odbc" when the
  /// marker is absent, is not followed by a space or '=', or has nothing after the '='.
  /// </summary>
  private static string GetPlatform(String connString) {
    string tmp = "odbc";
    int idx = connString.IndexOf("EvdeFenApp");
    int evdeFenAppLen = "EvdeFenApp".Length;
    // The bounds check comes before the character index, so a marker at the very end of the string
    // falls back to "odbc" rather than reading past the end.
    if (idx > -1 && idx + evdeFenAppLen < connString.Length && 
    (connString[idx+evdeFenAppLen] == (' ') ||
    connString[idx+evdeFenAppLen] == ('='))) {
      // The search for ';' starts at the marker, so a semicolon earlier in the string does not cut
      // the value short.
      int lidx = connString.IndexOf(";", idx);
      String sa = String.Empty;
      if (lidx > -1) {
        sa = connString.Substring(idx, (lidx-idx));
      } else {
        sa = connString.Substring(idx);
      }
      // If a space follows the marker, the first '=' may lie further on. For "EvdeFenApp = abc"
      // the result is " abc", with its leading space kept.
      int ei = sa.IndexOf("=");

      // A trailing '=' with nothing after it leaves the "odbc" default in place.
      if (ei > -1 && ei+1 < sa.Length) {
        tmp = sa.Substring(ei + 1);
      }
    }
    return tmp;

  }

  #region Properties

  
	/// <summary>
	/// The getter builds the string from the manager's keywords and the undocumented list, not from
	/// the base dictionary. Keys with a null value, or for which ShouldSerialize is false, are left
	/// out.
	/// </summary>
	public string ConnectionString {
    get {
      ConnectionStringWriter newBuilder = new ConnectionStringWriter();
        
      String key, s;
      Object o;
      foreach (String kwd in Keys) {
        // Keys are lower-cased before lookup and output, so the produced string always uses
        // lower-case keywords.
        key = kwd.ToLowerInvariant();
        if (ShouldSerialize(key) && TryGetValue(key, out o)) {
          newBuilder.AppendPair(key, this[key] == null ? null 
            : Convert.ToString(this[key], CultureInfo.InvariantCulture));
        }
      }
      // Undocumented properties are written after the documented ones, in the fixed order of the
      // default list. Entries stored under any other key are not written.
      foreach (string kwd in ProviderUndocumentedPropertyList) {
        key = kwd.ToLowerInvariant();
        if (UndocumentedProperties.ContainsKey(key)) {
          newBuilder.AppendPair(key, UndocumentedProperties[key]);
        } 
      }
      s = newBuilder.BuildString();
      return s;
    }
    set {
      // A null or empty value resets only the base dictionary. The manager and the undocumented
      // entries keep their previous contents.
      if (String.IsNullOrEmpty(value)) {
        base.ConnectionString = value;
      } else {
         // The manager has to be rebuilt for the platform taken from the new string before the
         // pairs are parsed, because later lookups go through it.
         _platPropertyManager = ConnectionPropertyManager.c(GetPlatform(value));
         ConnectionStringParser kvp = new ConnectionStringParser(value);
         ConnectionStringWriter newBuilder = new ConnectionStringWriter();
         SettingEntry kv;
         // Each parsed pair is re-appended in the order read, and the base string is set from the
         // rebuilt text. The typed properties are read from the newly created manager.
         while ((kv = kvp.ReadPair()) != null) {
            newBuilder.AppendPair(kv.Value, kv.Label);
         }
         base.ConnectionString = newBuilder.BuildString();
      }

      
    }
  }




        /// <summary>
///  
///               Specifies the type of authentication to use when connecting to Amazon S3. If this property is left blank, the default authentication is used.
///               
/// </summary>
[Category("AWS Authentication")]
[DisplayName("Auth Scheme")]
[Description("Specifies the type of authentication to use when connecting to Amazon S3. If this property is left blank, the default authentication is used.")]
[DefaultValue("AwsRootKeys")]
[RefreshProperties(RefreshProperties.All)]
[CandidateValue("ADFS,AwsRootKeys,AwsIAMRoles,AwsEC2Roles,AwsWebIdentity,AwsCredentialsFile,Okta,TemporaryCredentials,PingFederate,AwsCognitoBasic,AwsCognitoSrp")]
[TypeConverter(typeof(AmazonS3ConnectionStringBuilderConverter))]
public  string AuthScheme {
	// Each typed property reads from its own member on the manager, and its setter writes both
	// that member and the base dictionary under the display name. The two must use the same
	// keyword, or the value read back will differ from the one written.
	get {
		return PropertyManagerInternal.jo;
	}

	set {
    PropertyManagerInternal.jo = value;
    // SetValue also records the value in UserInputProperties under "authscheme", the
    // whitespace-free lower-case form of this name.
    this.SetValue("Auth Scheme", value);
	}
}

        /// <summary>
///  
///               Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.
///               
/// </summary>
[DisplayName("Auto Cache")]
[Category("Caching")]
[Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
[DefaultValue(false)]
[RefreshProperties(RefreshProperties.All)]
public  bool AutoCache {
	get {
		return PropertyManagerInternal.jr;
	}

	set {
    PropertyManagerInternal.jr = value;
    this.SetValue("Auto Cache", value);
	}
}

        /// <summary>
///  
///                Specifies your AWS account access key. This value is accessible from your AWS security credentials page.
///               
/// </summary>
[MyBrowsable]
[Category("AWS Authentication")]
[DisplayName("AWS Access Key")]
[Description("Specifies your AWS account access key. This value is accessible from your AWS security credentials page.")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
public  string AWSAccessKey {
	get {
		return PropertyManagerInternal.q;
	}

	set {
    PropertyManagerInternal.q = value;
    this.SetValue("AWS Access Key", value);
	}
}

        /// <summary>
///  
///               The hosting region for AWS Cognito.
///               
/// </summary>
[Category("AWS Authentication")]
[DisplayName("AWS Cognito Region")]
[Description("The hosting region for AWS Cognito.")]
[DefaultValue("NORTHERNVIRGINIA")]
[RefreshProperties(RefreshProperties.All)]
[CandidateValue("OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,HYDERABAD,JAKARTA,MALAYSIA,MELBOURNE,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,CALGARY,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,SPAIN,STOCKHOLM,ZURICH,TELAVIV,BAHRAIN,UAE,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST,ISOLATEDUSEAST,ISOLATEDUSEASTB,ISOLATEDUSWEST,ISOLATEDEUWEST")]
[TypeConverter(typeof(AmazonS3ConnectionStringBuilderConverter))]
public  string AWSCognitoRegion {
	get {
		return PropertyManagerInternal.l;
	}

	set {
    PropertyManagerInternal.l = value;
    this.SetValue("AWS Cognito Region", value);
	}
}

        /// <summary>
///  
///               A unique identifier that might be required when you assume a role in another account.
///               
/// </summary>
[MyBrowsable]
[DefaultValue("")]
[Category("AWS Authentication")]
[DisplayName("AWS External Id")]
[Description("A unique identifier that might be required when you assume a role in another account.")]
[RefreshProperties(RefreshProperties.All)]
public  string AWSExternalId {
	get {
		return PropertyManagerInternal.f;
	}

	set {
    PropertyManagerInternal.f = value;
    this.SetValue("AWS External Id", value);
	}
}

        /// <summary>
///  
///               The Identity Pool Id.
///               
/// </summary>
[Category("AWS Authentication")]
[DisplayName("AWS Identity Pool Id")]
[Description("The Identity Pool Id.")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
public  string AWSIdentityPoolId {
	get {
		return PropertyManagerInternal.kd;
	}

	set {
    PropertyManagerInternal.kd = value;
    this.SetValue("AWS Identity Pool Id", value);
	}
}

        /// <summary>
///  
///               The ARN of the SAML Identity provider in your AWS account.
///               
/// </summary>
[DisplayName("AWS Principal ARN")]
[Description("The ARN of the SAML Identity provider in your AWS account.")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[Category("AWS Authentication")]
public  string AWSPrincipalARN {
	get {
		return PropertyManagerInternal.kj;
	}

	set {
    PropertyManagerInternal.kj = value;
    this.SetValue("AWS Principal ARN", value);
	}
}

        /// <summary>
///  
///               The hosting region for your Amazon Web Services.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Category("AWS Authentication")]
[DefaultValue("NORTHERNVIRGINIA")]
[MyBrowsable]
[DisplayName("AWS Region")]
[CandidateValue("OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,HYDERABAD,JAKARTA,MALAYSIA,MELBOURNE,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,CALGARY,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,SPAIN,STOCKHOLM,ZURICH,TELAVIV,BAHRAIN,UAE,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST,ISOLATEDUSEAST,ISOLATEDUSEASTB,ISOLATEDUSWEST,ISOLATEDEUWEST")]
[TypeConverter(typeof(AmazonS3ConnectionStringBuilderConverter))]
[Description("The hosting region for your Amazon Web Services.")]
public  string AWSRegion {
	get {
		return PropertyManagerInternal.i;
	}

	set {
    PropertyManagerInternal.i = value;
    this.SetValue("AWS Region", value);
	}
}

        /// <summary>
///  
///               The Amazon Resource Name of the role to use when authenticating.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Category("AWS Authentication")]
[DefaultValue("")]
[MyBrowsable]
[DisplayName("AWS Role ARN")]
[Description("The Amazon Resource Name of the role to use when authenticating.")]
public  string AWSRoleARN {
	get {
		return PropertyManagerInternal.g;
	}

	set {
    PropertyManagerInternal.g = value;
    this.SetValue("AWS Role ARN", value);
	}
}

        /// <summary>
///  
///               Your AWS account secret key. This value is accessible from your AWS security credentials page.
///               
/// </summary>
[MyBrowsable]
[Category("AWS Authentication")]
[DisplayName("AWS Secret Key")]
[Description("Your AWS account secret key. This value is accessible from your AWS security credentials page.")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
public  string AWSSecretKey {
	get {
		return PropertyManagerInternal.j;
	}

	set {
    PropertyManagerInternal.j = value;
    this.SetValue("AWS Secret Key", value);
	}
}

        /// <summary>
///  
///               Your AWS session token.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Category("AWS Authentication")]
[DefaultValue("")]
[DisplayName("AWS Session Token")]
[Description("Your AWS session token.")]
public  string AWSSessionToken {
	get {
		return PropertyManagerInternal.n;
	}

	set {
    PropertyManagerInternal.n = value;
    this.SetValue("AWS Session Token", value);
	}
}

        /// <summary>
///  
///               The User Pool Client App Id.
///               
/// </summary>
[Category("AWS Authentication")]
[DefaultValue("")]
[DisplayName("AWS User Pool Client App Id")]
[Description("The User Pool Client App Id.")]
[RefreshProperties(RefreshProperties.All)]
public  string AWSUserPoolClientAppId {
	get {
		return PropertyManagerInternal.m;
	}

	set {
    PropertyManagerInternal.m = value;
    this.SetValue("AWS User Pool Client App Id", value);
	}
}

        /// <summary>
///  
///               Optional. The User Pool Client App Secret.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Category("AWS Authentication")]
[DefaultValue("")]
[DisplayName("AWS User Pool Client App Secret")]
[Description("Optional. The User Pool Client App Secret.")]
public  string AWSUserPoolClientAppSecret {
	get {
		return PropertyManagerInternal.h;
	}

	set {
    PropertyManagerInternal.h = value;
    this.SetValue("AWS User Pool Client App Secret", value);
	}
}

        /// <summary>
///  
///               The User Pool Id.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Category("AWS Authentication")]
[DefaultValue("")]
[DisplayName("AWS User Pool Id")]
[Description("The User Pool Id.")]
public  string AWSUserPoolId {
	get {
		return PropertyManagerInternal.y;
	}

	set {
    PropertyManagerInternal.y = value;
    this.SetValue("AWS User Pool Id", value);
	}
}

        /// <summary>
///  
///               The OAuth 2.0 access token or OpenID Connect ID token that is provided by an identity provider.
///               
/// </summary>
[Category("AWS Authentication")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("AWS Web Identity Token")]
[Description("The OAuth 2.0 access token or OpenID Connect ID token that is provided by an identity provider.")]
public  string AWSWebIdentityToken {
	get {
		return PropertyManagerInternal.a;
	}

	set {
    PropertyManagerInternal.a = value;
    this.SetValue("AWS Web Identity Token", value);
	}
}

        /// <summary>
///  
///               Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Category("")]
[DefaultValue(0)]
[DisplayName("Batch Size")]
[Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
public  int BatchSize {
	// The description states that 0 submits the whole batch as a single request.
	get {
		return PropertyManagerInternal.E;
	}

	set {
    PropertyManagerInternal.E = value;
    this.SetValue("Batch Size", value);
	}
}

        /// <summary>
///  
///               Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .
///               
/// </summary>
[DefaultValue("")]
[DisplayName("Browsable Schemas")]
[Category("Schema")]
[RefreshProperties(RefreshProperties.All)]
[Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
public  string BrowsableSchemas {
	get {
		return PropertyManagerInternal.s;
	}

	set {
    PropertyManagerInternal.s = value;
    this.SetValue("Browsable Schemas", value);
	}
}

        /// <summary>
///  
///               A list of buckets comma-delimited (ex: bucket1,bucket2,..). If left empty, ListAllMyBuckets operation will be used to find them automatically.
///               
/// </summary>
[DisplayName("Buckets")]
[Category("Connection")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[Description("A list of buckets comma-delimited (ex: bucket1,bucket2,..). If left empty, ListAllMyBuckets operation will be used to find them automatically.")]
public  string Buckets {
	get {
		return PropertyManagerInternal.d;
	}

	set {
    PropertyManagerInternal.d = value;
    this.SetValue("Buckets", value);
	}
}

        /// <summary>
///  
///               The connection string for the specified cache database.
///               
/// </summary>
[DefaultValue("")]
[Description("The connection string for the specified cache database.")]
[Category("Caching")]
[DisplayName("Cache Connection")]
[RefreshProperties(RefreshProperties.All)]
public  string CacheConnection {
	get {
		return PropertyManagerInternal.p;
	}

	set {
    PropertyManagerInternal.p = value;
    this.SetValue("Cache Connection", value);
	}
}

        /// <summary>
///  
///               The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.
///               
/// </summary>
[Category("Caching")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Cache Driver")]
[Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
public  string CacheDriver {
	get {
		return PropertyManagerInternal.ks;
	}

	set {
    PropertyManagerInternal.ks = value;
    this.SetValue("Cache Driver", value);
	}
}

        /// <summary>
///  
///               Specifies the path to the cache when caching to a file.
///               
/// </summary>
[DefaultValue("%APPDATA%\\EvdeFen\\AmazonS3 Data Provider")]
[RefreshProperties(RefreshProperties.All)]
[Category("Caching")]
[Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
[DisplayName("Cache Location")]
[Description("Specifies the path to the cache when caching to a file.")]
public  string CacheLocation {
	get {
		return PropertyManagerInternal.K;
	}

	set {
    PropertyManagerInternal.K = value;
    this.SetValue("Cache Location", value);
	}
}

        /// <summary>
///  
///               Determines whether the provider caches table metadata to a file-based cache database.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Category("Caching")]
[DefaultValue(false)]
[DisplayName("Cache Metadata")]
[Description("Determines whether the provider caches table metadata to a file-based cache database.")]
public  bool CacheMetadata {
	get {
		return PropertyManagerInternal.b;
	}

	set {
    PropertyManagerInternal.b = value;
    this.SetValue("Cache Metadata", value);
	}
}

        /// <summary>
///  
///               The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Category("Caching")]
[DefaultValue("")]
[DisplayName("Cache Provider")]
[Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
public  string CacheProvider {
	get {
		return PropertyManagerInternal.u;
	}

	set {
    PropertyManagerInternal.u = value;
    this.SetValue("Cache Provider", value);
	}
}

        /// <summary>
///  
///               The tolerance, in seconds, for stale data in the specified cache database.
///               
/// </summary>
[DefaultValue(600)]
[Description("The tolerance, in seconds, for stale data in the specified cache database.")]
[RefreshProperties(RefreshProperties.All)]
[Category("Caching")]
[DisplayName("Cache Tolerance")]
public  int CacheTolerance {
	// Expressed in seconds; the default of 600 is ten minutes.
	get {
		return PropertyManagerInternal.ma;
	}

	set {
    PropertyManagerInternal.ma = value;
    this.SetValue("Cache Tolerance", value);
	}
}

        /// <summary>
///  
///               Automatically create the destination folder during execution of DownloadObjects Stored Procedure.
///               
/// </summary>
[DefaultValue(false)]
[Category("")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Create Folders On Download")]
[Description("Automatically create the destination folder during execution of DownloadObjects Stored Procedure.")]
public  bool CreateFoldersOnDownload {
	get {
		return PropertyManagerInternal.mu;
	}

	set {
    PropertyManagerInternal.mu = value;
    this.SetValue("Create Folders On Download", value);
	}
}

        /// <summary>
///  
///               The location of the settings file where MFA credentials are saved.
///               
/// </summary>
[Category("AWS Authentication")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Credentials Location")]
[Description("The location of the settings file where MFA credentials are saved.")]
[DefaultValue("%APPDATA%\\EvdeFen\\AmazonS3 Data Provider\\CredentialsFile.txt")]
[Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
public  string CredentialsLocation {
	get {
		return PropertyManagerInternal.B;
	}

	set {
    PropertyManagerInternal.B = value;
    this.SetValue("Credentials Location", value);
	}
}

        /// <summary>
///  
///               The custom URL to the S3 based service. Specify this URL if the S3 based service has a different URL from the 'amazonaws.com'. Make sure to specify the full URL. For example: CustomURL=http://127.0.0.1:9000. Please note that in a custom S3 based service, views other than Buckets and Objects might not be supported to work with or might need to be configured on the custom service itself.
///               
/// </summary>
[DefaultValue("")]
[Description("The custom URL to the S3 based service. Specify this URL if the S3 based service has a different URL from the 'amazonaws.com'. Make sure to specify the full URL. For example: CustomURL=http://127.0.0.1:9000. Please note that in a custom S3 based service, views other than Buckets and Objects might not be supported to work with or might need to be configured on the custom service itself.")]
[RefreshProperties(RefreshProperties.All)]
[Category("Connection")]
[DisplayName("Custom URL")]
public  string CustomURL {
	get {
		return PropertyManagerInternal.o;
	}

	set {
    PropertyManagerInternal.o = value;
    this.SetValue("Custom URL", value);
	}
}

        /// <summary>
///  
///               This property is used for the Oracle Database Gateway for ODBC.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Default Domain")]
[Category("")]
[DefaultValue("")]
[Description("This property is used for the Oracle Database Gateway for ODBC.")]
public  string DefaultDomain {
	get {
		return PropertyManagerInternal.nd;
	}

	set {
    PropertyManagerInternal.nd = value;
    this.SetValue("Default Domain", value);
	}
}

        /// <summary>
///  
///               Whether to detect the foreign keys in ODBC.
///               
/// </summary>
[Description("Whether to detect the foreign keys in ODBC.")]
[DisplayName("Enable Foreign Key Detection")]
[DefaultValue(false)]
[RefreshProperties(RefreshProperties.All)]
[Category("")]
public  bool EnableForeignKeyDetection {
	get {
		return PropertyManagerInternal.S;
	}

	set {
    PropertyManagerInternal.S = value;
    this.SetValue("Enable Foreign Key Detection", value);
	}
}

        /// <summary>
///  
///               Determines if the local file path in DownloadObjects Stored Procedure should be encoded.
///               
/// </summary>
[DisplayName("Encode Filename")]
[Description("Determines if the local file path in DownloadObjects Stored Procedure should be encoded.")]
[DefaultValue(true)]
[RefreshProperties(RefreshProperties.All)]
[Category("")]
public  bool EncodeFilename {
	get {
		return PropertyManagerInternal.ng;
	}

	set {
    PropertyManagerInternal.ng = value;
    this.SetValue("Encode Filename", value);
	}
}

        /// <summary>
///  
///               Specifies the password of the user account authenticating to a proxy-based firewall.
///               
/// </summary>
[PasswordPropertyText(true)]
[DisplayName("Firewall Password")]
[Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
[RefreshProperties(RefreshProperties.All)]
[Category("Firewall")]
[DefaultValue("")]
public  string FirewallPassword {
	get {
		return PropertyManagerInternal.v;
	}

	set {
    PropertyManagerInternal.v = value;
    this.SetValue("Firewall Password", value);
	}
}

        /// <summary>
///  
///               Specifies the TCP port to be used for a proxy-based firewall.
///               
/// </summary>
[Category("Firewall")]
[DefaultValue(0)]
[DisplayName("Firewall Port")]
[Description("Specifies the TCP port to be used for a proxy-based firewall.")]
[RefreshProperties(RefreshProperties.All)]
public  int FirewallPort {
	get {
		return PropertyManagerInternal.P;
	}

	set {
    PropertyManagerInternal.P = value;
    this.SetValue("Firewall Port", value);
	}
}

        /// <summary>
///  
///               Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Category("Firewall")]
[DefaultValue("")]
[DisplayName("Firewall Server")]
[Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
public  string FirewallServer {
	get {
		return PropertyManagerInternal.x;
	}

	set {
    PropertyManagerInternal.x = value;
    this.SetValue("Firewall Server", value);
	}
}

        /// <summary>
///  
///               Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.
///               
/// </summary>
[Category("Firewall")]
[DisplayName("Firewall Type")]
[Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
[TypeConverter(typeof(AmazonS3ConnectionStringBuilderConverter))]
[DefaultValue("NONE")]
[RefreshProperties(RefreshProperties.All)]
public  string FirewallType {
	get {
		return PropertyManagerInternal.Z;
	}

	set {
    PropertyManagerInternal.Z = value;
    this.SetValue("Firewall Type", value);
	}
}

        /// <summary>
///  
///               Identifies the user ID of the account authenticating to a proxy-based firewall.
///               
/// </summary>
[Category("Firewall")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[DisplayName("Firewall User")]
[Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
public  string FirewallUser {
	get {
		return PropertyManagerInternal.qc;
	}

	set {
    PropertyManagerInternal.qc = value;
    this.SetValue("Firewall User", value);
	}
}

        /// <summary>
///  
///               Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
///               
/// </summary>
[DefaultValue(false)]
[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Include Dual Table")]
[Category("")]
public  bool IncludeDualTable {
	get {
		return PropertyManagerInternal.C;
	}

	set {
    PropertyManagerInternal.C = value;
    this.SetValue("Include Dual Table", value);
	}
}

        /// <summary>
///  
///               The maximum length of a primary key column.
///               
/// </summary>
[DefaultValue(255)]
[RefreshProperties(RefreshProperties.All)]
[Description("The maximum length of a primary key column.")]
[Category("")]
[DisplayName("Limit Key Size")]
public  int LimitKeySize {
	get {
		return PropertyManagerInternal.ni;
	}

	set {
    PropertyManagerInternal.ni = value;
    this.SetValue("Limit Key Size", value);
	}
}

        /// <summary>
///  
///               Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.
///               
/// </summary>
[Category("Schema")]
[Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
[DisplayName("Location")]
[Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
[DefaultValue("%APPDATA%\\EvdeFen\\AmazonS3 Data Provider\\Schema")]
[RefreshProperties(RefreshProperties.All)]
public  string Location {
	get {
		return PropertyManagerInternal.qq;
	}

	set {
    PropertyManagerInternal.qq = value;
    this.SetValue("Location", value);
	}
}

        /// <summary>
///  
///               Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.
///               
/// </summary>
[DisplayName("Logfile")]
[RefreshProperties(RefreshProperties.All)]
[Category("Logging")]
[DefaultValue("")]
[Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
[Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
public  string Logfile {
	get {
		return PropertyManagerInternal.ql;
	}

	set {
    PropertyManagerInternal.ql = value;
    this.SetValue("Logfile", value);
	}
}

        /// <summary>
///  
///               Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Category("Logging")]
[DefaultValue("")]
[DisplayName("Log Modules")]
[Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
public  string LogModules {
  get {
		return PropertyManagerInternal.qf;
	}

	set {
    PropertyManagerInternal.qf = value;
    this.SetValue("Log Modules", value);
	}
}

        /// <summary>
///  
///               This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.
///               
/// </summary>
[Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
[DefaultValue(false)]
[DisplayName("Map Bigint To Varchar")]
[RefreshProperties(RefreshProperties.All)]
[Category("")]
public  bool MapBigintToVarchar {
	get {
		return PropertyManagerInternal.U;
	}

	set {
    PropertyManagerInternal.U = value;
    this.SetValue("Map Bigint To Varchar", value);
	}
}

        /// <summary>
///  
///               This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
///               
/// </summary>
[DefaultValue(false)]
[Category("")]
[DisplayName("Map To Int")]
[RefreshProperties(RefreshProperties.All)]
[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
public  bool MapToInt {
	get {
		return PropertyManagerInternal.W;
	}

	set {
    PropertyManagerInternal.W = value;
    this.SetValue("Map To Int", value);
	}
}

        /// <summary>
///  
///               This property controls whether or not a column is returned as SQL_LONGVARCHAR.
///               
/// </summary>
[Category("")]
[DefaultValue("-1")]
[DisplayName("Map To Long Varchar")]
[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
[RefreshProperties(RefreshProperties.All)]
public  string MapToLongVarchar {
	get {
		return PropertyManagerInternal.qt;
	}

	set {
    PropertyManagerInternal.qt = value;
    this.SetValue("Map To Long Varchar", value);
	}
}

        /// <summary>
///  
///               This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
///               
/// </summary>
[DisplayName("Map To WVarchar")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue(true)]
[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
[Category("")]
public  bool MapToWVarchar {
	get {
		return PropertyManagerInternal.nj;
	}

	set {
    PropertyManagerInternal.nj = value;
    this.SetValue("Map To WVarchar", value);
	}
}

        /// <summary>
///  
///               The maximum column size.
///               
/// </summary>
[Category("")]
[Description("The maximum column size.")]
[DisplayName("Maximum Column Size")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue(16000)]
public  int MaximumColumnSize {
	get {
		return PropertyManagerInternal.nl;
	}

	set {
    PropertyManagerInternal.nl = value;
    this.SetValue("Maximum Column Size", value);
	}
}

        /// <summary>
///  
///               Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Max Log File Count")]
[Category("Logging")]
[DefaultValue(-1)]
[Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
public  int MaxLogFileCount {
	// The default of -1 is stored as a plain int here; its meaning is decided where the value is
	// used.
	get {
		return PropertyManagerInternal.M;
	}

	set {
    PropertyManagerInternal.M = value;
    this.SetValue("Max Log File Count", value);
	}
}

        /// <summary>
///  
///               Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.
///               
/// </summary>
[DisplayName("Max Log File Size")]
[Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
[DefaultValue("100MB")]
[RefreshProperties(RefreshProperties.All)]
[Category("Logging")]
public  string MaxLogFileSize {
	// Kept as a string so that values with units, such as "100MB", pass through unchanged.
	get {
		return PropertyManagerInternal.qw;
	}

	set {
    PropertyManagerInternal.qw = value;
    this.SetValue("Max Log File Size", value);
	}
}

        /// <summary>
///  
///               Specifies the maximum rows returned for queries without aggregation or GROUP BY.
///               
/// </summary>
[Category("")]
[Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
[DefaultValue(-1)]
[DisplayName("Max Rows")]
[RefreshProperties(RefreshProperties.All)]
public  int MaxRows {
	get {
		return PropertyManagerInternal.Q;
	}

	set {
    PropertyManagerInternal.Q = value;
    this.SetValue("Max Rows", value);
	}
}

        /// <summary>
///  
///               Specifies the number of concurrent requests.
///               
/// </summary>
[Category("")]
[Description("Specifies the number of concurrent requests.")]
[DefaultValue("5")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Max Threads")]
public  string MaxThreads {
	// Typed as a string with default "5", so no numeric range is enforced here.
	get {
		return PropertyManagerInternal.qi;
	}

	set {
    PropertyManagerInternal.qi = value;
    this.SetValue("Max Threads", value);
	}
}

        /// <summary>
///  
///               The serial number of the MFA device if one is being used.
///               
/// </summary>
[Category("AWS Authentication")]
[Description("The serial number of the MFA device if one is being used.")]
[DefaultValue("")]
[DisplayName("MFA Serial Number")]
[RefreshProperties(RefreshProperties.All)]
public  string MFASerialNumber {
	get {
		return PropertyManagerInternal.qg;
	}

	set {
    PropertyManagerInternal.qg = value;
    this.SetValue("MFA Serial Number", value);
	}
}

        /// <summary>
///  
///               The temporary token available from your MFA device.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[DisplayName("MFA Token")]
[Category("AWS Authentication")]
[Description("The temporary token available from your MFA device.")]
public  string MFAToken {
	get {
		return PropertyManagerInternal.qj;
	}

	set {
    PropertyManagerInternal.qj = value;
    this.SetValue("MFA Token", value);
	}
}

        /// <summary>
///  
///               Get the data from the specified cache database instead of live Amazon S3 data.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Category("Caching")]
[Description("Get the data from the specified cache database instead of live Amazon S3 data.")]
[DisplayName("Offline")]
[DefaultValue(false)]
public  bool Offline {
	get {
		return PropertyManagerInternal.J;
	}

	set {
    PropertyManagerInternal.J = value;
    this.SetValue("Offline", value);
	}
}

        /// <summary>
///  
///               Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.
///               
/// </summary>
[DisplayName("Other")]
[RefreshProperties(RefreshProperties.All)]
[Category("")]
[Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
[DefaultValue("")]
public  string Other {
	get {
		return PropertyManagerInternal.qn;
	}

	set {
    PropertyManagerInternal.qn = value;
    this.SetValue("Other", value);
	}
}

        /// <summary>
///  
///               The password used to authenticate the IDP user via SSO.
///               
/// </summary>
[DisplayName("Password")]
[MyBrowsable]
[Category("SSO")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[PasswordPropertyText(true)]
[Description("The password used to authenticate the IDP user via SSO.")]
public  string Password {
	get {
		return PropertyManagerInternal.qm;
	}

	set {
    PropertyManagerInternal.qm = value;
    this.SetValue("Password", value);
	}
}

        /// <summary>
///  
///               Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.
///               
/// </summary>
[DisplayName("Proxy Auth Scheme")]
[RefreshProperties(RefreshProperties.All)]
[Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
[DefaultValue("BASIC")]
[Category("Proxy")]
[TypeConverter(typeof(AmazonS3ConnectionStringBuilderConverter))]
public  string ProxyAuthScheme {
	get {
		return PropertyManagerInternal.qh;
	}

	set {
    PropertyManagerInternal.qh = value;
    this.SetValue("Proxy Auth Scheme", value);
	}
}

        /// <summary>
///  
///               Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[DefaultValue(true)]
[Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
[DisplayName("Proxy Auto Detect")]
[Category("Proxy")]
public  bool ProxyAutoDetect {
	get {
		return PropertyManagerInternal.ns;
	}

	set {
    PropertyManagerInternal.ns = value;
    this.SetValue("Proxy Auto Detect", value);
	}
}

        /// <summary>
///  
///               A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.
///               
/// </summary>
[Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
[Category("Proxy")]
[DisplayName("Proxy Exceptions")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
public  string ProxyExceptions {
	get {
		return PropertyManagerInternal.qy;
	}

	set {
    PropertyManagerInternal.qy = value;
    this.SetValue("Proxy Exceptions", value);
	}
}

        /// <summary>
///  
///               The password associated with the user specified in the ProxyUser connection property.
///               
/// </summary>
[DisplayName("Proxy Password")]
[DefaultValue("")]
[Category("Proxy")]
[RefreshProperties(RefreshProperties.All)]
[PasswordPropertyText(true)]
[Description("The password associated with the user specified in the ProxyUser connection property.")]
public  string ProxyPassword {
	get {
		return PropertyManagerInternal.qa;
	}

	set {
    PropertyManagerInternal.qa = value;
    this.SetValue("Proxy Password", value);
	}
}

        /// <summary>
///  
///               The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.
///               
/// </summary>
[DefaultValue(80)]
[Category("Proxy")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Proxy Port")]
[Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
public  int ProxyPort {
	get {
		return PropertyManagerInternal.nz;
	}

	set {
    PropertyManagerInternal.nz = value;
    this.SetValue("Proxy Port", value);
	}
}

        /// <summary>
///  
///               The hostname or IP address of the proxy server that you want to route HTTP traffic through.
///               
/// </summary>
[DisplayName("Proxy Server")]
[Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
[Category("Proxy")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
public  string ProxyServer {
	get {
		return PropertyManagerInternal.qs;
	}

	set {
    PropertyManagerInternal.qs = value;
    this.SetValue("Proxy Server", value);
	}
}

        /// <summary>
///  
///               The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Category("Proxy")]
[DisplayName("Proxy SSL Type")]
[TypeConverter(typeof(AmazonS3ConnectionStringBuilderConverter))]
[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
[Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
[DefaultValue("AUTO")]
public  string ProxySSLType {
	get {
		return PropertyManagerInternal.qd;
	}

	set {
    PropertyManagerInternal.qd = value;
    this.SetValue("Proxy SSL Type", value);
	}
}

        /// <summary>
///  
///               The username of a user account registered with the proxy server specified in the ProxyServer connection property.
///               
/// </summary>
[DisplayName("Proxy User")]
[Category("Proxy")]
[Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
public  string ProxyUser {
	get {
		return PropertyManagerInternal.qp;
	}

	set {
    PropertyManagerInternal.qp = value;
    this.SetValue("Proxy User", value);
	}
}

        /// <summary>
///  
///               Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.
///               
/// </summary>
[DisplayName("Pseudo Columns")]
[Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
[Category("")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
public  string PseudoColumns {
	get {
		return PropertyManagerInternal.qR;
	}

	set {
    PropertyManagerInternal.qR = value;
    this.SetValue("Pseudo Columns", value);
	}
}

        /// <summary>
///  
///               Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.
///               
/// </summary>
[DefaultValue("")]
[DisplayName("RTK")]
[Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
[Category("")]
[RefreshProperties(RefreshProperties.All)]
public  string RTK {
	get {
		return PropertyManagerInternal.qK;
	}

	set {
    PropertyManagerInternal.qK = value;
    this.SetValue("RTK", value);
	}
}

        /// <summary>
///  
///               When activated, file uploads into Amazon S3 buckets will be server-side encrypted.
///               
/// </summary>
[DefaultValue("OFF")]
[Description("When activated, file uploads into Amazon S3 buckets will be server-side encrypted.")]
[Category("AWS Authentication")]
[CandidateValue("OFF,S3-Managed Keys,Key Management Service Keys")]
[TypeConverter(typeof(AmazonS3ConnectionStringBuilderConverter))]
[DisplayName("Server Side Encryption")]
[RefreshProperties(RefreshProperties.All)]
public  string ServerSideEncryption {
	get {
		return PropertyManagerInternal.qu;
	}

	set {
    PropertyManagerInternal.qu = value;
    this.SetValue("Server Side Encryption", value);
	}
}

        /// <summary>
///  
///               This setting specifies the threshold, in bytes, above which the provider will choose to perform a multipart upload rather than uploading everything in one request.
///               
/// </summary>
[Category("Connection")]
[DisplayName("Simple Upload Limit")]
[Description("This setting specifies the threshold, in bytes, above which the provider will choose to perform a multipart upload rather than uploading everything in one request.")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
public  string SimpleUploadLimit {
	get {
		return PropertyManagerInternal.qB;
	}

	set {
    PropertyManagerInternal.qB = value;
    this.SetValue("Simple Upload Limit", value);
	}
}

        /// <summary>
///  
///               A BASE64-encoded UTF-8 string holding JSON which represents a string-string (key-value) map.
///               
/// </summary>
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("SSE Context")]
[Category("AWS Authentication")]
[Description("A BASE64-encoded UTF-8 string holding JSON which represents a string-string (key-value) map.")]
public  string SSEContext {
	get {
		return PropertyManagerInternal.qo;
	}

	set {
    PropertyManagerInternal.qo = value;
    this.SetValue("SSE Context", value);
	}
}

        /// <summary>
///  
///               Configuration to use an S3 Bucket Key at the object level when encrypting data with AWS KMS. Enabling this will reduce the cost of server-side encryption by lowering calls to AWS KMS.
///               
/// </summary>
[Description("Configuration to use an S3 Bucket Key at the object level when encrypting data with AWS KMS. Enabling this will reduce the cost of server-side encryption by lowering calls to AWS KMS.")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue(false)]
[Category("AWS Authentication")]
[DisplayName("SSE Enable S3 Bucket Keys")]
public  bool SSEEnableS3BucketKeys {
	get {
		return PropertyManagerInternal.I;
	}

	set {
    PropertyManagerInternal.I = value;
    this.SetValue("SSE Enable S3 Bucket Keys", value);
	}
}

        /// <summary>
///  
///               A symmetric encryption KeyManagementService key, that is used to protect the data when using ServerSideEncryption.
///               
/// </summary>
[DefaultValue("")]
[Description("A symmetric encryption KeyManagementService key, that is used to protect the data when using ServerSideEncryption.")]
[Category("AWS Authentication")]
[DisplayName("SSE Key")]
[RefreshProperties(RefreshProperties.All)]
public  string SSEKey {
	get {
		return PropertyManagerInternal.qe;
	}

	set {
    PropertyManagerInternal.qe = value;
    this.SetValue("SSE Key", value);
	}
}

        /// <summary>
///  
///               Specifies the certificate to be accepted from the server when connecting using TLS/SSL.
///               
/// </summary>
[DisplayName("SSL Server Cert")]
[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
[Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
[Category("SSL")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
public  string SSLServerCert {
	get {
		return PropertyManagerInternal.qv;
	}

	set {
    PropertyManagerInternal.qv = value;
    this.SetValue("SSL Server Cert", value);
	}
}

        /// <summary>
///  
///               The URL used for consuming the SAML response and exchanging it for service specific credentials.
///               
/// </summary>
[DefaultValue("")]
[DisplayName("SSO Exchange Url")]
[Description("The URL used for consuming the SAML response and exchanging it for service specific credentials.")]
[Category("SSO")]
[RefreshProperties(RefreshProperties.All)]
public  string SSOExchangeUrl {
	get {
		return PropertyManagerInternal.qx;
	}

	set {
    PropertyManagerInternal.qx = value;
    this.SetValue("SSO Exchange Url", value);
	}
}

        /// <summary>
///  
///               The identity provider's login URL.
///               
/// </summary>
[Category("SSO")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("SSO Login URL")]
[Description("The identity provider's login URL.")]
public  string SSOLoginURL {
	get {
		return PropertyManagerInternal.qZ;
	}

	set {
    PropertyManagerInternal.qZ = value;
    this.SetValue("SSO Login URL", value);
	}
}

        /// <summary>
///  
///               Additional properties required to connect to the identity provider in a semicolon-separated list.
///               
/// </summary>
[Category("SSO")]
[MyBrowsable]
[Description("Additional properties required to connect to the identity provider in a semicolon-separated list.")]
[DisplayName("SSO Properties")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
public  string SSOProperties {
	get {
		return PropertyManagerInternal.lc;
	}

	set {
    PropertyManagerInternal.lc = value;
    this.SetValue("SSO Properties", value);
	}
}

        /// <summary>
///  
///               The endpoint that the driver will use for the AWS STS service. If the protocol is missing from the URL, https:// will be used. If this parameter is not specified, the driver uses the default AWS STS endpoint.
///               
/// </summary>
[Category("Connection")]
[Description("The endpoint that the driver will use for the AWS STS service. If the protocol is missing from the URL, https:// will be used. If this parameter is not specified, the driver uses the default AWS STS endpoint.")]
[DisplayName("STS Endpoint Override")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
public  string STSEndpointOverride {
	get {
		return PropertyManagerInternal.lq;
	}

	set {
    PropertyManagerInternal.lq = value;
    this.SetValue("STS Endpoint Override", value);
	}
}

        /// <summary>
///  
///               Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Category("Schema")]
[DefaultValue("")]
[Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
[DisplayName("Tables")]
public  string Tables {
	get {
		return PropertyManagerInternal.ll;
	}

	set {
    PropertyManagerInternal.ll = value;
    this.SetValue("Tables", value);
	}
}

        /// <summary>
///  
///               The amount of time (in seconds) a temporary token will last.
///               
/// </summary>
[DefaultValue("3600")]
[Category("AWS Authentication")]
[Description("The amount of time (in seconds) a temporary token will last.")]
[DisplayName("Temporary Token Duration")]
[RefreshProperties(RefreshProperties.All)]
[MyBrowsable]
public  string TemporaryTokenDuration {
	get {
		return PropertyManagerInternal.lf;
	}

	set {
    PropertyManagerInternal.lf = value;
    this.SetValue("Temporary Token Duration", value);
	}
}

        /// <summary>
///  
///               Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.
///               
/// </summary>
[DefaultValue(60)]
[RefreshProperties(RefreshProperties.All)]
[Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
[Category("")]
[DisplayName("Timeout")]
public  int Timeout {
	// The description states that 0 disables the timeout.
	get {
		return PropertyManagerInternal.oa;
	}

	set {
    PropertyManagerInternal.oa = value;
    this.SetValue("Timeout", value);
	}
}

        /// <summary>
///  
///               This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
///               
/// </summary>
[DefaultValue(false)]
[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
[RefreshProperties(RefreshProperties.All)]
[Category("")]
[DisplayName("Upper Case Identifiers")]
public  bool UpperCaseIdentifiers {
	get {
		return PropertyManagerInternal.A;
	}

	set {
    PropertyManagerInternal.A = value;
    this.SetValue("Upper Case Identifiers", value);
	}
}

        /// <summary>
///  
///               When this property is set to true, AWSLakeFormation service will be used to retrieve temporary credentials, which enforce access policies against the user based on the configured IAM role. The service can be used when authenticating through OKTA, ADFS, AzureAD, PingFederate, while providing a SAML assertion.
///               
/// </summary>
[DefaultValue(false)]
[DisplayName("Use Lake Formation")]
[Description("When this property is set to true, AWSLakeFormation service will be used to retrieve temporary credentials, which enforce access policies against the user based on the configured IAM role. The service can be used when authenticating through OKTA, ADFS, AzureAD, PingFederate, while providing a SAML assertion.")]
[Category("Connection")]
[RefreshProperties(RefreshProperties.All)]
public  bool UseLakeFormation {
	get {
		return PropertyManagerInternal.r;
	}

	set {
    PropertyManagerInternal.r = value;
    this.SetValue("Use Lake Formation", value);
	}
}

        /// <summary>
///  
///               The IDP user used to authenticate the IDP via SSO.
///               
/// </summary>
[DefaultValue("")]
[Category("SSO")]
[MyBrowsable]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("User")]
[Description("The IDP user used to authenticate the IDP via SSO.")]
public  string User {
	get {
		return PropertyManagerInternal.lt;
	}

	set {
    PropertyManagerInternal.lt = value;
    this.SetValue("User", value);
	}
}

        /// <summary>
///  
///               Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.
///               
/// </summary>
[DefaultValue("")]
[Category("")]
[RefreshProperties(RefreshProperties.All)]
[Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
[DisplayName("User Defined Views")]
public  string UserDefinedViews {
	get {
		return PropertyManagerInternal.lw;
	}

	set {
    PropertyManagerInternal.lw = value;
    this.SetValue("User Defined Views", value);
	}
}

        /// <summary>
///  
///               If true (default), buckets will be referenced in the request using the hosted-style request: http://bucket-name.host/yourobject. If set to false, the bean will use the path-style request: http://host/bucket-name/yourobject.
///               
/// </summary>
[DefaultValue(true)]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Use Virtual Hosting")]
[Description("If true (default), buckets will be referenced in the request using the hosted-style request: http://bucket-name.host/yourobject. If set to false, the bean will use the path-style request: http://host/bucket-name/yourobject.")]
[Category("Connection")]
public  bool UseVirtualHosting {
	get {
		return PropertyManagerInternal.oc;
	}

	set {
    PropertyManagerInternal.oc = value;
    this.SetValue("Use Virtual Hosting", value);
	}
}

        /// <summary>
///  
///               Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.
///               
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Category("Logging")]
[DisplayName("Verbosity")]
[Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
[DefaultValue("1")]
public  string Verbosity {
	// Kept as a string. The documented range of 1 to 5 is not checked here.
	get {
		return PropertyManagerInternal.li;
	}

	set {
    PropertyManagerInternal.li = value;
    this.SetValue("Verbosity", value);
	}
}

        /// <summary>
///  
///               Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .
///               
/// </summary>
[DisplayName("Views")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[Category("Schema")]
[Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
public  string Views {
	get {
		return PropertyManagerInternal.lg;
	}

	set {
    PropertyManagerInternal.lg = value;
    this.SetValue("Views", value);
	}
}

#endregion

  /// <summary>
  /// Reading or writing an unknown keyword throws ArgumentException rather than returning null or
  /// silently adding an entry.
  /// </summary>
  public override object this[string key]
  {
    get
    {
      object value = null;
      if (this.TryGetValue(key, out value))
        return value;
      throw InvalidKeyword(key);
    }
    set
    {
      if (!TrySetValue(key, value))
        throw InvalidKeyword(key);
    }
  }
  
  /// <summary>
  /// Resets the manager through its own method and drops the undocumented and user-input stores,
  /// which are then recreated empty on next access. The base dictionary is cleared too; the cached
  /// keyword list is left as it is.
  /// </summary>
  public override void Clear() 
  {
    base.Clear();
    PropertyManagerInternal.G(); 
    _undocumentedProperties = null;
    _userInputProperties = null;        
  }
  
  /// <summary>
  /// The keyword list comes from the manager that exists at the first call. If a later connection
  /// string rebuilds the manager, this list is not refreshed.
  /// </summary>
  public override ICollection Keys
  {
    get 
    { 
      if (_validKeyWords == null)
      {
		  var	validKeywords = PropertyManagerInternal.t();
		_validKeyWords = new ReadOnlyCollection<string>(validKeywords.ToArray());
      }
      return _validKeyWords;
    }
  }

  /// <summary>
  /// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
  /// The manager is asked to remove the key only when the base dictionary held it, because
  /// &amp;&amp; stops at the first false. The result is true only when both removals succeed.
  /// </summary>
  public override bool Remove(string key)
  {
    if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
      return true;
    }
    string displayName = PropertyManagerInternal.V(regex.Replace(key, string.Empty).ToLowerInvariant());
    key = string.IsNullOrEmpty(displayName) ? key : displayName;
    if (base.Remove(key) && PropertyManagerInternal.D(key))
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Keys known to the manager are checked first. The base dictionary is consulted only when the
  /// manager does not report the key.
  /// </summary>
  public override bool ContainsKey(string keyword)
  {
    if (PropertyManagerInternal.R(keyword))
    {
      return true;
    }
    else
    {
      return base.ContainsKey(keyword);
    }
  }
  
  private Exception InvalidKeyword(string keyword)
  {
    return new ArgumentException(ErrorFactory5.q("Keyword not supported: '{0}'", new object[] { keyword }));
  }

  /// <summary>
  /// The base entry uses the key as given, for example "Auth Scheme", with a culture-sensitive
  /// string conversion. The user-input record uses the whitespace-free lower-case form, for example
  /// "authscheme".
  /// </summary>
  private void SetValue(string key, object value) 
  {
    string s;
    base[key] = (value == null ? null : Convert.ToString(value));
    s = regex.Replace(key, string.Empty).ToLowerInvariant();
    UserInputProperties.U(s, value);
  }

  /// <summary>
  /// Lookup order is the manager, then the undocumented whitelist, then the "_persist_" prefix. A
  /// whitelisted key with no stored value still returns true, with a null value.
  /// </summary>
  public override bool TryGetValue(string key, out object value) {
    // Whitespace is removed and the key lower-cased, so "Auth Scheme", "authscheme" and "AUTH
    // SCHEME" all resolve the same way.
    key = regex.Replace(key, string.Empty).ToLowerInvariant();
    value = null;
    if (PropertyManagerInternal.e(key, out value)) {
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
    }
    return false;
  }
  /// <summary>
  /// Created lazily and set back to null by Clear. Keys are stored lower-case and without
  /// whitespace, as produced by TryGetValue and TrySetValue.
  /// </summary>
  internal Dictionary<string, string> UndocumentedProperties 
  {
    get {
      if (_undocumentedProperties == null) 
      {
        _undocumentedProperties = new Dictionary<string,string>();
      }
      return _undocumentedProperties;
    }
  }

  /// <summary>
  /// Created lazily and set back to null by Clear. It is filled only through SetValue.
  /// </summary>
  internal CookieJar UserInputProperties 
  {
    get {
      if (_userInputProperties == null)
        _userInputProperties = new CookieJar();
      return _userInputProperties;
    }
  }

  /// <summary>
  /// Built once per instance from the fixed default list. Membership tests use List.Contains, which
  /// is an exact, case-sensitive match, so callers must pass keys that are already normalised.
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
  /// Every entry is lower-case with no whitespace, to match the normalised keys tested against it.
  /// Adding an entry here makes that key settable, readable and written out by ConnectionString.
  /// </summary>
  private static List<string> GetDefaultUndocumentedPropertyList() {
    return new List<string> { "accesskey", "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class", "clientculture", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "database", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "ignoretypes", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "principalarn", "prompt", "providerpermissions", "pwd", "query", "querycache", "readonly", "region", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "rolearn", "schemacacheduration", "secretkey", "selectmethod", "serialization.format", "setbigstringtryclob", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "testpooledconnection", "throwskeynotfound", "timestringformat", "transactionasbatch", "uid", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useinternalsecurityapi", "useplatformsslvalidator", "useragent", "username", "userviewsschemaname", "validatestoredprocedureparameters", "webservertimeout" };
  }

  /// <summary>
  /// Keys are normalised the same way as in TryGetValue. Keys known to the manager take priority
  /// over the undocumented whitelist.
  /// </summary>
  private bool TrySetValue(string key, object value) {
    key = regex.Replace(key, string.Empty).ToLowerInvariant();
    if (PropertyManagerInternal.D(key, value)) {
      // The manager maps the normalised key to a keyword. If the manager's check on that keyword
      // succeeds, the set is reported as failed even though the manager has already accepted the
      // value.
      string normalized = PropertyManagerInternal.V(key);
      if (StringUtil.vO(normalized)) {
        return false;
      } else {
        // SetValue stores the value in the base dictionary under the mapped keyword and records it
        // as user input.
        SetValue(normalized, value);
        return true;
      }
    } else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
      if (UndocumentedProperties.ContainsKey(key)) {
        UndocumentedProperties[key] = Convert.ToString(value);
      } else {
        UndocumentedProperties.Add(key, Convert.ToString(value));
      }
      return true;
    }
    return false;
  }

}
}
