/*
 * Deleting a connection-string keyword also resets the typed backing field that mirrors it, by
 * overriding DbConnectionStringBuilder.Remove. A key is first tried against UndocumentedProperties
 * in a normalized form. Only if that fails is it compared, through _comparer, with each known
 * display name in turn. When a name matches and the base dictionary really holds the entry, the
 * entry is removed first and the field's default is written after, so a field changes only when an
 * entry existed. The fields, _comparer, regex and UndocumentedProperties are shared with the other
 * parts of this partial class.
 */
using System;
using System.ComponentModel;
using System.Data.Common;

namespace ZenraRa {
  /// <summary>
  /// A ConnectionStringBuilder for the Salesforce Data Provider.
  /// </summary>
  public partial class SalesforceConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Removes an item from the DbConnectionStringBuilder. Property value defaults are restored.
    /// </summary>
    /// <param name="key">The key of the item or property to remove.</param>
    /// <returns>
    /// true if the item or property was successfully removed from the builder;
    /// otherwise, false. Also returns false if the specified keyword did not exist in the DbConnectionStringBuilder.
    /// </returns>
    public override Boolean Remove(string key) {
      // Before the lookup, the key goes through regex.Replace with an empty replacement and is
      // then lowercased with the invariant culture, so hidden entries are keyed by that normalized
      // form while every check below uses the raw key. A hit returns at once and leaves the base
      // dictionary and every typed field untouched. So if a listed name's normalized form is also
      // present in UndocumentedProperties, this call removes only the hidden entry and the listed
      // entry stays set.
      if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
        return true;
      }
      // Each check uses && so base.Remove runs only after the name matches. If the name matches
      // but the entry is absent, base.Remove returns false, the field keeps its value and control
      // goes on down the list toward the final return. Example: with All Or None set, Remove("All
      // Or None") deletes the entry, sets _AllOrNone to false and returns true; a second identical
      // call finds no entry and returns false.
      if (_comparer.Compare(key, "All Or None") == 0 && base.Remove(key)) {
        _AllOrNone = false;
        return true;
      }
      // The version default is restored as text rather than as a number.
      if (_comparer.Compare(key, "API Version") == 0 && base.Remove(key)) {
        _APIVersion = "56.0";
        return true;
      }
      if (_comparer.Compare(key, "Archive Mode") == 0 && base.Remove(key)) {
        _ArchiveMode = false;
        return true;
      }
      if (_comparer.Compare(key, "Auth Scheme") == 0 && base.Remove(key)) {
        _AuthScheme = "Auto";
        return true;
      }
      if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
        _AutoCache = false;
        return true;
      }
      if (_comparer.Compare(key, "Browsable Schemas") == 0 && base.Remove(key)) {
        _BrowsableSchemas = "";
        return true;
      }
      if (_comparer.Compare(key, "Bulk API Concurrency Mode") == 0 && base.Remove(key)) {
        _BulkAPIConcurrencyMode = "Serial";
        return true;
      }
      // Bulk Page Size restores an integer, while Bulk Polling Interval and Bulk Query Timeout
      // below restore numeric text, so any edit to a default has to keep each field's own type.
      if (_comparer.Compare(key, "Bulk Page Size") == 0 && base.Remove(key)) {
        _BulkPageSize = 2000;
        return true;
      }
      if (_comparer.Compare(key, "Bulk Polling Interval") == 0 && base.Remove(key)) {
        _BulkPollingInterval = "500";
        return true;
      }
      if (_comparer.Compare(key, "Bulk Query Timeout") == 0 && base.Remove(key)) {
        _BulkQueryTimeout = "25";
        return true;
      }
      if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
        _CacheConnection = "";
        return true;
      }
      // This and the other path defaults below are assigned as literal text that still contains
      // %APPDATA%; nothing in this method expands the environment variable.
      if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
        _CacheLocation = "%APPDATA%\\EvdeFen\\Salesforce Data Provider";
        return true;
      }
      if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) {
        _CacheMetadata = false;
        return true;
      }
      if (_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key)) {
        _CacheProvider = "";
        return true;
      }
      // Cache Tolerance restores the integer 600, unlike the bulk settings above, which store
      // their numbers as strings.
      if (_comparer.Compare(key, "Cache Tolerance") == 0 && base.Remove(key)) {
        _CacheTolerance = 600;
        return true;
      }
      if (_comparer.Compare(key, "Callback URL") == 0 && base.Remove(key)) {
        _CallbackURL = "http://localhost:33333";
        return true;
      }
      if (_comparer.Compare(key, "Continue On Alter Exception") == 0 && base.Remove(key)) {
        _ContinueOnAlterException = false;
        return true;
      }
      if (_comparer.Compare(key, "Credentials Location") == 0 && base.Remove(key)) {
        _CredentialsLocation = "%APPDATA%\\EvdeFen\\Salesforce Data Provider\\CredentialsFile.txt";
        return true;
      }
      if (_comparer.Compare(key, "Expose Conceptual Entities") == 0 && base.Remove(key)) {
        _ExposeConceptualEntities = false;
        return true;
      }
      if (_comparer.Compare(key, "Filter Scope") == 0 && base.Remove(key)) {
        _FilterScope = "None";
        return true;
      }
      if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) {
        _FirewallPassword = "";
        return true;
      }
      // Firewall Port restores 0, whereas Proxy Port further down restores 80; the two ports are
      // independent keys with independent fields.
      if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) {
        _FirewallPort = 0;
        return true;
      }
      if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) {
        _FirewallServer = "";
        return true;
      }
      // Several choice-style settings restore upper-case text such as NONE, OFF, BASIC or AUTO,
      // while Auth Scheme and Bulk API Concurrency Mode restore mixed-case text, so the exact
      // spelling of each default matters if other code compares it.
      if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) {
        _FirewallType = "NONE";
        return true;
      }
      if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) {
        _FirewallUser = "";
        return true;
      }
      if (_comparer.Compare(key, "Include Metadata Description") == 0 && base.Remove(key)) {
        _IncludeMetadataDescription = "NONE";
        return true;
      }
      if (_comparer.Compare(key, "Initiate OAuth") == 0 && base.Remove(key)) {
        _InitiateOAuth = "OFF";
        return true;
      }
      if (_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
        _Location = "%APPDATA%\\EvdeFen\\Salesforce Data Provider\\Schema";
        return true;
      }
      if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
        _Logfile = "";
        return true;
      }
      if (_comparer.Compare(key, "Login URL") == 0 && base.Remove(key)) {
        _LoginURL = "";
        return true;
      }
      if (_comparer.Compare(key, "Log Modules") == 0 && base.Remove(key)) {
        _LogModules = "";
        return true;
      }
      if (_comparer.Compare(key, "Maximum Column Size") == 0 && base.Remove(key)) {
        _MaximumColumnSize = 16000;
        return true;
      }
      // Max Log File Count and Max Rows both restore -1, while Max Log File Size restores text
      // with a unit suffix rather than a plain number.
      if (_comparer.Compare(key, "Max Log File Count") == 0 && base.Remove(key)) {
        _MaxLogFileCount = -1;
        return true;
      }
      if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
        _MaxLogFileSize = "100MB";
        return true;
      }
      if (_comparer.Compare(key, "Max Rows") == 0 && base.Remove(key)) {
        _MaxRows = -1;
        return true;
      }
      if (_comparer.Compare(key, "OAuth Access Token") == 0 && base.Remove(key)) {
        _OAuthAccessToken = "";
        return true;
      }
      // OAuth Access Token and OAuth Access Token URL are separate keys with separate fields;
      // removing one leaves the other's entry and field as they were, provided _comparer does not
      // treat the two strings as equal.
      if (_comparer.Compare(key, "OAuth Access Token URL") == 0 && base.Remove(key)) {
        _OAuthAccessTokenURL = "";
        return true;
      }
      if (_comparer.Compare(key, "OAuth Authorization URL") == 0 && base.Remove(key)) {
        _OAuthAuthorizationURL = "";
        return true;
      }
      if (_comparer.Compare(key, "OAuth Client Id") == 0 && base.Remove(key)) {
        _OAuthClientId = "";
        return true;
      }
      if (_comparer.Compare(key, "OAuth Client Secret") == 0 && base.Remove(key)) {
        _OAuthClientSecret = "";
        return true;
      }
      if (_comparer.Compare(key, "OAuth Expires In") == 0 && base.Remove(key)) {
        _OAuthExpiresIn = "";
        return true;
      }
      if (_comparer.Compare(key, "OAuth Grant Type") == 0 && base.Remove(key)) {
        _OAuthGrantType = "CODE";
        return true;
      }
      if (_comparer.Compare(key, "OAuth JWT Cert") == 0 && base.Remove(key)) {
        _OAuthJWTCert = "";
        return true;
      }
      if (_comparer.Compare(key, "OAuth JWT Cert Password") == 0 && base.Remove(key)) {
        _OAuthJWTCertPassword = "";
        return true;
      }
      // Unlike most OAuth keys, which reset to empty text, OAuth JWT Cert Subject restores "*" and
      // OAuth JWT Cert Type restores "PFXFILE".
      if (_comparer.Compare(key, "OAuth JWT Cert Subject") == 0 && base.Remove(key)) {
        _OAuthJWTCertSubject = "*";
        return true;
      }
      if (_comparer.Compare(key, "OAuth JWT Cert Type") == 0 && base.Remove(key)) {
        _OAuthJWTCertType = "PFXFILE";
        return true;
      }
      if (_comparer.Compare(key, "OAuth JWT Issuer") == 0 && base.Remove(key)) {
        _OAuthJWTIssuer = "";
        return true;
      }
      if (_comparer.Compare(key, "OAuth JWT Subject") == 0 && base.Remove(key)) {
        _OAuthJWTSubject = "";
        return true;
      }
      if (_comparer.Compare(key, "OAuth Refresh Token") == 0 && base.Remove(key)) {
        _OAuthRefreshToken = "";
        return true;
      }
      if (_comparer.Compare(key, "OAuth Server URL") == 0 && base.Remove(key)) {
        _OAuthServerURL = "";
        return true;
      }
      if (_comparer.Compare(key, "OAuth Settings Location") == 0 && base.Remove(key)) {
        _OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\Salesforce Data Provider\\OAuthSettings.txt";
        return true;
      }
      if (_comparer.Compare(key, "OAuth Token Timestamp") == 0 && base.Remove(key)) {
        _OAuthTokenTimestamp = "";
        return true;
      }
      if (_comparer.Compare(key, "OAuth Verifier") == 0 && base.Remove(key)) {
        _OAuthVerifier = "";
        return true;
      }
      if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) {
        _Offline = false;
        return true;
      }
      if (_comparer.Compare(key, "Other") == 0 && base.Remove(key)) {
        _Other = "";
        return true;
      }
      // Password, like the firewall, proxy, OAuth and security-token secrets, is reset to empty
      // text, so after a successful Remove the field no longer holds the value that was removed.
      if (_comparer.Compare(key, "Password") == 0 && base.Remove(key)) {
        _Password = "";
        return true;
      }
      if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) {
        _ProxyAuthScheme = "BASIC";
        return true;
      }
      // Proxy Auto Detect and Server Side Aggregation are the two booleans here whose restored
      // default is true, so removing either key turns the setting back on rather than off.
      if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) {
        _ProxyAutoDetect = true;
        return true;
      }
      if (_comparer.Compare(key, "Proxy Exceptions") == 0 && base.Remove(key)) {
        _ProxyExceptions = "";
        return true;
      }
      if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) {
        _ProxyPassword = "";
        return true;
      }
      if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) {
        _ProxyPort = 80;
        return true;
      }
      if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) {
        _ProxyServer = "";
        return true;
      }
      if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) {
        _ProxySSLType = "AUTO";
        return true;
      }
      if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) {
        _ProxyUser = "";
        return true;
      }
      if (_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key)) {
        _PseudoColumns = "";
        return true;
      }
      if (_comparer.Compare(key, "Query Passthrough") == 0 && base.Remove(key)) {
        _QueryPassthrough = false;
        return true;
      }
      // Readonly, like most boolean keys in this list, falls back to false when its entry is
      // removed.
      if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) {
        _Readonly = false;
        return true;
      }
      if (_comparer.Compare(key, "Replace Invalid UTF8 Chars") == 0 && base.Remove(key)) {
        _ReplaceInvalidUTF8Chars = false;
        return true;
      }
      if (_comparer.Compare(key, "RTK") == 0 && base.Remove(key)) {
        _RTK = "";
        return true;
      }
      if (_comparer.Compare(key, "Security Token") == 0 && base.Remove(key)) {
        _SecurityToken = "";
        return true;
      }
      if (_comparer.Compare(key, "Server Side Aggregation") == 0 && base.Remove(key)) {
        _ServerSideAggregation = true;
        return true;
      }
      // Session Timeout restores text, whereas Timeout further down restores the integer 60; each
      // name resets only its own field.
      if (_comparer.Compare(key, "Session Timeout") == 0 && base.Remove(key)) {
        _SessionTimeout = "10";
        return true;
      }
      if (_comparer.Compare(key, "Skip Formula Fields") == 0 && base.Remove(key)) {
        _SkipFormulaFields = false;
        return true;
      }
      if (_comparer.Compare(key, "Sort Columns") == 0 && base.Remove(key)) {
        _SortColumns = false;
        return true;
      }
      if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key)) {
        _SSLServerCert = "";
        return true;
      }
      if (_comparer.Compare(key, "SSO Exchange Url") == 0 && base.Remove(key)) {
        _SSOExchangeUrl = "";
        return true;
      }
      if (_comparer.Compare(key, "SSO Login URL") == 0 && base.Remove(key)) {
        _SSOLoginURL = "";
        return true;
      }
      if (_comparer.Compare(key, "SSO Properties") == 0 && base.Remove(key)) {
        _SSOProperties = "";
        return true;
      }
      if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
        _Tables = "";
        return true;
      }
      // Example: after Timeout=120 has been set, Remove("Timeout") misses UndocumentedProperties
      // when no hidden entry has that normalized name, matches here, deletes the entry, sets
      // _Timeout to 60 and returns true.
      if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
        _Timeout = 60;
        return true;
      }
      if (_comparer.Compare(key, "Use Bulk API") == 0 && base.Remove(key)) {
        _UseBulkAPI = false;
        return true;
      }
      if (_comparer.Compare(key, "Use Display Names") == 0 && base.Remove(key)) {
        _UseDisplayNames = false;
        return true;
      }
      if (_comparer.Compare(key, "User") == 0 && base.Remove(key)) {
        _User = "";
        return true;
      }
      if (_comparer.Compare(key, "User Defined Views") == 0 && base.Remove(key)) {
        _UserDefinedViews = "";
        return true;
      }
      if (_comparer.Compare(key, "Use Sandbox") == 0 && base.Remove(key)) {
        _UseSandbox = false;
        return true;
      }
      if (_comparer.Compare(key, "Use Tooling API") == 0 && base.Remove(key)) {
        _UseToolingAPI = false;
        return true;
      }
      // Verbosity restores the text "1", not an integer.
      if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
        _Verbosity = "1";
        return true;
      }
      if (_comparer.Compare(key, "Views") == 0 && base.Remove(key)) {
        _Views = "";
        return true;
      }
      // This is the last listed name; the order of the earlier checks matters only for speed,
      // because a key that matches one display name stops at that block or falls all the way
      // through.
      if (_comparer.Compare(key, "Wait For Bulk Results") == 0 && base.Remove(key)) {
        _WaitForBulkResults = false;
        return true;
      }
      // Reached for a key that is neither hidden nor one of the listed display names, and for a
      // listed name that was not set in the builder. An alias or a different spelling that
      // _comparer does not treat as equal ends here and removes nothing, even if the base
      // dictionary holds such a key.
      return false;
    }
  }
}
