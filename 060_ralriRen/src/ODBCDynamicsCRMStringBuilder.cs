/*
 * Typed connection-string builder over DbConnectionStringBuilder. Each public option property
 * keeps a typed backing field and, on every set, writes its string form into the base dictionary
 * under its spaced display name, so ConnectionString reflects what has been assigned. Text flows
 * the other way through the overridden indexer, which finds the property whose DisplayName matches
 * the keyword ignoring case and assigns through that property's setter, so both paths land in the
 * same field and dictionary entry. Clear and Remove restore field defaults, which must stay equal
 * to each property's DefaultValue attribute, while two lazily built internal collections hold
 * schema pairs and extra lowercased property names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Data.Common;

namespace ralriRen
{	
    [DefaultProperty("CRMVersion")]
	[TypeConverter(typeof(ODBCDynamicsCRMStringBuilderConverter))]
	internal partial class ODBCDynamicsCRMStringBuilder : DbConnectionStringBuilder
	{
        /// <summary>
        /// Empty text makes the chained constructor fall back to GetDefaultConnectionString, so a
        /// new builder starts as "Offline=False".
        /// </summary>
        public ODBCDynamicsCRMStringBuilder() : this("")
        {
        }

		/// <summary>
		/// The comparer is assigned before SetConnectionString because each parsed pair reaches the
		/// indexer, which matches names through it. Clear runs first so every field holds its
		/// default before any pair overrides it. The base ConnectionString setter calls the
		/// overridden Clear again before applying pairs, which only restores the same defaults.
		/// </summary>
		public ODBCDynamicsCRMStringBuilder(string connectionString) : base()
		{
            _keys = null;
            comparer = StringComparer.OrdinalIgnoreCase;
			Clear();
			SetConnectionString(connectionString);
		}

		/// <summary>
		/// Null and empty both take the default branch. Any other text replaces the whole current
		/// state, because the base setter clears the builder and then applies each parsed pair
		/// through the indexer below. A pair whose keyword matches no DisplayName makes the indexer
		/// throw ArgumentException: "AuthScheme=BASIC" fails where "auth scheme=BASIC" succeeds.
		/// </summary>
		public void SetConnectionString(string connectionString)
		{
			if (String.IsNullOrEmpty(connectionString))
			{
				ConnectionString = GetDefaultConnectionString();
			}
			else
			{
				ConnectionString = connectionString;
			}
		}

		/// <summary>
		/// Reads the current Offline field, so the result depends on when it is called. After Clear
		/// it yields "Offline=False"; after Offline = true it yields "Offline=True", using the
		/// bool's own ToString casing.
		/// </summary>
		public string GetDefaultConnectionString()
		{
			return string.Format("Offline={0}", Offline);
		}
			
		/// <summary>
		/// The DisplayName is the keyword used everywhere else. The indexer finds this property by
		/// comparing it ignoring case, SetValue writes it as the dictionary key, and Keys and
		/// Remove repeat it as a literal, so renaming one copy without the others breaks
		/// round-tripping. The same pattern holds for every option below, and the DefaultValue must
		/// match what Clear and Remove restore, here "NTLM".
		/// </summary>
		[DisplayName("Auth Scheme")]
        [DefaultValue("NTLM")]
		[Category("Authentication")]
		[TypeConverter(typeof(PropertyConverter))]
		[RefreshProperties(RefreshProperties.All)]
        [Supports("NTLM,BASIC,DIGEST,NONE,KERBEROSDELEGATION")]
		[Description("The authentication scheme used. Accepted entries are NTLM, BASIC, DIGEST, NONE, and KERBEROSDELEGATION.")]
		public string AuthScheme {
			get{ return this._AuthScheme; }
			// The field is updated first and then mirrored. The field keeps the exact value, while
			// the dictionary gets Convert.ToString of it, so assigning null leaves the field null
			// but stores an empty string.
			set{ 
				this._AuthScheme = value;
				SetValue("Auth Scheme", value);
			}
		}

		/// <summary>
		/// Booleans reach the dictionary as "True" or "False" through Convert.ToString, which is
		/// the form the indexer's Convert.ToBoolean reads back when a connection string is parsed.
		/// </summary>
		[DisplayName("Auto Cache")]
        [DefaultValue(false)]
        [Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The AutoCache property controls automatic caching of data.")]
		public bool AutoCache {
			get{ return this._AutoCache; }
			set{ 
				this._AutoCache = value;
				SetValue("Auto Cache", value);
			}
		}

		[DisplayName("Cache Connection")]
        [DefaultValue("")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The connection string for the cache database.")]
		public string CacheConnection {
			get{ return this._CacheConnection; }
			set{ 
				this._CacheConnection = value;
				SetValue("Cache Connection", value);
			}
		}

		[DisplayName("Cache Location")]
        [DefaultValue("")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the path to the cache when caching to a file.")]
		public string CacheLocation {
			get{ return this._CacheLocation; }
			set{ 
				this._CacheLocation = value;
				SetValue("Cache Location", value);
			}
		}

		[DisplayName("Cache Metadata")]
        [DefaultValue(false)]
        [Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		public bool CacheMetadata {
			get{ return this._CacheMetadata; }
			set{ 
				this._CacheMetadata = value;
				SetValue("Cache Metadata", value);
			}
		}

		[DisplayName("Caller Id")]
        [DefaultValue("")]
        [Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The Id of a user to impersonate when inserting or updating new records.")]
		public string CallerId {
			get{ return this._CallerId; }
			set{ 
				this._CallerId = value;
				SetValue("Caller Id", value);
			}
		}

		/// <summary>
		/// The class-level DefaultProperty attribute names this property. Its default "CRM 2011" is
		/// repeated in Clear and Remove, and no code in this class checks the value against the
		/// Supports list, so any string is stored as given.
		/// </summary>
		[DisplayName("CRM Version")]
        [DefaultValue("CRM 2011")]
		[Category("Authentication")]
		[TypeConverter(typeof(PropertyConverter))]
        [Supports("CRM Online Office 365,CRM 2011,CRM 2011 IFD,CRM 4.0,CRM 4.0 IFD,CRM 2013,CRM 2013 IFD,CRM 2015,CRM 2015 IFD")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The type of Dynamics CRM server to which you are connecting. Accepted entries are CRM Online Office 365, CRM 2011, CRM 2011 IFD, CRM 4.0, CRM 4.0 IFD, CRM 2013, CRM 2013 IFD, CRM 2015, and CRM 2015 IFD.")]
        [Required]
		public string CRMVersion {
			get{ return this._CRMVersion; }
			set{ 
				this._CRMVersion = value;
				SetValue("CRM Version", value);
			}
		}

		/// <summary>
		/// Held as a string rather than a number, so text such as Auto passes through unchanged.
		/// Nothing in this class parses or range-checks it.
		/// </summary>
		[DisplayName("Default Precision")]
        [DefaultValue("2")]
        [Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The currency precision that is used for pricing throughout the system. Valid values are 0-4 and Auto. If the value is Auto, the default value will be retrieved from the Dynamics CRM server.")]
		public string DefaultPrecision {
			get{ return this._DefaultPrecision; }
			set{ 
				this._DefaultPrecision = value;
				SetValue("Default Precision", value);
			}
		}

		/// <summary>
		/// The FileNameEditor only affects editing in a property grid; the path is kept as plain
		/// text and this class does not check that it exists.
		/// </summary>
		[DisplayName("Device Credential Location")]
		[DefaultValue("")]
		[Category("")]
		[Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The path to a file where device credentials are stored. If the file does not exist or is empty a new set of credentials will be generated and stored in that file.")]
		public string DeviceCredentialLocation {
			get{ return this._DeviceCredentialLocation; }
			set{ 
				this._DeviceCredentialLocation = value;
				SetValue("Device Credential Location", value);
			}
		}

		/// <summary>
		/// PasswordPropertyText only masks the value in a property grid. The value still enters the
		/// base dictionary, and so ConnectionString, like any other option.
		/// </summary>
		[DisplayName("Device Credential Password")]
		[DefaultValue("")]
		[Category("")]
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The password used to encrypt or decrypt the credentials stored in the credentials file.")]
		public string DeviceCredentialPassword {
			get{ return this._DeviceCredentialPassword; }
			set{ 
				this._DeviceCredentialPassword = value;
				SetValue("Device Credential Password", value);
			}
		}

		[DisplayName("Device Name")]
		[DefaultValue("")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The device name used to authenticate along with a Windows Live Id.")]
		public string DeviceName {
			get{ return this._DeviceName; }
			set{ 
				this._DeviceName = value;
				SetValue("Device Name", value);
			}
		}

		[DisplayName("Device Password")]
		[DefaultValue("")]
		[Category("")]
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The device password used to authenticate along with a Windows Live Id.")]
		public string DevicePassword {
			get{ return this._DevicePassword; }
			set{ 
				this._DevicePassword = value;
				SetValue("Device Password", value);
			}
		}

		[DisplayName("Firewall Password")]
        [DefaultValue("")]
		[Category("Firewall")]
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A password, if authentication is required to connect through a firewall.")]
		public string FirewallPassword {
			get{ return this._FirewallPassword; }
			set{ 
				this._FirewallPassword = value;
				SetValue("Firewall Password", value);
			}
		}

		[DisplayName("Firewall Port")]
        [DefaultValue("")]
		[Category("Firewall")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		public string FirewallPort {
			get{ return this._FirewallPort; }
			set{ 
				this._FirewallPort = value;
				SetValue("Firewall Port", value);
			}
		}

		[DisplayName("Firewall Server")]
        [DefaultValue("")]
		[Category("Firewall")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		public string FirewallServer {
			get{ return this._FirewallServer; }
			set{ 
				this._FirewallServer = value;
				SetValue("Firewall Server", value);
			}
		}

		/// <summary>
		/// Default "NONE" is repeated in Clear and Remove. The Supports list is not enforced by
		/// code in this class, so any text is accepted.
		/// </summary>
		[DisplayName("Firewall Type")]
        [DefaultValue("NONE")]
		[Category("Firewall")]
		[TypeConverter(typeof(PropertyConverter))]
        [Supports("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The type of firewall to connect through.")]
		public string FirewallType {
			get{ return this._FirewallType; }
			set{ 
				this._FirewallType = value;
				SetValue("Firewall Type", value);
			}
		}

		[DisplayName("Firewall User")]
        [DefaultValue("")]
		[Category("Firewall")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The user name to authenticate with the firewall.")]
		public string FirewallUser {
			get{ return this._FirewallUser; }
			set{ 
				this._FirewallUser = value;
				SetValue("Firewall User", value);
			}
		}

		[DisplayName("Include Dual Table")]
        [DefaultValue(false)]
        [Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		public bool IncludeDualTable {
			get{ return this._IncludeDualTable; }
			set{ 
				this._IncludeDualTable = value;
				SetValue("Include Dual Table", value);
			}
		}

		/// <summary>
		/// Numeric option held as text. Its default "255" is the string that Clear and Remove
		/// restore, not a parsed number.
		/// </summary>
		[DisplayName("Limit Key Size")]
        [DefaultValue("255")]
        [Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The maximum length of a primary key column.")]
		public string LimitKeySize {
			get{ return this._LimitKeySize; }
			set{ 
				this._LimitKeySize = value;
				SetValue("Limit Key Size", value);
			}
		}

		[DisplayName("Location")]
        [DefaultValue("")]
		[Category("Schema")]
		[Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		public string Location {
			get{ return this._Location; }
			set{ 
				this._Location = value;
				SetValue("Location", value);
			}
		}

		[DisplayName("Logfile")]
        [DefaultValue("")]
        [Category("Logging")]
		[Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A path to the log file.")]
		public string Logfile {
			get{ return this._Logfile; }
			set{ 
				this._Logfile = value;
				SetValue("Logfile", value);
			}
		}
		
		[DisplayName("Map To Int")]
        [DefaultValue(false)]
        [Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		public bool MapToInt {
			get{ return this._MapToInt; }
			set{ 
				this._MapToInt = value;
				SetValue("Map To Int", value);
			}
		}

		[DisplayName("Map To Long Varchar")]
        [DefaultValue("-1")]
        [Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		public string MapToLongVarchar {
			get{ return this._MapToLongVarchar; }
			set{ 
				this._MapToLongVarchar = value;
				SetValue("Map To Long Varchar", value);
			}
		}

		[DisplayName("Map To WVarchar")]
        [DefaultValue(true)]
        [Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		public bool MapToWVarchar {
			get{ return this._MapToWVarchar; }
			set{ 
				this._MapToWVarchar = value;
				SetValue("Map To WVarchar", value);
			}
		}

		[DisplayName("Maximum Column Size")]
        [DefaultValue("16000")]
        [Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The maximum column size.")]
		public string MaximumColumnSize {
			get{ return this._MaximumColumnSize; }
			set{ 
				this._MaximumColumnSize = value;
				SetValue("Maximum Column Size", value);
			}
		}

		[DisplayName("Max Log File Size")]
        [DefaultValue("")]
        [Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		public string MaxLogFileSize {
			get{ return this._MaxLogFileSize; }
			set{ 
				this._MaxLogFileSize = value;
				SetValue("Max Log File Size", value);
			}
		}

		/// <summary>
		/// Also read by GetDefaultConnectionString, which builds the text used when the constructor
		/// or SetConnectionString receives null or empty input.
		/// </summary>
		[DisplayName("Offline")]
        [DefaultValue(false)]
        [Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		public bool Offline {
			get{ return this._Offline; }
			set{ 
				this._Offline = value;
				SetValue("Offline", value);
			}
		}

		[DisplayName("Organization Name")]
        [DefaultValue("")]
		[Category("Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The name of organization. In Dynamics CRM 4.0 without IFD, the organization is specified in the URL; for example, http://website/organizationname. In Dynamics CRM 4.0 with IFD, this property must be set.")]
		public string OrganizationName {
			get{ return this._OrganizationName; }
			set{ 
				this._OrganizationName = value;
				SetValue("Organization Name", value);
			}
		}

		[DisplayName("Other")]
        [DefaultValue("")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		public string Other {
			get{ return this._Other; }
			set{ 
				this._Other = value;
				SetValue("Other", value);
			}
		}

		[DisplayName("Pagesize")]
        [DefaultValue("500")]
        [Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The number of rows to return per page from the data source.")]
		public string Pagesize {
			get{ return this._Pagesize; }
			set{ 
				this._Pagesize = value;
				SetValue("Pagesize", value);
			}
		}

		/// <summary>
		/// Nothing in this class rejects an empty or missing password. Like the other masked
		/// options, it is written into ConnectionString as plain text.
		/// </summary>
		[DisplayName("Password")]
        [DefaultValue("")]
		[Category("Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[Description("The password used to authenticate to the Dynamics CRM site.")]
		[Required()]
		public string Password {
			get{ return this._Password; }
			set{ 
				this._Password = value;
				SetValue("Password", value);
			}
		}

		[DisplayName("Proxy Auth Scheme")]
        [DefaultValue("")]
		[Category("Proxy")]
		[TypeConverter(typeof(PropertyConverter))]
        [Supports("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The proxy server authorization scheme (default: BASIC).")]
		public string ProxyAuthScheme {
			get{ return this._ProxyAuthScheme; }
			set{ 
				this._ProxyAuthScheme = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}

		/// <summary>
		/// Defaults to true, as MapToWVarchar does, so Clear and Remove restore true here rather
		/// than false to stay equal to the DefaultValue attribute.
		/// </summary>
		[DisplayName("Proxy Auto Detect")]
        [DefaultValue(true)]
        [Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		public bool ProxyAutoDetect {
			get{ return this._ProxyAutoDetect; }
			set{ 
				this._ProxyAutoDetect = value;
				SetValue("Proxy Auto Detect", value);
			}
		}

		[DisplayName("Proxy Password")]
        [DefaultValue("")]
		[Category("Proxy")]
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A password, if authenticating with a proxy server.")]
		public string ProxyPassword {
			get{ return this._ProxyPassword; }
			set{ 
				this._ProxyPassword = value;
				SetValue("Proxy Password", value);
			}
		}

		[DisplayName("Proxy Port")]
        [DefaultValue("")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The TCP port for the proxy ProxyServer (default: 80).")]
		public string ProxyPort {
			get{ return this._ProxyPort; }
			set{ 
				this._ProxyPort = value;
				SetValue("Proxy Port", value);
			}
		}

		[DisplayName("Proxy Server")]
        [DefaultValue("")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		public string ProxyServer {
			get{ return this._ProxyServer; }
			set{ 
				this._ProxyServer = value;
				SetValue("Proxy Server", value);
			}
		}

		[DisplayName("Proxy SSL Type")]
        [DefaultValue("")]
		[Category("Proxy")]
		[TypeConverter(typeof(PropertyConverter))]
        [Supports("AUTO,ALWAYS,NEVER,TUNNEL")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		public string ProxySSLType {
			get{ return this._ProxySSLType; }
			set{ 
				this._ProxySSLType = value;
				SetValue("Proxy SSL Type", value);
			}
		}

		[DisplayName("Proxy User")]
        [DefaultValue("")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A user name, if authentication is to be used for the proxy.")]
		public string ProxyUser {
			get{ return this._ProxyUser; }
			set{ 
				this._ProxyUser = value;
				SetValue("Proxy User", value);
			}
		}

		[DisplayName("Pseudo Columns")]
        [DefaultValue("")]
        [Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		public string PseudoColumns {
			get{ return this._PseudoColumns; }
			set{ 
				this._PseudoColumns = value;
				SetValue("Pseudo Columns", value);
			}
		}

		[DisplayName("Query Cache")]
        [DefaultValue("")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		public string QueryCache {
			get{ return this._QueryCache; }
			set{ 
				this._QueryCache = value;
				SetValue("Query Cache", value);
			}
		}

		/// <summary>
		/// Default "FetchXML" is restored by Clear and Remove. A value outside the Supports list is
		/// stored without complaint.
		/// </summary>
		[DisplayName("Query Method")]
        [DefaultValue("FetchXML")]
        [Category("")]
		[TypeConverter(typeof(PropertyConverter))]
        [Supports("FetchXML,QueryExpression")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The method to use when querying data from Dynamics CRM. In most cases FetchXML will work with all tables.")]
		public string QueryMethod {
			get{ return this._QueryMethod; }
			set{ 
				this._QueryMethod = value;
				SetValue("Query Method", value);
			}
		}

		/// <summary>
		/// The keyword is "Readonly", not the property name. Because matching ignores case,
		/// "ReadOnly=true" in a connection string still finds this property, while "Read Only" does
		/// not.
		/// </summary>
		[DisplayName("Readonly")]
        [DefaultValue(false)]
        [Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("You can use this property to enforce read-only access to Dynamics CRM from the provider.")]
		public bool ReadOnly {
			get{ return this._ReadOnly; }
			set{ 
				this._ReadOnly = value;
				SetValue("Readonly", value);
			}
		}

		[DisplayName("RTK")]
        [DefaultValue("")]
        [Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The runtime key used for licensing.")]
		public string RTK {
			get{ return this._RTK; }
			set{ 
				this._RTK = value;
				SetValue("RTK", value);
			}
		}

		[DisplayName("SSL Cert")]
		[DefaultValue("")]
		[Category("")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The certificate to be accepted from the server when connecting using SSL.")]
		public string SSLCert {
			get{ return this._SSLCert; }
			set{ 
				this._SSLCert = value;
				SetValue("SSL Cert", value);
			}
		}

		[DisplayName("STSURL")]
        [DefaultValue("")]
		[Category("Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The URL of the security token service (STS).This value only needs to be set for IFD instances of CRM or CRM Online with local ADFS.")]
		public string STSURL {
			get{ return this._STSURL; }
			set{ 
				this._STSURL = value;
				SetValue("STSURL", value);
			}
		}

		[DisplayName("Tables")]
        [DefaultValue("")]
        [Category("Schema")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		public string Tables {
			get{ return this._Tables; }
			set{ 
				this._Tables = value;
				SetValue("Tables", value);
			}
		}

		/// <summary>
		/// Stored as text with default "60". The lowercase name "timeout" also appears in the list
		/// DefaultProperties returns, so that list holds a name that is a documented option here
		/// too.
		/// </summary>
		[DisplayName("Timeout")]
        [DefaultValue("60")]
        [Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		public string Timeout {
			get{ return this._Timeout; }
			set{ 
				this._Timeout = value;
				SetValue("Timeout", value);
			}
		}

		[DisplayName("Upper Case Identifiers")]
        [DefaultValue(false)]
        [Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		public bool UpperCaseIdentifiers {
			get{ return this._UpperCaseIdentifiers; }
			set{ 
				this._UpperCaseIdentifiers = value;
				SetValue("Upper Case Identifiers", value);
			}
		}

		[DisplayName("Url")]
        [DefaultValue("")]
		[Category("Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The root URL of the organization. For example, a CRM 4.0 or CRM 2011 URL will resemble http://MySite/MyOrganization. For CRM Online, the URL will resemble https://myOrg.crm.dynamics.com/.")]
		[Required()]
		public string Url {
			get{ return this._Url; }
			set{ 
				this._Url = value;
				SetValue("Url", value);
			}
		}

		[DisplayName("Use Display Names")]
        [DefaultValue(false)]
        [Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Boolean determining if the display names for the columns should be used instead of the API names.")]
		public bool UseDisplayNames {
			get{ return this._UseDisplayNames; }
			set{ 
				this._UseDisplayNames = value;
				SetValue("Use Display Names", value);
			}
		}

		[DisplayName("User")]
        [DefaultValue("")]
		[Category("Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The user who is authenticating to the Dynamics CRM site.")]
		[Required()]
		public string User {
			get{ return this._User; }
			set{ 
				this._User = value;
				SetValue("User", value);
			}
		}

		[DisplayName("Use Simple Names")]
        [DefaultValue(false)]
        [Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Boolean determining if simple names should be used for tables and columns.")]
		public bool UseSimpleNames {
			get{ return this._UseSimpleNames; }
			set{ 
				this._UseSimpleNames = value;
				SetValue("Use Simple Names", value);
			}
		}

		[DisplayName("Verbosity")]
        [DefaultValue("1")]
        [Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		public string Verbosity {
			get{ return this._Verbosity; }
			set{ 
				this._Verbosity = value;
				SetValue("Verbosity", value);
			}
		}
	
		/// <summary>
		/// Overrides the base indexer so the typed fields stay in step with the dictionary
		/// whichever way a value arrives.
		/// </summary>
		public override object this[string keyword]
		{
			// Returns only entries present in the base dictionary, meaning options assigned since
			// the last Clear. A valid name whose property still holds only its default throws the
			// same ArgumentException as an unknown name. Values come back as strings, so a bool
			// option reads as "True" or "False".
			get
			{
				object value;
				if (this.TryGetValue(keyword, out value))
				{
					return value;
				}
				throw this.GetKeywordNotSupportedException(keyword);
			}
			set
			{
				// Scans the public properties of the runtime type on every call. The ComponentType
				// check keeps only those declared on this class, dropping inherited ones such as
				// ConnectionString, and IsReadOnly drops getter-only ones. Matching is by
				// DisplayName, not property name: "caller id" finds CallerId, while "CallerId"
				// matches nothing and falls through to the throw.
				foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(GetType()))
				{
					if (pd.ComponentType == typeof(ODBCDynamicsCRMStringBuilder) && !pd.IsReadOnly
						&& this.comparer.Compare(pd.DisplayName, keyword) == 0)
					{
						// Bool properties get Convert.ToBoolean, which accepts "true" or "False"
						// in any case but throws FormatException for string input such as "1" or
						// "yes". Every other property receives the string form. Going through
						// pd.SetValue runs the normal property setter, so the field and the
						// dictionary are updated together.
						pd.SetValue(this, pd.PropertyType == typeof(bool) ? (object)Convert.ToBoolean(value) : Convert.ToString(value));
						return;
					}
				}
				// Reached only when no declared, writable property has a matching DisplayName.
				throw this.GetKeywordNotSupportedException(keyword);
			}
		}

		/// <summary>
		/// base.Clear empties the dictionary first, then each field returns to its DefaultValue.
		/// The dictionary is not refilled, so right after Clear ConnectionString is empty although
		/// every getter reports a default. The base ConnectionString setter calls this override
		/// too, so parsing a new string also discards earlier field values and the schema pairs.
		/// </summary>
		public override void Clear()
		{
            base.Clear();
            this._AuthScheme = "NTLM";
            this._AutoCache = false;
            this._CacheConnection = "";
            this._CacheLocation = "";
            this._CacheMetadata = false;
            this._CallerId = "";
            this._CRMVersion = "CRM 2011";
            this._DefaultPrecision = "2";
            this._DeviceCredentialLocation = "";
            this._DeviceCredentialPassword = "";
            this._DeviceName = "";
            this._DevicePassword = "";
            this._FirewallPassword = "";
            this._FirewallPort = "";
            this._FirewallServer = "";
            this._FirewallType = "NONE";
            this._FirewallUser = "";
            this._IncludeDualTable = false;
            this._LimitKeySize = "255";
            this._Location = "";
            this._Logfile = "";
            this._MapToInt = false;
            this._MapToLongVarchar = "-1";
            this._MapToWVarchar = true;
            this._MaximumColumnSize = "16000";
            this._MaxLogFileSize = "";
            this._Offline = false;
            this._OrganizationName = "";
            this._Other = "";
            this._Pagesize = "500";
            this._Password = "";
            this._ProxyAuthScheme = "";
            this._ProxyAutoDetect = true;
            this._ProxyPassword = "";
            this._ProxyPort = "";
            this._ProxyServer = "";
            this._ProxySSLType = "";
            this._ProxyUser = "";
            this._PseudoColumns = "";
            this._QueryCache = "";
            this._QueryMethod = "FetchXML";
            this._ReadOnly = false;
            this._RTK = "";
            this._SSLCert = "";
            this._STSURL = "";
            this._Tables = "";
            this._Timeout = "60";
            this._UpperCaseIdentifiers = false;
            this._Url = "";
            this._UseDisplayNames = false;
            this._User = "";
            this._UseSimpleNames = false;
            this._Verbosity = "1";
            // Dropping the dictionary lets BuiltInSchemaPairs hand out a new empty one on the next
            // read. A reference obtained earlier still points at the old dictionary with its old
            // contents.
            _builtinSchemaPairs = null;
        }

		/// <summary>
		/// Unlike the base Keys, which lists assigned entries, this returns every supported keyword
		/// whether set or not, in property order. The collection is built once, cached in _keys,
		/// and not reset by Clear.
		/// </summary>
		public override ICollection Keys
		{
			get
			{
				if (_keys == null)
				{
					string[] keys = new string[] {
						"Auth Scheme",
						"Auto Cache",
						"Cache Connection",
						"Cache Location",
						"Cache Metadata",
						"Caller Id",
						"CRM Version",
						"Default Precision",
						"Device Credential Location",
						"Device Credential Password",
						"Device Name",
						"Device Password",
						"Firewall Password",
						"Firewall Port",
						"Firewall Server",
						"Firewall Type",
						"Firewall User",
						"Include Dual Table",
						"Limit Key Size",
						"Location",
						"Logfile",
						"Map To Int",
						"Map To Long Varchar",
						"Map To WVarchar",
						"Maximum Column Size",
						"Max Log File Size",
						"Offline",
						"Organization Name",
						"Other",
						"Pagesize",
						"Password",
						"Proxy Auth Scheme",
						"Proxy Auto Detect",
						"Proxy Password",
						"Proxy Port",
						"Proxy Server",
						"Proxy SSL Type",
						"Proxy User",
						"Pseudo Columns",
						"Query Cache",
						"Query Method",
						"Readonly",
						"RTK",
						"SSL Cert",
						"STSURL",
						"Tables",
						"Timeout",
						"Upper Case Identifiers",
						"Url",
						"Use Display Names",
						"User",
						"Use Simple Names",
						"Verbosity" };
					// Wrapping the array in a ReadOnlyCollection keeps callers from adding or
					// removing names through the returned ICollection.
					_keys = new ReadOnlyCollection<string>(keys);
				}
				return _keys;
			}
		}

		/// <summary>
		/// Each test compares the keyword to one name ignoring case, and &amp;&amp; runs
		/// base.Remove only for the matching name; when that succeeds, the field goes back to the
		/// same default Clear uses. Example: after Pagesize = "100", Remove("Pagesize") drops the
		/// entry and _Pagesize becomes "500". If the name matches but was never assigned,
		/// base.Remove returns false, no later name matches, and the method returns false with the
		/// field untouched.
		/// </summary>
		public override bool Remove(string keyword)
		{
			if (this.comparer.Compare("Auth Scheme", keyword) == 0 && base.Remove(keyword))
			{
                this._AuthScheme = "NTLM";
				return true;
			}
			if (this.comparer.Compare("Auto Cache", keyword) == 0 && base.Remove(keyword))
			{
                this._AutoCache = false;
				return true;
			}
			if (this.comparer.Compare("Cache Connection", keyword) == 0 && base.Remove(keyword))
			{
                this._CacheConnection = "";
				return true;
			}
			if (this.comparer.Compare("Cache Location", keyword) == 0 && base.Remove(keyword))
			{
                this._CacheLocation = "";
				return true;
			}
			if (this.comparer.Compare("Cache Metadata", keyword) == 0 && base.Remove(keyword))
			{
                this._CacheMetadata = false;
				return true;
			}
			if (this.comparer.Compare("Caller Id", keyword) == 0 && base.Remove(keyword))
			{
                this._CallerId = "";
				return true;
			}
			if (this.comparer.Compare("CRM Version", keyword) == 0 && base.Remove(keyword))
			{
                this._CRMVersion = "CRM 2011";
				return true;
			}
			if (this.comparer.Compare("Default Precision", keyword) == 0 && base.Remove(keyword))
			{
                this._DefaultPrecision = "2";
				return true;
			}
			if (this.comparer.Compare("Device Credential Location", keyword) == 0 && base.Remove(keyword))
			{
                this._DeviceCredentialLocation = "";
				return true;
			}
			if (this.comparer.Compare("Device Credential Password", keyword) == 0 && base.Remove(keyword))
			{
                this._DeviceCredentialPassword = "";
				return true;
			}
			if (this.comparer.Compare("Device Name", keyword) == 0 && base.Remove(keyword))
			{
                this._DeviceName = "";
				return true;
			}
			if (this.comparer.Compare("Device Password", keyword) == 0 && base.Remove(keyword))
			{
                this._DevicePassword = "";
				return true;
			}
			if (this.comparer.Compare("Firewall Password", keyword) == 0 && base.Remove(keyword))
			{
                this._FirewallPassword = "";
				return true;
			}
			if (this.comparer.Compare("Firewall Port", keyword) == 0 && base.Remove(keyword))
			{
                this._FirewallPort = "";
				return true;
			}
			if (this.comparer.Compare("Firewall Server", keyword) == 0 && base.Remove(keyword))
			{
                this._FirewallServer = "";
				return true;
			}
			if (this.comparer.Compare("Firewall Type", keyword) == 0 && base.Remove(keyword))
			{
                this._FirewallType = "NONE";
				return true;
			}
			if (this.comparer.Compare("Firewall User", keyword) == 0 && base.Remove(keyword))
			{
                this._FirewallUser = "";
				return true;
			}
			if (this.comparer.Compare("Include Dual Table", keyword) == 0 && base.Remove(keyword))
			{
                this._IncludeDualTable = false;
				return true;
			}
			if (this.comparer.Compare("Limit Key Size", keyword) == 0 && base.Remove(keyword))
			{
                this._LimitKeySize = "255";
				return true;
			}
			if (this.comparer.Compare("Location", keyword) == 0 && base.Remove(keyword))
			{
                this._Location = "";
				return true;
			}
			if (this.comparer.Compare("Logfile", keyword) == 0 && base.Remove(keyword))
			{
                this._Logfile = "";
				return true;
			}
			if (this.comparer.Compare("Map To Int", keyword) == 0 && base.Remove(keyword))
			{
                this._MapToInt = false;
				return true;
			}
			if (this.comparer.Compare("Map To Long Varchar", keyword) == 0 && base.Remove(keyword))
			{
                this._MapToLongVarchar = "-1";
				return true;
			}
			if (this.comparer.Compare("Map To WVarchar", keyword) == 0 && base.Remove(keyword))
			{
                this._MapToWVarchar = true;
				return true;
			}
			if (this.comparer.Compare("Maximum Column Size", keyword) == 0 && base.Remove(keyword))
			{
                this._MaximumColumnSize = "16000";
				return true;
			}
			if (this.comparer.Compare("Max Log File Size", keyword) == 0 && base.Remove(keyword))
			{
                this._MaxLogFileSize = "";
				return true;
			}
			if (this.comparer.Compare("Offline", keyword) == 0 && base.Remove(keyword))
			{
                this._Offline = false;
				return true;
			}
			if (this.comparer.Compare("Organization Name", keyword) == 0 && base.Remove(keyword))
			{
                this._OrganizationName = "";
				return true;
			}
			if (this.comparer.Compare("Other", keyword) == 0 && base.Remove(keyword))
			{
                this._Other = "";
				return true;
			}
			if (this.comparer.Compare("Pagesize", keyword) == 0 && base.Remove(keyword))
			{
                this._Pagesize = "500";
				return true;
			}
			if (this.comparer.Compare("Password", keyword) == 0 && base.Remove(keyword))
			{
                this._Password = "";
				return true;
			}
			if (this.comparer.Compare("Proxy Auth Scheme", keyword) == 0 && base.Remove(keyword))
			{
                this._ProxyAuthScheme = "";
				return true;
			}
			if (this.comparer.Compare("Proxy Auto Detect", keyword) == 0 && base.Remove(keyword))
			{
                this._ProxyAutoDetect = true;
				return true;
			}
			if (this.comparer.Compare("Proxy Password", keyword) == 0 && base.Remove(keyword))
			{
                this._ProxyPassword = "";
				return true;
			}
			if (this.comparer.Compare("Proxy Port", keyword) == 0 && base.Remove(keyword))
			{
                this._ProxyPort = "";
				return true;
			}
			if (this.comparer.Compare("Proxy Server", keyword) == 0 && base.Remove(keyword))
			{
                this._ProxyServer = "";
				return true;
			}
			if (this.comparer.Compare("Proxy SSL Type", keyword) == 0 && base.Remove(keyword))
			{
                this._ProxySSLType = "";
				return true;
			}
			if (this.comparer.Compare("Proxy User", keyword) == 0 && base.Remove(keyword))
			{
                this._ProxyUser = "";
				return true;
			}
			if (this.comparer.Compare("Pseudo Columns", keyword) == 0 && base.Remove(keyword))
			{
                this._PseudoColumns = "";
				return true;
			}
			if (this.comparer.Compare("Query Cache", keyword) == 0 && base.Remove(keyword))
			{
                this._QueryCache = "";
				return true;
			}
			if (this.comparer.Compare("Query Method", keyword) == 0 && base.Remove(keyword))
			{
                this._QueryMethod = "FetchXML";
				return true;
			}
            // Uses "Readonly" to match the DisplayName of the ReadOnly property, not its property
            // name.
            if (this.comparer.Compare("Readonly", keyword) == 0 && base.Remove(keyword))
            {
                this._ReadOnly = false;
				return true;
			}
			if (this.comparer.Compare("RTK", keyword) == 0 && base.Remove(keyword))
			{
                this._RTK = "";
				return true;
			}
			if (this.comparer.Compare("SSL Cert", keyword) == 0 && base.Remove(keyword))
			{
                this._SSLCert = "";
				return true;
			}
			if (this.comparer.Compare("STSURL", keyword) == 0 && base.Remove(keyword))
			{
                this._STSURL = "";
				return true;
			}
			if (this.comparer.Compare("Tables", keyword) == 0 && base.Remove(keyword))
			{
                this._Tables = "";
				return true;
			}
			if (this.comparer.Compare("Timeout", keyword) == 0 && base.Remove(keyword))
			{
                this._Timeout = "60";
				return true;
			}
			if (this.comparer.Compare("Upper Case Identifiers", keyword) == 0 && base.Remove(keyword))
			{
                this._UpperCaseIdentifiers = false;
				return true;
			}
			if (this.comparer.Compare("Url", keyword) == 0 && base.Remove(keyword))
			{
                this._Url = "";
				return true;
			}
			if (this.comparer.Compare("Use Display Names", keyword) == 0 && base.Remove(keyword))
			{
                this._UseDisplayNames = false;
				return true;
			}
			if (this.comparer.Compare("User", keyword) == 0 && base.Remove(keyword))
			{
                this._User = "";
				return true;
			}
			if (this.comparer.Compare("Use Simple Names", keyword) == 0 && base.Remove(keyword))
			{
                this._UseSimpleNames = false;
				return true;
			}
			if (this.comparer.Compare("Verbosity", keyword) == 0 && base.Remove(keyword))
			{
                this._Verbosity = "1";
				return true;
			}
			// Reached for an unknown keyword, or for a known one with no dictionary entry; neither
			// case throws.
			return false;	
		}
		
        /// <summary>
        /// Builds the exception without throwing it; both indexer accessors throw it themselves.
        /// Keyword "Foo" gives the message "Keyword not supported: 'Foo'".
        /// </summary>
        private Exception GetKeywordNotSupportedException(string keyword)
		{
			return new ArgumentException(string.Format("Keyword not supported: '{0}'", keyword));
		}

        /// <summary>
        /// Writes through base[...] so the base indexer stores the value directly. Calling
        /// this[...] instead would re-enter the overridden setter, which calls the property setter,
        /// which calls SetValue again without end. Convert.ToString turns null into an empty string
        /// and true into "True", so the base never receives null.
        /// </summary>
        private void SetValue(string keyword, object value)
        {
            base[keyword] = Convert.ToString(value);
        }
		
        /// <summary>
        /// Typed copies of each option. The public getters read these fields rather than the
        /// dictionary, so they report defaults even when no entry exists. Writing them anywhere
        /// other than the property setters, Clear or Remove would let them drift from
        /// ConnectionString.
        /// </summary>
        private string _AuthScheme;
        private bool _AutoCache;
        private string _CacheConnection;
        private string _CacheLocation;
        private bool _CacheMetadata;
        private string _CallerId;
        private string _CRMVersion;
        private string _DefaultPrecision;
        private string _DeviceCredentialLocation;
        private string _DeviceCredentialPassword;
        private string _DeviceName;
        private string _DevicePassword;
        private string _FirewallPassword;
        private string _FirewallPort;
        private string _FirewallServer;
        private string _FirewallType;
        private string _FirewallUser;
        private bool _IncludeDualTable;
        private string _LimitKeySize;
        private string _Location;
        private string _Logfile;
        private bool _MapToInt;
        private string _MapToLongVarchar;
        private bool _MapToWVarchar;
        private string _MaximumColumnSize;
        private string _MaxLogFileSize;
        private bool _Offline;
        private string _OrganizationName;
        private string _Other;
        private string _Pagesize;
        private string _Password;
        private string _ProxyAuthScheme;
        private bool _ProxyAutoDetect;
        private string _ProxyPassword;
        private string _ProxyPort;
        private string _ProxyServer;
        private string _ProxySSLType;
        private string _ProxyUser;
        private string _PseudoColumns;
        private string _QueryCache;
        private string _QueryMethod;
        private bool _ReadOnly;
        private string _RTK;
        private string _SSLCert;
        private string _STSURL;
        private string _Tables;
        private string _Timeout;
        private bool _UpperCaseIdentifiers;
        private string _Url;
        private bool _UseDisplayNames;
        private string _User;
        private bool _UseSimpleNames;
        private string _Verbosity;
        
        #region Internal properties

        /// <summary>
        /// Created on first read and discarded by Clear, so its contents last only until the next
        /// Clear or ConnectionString assignment. Browsable(false) and EditorBrowsable(Never) keep
        /// it out of property grids and code completion. The dictionary uses the default comparer,
        /// so its keys are case-sensitive, unlike the option names.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]		
        internal Dictionary<string, string> BuiltInSchemaPairs
        {
            get 
            {
                if (_builtinSchemaPairs == null)
                {
                    _builtinSchemaPairs = new Dictionary<string, string>();
                }
                return _builtinSchemaPairs; 
            }
        }

        /// <summary>
        /// Built once on first read and kept across Clear, so the application setting is read only
        /// when the list is first built. It starts from DefaultProperties, then appends each
        /// comma-separated entry from the UndocumentedProperties setting after lowercasing it and
        /// stripping whitespace. An entry " Cache Size" becomes "cachesize", the same shape as the
        /// built-in names.
        /// </summary>
        private List<string> UndocumentedProperties
        {
            get
            {
                if (_undocprops == null)
                {
                    _undocprops = DefaultProperties();
                    string addlprop = ODBCDynamicsCRM.CRMODBCInstall.Properties.Settings.Default.UndocumentedProperties;
                    if (!String.IsNullOrEmpty(addlprop))
                    {
                        string[] propnames = StringUtilities.Split(addlprop, true, ",");
                        foreach (string propname in propnames)
                        {
                            // remove all spaces from property
                            string pm = System.Text.RegularExpressions.Regex.Replace(propname.ToLower(),
                                @"\s+", String.Empty);
                            // List.Add does no duplicate check, so a setting entry "Timeout" adds
                            // a second "timeout" beside the built-in one.
                            _undocprops.Add(pm);
                        }
                    }
                }
                return _undocprops; 
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns a new list on each call, so UndocumentedProperties can append to its copy
        /// without changing later results. The names are already lowercase with no spaces, matching
        /// how the setting entries are normalized.
        /// </summary>
        private static List<string> DefaultProperties()
        {
            return new List<string>(
                                    new string[] { 
                                        "allowreadonlycolumnsinupdate",
                                        "cachecommandtimeout",
                                        "cachetransactionsize",
                                        "clientculture",
                                        "culture",
                                        "defaultcolumnsize",
                                        "enablemultiplesyncs",
                                        "executestoredprocforschema",
                                        "ignoretypes",
                                        "initiateoauth",
                                        "maxlogsize",
                                        "maxprecision",
                                        "oauthrefreshtoken",
                                        "oauthsettingslocation",
                                        "preloaddatalocation",
                                        "replaceinvaliddateswithnull",
                                        "replicateignoredeletederrors",
                                        "replicateinterval",
                                        "replicatestartdate",
                                        "schemacacheduration",
                                        "supportaccesslinkedmode",
                                        "timeout" });
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Backing store for UndocumentedProperties; null means the list has not been built yet.
        /// </summary>
        [NonSerialized]
        private List<string> _undocprops; 
        /// <summary>
        /// Backing store for BuiltInSchemaPairs; Clear sets it back to null.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, string> _builtinSchemaPairs;
        /// <summary>
        /// Backing store for Keys; the constructor also sets it to null before Clear runs.
        /// </summary>
        [NonSerialized]
        private ReadOnlyCollection<string> _keys = null;
        /// <summary>
        /// Ordinal, case-insensitive matching for keywords in the indexer setter and Remove.
        /// Culture plays no part, so "URL" matches "Url" on every machine.
        /// </summary>
        private StringComparer comparer = StringComparer.OrdinalIgnoreCase;

        #endregion
	}
}
