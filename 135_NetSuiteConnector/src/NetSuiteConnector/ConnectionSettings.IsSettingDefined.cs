/*
 * Reports whether a string names one of the connection settings this connector recognizes, by
 * comparing it with a fixed list of setting names through TextCompare.Compare. Most names appear
 * in two forms, a compact form such as AccountId and a spaced display form such as Account Id, so
 * either spelling is accepted. The checks run top to bottom, and the first comparison that returns
 * zero ends the method with true. If none does, the method returns false. The method reads no
 * fields and changes no state, so its answer depends only on the argument and on how
 * TextCompare.Compare judges two strings equal.
 */
using System;
using System.Runtime.CompilerServices;

namespace NetSuiteConnector {
 internal sealed partial class ConnectionSettings : ConnectionSettingsBase {
  /// <summary>
  /// Overrides the base class member, so callers holding a ConnectionSettingsBase reach this list.
  /// The result is the logical OR of every row below: a row either returns true or lets control
  /// fall to the next row. Reordering rows therefore never changes the answer, only how many
  /// comparisons run before a match. A name near the end, such as WebServiceHost, costs up to two
  /// comparisons for every earlier row before it is found. A setting added elsewhere in the class
  /// is reported as undefined here until it gets its own row.
  /// </summary>
  public override bool IsSettingDefined(string n) {
   // Each row tests the argument against two strings with ||, so the spaced form is compared only
   // when the compact form did not match. For example, passing Account Id fails the first
   // comparison, passes the second and returns true.
   if(TextCompare.Compare(n, "AccountId") == 0 || TextCompare.Compare(n, "Account Id") == 0) { return true; }
   // The spaced form splits the compound words into Suite Analytics Connect, so a spaced spelling
   // is accepted only when TextCompare.Compare equates it with that exact split.
   if(TextCompare.Compare(n, "AccountSupportsSuiteAnalyticsConnect") == 0 || TextCompare.Compare(n, "Account Supports Suite Analytics Connect") == 0) { return true; }
   if(TextCompare.Compare(n, "AggregateColumnMode") == 0 || TextCompare.Compare(n, "Aggregate Column Mode") == 0) { return true; }
   if(TextCompare.Compare(n, "ApplicationId") == 0 || TextCompare.Compare(n, "Application Id") == 0) { return true; }
   if(TextCompare.Compare(n, "AuthKey") == 0 || TextCompare.Compare(n, "Auth Key") == 0) { return true; }
   if(TextCompare.Compare(n, "AuthScheme") == 0 || TextCompare.Compare(n, "Auth Scheme") == 0) { return true; }
   if(TextCompare.Compare(n, "AuthToken") == 0 || TextCompare.Compare(n, "Auth Token") == 0) { return true; }
   if(TextCompare.Compare(n, "AutoCache") == 0 || TextCompare.Compare(n, "Auto Cache") == 0) { return true; }
   if(TextCompare.Compare(n, "BrowsableSchemas") == 0 || TextCompare.Compare(n, "Browsable Schemas") == 0) { return true; }
   if(TextCompare.Compare(n, "CacheConnection") == 0 || TextCompare.Compare(n, "Cache Connection") == 0) { return true; }
   if(TextCompare.Compare(n, "CacheDriver") == 0 || TextCompare.Compare(n, "Cache Driver") == 0) { return true; }
   if(TextCompare.Compare(n, "CacheLocation") == 0 || TextCompare.Compare(n, "Cache Location") == 0) { return true; }
   if(TextCompare.Compare(n, "CacheMetadata") == 0 || TextCompare.Compare(n, "Cache Metadata") == 0) { return true; }
   if(TextCompare.Compare(n, "CacheProvider") == 0 || TextCompare.Compare(n, "Cache Provider") == 0) { return true; }
   if(TextCompare.Compare(n, "CacheTolerance") == 0 || TextCompare.Compare(n, "Cache Tolerance") == 0) { return true; }
   // The spaced forms keep acronyms whole: URL here, and JWT, SSL and WVarchar further down.
   // Callback URL matches, but a spelling that splits the acronym has no row of its own.
   if(TextCompare.Compare(n, "CallbackURL") == 0 || TextCompare.Compare(n, "Callback URL") == 0) { return true; }
   if(TextCompare.Compare(n, "CustomFieldPermissions") == 0 || TextCompare.Compare(n, "Custom Field Permissions") == 0) { return true; }
   if(TextCompare.Compare(n, "DefaultDomain") == 0 || TextCompare.Compare(n, "Default Domain") == 0) { return true; }
   if(TextCompare.Compare(n, "EnableForeignKeyDetection") == 0 || TextCompare.Compare(n, "Enable Foreign Key Detection") == 0) { return true; }
   // The Firewall and Proxy groups each list their own Password, Port, Server and User names. A
   // bare Password or User is matched by the separate rows further down, not by these.
   if(TextCompare.Compare(n, "FirewallPassword") == 0 || TextCompare.Compare(n, "Firewall Password") == 0) { return true; }
   if(TextCompare.Compare(n, "FirewallPort") == 0 || TextCompare.Compare(n, "Firewall Port") == 0) { return true; }
   if(TextCompare.Compare(n, "FirewallServer") == 0 || TextCompare.Compare(n, "Firewall Server") == 0) { return true; }
   if(TextCompare.Compare(n, "FirewallType") == 0 || TextCompare.Compare(n, "Firewall Type") == 0) { return true; }
   if(TextCompare.Compare(n, "FirewallUser") == 0 || TextCompare.Compare(n, "Firewall User") == 0) { return true; }
   if(TextCompare.Compare(n, "IncludeChildTables") == 0 || TextCompare.Compare(n, "Include Child Tables") == 0) { return true; }
   if(TextCompare.Compare(n, "IncludeCustomFieldColumns") == 0 || TextCompare.Compare(n, "Include Custom Field Columns") == 0) { return true; }
   if(TextCompare.Compare(n, "IncludeCustomListTables") == 0 || TextCompare.Compare(n, "Include Custom List Tables") == 0) { return true; }
   if(TextCompare.Compare(n, "IncludeCustomRecordTables") == 0 || TextCompare.Compare(n, "Include Custom Record Tables") == 0) { return true; }
   if(TextCompare.Compare(n, "IncludeDualTable") == 0 || TextCompare.Compare(n, "Include Dual Table") == 0) { return true; }
   if(TextCompare.Compare(n, "IncludeLongTextColumns") == 0 || TextCompare.Compare(n, "Include Long Text Columns") == 0) { return true; }
   if(TextCompare.Compare(n, "IncludeReferenceColumns") == 0 || TextCompare.Compare(n, "Include Reference Columns") == 0) { return true; }
   if(TextCompare.Compare(n, "InitiateOAuth") == 0 || TextCompare.Compare(n, "Initiate OAuth") == 0) { return true; }
   if(TextCompare.Compare(n, "JWTScope") == 0 || TextCompare.Compare(n, "JWT Scope") == 0) { return true; }
   if(TextCompare.Compare(n, "LimitKeySize") == 0 || TextCompare.Compare(n, "Limit Key Size") == 0) { return true; }
   // When a name is a single word, both operands of the row are the same string. The second
   // comparison can only give the same result as the first, so the row accepts just that one
   // spelling. Offline, Password, Schema, Timeout and the other one-word names follow this
   // pattern.
   if(TextCompare.Compare(n, "Location") == 0 || TextCompare.Compare(n, "Location") == 0) { return true; }
   // Logfile has no spaced variant such as Log File. Pagesize and Readonly below are written the
   // same way, so only their joined spelling is listed.
   if(TextCompare.Compare(n, "Logfile") == 0 || TextCompare.Compare(n, "Logfile") == 0) { return true; }
   if(TextCompare.Compare(n, "LogModules") == 0 || TextCompare.Compare(n, "Log Modules") == 0) { return true; }
   // The spaced form keeps Bigint as one word, Map Bigint To Varchar, rather than splitting it
   // further.
   if(TextCompare.Compare(n, "MapBigintToVarchar") == 0 || TextCompare.Compare(n, "Map Bigint To Varchar") == 0) { return true; }
   if(TextCompare.Compare(n, "MapToInt") == 0 || TextCompare.Compare(n, "Map To Int") == 0) { return true; }
   if(TextCompare.Compare(n, "MapToLongVarchar") == 0 || TextCompare.Compare(n, "Map To Long Varchar") == 0) { return true; }
   if(TextCompare.Compare(n, "MapToWVarchar") == 0 || TextCompare.Compare(n, "Map To WVarchar") == 0) { return true; }
   if(TextCompare.Compare(n, "MaximumColumnSize") == 0 || TextCompare.Compare(n, "Maximum Column Size") == 0) { return true; }
   if(TextCompare.Compare(n, "MaximumConcurrentSessions") == 0 || TextCompare.Compare(n, "Maximum Concurrent Sessions") == 0) { return true; }
   if(TextCompare.Compare(n, "MaxLogFileCount") == 0 || TextCompare.Compare(n, "Max Log File Count") == 0) { return true; }
   if(TextCompare.Compare(n, "MaxLogFileSize") == 0 || TextCompare.Compare(n, "Max Log File Size") == 0) { return true; }
   if(TextCompare.Compare(n, "MaxRows") == 0 || TextCompare.Compare(n, "Max Rows") == 0) { return true; }
   // The Netsuite names keep that casing in both forms. Whether a caller's NetSuite spelling
   // matches depends on how TextCompare.Compare treats letter case.
   if(TextCompare.Compare(n, "NetsuiteDateFormat") == 0 || TextCompare.Compare(n, "Netsuite Date Format") == 0) { return true; }
   if(TextCompare.Compare(n, "NetsuiteLongDateFormat") == 0 || TextCompare.Compare(n, "Netsuite Long Date Format") == 0) { return true; }
   if(TextCompare.Compare(n, "NetsuiteMetadataFolder") == 0 || TextCompare.Compare(n, "Netsuite Metadata Folder") == 0) { return true; }
   // In the OAuth rows the spaced forms keep OAuth as one word, so OAuth Access Token is listed
   // but a spelling such as O Auth Access Token is not.
   if(TextCompare.Compare(n, "OAuthAccessToken") == 0 || TextCompare.Compare(n, "OAuth Access Token") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthAccessTokenSecret") == 0 || TextCompare.Compare(n, "OAuth Access Token Secret") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthClientId") == 0 || TextCompare.Compare(n, "OAuth Client Id") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthClientSecret") == 0 || TextCompare.Compare(n, "OAuth Client Secret") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthExpiresIn") == 0 || TextCompare.Compare(n, "OAuth Expires In") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthJWTCert") == 0 || TextCompare.Compare(n, "OAuth JWT Cert") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthJWTCertPassword") == 0 || TextCompare.Compare(n, "OAuth JWT Cert Password") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthJWTCertSubject") == 0 || TextCompare.Compare(n, "OAuth JWT Cert Subject") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthJWTCertType") == 0 || TextCompare.Compare(n, "OAuth JWT Cert Type") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthJWTEncryption") == 0 || TextCompare.Compare(n, "OAuth JWT Encryption") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthJWTEncryptionKey") == 0 || TextCompare.Compare(n, "OAuth JWT Encryption Key") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthJWTHeaders") == 0 || TextCompare.Compare(n, "OAuth JWT Headers") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthJWTIssuer") == 0 || TextCompare.Compare(n, "OAuth JWT Issuer") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthJWTValidityTime") == 0 || TextCompare.Compare(n, "OAuth JWT Validity Time") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthRefreshToken") == 0 || TextCompare.Compare(n, "OAuth Refresh Token") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthSettingsLocation") == 0 || TextCompare.Compare(n, "OAuth Settings Location") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthTokenTimestamp") == 0 || TextCompare.Compare(n, "OAuth Token Timestamp") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthVerifier") == 0 || TextCompare.Compare(n, "OAuth Verifier") == 0) { return true; }
   if(TextCompare.Compare(n, "OAuthVersion") == 0 || TextCompare.Compare(n, "OAuth Version") == 0) { return true; }
   if(TextCompare.Compare(n, "Offline") == 0 || TextCompare.Compare(n, "Offline") == 0) { return true; }
   if(TextCompare.Compare(n, "Other") == 0 || TextCompare.Compare(n, "Other") == 0) { return true; }
   if(TextCompare.Compare(n, "Pagesize") == 0 || TextCompare.Compare(n, "Pagesize") == 0) { return true; }
   if(TextCompare.Compare(n, "Password") == 0 || TextCompare.Compare(n, "Password") == 0) { return true; }
   if(TextCompare.Compare(n, "ProxyAuthScheme") == 0 || TextCompare.Compare(n, "Proxy Auth Scheme") == 0) { return true; }
   if(TextCompare.Compare(n, "ProxyAutoDetect") == 0 || TextCompare.Compare(n, "Proxy Auto Detect") == 0) { return true; }
   if(TextCompare.Compare(n, "ProxyExceptions") == 0 || TextCompare.Compare(n, "Proxy Exceptions") == 0) { return true; }
   if(TextCompare.Compare(n, "ProxyPassword") == 0 || TextCompare.Compare(n, "Proxy Password") == 0) { return true; }
   if(TextCompare.Compare(n, "ProxyPort") == 0 || TextCompare.Compare(n, "Proxy Port") == 0) { return true; }
   if(TextCompare.Compare(n, "ProxyServer") == 0 || TextCompare.Compare(n, "Proxy Server") == 0) { return true; }
   if(TextCompare.Compare(n, "ProxySSLType") == 0 || TextCompare.Compare(n, "Proxy SSL Type") == 0) { return true; }
   if(TextCompare.Compare(n, "ProxyUser") == 0 || TextCompare.Compare(n, "Proxy User") == 0) { return true; }
   if(TextCompare.Compare(n, "PseudoColumns") == 0 || TextCompare.Compare(n, "Pseudo Columns") == 0) { return true; }
   if(TextCompare.Compare(n, "Readonly") == 0 || TextCompare.Compare(n, "Readonly") == 0) { return true; }
   if(TextCompare.Compare(n, "ReportDoublesAsDecimal") == 0 || TextCompare.Compare(n, "Report Doubles As Decimal") == 0) { return true; }
   if(TextCompare.Compare(n, "RequestMemorizedTransactions") == 0 || TextCompare.Compare(n, "Request Memorized Transactions") == 0) { return true; }
   if(TextCompare.Compare(n, "RoleId") == 0 || TextCompare.Compare(n, "Role Id") == 0) { return true; }
   if(TextCompare.Compare(n, "RowScanDepth") == 0 || TextCompare.Compare(n, "Row Scan Depth") == 0) { return true; }
   // RTK is listed only in that form, like the other names with no spaced variant.
   if(TextCompare.Compare(n, "RTK") == 0 || TextCompare.Compare(n, "RTK") == 0) { return true; }
   if(TextCompare.Compare(n, "Schema") == 0 || TextCompare.Compare(n, "Schema") == 0) { return true; }
   if(TextCompare.Compare(n, "Scope") == 0 || TextCompare.Compare(n, "Scope") == 0) { return true; }
   if(TextCompare.Compare(n, "SSLServerCert") == 0 || TextCompare.Compare(n, "SSL Server Cert") == 0) { return true; }
   // The three SuiteQL rows split the prefix into Suite QL in their spaced forms, so Suite QL Date
   // Format is the listed spaced spelling of SuiteQLDateFormat.
   if(TextCompare.Compare(n, "SuiteQLDateFormat") == 0 || TextCompare.Compare(n, "Suite QL Date Format") == 0) { return true; }
   if(TextCompare.Compare(n, "SuiteQLDatetimeFormat") == 0 || TextCompare.Compare(n, "Suite QL Datetime Format") == 0) { return true; }
   if(TextCompare.Compare(n, "SuiteQLDatetimeFormula") == 0 || TextCompare.Compare(n, "Suite QL Datetime Formula") == 0) { return true; }
   if(TextCompare.Compare(n, "Tables") == 0 || TextCompare.Compare(n, "Tables") == 0) { return true; }
   if(TextCompare.Compare(n, "Timeout") == 0 || TextCompare.Compare(n, "Timeout") == 0) { return true; }
   if(TextCompare.Compare(n, "UpperCaseIdentifiers") == 0 || TextCompare.Compare(n, "Upper Case Identifiers") == 0) { return true; }
   if(TextCompare.Compare(n, "UseAsyncServices") == 0 || TextCompare.Compare(n, "Use Async Services") == 0) { return true; }
   if(TextCompare.Compare(n, "UseInternalNamesForCustomizations") == 0 || TextCompare.Compare(n, "Use Internal Names For Customizations") == 0) { return true; }
   // User sits before UserDefinedViews and UserTimezoneOffset. Every row can only return true, so
   // their order cannot let one of them hide another.
   if(TextCompare.Compare(n, "User") == 0 || TextCompare.Compare(n, "User") == 0) { return true; }
   if(TextCompare.Compare(n, "UserDefinedViews") == 0 || TextCompare.Compare(n, "User Defined Views") == 0) { return true; }
   if(TextCompare.Compare(n, "UserTimezoneOffset") == 0 || TextCompare.Compare(n, "User Timezone Offset") == 0) { return true; }
   if(TextCompare.Compare(n, "UseSimpleNames") == 0 || TextCompare.Compare(n, "Use Simple Names") == 0) { return true; }
   if(TextCompare.Compare(n, "UseUpserts") == 0 || TextCompare.Compare(n, "Use Upserts") == 0) { return true; }
   if(TextCompare.Compare(n, "Verbosity") == 0 || TextCompare.Compare(n, "Verbosity") == 0) { return true; }
   if(TextCompare.Compare(n, "Version") == 0 || TextCompare.Compare(n, "Version") == 0) { return true; }
   if(TextCompare.Compare(n, "Views") == 0 || TextCompare.Compare(n, "Views") == 0) { return true; }
   if(TextCompare.Compare(n, "WebServiceHost") == 0 || TextCompare.Compare(n, "Web Service Host") == 0) { return true; }
   // Reached only when no row above matched. Any name absent from the list yields false, including
   // a misspelled or partly spaced one that TextCompare.Compare does not equate with a listed
   // form.
   return false;
  }
 }
}
