/*
 * Decides whether a connection option name is one that ConnectionOptions recognizes, by overriding
 * IsKnownProperty from OptionStore. The name is checked against a fixed list through
 * StringMatcher.Compare, where a result of 0 counts as a match. Most entries can be written two
 * ways: a compact form such as "BatchSize" and a spaced form such as "Batch Size". For single-word
 * names like "Location" or "Timeout", both comparisons use the same string, so only that one
 * spelling is listed. The method keeps no state and calls nothing but StringMatcher.Compare, so
 * calls can come in any order.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;
using System.Security.Cryptography;
using SharePointConnector;

namespace SharePointConnector {
  internal sealed partial class ConnectionOptions : OptionStore {
    /// <summary>
    /// Returns true as soon as the argument matches either spelling in any branch, and returns
    /// false only when it reaches the final else. For example, "Batch Size" fails the compact
    /// comparison of the BatchSize branch but matches its spaced comparison, so the result is true.
    /// "BatchSizes" matches no branch, so the result is false. Every matching branch returns the
    /// same value, so the order of the branches does not change the answer and only affects how
    /// many comparisons run before a hit.
    /// </summary>
    public override bool IsKnownProperty(string aa) {
      // To add a recognized option, insert another else-if with its compact and spaced spellings
      // anywhere before the final else; a name left out of this chain gets false. The spaced forms
      // do not all split on word boundaries in the same way. The list holds "Share Point Edition"
      // for SharePointEdition and "Use NTLMV1" for UseNTLMV1, and keeps acronyms such as "STSURL"
      // and "URL" unsplit. A spelling like "SharePoint Edition" matches only if
      // StringMatcher.Compare treats it as equal to one of the listed strings.
      if(StringMatcher.Compare(aa, "AuthScheme") == 0 || StringMatcher.Compare(aa, "Auth Scheme") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "AutoCache") == 0 || StringMatcher.Compare(aa, "Auto Cache") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "AzureEnvironment") == 0 || StringMatcher.Compare(aa, "Azure Environment") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "AzureTenant") == 0 || StringMatcher.Compare(aa, "Azure Tenant") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "BatchSize") == 0 || StringMatcher.Compare(aa, "Batch Size") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "BrowsableSchemas") == 0 || StringMatcher.Compare(aa, "Browsable Schemas") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "CacheConnection") == 0 || StringMatcher.Compare(aa, "Cache Connection") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "CacheDriver") == 0 || StringMatcher.Compare(aa, "Cache Driver") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "CacheLocation") == 0 || StringMatcher.Compare(aa, "Cache Location") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "CacheMetadata") == 0 || StringMatcher.Compare(aa, "Cache Metadata") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "CacheProvider") == 0 || StringMatcher.Compare(aa, "Cache Provider") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "CacheTolerance") == 0 || StringMatcher.Compare(aa, "Cache Tolerance") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "CalculatedDataType") == 0 || StringMatcher.Compare(aa, "Calculated Data Type") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "CallbackURL") == 0 || StringMatcher.Compare(aa, "Callback URL") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "ContinueOnError") == 0 || StringMatcher.Compare(aa, "Continue On Error") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "CreateIDColumns") == 0 || StringMatcher.Compare(aa, "Create ID Columns") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "DefaultDomain") == 0 || StringMatcher.Compare(aa, "Default Domain") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "DisableFilterLimit") == 0 || StringMatcher.Compare(aa, "Disable Filter Limit") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "EnableForeignKeyDetection") == 0 || StringMatcher.Compare(aa, "Enable Foreign Key Detection") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "FirewallPassword") == 0 || StringMatcher.Compare(aa, "Firewall Password") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "FirewallPort") == 0 || StringMatcher.Compare(aa, "Firewall Port") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "FirewallServer") == 0 || StringMatcher.Compare(aa, "Firewall Server") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "FirewallType") == 0 || StringMatcher.Compare(aa, "Firewall Type") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "FirewallUser") == 0 || StringMatcher.Compare(aa, "Firewall User") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "FolderOption") == 0 || StringMatcher.Compare(aa, "Folder Option") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "GetColumnsMetadata") == 0 || StringMatcher.Compare(aa, "Get Columns Metadata") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "IncludeDualTable") == 0 || StringMatcher.Compare(aa, "Include Dual Table") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "IncludeLookupColumns") == 0 || StringMatcher.Compare(aa, "Include Lookup Columns") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "IncludeLookupDisplayValueColumns") == 0 || StringMatcher.Compare(aa, "Include Lookup Display Value Columns") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "InitiateOAuth") == 0 || StringMatcher.Compare(aa, "Initiate OAuth") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "KerberosKDC") == 0 || StringMatcher.Compare(aa, "Kerberos KDC") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "KerberosKeytabFile") == 0 || StringMatcher.Compare(aa, "Kerberos Keytab File") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "KerberosRealm") == 0 || StringMatcher.Compare(aa, "Kerberos Realm") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "KerberosServiceKDC") == 0 || StringMatcher.Compare(aa, "Kerberos Service KDC") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "KerberosServiceRealm") == 0 || StringMatcher.Compare(aa, "Kerberos Service Realm") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "KerberosSPN") == 0 || StringMatcher.Compare(aa, "Kerberos SPN") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "KerberosTicketCache") == 0 || StringMatcher.Compare(aa, "Kerberos Ticket Cache") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "KerberosUser") == 0 || StringMatcher.Compare(aa, "Kerberos User") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "LimitKeySize") == 0 || StringMatcher.Compare(aa, "Limit Key Size") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "Location") == 0 || StringMatcher.Compare(aa, "Location") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "Logfile") == 0 || StringMatcher.Compare(aa, "Logfile") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "LogModules") == 0 || StringMatcher.Compare(aa, "Log Modules") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "MapBigintToVarchar") == 0 || StringMatcher.Compare(aa, "Map Bigint To Varchar") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "MapToInt") == 0 || StringMatcher.Compare(aa, "Map To Int") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "MapToLongVarchar") == 0 || StringMatcher.Compare(aa, "Map To Long Varchar") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "MapToWVarchar") == 0 || StringMatcher.Compare(aa, "Map To WVarchar") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "MaximumColumnSize") == 0 || StringMatcher.Compare(aa, "Maximum Column Size") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "MaxLogFileCount") == 0 || StringMatcher.Compare(aa, "Max Log File Count") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "MaxLogFileSize") == 0 || StringMatcher.Compare(aa, "Max Log File Size") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "MaxRows") == 0 || StringMatcher.Compare(aa, "Max Rows") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "OAuthAccessToken") == 0 || StringMatcher.Compare(aa, "OAuth Access Token") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "OAuthClientId") == 0 || StringMatcher.Compare(aa, "OAuth Client Id") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "OAuthClientSecret") == 0 || StringMatcher.Compare(aa, "OAuth Client Secret") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "OAuthExpiresIn") == 0 || StringMatcher.Compare(aa, "OAuth Expires In") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "OAuthGrantType") == 0 || StringMatcher.Compare(aa, "OAuth Grant Type") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "OAuthJWTCert") == 0 || StringMatcher.Compare(aa, "OAuth JWT Cert") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "OAuthJWTCertPassword") == 0 || StringMatcher.Compare(aa, "OAuth JWT Cert Password") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "OAuthJWTCertType") == 0 || StringMatcher.Compare(aa, "OAuth JWT Cert Type") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "OAuthJWTIssuer") == 0 || StringMatcher.Compare(aa, "OAuth JWT Issuer") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "OAuthRefreshToken") == 0 || StringMatcher.Compare(aa, "OAuth Refresh Token") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "OAuthSettingsLocation") == 0 || StringMatcher.Compare(aa, "OAuth Settings Location") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "OAuthTokenTimestamp") == 0 || StringMatcher.Compare(aa, "OAuth Token Timestamp") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "OAuthVerifier") == 0 || StringMatcher.Compare(aa, "OAuth Verifier") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "Offline") == 0 || StringMatcher.Compare(aa, "Offline") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "Other") == 0 || StringMatcher.Compare(aa, "Other") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "Pagesize") == 0 || StringMatcher.Compare(aa, "Pagesize") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "Password") == 0 || StringMatcher.Compare(aa, "Password") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "ProxyAuthScheme") == 0 || StringMatcher.Compare(aa, "Proxy Auth Scheme") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "ProxyAutoDetect") == 0 || StringMatcher.Compare(aa, "Proxy Auto Detect") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "ProxyExceptions") == 0 || StringMatcher.Compare(aa, "Proxy Exceptions") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "ProxyPassword") == 0 || StringMatcher.Compare(aa, "Proxy Password") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "ProxyPort") == 0 || StringMatcher.Compare(aa, "Proxy Port") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "ProxyServer") == 0 || StringMatcher.Compare(aa, "Proxy Server") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "ProxySSLType") == 0 || StringMatcher.Compare(aa, "Proxy SSL Type") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "ProxyUser") == 0 || StringMatcher.Compare(aa, "Proxy User") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "PseudoColumns") == 0 || StringMatcher.Compare(aa, "Pseudo Columns") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "Readonly") == 0 || StringMatcher.Compare(aa, "Readonly") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "RTK") == 0 || StringMatcher.Compare(aa, "RTK") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "Schema") == 0 || StringMatcher.Compare(aa, "Schema") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "Scope") == 0 || StringMatcher.Compare(aa, "Scope") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "SharePointEdition") == 0 || StringMatcher.Compare(aa, "Share Point Edition") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "ShowHiddenColumns") == 0 || StringMatcher.Compare(aa, "Show Hidden Columns") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "ShowPredefinedColumns") == 0 || StringMatcher.Compare(aa, "Show Predefined Columns") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "ShowVersionViews") == 0 || StringMatcher.Compare(aa, "Show Version Views") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "SSLClientCert") == 0 || StringMatcher.Compare(aa, "SSL Client Cert") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "SSLClientCertPassword") == 0 || StringMatcher.Compare(aa, "SSL Client Cert Password") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "SSLClientCertSubject") == 0 || StringMatcher.Compare(aa, "SSL Client Cert Subject") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "SSLClientCertType") == 0 || StringMatcher.Compare(aa, "SSL Client Cert Type") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "SSLServerCert") == 0 || StringMatcher.Compare(aa, "SSL Server Cert") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "SSODomain") == 0 || StringMatcher.Compare(aa, "SSO Domain") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "SSOLoginURL") == 0 || StringMatcher.Compare(aa, "SSO Login URL") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "SSOProperties") == 0 || StringMatcher.Compare(aa, "SSO Properties") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "State") == 0 || StringMatcher.Compare(aa, "State") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "STSURL") == 0 || StringMatcher.Compare(aa, "STSURL") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "Tables") == 0 || StringMatcher.Compare(aa, "Tables") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "Timeout") == 0 || StringMatcher.Compare(aa, "Timeout") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "UpperCaseIdentifiers") == 0 || StringMatcher.Compare(aa, "Upper Case Identifiers") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "URL") == 0 || StringMatcher.Compare(aa, "URL") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "UseDisplayNames") == 0 || StringMatcher.Compare(aa, "Use Display Names") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "UseEntityTypeName") == 0 || StringMatcher.Compare(aa, "Use Entity Type Name") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "UseNTLMV1") == 0 || StringMatcher.Compare(aa, "Use NTLMV1") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "User") == 0 || StringMatcher.Compare(aa, "User") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "UserDefinedViews") == 0 || StringMatcher.Compare(aa, "User Defined Views") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "UseSimpleNames") == 0 || StringMatcher.Compare(aa, "Use Simple Names") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "Verbosity") == 0 || StringMatcher.Compare(aa, "Verbosity") == 0)
        return true;
      else if(StringMatcher.Compare(aa, "Views") == 0 || StringMatcher.Compare(aa, "Views") == 0)
        return true;
      else
        return false;
    }
  }
}
