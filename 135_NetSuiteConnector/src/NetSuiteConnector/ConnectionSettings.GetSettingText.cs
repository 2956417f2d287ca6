/*
 * Turns a connection setting's name into the spaced, human-readable text shown for it. The name
 * may be given in compact form, such as AuthScheme, or already spaced, such as Auth Scheme. The
 * single method walks a fixed chain of 107 checks in order and stops at the first one where
 * NameComparer reports a match. That entry's display text is returned, and any name that matches
 * no entry gives an empty string. The method keeps no state and depends only on NameComparer, so
 * it can be called at any time and in any order with the other members of the partial class.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.ComponentModel;
using System.Windows.Forms;

namespace NetSuiteConnector
{
    internal sealed partial class ConnectionSettings : ConnectionSettingsBase
    {
        /// <summary>
        /// Each branch accepts two spellings of one setting, the compact name and the spaced text,
        /// and returns the spaced text. Passing a result back in returns the same text: for
        /// example, AccountId gives Account Id, and Account Id gives Account Id again. A match
        /// means NameComparer.Compare returned zero, so whether letter case matters is decided by
        /// that comparer, not by this method.
        /// </summary>
        public override string GetSettingText(string name) { 
            // The compact name is tested first and the spaced form second. The || operator skips
            // the second Compare call when the first already matched, so a compact input costs one
            // call at this branch and a spaced input costs two.
            if (NameComparer.Compare(name, "AccountId") == 0 || NameComparer.Compare(name, "Account Id") == 0) 
                return "Account Id";
            // The display text for a long name is not derived by any rule at run time. Both
            // spellings are literal strings, so a typo in either one stops that spelling from
            // being recognised without any error.
            if (NameComparer.Compare(name, "AccountSupportsSuiteAnalyticsConnect") == 0 || NameComparer.Compare(name, "Account Supports Suite Analytics Connect") == 0) 
                return "Account Supports Suite Analytics Connect";
            if (NameComparer.Compare(name, "AggregateColumnMode") == 0 || NameComparer.Compare(name, "Aggregate Column Mode") == 0) 
                return "Aggregate Column Mode";
            if (NameComparer.Compare(name, "ApplicationId") == 0 || NameComparer.Compare(name, "Application Id") == 0) 
                return "Application Id";
            if (NameComparer.Compare(name, "AuthKey") == 0 || NameComparer.Compare(name, "Auth Key") == 0) 
                return "Auth Key";
            if (NameComparer.Compare(name, "AuthScheme") == 0 || NameComparer.Compare(name, "Auth Scheme") == 0) 
                return "Auth Scheme";
            if (NameComparer.Compare(name, "AuthToken") == 0 || NameComparer.Compare(name, "Auth Token") == 0) 
                return "Auth Token";
            if (NameComparer.Compare(name, "AutoCache") == 0 || NameComparer.Compare(name, "Auto Cache") == 0) 
                return "Auto Cache";
            if (NameComparer.Compare(name, "BrowsableSchemas") == 0 || NameComparer.Compare(name, "Browsable Schemas") == 0) 
                return "Browsable Schemas";
            if (NameComparer.Compare(name, "CacheConnection") == 0 || NameComparer.Compare(name, "Cache Connection") == 0) 
                return "Cache Connection";
            if (NameComparer.Compare(name, "CacheDriver") == 0 || NameComparer.Compare(name, "Cache Driver") == 0) 
                return "Cache Driver";
            if (NameComparer.Compare(name, "CacheLocation") == 0 || NameComparer.Compare(name, "Cache Location") == 0) 
                return "Cache Location";
            if (NameComparer.Compare(name, "CacheMetadata") == 0 || NameComparer.Compare(name, "Cache Metadata") == 0) 
                return "Cache Metadata";
            if (NameComparer.Compare(name, "CacheProvider") == 0 || NameComparer.Compare(name, "Cache Provider") == 0) 
                return "Cache Provider";
            if (NameComparer.Compare(name, "CacheTolerance") == 0 || NameComparer.Compare(name, "Cache Tolerance") == 0) 
                return "Cache Tolerance";
            // The acronym stays together as one word. CallbackURL becomes Callback URL, not one
            // letter per word, so the spaced form here cannot be rebuilt by splitting on every
            // capital letter. Any new entry needs both spellings written out by hand.
            if (NameComparer.Compare(name, "CallbackURL") == 0 || NameComparer.Compare(name, "Callback URL") == 0) 
                return "Callback URL";
            if (NameComparer.Compare(name, "CustomFieldPermissions") == 0 || NameComparer.Compare(name, "Custom Field Permissions") == 0) 
                return "Custom Field Permissions";
            if (NameComparer.Compare(name, "DefaultDomain") == 0 || NameComparer.Compare(name, "Default Domain") == 0) 
                return "Default Domain";
            if (NameComparer.Compare(name, "EnableForeignKeyDetection") == 0 || NameComparer.Compare(name, "Enable Foreign Key Detection") == 0) 
                return "Enable Foreign Key Detection";
            if (NameComparer.Compare(name, "FirewallPassword") == 0 || NameComparer.Compare(name, "Firewall Password") == 0) 
                return "Firewall Password";
            if (NameComparer.Compare(name, "FirewallPort") == 0 || NameComparer.Compare(name, "Firewall Port") == 0) 
                return "Firewall Port";
            if (NameComparer.Compare(name, "FirewallServer") == 0 || NameComparer.Compare(name, "Firewall Server") == 0) 
                return "Firewall Server";
            if (NameComparer.Compare(name, "FirewallType") == 0 || NameComparer.Compare(name, "Firewall Type") == 0) 
                return "Firewall Type";
            if (NameComparer.Compare(name, "FirewallUser") == 0 || NameComparer.Compare(name, "Firewall User") == 0) 
                return "Firewall User";
            if (NameComparer.Compare(name, "IncludeChildTables") == 0 || NameComparer.Compare(name, "Include Child Tables") == 0) 
                return "Include Child Tables";
            if (NameComparer.Compare(name, "IncludeCustomFieldColumns") == 0 || NameComparer.Compare(name, "Include Custom Field Columns") == 0) 
                return "Include Custom Field Columns";
            if (NameComparer.Compare(name, "IncludeCustomListTables") == 0 || NameComparer.Compare(name, "Include Custom List Tables") == 0) 
                return "Include Custom List Tables";
            if (NameComparer.Compare(name, "IncludeCustomRecordTables") == 0 || NameComparer.Compare(name, "Include Custom Record Tables") == 0) 
                return "Include Custom Record Tables";
            if (NameComparer.Compare(name, "IncludeDualTable") == 0 || NameComparer.Compare(name, "Include Dual Table") == 0) 
                return "Include Dual Table";
            if (NameComparer.Compare(name, "IncludeLongTextColumns") == 0 || NameComparer.Compare(name, "Include Long Text Columns") == 0) 
                return "Include Long Text Columns";
            if (NameComparer.Compare(name, "IncludeReferenceColumns") == 0 || NameComparer.Compare(name, "Include Reference Columns") == 0) 
                return "Include Reference Columns";
            // OAuth keeps its internal capital as one word. InitiateOAuth maps to Initiate OAuth,
            // and every OAuth setting below follows the same pattern.
            if (NameComparer.Compare(name, "InitiateOAuth") == 0 || NameComparer.Compare(name, "Initiate OAuth") == 0) 
                return "Initiate OAuth";
            // JWTScope and OAuthJWTScope-style names treat JWT as one word. Here JWT Scope is
            // returned, separate from the plain Scope entry further down.
            if (NameComparer.Compare(name, "JWTScope") == 0 || NameComparer.Compare(name, "JWT Scope") == 0) 
                return "JWT Scope";
            if (NameComparer.Compare(name, "LimitKeySize") == 0 || NameComparer.Compare(name, "Limit Key Size") == 0) 
                return "Limit Key Size";
            // For a one-word name the compact and spaced spellings are the same string, so both
            // Compare calls test the same text. The returned text equals the input name as written
            // in the source.
            if (NameComparer.Compare(name, "Location") == 0 || NameComparer.Compare(name, "Location") == 0) 
                return "Location";
            // Logfile is kept as one word in its display text, unlike Max Log File Count and Max
            // Log File Size below. Log File is not one of this entry's spellings, so it goes on
            // down the chain and, matching nothing, returns an empty string.
            if (NameComparer.Compare(name, "Logfile") == 0 || NameComparer.Compare(name, "Logfile") == 0) 
                return "Logfile";
            if (NameComparer.Compare(name, "LogModules") == 0 || NameComparer.Compare(name, "Log Modules") == 0) 
                return "Log Modules";
            if (NameComparer.Compare(name, "MapBigintToVarchar") == 0 || NameComparer.Compare(name, "Map Bigint To Varchar") == 0) 
                return "Map Bigint To Varchar";
            if (NameComparer.Compare(name, "MapToInt") == 0 || NameComparer.Compare(name, "Map To Int") == 0) 
                return "Map To Int";
            if (NameComparer.Compare(name, "MapToLongVarchar") == 0 || NameComparer.Compare(name, "Map To Long Varchar") == 0) 
                return "Map To Long Varchar";
            // MapToWVarchar splits as Map To WVarchar. The W stays attached to Varchar, so the
            // display text does not come from breaking at each capital letter.
            if (NameComparer.Compare(name, "MapToWVarchar") == 0 || NameComparer.Compare(name, "Map To WVarchar") == 0) 
                return "Map To WVarchar";
            if (NameComparer.Compare(name, "MaximumColumnSize") == 0 || NameComparer.Compare(name, "Maximum Column Size") == 0) 
                return "Maximum Column Size";
            if (NameComparer.Compare(name, "MaximumConcurrentSessions") == 0 || NameComparer.Compare(name, "Maximum Concurrent Sessions") == 0) 
                return "Maximum Concurrent Sessions";
            if (NameComparer.Compare(name, "MaxLogFileCount") == 0 || NameComparer.Compare(name, "Max Log File Count") == 0) 
                return "Max Log File Count";
            // The entries run in alphabetical order of the compact name, ignoring case.
            // MapToWVarchar, MaximumColumnSize, MaximumConcurrentSessions, MaxLogFileCount and
            // MaxLogFileSize sort that way once lower and upper case are treated alike. The result
            // depends only on which branch matches, not on its position, unless the comparer
            // counts two listed names as equal. Position mainly decides how many comparisons run
            // before a match.
            if (NameComparer.Compare(name, "MaxLogFileSize") == 0 || NameComparer.Compare(name, "Max Log File Size") == 0) 
                return "Max Log File Size";
            if (NameComparer.Compare(name, "MaxRows") == 0 || NameComparer.Compare(name, "Max Rows") == 0) 
                return "Max Rows";
            if (NameComparer.Compare(name, "NetsuiteDateFormat") == 0 || NameComparer.Compare(name, "Netsuite Date Format") == 0) 
                return "Netsuite Date Format";
            if (NameComparer.Compare(name, "NetsuiteLongDateFormat") == 0 || NameComparer.Compare(name, "Netsuite Long Date Format") == 0) 
                return "Netsuite Long Date Format";
            if (NameComparer.Compare(name, "NetsuiteMetadataFolder") == 0 || NameComparer.Compare(name, "Netsuite Metadata Folder") == 0) 
                return "Netsuite Metadata Folder";
            if (NameComparer.Compare(name, "OAuthAccessToken") == 0 || NameComparer.Compare(name, "OAuth Access Token") == 0) 
                return "OAuth Access Token";
            if (NameComparer.Compare(name, "OAuthAccessTokenSecret") == 0 || NameComparer.Compare(name, "OAuth Access Token Secret") == 0) 
                return "OAuth Access Token Secret";
            if (NameComparer.Compare(name, "OAuthClientId") == 0 || NameComparer.Compare(name, "OAuth Client Id") == 0) 
                return "OAuth Client Id";
            if (NameComparer.Compare(name, "OAuthClientSecret") == 0 || NameComparer.Compare(name, "OAuth Client Secret") == 0) 
                return "OAuth Client Secret";
            if (NameComparer.Compare(name, "OAuthExpiresIn") == 0 || NameComparer.Compare(name, "OAuth Expires In") == 0) 
                return "OAuth Expires In";
            // The OAuth JWT Cert family shares its leading words, and each branch compares whole
            // names. OAuthJWTCert, OAuthJWTCertPassword, OAuthJWTCertSubject and OAuthJWTCertType
            // each return their own text, with the shorter name tested first.
            if (NameComparer.Compare(name, "OAuthJWTCert") == 0 || NameComparer.Compare(name, "OAuth JWT Cert") == 0) 
                return "OAuth JWT Cert";
            if (NameComparer.Compare(name, "OAuthJWTCertPassword") == 0 || NameComparer.Compare(name, "OAuth JWT Cert Password") == 0) 
                return "OAuth JWT Cert Password";
            if (NameComparer.Compare(name, "OAuthJWTCertSubject") == 0 || NameComparer.Compare(name, "OAuth JWT Cert Subject") == 0) 
                return "OAuth JWT Cert Subject";
            if (NameComparer.Compare(name, "OAuthJWTCertType") == 0 || NameComparer.Compare(name, "OAuth JWT Cert Type") == 0) 
                return "OAuth JWT Cert Type";
            if (NameComparer.Compare(name, "OAuthJWTEncryption") == 0 || NameComparer.Compare(name, "OAuth JWT Encryption") == 0) 
                return "OAuth JWT Encryption";
            if (NameComparer.Compare(name, "OAuthJWTEncryptionKey") == 0 || NameComparer.Compare(name, "OAuth JWT Encryption Key") == 0) 
                return "OAuth JWT Encryption Key";
            if (NameComparer.Compare(name, "OAuthJWTHeaders") == 0 || NameComparer.Compare(name, "OAuth JWT Headers") == 0) 
                return "OAuth JWT Headers";
            if (NameComparer.Compare(name, "OAuthJWTIssuer") == 0 || NameComparer.Compare(name, "OAuth JWT Issuer") == 0) 
                return "OAuth JWT Issuer";
            if (NameComparer.Compare(name, "OAuthJWTValidityTime") == 0 || NameComparer.Compare(name, "OAuth JWT Validity Time") == 0) 
                return "OAuth JWT Validity Time";
            if (NameComparer.Compare(name, "OAuthRefreshToken") == 0 || NameComparer.Compare(name, "OAuth Refresh Token") == 0) 
                return "OAuth Refresh Token";
            if (NameComparer.Compare(name, "OAuthSettingsLocation") == 0 || NameComparer.Compare(name, "OAuth Settings Location") == 0) 
                return "OAuth Settings Location";
            // Timestamp is treated as one word in the display text, giving OAuth Token Timestamp
            // rather than a form with Time Stamp split apart.
            if (NameComparer.Compare(name, "OAuthTokenTimestamp") == 0 || NameComparer.Compare(name, "OAuth Token Timestamp") == 0) 
                return "OAuth Token Timestamp";
            if (NameComparer.Compare(name, "OAuthVerifier") == 0 || NameComparer.Compare(name, "OAuth Verifier") == 0) 
                return "OAuth Verifier";
            if (NameComparer.Compare(name, "OAuthVersion") == 0 || NameComparer.Compare(name, "OAuth Version") == 0) 
                return "OAuth Version";
            // From here, several one-word settings (Offline, Other, Pagesize, Password) again use
            // the same text for both spellings, so only the first Compare call of each pair can
            // ever succeed.
            if (NameComparer.Compare(name, "Offline") == 0 || NameComparer.Compare(name, "Offline") == 0) 
                return "Offline";
            if (NameComparer.Compare(name, "Other") == 0 || NameComparer.Compare(name, "Other") == 0) 
                return "Other";
            // Pagesize stays as one word in its display text, so a caller passing Page Size gets
            // no match here and finally receives an empty string.
            if (NameComparer.Compare(name, "Pagesize") == 0 || NameComparer.Compare(name, "Pagesize") == 0) 
                return "Pagesize";
            if (NameComparer.Compare(name, "Password") == 0 || NameComparer.Compare(name, "Password") == 0) 
                return "Password";
            if (NameComparer.Compare(name, "ProxyAuthScheme") == 0 || NameComparer.Compare(name, "Proxy Auth Scheme") == 0) 
                return "Proxy Auth Scheme";
            if (NameComparer.Compare(name, "ProxyAutoDetect") == 0 || NameComparer.Compare(name, "Proxy Auto Detect") == 0) 
                return "Proxy Auto Detect";
            if (NameComparer.Compare(name, "ProxyExceptions") == 0 || NameComparer.Compare(name, "Proxy Exceptions") == 0) 
                return "Proxy Exceptions";
            if (NameComparer.Compare(name, "ProxyPassword") == 0 || NameComparer.Compare(name, "Proxy Password") == 0) 
                return "Proxy Password";
            if (NameComparer.Compare(name, "ProxyPort") == 0 || NameComparer.Compare(name, "Proxy Port") == 0) 
                return "Proxy Port";
            if (NameComparer.Compare(name, "ProxyServer") == 0 || NameComparer.Compare(name, "Proxy Server") == 0) 
                return "Proxy Server";
            // ProxySSLType maps to Proxy SSL Type, with SSL kept whole. This mirrors the URL and
            // JWT entries above.
            if (NameComparer.Compare(name, "ProxySSLType") == 0 || NameComparer.Compare(name, "Proxy SSL Type") == 0) 
                return "Proxy SSL Type";
            if (NameComparer.Compare(name, "ProxyUser") == 0 || NameComparer.Compare(name, "Proxy User") == 0) 
                return "Proxy User";
            if (NameComparer.Compare(name, "PseudoColumns") == 0 || NameComparer.Compare(name, "Pseudo Columns") == 0) 
                return "Pseudo Columns";
            // Readonly is a single word in both spellings, so Read Only is not recognised by this
            // entry.
            if (NameComparer.Compare(name, "Readonly") == 0 || NameComparer.Compare(name, "Readonly") == 0) 
                return "Readonly";
            if (NameComparer.Compare(name, "ReportDoublesAsDecimal") == 0 || NameComparer.Compare(name, "Report Doubles As Decimal") == 0) 
                return "Report Doubles As Decimal";
            if (NameComparer.Compare(name, "RequestMemorizedTransactions") == 0 || NameComparer.Compare(name, "Request Memorized Transactions") == 0) 
                return "Request Memorized Transactions";
            // RoleId, RowScanDepth and RTK appear in that order because the sort ignores case: o
            // in Role and Row comes before T in RTK. A case-sensitive sort would put RTK first.
            if (NameComparer.Compare(name, "RoleId") == 0 || NameComparer.Compare(name, "Role Id") == 0) 
                return "Role Id";
            if (NameComparer.Compare(name, "RowScanDepth") == 0 || NameComparer.Compare(name, "Row Scan Depth") == 0) 
                return "Row Scan Depth";
            // RTK is all capitals and has no spaced form. Its display text is the same three
            // letters.
            if (NameComparer.Compare(name, "RTK") == 0 || NameComparer.Compare(name, "RTK") == 0) 
                return "RTK";
            if (NameComparer.Compare(name, "Schema") == 0 || NameComparer.Compare(name, "Schema") == 0) 
                return "Schema";
            if (NameComparer.Compare(name, "Scope") == 0 || NameComparer.Compare(name, "Scope") == 0) 
                return "Scope";
            // SSLServerCert keeps its acronym whole and returns SSL Server Cert.
            if (NameComparer.Compare(name, "SSLServerCert") == 0 || NameComparer.Compare(name, "SSL Server Cert") == 0) 
                return "SSL Server Cert";
            // The SuiteQL settings split the compact name into Suite QL. For example,
            // SuiteQLDateFormat gives Suite QL Date Format, so the spaced spelling a caller must
            // pass is Suite QL Date Format and not SuiteQL Date Format.
            if (NameComparer.Compare(name, "SuiteQLDateFormat") == 0 || NameComparer.Compare(name, "Suite QL Date Format") == 0) 
                return "Suite QL Date Format";
            if (NameComparer.Compare(name, "SuiteQLDatetimeFormat") == 0 || NameComparer.Compare(name, "Suite QL Datetime Format") == 0) 
                return "Suite QL Datetime Format";
            // SuiteQLDatetimeFormula keeps Datetime as one word, just as SuiteQLDatetimeFormat
            // does above.
            if (NameComparer.Compare(name, "SuiteQLDatetimeFormula") == 0 || NameComparer.Compare(name, "Suite QL Datetime Formula") == 0) 
                return "Suite QL Datetime Formula";
            if (NameComparer.Compare(name, "Tables") == 0 || NameComparer.Compare(name, "Tables") == 0) 
                return "Tables";
            if (NameComparer.Compare(name, "Timeout") == 0 || NameComparer.Compare(name, "Timeout") == 0) 
                return "Timeout";
            // UpperCaseIdentifiers splits Upper and Case into separate words, unlike Readonly or
            // Logfile, which remain whole.
            if (NameComparer.Compare(name, "UpperCaseIdentifiers") == 0 || NameComparer.Compare(name, "Upper Case Identifiers") == 0) 
                return "Upper Case Identifiers";
            if (NameComparer.Compare(name, "UseAsyncServices") == 0 || NameComparer.Compare(name, "Use Async Services") == 0) 
                return "Use Async Services";
            // This is the longest compact name in the chain. UseInternalNamesForCustomizations
            // gives Use Internal Names For Customizations, with every word capitalised, including
            // For.
            if (NameComparer.Compare(name, "UseInternalNamesForCustomizations") == 0 || NameComparer.Compare(name, "Use Internal Names For Customizations") == 0) 
                return "Use Internal Names For Customizations";
            // User is listed after the two entries that begin with UseA and UseI, and before
            // UserDefinedViews and UserTimezoneOffset. That follows the case-insensitive
            // alphabetical order, since the shorter name sorts before longer names that start with
            // it.
            if (NameComparer.Compare(name, "User") == 0 || NameComparer.Compare(name, "User") == 0) 
                return "User";
            if (NameComparer.Compare(name, "UserDefinedViews") == 0 || NameComparer.Compare(name, "User Defined Views") == 0) 
                return "User Defined Views";
            if (NameComparer.Compare(name, "UserTimezoneOffset") == 0 || NameComparer.Compare(name, "User Timezone Offset") == 0) 
                return "User Timezone Offset";
            // UseSimpleNames and UseUpserts come after the User entries because, ignoring case,
            // the letter s or u after Use sorts after the r of User.
            if (NameComparer.Compare(name, "UseSimpleNames") == 0 || NameComparer.Compare(name, "Use Simple Names") == 0) 
                return "Use Simple Names";
            if (NameComparer.Compare(name, "UseUpserts") == 0 || NameComparer.Compare(name, "Use Upserts") == 0) 
                return "Use Upserts";
            if (NameComparer.Compare(name, "Verbosity") == 0 || NameComparer.Compare(name, "Verbosity") == 0) 
                return "Verbosity";
            // Version is the setting's own name here, not a version of the connector, and it
            // returns the literal text Version like the other one-word entries.
            if (NameComparer.Compare(name, "Version") == 0 || NameComparer.Compare(name, "Version") == 0) 
                return "Version";
            if (NameComparer.Compare(name, "Views") == 0 || NameComparer.Compare(name, "Views") == 0) 
                return "Views";
            // WebServiceHost is the last of the 107 entries. A name that is not accepted here has
            // been compared against both spellings of every setting above before the method falls
            // through.
            if (NameComparer.Compare(name, "WebServiceHost") == 0 || NameComparer.Compare(name, "Web Service Host") == 0) 
                return "Web Service Host";
            // The fallback returns an empty string instead of null or an exception. Callers
            // therefore always get a string back, and they can tell an unknown name only by
            // checking for empty text.
            return "";
        }
    }
}
