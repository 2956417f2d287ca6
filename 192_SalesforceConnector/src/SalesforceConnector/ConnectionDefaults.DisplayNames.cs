/*
 * Maps a connection option name, given either run together or with spaces, to one spaced display
 * spelling. ToDisplayName walks a fixed chain of branches. Each branch pairs a compact spelling
 * with its spaced form, and the method returns the spaced form from the first branch where
 * StringUtil.Compare gives 0. Both spellings in a branch lead to the same literal, so passing a
 * returned display name back in gives the same string again. A name that no branch matches falls
 * through to the empty string, and the class keeps no state, so calls need no particular order.
 */
using System;
using System.Runtime.InteropServices;

namespace SalesforceConnector
{
	/// <summary>
	/// Internal and sealed, this class's only member is the ToDisplayName override of
	/// OptionNameTranslator. It has no fields, so one instance can serve any number of lookups, and
	/// results never depend on earlier calls.
	/// </summary>
	internal sealed class ConnectionDefaults : OptionNameTranslator
	{
		/* gets the actual (canonical) name of the key given an alias, if it has multiple aliases. */
		public override string ToDisplayName(string i)
		{
			// Each branch calls StringUtil.Compare up to twice, first with the compact key and
			// then with the spaced key. Because of ||, the second call runs only when the first
			// returns nonzero. For "AllOrNone" the first test gives 0. For "All Or None" the first
			// test is nonzero and the second gives 0, so both inputs reach the same return.
			if (StringUtil.Compare(i, "AllOrNone") == 0 || StringUtil.Compare(i, "All Or None") == 0)
			{
				// The value returned is always the literal written in the branch, never the
				// caller's string, so the result has the branch's exact spacing and casing
				// whatever form matched.
				return "All Or None";
			}
			else if (StringUtil.Compare(i, "APIVersion") == 0 || StringUtil.Compare(i, "API Version") == 0)
			{
				// Acronyms stay whole in the spaced form. "APIVersion" becomes "API Version",
				// split only before "Version" and not letter by letter. The split is written by
				// hand for each option, so adding an option means adding a new branch with both
				// spellings and its result.
				return "API Version";
			}
			else if (StringUtil.Compare(i, "ArchiveMode") == 0 || StringUtil.Compare(i, "Archive Mode") == 0)
			{
				return "Archive Mode";
			}
			else if (StringUtil.Compare(i, "AuthScheme") == 0 || StringUtil.Compare(i, "Auth Scheme") == 0)
			{
				return "Auth Scheme";
			}
			else if (StringUtil.Compare(i, "AutoCache") == 0 || StringUtil.Compare(i, "Auto Cache") == 0)
			{
				return "Auto Cache";
			}
			else if (StringUtil.Compare(i, "BrowsableSchemas") == 0 || StringUtil.Compare(i, "Browsable Schemas") == 0)
			{
				return "Browsable Schemas";
			}
			else if (StringUtil.Compare(i, "BulkAPIConcurrencyMode") == 0 || StringUtil.Compare(i, "Bulk API Concurrency Mode") == 0)
			{
				// Trace for "BulkAPIConcurrencyMode": every earlier branch's two Compare calls
				// must report nonzero before control reaches here. Here the first test gives 0,
				// and the method returns "Bulk API Concurrency Mode" with no further comparisons.
				return "Bulk API Concurrency Mode";
			}
			else if (StringUtil.Compare(i, "BulkAPIVersion") == 0 || StringUtil.Compare(i, "Bulk API Version") == 0)
			{
				return "Bulk API Version";
			}
			else if (StringUtil.Compare(i, "BulkPollingInterval") == 0 || StringUtil.Compare(i, "Bulk Polling Interval") == 0)
			{
				return "Bulk Polling Interval";
			}
			else if (StringUtil.Compare(i, "BulkQueryTimeout") == 0 || StringUtil.Compare(i, "Bulk Query Timeout") == 0)
			{
				return "Bulk Query Timeout";
			}
			else if (StringUtil.Compare(i, "BulkUploadLimit") == 0 || StringUtil.Compare(i, "Bulk Upload Limit") == 0)
			{
				return "Bulk Upload Limit";
			}
			else if (StringUtil.Compare(i, "CacheConnection") == 0 || StringUtil.Compare(i, "Cache Connection") == 0)
			{
				return "Cache Connection";
			}
			else if (StringUtil.Compare(i, "CacheDriver") == 0 || StringUtil.Compare(i, "Cache Driver") == 0)
			{
				return "Cache Driver";
			}
			else if (StringUtil.Compare(i, "CacheLocation") == 0 || StringUtil.Compare(i, "Cache Location") == 0)
			{
				return "Cache Location";
			}
			else if (StringUtil.Compare(i, "CacheMetadata") == 0 || StringUtil.Compare(i, "Cache Metadata") == 0)
			{
				return "Cache Metadata";
			}
			else if (StringUtil.Compare(i, "CacheProvider") == 0 || StringUtil.Compare(i, "Cache Provider") == 0)
			{
				return "Cache Provider";
			}
			else if (StringUtil.Compare(i, "CacheTolerance") == 0 || StringUtil.Compare(i, "Cache Tolerance") == 0)
			{
				return "Cache Tolerance";
			}
			else if (StringUtil.Compare(i, "CallbackURL") == 0 || StringUtil.Compare(i, "Callback URL") == 0)
			{
				return "Callback URL";
			}
			else if (StringUtil.Compare(i, "ContinueOnAlterException") == 0 || StringUtil.Compare(i, "Continue On Alter Exception") == 0)
			{
				return "Continue On Alter Exception";
			}
			else if (StringUtil.Compare(i, "CredentialsLocation") == 0 || StringUtil.Compare(i, "Credentials Location") == 0)
			{
				return "Credentials Location";
			}
			else if (StringUtil.Compare(i, "DefaultDomain") == 0 || StringUtil.Compare(i, "Default Domain") == 0)
			{
				return "Default Domain";
			}
			else if (StringUtil.Compare(i, "EnableForeignKeyDetection") == 0 || StringUtil.Compare(i, "Enable Foreign Key Detection") == 0)
			{
				// The branches follow the alphabetical order of their compact names, and no
				// spelling appears in more than one branch. Keeping that order when inserting an
				// option makes an accidental duplicate easy to spot. A duplicate would never be
				// reached, because the earlier branch returns first.
				return "Enable Foreign Key Detection";
			}
			else if (StringUtil.Compare(i, "ExposeConceptualEntities") == 0 || StringUtil.Compare(i, "Expose Conceptual Entities") == 0)
			{
				return "Expose Conceptual Entities";
			}
			else if (StringUtil.Compare(i, "FilterScope") == 0 || StringUtil.Compare(i, "Filter Scope") == 0)
			{
				return "Filter Scope";
			}
			else if (StringUtil.Compare(i, "FirewallPassword") == 0 || StringUtil.Compare(i, "Firewall Password") == 0)
			{
				return "Firewall Password";
			}
			else if (StringUtil.Compare(i, "FirewallPort") == 0 || StringUtil.Compare(i, "Firewall Port") == 0)
			{
				return "Firewall Port";
			}
			else if (StringUtil.Compare(i, "FirewallServer") == 0 || StringUtil.Compare(i, "Firewall Server") == 0)
			{
				return "Firewall Server";
			}
			else if (StringUtil.Compare(i, "FirewallType") == 0 || StringUtil.Compare(i, "Firewall Type") == 0)
			{
				return "Firewall Type";
			}
			else if (StringUtil.Compare(i, "FirewallUser") == 0 || StringUtil.Compare(i, "Firewall User") == 0)
			{
				return "Firewall User";
			}
			else if (StringUtil.Compare(i, "IncludeDualTable") == 0 || StringUtil.Compare(i, "Include Dual Table") == 0)
			{
				return "Include Dual Table";
			}
			else if (StringUtil.Compare(i, "IncludeMetadataDescription") == 0 || StringUtil.Compare(i, "Include Metadata Description") == 0)
			{
				return "Include Metadata Description";
			}
			else if (StringUtil.Compare(i, "IncludeReports") == 0 || StringUtil.Compare(i, "Include Reports") == 0)
			{
				return "Include Reports";
			}
			else if (StringUtil.Compare(i, "InitiateOAuth") == 0 || StringUtil.Compare(i, "Initiate OAuth") == 0)
			{
				// "InitiateOAuth" keeps "OAuth" as one unit, giving "Initiate OAuth". The same
				// unit recurs as a prefix in the OAuth branches further down.
				return "Initiate OAuth";
			}
			else if (StringUtil.Compare(i, "LimitKeySize") == 0 || StringUtil.Compare(i, "Limit Key Size") == 0)
			{
				return "Limit Key Size";
			}
			else if (StringUtil.Compare(i, "Location") == 0 || StringUtil.Compare(i, "Location") == 0)
			{
				// An option named by a single word has no separate spaced form, so both Compare
				// calls get the same string. A match here returns "Location", while
				// "CacheLocation" and "CredentialsLocation" have their own branches above with
				// their own results.
				return "Location";
			}
			else if (StringUtil.Compare(i, "Logfile") == 0 || StringUtil.Compare(i, "Logfile") == 0)
			{
				// Capital letters alone do not decide the split. "Logfile" stays one word, while
				// "LogModules" in the next branch becomes "Log Modules". The display form is
				// whatever the branch lists.
				return "Logfile";
			}
			else if (StringUtil.Compare(i, "LoginURL") == 0 || StringUtil.Compare(i, "Login URL") == 0)
			{
				return "Login URL";
			}
			else if (StringUtil.Compare(i, "LogModules") == 0 || StringUtil.Compare(i, "Log Modules") == 0)
			{
				return "Log Modules";
			}
			else if (StringUtil.Compare(i, "MapBigintToVarchar") == 0 || StringUtil.Compare(i, "Map Bigint To Varchar") == 0)
			{
				return "Map Bigint To Varchar";
			}
			else if (StringUtil.Compare(i, "MapToInt") == 0 || StringUtil.Compare(i, "Map To Int") == 0)
			{
				return "Map To Int";
			}
			else if (StringUtil.Compare(i, "MapToLongVarchar") == 0 || StringUtil.Compare(i, "Map To Long Varchar") == 0)
			{
				return "Map To Long Varchar";
			}
			else if (StringUtil.Compare(i, "MapToWVarchar") == 0 || StringUtil.Compare(i, "Map To WVarchar") == 0)
			{
				// "MapToWVarchar" becomes "Map To WVarchar", with "WVarchar" kept together. This
				// is another case where the spaced form cannot be rebuilt from the compact one by
				// splitting at capitals, which is why each pair is spelled out.
				return "Map To WVarchar";
			}
			else if (StringUtil.Compare(i, "MaximumColumnSize") == 0 || StringUtil.Compare(i, "Maximum Column Size") == 0)
			{
				return "Maximum Column Size";
			}
			else if (StringUtil.Compare(i, "MaxLogFileCount") == 0 || StringUtil.Compare(i, "Max Log File Count") == 0)
			{
				return "Max Log File Count";
			}
			else if (StringUtil.Compare(i, "MaxLogFileSize") == 0 || StringUtil.Compare(i, "Max Log File Size") == 0)
			{
				return "Max Log File Size";
			}
			else if (StringUtil.Compare(i, "MaxRows") == 0 || StringUtil.Compare(i, "Max Rows") == 0)
			{
				return "Max Rows";
			}
			else if (StringUtil.Compare(i, "OAuthAccessToken") == 0 || StringUtil.Compare(i, "OAuth Access Token") == 0)
			{
				// "OAuthAccessToken" and "OAuthAccessTokenURL" sit in separate branches with
				// separate results, "OAuth Access Token" and "OAuth Access Token URL". Each input
				// gets the result of whichever branch first reports 0 for it.
				return "OAuth Access Token";
			}
			else if (StringUtil.Compare(i, "OAuthAccessTokenURL") == 0 || StringUtil.Compare(i, "OAuth Access Token URL") == 0)
			{
				return "OAuth Access Token URL";
			}
			else if (StringUtil.Compare(i, "OAuthAuthorizationURL") == 0 || StringUtil.Compare(i, "OAuth Authorization URL") == 0)
			{
				return "OAuth Authorization URL";
			}
			else if (StringUtil.Compare(i, "OAuthClientId") == 0 || StringUtil.Compare(i, "OAuth Client Id") == 0)
			{
				return "OAuth Client Id";
			}
			else if (StringUtil.Compare(i, "OAuthClientSecret") == 0 || StringUtil.Compare(i, "OAuth Client Secret") == 0)
			{
				return "OAuth Client Secret";
			}
			else if (StringUtil.Compare(i, "OAuthExpiresIn") == 0 || StringUtil.Compare(i, "OAuth Expires In") == 0)
			{
				return "OAuth Expires In";
			}
			else if (StringUtil.Compare(i, "OAuthGrantType") == 0 || StringUtil.Compare(i, "OAuth Grant Type") == 0)
			{
				return "OAuth Grant Type";
			}
			else if (StringUtil.Compare(i, "OAuthJWTCert") == 0 || StringUtil.Compare(i, "OAuth JWT Cert") == 0)
			{
				// The JWT certificate options, "OAuthJWTCert" and its Password, Subject and Type
				// variants, each have their own branch. The spaced results differ only in their
				// last word, so the four literals must be kept distinct when edited.
				return "OAuth JWT Cert";
			}
			else if (StringUtil.Compare(i, "OAuthJWTCertPassword") == 0 || StringUtil.Compare(i, "OAuth JWT Cert Password") == 0)
			{
				return "OAuth JWT Cert Password";
			}
			else if (StringUtil.Compare(i, "OAuthJWTCertSubject") == 0 || StringUtil.Compare(i, "OAuth JWT Cert Subject") == 0)
			{
				return "OAuth JWT Cert Subject";
			}
			else if (StringUtil.Compare(i, "OAuthJWTCertType") == 0 || StringUtil.Compare(i, "OAuth JWT Cert Type") == 0)
			{
				return "OAuth JWT Cert Type";
			}
			else if (StringUtil.Compare(i, "OAuthJWTIssuer") == 0 || StringUtil.Compare(i, "OAuth JWT Issuer") == 0)
			{
				return "OAuth JWT Issuer";
			}
			else if (StringUtil.Compare(i, "OAuthJWTSubject") == 0 || StringUtil.Compare(i, "OAuth JWT Subject") == 0)
			{
				return "OAuth JWT Subject";
			}
			else if (StringUtil.Compare(i, "OAuthRefreshToken") == 0 || StringUtil.Compare(i, "OAuth Refresh Token") == 0)
			{
				return "OAuth Refresh Token";
			}
			else if (StringUtil.Compare(i, "OAuthServerURL") == 0 || StringUtil.Compare(i, "OAuth Server URL") == 0)
			{
				return "OAuth Server URL";
			}
			else if (StringUtil.Compare(i, "OAuthSettingsLocation") == 0 || StringUtil.Compare(i, "OAuth Settings Location") == 0)
			{
				return "OAuth Settings Location";
			}
			else if (StringUtil.Compare(i, "OAuthTokenTimestamp") == 0 || StringUtil.Compare(i, "OAuth Token Timestamp") == 0)
			{
				return "OAuth Token Timestamp";
			}
			else if (StringUtil.Compare(i, "OAuthVerifier") == 0 || StringUtil.Compare(i, "OAuth Verifier") == 0)
			{
				return "OAuth Verifier";
			}
			else if (StringUtil.Compare(i, "Offline") == 0 || StringUtil.Compare(i, "Offline") == 0)
			{
				return "Offline";
			}
			else if (StringUtil.Compare(i, "Other") == 0 || StringUtil.Compare(i, "Other") == 0)
			{
				return "Other";
			}
			else if (StringUtil.Compare(i, "Password") == 0 || StringUtil.Compare(i, "Password") == 0)
			{
				return "Password";
			}
			else if (StringUtil.Compare(i, "PKCEVerifier") == 0 || StringUtil.Compare(i, "PKCE Verifier") == 0)
			{
				// "PKCEVerifier" maps to "PKCE Verifier", a branch apart from "OAuthVerifier"
				// above. The two verifier options have different display names even though both
				// end in "Verifier".
				return "PKCE Verifier";
			}
			else if (StringUtil.Compare(i, "ProxyAuthScheme") == 0 || StringUtil.Compare(i, "Proxy Auth Scheme") == 0)
			{
				return "Proxy Auth Scheme";
			}
			else if (StringUtil.Compare(i, "ProxyAutoDetect") == 0 || StringUtil.Compare(i, "Proxy Auto Detect") == 0)
			{
				return "Proxy Auto Detect";
			}
			else if (StringUtil.Compare(i, "ProxyExceptions") == 0 || StringUtil.Compare(i, "Proxy Exceptions") == 0)
			{
				return "Proxy Exceptions";
			}
			else if (StringUtil.Compare(i, "ProxyPassword") == 0 || StringUtil.Compare(i, "Proxy Password") == 0)
			{
				return "Proxy Password";
			}
			else if (StringUtil.Compare(i, "ProxyPort") == 0 || StringUtil.Compare(i, "Proxy Port") == 0)
			{
				return "Proxy Port";
			}
			else if (StringUtil.Compare(i, "ProxyServer") == 0 || StringUtil.Compare(i, "Proxy Server") == 0)
			{
				return "Proxy Server";
			}
			else if (StringUtil.Compare(i, "ProxySSLType") == 0 || StringUtil.Compare(i, "Proxy SSL Type") == 0)
			{
				// "ProxySSLType" becomes "Proxy SSL Type", with the acronym left whole, the same
				// rule as "SSLServerCert" further down.
				return "Proxy SSL Type";
			}
			else if (StringUtil.Compare(i, "ProxyUser") == 0 || StringUtil.Compare(i, "Proxy User") == 0)
			{
				return "Proxy User";
			}
			else if (StringUtil.Compare(i, "PseudoColumns") == 0 || StringUtil.Compare(i, "Pseudo Columns") == 0)
			{
				return "Pseudo Columns";
			}
			else if (StringUtil.Compare(i, "QueryPassthrough") == 0 || StringUtil.Compare(i, "Query Passthrough") == 0)
			{
				return "Query Passthrough";
			}
			else if (StringUtil.Compare(i, "Readonly") == 0 || StringUtil.Compare(i, "Readonly") == 0)
			{
				return "Readonly";
			}
			else if (StringUtil.Compare(i, "RemoveBOMCharacter") == 0 || StringUtil.Compare(i, "Remove BOM Character") == 0)
			{
				return "Remove BOM Character";
			}
			else if (StringUtil.Compare(i, "RemovePrivateChar") == 0 || StringUtil.Compare(i, "Remove Private Char") == 0)
			{
				return "Remove Private Char";
			}
			else if (StringUtil.Compare(i, "ReplaceInvalidUTF8Chars") == 0 || StringUtil.Compare(i, "Replace Invalid UTF8 Chars") == 0)
			{
				// Digits stay attached to their word. "ReplaceInvalidUTF8Chars" maps to "Replace
				// Invalid UTF8 Chars", not to a form with "UTF 8".
				return "Replace Invalid UTF8 Chars";
			}
			else if (StringUtil.Compare(i, "ReportExactPicklistLength") == 0 || StringUtil.Compare(i, "Report Exact Picklist Length") == 0)
			{
				return "Report Exact Picklist Length";
			}
			else if (StringUtil.Compare(i, "RTK") == 0 || StringUtil.Compare(i, "RTK") == 0)
			{
				// This one-word key has no spaced variant. Both tests use the same string, and a
				// match returns it unchanged.
				return "RTK";
			}
			else if (StringUtil.Compare(i, "SecurityToken") == 0 || StringUtil.Compare(i, "Security Token") == 0)
			{
				return "Security Token";
			}
			else if (StringUtil.Compare(i, "ServerSideAggregation") == 0 || StringUtil.Compare(i, "Server Side Aggregation") == 0)
			{
				return "Server Side Aggregation";
			}
			else if (StringUtil.Compare(i, "SessionTimeout") == 0 || StringUtil.Compare(i, "Session Timeout") == 0)
			{
				return "Session Timeout";
			}
			else if (StringUtil.Compare(i, "SkipFormulaFields") == 0 || StringUtil.Compare(i, "Skip Formula Fields") == 0)
			{
				return "Skip Formula Fields";
			}
			else if (StringUtil.Compare(i, "SkipPickListTranslation") == 0 || StringUtil.Compare(i, "Skip Pick List Translation") == 0)
			{
				return "Skip Pick List Translation";
			}
			else if (StringUtil.Compare(i, "SortColumns") == 0 || StringUtil.Compare(i, "Sort Columns") == 0)
			{
				return "Sort Columns";
			}
			else if (StringUtil.Compare(i, "SSLServerCert") == 0 || StringUtil.Compare(i, "SSL Server Cert") == 0)
			{
				return "SSL Server Cert";
			}
			else if (StringUtil.Compare(i, "SSOExchangeUrl") == 0 || StringUtil.Compare(i, "SSO Exchange Url") == 0)
			{
				// "SSOExchangeUrl" ends in "Url" while "SSOLoginURL" in the next branch ends in
				// "URL". Each result keeps its own branch's casing, so display names are not made
				// uniform.
				return "SSO Exchange Url";
			}
			else if (StringUtil.Compare(i, "SSOLoginURL") == 0 || StringUtil.Compare(i, "SSO Login URL") == 0)
			{
				return "SSO Login URL";
			}
			else if (StringUtil.Compare(i, "SSOProperties") == 0 || StringUtil.Compare(i, "SSO Properties") == 0)
			{
				return "SSO Properties";
			}
			else if (StringUtil.Compare(i, "Tables") == 0 || StringUtil.Compare(i, "Tables") == 0)
			{
				return "Tables";
			}
			else if (StringUtil.Compare(i, "Timeout") == 0 || StringUtil.Compare(i, "Timeout") == 0)
			{
				return "Timeout";
			}
			else if (StringUtil.Compare(i, "TranslatePickListFields") == 0 || StringUtil.Compare(i, "Translate Pick List Fields") == 0)
			{
				return "Translate Pick List Fields";
			}
			else if (StringUtil.Compare(i, "UpperCaseIdentifiers") == 0 || StringUtil.Compare(i, "Upper Case Identifiers") == 0)
			{
				return "Upper Case Identifiers";
			}
			else if (StringUtil.Compare(i, "UseBulkAPI") == 0 || StringUtil.Compare(i, "Use Bulk API") == 0)
			{
				// "UseBulkAPI" maps to "Use Bulk API", matching the "Bulk API" wording of the bulk
				// options near the top of the chain.
				return "Use Bulk API";
			}
			else if (StringUtil.Compare(i, "UseDisplayNames") == 0 || StringUtil.Compare(i, "Use Display Names") == 0)
			{
				return "Use Display Names";
			}
			else if (StringUtil.Compare(i, "User") == 0 || StringUtil.Compare(i, "User") == 0)
			{
				// "User" is a single-word option. "UserDefinedViews" is tested in the next branch
				// and gets "User Defined Views", so the shorter key has its own result.
				return "User";
			}
			else if (StringUtil.Compare(i, "UserDefinedViews") == 0 || StringUtil.Compare(i, "User Defined Views") == 0)
			{
				return "User Defined Views";
			}
			else if (StringUtil.Compare(i, "UseSandbox") == 0 || StringUtil.Compare(i, "Use Sandbox") == 0)
			{
				return "Use Sandbox";
			}
			else if (StringUtil.Compare(i, "UseToolingAPI") == 0 || StringUtil.Compare(i, "Use Tooling API") == 0)
			{
				return "Use Tooling API";
			}
			else if (StringUtil.Compare(i, "Verbosity") == 0 || StringUtil.Compare(i, "Verbosity") == 0)
			{
				return "Verbosity";
			}
			else if (StringUtil.Compare(i, "Views") == 0 || StringUtil.Compare(i, "Views") == 0)
			{
				return "Views";
			}
			else if (StringUtil.Compare(i, "WaitForBulkResults") == 0 || StringUtil.Compare(i, "Wait For Bulk Results") == 0)
			{
				return "Wait For Bulk Results";
			}
			else
			{
				// A name that no branch matched ends here and gets the empty string, not the input
				// and not an exception. No branch returns "", so this result always means the name
				// is absent from the table.
				return "";
			}
		}
	}
}
