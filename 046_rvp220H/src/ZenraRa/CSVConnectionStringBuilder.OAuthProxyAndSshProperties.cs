/*
 * Exposes a block of connection settings (JWT and general OAuth values, proxy, SSH, CSV
 * formatting, schema and storage options) as typed properties of a DbConnectionStringBuilder, so
 * they can be edited in a property grid and carried in the connection string. Each property keeps
 * its value in a private backing field. In the same setter it hands that value to SetValue under a
 * key whose text matches its DisplayName. Getters read only the backing field. The attributes are
 * designer metadata: category, default, description, candidate list for the shared converter, and
 * editor. None of them checks or converts a value when a setter runs.
 */
using System.Data.Common;
using System.ComponentModel;

namespace ZenraRa {
	#region CSVConnectionStringBuilder
	public partial class CSVConnectionStringBuilder : DbConnectionStringBuilder {

		#region OAuthJWTCertType
		/// <summary>
		/// The converter and the CandidateValue list offer a fixed set of key store types in a
		/// drop-down. The setter still stores any string it is given, so a value outside the list,
		/// such as "PFX_FILE", is kept unchanged.
		/// </summary>
		[Category("JWT OAuth")]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("USER")]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,GOOGLEJSON,GOOGLEJSONBLOB")]
		[Description(@"The type of key store containing the JWT Certificate.")]
		[DisplayName("OAuth JWT Cert Type")]
		public string OAuthJWTCertType {
			// Returns the backing field rather than looking the key up in the builder's
			// dictionary. A value placed under the key by any other route shows here only if the
			// field is updated as well.
			get { return _OAuthJWTCertType; }
			// The field is assigned before SetValue runs, so if SetValue throws, this getter
			// already reports the new value. The key string must match the DisplayName text
			// exactly, as it does in every setter in this block.
			set { _OAuthJWTCertType = value; SetValue(@"OAuth JWT Cert Type", value); }
		}
		#endregion

		#region OAuthJWTIssuer
		/// <summary>
		/// DefaultValue is metadata that a property grid uses to show whether a value differs from
		/// the default and to reset it. It does not initialise the backing field.
		/// </summary>
		[Category("JWT OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(@"")]
		[Description(@"The issuer of the Java Web Token.")]
		[DisplayName("OAuth JWT Issuer")]
		public string OAuthJWTIssuer {
			get { return _OAuthJWTIssuer; }
			// No trimming or validation happens here. A null issuer is stored in the field as null
			// and passed to SetValue as null.
			set { _OAuthJWTIssuer = value; SetValue(@"OAuth JWT Issuer", value); }
		}
		#endregion

		#region OAuthJWTSubject
		[Category("JWT OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(@"")]
		[Description(@"The user subject for which the application is requesting delegated access.")]
		[DisplayName("OAuth JWT Subject")]
		public string OAuthJWTSubject {
			get { return _OAuthJWTSubject; }
			set { _OAuthJWTSubject = value; SetValue(@"OAuth JWT Subject", value); }
		}
		#endregion

		#region OAuthParams
		/// <summary>
		/// The whole list is kept as one string, and nothing here splits it on commas or on "=".
		/// For example, "a=1,b=2" is stored exactly as typed.
		/// </summary>
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(@"")]
		[Description(@"A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value.")]
		[DisplayName("OAuth Params")]
		public string OAuthParams {
			get { return _OAuthParams; }
			set { _OAuthParams = value; SetValue(@"OAuth Params", value); }
		}
		#endregion

		#region OAuthPasswordGrantMode
		/// <summary>
		/// Only "Post" and "Basic" are offered by the converter. Letter case is not enforced here,
		/// so "post" is stored as given.
		/// </summary>
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[DefaultValue("Post")]
		[CandidateValue("Post,Basic")]
		[Description(@"How to pass Client Id and Secret with OAuthGrantType is set to Password.")]
		[DisplayName("OAuth Password Grant Mode")]
		public string OAuthPasswordGrantMode {
			get { return _OAuthPasswordGrantMode; }
			set { _OAuthPasswordGrantMode = value; SetValue(@"OAuth Password Grant Mode", value); }
		}
		#endregion

		#region OAuthRefreshToken
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"The OAuth refresh token for the corresponding OAuth access token.")]
		[DisplayName("OAuth Refresh Token")]
		public string OAuthRefreshToken {
			get { return _OAuthRefreshToken; }
			set { _OAuthRefreshToken = value; SetValue(@"OAuth Refresh Token", value); }
		}
		#endregion

		#region OAuthRefreshTokenURL
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(@"")]
		[Description(@"The URL to refresh the OAuth token from.")]
		[DisplayName("OAuth Refresh Token URL")]
		public string OAuthRefreshTokenURL {
			get { return _OAuthRefreshTokenURL; }
			set { _OAuthRefreshTokenURL = value; SetValue(@"OAuth Refresh Token URL", value); }
		}
		#endregion

