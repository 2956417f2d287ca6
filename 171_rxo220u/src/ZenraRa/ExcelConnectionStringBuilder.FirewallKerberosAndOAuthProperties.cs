/*
 * Exposes firewall, Kerberos, OAuth, JWT certificate, logging, schema-location and type-mapping
 * settings as typed properties of a connection string builder. Every property follows one pattern:
 * the setter first writes its own private field and then calls SetValue with key text that matches
 * the property's DisplayName. The getter reads only that field. The attributes describe how a
 * property grid shows and edits each value: category, description, declared default, editor,
 * masking and converter. No setter validates, trims, parses or range-checks its input, so whatever
 * a caller assigns is both returned by the getter and passed on under its key.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;


namespace ZenraRa {
	public partial class ExcelConnectionStringBuilder : DbConnectionStringBuilder {
		/// <summary>
		/// Every property here carries RefreshProperties.All, so after any edit a property grid
		/// re-queries all properties, not just this one. The Editor attribute hands editing of this
		/// path to FileSelector. The chosen text is stored as is, with no check that the file
		/// exists.
		/// </summary>
		[DefaultValue("")]
		[Description("The location of an Excel file.")]
		[Category("Connection")]
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		[DisplayName("Excel File")]
		[RefreshProperties(RefreshProperties.All)]
		public string ExcelFile {
			// The getter returns only the backing field and never reads back through the base
			// builder's key/value entries, so what callers see is whatever this setter last
			// stored.
			get {
				return _ExcelFile;
			}
			// The field is assigned before SetValue, so if SetValue throws, the getter already
			// returns the new value. Example: ExcelFile = "C:\\data\\book.xlsx" stores that path
			// in _ExcelFile, then calls SetValue("Excel File", "C:\\data\\book.xlsx").
			set {
				_ExcelFile = value;
				SetValue("Excel File", value);
			}
		}

		/// <summary>
		/// PasswordPropertyText(true) only makes a property grid mask the text while it is
		/// displayed. The field and the value handed to SetValue remain the plain string.
		/// </summary>
		[PasswordPropertyText(true)]
		[Category("Firewall")]
		[DisplayName("Firewall Password")]
		[Description("A password used to authenticate to a proxy-based firewall.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallPassword {
			get {
				return _FirewallPassword;
			}
			set {
				_FirewallPassword = value;
				SetValue("Firewall Password", value);
			}
		}

		/// <summary>
		/// DefaultValue(0) is designer metadata only. A property grid compares the current value
		/// with 0 to decide whether to show it as changed or to offer a reset. The attribute never
		/// assigns _FirewallPort.
		/// </summary>
		[DisplayName("Firewall Port")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The TCP port for a proxy-based firewall.")]
		[Category("Firewall")]
		[DefaultValue(0)]
		public int FirewallPort {
			get {
				return _FirewallPort;
			}
			// Any int is accepted, including zero, negatives and numbers above the TCP port range.
			// For example, FirewallPort = 8080 stores 8080 and calls SetValue("Firewall Port",
			// 8080).
			set {
				_FirewallPort = value;
				SetValue("Firewall Port", value);
			}
		}

		/// <summary>
		/// Null is stored as given. After FirewallServer = null, the getter returns null rather
		/// than the empty string declared as default, because it reads only the field.
		/// </summary>
		[Category("Firewall")]
		[DisplayName("Firewall Server")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The name or IP address of a proxy-based firewall.")]
		public string FirewallServer {
			get {
				return _FirewallServer;
			}
			set {
				_FirewallServer = value;
				SetValue("Firewall Server", value);
			}
		}

		/// <summary>
		/// CandidateValue carries the choices NONE, TUNNEL, SOCKS4 and SOCKS5 as one
		/// comma-separated string. The setter never compares against them, so FirewallType =
		/// "socks5" or any other text is stored unchanged and passed to SetValue exactly as
		/// written.
		/// </summary>
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The protocol used by a proxy-based firewall.")]
		[DefaultValue("NONE")]
		[DisplayName("Firewall Type")]
		[TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
		[Category("Firewall")]
		public string FirewallType {
			get {
				return _FirewallType;
			}
			set {
				_FirewallType = value;
				SetValue("Firewall Type", value);
			}
		}

		/// <summary>
		/// This is the last of the five Firewall-category properties. Each of their setters writes
		/// only its own field and key, so setting the user does not touch server, port, type or
		/// password.
		/// </summary>
		[Description("The user name to use to authenticate with a proxy-based firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DisplayName("Firewall User")]
		[DefaultValue("")]
		public string FirewallUser {
			get {
				return _FirewallUser;
			}
			set {
				_FirewallUser = value;
				SetValue("Firewall User", value);
			}
		}

		/// <summary>
		/// Unlike Header below, this flag is a real bool, so SetValue receives true or false rather
		/// than text.
		/// </summary>
		[DisplayName("Has Cross Sheet References")]
		[Description("Indicates how cross sheet references are handled.")]
		[Category("Data")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool HasCrossSheetReferences {
			get {
				return _HasCrossSheetReferences;
			}
			set {
				_HasCrossSheetReferences = value;
				SetValue("Has Cross Sheet References", value);
			}
		}

		/// <summary>
		/// Header is typed string with DefaultValue("true"), so a grid compares it against the
		/// exact text "true". Assigning "True", "yes" or "1" stores that text unchanged, and each
		/// is treated as differing from the declared default.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Connection")]
		[Description("Indicates whether the first row should be used as a column header.")]
		[DisplayName("Header")]
		[DefaultValue("true")]
		public string Header {
			get {
				return _Header;
			}
			set {
				_Header = value;
				SetValue("Header", value);
			}
		}

		[DefaultValue(false)]
		[Description("Indicates whether to ignore errors that occurred during the calculation.")]
		[DisplayName("Ignore Calc Error")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Data")]
		public bool IgnoreCalcError {
			get {
				return _IgnoreCalcError;
			}
			set {
				_IgnoreCalcError = value;
				SetValue("Ignore Calc Error", value);
			}
		}

		[DefaultValue(true)]
		[Category("Data")]
		[Description("Indicates whether or not the defined names should be pushed.")]
		[DisplayName("Include Custom Names")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeCustomNames {
			get {
				return _IncludeCustomNames;
			}
			set {
				_IncludeCustomNames = value;
				SetValue("Include Custom Names", value);
			}
		}

		[Description("Indicates if you want to include Dropbox team files and folders.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DisplayName("Include Dropbox Team Resources")]
		public bool IncludeDropboxTeamResources {
			get {
				return _IncludeDropboxTeamResources;
			}
			set {
				_IncludeDropboxTeamResources = value;
				SetValue("Include Dropbox Team Resources", value);
			}
		}

		[Category("")]
		[DisplayName("Include Dual Table")]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool IncludeDualTable {
			get {
				return _IncludeDualTable;
			}
			set {
				_IncludeDualTable = value;
				SetValue("Include Dual Table", value);
			}
		}

		/// <summary>
		/// The choices are OFF, GETANDREFRESH and REFRESH, with GETANDREFRESH declared as default.
		/// As with the other choice strings, the setter stores whatever is assigned, so case and
		/// spelling reach SetValue untouched.
		/// </summary>
		[DisplayName("Initiate OAuth")]
		[TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
		[Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[CandidateValue("OFF,GETANDREFRESH,REFRESH")]
		[DefaultValue("GETANDREFRESH")]
		public string InitiateOAuth {
			get {
				return _InitiateOAuth;
			}
			set {
				_InitiateOAuth = value;
				SetValue("Initiate OAuth", value);
			}
		}

		/// <summary>
		/// This is the first of seven Kerberos-category strings. None of their setters reads
		/// another one, so any combination of them, including leaving some unset, is stored exactly
		/// as given.
		/// </summary>
		[DisplayName("Kerberos KDC")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		[Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
		public string KerberosKDC {
			get {
				return _KerberosKDC;
			}
			set {
				_KerberosKDC = value;
				SetValue("Kerberos KDC", value);
			}
		}

		/// <summary>
		/// Unlike ExcelFile and Logfile, this path has no file-picker editor attached, so in a
		/// property grid it is typed by hand. It is kept as text and not checked for existence.
		/// </summary>
		[DisplayName("Kerberos Keytab File")]
		[Category("Kerberos")]
		[Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string KerberosKeytabFile {
			get {
				return _KerberosKeytabFile;
			}
			set {
				_KerberosKeytabFile = value;
				SetValue("Kerberos Keytab File", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Kerberos Realm")]
		[Category("Kerberos")]
		[DefaultValue("")]
		[Description("The Kerberos Realm used to authenticate the user with.")]
		public string KerberosRealm {
			get {
				return _KerberosRealm;
			}
			set {
				_KerberosRealm = value;
				SetValue("Kerberos Realm", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Description("The Kerberos KDC of the service.")]
		[Category("Kerberos")]
		[DisplayName("Kerberos Service KDC")]
		[DefaultValue("")]
		public string KerberosServiceKDC {
			get {
				return _KerberosServiceKDC;
			}
			set {
				_KerberosServiceKDC = value;
				SetValue("Kerberos Service KDC", value);
			}
		}

		[DisplayName("Kerberos Service Realm")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		[Description("The Kerberos realm of the service.")]
		public string KerberosServiceRealm {
			get {
				return _KerberosServiceRealm;
			}
			set {
				_KerberosServiceRealm = value;
				SetValue("Kerberos Service Realm", value);
			}
		}

		[DisplayName("Kerberos SPN")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
		[Category("Kerberos")]
		[DefaultValue("")]
		public string KerberosSPN {
			get {
				return _KerberosSPN;
			}
			set {
				_KerberosSPN = value;
				SetValue("Kerberos SPN", value);
			}
		}

		/// <summary>
		/// Although described as a full file path, the value is neither resolved nor checked here.
		/// Relative text is stored and passed to SetValue the same way.
		/// </summary>
		[DefaultValue("")]
		[Category("Kerberos")]
		[Description("The full file path to an MIT Kerberos credential cache file.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Kerberos Ticket Cache")]
		public string KerberosTicketCache {
			get {
				return _KerberosTicketCache;
			}
			set {
				_KerberosTicketCache = value;
				SetValue("Kerberos Ticket Cache", value);
			}
		}

		/// <summary>
		/// The value is stored as an int with no lower or upper bound. For example, LimitKeySize =
		/// 0 stores 0 and calls SetValue("Limit Key Size", 0).
		/// </summary>
		[DefaultValue(255)]
		[Category("")]
		[Description("The maximum length of a primary key column.")]
		[DisplayName("Limit Key Size")]
		[RefreshProperties(RefreshProperties.All)]
		public int LimitKeySize {
			get {
				return _LimitKeySize;
			}
			set {
				_LimitKeySize = value;
				SetValue("Limit Key Size", value);
			}
		}

		/// <summary>
		/// FolderSelector handles editing in a property grid. The declared default contains an
		/// environment-variable reference, but nothing here expands %APPDATA%, so the getter
		/// returns exactly the text that was assigned.
		/// </summary>
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		[DefaultValue("%APPDATA%\\EvdeFen\\Excel Data Provider\\Schema")]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[Category("Schema")]
		[DisplayName("Location")]
		[RefreshProperties(RefreshProperties.All)]
		public string Location {
			get {
				return _Location;
			}
			set {
				_Location = value;
				SetValue("Location", value);
			}
		}

		/// <summary>
		/// This path is edited with FileSelector, as ExcelFile is. The value is only the path text,
		/// and nothing here checks whether it exists.
		/// </summary>
		[Description("A filepath which designates the name and location of the log file.")]
		[DefaultValue("")]
		[DisplayName("Logfile")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		[Category("Logging")]
		public string Logfile {
			get {
				return _Logfile;
			}
			set {
				_Logfile = value;
				SetValue("Logfile", value);
			}
		}

		[DisplayName("Log Modules")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("Core modules to be included in the log file.")]
		[Category("Logging")]
		public string LogModules {
			get {
				return _LogModules;
			}
			set {
				_LogModules = value;
				SetValue("Log Modules", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
		[Category("")]
		[DisplayName("Map Bigint To Varchar")]
		public bool MapBigintToVarchar {
			get {
				return _MapBigintToVarchar;
			}
			set {
				_MapBigintToVarchar = value;
				SetValue("Map Bigint To Varchar", value);
			}
		}

		/// <summary>
		/// MapBigintToVarchar, MapToInt and MapToWVarchar are three independent bool flags. Setting
		/// one does not change the others, so any combination can be stored.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DisplayName("Map To Int")]
		[DefaultValue(false)]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
		public bool MapToInt {
			get {
				return _MapToInt;
			}
			set {
				_MapToInt = value;
				SetValue("Map To Int", value);
			}
		}

		/// <summary>
		/// This property is kept as a string even though its declared default reads as a number.
		/// SetValue therefore receives the text "-1", not an int, and text such as "abc" is
		/// accepted.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("-1")]
		[Category("")]
		[DisplayName("Map To Long Varchar")]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		public string MapToLongVarchar {
			get {
				return _MapToLongVarchar;
			}
			set {
				_MapToLongVarchar = value;
				SetValue("Map To Long Varchar", value);
			}
		}

		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
		[Category("")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Map To WVarchar")]
		public bool MapToWVarchar {
			get {
				return _MapToWVarchar;
			}
			set {
				_MapToWVarchar = value;
				SetValue("Map To WVarchar", value);
			}
		}

		/// <summary>
		/// Any int is stored. The declared 16000 only tells the designer which value counts as the
		/// default.
		/// </summary>
		[DefaultValue(16000)]
		[DisplayName("Maximum Column Size")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[Description("The maximum column size.")]
		public int MaximumColumnSize {
			get {
				return _MaximumColumnSize;
			}
			set {
				_MaximumColumnSize = value;
				SetValue("Maximum Column Size", value);
			}
		}

		/// <summary>
		/// Although its description calls it a string, the property is an int, so SetValue receives
		/// a number. In a property grid, the int type converter rejects non-numeric input before
		/// this setter runs.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Max Log File Count")]
		[Category("Logging")]
		[Description("A string specifying the maximum file count of log files.")]
		[DefaultValue(-1)]
		public int MaxLogFileCount {
			get {
				return _MaxLogFileCount;
			}
			set {
				_MaxLogFileCount = value;
				SetValue("Max Log File Count", value);
			}
		}

		/// <summary>
		/// By contrast, this size is text with default "100MB". The setter does not parse units, so
		/// "10 MB" and "10MB" are stored and passed on as two different strings.
		/// </summary>
		[Category("Logging")]
		[Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
		[DisplayName("Max Log File Size")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("100MB")]
		public string MaxLogFileSize {
			get {
				return _MaxLogFileSize;
			}
			set {
				_MaxLogFileSize = value;
				SetValue("Max Log File Size", value);
			}
		}

		/// <summary>
		/// The declared default of -1 is designer metadata only. The setter accepts any int,
		/// including negatives, and stores it unchanged.
		/// </summary>
		[Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
		[DefaultValue(-1)]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Max Rows")]
		public int MaxRows {
			get {
				return _MaxRows;
			}
			set {
				_MaxRows = value;
				SetValue("Max Rows", value);
			}
		}

		/// <summary>
		/// Both MFA properties carry MyBrowsable in addition to the usual attributes. Their setters
		/// follow the same pattern: write the field first, then call SetValue.
		/// </summary>
		[DisplayName("MFA Serial Number")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[Description("The serial number of the MFA device if one is being used.")]
		[DefaultValue("")]
		[Category("AWS Authentication")]
		public string MFASerialNumber {
			get {
				return _MFASerialNumber;
			}
			set {
				_MFASerialNumber = value;
				SetValue("MFA Serial Number", value);
			}
		}

		[DisplayName("MFA Token")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[Description("The temporary token available from your MFA device.")]
		[DefaultValue("")]
		[Category("AWS Authentication")]
		public string MFAToken {
			get {
				return _MFAToken;
			}
			set {
				_MFAToken = value;
				SetValue("MFA Token", value);
			}
		}

		/// <summary>
		/// The choices ReadAsNull and ReadAsEmpty are mixed case, unlike most choice lists in this
		/// class. The stored text keeps whatever case the caller used.
		/// </summary>
		[Description("Indicates whether to read empty cells as null or as empty.")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
		[CandidateValue("ReadAsNull,ReadAsEmpty")]
		[DisplayName("Null Value Mode")]
		[DefaultValue("ReadAsNull")]
		[Category("Data")]
		public string NullValueMode {
			get {
				return _NullValueMode;
			}
			set {
				_NullValueMode = value;
				SetValue("Null Value Mode", value);
			}
		}

		/// <summary>
		/// The comma-separated list is kept as one string. The setter neither splits nor trims it,
		/// so "NA, null" reaches SetValue with its space intact.
		/// </summary>
		[Description("A comma separated list which will be replaced with nulls if there are found in the CSV file.")]
		[Category("Data")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Null Values")]
		public string NullValues {
			get {
				return _NullValues;
			}
			set {
				_NullValues = value;
				SetValue("Null Values", value);
			}
		}

		/// <summary>
		/// The OAuth URLs are plain strings. No Uri parsing happens here, so relative or malformed
		/// text is stored and passed to SetValue unchanged.
		/// </summary>
		[Category("OAuth")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The URL to retrieve the OAuth access token from.")]
		[DisplayName("OAuth Access Token URL")]
		public string OAuthAccessTokenURL {
			get {
				return _OAuthAccessTokenURL;
			}
			set {
				_OAuthAccessTokenURL = value;
				SetValue("OAuth Access Token URL", value);
			}
		}

		[DisplayName("OAuth Authorization URL")]
		[Description("The authorization URL for the OAuth service.")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string OAuthAuthorizationURL {
			get {
				return _OAuthAuthorizationURL;
			}
			set {
				_OAuthAuthorizationURL = value;
				SetValue("OAuth Authorization URL", value);
			}
		}

		[DisplayName("OAuth Client Id")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[Description("The client Id assigned when you register your application with an OAuth authorization server.")]
		[DefaultValue("")]
		public string OAuthClientId {
			get {
				return _OAuthClientId;
			}
			set {
				_OAuthClientId = value;
				SetValue("OAuth Client Id", value);
			}
		}

		[Description("The client secret assigned when you register your application with an OAuth authorization server.")]
		[DisplayName("OAuth Client Secret")]
		[DefaultValue("")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthClientSecret {
			get {
				return _OAuthClientSecret;
			}
			set {
				_OAuthClientSecret = value;
				SetValue("OAuth Client Secret", value);
			}
		}

		/// <summary>
		/// The choices are CODE, CLIENT and PASSWORD. OAuthPasswordGrantMode below refers to the
		/// password flow, but neither setter reads the other, so each can be set regardless of the
		/// other's value.
		/// </summary>
		[TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
		[Description("The grant type for the OAuth flow.")]
		[DisplayName("OAuth Grant Type")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[CandidateValue("CODE,CLIENT,PASSWORD")]
		[DefaultValue("CODE")]
		public string OAuthGrantType {
			get {
				return _OAuthGrantType;
			}
			set {
				_OAuthGrantType = value;
				SetValue("OAuth Grant Type", value);
			}
		}

		/// <summary>
		/// This is a bool with a declared default of true, so the designer treats false as the
		/// changed state for this option.
		/// </summary>
		[DefaultValue(true)]
		[Category("OAuth")]
		[Description("Whether to include the callback URL in an access token request.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("OAuth Include Callback URL")]
		public bool OAuthIncludeCallbackURL {
			get {
				return _OAuthIncludeCallbackURL;
			}
			set {
				_OAuthIncludeCallbackURL = value;
				SetValue("OAuth Include Callback URL", value);
			}
		}

		/// <summary>
		/// MultilineStringEditor lets a property grid edit this value as multi-line text. Line
		/// breaks in the string are stored and passed to SetValue as they are.
		/// </summary>
		[Category("JWT OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The JWT Certificate store.")]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[DisplayName("OAuth JWT Cert")]
		[DefaultValue("")]
		public string OAuthJWTCert {
			get {
				return _OAuthJWTCert;
			}
			set {
				_OAuthJWTCert = value;
				SetValue("OAuth JWT Cert", value);
			}
		}

		/// <summary>
		/// This value is masked in a property grid like FirewallPassword. The stored string and the
		/// value given to SetValue remain unmasked text.
		/// </summary>
		[PasswordPropertyText(true)]
		[DisplayName("OAuth JWT Cert Password")]
		[Category("JWT OAuth")]
		[Description("The password for the OAuth JWT certificate.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string OAuthJWTCertPassword {
			get {
				return _OAuthJWTCertPassword;
			}
			set {
				_OAuthJWTCertPassword = value;
				SetValue("OAuth JWT Cert Password", value);
			}
		}

		/// <summary>
		/// The declared default is the single character "*". The setter treats it like any other
		/// text and applies no pattern matching.
		/// </summary>
		[DisplayName("OAuth JWT Cert Subject")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The subject of the OAuth JWT certificate.")]
		[Category("JWT OAuth")]
		[DefaultValue("*")]
		public string OAuthJWTCertSubject {
			get {
				return _OAuthJWTCertSubject;
			}
			set {
				_OAuthJWTCertSubject = value;
				SetValue("OAuth JWT Cert Subject", value);
			}
		}

		/// <summary>
		/// The eighteen choices form one comma-separated string. As with the other choice lists,
		/// the setter never checks that the assigned value is one of them.
		/// </summary>
		[DisplayName("OAuth JWT Cert Type")]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,GOOGLEJSON,GOOGLEJSONBLOB")]
		[TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
		[Category("JWT OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The type of key store containing the JWT Certificate.")]
		[DefaultValue("USER")]
		public string OAuthJWTCertType {
			get {
				return _OAuthJWTCertType;
			}
			set {
				_OAuthJWTCertType = value;
				SetValue("OAuth JWT Cert Type", value);
			}
		}

		[Category("JWT OAuth")]
		[Description("The issuer of the Java Web Token.")]
		[DisplayName("OAuth JWT Issuer")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string OAuthJWTIssuer {
			get {
				return _OAuthJWTIssuer;
			}
			set {
				_OAuthJWTIssuer = value;
				SetValue("OAuth JWT Issuer", value);
			}
		}

		[Category("JWT OAuth")]
		[DisplayName("OAuth JWT Subject")]
		[Description("The user subject for which the application is requesting delegated access.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string OAuthJWTSubject {
			get {
				return _OAuthJWTSubject;
			}
			set {
				_OAuthJWTSubject = value;
				SetValue("OAuth JWT Subject", value);
			}
		}

		/// <summary>
		/// The paramname=value pairs stay in one string. For example, "scope=read,prompt=consent"
		/// is stored and keyed as that exact text, with no splitting or validation here.
		/// </summary>
		[DisplayName("OAuth Params")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value.")]
		public string OAuthParams {
			get {
				return _OAuthParams;
			}
			set {
				_OAuthParams = value;
				SetValue("OAuth Params", value);
			}
		}

		/// <summary>
		/// The choices Post and Basic are mixed case. This setter is independent of OAuthGrantType,
		/// so it stores a value even when the grant type is not PASSWORD.
		/// </summary>
		[TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
		[CandidateValue("Post,Basic")]
		[DisplayName("OAuth Password Grant Mode")]
		[Description("How to pass Client Id and Secret with OAuthGrantType is set to Password.")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("Post")]
		public string OAuthPasswordGrantMode {
			get {
				return _OAuthPasswordGrantMode;
			}
			set {
				_OAuthPasswordGrantMode = value;
				SetValue("OAuth Password Grant Mode", value);
			}
		}

		/// <summary>
		/// Like OAuthAccessTokenURL, this is independent text. If it is left unset, nothing copies
		/// the access-token URL into it.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Description("The URL to refresh the OAuth token from.")]
		[DisplayName("OAuth Refresh Token URL")]
		[DefaultValue("")]
		[Category("OAuth")]
		public string OAuthRefreshTokenURL {
			get {
				return _OAuthRefreshTokenURL;
			}
			set {
				_OAuthRefreshTokenURL = value;
				SetValue("OAuth Refresh Token URL", value);
			}
		}
	}
}
