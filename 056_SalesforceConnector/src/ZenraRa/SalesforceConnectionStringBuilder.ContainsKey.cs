/*
 * Answers whether a keyword names one of the connection settings this builder recognises. Each
 * setting is accepted in a run-together form and in a spaced form, and any other name falls back
 * to the entries actually stored in the underlying DbConnectionStringBuilder. Matching is left to
 * the _comparer field, so whether case or culture matters depends on how that field is set up
 * elsewhere in the partial class. Two private helpers sit beside the check: one builds the
 * exception used to reject a keyword, and the other writes a value into the base entries as a
 * string. ContainsKey therefore reports true for a recognised name even before any value has been
 * stored under it.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;

namespace ZenraRa {
    public partial class SalesforceConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {
        /// <summary>
        /// For recognised names this reports support, not presence: a listed keyword yields true
        /// whether or not a value has been set, unlike the base method, which looks only at stored
        /// entries. Names are tried one block at a time in the order written, and the method
        /// returns at the first match, so later blocks are not compared. An unrecognised name runs
        /// every comparison before it reaches the base call.
        /// </summary>
        public override bool ContainsKey(string keyword) {
            // Each block tests the compact spelling and then the spaced spelling, and counts a
            // match only when Compare returns zero. Example: for "Auth Scheme" the first three
            // blocks fail. In the fourth, "AuthScheme" compares nonzero and "Auth Scheme" compares
            // zero, so the method returns true there.
            bool flag = _comparer.Compare(keyword, "AllOrNone") == 0 || _comparer.Compare(keyword, "All Or None") == 0;
            if(flag) { return true; }

            // A new setting needs another block of this shape before the final base call. A name
            // left out of these blocks is reported as present only once a value for it sits in the
            // base entries.
            flag = _comparer.Compare(keyword, "APIVersion") == 0 || _comparer.Compare(keyword, "API Version") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "ArchiveMode") == 0 || _comparer.Compare(keyword, "Archive Mode") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "AuthScheme") == 0 || _comparer.Compare(keyword, "Auth Scheme") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "AutoCache") == 0 || _comparer.Compare(keyword, "Auto Cache") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "BrowsableSchemas") == 0 || _comparer.Compare(keyword, "Browsable Schemas") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "BulkAPIConcurrencyMode") == 0 || _comparer.Compare(keyword, "Bulk API Concurrency Mode") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "BulkPageSize") == 0 || _comparer.Compare(keyword, "Bulk Page Size") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "BulkPollingInterval") == 0 || _comparer.Compare(keyword, "Bulk Polling Interval") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "BulkQueryTimeout") == 0 || _comparer.Compare(keyword, "Bulk Query Timeout") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "CacheConnection") == 0 || _comparer.Compare(keyword, "Cache Connection") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "CacheLocation") == 0 || _comparer.Compare(keyword, "Cache Location") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "CacheMetadata") == 0 || _comparer.Compare(keyword, "Cache Metadata") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "CacheProvider") == 0 || _comparer.Compare(keyword, "Cache Provider") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "CacheTolerance") == 0 || _comparer.Compare(keyword, "Cache Tolerance") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "CallbackURL") == 0 || _comparer.Compare(keyword, "Callback URL") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "ContinueOnAlterException") == 0 || _comparer.Compare(keyword, "Continue On Alter Exception") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "CredentialsLocation") == 0 || _comparer.Compare(keyword, "Credentials Location") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "ExposeConceptualEntities") == 0 || _comparer.Compare(keyword, "Expose Conceptual Entities") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "FilterScope") == 0 || _comparer.Compare(keyword, "Filter Scope") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "FirewallPassword") == 0 || _comparer.Compare(keyword, "Firewall Password") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "FirewallPort") == 0 || _comparer.Compare(keyword, "Firewall Port") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "FirewallServer") == 0 || _comparer.Compare(keyword, "Firewall Server") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "FirewallType") == 0 || _comparer.Compare(keyword, "Firewall Type") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "FirewallUser") == 0 || _comparer.Compare(keyword, "Firewall User") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "IncludeMetadataDescription") == 0 || _comparer.Compare(keyword, "Include Metadata Description") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "InitiateOAuth") == 0 || _comparer.Compare(keyword, "Initiate OAuth") == 0;
            if(flag) { return true; }

            // This name has no spaced form, so both operands are the same literal. The result
            // depends only on the first comparison, and the second adds nothing.
            flag = _comparer.Compare(keyword, "Location") == 0 || _comparer.Compare(keyword, "Location") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "Logfile") == 0 || _comparer.Compare(keyword, "Logfile") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "LoginURL") == 0 || _comparer.Compare(keyword, "Login URL") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "LogModules") == 0 || _comparer.Compare(keyword, "Log Modules") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "MaximumColumnSize") == 0 || _comparer.Compare(keyword, "Maximum Column Size") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "MaxLogFileCount") == 0 || _comparer.Compare(keyword, "Max Log File Count") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "MaxLogFileSize") == 0 || _comparer.Compare(keyword, "Max Log File Size") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "MaxRows") == 0 || _comparer.Compare(keyword, "Max Rows") == 0;
            if(flag) { return true; }

            // "OAuthAccessToken" and "OAuthAccessTokenURL" are separate blocks. Compare returning
            // zero calls for the whole strings to be equal under _comparer, so a shorter name does
            // not swallow a longer one that starts with it.
            flag = _comparer.Compare(keyword, "OAuthAccessToken") == 0 || _comparer.Compare(keyword, "OAuth Access Token") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthAccessTokenURL") == 0 || _comparer.Compare(keyword, "OAuth Access Token URL") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthAuthorizationURL") == 0 || _comparer.Compare(keyword, "OAuth Authorization URL") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthClientId") == 0 || _comparer.Compare(keyword, "OAuth Client Id") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthClientSecret") == 0 || _comparer.Compare(keyword, "OAuth Client Secret") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthExpiresIn") == 0 || _comparer.Compare(keyword, "OAuth Expires In") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthGrantType") == 0 || _comparer.Compare(keyword, "OAuth Grant Type") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthJWTCert") == 0 || _comparer.Compare(keyword, "OAuth JWT Cert") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthJWTCertPassword") == 0 || _comparer.Compare(keyword, "OAuth JWT Cert Password") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthJWTCertSubject") == 0 || _comparer.Compare(keyword, "OAuth JWT Cert Subject") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthJWTCertType") == 0 || _comparer.Compare(keyword, "OAuth JWT Cert Type") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthJWTIssuer") == 0 || _comparer.Compare(keyword, "OAuth JWT Issuer") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthJWTSubject") == 0 || _comparer.Compare(keyword, "OAuth JWT Subject") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthRefreshToken") == 0 || _comparer.Compare(keyword, "OAuth Refresh Token") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthServerURL") == 0 || _comparer.Compare(keyword, "OAuth Server URL") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthSettingsLocation") == 0 || _comparer.Compare(keyword, "OAuth Settings Location") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthTokenTimestamp") == 0 || _comparer.Compare(keyword, "OAuth Token Timestamp") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "OAuthVerifier") == 0 || _comparer.Compare(keyword, "OAuth Verifier") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "Offline") == 0 || _comparer.Compare(keyword, "Offline") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "Other") == 0 || _comparer.Compare(keyword, "Other") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "Password") == 0 || _comparer.Compare(keyword, "Password") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "ProxyAuthScheme") == 0 || _comparer.Compare(keyword, "Proxy Auth Scheme") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "ProxyAutoDetect") == 0 || _comparer.Compare(keyword, "Proxy Auto Detect") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "ProxyExceptions") == 0 || _comparer.Compare(keyword, "Proxy Exceptions") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "ProxyPassword") == 0 || _comparer.Compare(keyword, "Proxy Password") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "ProxyPort") == 0 || _comparer.Compare(keyword, "Proxy Port") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "ProxyServer") == 0 || _comparer.Compare(keyword, "Proxy Server") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "ProxySSLType") == 0 || _comparer.Compare(keyword, "Proxy SSL Type") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "ProxyUser") == 0 || _comparer.Compare(keyword, "Proxy User") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "PseudoColumns") == 0 || _comparer.Compare(keyword, "Pseudo Columns") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "QueryPassthrough") == 0 || _comparer.Compare(keyword, "Query Passthrough") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "Readonly") == 0 || _comparer.Compare(keyword, "Readonly") == 0;
            if(flag) { return true; }

            // The spaced form keeps "UTF8" as one word. A caller must therefore give the spaced
            // spelling exactly as written here, subject only to what _comparer itself treats as
            // equal.
            flag = _comparer.Compare(keyword, "ReplaceInvalidUTF8Chars") == 0 || _comparer.Compare(keyword, "Replace Invalid UTF8 Chars") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "RTK") == 0 || _comparer.Compare(keyword, "RTK") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "SecurityToken") == 0 || _comparer.Compare(keyword, "Security Token") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "ServerSideAggregation") == 0 || _comparer.Compare(keyword, "Server Side Aggregation") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "SessionTimeout") == 0 || _comparer.Compare(keyword, "Session Timeout") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "SkipFormulaFields") == 0 || _comparer.Compare(keyword, "Skip Formula Fields") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "SortColumns") == 0 || _comparer.Compare(keyword, "Sort Columns") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "SSLServerCert") == 0 || _comparer.Compare(keyword, "SSL Server Cert") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "SSOExchangeUrl") == 0 || _comparer.Compare(keyword, "SSO Exchange Url") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "SSOLoginURL") == 0 || _comparer.Compare(keyword, "SSO Login URL") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "SSOProperties") == 0 || _comparer.Compare(keyword, "SSO Properties") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "Tables") == 0 || _comparer.Compare(keyword, "Tables") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "Timeout") == 0 || _comparer.Compare(keyword, "Timeout") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "UseBulkAPI") == 0 || _comparer.Compare(keyword, "Use Bulk API") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "UseDisplayNames") == 0 || _comparer.Compare(keyword, "Use Display Names") == 0;
            if(flag) { return true; }

            // "User" comes after the proxy and firewall user names. For exact matches the order
            // does not change the outcome; it only decides how many comparisons run before the
            // return.
            flag = _comparer.Compare(keyword, "User") == 0 || _comparer.Compare(keyword, "User") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "UserDefinedViews") == 0 || _comparer.Compare(keyword, "User Defined Views") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "UseSandbox") == 0 || _comparer.Compare(keyword, "Use Sandbox") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "UseToolingAPI") == 0 || _comparer.Compare(keyword, "Use Tooling API") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "Verbosity") == 0 || _comparer.Compare(keyword, "Verbosity") == 0;
            if(flag) { return true; }

            flag = _comparer.Compare(keyword, "Views") == 0 || _comparer.Compare(keyword, "Views") == 0;
            if(flag) { return true; }

            // This is the last recognised name, so a keyword that gets past this block matches no
            // supported setting under either spelling.
            flag = _comparer.Compare(keyword, "WaitForBulkResults") == 0 || _comparer.Compare(keyword, "Wait For Bulk Results") == 0;
            if(flag) { return true; }

            // DbConnectionStringBuilder.ContainsKey returns true only when a value has been stored
            // under this keyword. An unknown name such as "AuthSchemes" therefore gives false
            // unless something wrote it into the base entries. If a null keyword gets this far,
            // the base method throws ArgumentNullException.
            return base.ContainsKey(keyword);
        }

        /// <summary>
        /// Builds the ArgumentException naming the rejected keyword but does not throw it. A caller
        /// must throw the returned object itself, for example as throw InvalidKeyword(name), which
        /// also lets the compiler see that execution stops at that point.
        /// </summary>
        private Exception InvalidKeyword(string keyword) {
            // The template's single {0} placeholder is paired with a one-element array holding the
            // keyword, so the rejected name appears between the quotes of the message.
            return new ArgumentException(SalesforceConnector.ExceptionFactory.Format("Keyword not supported: '{0}'", new object[] { keyword }));
        }

        /// <summary>
        /// Writes through the base indexer explicitly, so any indexer this partial class defines is
        /// bypassed and none of its checks run. The value always lands in the base entries as a
        /// string or is cleared.
        /// </summary>
        private void SetValue(string key, object value) {
            // A null value is passed straight to the DbConnectionStringBuilder indexer, which
            // removes the key rather than storing an empty entry. Any other value is turned into
            // text with Convert.ToString, which formats with the current culture. For example, 42
            // becomes "42", true becomes "True", and 1.5 becomes "1,5" under a culture with a
            // comma decimal separator. A null key makes the base indexer throw
            // ArgumentNullException.
            base[key] = (value == null) ? null : Convert.ToString(value);
        }
    }
}
