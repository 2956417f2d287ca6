/*
 * Removes one setting from the builder and puts the matching private backing field back to its
 * default. The key is first tried against the normalized UndocumentedProperties map, then against
 * a fixed list of setting names through _comparer. The base DbConnectionStringBuilder dictionary
 * holds the entries of the connection string, and each named setting also has its own field, so a
 * successful removal changes both and keeps them in step. Each success returns at once, so a call
 * changes at most one entry and at most one field.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.IO;

namespace ZenraRa {
  public partial class JSONConnectionStringBuilder : DbConnectionStringBuilder {


    #region Overrides 

    /// <summary>
    /// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
    /// Clears one setting and puts its backing field back to the default, so a property read after
    /// removal gives the same value as a builder that never held the key. Returns true only when
    /// the base dictionary actually held the key. If the key matches a known name but is absent, or
    /// matches no name, nothing is reset and the result is false.
    /// </summary>
    public override bool Remove(string key) {
      // The key is normalized before the lookup: any text matched by regex is stripped and the
      // rest is lower-cased. Two keys that differ only in case, or only in text the regex matches,
      // therefore find the same entry. The caller's original key is still used unchanged for every
      // comparison and base.Remove call below.
      if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
        // Returning here skips base.Remove, so the base dictionary is left as it was even if it
        // holds the same key. No named field is reset on this path either.
        return true;
      }
      // Every branch has this shape. The short-circuit && calls base.Remove only after the
      // comparer reports the key equal to that one name, so base is never touched for a
      // non-matching name. If the name matches but base.Remove returns false, no field changes and
      // the chain carries on to the later names. It then ends in the final return false, unless
      // the comparer also reports the key equal to a later name.
      if (_comparer.Compare(key, "Access Key") == 0 && base.Remove(key)) {
        // An empty string is the default for most text settings in this list. Writing it here
        // means a later read of the field no longer returns the removed value.
        this._AccessKey = "";
        return true;
      }

      if (_comparer.Compare(key, "Api Key") == 0 && base.Remove(key)) {
        this._ApiKey = "";
        return true;
      }

      if (_comparer.Compare(key, "Auth Key") == 0 && base.Remove(key)) {
        this._AuthKey = "";
        return true;
      }

      // The default here is the literal text "None", not an empty string. Code reading the field
      // after removal sees that word.
      if (_comparer.Compare(key, "Auth Scheme") == 0 && base.Remove(key)) {
        this._AuthScheme = "None";
        return true;
      }

      if (_comparer.Compare(key, "Auth Token") == 0 && base.Remove(key)) {
        this._AuthToken = "";
        return true;
      }

      // Boolean settings mostly reset to false. Four go back to true instead: Flatten Objects,
      // OAuth Include Callback URL, Proxy Auto Detect and Use Virtual Hosting.
      if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
        this._AutoCache = false;
        return true;
      }

      if (_comparer.Compare(key, "AWS Access Key") == 0 && base.Remove(key)) {
        this._AWSAccessKey = "";
        return true;
      }

      if (_comparer.Compare(key, "AWS Credentials File") == 0 && base.Remove(key)) {
        this._AWSCredentialsFile = "";
        return true;
      }

      // The profile field resets to the text "default" rather than to empty. A removed profile
      // name therefore falls back to that literal.
      if (_comparer.Compare(key, "AWS Credentials File Profile") == 0 && base.Remove(key)) {
        this._AWSCredentialsFileProfile = "default";
        return true;
      }

      if (_comparer.Compare(key, "AWS Principal ARN") == 0 && base.Remove(key)) {
        this._AWSPrincipalARN = "";
        return true;
      }

      // The region default is the upper-case literal "NORTHERNVIRGINIA". It is written straight
      // into the field without any lookup or conversion.
      if (_comparer.Compare(key, "AWS Region") == 0 && base.Remove(key)) {
        this._AWSRegion = "NORTHERNVIRGINIA";
        return true;
      }

      if (_comparer.Compare(key, "AWS Role ARN") == 0 && base.Remove(key)) {
        this._AWSRoleARN = "";
        return true;
      }

      if (_comparer.Compare(key, "AWS Secret Key") == 0 && base.Remove(key)) {
        this._AWSSecretKey = "";
        return true;
      }

      if (_comparer.Compare(key, "AWS Session Token") == 0 && base.Remove(key)) {
        this._AWSSessionToken = "";
        return true;
      }

      if (_comparer.Compare(key, "Azure Access Key") == 0 && base.Remove(key)) {
        this._AzureAccessKey = "";
        return true;
      }

      // Like the AWS region above, the Azure environment resets to an upper-case literal
      // ("GLOBAL") instead of to empty.
      if (_comparer.Compare(key, "Azure Environment") == 0 && base.Remove(key)) {
        this._AzureEnvironment = "GLOBAL";
        return true;
      }

      if (_comparer.Compare(key, "Azure Shared Access Signature") == 0 && base.Remove(key)) {
        this._AzureSharedAccessSignature = "";
        return true;
      }

      if (_comparer.Compare(key, "Azure Storage Account") == 0 && base.Remove(key)) {
        this._AzureStorageAccount = "";
        return true;
      }

      if (_comparer.Compare(key, "Azure Tenant") == 0 && base.Remove(key)) {
        this._AzureTenant = "";
        return true;
      }

      if (_comparer.Compare(key, "Backwards Compatibility Mode") == 0 && base.Remove(key)) {
        this._BackwardsCompatibilityMode = false;
        return true;
      }

      if (_comparer.Compare(key, "Browsable Schemas") == 0 && base.Remove(key)) {
        this._BrowsableSchemas = "";
        return true;
      }

      if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
        this._CacheConnection = "";
        return true;
      }

      // The default keeps the %APPDATA% token unexpanded. Nothing in this method expands it, so
      // the field holds the percent signs literally. The doubled backslashes in the source become
      // single backslashes in the value.
      if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
        this._CacheLocation = "%APPDATA%\\EvdeFen\\JSON Data Provider";
        return true;
      }

      if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) {
        this._CacheMetadata = false;
        return true;
      }

      if (_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key)) {
        this._CacheProvider = "";
        return true;
      }

      // Cache Tolerance is an integer field. Example: on a builder holding "Cache Tolerance=30",
      // Remove("Cache Tolerance") drops the entry, moves the field from 30 to 600 and returns
      // true. A second identical call finds nothing in base, leaves 600 in place and returns
      // false.
      if (_comparer.Compare(key, "Cache Tolerance") == 0 && base.Remove(key)) {
        this._CacheTolerance = 600;
        return true;
      }

      if (_comparer.Compare(key, "Callback URL") == 0 && base.Remove(key)) {
        this._CallbackURL = "";
        return true;
      }

      // Charset resets to "UTF-8" rather than to empty. The field always holds a named encoding
      // after removal.
      if (_comparer.Compare(key, "Charset") == 0 && base.Remove(key)) {
        this._Charset = "UTF-8";
        return true;
      }

      if (_comparer.Compare(key, "Connection Type") == 0 && base.Remove(key)) {
        this._ConnectionType = "Auto";
        return true;
      }

      if (_comparer.Compare(key, "Culture") == 0 && base.Remove(key)) {
        this._Culture = "";
        return true;
      }

      if (_comparer.Compare(key, "Custom Headers") == 0 && base.Remove(key)) {
        this._CustomHeaders = "";
        return true;
      }

      if (_comparer.Compare(key, "Custom Url Params") == 0 && base.Remove(key)) {
        this._CustomUrlParams = "";
        return true;
      }

      // Data Model resets to "Document". It is stored as a string, so the value is not checked
      // against any set of choices here.
      if (_comparer.Compare(key, "Data Model") == 0 && base.Remove(key)) {
        this._DataModel = "Document";
        return true;
      }

      if (_comparer.Compare(key, "Exclude Files") == 0 && base.Remove(key)) {
        this._ExcludeFiles = "";
        return true;
      }

      if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) {
        this._FirewallPassword = "";
        return true;
      }

      // Firewall Port resets to 0, while Proxy Port further down resets to 80. The two port
      // defaults are separate literals and are restored independently.
      if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) {
        this._FirewallPort = 0;
        return true;
      }

      if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) {
        this._FirewallServer = "";
        return true;
      }

      // Firewall Type goes back to "NONE" in upper case, while Auth Scheme above uses "None". Each
      // field gets its own literal exactly as written.
      if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) {
        this._FirewallType = "NONE";
        return true;
      }

      if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) {
        this._FirewallUser = "";
        return true;
      }

      if (_comparer.Compare(key, "Flatten Arrays") == 0 && base.Remove(key)) {
        this._FlattenArrays = "";
        return true;
      }

      if (_comparer.Compare(key, "Flatten Objects") == 0 && base.Remove(key)) {
        this._FlattenObjects = true;
        return true;
      }

      // Flatten Row Limit is an integer field restored to 250000. Removing Flatten Arrays or
      // Flatten Objects does not touch it.
      if (_comparer.Compare(key, "Flatten Row Limit") == 0 && base.Remove(key)) {
        this._FlattenRowLimit = 250000;
        return true;
      }

      if (_comparer.Compare(key, "Generate Schema Files") == 0 && base.Remove(key)) {
        this._GenerateSchemaFiles = "Never";
        return true;
      }

      if (_comparer.Compare(key, "Include Dropbox Team Resources") == 0 && base.Remove(key)) {
        this._IncludeDropboxTeamResources = false;
        return true;
      }

      // The default is one comma-joined string, "JSON,TXT", stored in a single string field and
      // not as a list.
      if (_comparer.Compare(key, "Include Files") == 0 && base.Remove(key)) {
        this._IncludeFiles = "JSON,TXT";
        return true;
      }

      if (_comparer.Compare(key, "Initiate OAuth") == 0 && base.Remove(key)) {
        this._InitiateOAuth = "OFF";
        return true;
      }

      // JSON Format resets to "JSON", while JSON Path next resets to empty. Removing one of these
      // settings leaves the other's current value alone.
      if (_comparer.Compare(key, "JSON Format") == 0 && base.Remove(key)) {
        this._JSONFormat = "JSON";
        return true;
      }

      if (_comparer.Compare(key, "JSON Path") == 0 && base.Remove(key)) {
        this._JSONPath = "";
        return true;
      }

      if (_comparer.Compare(key, "Kerberos KDC") == 0 && base.Remove(key)) {
        this._KerberosKDC = "";
        return true;
      }

      if (_comparer.Compare(key, "Kerberos Keytab File") == 0 && base.Remove(key)) {
        this._KerberosKeytabFile = "";
        return true;
      }

      if (_comparer.Compare(key, "Kerberos Realm") == 0 && base.Remove(key)) {
        this._KerberosRealm = "";
        return true;
      }

      if (_comparer.Compare(key, "Kerberos Service KDC") == 0 && base.Remove(key)) {
        this._KerberosServiceKDC = "";
        return true;
      }

      if (_comparer.Compare(key, "Kerberos Service Realm") == 0 && base.Remove(key)) {
        this._KerberosServiceRealm = "";
        return true;
      }

      if (_comparer.Compare(key, "Kerberos SPN") == 0 && base.Remove(key)) {
        this._KerberosSPN = "";
        return true;
      }

      if (_comparer.Compare(key, "Kerberos Ticket Cache") == 0 && base.Remove(key)) {
        this._KerberosTicketCache = "";
        return true;
      }

      // This default equals the Cache Location default with a \Schema segment added. The two are
      // independent literals, so changing one does not change the other.
      if (_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
        this._Location = "%APPDATA%\\EvdeFen\\JSON Data Provider\\Schema";
        return true;
      }

      if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
        this._Logfile = "";
        return true;
      }

      if (_comparer.Compare(key, "Log Modules") == 0 && base.Remove(key)) {
        this._LogModules = "";
        return true;
      }

      // Maximum Column Size is an integer field reset to 16000.
      if (_comparer.Compare(key, "Maximum Column Size") == 0 && base.Remove(key)) {
        this._MaximumColumnSize = 16000;
        return true;
      }

      // Both Max Log File Count and Max Rows are given -1. The method only restores that number
      // and applies no other rule to it.
      if (_comparer.Compare(key, "Max Log File Count") == 0 && base.Remove(key)) {
        this._MaxLogFileCount = -1;
        return true;
      }

      // Max Log File Size is a string field, so its default keeps the unit inside the text, as
      // "100MB". Row Scan Depth and Verbosity below are also string fields, holding "100" and "1".
      if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
        this._MaxLogFileSize = "100MB";
        return true;
      }

      if (_comparer.Compare(key, "Max Rows") == 0 && base.Remove(key)) {
        this._MaxRows = -1;
        return true;
      }

      if (_comparer.Compare(key, "Metadata Discovery URI") == 0 && base.Remove(key)) {
        this._MetadataDiscoveryURI = "";
        return true;
      }

      if (_comparer.Compare(key, "MFA Serial Number") == 0 && base.Remove(key)) {
        this._MFASerialNumber = "";
        return true;
      }

      if (_comparer.Compare(key, "MFA Token") == 0 && base.Remove(key)) {
        this._MFAToken = "";
        return true;
      }

      // The OAuth settings that follow are separate keys, each with its own field. Removing one
      // token or URL leaves every other OAuth field as it was.
      if (_comparer.Compare(key, "OAuth Access Token") == 0 && base.Remove(key)) {
        this._OAuthAccessToken = "";
        return true;
      }

      if (_comparer.Compare(key, "OAuth Access Token Secret") == 0 && base.Remove(key)) {
        this._OAuthAccessTokenSecret = "";
        return true;
      }

      if (_comparer.Compare(key, "OAuth Access Token URL") == 0 && base.Remove(key)) {
        this._OAuthAccessTokenURL = "";
        return true;
      }

      if (_comparer.Compare(key, "OAuth Authorization URL") == 0 && base.Remove(key)) {
        this._OAuthAuthorizationURL = "";
        return true;
      }

      if (_comparer.Compare(key, "OAuth Client Id") == 0 && base.Remove(key)) {
        this._OAuthClientId = "";
        return true;
      }

      if (_comparer.Compare(key, "OAuth Client Secret") == 0 && base.Remove(key)) {
        this._OAuthClientSecret = "";
        return true;
      }

      // OAuth Expires In is a string field reset to empty. OAuth JWT Validity Time below is a
      // number reset to 3600.
      if (_comparer.Compare(key, "OAuth Expires In") == 0 && base.Remove(key)) {
        this._OAuthExpiresIn = "";
        return true;
      }

      // The grant type resets to "CODE", and OAuth Version further down resets to "Disabled". Both
      // are stored as plain strings.
      if (_comparer.Compare(key, "OAuth Grant Type") == 0 && base.Remove(key)) {
        this._OAuthGrantType = "CODE";
        return true;
      }

      if (_comparer.Compare(key, "OAuth Include Callback URL") == 0 && base.Remove(key)) {
        this._OAuthIncludeCallbackURL = true;
        return true;
      }

      if (_comparer.Compare(key, "OAuth JWT Audience") == 0 && base.Remove(key)) {
        this._OAuthJWTAudience = "";
        return true;
      }

      if (_comparer.Compare(key, "OAuth JWT Cert") == 0 && base.Remove(key)) {
        this._OAuthJWTCert = "";
        return true;
      }

      if (_comparer.Compare(key, "OAuth JWT Cert Password") == 0 && base.Remove(key)) {
        this._OAuthJWTCertPassword = "";
        return true;
      }

      // "*" is the default subject for this certificate and for both the SSH and SSL
      // client-certificate subjects below.
      if (_comparer.Compare(key, "OAuth JWT Cert Subject") == 0 && base.Remove(key)) {
        this._OAuthJWTCertSubject = "*";
        return true;
      }

      // OAuth JWT Cert Type and SSL Client Cert Type both reset to "USER". SSH Client Cert Type
      // resets to "PEMKEY_FILE" instead.
      if (_comparer.Compare(key, "OAuth JWT Cert Type") == 0 && base.Remove(key)) {
        this._OAuthJWTCertType = "USER";
        return true;
      }

      if (_comparer.Compare(key, "OAuth JWT Issuer") == 0 && base.Remove(key)) {
        this._OAuthJWTIssuer = "";
        return true;
      }

      if (_comparer.Compare(key, "OAuth JWT Subject") == 0 && base.Remove(key)) {
        this._OAuthJWTSubject = "";
        return true;
      }

      // The integer 3600 is restored as is, with no unit conversion in this method.
      if (_comparer.Compare(key, "OAuth JWT Validity Time") == 0 && base.Remove(key)) {
        this._OAuthJWTValidityTime = 3600;
        return true;
      }

      if (_comparer.Compare(key, "OAuth Params") == 0 && base.Remove(key)) {
        this._OAuthParams = "";
        return true;
      }

      if (_comparer.Compare(key, "OAuth Password Grant Mode") == 0 && base.Remove(key)) {
        this._OAuthPasswordGrantMode = "Post";
        return true;
      }

      if (_comparer.Compare(key, "OAuth Refresh Token") == 0 && base.Remove(key)) {
        this._OAuthRefreshToken = "";
        return true;
      }

      if (_comparer.Compare(key, "OAuth Refresh Token URL") == 0 && base.Remove(key)) {
        this._OAuthRefreshTokenURL = "";
        return true;
      }

      if (_comparer.Compare(key, "OAuth Request Token URL") == 0 && base.Remove(key)) {
        this._OAuthRequestTokenURL = "";
        return true;
      }

      // This default is a file path under the same %APPDATA% folder as Cache Location. It is also
      // kept unexpanded.
      if (_comparer.Compare(key, "OAuth Settings Location") == 0 && base.Remove(key)) {
        this._OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\JSON Data Provider\\OAuthSettings.txt";
        return true;
      }

      if (_comparer.Compare(key, "OAuth Token Timestamp") == 0 && base.Remove(key)) {
        this._OAuthTokenTimestamp = "";
        return true;
      }

      if (_comparer.Compare(key, "OAuth Verifier") == 0 && base.Remove(key)) {
        this._OAuthVerifier = "";
        return true;
      }

      if (_comparer.Compare(key, "OAuth Version") == 0 && base.Remove(key)) {
        this._OAuthVersion = "Disabled";
        return true;
      }

      if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) {
        this._Offline = false;
        return true;
      }

      if (_comparer.Compare(key, "Oracle Namespace") == 0 && base.Remove(key)) {
        this._OracleNamespace = "";
        return true;
      }

      if (_comparer.Compare(key, "Other") == 0 && base.Remove(key)) {
        this._Other = "";
        return true;
      }

      // Pagesize is an integer field restored to 1000.
      if (_comparer.Compare(key, "Pagesize") == 0 && base.Remove(key)) {
        this._Pagesize = 1000;
        return true;
      }

      // Password and the other secret-bearing fields, such as keys, tokens and certificate
      // passwords, are set back to empty strings. After removal those fields no longer refer to
      // the removed text.
      if (_comparer.Compare(key, "Password") == 0 && base.Remove(key)) {
        this._Password = "";
        return true;
      }

      // Path Separator resets to "_" and URI Separator below resets to ",". The two separators are
      // distinct settings with different defaults.
      if (_comparer.Compare(key, "Path Separator") == 0 && base.Remove(key)) {
        this._PathSeparator = "_";
        return true;
      }

      if (_comparer.Compare(key, "Project Id") == 0 && base.Remove(key)) {
        this._ProjectId = "";
        return true;
      }

      // Proxy Auth Scheme resets to "BASIC", not to the "None" used by Auth Scheme. Proxy SSL Type
      // below resets to "AUTO".
      if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) {
        this._ProxyAuthScheme = "BASIC";
        return true;
      }

      if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) {
        this._ProxyAutoDetect = true;
        return true;
      }

      if (_comparer.Compare(key, "Proxy Exceptions") == 0 && base.Remove(key)) {
        this._ProxyExceptions = "";
        return true;
      }

      if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) {
        this._ProxyPassword = "";
        return true;
      }

      // Proxy Port is an integer field reset to 80.
      if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) {
        this._ProxyPort = 80;
        return true;
      }

      if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) {
        this._ProxyServer = "";
        return true;
      }

      if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) {
        this._ProxySSLType = "AUTO";
        return true;
      }

      if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) {
        this._ProxyUser = "";
        return true;
      }

      if (_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key)) {
        this._PseudoColumns = "";
        return true;
      }

      // Qualify Columns resets to the literal "None".
      if (_comparer.Compare(key, "Qualify Columns") == 0 && base.Remove(key)) {
        this._QualifyColumns = "None";
        return true;
      }

      if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) {
        this._Readonly = false;
        return true;
      }

      if (_comparer.Compare(key, "Region") == 0 && base.Remove(key)) {
        this._Region = "";
        return true;
      }

      if (_comparer.Compare(key, "Row Scan Depth") == 0 && base.Remove(key)) {
        this._RowScanDepth = "100";
        return true;
      }

      // RTK is reset to an empty string, like the other plain text settings.
      if (_comparer.Compare(key, "RTK") == 0 && base.Remove(key)) {
        this._RTK = "";
        return true;
      }

      if (_comparer.Compare(key, "Scope") == 0 && base.Remove(key)) {
        this._Scope = "";
        return true;
      }

      if (_comparer.Compare(key, "Secret Key") == 0 && base.Remove(key)) {
        this._SecretKey = "";
        return true;
      }

      if (_comparer.Compare(key, "Server Side Encryption") == 0 && base.Remove(key)) {
        this._ServerSideEncryption = "OFF";
        return true;
      }

      // Share Point Edition resets to "SharePointOnline".
      if (_comparer.Compare(key, "Share Point Edition") == 0 && base.Remove(key)) {
        this._SharePointEdition = "SharePointOnline";
        return true;
      }

      if (_comparer.Compare(key, "Simple Upload Limit") == 0 && base.Remove(key)) {
        this._SimpleUploadLimit = "";
        return true;
      }

      // SSH Auth Mode resets to "Password". Because each SSH setting is its own key, removing it
      // leaves the SSH Client Cert fields as they are.
      if (_comparer.Compare(key, "SSH Auth Mode") == 0 && base.Remove(key)) {
        this._SSHAuthMode = "Password";
        return true;
      }

      if (_comparer.Compare(key, "SSH Client Cert") == 0 && base.Remove(key)) {
        this._SSHClientCert = "";
        return true;
      }

      if (_comparer.Compare(key, "SSH Client Cert Password") == 0 && base.Remove(key)) {
        this._SSHClientCertPassword = "";
        return true;
      }

      if (_comparer.Compare(key, "SSH Client Cert Subject") == 0 && base.Remove(key)) {
        this._SSHClientCertSubject = "*";
        return true;
      }

      if (_comparer.Compare(key, "SSH Client Cert Type") == 0 && base.Remove(key)) {
        this._SSHClientCertType = "PEMKEY_FILE";
        return true;
      }

      if (_comparer.Compare(key, "SSH Password") == 0 && base.Remove(key)) {
        this._SSHPassword = "";
        return true;
      }

      if (_comparer.Compare(key, "SSH User") == 0 && base.Remove(key)) {
        this._SSHUser = "";
        return true;
      }

      if (_comparer.Compare(key, "SSL Client Cert") == 0 && base.Remove(key)) {
        this._SSLClientCert = "";
        return true;
      }

      if (_comparer.Compare(key, "SSL Client Cert Password") == 0 && base.Remove(key)) {
        this._SSLClientCertPassword = "";
        return true;
      }

      if (_comparer.Compare(key, "SSL Client Cert Subject") == 0 && base.Remove(key)) {
        this._SSLClientCertSubject = "*";
        return true;
      }

      if (_comparer.Compare(key, "SSL Client Cert Type") == 0 && base.Remove(key)) {
        this._SSLClientCertType = "USER";
        return true;
      }

      // SSL Mode resets to "AUTOMATIC", while SSL Server Cert below resets to empty.
      if (_comparer.Compare(key, "SSL Mode") == 0 && base.Remove(key)) {
        this._SSLMode = "AUTOMATIC";
        return true;
      }

      if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key)) {
        this._SSLServerCert = "";
        return true;
      }

      if (_comparer.Compare(key, "SSO Login URL") == 0 && base.Remove(key)) {
        this._SSOLoginURL = "";
        return true;
      }

      if (_comparer.Compare(key, "SSO Properties") == 0 && base.Remove(key)) {
        this._SSOProperties = "";
        return true;
      }

      if (_comparer.Compare(key, "Storage Base URL") == 0 && base.Remove(key)) {
        this._StorageBaseURL = "";
        return true;
      }

      if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
        this._Tables = "";
        return true;
      }

      // Timeout is an integer field restored to 60.
      if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
        this._Timeout = 60;
        return true;
      }

      // Type Detection Scheme resets to "RowScan", and Row Scan Depth above resets separately to
      // "100". Removing one never resets the other.
      if (_comparer.Compare(key, "Type Detection Scheme") == 0 && base.Remove(key)) {
        this._TypeDetectionScheme = "RowScan";
        return true;
      }

      if (_comparer.Compare(key, "URI") == 0 && base.Remove(key)) {
        this._URI = "";
        return true;
      }

      if (_comparer.Compare(key, "URI Separator") == 0 && base.Remove(key)) {
        this._URISeparator = ",";
        return true;
      }

      if (_comparer.Compare(key, "User") == 0 && base.Remove(key)) {
        this._User = "";
        return true;
      }

      if (_comparer.Compare(key, "User Defined Views") == 0 && base.Remove(key)) {
        this._UserDefinedViews = "";
        return true;
      }

      if (_comparer.Compare(key, "Use Virtual Hosting") == 0 && base.Remove(key)) {
        this._UseVirtualHosting = true;
        return true;
      }

      // Verbosity is a string field, so its default is the text "1" rather than a number.
      if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
        this._Verbosity = "1";
        return true;
      }

      if (_comparer.Compare(key, "Views") == 0 && base.Remove(key)) {
        this._Views = "";
        return true;
      }

      // This line is reached when no branch succeeded. Either the undocumented map lacked the
      // normalized key and the key matched no listed name, or it matched a name the base
      // dictionary did not hold. In the no-name case base.Remove is never called, so the base
      // dictionary keeps any entry it has under that key.
      return false;
    }
		#endregion
  }
}
