/*
 * Defines one group of settings on the Excel connection string builder: OAuth, proxy, SSH, SSL,
 * SSO, storage location, schema and data-reading options. Every property follows the same pattern.
 * The getter returns a private backing field, and the setter writes that field first and then
 * calls SetValue with a key and the same value; in each property the key equals its DisplayName
 * text. The attributes are metadata for design-time tools such as a property grid, and none of
 * them changes what the getter or setter does. No setter checks, trims or converts its input, and
 * each setter here writes only its own field and key, so the setters can be called in any order.
 */
using System;
using System.Data.Common;
using System.ComponentModel;
using System.Drawing.Design;
using ZenraRa;
namespace ZenraRa
{
	public partial class ExcelConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Each property below works like this one. The setter assigns _OAuthRequestTokenURL before
		/// calling SetValue, so if SetValue throws, the getter already returns the new value.
		/// DefaultValue("") only tells designers which value counts as the default, for example
		/// when resetting or bolding changed values. It does not initialize the field.
		/// </summary>
		[Description("The URL the service provides to retrieve request tokens from. This is required in OAuth 1.0.")]
		[Category("OAuth")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("OAuth Request Token URL")]
		public string OAuthRequestTokenURL
		{
			get
			{
				return _OAuthRequestTokenURL;
			}
			set
			{
				_OAuthRequestTokenURL = value;
				// The key literal matches the DisplayName text character for character. If one is
				// renamed without the other, the label a designer shows and the key passed to
				// SetValue no longer match.
				SetValue("OAuth Request Token URL", value);
			}
		}
		
