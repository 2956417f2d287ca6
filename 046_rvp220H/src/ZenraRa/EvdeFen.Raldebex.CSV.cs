/*
 * Defines part of a connection-string builder for the CSV provider, built on
 * DbConnectionStringBuilder. Each public property keeps a typed backing field and, in its setter,
 * also passes the value to SetValue under a spaced keyword such as "SSH User", so the field and
 * the keyword entry are written together. The string indexer goes through TryGetValue and
 * TrySetValue and throws the exception built by InvalidKeyword when either reports failure. Clear
 * empties the base dictionary and resets every field to the default in its DefaultValue attribute.
 * Keys builds the keyword list once and caches it.
 */
using System;
using ZenraRa;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;


namespace ZenraRa {
	public partial class CSVConnectionStringBuilder : DbConnectionStringBuilder {
		/// <summary>
		/// The keyword passed to SetValue, "SSH User", is the same text as the DisplayName and as
		/// the entry in Keys. Renaming one of these three without the others leaves the property,
		/// the designer label and the keyword list out of step. The same rule holds for every
		/// property below.
		/// </summary>
		[Description("The SSH user.")]
		[DisplayName("SSH User")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSH")]
		public System.String SSHUser
	    {
	        get {
		        // Returns only the backing field, so the result is whatever the setter or Clear
		        // last stored; the base dictionary is not read here.
		        return _SSHUser;
	        }
		    set {
		        // The field is assigned before SetValue, so the getter returns the new value even
		        // when SetValue handles it in some other way. Null is not rejected and is stored
		        // as given.
		        _SSHUser = value;
		        SetValue("SSH User", value);
		    }
	    }
		/// <summary>
		/// The MultilineStringEditor lets the property grid edit this value as multi-line text. The
		/// value is still held as one string field and passed whole to SetValue.
		/// </summary>
		[Description("The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).")]
		[DisplayName("SSL Client Cert")]
		[Category("SSL")]
		[DefaultValue("")]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		public System.String SSLClientCert
	    {
	        get {
		        return _SSLClientCert;
	        }
		    set {
		        _SSLClientCert = value;
		        SetValue("SSL Client Cert", value);
		    }
	    }
		/// <summary>
		/// PasswordPropertyText only masks the value in the property grid. The field holds the
		/// plain string, and the setter passes it unchanged to SetValue, so it is part of the
		/// builder's contents like any other keyword.
		/// </summary>
		[Description("The password for the TLS/SSL client certificate.")]
		[DisplayName("SSL Client Cert Password")]
		[PasswordPropertyText(true)]
		[Category("SSL")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public System.String SSLClientCertPassword
	    {
	        get {
		        return _SSLClientCertPassword;
	        }
		    set {
		        _SSLClientCertPassword = value;
		        SetValue("SSL Client Cert Password", value);
		    }
	    }
		/// <summary>
		/// The default "*" is the same value Clear writes to _SSLClientCertSubject, so a cleared
		/// builder reports "*" here, not an empty string.
		/// </summary>
		[Description("The subject of the TLS/SSL client certificate.")]
		[DisplayName("SSL Client Cert Subject")]
		[Category("SSL")]
		[DefaultValue("*")]
		[RefreshProperties(RefreshProperties.All)]
		public System.String SSLClientCertSubject
	    {
	        get {
		        return _SSLClientCertSubject;
	        }
		    set {
		        _SSLClientCertSubject = value;
		        SetValue("SSL Client Cert Subject", value);
		    }
	    }
		/// <summary>
		/// CandidateValue lists the accepted store types as one comma-separated string for the
		/// converter. The setter does no check against that list, so a value such as "pfxfile" or
		/// "ABC" is stored and passed to SetValue unchanged.
		/// </summary>
		[Description("The type of key store containing the TLS/SSL client certificate.")]
		[DisplayName("SSL Client Cert Type")]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[CandidateValue(@"USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
		[Category("SSL")]
		[DefaultValue("USER")]
		[RefreshProperties(RefreshProperties.All)]
		public System.String SSLClientCertType
	    {
	        get {
		        return _SSLClientCertType;
	        }
		    set {
		        _SSLClientCertType = value;
		        // The value goes to SetValue exactly as given, with no case normalisation. "USER"
		        // and "user" therefore reach the dictionary as different strings.
		        SetValue("SSL Client Cert Type", value);
		    }
	    }
		/// <summary>
		/// As with the certificate type, the four candidate modes are not enforced here. The setter
		/// copies any string into _SSLMode and SetValue, and Clear restores "AUTOMATIC".
		/// </summary>
		[Description("The authentication mechanism to be used when connecting to the FTP or FTPS server.")]
		[DisplayName("SSL Mode")]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[MyBrowsable()]
		[CandidateValue(@"AUTOMATIC,NONE,IMPLICIT,EXPLICIT")]
		[Category("SSL")]
		[DefaultValue("AUTOMATIC")]
		[RefreshProperties(RefreshProperties.All)]
		public System.String SSLMode
	    {
	        get {
		        return _SSLMode;
	        }
		    set {
		        _SSLMode = value;
		        SetValue("SSL Mode", value);
		    }
	    }
		/// <summary>
		/// This property uses the same multi-line editor as the client certificate. The whole text
		/// is kept as a single string and not parsed here.
		/// </summary>
		[Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
		[DisplayName("SSL Server Cert")]
		[Category("SSL")]
		[DefaultValue("")]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		public System.String SSLServerCert
	    {
	        get {
		        return _SSLServerCert;
	        }
		    set {
		        _SSLServerCert = value;
		        SetValue("SSL Server Cert", value);
		    }
	    }
		[Description("The identity provider's login URL.")]
		[DisplayName("SSO Login URL")]
		[Category("SSO")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public System.String SSOLoginURL
	    {
	        get {
		        return _SSOLoginURL;
	        }
		    set {
		        _SSOLoginURL = value;
		        SetValue("SSO Login URL", value);
		    }
	    }
		/// <summary>
		/// The semicolon-separated list is stored as one string. Nothing here splits it or checks
		/// each entry, so a malformed list is accepted unchanged.
		/// </summary>
		[Description("Additional properties required to connect to the identity provider in a semicolon-separated list.")]
		[DisplayName("SSO Properties")]
		[Category("SSO")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public System.String SSOProperties
	    {
	        get {
		        return _SSOProperties;
	        }
		    set {
		        _SSOProperties = value;
		        SetValue("SSO Properties", value);
		    }
	    }
		[Description("The URL of a cloud storage service provider.")]
		[DisplayName("Storage Base URL")]
		[Category("Connection")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public System.String StorageBaseURL
	    {
	        get {
		        return _StorageBaseURL;
	        }
		    set {
		        _StorageBaseURL = value;
		        SetValue("Storage Base URL", value);
		    }
	    }
		/// <summary>
		/// The comma-separated table list is kept as one raw string; for example "TableA,TableB" is
		/// stored exactly as typed. Splitting on commas and trimming spaces do not happen in this
		/// code.
		/// </summary>
		[Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
		[DisplayName("Tables")]
		[Category("Schema")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public System.String Tables
	    {
	        get {
		        return _Tables;
	        }
		    set {
		        _Tables = value;
		        SetValue("Tables", value);
		    }
	    }
		/// <summary>
		/// This property is an Int32, so SetValue receives a boxed integer rather than a string.
		/// There is no range check: 0 or a negative number is stored as given. Clear restores 60,
		/// which matches DefaultValue(60). The empty Category string places the property under an
		/// unnamed group.
		/// </summary>
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		[DisplayName("Timeout")]
		[Category("")]
		[DefaultValue(60)]
		[RefreshProperties(RefreshProperties.All)]
		public System.Int32 Timeout
	    {
	        get {
		        return _Timeout;
	        }
		    set {
		        _Timeout = value;
		        SetValue("Timeout", value);
		    }
	    }
		/// <summary>
		/// A Boolean flag. Clear resets it to false, which matches the attribute default.
		/// </summary>
		[Description("Set to True if you want the provider to trim preceeding and trailing spaces in a cell containing a quoted value.")]
		[DisplayName("Trim Spaces")]
		[Category("Data Formatting")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public System.Boolean TrimSpaces
	    {
	        get {
		        return _TrimSpaces;
	        }
		    set {
		        _TrimSpaces = value;
		        SetValue("Trim Spaces", value);
		    }
	    }
		/// <summary>
		/// A Boolean flag. Like TrimSpaces, it goes to SetValue as a boxed bool and is reset to
		/// false by Clear.
		/// </summary>
		[Description("Set to True if you want the provider to truncate on every (batch) insert.")]
		[DisplayName("Truncate On Inserts")]
		[Category("")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public System.Boolean TruncateOnInserts
	    {
	        get {
		        return _TruncateOnInserts;
	        }
		    set {
		        _TruncateOnInserts = value;
		        SetValue("Truncate On Inserts", value);
		    }
	    }
		/// <summary>
		/// The default "RowScan" is written both here and in Clear. Changing the default means
		/// editing both places, or a cleared builder and the designer will disagree.
		/// </summary>
		[Description("Determines how to determine the data types of columns.")]
		[DisplayName("Type Detection Scheme")]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[CandidateValue(@"None,RowScan,ColumnCount")]
		[Category("Schema")]
		[DefaultValue("RowScan")]
		[RefreshProperties(RefreshProperties.All)]
		public System.String TypeDetectionScheme
	    {
	        get {
		        return _TypeDetectionScheme;
	        }
		    set {
		        _TypeDetectionScheme = value;
		        SetValue("Type Detection Scheme", value);
		    }
	    }
		/// <summary>
		/// The URI is held as a plain string, with no parsing or format check in the setter.
		/// </summary>
		[Description("The Uniform Resource Identifier (URI) for the CSV resource location.")]
		[DisplayName("URI")]
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		[Category("Connection")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public System.String URI
	    {
	        get {
		        return _URI;
	        }
		    set {
		        _URI = value;
		        SetValue("URI", value);
		    }
	    }
		[Description("The user account used to authenticate.")]
		[DisplayName("User")]
		[MyBrowsable()]
		[Category("Authentication")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public System.String User
	    {
	        get {
		        return _User;
	        }
		    set {
		        _User = value;
		        SetValue("User", value);
		    }
	    }
		/// <summary>
		/// Only the path string is stored here. The setter does not open or validate the JSON file
		/// it points to.
		/// </summary>
		[Description("A filepath pointing to the JSON configuration file containing your custom views.")]
		[DisplayName("User Defined Views")]
		[Category("")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public System.String UserDefinedViews
	    {
	        get {
		        return _UserDefinedViews;
	        }
		    set {
		        _UserDefinedViews = value;
		        SetValue("User Defined Views", value);
		    }
	    }
		/// <summary>
		/// A Boolean flag, stored and passed to SetValue with no other side effect in the setter.
		/// </summary>
		[Description("Set this to true if you are deleting or updating in CSV and you do not want to specify a custom schema. This will create a new column with the name RowNumber which will be used as key for that table.")]
		[DisplayName("Use Row Numbers")]
		[Category("")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public System.Boolean UseRowNumbers
	    {
	        get {
		        return _UseRowNumbers;
	        }
		    set {
		        _UseRowNumbers = value;
		        SetValue("Use Row Numbers", value);
		    }
	    }
		/// <summary>
		/// This is one of the few Boolean properties whose default is true. Clear writes true to
		/// _UseVirtualHosting to match, so a cleared builder keeps virtual hosting on.
		/// </summary>
		[Description("If true (default), buckets will be referenced in the request using the hosted-style request: http://yourbucket.s3.amazonaws.com/yourobject. If set to false, the bean will use the path-style request: http://s3.amazonaws.com/yourbucket/yourobject. Note that this property will be set to false, in case of an S3 based custom service when the CustomURL is specified.")]
		[DisplayName("Use Virtual Hosting")]
		[Category("Connection")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		public System.Boolean UseVirtualHosting
	    {
	        get {
		        return _UseVirtualHosting;
	        }
		    set {
		        _UseVirtualHosting = value;
		        SetValue("Use Virtual Hosting", value);
		    }
	    }
		/// <summary>
		/// Verbosity is typed as String, not Int32. For example, "1" and "01" are stored as
		/// different values, and non-numeric text is accepted by the setter.
		/// </summary>
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[DisplayName("Verbosity")]
		[Category("Logging")]
		[DefaultValue("1")]
		[RefreshProperties(RefreshProperties.All)]
		public System.String Verbosity
	    {
	        get {
		        return _Verbosity;
	        }
		    set {
		        _Verbosity = value;
		        SetValue("Verbosity", value);
		    }
	    }
		/// <summary>
		/// Like Tables, the view list is one unsplit string. Clear resets it to an empty string.
		/// </summary>
		[Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
		[DisplayName("Views")]
		[Category("Schema")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public System.String Views
	    {
	        get {
		        return _Views;
	        }
		    set {
		        _Views = value;
		        SetValue("Views", value);
		    }
	    }


		#region Properties 

		/// <summary>
		/// Replaces the base indexer so that lookups and writes go through TryGetValue and
		/// TrySetValue. A false result from either becomes an exception instead of a silent miss.
		/// </summary>
		public override object this[string key] {
			get {
				object value = null;
				if (TryGetValue(key, out value)) {
					return value;
				} else {
					// InvalidKeyword returns an exception object, and the throw happens here. A
					// failed read therefore never returns null for an unknown key.
					throw InvalidKeyword(key);
				}
			}
			set {
				// A write is treated as failed only when TrySetValue returns false; in that case
				// nothing after this check runs and the exception propagates to the caller.
				if (!TrySetValue(key, value)) {
					throw InvalidKeyword(key);
				}
			}
		}

		/// <summary>
		/// Resets the builder to its initial state in two layers: the base dictionary, then each
		/// typed field.
		/// </summary>
		public override void Clear() {
			// base.Clear must run. Without it, old keyword entries would remain in the dictionary
			// while the typed getters reported defaults.
			base.Clear();
			// The fields are assigned directly, not through the property setters, so SetValue is
			// not called here. After Clear the dictionary stays empty while each getter returns
			// its default. For example, SSLClientCertSubject then returns "*" and Timeout returns
			// 60.
			_AccessKey = "";
			_AggregateFiles = false;
			_ApiKey = "";
			_AuthKey = "";
			_AuthScheme = "None";
			_AuthToken = "";
			_AutoCache = false;
			_AWSAccessKey = "";
			_AWSCredentialsFile = "";
			_AWSCredentialsFileProfile = "default";
			_AWSPrincipalARN = "";
			_AWSRegion = "NORTHERNVIRGINIA";
			_AWSRoleARN = "";
			_AWSSecretKey = "";
			_AWSSessionToken = "";
			_AzureAccessKey = "";
			_AzureEnvironment = "GLOBAL";
			_AzureSharedAccessSignature = "";
			_AzureStorageAccount = "";
			_AzureTenant = "";
			_BatchNamingConvention = "Timestamp_BatchNumber";
			_BrowsableSchemas = "";
			_CacheConnection = "";
			// This string keeps its %APPDATA% token. Nothing in this method expands environment
			// variables.
			_CacheLocation = @"%APPDATA%\EvdeFen\CSV Data Provider";
			_CacheMetadata = false;
			_CacheProvider = "";
			_CacheTolerance = 600;
			_CallbackURL = "";
			_Charset = "UTF-8";
			_ClientCulture = "";
			// Several numeric-looking settings, such as "10", "-1" and "100" for row scan depth,
			// are kept as strings, unlike _Pagesize or _ProxyPort, which are plain integers.
			_ColumnCount = "10";
			_ConnectionType = "Auto";
			_CreateBatchFolder = true;
			_Culture = "";
			_CustomHeaders = "";
			_CustomUrlParams = "";
			_DirectoryRetrievalDepth = "-1";
			_ExcludeFileExtensions = false;
			_ExcludeFiles = "";
			_ExtendedProperties = "";
			_FirewallPassword = "";
			_FirewallPort = 0;
			_FirewallServer = "";
			_FirewallType = "NONE";
			_FirewallUser = "";
			_FMT = "CsvDelimited";
			_GenerateSchemaFiles = "Never";
			_IgnoreBlankRows = false;
			_IgnoreIncompleteRows = false;
			_IncludeColumnHeaders = true;
			_IncludeDropboxTeamResources = false;
			_IncludeEmptyHeaders = false;
			_IncludeFiles = "CSV,TXT,TAB";
			_IncludeSubdirectories = false;
			_InitiateOAuth = "OFF";
			_InsertMode = "SingleFile";
			_KerberosKDC = "";
			_KerberosKeytabFile = "";
			_KerberosRealm = "";
			_KerberosServiceKDC = "";
			_KerberosServiceRealm = "";
			_KerberosSPN = "";
			_KerberosTicketCache = "";
			_Location = @"%APPDATA%\EvdeFen\CSV Data Provider\Schema";
			_Logfile = "";
			_LogModules = "";
			// A value of -1 is the reset default for this and the other "max" fields below. The
			// builder treats it as an ordinary integer; it has no special handling in this code.
			_MaxCellLength = -1;
			_MaximumColumnSize = 16000;
			_MaxLogFileCount = -1;
			_MaxLogFileSize = "100MB";
			_MaxRows = -1;
			_MetadataDiscoveryURI = "";
			_MFASerialNumber = "";
			_MFAToken = "";
			_NullValues = "";
			_OAuthAccessToken = "";
			_OAuthAccessTokenSecret = "";
			_OAuthAccessTokenURL = "";
			_OAuthAuthorizationURL = "";
			_OAuthClientId = "";
			_OAuthClientSecret = "";
			_OAuthExpiresIn = "";
			_OAuthGrantType = "CODE";
			_OAuthIncludeCallbackURL = true;
			_OAuthJWTCert = "";
			_OAuthJWTCertPassword = "";
			_OAuthJWTCertSubject = "*";
			_OAuthJWTCertType = "USER";
			_OAuthJWTIssuer = "";
			_OAuthJWTSubject = "";
			_OAuthParams = "";
			_OAuthPasswordGrantMode = "Post";
			_OAuthRefreshToken = "";
			_OAuthRefreshTokenURL = "";
			_OAuthRequestTokenURL = "";
			_OAuthSettingsLocation = @"%APPDATA%\EvdeFen\CSV Data Provider\OAuthSettings.txt";
			_OAuthTokenTimestamp = "";
			_OAuthVerifier = "";
			_OAuthVersion = "Disabled";
			_Offline = false;
			_OracleNamespace = "";
			_Other = "";
			_Pagesize = 5000;
			_Password = "";
			_PathSeparator = "_";
			_ProjectId = "";
			_ProxyAuthScheme = "BASIC";
			_ProxyAutoDetect = true;
			_ProxyExceptions = "";
			_ProxyPassword = "";
			_ProxyPort = 80;
			_ProxyServer = "";
			_ProxySSLType = "AUTO";
			_ProxyUser = "";
			_PseudoColumns = "";
			_PushEmptyValuesAsNull = false;
			_QuoteCharacter = "";
			_QuoteEscapeCharacter = "";
			_Readonly = false;
			_Region = "";
			_RowDelimiter = "";
			_RowScanDepth = "100";
			_RTK = "";
			_SchemaIniLocation = "";
			_Scope = "";
			_SecretKey = "";
			_ServerSideEncryption = "OFF";
			_SharePointEdition = "SharePointOnline";
			_SimpleUploadLimit = "";
			_SkipHeaderComments = false;
			_SkipTop = 0;
			_SSHAuthMode = "Password";
			_SSHClientCert = "";
			_SSHClientCertPassword = "";
			_SSHClientCertSubject = "*";
			_SSHClientCertType = "PEMKEY_FILE";
			_SSHPassword = "";
			_SSHUser = "";
			_SSLClientCert = "";
			_SSLClientCertPassword = "";
			_SSLClientCertSubject = "*";
			_SSLClientCertType = "USER";
			_SSLMode = "AUTOMATIC";
			_SSLServerCert = "";
			_SSOLoginURL = "";
			_SSOProperties = "";
			_StorageBaseURL = "";
			_Tables = "";
			_Timeout = 60;
			_TrimSpaces = false;
			_TruncateOnInserts = false;
			_TypeDetectionScheme = "RowScan";
			_URI = "";
			_User = "";
			_UserDefinedViews = "";
			_UseRowNumbers = false;
			_UseVirtualHosting = true;
			_Verbosity = "1";
			_Views = "";
			// Set to null rather than emptied. Any extra properties held there are dropped, and
			// later code must allow for a null field.
			_undocumentedProperties = null;
		}

		/// <summary>
		/// Builds the keyword list on first access and caches it in _validKeyWords, so every later
		/// call returns the same collection instance.
		/// </summary>
		public override ICollection Keys {
			get {
				if (_validKeyWords == null) {
					List<string> keywords = new List<string>();
					
					// This list has 159 entries, one for each field reset in Clear and in the same
					// order; for example, "FMT" sits where _FMT does. Adding a property means
					// adding its keyword here and its reset in Clear, in matching positions.
					keywords.Add("Access Key");
					keywords.Add("Aggregate Files");
					keywords.Add("Api Key");
					keywords.Add("Auth Key");
					keywords.Add("Auth Scheme");
					keywords.Add("Auth Token");
					keywords.Add("Auto Cache");
					keywords.Add("AWS Access Key");
					keywords.Add("AWS Credentials File");
					keywords.Add("AWS Credentials File Profile");
					keywords.Add("AWS Principal ARN");
					keywords.Add("AWS Region");
					keywords.Add("AWS Role ARN");
					keywords.Add("AWS Secret Key");
					keywords.Add("AWS Session Token");
					keywords.Add("Azure Access Key");
					keywords.Add("Azure Environment");
					keywords.Add("Azure Shared Access Signature");
					keywords.Add("Azure Storage Account");
					keywords.Add("Azure Tenant");
					keywords.Add("Batch Naming Convention");
					keywords.Add("Browsable Schemas");
					keywords.Add("Cache Connection");
					keywords.Add("Cache Location");
					keywords.Add("Cache Metadata");
					keywords.Add("Cache Provider");
					keywords.Add("Cache Tolerance");
					keywords.Add("Callback URL");
					keywords.Add("Charset");
					keywords.Add("Client Culture");
					keywords.Add("Column Count");
					keywords.Add("Connection Type");
					keywords.Add("Create Batch Folder");
					keywords.Add("Culture");
					keywords.Add("Custom Headers");
					keywords.Add("Custom Url Params");
					keywords.Add("Directory Retrieval Depth");
					keywords.Add("Exclude File Extensions");
					keywords.Add("Exclude Files");
					keywords.Add("Extended Properties");
					keywords.Add("Firewall Password");
					keywords.Add("Firewall Port");
					keywords.Add("Firewall Server");
					keywords.Add("Firewall Type");
					keywords.Add("Firewall User");
					keywords.Add("FMT");
					keywords.Add("Generate Schema Files");
					keywords.Add("Ignore Blank Rows");
					keywords.Add("Ignore Incomplete Rows");
					keywords.Add("Include Column Headers");
					keywords.Add("Include Dropbox Team Resources");
					keywords.Add("Include Empty Headers");
					keywords.Add("Include Files");
					keywords.Add("Include Subdirectories");
					keywords.Add("Initiate OAuth");
					keywords.Add("Insert Mode");
					keywords.Add("Kerberos KDC");
					keywords.Add("Kerberos Keytab File");
					keywords.Add("Kerberos Realm");
					keywords.Add("Kerberos Service KDC");
					keywords.Add("Kerberos Service Realm");
					keywords.Add("Kerberos SPN");
					keywords.Add("Kerberos Ticket Cache");
					keywords.Add("Location");
					keywords.Add("Logfile");
					keywords.Add("Log Modules");
					keywords.Add("Max Cell Length");
					keywords.Add("Maximum Column Size");
					keywords.Add("Max Log File Count");
					keywords.Add("Max Log File Size");
					keywords.Add("Max Rows");
					keywords.Add("Metadata Discovery URI");
					keywords.Add("MFA Serial Number");
					keywords.Add("MFA Token");
					keywords.Add("Null Values");
					keywords.Add("OAuth Access Token");
					keywords.Add("OAuth Access Token Secret");
					keywords.Add("OAuth Access Token URL");
					keywords.Add("OAuth Authorization URL");
					keywords.Add("OAuth Client Id");
					keywords.Add("OAuth Client Secret");
					keywords.Add("OAuth Expires In");
					keywords.Add("OAuth Grant Type");
					keywords.Add("OAuth Include Callback URL");
					keywords.Add("OAuth JWT Cert");
					keywords.Add("OAuth JWT Cert Password");
					keywords.Add("OAuth JWT Cert Subject");
					keywords.Add("OAuth JWT Cert Type");
					keywords.Add("OAuth JWT Issuer");
					keywords.Add("OAuth JWT Subject");
					keywords.Add("OAuth Params");
					keywords.Add("OAuth Password Grant Mode");
					keywords.Add("OAuth Refresh Token");
					keywords.Add("OAuth Refresh Token URL");
					keywords.Add("OAuth Request Token URL");
					keywords.Add("OAuth Settings Location");
					keywords.Add("OAuth Token Timestamp");
					keywords.Add("OAuth Verifier");
					keywords.Add("OAuth Version");
					keywords.Add("Offline");
					keywords.Add("Oracle Namespace");
					keywords.Add("Other");
					keywords.Add("Pagesize");
					keywords.Add("Password");
					keywords.Add("Path Separator");
					keywords.Add("Project Id");
					keywords.Add("Proxy Auth Scheme");
					keywords.Add("Proxy Auto Detect");
					keywords.Add("Proxy Exceptions");
					keywords.Add("Proxy Password");
					keywords.Add("Proxy Port");
					keywords.Add("Proxy Server");
					keywords.Add("Proxy SSL Type");
					keywords.Add("Proxy User");
					keywords.Add("Pseudo Columns");
					keywords.Add("Push Empty Values As Null");
					keywords.Add("Quote Character");
					keywords.Add("Quote Escape Character");
					keywords.Add("Readonly");
					keywords.Add("Region");
					keywords.Add("Row Delimiter");
					keywords.Add("Row Scan Depth");
					keywords.Add("RTK");
					keywords.Add("Schema Ini Location");
					keywords.Add("Scope");
					keywords.Add("Secret Key");
					keywords.Add("Server Side Encryption");
					keywords.Add("Share Point Edition");
					keywords.Add("Simple Upload Limit");
					keywords.Add("Skip Header Comments");
					keywords.Add("Skip Top");
					keywords.Add("SSH Auth Mode");
					keywords.Add("SSH Client Cert");
					keywords.Add("SSH Client Cert Password");
					keywords.Add("SSH Client Cert Subject");
					keywords.Add("SSH Client Cert Type");
					keywords.Add("SSH Password");
					keywords.Add("SSH User");
					keywords.Add("SSL Client Cert");
					keywords.Add("SSL Client Cert Password");
					keywords.Add("SSL Client Cert Subject");
					keywords.Add("SSL Client Cert Type");
					keywords.Add("SSL Mode");
					keywords.Add("SSL Server Cert");
					keywords.Add("SSO Login URL");
					keywords.Add("SSO Properties");
					keywords.Add("Storage Base URL");
					keywords.Add("Tables");
					keywords.Add("Timeout");
					keywords.Add("Trim Spaces");
					keywords.Add("Truncate On Inserts");
					keywords.Add("Type Detection Scheme");
					keywords.Add("URI");
					keywords.Add("User");
					keywords.Add("User Defined Views");
					keywords.Add("Use Row Numbers");
					keywords.Add("Use Virtual Hosting");
					keywords.Add("Verbosity");
					keywords.Add("Views");
					// ToArray makes a private copy, and ReadOnlyCollection prevents callers from
					// adding or removing keywords through the returned list.
					_validKeyWords = new ReadOnlyCollection<string>(keywords.ToArray());
				}
				// Clear does not reset _validKeyWords, so the cached list survives a Clear and is
				// never rebuilt once created.
				return _validKeyWords;
			}
		}

		#endregion

	}
}
