/*
 * Finishes the connection string builder with its last typed settings, a string indexer, a reset
 * method and the list of valid keywords. Each typed setter writes its backing field and then
 * passes the same value to SetValue under the setting's display-name keyword, so the field and the
 * keyword entry change together. The indexer reads and writes by keyword through TryGetValue and
 * TrySetValue, and throws the exception built by InvalidKeyword when either reports failure. Clear
 * empties the base dictionary and puts the listed backing fields back to their defaults. Keys
 * builds the keyword list once and reuses it on later calls.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;

using System.ComponentModel;

namespace ZenraRa {
	public partial class JSONConnectionStringBuilder: System.Data.Common.DbConnectionStringBuilder
	{
		/// <summary>
		/// A delimiter used to separate different values in the URI property.
		/// </summary>
		[Category("")]
		[DefaultValue(",")]
		[Description("A delimiter used to separate different values in the URI property.")]
		[DisplayName("URI Separator")]
		[RefreshProperties(RefreshProperties.All)]
		public string URISeparator {
			get { string ret = _URISeparator; return ret; }
			// The field is assigned before SetValue runs, and the keyword string must match both
			// the DisplayName attribute and the "URI Separator" entry in Keys, or the typed
			// property and keyword access would refer to different settings.
			set { _URISeparator = value; SetValue("URI Separator", value);  }
		}
		/// <summary>
		/// The user account used to authenticate.
		/// </summary>
		[Category("Authentication")]
		[DefaultValue("")]
		[Description("The user account used to authenticate.")]
		[DisplayName("User")]
    [MyBrowsable]
    [RefreshProperties(RefreshProperties.All)]
		public string User {
			get { return _User; }
			// Same pattern as the other setters: the keyword "User" is spelled exactly as in Keys,
			// and the value is stored as given, with no trimming or null check here.
			set { _User = value; SetValue("User", value);  }
		}
		/// <summary>
		/// A filepath pointing to the JSON configuration file containing your custom views.
		/// </summary>
		[Category("")]
		[DefaultValue("")]
		[Description("A filepath pointing to the JSON configuration file containing your custom views.")]
		[DisplayName("User Defined Views")]
		[RefreshProperties(RefreshProperties.All)]
		public string UserDefinedViews {
			get { return _UserDefinedViews; }
			// Only the path string is stored; nothing in this setter opens or checks the file.
			set { _UserDefinedViews = value; SetValue("User Defined Views", value);  }
		}
		/// <summary>
		/// If true (default), buckets will be referenced in the request using the hosted-style request: http://yourbucket.s3.amazonaws.com/yourobject. If set to false, the bean will use the path-style request: http://s3.amazonaws.com/yourbucket/yourobject. Note that this property will be set to false, in case of an S3 based custom service when the CustomURL is specified.
		/// </summary>
		[Category("Connection")]
		[DefaultValue(true)]
		[Description("If true (default), buckets will be referenced in the request using the hosted-style request: http://yourbucket.s3.amazonaws.com/yourobject. If set to false, the bean will use the path-style request: http://s3.amazonaws.com/yourbucket/yourobject. Note that this property will be set to false, in case of an S3 based custom service when the CustomURL is specified.")]
		[DisplayName("Use Virtual Hosting")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseVirtualHosting {
			get { return _UseVirtualHosting; }
			// The bool is handed to SetValue as an object. The attribute default of true matches
			// the value Clear restores, so a reset builder reports the same value the designer
			// shows as default.
			set { _UseVirtualHosting = value; SetValue("Use Virtual Hosting", value);  }
		}
		/// <summary>
		/// The verbosity level that determines the amount of detail included in the log file.
		/// </summary>
		[Category("Logging")]
		[DefaultValue("1")]
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[DisplayName("Verbosity")]
		[RefreshProperties(RefreshProperties.All)]
		public string Verbosity {
			get { return _Verbosity; }
			// Verbosity is kept as a string, so a value such as "5" or "abc" is stored unchanged
			// here; the default "1" matches what Clear restores.
			set { _Verbosity = value; SetValue("Verbosity", value);  }
		}
		/// <summary>
		/// Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.
		/// </summary>
		[Category("Schema")]
		[DefaultValue("")]
		[Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
		[DisplayName("Views")]
		[RefreshProperties(RefreshProperties.All)]
		public string Views {
			get { return _Views; }
			// The whole list is stored as a single string; for Views=ViewA,ViewB,ViewC the field
			// holds "ViewA,ViewB,ViewC" and nothing here splits it.
			set { _Views = value; SetValue("Views", value);  }
		}
		/// <summary>
		/// Keyword indexer: unlike the typed properties, it looks a setting up by its display-name
		/// string, such as "User Defined Views", at run time.
		/// </summary>
		public override object this[string key] {
			get {
				object output = null;
				// A successful lookup returns the value as an object, so callers must cast it to
				// the setting's type, for example bool for "Use Virtual Hosting".
				if(TryGetValue(key, out output)) {
					return output;
				} else {
					// An unknown keyword ends in a thrown exception rather than a null result, so
					// a caller probing for optional keys should use TryGetValue directly.
					throw InvalidKeyword(key);
				}
			}
			set {
				// A false result from TrySetValue becomes the same InvalidKeyword exception that
				// the getter throws, so reads and writes fail the same way for a bad key.
				if(!TrySetValue(key, value)) {
					throw InvalidKeyword(key);
				}
			}
		}
		/// <summary>
		/// Resets the builder: the base keyword dictionary is emptied and then each listed field
		/// gets its default value.
		/// </summary>
		public override void Clear () {
				// base.Clear comes first. The fields below are then assigned directly rather than
				// through their setters, which would call SetValue and put entries back; this way
				// the dictionary stays empty while the fields hold their defaults.
				base.Clear();
				// Each default here should agree with the DefaultValue attribute on its property,
				// as with "," for URI Separator, true for Use Virtual Hosting and "1" for
				// Verbosity below.
				this._AccessKey = "";
				this._ApiKey = "";
				this._AuthKey = "";
				this._AuthScheme = "None";
				this._AuthToken = "";
				this._AutoCache = false;
				this._AWSAccessKey = "";
				this._AWSCredentialsFile = "";
				this._AWSCredentialsFileProfile = "default";
				this._AWSPrincipalARN = "";
				this._AWSRegion = "NORTHERNVIRGINIA";
				this._AWSRoleARN = "";
				this._AWSSecretKey = "";
				this._AWSSessionToken = "";
				this._AzureAccessKey = "";
				this._AzureEnvironment = "GLOBAL";
				this._AzureSharedAccessSignature = "";
				this._AzureStorageAccount = "";
				this._AzureTenant = "";
				this._BackwardsCompatibilityMode = false;
				this._BrowsableSchemas = "";
				this._CacheConnection = "";
				// The %APPDATA% token is stored literally in this string; nothing in this method
				// expands it.
				this._CacheLocation = "%APPDATA%\\EvdeFen\\JSON Data Provider";
				this._CacheMetadata = false;
				this._CacheProvider = "";
				// Numeric settings such as this one are reset to plain int values, not strings, so
				// they must match the type of their backing field.
				this._CacheTolerance = 600;
				this._CallbackURL = "";
				this._Charset = "UTF-8";
				this._ConnectionType = "Auto";
				this._Culture = "";
				this._CustomHeaders = "";
				this._CustomUrlParams = "";
				this._DataModel = "Document";
				this._ExcludeFiles = "";
				this._FirewallPassword = "";
				this._FirewallPort = 0;
				this._FirewallServer = "";
				this._FirewallType = "NONE";
				this._FirewallUser = "";
				this._FlattenArrays = "";
				this._FlattenObjects = true;
				this._FlattenRowLimit = 250000;
				this._GenerateSchemaFiles = "Never";
				this._IncludeDropboxTeamResources = false;
				this._IncludeFiles = "JSON,TXT";
				this._InitiateOAuth = "OFF";
				this._JSONFormat = "JSON";
				this._JSONPath = "";
				this._KerberosKDC = "";
				this._KerberosKeytabFile = "";
				this._KerberosRealm = "";
				this._KerberosServiceKDC = "";
				this._KerberosServiceRealm = "";
				this._KerberosSPN = "";
				this._KerberosTicketCache = "";
				this._Location = "%APPDATA%\\EvdeFen\\JSON Data Provider\\Schema";
				this._Logfile = "";
				this._LogModules = "";
				this._MaximumColumnSize = 16000;
				// -1 is stored as the default for this count and for Max Rows below; this method
				// only restores the value and gives it no meaning.
				this._MaxLogFileCount = -1;
				this._MaxLogFileSize = "100MB";
				this._MaxRows = -1;
				this._MetadataDiscoveryURI = "";
				this._MFASerialNumber = "";
				this._MFAToken = "";
				this._OAuthAccessToken = "";
				this._OAuthAccessTokenSecret = "";
				this._OAuthAccessTokenURL = "";
				this._OAuthAuthorizationURL = "";
				this._OAuthClientId = "";
				this._OAuthClientSecret = "";
				this._OAuthExpiresIn = "";
				this._OAuthGrantType = "CODE";
				this._OAuthIncludeCallbackURL = true;
				this._OAuthJWTAudience = "";
				this._OAuthJWTCert = "";
				this._OAuthJWTCertPassword = "";
				this._OAuthJWTCertSubject = "*";
				this._OAuthJWTCertType = "USER";
				this._OAuthJWTIssuer = "";
				this._OAuthJWTSubject = "";
				this._OAuthJWTValidityTime = 3600;
				this._OAuthParams = "";
				this._OAuthPasswordGrantMode = "Post";
				this._OAuthRefreshToken = "";
				this._OAuthRefreshTokenURL = "";
				this._OAuthRequestTokenURL = "";
				// Like the cache and schema locations, this default path keeps the %APPDATA% token
				// as written.
				this._OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\JSON Data Provider\\OAuthSettings.txt";
				this._OAuthTokenTimestamp = "";
				this._OAuthVerifier = "";
				this._OAuthVersion = "Disabled";
				this._Offline = false;
				this._OracleNamespace = "";
				this._Other = "";
				this._Pagesize = 1000;
				this._Password = "";
				this._PathSeparator = "_";
				this._ProjectId = "";
				this._ProxyAuthScheme = "BASIC";
				this._ProxyAutoDetect = true;
				this._ProxyExceptions = "";
				this._ProxyPassword = "";
				this._ProxyPort = 80;
				this._ProxyServer = "";
				this._ProxySSLType = "AUTO";
				this._ProxyUser = "";
				this._PseudoColumns = "";
				this._QualifyColumns = "None";
				this._Readonly = false;
				this._Region = "";
				// Row Scan Depth is reset to the string "100" rather than an int, which follows
				// the type of its backing field.
				this._RowScanDepth = "100";
				this._RTK = "";
				this._Scope = "";
				this._SecretKey = "";
				this._ServerSideEncryption = "OFF";
				this._SharePointEdition = "SharePointOnline";
				this._SimpleUploadLimit = "";
				this._SSHAuthMode = "Password";
				this._SSHClientCert = "";
				this._SSHClientCertPassword = "";
				this._SSHClientCertSubject = "*";
				this._SSHClientCertType = "PEMKEY_FILE";
				this._SSHPassword = "";
				this._SSHUser = "";
				this._SSLClientCert = "";
				this._SSLClientCertPassword = "";
				this._SSLClientCertSubject = "*";
				this._SSLClientCertType = "USER";
				this._SSLMode = "AUTOMATIC";
				this._SSLServerCert = "";
				this._SSOLoginURL = "";
				this._SSOProperties = "";
				this._StorageBaseURL = "";
				this._Tables = "";
				this._Timeout = 60;
				this._TypeDetectionScheme = "RowScan";
				this._URI = "";
				// A new setting needs a reset line here as well as a keyword in Keys and a
				// matching SetValue keyword in its setter, or Clear would leave that setting's old
				// value in place.
				this._URISeparator = ",";
				this._User = "";
				this._UserDefinedViews = "";
				this._UseVirtualHosting = true;
				this._Verbosity = "1";
				this._Views = "";
				// Undocumented properties are dropped by setting the reference to null rather than
				// clearing the collection it pointed to.
				_undocumentedProperties = null;
		}
		/// <summary>
		/// Keyword list built on first access; its order follows the order of the reset assignments
		/// in Clear.
		/// </summary>
		public override System.Collections.ICollection Keys {
			get {
				// The null check makes the build happen only once per instance. After that, each
				// call returns the same cached collection.
				if (_validKeyWords == null) {
					List<string> kwlist = new List<string>();
					// There are 143 entries here, and each is the display-name keyword used by the
					// matching setter's SetValue call; a spelling difference would leave that
					// setting out of the list.
					kwlist.Add("Access Key");
					kwlist.Add("Api Key");
					kwlist.Add("Auth Key");
					kwlist.Add("Auth Scheme");
					kwlist.Add("Auth Token");
					kwlist.Add("Auto Cache");
					kwlist.Add("AWS Access Key");
					kwlist.Add("AWS Credentials File");
					kwlist.Add("AWS Credentials File Profile");
					kwlist.Add("AWS Principal ARN");
					kwlist.Add("AWS Region");
					kwlist.Add("AWS Role ARN");
					kwlist.Add("AWS Secret Key");
					kwlist.Add("AWS Session Token");
					kwlist.Add("Azure Access Key");
					kwlist.Add("Azure Environment");
					kwlist.Add("Azure Shared Access Signature");
					kwlist.Add("Azure Storage Account");
					kwlist.Add("Azure Tenant");
					kwlist.Add("Backwards Compatibility Mode");
					kwlist.Add("Browsable Schemas");
					kwlist.Add("Cache Connection");
					kwlist.Add("Cache Location");
					kwlist.Add("Cache Metadata");
					kwlist.Add("Cache Provider");
					kwlist.Add("Cache Tolerance");
					kwlist.Add("Callback URL");
					kwlist.Add("Charset");
					kwlist.Add("Connection Type");
					kwlist.Add("Culture");
					kwlist.Add("Custom Headers");
					kwlist.Add("Custom Url Params");
					kwlist.Add("Data Model");
					kwlist.Add("Exclude Files");
					kwlist.Add("Firewall Password");
					kwlist.Add("Firewall Port");
					kwlist.Add("Firewall Server");
					kwlist.Add("Firewall Type");
					kwlist.Add("Firewall User");
					kwlist.Add("Flatten Arrays");
					kwlist.Add("Flatten Objects");
					kwlist.Add("Flatten Row Limit");
					kwlist.Add("Generate Schema Files");
					kwlist.Add("Include Dropbox Team Resources");
					kwlist.Add("Include Files");
					kwlist.Add("Initiate OAuth");
					kwlist.Add("JSON Format");
					kwlist.Add("JSON Path");
					kwlist.Add("Kerberos KDC");
					kwlist.Add("Kerberos Keytab File");
					kwlist.Add("Kerberos Realm");
					kwlist.Add("Kerberos Service KDC");
					kwlist.Add("Kerberos Service Realm");
					kwlist.Add("Kerberos SPN");
					kwlist.Add("Kerberos Ticket Cache");
					kwlist.Add("Location");
					kwlist.Add("Logfile");
					kwlist.Add("Log Modules");
					kwlist.Add("Maximum Column Size");
					kwlist.Add("Max Log File Count");
					kwlist.Add("Max Log File Size");
					kwlist.Add("Max Rows");
					kwlist.Add("Metadata Discovery URI");
					kwlist.Add("MFA Serial Number");
					kwlist.Add("MFA Token");
					kwlist.Add("OAuth Access Token");
					kwlist.Add("OAuth Access Token Secret");
					kwlist.Add("OAuth Access Token URL");
					kwlist.Add("OAuth Authorization URL");
					kwlist.Add("OAuth Client Id");
					kwlist.Add("OAuth Client Secret");
					kwlist.Add("OAuth Expires In");
					kwlist.Add("OAuth Grant Type");
					kwlist.Add("OAuth Include Callback URL");
					kwlist.Add("OAuth JWT Audience");
					kwlist.Add("OAuth JWT Cert");
					kwlist.Add("OAuth JWT Cert Password");
					kwlist.Add("OAuth JWT Cert Subject");
					kwlist.Add("OAuth JWT Cert Type");
					kwlist.Add("OAuth JWT Issuer");
					kwlist.Add("OAuth JWT Subject");
					kwlist.Add("OAuth JWT Validity Time");
					kwlist.Add("OAuth Params");
					kwlist.Add("OAuth Password Grant Mode");
					kwlist.Add("OAuth Refresh Token");
					kwlist.Add("OAuth Refresh Token URL");
					kwlist.Add("OAuth Request Token URL");
					kwlist.Add("OAuth Settings Location");
					kwlist.Add("OAuth Token Timestamp");
					kwlist.Add("OAuth Verifier");
					kwlist.Add("OAuth Version");
					kwlist.Add("Offline");
					kwlist.Add("Oracle Namespace");
					kwlist.Add("Other");
					kwlist.Add("Pagesize");
					kwlist.Add("Password");
					kwlist.Add("Path Separator");
					kwlist.Add("Project Id");
					kwlist.Add("Proxy Auth Scheme");
					kwlist.Add("Proxy Auto Detect");
					kwlist.Add("Proxy Exceptions");
					kwlist.Add("Proxy Password");
					kwlist.Add("Proxy Port");
					kwlist.Add("Proxy Server");
					kwlist.Add("Proxy SSL Type");
					kwlist.Add("Proxy User");
					kwlist.Add("Pseudo Columns");
					kwlist.Add("Qualify Columns");
					kwlist.Add("Readonly");
					kwlist.Add("Region");
					kwlist.Add("Row Scan Depth");
					kwlist.Add("RTK");
					kwlist.Add("Scope");
					kwlist.Add("Secret Key");
					kwlist.Add("Server Side Encryption");
					kwlist.Add("Share Point Edition");
					kwlist.Add("Simple Upload Limit");
					kwlist.Add("SSH Auth Mode");
					kwlist.Add("SSH Client Cert");
					kwlist.Add("SSH Client Cert Password");
					kwlist.Add("SSH Client Cert Subject");
					kwlist.Add("SSH Client Cert Type");
					kwlist.Add("SSH Password");
					kwlist.Add("SSH User");
					kwlist.Add("SSL Client Cert");
					kwlist.Add("SSL Client Cert Password");
					kwlist.Add("SSL Client Cert Subject");
					kwlist.Add("SSL Client Cert Type");
					kwlist.Add("SSL Mode");
					kwlist.Add("SSL Server Cert");
					kwlist.Add("SSO Login URL");
					kwlist.Add("SSO Properties");
					kwlist.Add("Storage Base URL");
					kwlist.Add("Tables");
					kwlist.Add("Timeout");
					kwlist.Add("Type Detection Scheme");
					kwlist.Add("URI");
					kwlist.Add("URI Separator");
					kwlist.Add("User");
					kwlist.Add("User Defined Views");
					kwlist.Add("Use Virtual Hosting");
					kwlist.Add("Verbosity");
					kwlist.Add("Views");
					// ToArray copies the list, and ReadOnlyCollection wraps the copy, so callers
					// can read the keywords but cannot add or remove any.
					_validKeyWords = new ReadOnlyCollection<string>(kwlist.ToArray());
				}
				// The same instance is returned on every later call, so Clear, which does not
				// touch this field, leaves the cached list in place.
				return _validKeyWords;
			}
		}
}
}