		#region OAuthRequestTokenURL
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"The URL the service provides to retrieve request tokens from. This is required in OAuth 1.0.")]
		[DisplayName("OAuth Request Token URL")]
		public string OAuthRequestTokenURL {
			get { return _OAuthRequestTokenURL; }
			set { _OAuthRequestTokenURL = value; SetValue(@"OAuth Request Token URL", value); }
		}
		#endregion

		#region OAuthSettingsLocation
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(@"%APPDATA%\EvdeFen\CSV Data Provider\OAuthSettings.txt")]
		[Description(@"The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH. Alternatively, this can be held in memory by specifying a value starting with memory://.")]
		[DisplayName("OAuth Settings Location")]
		[Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		public string OAuthSettingsLocation {
			get { return _OAuthSettingsLocation; }
			set { _OAuthSettingsLocation = value; SetValue(@"OAuth Settings Location", value); }
		}
		#endregion

		#region OAuthTokenTimestamp
		/// <summary>
		/// Typed as a string, so a 13-digit millisecond count is kept as text. No numeric parsing
		/// or range check happens in this setter.
		/// </summary>
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"The Unix epoch timestamp in milliseconds when the current Access Token was created.")]
		[DisplayName("OAuth Token Timestamp")]
		public string OAuthTokenTimestamp {
			get { return _OAuthTokenTimestamp; }
			set { _OAuthTokenTimestamp = value; SetValue(@"OAuth Token Timestamp", value); }
		}
		#endregion

		#region OAuthVerifier
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"The verifier code returned from the OAuth authorization URL.")]
		[DisplayName("OAuth Verifier")]
		public string OAuthVerifier {
			get { return _OAuthVerifier; }
			set { _OAuthVerifier = value; SetValue(@"OAuth Verifier", value); }
		}
		#endregion

		#region OAuthVersion
		/// <summary>
		/// "Disabled", "1.0" and "2.0" are the converter's choices. Because the value is text, this
		/// setter does not treat "2" as "2.0".
		/// </summary>
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[DefaultValue(@"Disabled")]
		[CandidateValue("Disabled,1.0,2.0")]
		[Description(@"The version of OAuth being used.")]
		[DisplayName("OAuth Version")]
		public string OAuthVersion {
			get { return _OAuthVersion; }
			set { _OAuthVersion = value; SetValue(@"OAuth Version", value); }
		}
		#endregion

		#region Offline
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description(@"Use offline mode to get the data from the cache instead of the live source.")]
		[DisplayName("Offline")]
		public bool Offline {
			get { return _Offline; }
			// For bool properties the value handed to SetValue is the bool itself, not a string.
			// How it is written into the connection string depends on SetValue.
			set { _Offline = value; SetValue(@"Offline", value); }
		}
		#endregion

		#region OracleNamespace
		[Category("Connection")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"The Oracle Cloud Object Storage namespace to use.")]
		[DisplayName("Oracle Namespace")]
		public string OracleNamespace {
			get { return _OracleNamespace; }
			set { _OracleNamespace = value; SetValue(@"Oracle Namespace", value); }
		}
		#endregion

		#region Other
		/// <summary>
		/// An empty Category string groups this property with Pagesize, PseudoColumns, Readonly and
		/// RTK, apart from the named categories.
		/// </summary>
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"These hidden properties are used only in specific use cases.")]
		[DisplayName("Other")]
		public string Other {
			get { return _Other; }
			set { _Other = value; SetValue(@"Other", value); }
		}
		#endregion

		#region Pagesize
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(5000)]
		[Description(@"The maximum number of results to return per page from CSV.")]
		[DisplayName("Pagesize")]
		public int Pagesize {
			get { return _Pagesize; }
			// Pagesize is an int with a designer default of 5000. The setter accepts zero or
			// negative numbers, since there is no range check.
			set { _Pagesize = value; SetValue(@"Pagesize", value); }
		}
		#endregion

		#region Password
		/// <summary>
		/// PasswordPropertyText(true) only masks the text in a property grid. The value stored in
		/// the field and passed to SetValue is the same string that was entered.
		/// </summary>
		[MyBrowsable]
		[PasswordPropertyText(true)]
		[Category("Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(@"")]
		[Description(@"The password used to authenticate the user.")]
		[DisplayName("Password")]
		public string Password {
			get { return _Password; }
			set { _Password = value; SetValue(@"Password", value); }
		}
		#endregion

		#region PathSeparator
		/// <summary>
		/// The designer default is "_". As a string, the property also accepts several characters
		/// or an empty value without complaint.
		/// </summary>
		[Category("Data Formatting")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(@"_")]
		[Description(@"Determines the character which will be used to replace the file separator.")]
		[DisplayName("Path Separator")]
		public string PathSeparator {
			get { return _PathSeparator; }
			set { _PathSeparator = value; SetValue(@"Path Separator", value); }
		}
		#endregion

		#region ProjectId
		[Category("Connection")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"The Id of the project where your Google Cloud Storage instance resides.")]
		[DisplayName("Project Id")]
		public string ProjectId {
			get { return _ProjectId; }
			set { _ProjectId = value; SetValue(@"Project Id", value); }
		}
		#endregion

		#region ProxyAuthScheme
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[DefaultValue("BASIC")]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[Description(@"The authentication type to use to authenticate to the ProxyServer proxy.")]
		[DisplayName("Proxy Auth Scheme")]
		public string ProxyAuthScheme {
			get { return _ProxyAuthScheme; }
			set { _ProxyAuthScheme = value; SetValue(@"Proxy Auth Scheme", value); }
		}
		#endregion

		#region ProxyAutoDetect
		/// <summary>
		/// ProxyAutoDetect is described as overriding the other proxy settings, but nothing in
		/// these setters ties them together. Each proxy property stores its own value
		/// independently, whatever ProxyAutoDetect holds.
		/// </summary>
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		[Description(@"This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.")]
		[DisplayName("Proxy Auto Detect")]
		public bool ProxyAutoDetect {
			get { return _ProxyAutoDetect; }
			set { _ProxyAutoDetect = value; SetValue(@"Proxy Auto Detect", value); }
		}
		#endregion

		#region ProxyExceptions
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
		[DisplayName("Proxy Exceptions")]
		public string ProxyExceptions {
			get { return _ProxyExceptions; }
			set { _ProxyExceptions = value; SetValue(@"Proxy Exceptions", value); }
		}
		#endregion

		#region ProxyPassword
		[PasswordPropertyText(true)]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"A password to be used to authenticate to the ProxyServer proxy.")]
		[DisplayName("Proxy Password")]
		public string ProxyPassword {
			get { return _ProxyPassword; }
			set { _ProxyPassword = value; SetValue(@"Proxy Password", value); }
		}
		#endregion

		#region ProxyPort
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(80)]
		[Description(@"The TCP port the ProxyServer proxy is running on.")]
		[DisplayName("Proxy Port")]
		public int ProxyPort {
			get { return _ProxyPort; }
			// The port is not checked against the TCP range 1 to 65535, so 0 or 70000 is stored as
			// given.
			set { _ProxyPort = value; SetValue(@"Proxy Port", value); }
		}
		#endregion

		#region ProxyServer
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"The hostname or IP address of a proxy to route HTTP traffic through.")]
		[DisplayName("Proxy Server")]
		public string ProxyServer {
			get { return _ProxyServer; }
			set { _ProxyServer = value; SetValue(@"Proxy Server", value); }
		}
		#endregion

		#region ProxySSLType
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[DefaultValue("AUTO")]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[Description(@"The SSL type to use when connecting to the ProxyServer proxy.")]
		[DisplayName("Proxy SSL Type")]
		public string ProxySSLType {
			get { return _ProxySSLType; }
			set { _ProxySSLType = value; SetValue(@"Proxy SSL Type", value); }
		}
		#endregion

		#region ProxyUser
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"A user name to be used to authenticate to the ProxyServer proxy.")]
		[DisplayName("Proxy User")]
		public string ProxyUser {
			get { return _ProxyUser; }
			set { _ProxyUser = value; SetValue(@"Proxy User", value); }
		}
		#endregion

		#region PseudoColumns
		/// <summary>
		/// Stored as a free string. No list format or yes/no parsing is applied here.
		/// </summary>
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"This property indicates whether or not to include pseudo columns as columns to the table.")]
		[DisplayName("Pseudo Columns")]
		public string PseudoColumns {
			get { return _PseudoColumns; }
			set { _PseudoColumns = value; SetValue(@"Pseudo Columns", value); }
		}
		#endregion

		#region PushEmptyValuesAsNull
		[Category("Data Formatting")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description(@"Indicates whether to read the empty values as empty or as null.")]
		[DisplayName("Push Empty Values As Null")]
		public bool PushEmptyValuesAsNull {
			get { return _PushEmptyValuesAsNull; }
			set { _PushEmptyValuesAsNull = value; SetValue(@"Push Empty Values As Null", value); }
		}
		#endregion

		#region QuoteCharacter
		[Category("Data Formatting")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(@"")]
		[Description(@"Determines the character which will be used to quote values in CSV file.")]
		[DisplayName("Quote Character")]
		public string QuoteCharacter {
			// The quote character is a string with an empty default. The setter neither limits it
			// to one character nor requires it to differ from QuoteEscapeCharacter or
			// RowDelimiter.
			get { return _QuoteCharacter; }
			set { _QuoteCharacter = value; SetValue(@"Quote Character", value); }
		}
		#endregion

		#region QuoteEscapeCharacter
		[Category("Data Formatting")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"Determines the character which will be used to escape quotes.")]
		[DisplayName("Quote Escape Character")]
		public string QuoteEscapeCharacter {
			get { return _QuoteEscapeCharacter; }
			set { _QuoteEscapeCharacter = value; SetValue(@"Quote Escape Character", value); }
		}
		#endregion

		#region Readonly
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description(@"You can use this property to enforce read-only access to CSV from the provider.")]
		[DisplayName("Readonly")]
		public bool Readonly {
			get { return _Readonly; }
			set { _Readonly = value; SetValue(@"Readonly", value); }
		}
		#endregion

		#region Region
		[Category("Connection")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"The hosting region for your S3-like Web Services.")]
		[DisplayName("Region")]
		public string Region {
			get { return _Region; }
			set { _Region = value; SetValue(@"Region", value); }
		}
		#endregion

		#region RowDelimiter
		[Category("Data Formatting")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"The character which will be used to detect the end of a CSV row.")]
		[DisplayName("Row Delimiter")]
		public string RowDelimiter {
			// Like the other formatting strings, the delimiter is stored verbatim. An escape
			// sequence typed as text, such as a backslash followed by n, stays as two characters
			// unless a later consumer interprets it.
			get { return _RowDelimiter; }
			set { _RowDelimiter = value; SetValue(@"Row Delimiter", value); }
		}
		#endregion

		#region RowScanDepth
		/// <summary>
		/// RowScanDepth is a string whose default is the text "100", unlike Pagesize, which is an
		/// int. Any text is accepted here, including non-numeric values.
		/// </summary>
		[Category("Schema")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("100")]
		[Description(@"The number of rows to scan when dynamically determining columns for the table.")]
		[DisplayName("Row Scan Depth")]
		public string RowScanDepth {
			get { return _RowScanDepth; }
			set { _RowScanDepth = value; SetValue(@"Row Scan Depth", value); }
		}
		#endregion

		#region RTK
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"The runtime key used for licensing.")]
		[DisplayName("RTK")]
		public string RTK {
			get { return _RTK; }
			set { _RTK = value; SetValue(@"RTK", value); }
		}
		#endregion

		#region SchemaIniLocation
		/// <summary>
		/// FolderSelector supplies a directory picker in the grid. The chosen path is stored as
		/// text, with no check that it exists or holds a schema.ini file.
		/// </summary>
		[Category("Schema")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"A path to the directory that contains the schema.ini file.")]
		[DisplayName("Schema Ini Location")]
		[Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		public string SchemaIniLocation {
			get { return _SchemaIniLocation; }
			set { _SchemaIniLocation = value; SetValue(@"Schema Ini Location", value); }
		}
		#endregion

		#region Scope
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"Specify scope to obtain the initial access and refresh token.")]
		[DisplayName("Scope")]
		public string Scope {
			get { return _Scope; }
			set { _Scope = value; SetValue(@"Scope", value); }
		}
		#endregion

		#region SecretKey
		[Category("Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"Your  account secret key. This value is accessible from your security credentials page.")]
		[DisplayName("Secret Key")]
		public string SecretKey {
			get { return _SecretKey; }
			set { _SecretKey = value; SetValue(@"Secret Key", value); }
		}
		#endregion

		#region ServerSideEncryption
		/// <summary>
		/// The candidate "S3-Managed Keys" contains a space and a hyphen. As with the other lists,
		/// the setter stores whatever text arrives without matching it against the choices.
		/// </summary>
		[Category("AWS Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[DefaultValue(@"OFF")]
		[CandidateValue("OFF,S3-Managed Keys")]
		[Description(@"When activated, file uploads into Amazon S3 buckets will be server-side encrypted.")]
		[DisplayName("Server Side Encryption")]
		public string ServerSideEncryption {
			get { return _ServerSideEncryption; }
			set { _ServerSideEncryption = value; SetValue(@"Server Side Encryption", value); }
		}
		#endregion

		#region SharePointEdition
		[Category("Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[DefaultValue(@"SharePointOnline")]
		[CandidateValue("SharePointOnline,SharePointOnPremise")]
		[MyBrowsable]
		[Description(@"The edition of SharePoint being used. Set either SharePointOnline or SharePointOnPremise.")]
		[DisplayName("Share Point Edition")]
		public string SharePointEdition {
			get { return _SharePointEdition; }
			set { _SharePointEdition = value; SetValue(@"Share Point Edition", value); }
		}
		#endregion

		#region SimpleUploadLimit
		[Category("Connection")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"This setting specifies the threshold, in bytes, above which the provider will choose to perform a multipart upload rather than uploading everything in one request.")]
		[DisplayName("Simple Upload Limit")]
		public string SimpleUploadLimit {
			// The limit is a byte count typed as a string, so "10485760" is kept as text. An empty
			// value is also accepted, and no number is parsed here.
			get { return _SimpleUploadLimit; }
			set { _SimpleUploadLimit = value; SetValue(@"Simple Upload Limit", value); }
		}
		#endregion

		#region SkipHeaderComments
		[Category("Data Formatting")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description(@"If set to true, skips rows at the top of the file beginning with #.")]
		[DisplayName("Skip Header Comments")]
		public bool SkipHeaderComments {
			get { return _SkipHeaderComments; }
			set { _SkipHeaderComments = value; SetValue(@"Skip Header Comments", value); }
		}
		#endregion

		#region SkipTop
		/// <summary>
		/// SkipTop is an int with a designer default of 0. A negative count is stored without a
		/// check.
		/// </summary>
		[Category("Data Formatting")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(0)]
		[Description(@"Skips the amount of rows specified starting from the top.")]
		[DisplayName("Skip Top")]
		public int SkipTop {
			get { return _SkipTop; }
			set { _SkipTop = value; SetValue(@"Skip Top", value); }
		}
		#endregion

		#region SSHAuthMode
		/// <summary>
		/// The three choices are "None", "Password" and "Public_Key". SSHAuthMode is not consulted
		/// by the neighbouring SSH setters, which store their values whatever mode is set.
		/// </summary>
		[Category("SSH")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[DefaultValue(@"Password")]
		[CandidateValue("None,Password,Public_Key")]
		[Description(@"The authentication method to be used to log on to an SFTP server.")]
		[DisplayName("SSH Auth Mode")]
		public string SSHAuthMode {
			get { return _SSHAuthMode; }
			set { _SSHAuthMode = value; SetValue(@"SSH Auth Mode", value); }
		}
		#endregion

		#region SSHClientCert
		/// <summary>
		/// MultilineStringEditor lets the grid accept a value spanning several lines, such as a
		/// pasted key block. The whole block, line breaks included, goes to SetValue as one string.
		/// </summary>
		[Category("SSH")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description(@"A private key to be used for authenticating the user.")]
		[DisplayName("SSH Client Cert")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string SSHClientCert {
			get { return _SSHClientCert; }
			set { _SSHClientCert = value; SetValue(@"SSH Client Cert", value); }
		}
		#endregion

		#region SSHClientCertPassword
		[Category("SSH")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		[Description(@"The password of the SSHClientCert key if it has one.")]
		[DisplayName("SSH Client Cert Password")]
		public string SSHClientCertPassword {
			get { return _SSHClientCertPassword; }
			// Masked in the grid like the other secrets. Setting it has no effect on
			// SSHClientCert, which keeps its own value.
			set { _SSHClientCertPassword = value; SetValue(@"SSH Client Cert Password", value); }
		}
		#endregion

		#region SSHClientCertSubject
		/// <summary>
		/// The designer default is the single character "*". It is metadata only and does not fill
		/// the field.
		/// </summary>
		[Category("SSH")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(@"*")]
		[Description(@"The subject of the SSH client certificate.")]
		[DisplayName("SSH Client Cert Subject")]
		public string SSHClientCertSubject {
			get { return _SSHClientCertSubject; }
			set { _SSHClientCertSubject = value; SetValue(@"SSH Client Cert Subject", value); }
		}
		#endregion

		#region SSHClientCertType
		/// <summary>
		/// This list shares the converter with OAuthJWTCertType but is a different list. For
		/// example, it includes PPKBLOB and omits GOOGLEJSON, so a value valid for one may not be
		/// offered for the other.
		/// </summary>
		[Category("SSH")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
		[DefaultValue(@"PEMKEY_FILE")]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB")]
		[Description(@"The type of SSHClientCert private key.")]
		[DisplayName("SSH Client Cert Type")]
		public string SSHClientCertType {
			get { return _SSHClientCertType; }
			set { _SSHClientCertType = value; SetValue(@"SSH Client Cert Type", value); }
		}
		#endregion

		#region SSHPassword
		[Category("SSH")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[DefaultValue(@"")]
		[Description(@"The SSH password.")]
		[DisplayName("SSH Password")]
		public string SSHPassword {
			// Returns the field directly. An unset field yields whatever the field was initialised
			// with, not the DefaultValue text.
			get { return _SSHPassword; }
			// This is a separate entry from Password and ProxyPassword. Setting one never changes
			// the others, because each setter writes only its own field and its own key.
			set { _SSHPassword = value; SetValue(@"SSH Password", value); }
		}
		#endregion

	}
	#endregion

}