		[DisplayName("OAuth Verifier")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[Description("The verifier code returned from the OAuth authorization URL.")]
		[DefaultValue("")]
		public string OAuthVerifier
		{
			// The getter reads only the field. It does not look the key up in the builder's
			// key/value store, so it returns whatever the setter last stored.
			get
			{
				return _OAuthVerifier;
			}
			set
			{
				_OAuthVerifier = value;
				SetValue("OAuth Verifier", value);
			}
		}
		
		/// <summary>
		/// CandidateValue packs three choices into one comma-separated string. The setter stores
		/// whatever string it receives, so a value outside that list, or one with different casing,
		/// is stored and forwarded unchanged.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("OAuth Version")]
		[Category("OAuth")]
		[DefaultValue("Disabled")]
		[CandidateValue("Disabled,1.0,2.0")]
		[TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
		[Description("The version of OAuth being used.")]
		public string OAuthVersion
		{
			get
			{
				return _OAuthVersion;
			}
			set
			{
				_OAuthVersion = value;
				SetValue("OAuth Version", value);
			}
		}
		
		/// <summary>
		/// For bool properties, the setter passes the bool itself to SetValue. For example, Offline
		/// = true stores true in _Offline and sends true under the key "Offline".
		/// </summary>
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Category("Caching")]
		[DisplayName("Offline")]
		public bool Offline
		{
			get
			{
				return _Offline;
			}
			set
			{
				_Offline = value;
				SetValue("Offline", value);
			}
		}
		
		[DefaultValue("")]
		[Category("Connection")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The Oracle Cloud Object Storage namespace to use.")]
		[DisplayName("Oracle Namespace")]
		public string OracleNamespace
		{
			get
			{
				return _OracleNamespace;
			}
			set
			{
				_OracleNamespace = value;
				SetValue("Oracle Namespace", value);
			}
		}
		
		/// <summary>
		/// The DefaultValue "Vertical" is one of the two CandidateValue entries. The setter accepts
		/// any string, so "Horizontal", "Vertical" or anything else is stored as given.
		/// </summary>
		[Description("Indicates whether the data in Excel is laid out horizontally or vertically.")]
		[DefaultValue("Vertical")]
		[Category("Connection")]
		[DisplayName("Orientation")]
		[CandidateValue("Horizontal,Vertical")]
		[TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
		[RefreshProperties(RefreshProperties.All)]
		public string Orientation
		{
			get
			{
				return _Orientation;
			}
			set
			{
				_Orientation = value;
				SetValue("Orientation", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[Description("These hidden properties are used only in specific use cases.")]
		[Category("")]
		[DisplayName("Other")]
		[DefaultValue("")]
		public string Other
		{
			get
			{
				return _Other;
			}
			set
			{
				_Other = value;
				SetValue("Other", value);
			}
		}
		
		/// <summary>
		/// PasswordPropertyText(true) makes a property grid show masking characters instead of the
		/// text. The getter still returns the plain string held in _Password, and the setter passes
		/// it unmasked to SetValue.
		/// </summary>
		[PasswordPropertyText(true)]
		[MyBrowsable()]
		[DefaultValue("")]
		[Category("Authentication")]
		[Description("The password used to authenticate the user.")]
		[DisplayName("Password")]
		[RefreshProperties(RefreshProperties.All)]
		public string Password
		{
			get
			{
				return _Password;
			}
			set
			{
				_Password = value;
				SetValue("Password", value);
			}
		}
		
		[DisplayName("Project Id")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Connection")]
		[Description("The Id of the project where your Google Cloud Storage instance resides.")]
		public string ProjectId
		{
			get
			{
				return _ProjectId;
			}
			set
			{
				_ProjectId = value;
				SetValue("Project Id", value);
			}
		}
		
		/// <summary>
		/// The default BASIC is the first of six comma-separated candidates. Setting NONE, or any
		/// other text, is stored as given, with no check against the list.
		/// </summary>
		[Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
		[DisplayName("Proxy Auth Scheme")]
		[TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[DefaultValue("BASIC")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		public string ProxyAuthScheme
		{
			get
			{
				return _ProxyAuthScheme;
			}
			set
			{
				_ProxyAuthScheme = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}
		
		/// <summary>
		/// This setter changes only _ProxyAutoDetect and its own key. Setting ProxyServer,
		/// ProxyPort or the proxy credentials does not turn this flag off, so it stays at whatever
		/// value was last assigned.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		[Category("Proxy")]
		[DisplayName("Proxy Auto Detect")]
		[Description("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.")]
		public bool ProxyAutoDetect
		{
			get
			{
				return _ProxyAutoDetect;
			}
			set
			{
				_ProxyAutoDetect = value;
				SetValue("Proxy Auto Detect", value);
			}
		}
		
		/// <summary>
		/// The value is kept as one semicolon-separated string. It is not split or checked for host
		/// names here, so an empty entry or a trailing semicolon is stored as given.
		/// </summary>
		[DisplayName("Proxy Exceptions")]
		[DefaultValue("")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
		public string ProxyExceptions
		{
			get
			{
				return _ProxyExceptions;
			}
			set
			{
				_ProxyExceptions = value;
				SetValue("Proxy Exceptions", value);
			}
		}
		
		/// <summary>
		/// Like Password, this value is masked only in a property grid. The field and the SetValue
		/// call receive the plain text.
		/// </summary>
		[Description("A password to be used to authenticate to the ProxyServer proxy.")]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DisplayName("Proxy Password")]
		public string ProxyPassword
		{
			get
			{
				return _ProxyPassword;
			}
			set
			{
				_ProxyPassword = value;
				SetValue("Proxy Password", value);
			}
		}
		
		/// <summary>
		/// An int with no range check: 0, negative numbers and numbers above 65535 are stored and
		/// forwarded unchanged. Trace: ProxyPort = 8080 puts 8080 in _ProxyPort and sends 8080
		/// under "Proxy Port", and the getter then returns 8080. DefaultValue(80) is metadata only.
		/// </summary>
		[DisplayName("Proxy Port")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(80)]
		[Description("The TCP port the ProxyServer proxy is running on.")]
		[Category("Proxy")]
		public int ProxyPort
		{
			get
			{
				return _ProxyPort;
			}
			set
			{
				_ProxyPort = value;
				SetValue("Proxy Port", value);
			}
		}
		
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("Proxy Server")]
		[Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
		public string ProxyServer
		{
			get
			{
				return _ProxyServer;
			}
			set
			{
				_ProxyServer = value;
				SetValue("Proxy Server", value);
			}
		}
		
		/// <summary>
		/// Four SSL choices for the proxy link, with AUTO as the designer default. The value is
		/// independent of SSLMode and SSLClientCert, and no setter here reads another property.
		/// </summary>
		[DisplayName("Proxy SSL Type")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
		[Category("Proxy")]
		[DefaultValue("AUTO")]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[Description("The SSL type to use when connecting to the ProxyServer proxy.")]
		public string ProxySSLType
		{
			get
			{
				return _ProxySSLType;
			}
			set
			{
				_ProxySSLType = value;
				SetValue("Proxy SSL Type", value);
			}
		}
		
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("Proxy User")]
		[Description("A user name to be used to authenticate to the ProxyServer proxy.")]
		public string ProxyUser
		{
			get
			{
				return _ProxyUser;
			}
			set
			{
				_ProxyUser = value;
				SetValue("Proxy User", value);
			}
		}
		
		/// <summary>
		/// The value is kept as free text. No parsing or validation happens in this setter.
		/// </summary>
		[Category("")]
		[DefaultValue("")]
		[Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Pseudo Columns")]
		public string PseudoColumns
		{
			get
			{
				return _PseudoColumns;
			}
			set
			{
				_PseudoColumns = value;
				SetValue("Pseudo Columns", value);
			}
		}
		
		/// <summary>
		/// The setter only records the flag and forwards it. Nothing in this member blocks writes.
		/// </summary>
		[Category("")]
		[DisplayName("Readonly")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		[Description("You can use this property to enforce read-only access to Microsoft Excel from the provider.")]
		public bool Readonly
		{
			get
			{
				return _Readonly;
			}
			set
			{
				_Readonly = value;
				SetValue("Readonly", value);
			}
		}
		
		/// <summary>
		/// A bool whose designer default is true. Setting false stores false in _Recalculate and
		/// sends false under "Recalculate".
		/// </summary>
		[DisplayName("Recalculate")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Data")]
		[DefaultValue(true)]
		[Description("Indicates whether to recalculate all formulas when data is read.")]
		public bool Recalculate
		{
			get
			{
				return _Recalculate;
			}
			set
			{
				_Recalculate = value;
				SetValue("Recalculate", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("Region")]
		[Category("Connection")]
		[Description("The hosting region for your S3-like Web Services.")]
		public string Region
		{
			get
			{
				return _Region;
			}
			set
			{
				_Region = value;
				SetValue("Region", value);
			}
		}
		
		/// <summary>
		/// An int with DefaultValue(15). A value of 0 or a negative value is accepted and forwarded
		/// unchanged, because the setter performs no bounds check.
		/// </summary>
		[DisplayName("Row Scan Depth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(15)]
		[Category("")]
		[Description("The maximum number of rows to scan to look for the columns available in a table.")]
		public int RowScanDepth
		{
			get
			{
				return _RowScanDepth;
			}
			set
			{
				_RowScanDepth = value;
				SetValue("Row Scan Depth", value);
			}
		}
		
		[Category("")]
		[DefaultValue("")]
		[Description("The runtime key used for licensing.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("RTK")]
		public string RTK
		{
			// The getter copies _RTK into a local and returns that local. The result is the same
			// as returning the field directly.
			get
			{
				string value = _RTK;
				return value;
			}
			set
			{
				_RTK = value;
				SetValue("RTK", value);
			}
		}
		
		/// <summary>
		/// The value is kept as one string and is not split into separate scopes here.
		/// </summary>
		[DefaultValue("")]
		[Category("OAuth")]
		[Description("Specify scope to obtain the initial access and refresh token.")]
		[DisplayName("Scope")]
		[RefreshProperties(RefreshProperties.All)]
		public string Scope
		{
			get
			{
				return _Scope;
			}
			set
			{
				_Scope = value;
				SetValue("Scope", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("Your  account secret key. This value is accessible from your security credentials page.")]
		[DisplayName("Secret Key")]
		[Category("Authentication")]
		public string SecretKey
		{
			get
			{
				return _SecretKey;
			}
			set
			{
				_SecretKey = value;
				SetValue("Secret Key", value);
			}
		}
		
		/// <summary>
		/// The two candidates are the only choices offered. The setter still stores any string,
		/// including one outside the list.
		/// </summary>
		[Category("Authentication")]
		[Description("The edition of SharePoint being used. Set either SharePointOnline or SharePointOnPremise.")]
		[TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
		[CandidateValue("SharePointOnline,SharePointOnPremise")]
		[DefaultValue("SharePointOnline")]
		[MyBrowsable()]
		[DisplayName("Share Point Edition")]
		[RefreshProperties(RefreshProperties.All)]
		public string SharePointEdition
		{
			get
			{
				return _SharePointEdition;
			}
			set
			{
				_SharePointEdition = value;
				SetValue("Share Point Edition", value);
			}
		}
		
		/// <summary>
		/// A bool whose designer default is false. It is forwarded under "Show Empty Rows" with no
		/// other side effect.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Category("Data")]
		[DisplayName("Show Empty Rows")]
		[Description("Indicates whether or not the empty rows should be pushed.")]
		public bool ShowEmptyRows
		{
			get
			{
				return _ShowEmptyRows;
			}
			set
			{
				_ShowEmptyRows = value;
				SetValue("Show Empty Rows", value);
			}
		}
		
		/// <summary>
		/// An int with DefaultValue(0). Negative values are not rejected, so SkipTop = -3 stores -3
		/// and sends -3 under "Skip Top".
		/// </summary>
		[Description("Skips the number of rows specified starting from the top.")]
		[DefaultValue(0)]
		[DisplayName("Skip Top")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Data")]
		public int SkipTop
		{
			get
			{
				return _SkipTop;
			}
			set
			{
				_SkipTop = value;
				SetValue("Skip Top", value);
			}
		}
		
		[Description("TBD. An option can be used to control what SQL_DBMS_NAME exposed from odbc driver.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DisplayName("SQLDBMS Name")]
		public string SQLDBMSName
		{
			get
			{
				return _SQLDBMSName;
			}
			set
			{
				_SQLDBMSName = value;
				SetValue("SQLDBMS Name", value);
			}
		}
		
		/// <summary>
		/// Three comma-separated candidates with Password as the default. The setter does not clear
		/// SSHPassword or SSHClientCert when the mode changes, so those values remain set.
		/// </summary>
		[DefaultValue("Password")]
		[CandidateValue("None,Password,Public_Key")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The authentication method to be used to log on to an SFTP server.")]
		[Category("SSH")]
		[DisplayName("SSH Auth Mode")]
		[TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
		public string SSHAuthMode
		{
			get
			{
				return _SSHAuthMode;
			}
			set
			{
				_SSHAuthMode = value;
				SetValue("SSH Auth Mode", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("SSH Client Cert")]
		[Description("A certificate to be used for authenticating the user.")]
		[Category("SSH")]
		public string SSHClientCert
		{
			get
			{
				return _SSHClientCert;
			}
			set
			{
				_SSHClientCert = value;
				SetValue("SSH Client Cert", value);
			}
		}
		
		/// <summary>
		/// Masked in a property grid through PasswordPropertyText. The stored and forwarded value
		/// is the plain string.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		[Description("The password of the SSHClientCert certificate if it has one.")]
		[Category("SSH")]
		[DisplayName("SSH Client Cert Password")]
		public string SSHClientCertPassword
		{
			get
			{
				return _SSHClientCertPassword;
			}
			set
			{
				_SSHClientCertPassword = value;
				SetValue("SSH Client Cert Password", value);
			}
		}
		
		/// <summary>
		/// The CandidateValue list is this property's own comma-separated string, with
		/// PUBLIC_KEY_FILE as the default. SSLClientCertType declares a separate list, so editing
		/// one list does not change the other.
		/// </summary>
		[TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_BLOB,P7BFILE,P7BBLOB,SSHPUBLIC_KEY_FILE,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB")]
		[DefaultValue("PUBLIC_KEY_FILE")]
		[Description("The type of SSHClientCert certificate.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSH")]
		[DisplayName("SSH Client Cert Type")]
		public string SSHClientCertType
		{
			get
			{
				return _SSHClientCertType;
			}
			set
			{
				_SSHClientCertType = value;
				SetValue("SSH Client Cert Type", value);
			}
		}
		
		/// <summary>
		/// Masked in a property grid, like the other password properties. The field holds the plain
		/// text.
		/// </summary>
		[DisplayName("SSH Password")]
		[Category("SSH")]
		[Description("The SSH password.")]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSHPassword
		{
			get
			{
				return _SSHPassword;
			}
			set
			{
				_SSHPassword = value;
				SetValue("SSH Password", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("SSH")]
		[DisplayName("SSH User")]
		[Description("The SSH user.")]
		public string SSHUser
		{
			get
			{
				return _SSHUser;
			}
			set
			{
				_SSHUser = value;
				SetValue("SSH User", value);
			}
		}
		
		/// <summary>
		/// MultilineStringEditor lets a property grid edit this value in a multi-line text box, so
		/// pasted text that spans several lines can be entered. The value is still a single string
		/// and is stored and forwarded unchanged.
		/// </summary>
		[Description("The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).")]
		[DefaultValue("")]
		[DisplayName("SSL Client Cert")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSL")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
		public string SSLClientCert
		{
			get
			{
				return _SSLClientCert;
			}
			set
			{
				_SSLClientCert = value;
				SetValue("SSL Client Cert", value);
			}
		}
		
		/// <summary>
		/// Masked in a property grid. The getter and setter handle the plain string.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("SSL Client Cert Password")]
		[Description("The password for the TLS/SSL client certificate.")]
		[PasswordPropertyText(true)]
		[Category("SSL")]
		public string SSLClientCertPassword
		{
			get
			{
				return _SSLClientCertPassword;
			}
			set
			{
				_SSLClientCertPassword = value;
				SetValue("SSL Client Cert Password", value);
			}
		}
		
		/// <summary>
		/// Unlike most string properties here, the DefaultValue is "*" rather than an empty string.
		/// The setter stores any subject text as given.
		/// </summary>
		[Category("SSL")]
		[DisplayName("SSL Client Cert Subject")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The subject of the TLS/SSL client certificate.")]
		[DefaultValue("*")]
		public string SSLClientCertSubject
		{
			get
			{
				return _SSLClientCertSubject;
			}
			set
			{
				_SSLClientCertSubject = value;
				SetValue("SSL Client Cert Subject", value);
			}
		}
		
		/// <summary>
		/// The default is USER. The setter does not compare the value with this list, so a type
		/// name taken from SSHClientCertType's list is also accepted.
		/// </summary>
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
		[DefaultValue("USER")]
		[DisplayName("SSL Client Cert Type")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
		[Description("The type of key store containing the TLS/SSL client certificate.")]
		[Category("SSL")]
		public string SSLClientCertType
		{
			get
			{
				return _SSLClientCertType;
			}
			set
			{
				_SSLClientCertType = value;
				SetValue("SSL Client Cert Type", value);
			}
		}
		
		/// <summary>
		/// Four candidates with AUTOMATIC as the default. Any other string is still stored and sent
		/// under "SSL Mode".
		/// </summary>
		[CandidateValue("AUTOMATIC,NONE,IMPLICIT,EXPLICIT")]
		[MyBrowsable()]
		[TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("AUTOMATIC")]
		[Description("The authentication mechanism to be used when connecting to the FTP or FTPS server.")]
		[DisplayName("SSL Mode")]
		[Category("SSL")]
		public string SSLMode
		{
			get
			{
				return _SSLMode;
			}
			set
			{
				_SSLMode = value;
				SetValue("SSL Mode", value);
			}
		}
		
		/// <summary>
		/// This property uses the same multi-line editor as SSLClientCert. Line breaks entered in
		/// the editor remain part of the stored string.
		/// </summary>
		[DisplayName("SSL Server Cert")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSL")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
		[Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
		public string SSLServerCert
		{
			get
			{
				return _SSLServerCert;
			}
			set
			{
				_SSLServerCert = value;
				SetValue("SSL Server Cert", value);
			}
		}
		
		[DisplayName("SSO Login URL")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The identity provider's login URL.")]
		[DefaultValue("")]
		[Category("SSO")]
		public string SSOLoginURL
		{
			get
			{
				return _SSOLoginURL;
			}
			set
			{
				_SSOLoginURL = value;
				SetValue("SSO Login URL", value);
			}
		}
		
		/// <summary>
		/// The value is kept as one semicolon-separated string. It is not split into pairs here, so
		/// malformed pairs are stored unchanged.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("SSO")]
		[Description("Additional properties required to connect to the identity provider in a semicolon-separated list.")]
		[DisplayName("SSO Properties")]
		public string SSOProperties
		{
			get
			{
				return _SSOProperties;
			}
			set
			{
				_SSOProperties = value;
				SetValue("SSO Properties", value);
			}
		}
		
		/// <summary>
		/// The URL is not parsed or checked for a scheme. An empty or relative string is stored as
		/// given.
		/// </summary>
		[DefaultValue("")]
		[DisplayName("Storage Base URL")]
		[Description("The URL of a cloud storage service provider.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Connection")]
		public string StorageBaseURL
		{
			get
			{
				return _StorageBaseURL;
			}
			set
			{
				_StorageBaseURL = value;
				SetValue("Storage Base URL", value);
			}
		}
		
		/// <summary>
		/// The comma-separated table list is not split, trimmed or de-duplicated. For example,
		/// "TableA,TableA" is stored exactly as written.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Tables")]
		[Category("Schema")]
		[DefaultValue("")]
		[Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
		public string Tables
		{
			get
			{
				return _Tables;
			}
			set
			{
				_Tables = value;
				SetValue("Tables", value);
			}
		}
		
		/// <summary>
		/// An int with DefaultValue(60). A value of 0 or a negative value is stored and forwarded
		/// without adjustment.
		/// </summary>
		[DisplayName("Timeout")]
		[DefaultValue(60)]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		public int Timeout
		{
			get
			{
				return _Timeout;
			}
			set
			{
				_Timeout = value;
				SetValue("Timeout", value);
			}
		}
		
		/// <summary>
		/// Four candidates with ColumnFormat as the default. RowScan sits among them, but setting
		/// it does not change RowScanDepth, whose value stays separate.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
		[DefaultValue("ColumnFormat")]
		[Category("Data")]
		[CandidateValue("None,RowScan,ColumnFormat,ColumnStyle")]
		[DisplayName("Type Detection Scheme")]
		[Description("Determines how the provider detects the data types of columns.")]
		public string TypeDetectionScheme
		{
			get
			{
				return _TypeDetectionScheme;
			}
			set
			{
				_TypeDetectionScheme = value;
				SetValue("Type Detection Scheme", value);
			}
		}
		
		/// <summary>
		/// A bool with designer default false. The setter records it and does not change any
		/// identifier itself.
		/// </summary>
		[DisplayName("Upper Case Identifiers")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[DefaultValue(false)]
		public bool UpperCaseIdentifiers
		{
			get
			{
				return _UpperCaseIdentifiers;
			}
			set
			{
				_UpperCaseIdentifiers = value;
				SetValue("Upper Case Identifiers", value);
			}
		}
		
		/// <summary>
		/// The Editor attribute names FileSelector as the property grid editor for this value. The
		/// stored value is still a plain string, and the setter forwards it under "URI".
		/// </summary>
		[Category("Connection")]
		[DisplayName("URI")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable()]
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		[Description("The Uniform Resource Identifier (URI) for the Excel resource location.")]
		[DefaultValue("")]
		public string URI
		{
			get
			{
				return _URI;
			}
			set
			{
				_URI = value;
				SetValue("URI", value);
			}
		}
		
		/// <summary>
		/// This property follows the same pattern as the others. The bool is written to
		/// _UseFastInsert first and then sent under "Use Fast Insert".
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[DisplayName("Use Fast Insert")]
		[Category("Data")]
		[Description("Indicates whether to use the fastInsert when executing Insert Statement.")]
		public bool UseFastInsert
		{
			get
			{
				return _UseFastInsert;
			}
			set
			{
				_UseFastInsert = value;
				SetValue("Use Fast Insert", value);
			}
		}
	}
}
