/*
 * Restores one named connection setting to a fixed value written in the code and reports whether
 * the name was recognised. The single override walks a long chain of key comparisons against the
 * incoming name. The first branch whose StringMatcher.Compare call returns 0 assigns that branch's
 * constant to its field and ends the chain. Each branch writes exactly one field, so one call
 * changes at most one setting and leaves all other fields as they were. An unrecognised name
 * changes nothing and yields false, so a caller can tell a known key from an unknown one.
 */
namespace SharePointConnector
{
	internal sealed partial class ConnectionOptions : OptionStore
	{
		/// <summary>
		/// The method takes only a key and no value; the value written always comes from the
		/// matching branch, not from the caller. The key literals contain spaces and mixed case, so
		/// a caller must pass text that StringMatcher.Compare treats as equal to one of them. An
		/// option with no branch here returns false and keeps its current value when a reset is
		/// requested for it.
		/// </summary>
		public override bool SetOption(string name)
		{
			// This is set on every path, true in each matched branch and false in the final else,
			// so the single return at the end always reads a defined value.
			bool result;
			// Comparisons run from top to bottom and stop at the first hit, so a key near the end,
			// such as "Views", is reached only after every earlier comparison has failed.
			if (StringMatcher.Compare(name, "Auth Scheme") == 0)
			{
				// Text options are reset to string literals. Some get a keyword like this one,
				// while many others further down are cleared to an empty string rather than to
				// null.
				this.authScheme = "NTLM";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Auto Cache") == 0)
			{
				this.autoCache = false;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Azure Environment") == 0)
			{
				this.azureEnvironment = "GLOBAL";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Azure Tenant") == 0)
			{
				this.azureTenant = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Batch Size") == 0)
			{
				// Numeric options are reset to integer literals. This one gets zero, as Firewall
				// Port does below.
				this.batchSize = 0;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Browsable Schemas") == 0)
			{
				this.browsableSchemas = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Cache Connection") == 0)
			{
				this.cacheConnection = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Cache Driver") == 0)
			{
				this.cacheDriver = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Cache Location") == 0)
			{
				// The %APPDATA% token is stored exactly as written, because this method expands no
				// environment variables. Reading the field right after a reset therefore returns
				// the raw text with the token still in it.
				this.cacheLocation = "%APPDATA%\\EvdeFen\\SharePoint Data Provider";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Cache Metadata") == 0)
			{
				this.cacheMetadata = false;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Cache Provider") == 0)
			{
				this.cacheProvider = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Cache Tolerance") == 0)
			{
				// 600 is stored as a plain integer with no unit attached in this method.
				this.cacheTolerance = 600;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Calculated Data Type") == 0)
			{
				this.calculatedDataType = "Calculated";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Callback URL") == 0)
			{
				this.callbackUrl = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Continue On Error") == 0)
			{
				// Booleans do not all reset to false. Continue On Error, Create ID Columns,
				// Include Lookup Columns, Map To WVarchar, Proxy Auto Detect, Show Predefined
				// Columns and Use Display Names reset to true, and every other boolean option in
				// the chain resets to false.
				this.continueOnError = true;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Create ID Columns") == 0)
			{
				this.createIdColumns = true;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Default Domain") == 0)
			{
				this.defaultDomain = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Disable Filter Limit") == 0)
			{
				this.disableFilterLimit = false;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Enable Foreign Key Detection") == 0)
			{
				this.enableForeignKeyDetection = false;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Firewall Password") == 0)
			{
				this.firewallPassword = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Firewall Port") == 0)
			{
				// This shares the zero reset with Batch Size, while Proxy Port further down resets
				// to 80, so the two port settings do not share a reset value.
				this.firewallPort = 0;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Firewall Server") == 0)
			{
				this.firewallServer = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Firewall Type") == 0)
			{
				// Many choice-like options reset to an upper-case keyword, for example this one,
				// Initiate OAuth, OAuth Grant Type, Proxy Auth Scheme and Scope. Others use mixed
				// case, such as "RecursiveAll" for Folder Option and "OnUse" for Get Columns
				// Metadata, so a maintainer copying a branch should keep each value's casing
				// exactly as shown.
				this.firewallType = "NONE";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Firewall User") == 0)
			{
				this.firewallUser = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Folder Option") == 0)
			{
				this.folderOption = "RecursiveAll";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Get Columns Metadata") == 0)
			{
				this.getColumnsMetadata = "OnUse";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Include Dual Table") == 0)
			{
				this.includeDualTable = false;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Include Lookup Columns") == 0)
			{
				this.includeLookupColumns = true;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Include Lookup Display Value Columns") == 0)
			{
				this.includeLookupDisplayValueColumns = false;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Initiate OAuth") == 0)
			{
				this.initiateOAuth = "GETANDREFRESH";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Kerberos KDC") == 0)
			{
				this.kerberosKdc = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Kerberos Keytab File") == 0)
			{
				this.kerberosKeytabFile = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Kerberos Realm") == 0)
			{
				this.kerberosRealm = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Kerberos Service KDC") == 0)
			{
				this.kerberosServiceKdc = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Kerberos Service Realm") == 0)
			{
				this.kerberosServiceRealm = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Kerberos SPN") == 0)
			{
				this.kerberosSpn = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Kerberos Ticket Cache") == 0)
			{
				this.kerberosTicketCache = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Kerberos User") == 0)
			{
				this.kerberosUser = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Limit Key Size") == 0)
			{
				// 255 here and 16000 for Maximum Column Size are both stored as integers.
				this.limitKeySize = 255;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Location") == 0)
			{
				// The %APPDATA% token is kept literally here too, as it is for Cache Location.
				// This path is the Cache Location path with a further Schema segment appended, so
				// after both are reset this location lies inside the cache location.
				this.location = "%APPDATA%\\EvdeFen\\SharePoint Data Provider\\Schema";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Logfile") == 0)
			{
				this.logfile = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Log Modules") == 0)
			{
				this.logModules = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Map Bigint To Varchar") == 0)
			{
				this.mapBigintToVarchar = false;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Map To Int") == 0)
			{
				this.mapToInt = false;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Map To Long Varchar") == 0)
			{
				// This value is stored as the text "-1", not as an integer, because the field for
				// this option takes a string. Verbosity near the end likewise resets to the text
				// "1".
				this.mapToLongVarchar = "-1";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Map To WVarchar") == 0)
			{
				this.mapToWVarchar = true;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Maximum Column Size") == 0)
			{
				this.maximumColumnSize = 16000;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Max Log File Count") == 0)
			{
				// Max Log File Count and Max Rows both reset to the integer -1. Max Log File Size,
				// by contrast, resets to the text "100MB", with its unit written inside the
				// string.
				this.maxLogFileCount = -1;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Max Log File Size") == 0)
			{
				this.maxLogFileSize = "100MB";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Max Rows") == 0)
			{
				this.maxRows = -1;
				result = true;
			}
			else if (StringMatcher.Compare(name, "OAuth Access Token") == 0)
			{
				this.oauthAccessToken = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "OAuth Client Id") == 0)
			{
				this.oauthClientId = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "OAuth Client Secret") == 0)
			{
				this.oauthClientSecret = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "OAuth Expires In") == 0)
			{
				this.oauthExpiresIn = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "OAuth Grant Type") == 0)
			{
				this.oauthGrantType = "CODE";
				result = true;
			}
			else if (StringMatcher.Compare(name, "OAuth JWT Cert") == 0)
			{
				this.oauthJwtCert = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "OAuth JWT Cert Password") == 0)
			{
				this.oauthJwtCertPassword = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "OAuth JWT Cert Type") == 0)
			{
				this.oauthJwtCertType = "USER";
				result = true;
			}
			else if (StringMatcher.Compare(name, "OAuth JWT Issuer") == 0)
			{
				this.oauthJwtIssuer = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "OAuth Refresh Token") == 0)
			{
				this.oauthRefreshToken = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "OAuth Settings Location") == 0)
			{
				// The %DSN% token stays in the stored text exactly as written, because this method
				// does no substitution.
				this.oauthSettingsLocation = "registry://%DSN%";
				result = true;
			}
			else if (StringMatcher.Compare(name, "OAuth Token Timestamp") == 0)
			{
				this.oauthTokenTimestamp = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "OAuth Verifier") == 0)
			{
				this.oauthVerifier = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Offline") == 0)
			{
				this.offline = false;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Other") == 0)
			{
				this.other = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Pagesize") == 0)
			{
				// Pagesize gets 1000, Timeout gets 60 and Cache Tolerance gets 600, all stored as
				// integers.
				this.pagesize = 1000;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Password") == 0)
			{
				this.password = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Proxy Auth Scheme") == 0)
			{
				this.proxyAuthScheme = "BASIC";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Proxy Auto Detect") == 0)
			{
				this.proxyAutoDetect = true;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Proxy Exceptions") == 0)
			{
				this.proxyExceptions = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Proxy Password") == 0)
			{
				this.proxyPassword = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Proxy Port") == 0)
			{
				this.proxyPort = 80;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Proxy Server") == 0)
			{
				this.proxyServer = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Proxy SSL Type") == 0)
			{
				this.proxySslType = "AUTO";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Proxy User") == 0)
			{
				this.proxyUser = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Pseudo Columns") == 0)
			{
				this.pseudoColumns = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Readonly") == 0)
			{
				// The key "Readonly" writes the field readonlyMode, so the key text and the field
				// name differ here, and searching the file for one will not find the other.
				this.readonlyMode = false;
				result = true;
			}
			else if (StringMatcher.Compare(name, "RTK") == 0)
			{
				this.rtk = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Schema") == 0)
			{
				this.schema = "SOAP";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Scope") == 0)
			{
				this.scope = "NONE";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Share Point Edition") == 0)
			{
				this.sharePointEdition = "SharePoint OnPremise";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Show Hidden Columns") == 0)
			{
				this.showHiddenColumns = false;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Show Predefined Columns") == 0)
			{
				this.showPredefinedColumns = true;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Show Version Views") == 0)
			{
				this.showVersionViews = false;
				result = true;
			}
			else if (StringMatcher.Compare(name, "SSL Client Cert") == 0)
			{
				this.sslClientCert = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "SSL Client Cert Password") == 0)
			{
				this.sslClientCertPassword = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "SSL Client Cert Subject") == 0)
			{
				// This resets to a single asterisk rather than to the empty string that SSL Client
				// Cert and SSL Server Cert receive.
				this.sslClientCertSubject = "*";
				result = true;
			}
			else if (StringMatcher.Compare(name, "SSL Client Cert Type") == 0)
			{
				this.sslClientCertType = "USER";
				result = true;
			}
			else if (StringMatcher.Compare(name, "SSL Server Cert") == 0)
			{
				this.sslServerCert = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "SSO Domain") == 0)
			{
				this.ssoDomain = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "SSO Login URL") == 0)
			{
				this.ssoLoginUrl = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "SSO Properties") == 0)
			{
				this.ssoProperties = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "State") == 0)
			{
				this.state = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "STSURL") == 0)
			{
				this.stsUrl = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Tables") == 0)
			{
				this.tables = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Timeout") == 0)
			{
				// Keys this late in the chain are reached only after all the comparisons above
				// have failed, so each reset here costs one Compare call for every earlier branch.
				this.timeout = 60;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Upper Case Identifiers") == 0)
			{
				this.upperCaseIdentifiers = false;
				result = true;
			}
			else if (StringMatcher.Compare(name, "URL") == 0)
			{
				this.url = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Use Display Names") == 0)
			{
				this.useDisplayNames = true;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Use Entity Type Name") == 0)
			{
				this.useEntityTypeName = false;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Use NTLMV1") == 0)
			{
				this.useNtlmV1 = false;
				result = true;
			}
			else if (StringMatcher.Compare(name, "User") == 0)
			{
				this.user = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "User Defined Views") == 0)
			{
				this.userDefinedViews = "";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Use Simple Names") == 0)
			{
				this.useSimpleNames = false;
				result = true;
			}
			else if (StringMatcher.Compare(name, "Verbosity") == 0)
			{
				this.verbosity = "1";
				result = true;
			}
			else if (StringMatcher.Compare(name, "Views") == 0)
			{
				this.views = "";
				result = true;
			}
			else
			{
				// This runs only when no key matched. No field is written, so the object stays
				// exactly as it was before the call, and the caller learns of the miss only
				// through the false result.
				result = false;
			}
			// The method has a single return. A new branch must set result as well as its field,
			// because C# requires result to be definitely assigned before this read and will not
			// compile a branch that skips it.
			return result;
		}
	}
}
