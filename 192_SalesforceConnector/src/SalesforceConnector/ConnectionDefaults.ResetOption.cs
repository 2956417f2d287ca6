/*
 * Restores a single connection setting, chosen by its display name, to a fixed default on the
 * ConnectionDefaults partial class. A caller passes the name to SetOption, which tests it against
 * each known name in turn. On the first match, it assigns that setting's default to the matching
 * property and reports success. Unrecognised names leave every property untouched and return
 * false, so a caller can tell a reset from an unknown option. The method reads no other state, so
 * it can be called for any option in any order.
 */
using System; 
using System.Drawing; 
using System.Windows.Forms; 
using System.Data.Odbc; 

namespace SalesforceConnector { 
	internal sealed partial class ConnectionDefaults : OptionNameTranslator { 
		/// <summary>
		/// Resets the one option whose display name matches the argument and returns true; returns
		/// false if no branch matches. A branch fires when StringUtil.Compare returns zero, so
		/// matching follows that helper's rules. Each literal below appears once, so at most one
		/// property changes per call. Adding an option means adding a branch here before the final
		/// return false; otherwise resets of it quietly report false.
		/// </summary>
		public override bool SetOption(string name) { 
			// Every branch has the same shape: test the name, assign the default, return at once.
			// Code after a match never runs, so later branches cannot override an earlier one.
			if (StringUtil.Compare(name, "All Or None") == 0) { 
				this.AllOrNone = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "API Version") == 0) { 
				// The API version default is kept as text rather than a number, so it is assigned
				// as a string literal.
				this.ApiVersion = "62.0"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Archive Mode") == 0) { 
				ArchiveMode = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Auth Scheme") == 0) { 
				AuthScheme = "OAuth"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Auto Cache") == 0) { 
				this.AutoCache = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Browsable Schemas") == 0) { 
				this.BrowsableSchemas = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Bulk API Concurrency Mode") == 0) { 
				BulkApiConcurrencyMode = "Serial"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Bulk API Version") == 0) { 
				BulkApiVersion = "v1"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Bulk Polling Interval") == 0) { 
				// The polling interval and bulk query timeout are string-typed properties, so
				// their numeric defaults are string literals, whereas Bulk Upload Limit just below
				// is assigned an integer.
				BulkPollingInterval = "500"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Bulk Query Timeout") == 0) { 
				BulkQueryTimeout = "25"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Bulk Upload Limit") == 0) { 
				// An integer assignment, unlike the two string-valued bulk numbers just above.
				BulkUploadLimit = 100; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Cache Connection") == 0) { 
				CacheConnection = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Cache Driver") == 0) { 
				CacheDriver = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Cache Location") == 0) { 
				// The cache, credentials and schema path defaults keep the %APPDATA% placeholder
				// as literal text. No expansion happens in this method.
				CacheLocation = "%APPDATA%\\EvdeFen\\Salesforce Data Provider"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Cache Metadata") == 0) { 
				CacheMetadata = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Cache Provider") == 0) { 
				CacheProvider = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Cache Tolerance") == 0) { 
				// An integer default, not the string form used by several other numeric-looking
				// options.
				this.CacheTolerance = 600; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Callback URL") == 0) { 
				CallbackUrl = "http://localhost:33333"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Continue On Alter Exception") == 0) { 
				ContinueOnAlterException = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Credentials Location") == 0) { 
				CredentialsLocation = "%APPDATA%\\EvdeFen\\Salesforce Data Provider\\CredentialsFile.txt"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Default Domain") == 0) { 
				this.DefaultDomain = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Enable Foreign Key Detection") == 0) { 
				EnableForeignKeyDetection = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Expose Conceptual Entities") == 0) { 
				ExposeConceptualEntities = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Filter Scope") == 0) { 
				FilterScope = "None"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Firewall Password") == 0) { 
				// Resetting one firewall option does not reset the others. Clearing the password
				// leaves Firewall Server, User, Port and Type as they were, and each has its own
				// branch.
				FirewallPassword = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Firewall Port") == 0) { 
				// Port resets to zero, while Proxy Port below resets to 80. The two port settings
				// do not share a default.
				FirewallPort = 0; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Firewall Server") == 0) { 
				FirewallServer = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Firewall Type") == 0) { 
				// Firewall Type resets to the text "NONE", not to an empty string.
				FirewallType = "NONE"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Firewall User") == 0) { 
				FirewallUser = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Include Dual Table") == 0) { 
				IncludeDualTable = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Include Metadata Description") == 0) { 
				// This option is string-typed even though its default reads like a flag, so "NONE"
				// is stored as text.
				this.IncludeMetadataDescription = "NONE"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Include Reports") == 0) { 
				IncludeReports = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Initiate OAuth") == 0) { 
				// Initiate OAuth resets to a non-empty keyword rather than being cleared.
				InitiateOAuth = "GETANDREFRESH"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Limit Key Size") == 0) { 
				LimitKeySize = 255; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Location") == 0) { 
				// The option named simply "Location" is the schema path. It has its own branch and
				// is separate from Cache Location above.
				Location = "%APPDATA%\\EvdeFen\\Salesforce Data Provider\\Schema"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Logfile") == 0) { 
				Logfile = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Login URL") == 0) { 
				this.LoginUrl = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Log Modules") == 0) { 
				LogModules = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Map Bigint To Varchar") == 0) { 
				MapBigintToVarchar = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Map To Int") == 0) { 
				MapToInt = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Map To Long Varchar") == 0) { 
				// Stored as the string "-1", while Max Log File Count and Max Rows below store the
				// integer -1.
				MapToLongVarchar = "-1"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Map To WVarchar") == 0) { 
				// One of three boolean options whose default is true, together with Proxy Auto
				// Detect and Server Side Aggregation. All other boolean options here reset to
				// false.
				this.MapToWVarchar = true; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Maximum Column Size") == 0) { 
				MaximumColumnSize = 16000; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Max Log File Count") == 0) { 
				MaxLogFileCount = -1; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Max Log File Size") == 0) { 
				// The size limit stays as text with its unit suffix; this method does no parsing.
				this.MaxLogFileSize = "100MB"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Max Rows") == 0) { 
				MaxRows = -1; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth Access Token") == 0) { 
				// OAuth token, URL, client and expiry values all reset to empty strings, so a
				// reset discards any stored credential for that single option only.
				this.OAuthAccessToken = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth Access Token URL") == 0) { 
				this.OAuthAccessTokenUrl = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth Authorization URL") == 0) { 
				this.OAuthAuthorizationUrl = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth Client Id") == 0) { 
				this.OAuthClientId = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth Client Secret") == 0) { 
				OAuthClientSecret = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth Expires In") == 0) { 
				this.OAuthExpiresIn = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth Grant Type") == 0) { 
				// Grant type resets to a keyword rather than being cleared, unlike the surrounding
				// OAuth values.
				OAuthGrantType = "CODE"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth JWT Cert") == 0) { 
				OAuthJwtCert = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth JWT Cert Password") == 0) { 
				OAuthJwtCertPassword = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth JWT Cert Subject") == 0) { 
				// Cert subject resets to "*" and cert type to "PFXFILE", unlike the other JWT
				// options, which are emptied.
				this.OAuthJwtCertSubject = "*"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth JWT Cert Type") == 0) { 
				this.OAuthJwtCertType = "PFXFILE"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth JWT Issuer") == 0) { 
				OAuthJwtIssuer = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth JWT Subject") == 0) { 
				this.OAuthJwtSubject = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth Refresh Token") == 0) { 
				OAuthRefreshToken = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth Server URL") == 0) { 
				OAuthServerUrl = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth Settings Location") == 0) { 
				// The settings location default keeps the %DSN% placeholder as literal text.
				this.OAuthSettingsLocation = "registry://%DSN%"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth Token Timestamp") == 0) { 
				OAuthTokenTimestamp = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "OAuth Verifier") == 0) { 
				OAuthVerifier = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Offline") == 0) { 
				Offline = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Other") == 0) { 
				this.Other = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Password") == 0) { 
				// Password and Security Token are cleared independently. Resetting one leaves the
				// other in place.
				this.Password = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "PKCE Verifier") == 0) { 
				PkceVerifier = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Proxy Auth Scheme") == 0) { 
				ProxyAuthScheme = "BASIC"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Proxy Auto Detect") == 0) { 
				// Resets to true, so after a reset proxy detection is on even if Proxy Server was
				// set.
				ProxyAutoDetect = true; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Proxy Exceptions") == 0) { 
				this.ProxyExceptions = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Proxy Password") == 0) { 
				this.ProxyPassword = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Proxy Port") == 0) { 
				// Port resets to 80 as an integer, while Proxy Server is cleared to an empty
				// string.
				ProxyPort = 80; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Proxy Server") == 0) { 
				ProxyServer = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Proxy SSL Type") == 0) { 
				this.ProxySslType = "AUTO"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Proxy User") == 0) { 
				this.ProxyUser = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Pseudo Columns") == 0) { 
				this.PseudoColumns = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Query Passthrough") == 0) { 
				QueryPassthrough = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Readonly") == 0) { 
				Readonly = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Remove BOM Character") == 0) { 
				RemoveBomCharacter = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Remove Private Char") == 0) { 
				RemovePrivateChar = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Replace Invalid UTF8 Chars") == 0) { 
				ReplaceInvalidUtf8Chars = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Report Exact Picklist Length") == 0) { 
				ReportExactPicklistLength = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "RTK") == 0) { 
				// The RTK option has its own branch and is cleared like the other text options.
				this.Rtk = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Security Token") == 0) { 
				this.SecurityToken = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Server Side Aggregation") == 0) { 
				ServerSideAggregation = true; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Session Timeout") == 0) { 
				// Session Timeout is a string with default "10", while Timeout further down is an
				// integer with default 60; the two use different types.
				SessionTimeout = "10"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Skip Formula Fields") == 0) { 
				SkipFormulaFields = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Skip Pick List Translation") == 0) { 
				// String-typed despite its flag-like name, so it is cleared to an empty string
				// rather than set to false.
				this.SkipPickListTranslation = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Sort Columns") == 0) { 
				SortColumns = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "SSL Server Cert") == 0) { 
				SslServerCert = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "SSO Exchange Url") == 0) { 
				SsoExchangeUrl = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "SSO Login URL") == 0) { 
				SsoLoginUrl = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "SSO Properties") == 0) { 
				this.SsoProperties = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Tables") == 0) { 
				this.Tables = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Timeout") == 0) { 
				// Integer timeout default; compare Session Timeout above, which is held as a
				// string.
				Timeout = 60; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Translate Pick List Fields") == 0) { 
				TranslatePickListFields = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Upper Case Identifiers") == 0) { 
				UpperCaseIdentifiers = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Use Bulk API") == 0) { 
				UseBulkApi = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Use Display Names") == 0) { 
				UseDisplayNames = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "User") == 0) { 
				// "User" and "User Defined Views" are separate names with separate branches, and
				// only the exact name selects one.
				User = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "User Defined Views") == 0) { 
				this.UserDefinedViews = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Use Sandbox") == 0) { 
				UseSandbox = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Use Tooling API") == 0) { 
				UseToolingApi = false; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Verbosity") == 0) { 
				// Verbosity resets to the text "1", not to an integer.
				Verbosity = "1"; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Views") == 0) { 
				Views = ""; 
				return true; 
			} 
			if (StringUtil.Compare(name, "Wait For Bulk Results") == 0) { 
				WaitForBulkResults = false; 
				return true; 
			} 
			// Reached only when no name matched. Nothing has been changed, and false tells the
			// caller the option is unknown here.
			return false; 
		} 
	} 
} 
