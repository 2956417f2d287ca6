/*
 * Removes one connection-string keyword from this builder and puts the matching strongly typed
 * backing field back to a fixed reset value. A key is first normalized and looked up in the
 * UndocumentedProperties store; only if that removal fails is it compared, one name at a time,
 * against a fixed list of keyword names using _comparer. For each listed name, the base
 * DbConnectionStringBuilder entry is removed before the backing field is overwritten, so the
 * string form and the field move together. Any key that matches nothing, or whose base entry is
 * already absent, ends with a false result and leaves all state unchanged.
 */
using System.ComponentModel;
using System.Data.Common;

namespace ZenraRa {
  public partial class ExcelConnectionStringBuilder : DbConnectionStringBuilder
  {
    /// <summary>
    /// Returns true when something was actually removed, either from UndocumentedProperties or from
    /// the base keyword store. A listed name only counts when base.Remove also succeeds. For
    /// example, Remove("Timeout") on a builder that never had Timeout set reaches the Timeout
    /// branch, gets false from base.Remove, skips the reset, and finally returns false.
    /// </summary>
    public override bool Remove(string key) {
      // The undocumented store is keyed by a normalized form of the key: regex matches are deleted
      // and the rest is lowercased with the invariant culture, so lookups do not depend on the
      // current culture. This check runs first. If a key matches an undocumented entry, the named
      // branches below never run for that call.
      if(UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
        // Returning here skips base.Remove, so an undocumented property is removed only from its
        // own store and not from the base keyword collection.
        return true;
      }
      // Each branch follows the same pattern. _comparer decides whether the key names this
      // property; base.Remove must then report that an entry existed; only then is the field reset
      // and true returned. Because of the && short-circuit, base.Remove is called only for a
      // matching name. A match whose base entry is missing falls through to the following
      // comparisons instead of returning.
      if(_comparer.Compare(key, "Access Key") == 0 && base.Remove(key)) {
        // Assigning the field directly, rather than going through a property setter, avoids
        // writing the entry back into the base store that base.Remove just cleared.
        _AccessKey = "";
        return true;
      }
      if(_comparer.Compare(key, "Allow Formula") == 0 && base.Remove(key)) {
        // Not every boolean resets to false. This one, and several later ones such as Buffer
        // Changes, Include Custom Names and Recalculate, are set back to true.
        _AllowFormula = true;
        return true;
      }
      if(_comparer.Compare(key, "Auth Key") == 0 && base.Remove(key)) {
        _AuthKey = "";
        return true;
      }
      if(_comparer.Compare(key, "Auth Scheme") == 0 && base.Remove(key)) {
        // The reset value is the literal string "None", not an empty string, so code that reads
        // this field after a removal sees a named scheme rather than nothing.
        _AuthScheme = "None";
        return true;
      }
      if(_comparer.Compare(key, "Auth Token") == 0 && base.Remove(key)) {
        _AuthToken = "";
        return true;
      }
      if(_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
        _AutoCache = false;
        return true;
      }
      if(_comparer.Compare(key, "AWS Access Key") == 0 && base.Remove(key)) {
        _AWSAccessKey = "";
        return true;
      }
      if(_comparer.Compare(key, "AWS Principal ARN") == 0 && base.Remove(key)) {
        _AWSPrincipalARN = "";
        return true;
      }
      if(_comparer.Compare(key, "AWS Region") == 0 && base.Remove(key)) {
        // A removed region is restored to a named constant string instead of being cleared. The
        // same is done for other choice-style options such as Azure Environment and Firewall Type.
        _AWSRegion = "NORTHERNVIRGINIA";
        return true;
      }
      if(_comparer.Compare(key, "AWS Role ARN") == 0 && base.Remove(key)) {
        _AWSRoleARN = "";
        return true;
      }
      if(_comparer.Compare(key, "AWS Secret Key") == 0 && base.Remove(key)) {
        _AWSSecretKey = "";
        return true;
      }
      if(_comparer.Compare(key, "AWS Session Token") == 0 && base.Remove(key)) {
        _AWSSessionToken = "";
        return true;
      }
      if(_comparer.Compare(key, "Azure Access Key") == 0 && base.Remove(key)) {
        _AzureAccessKey = "";
        return true;
      }
      if(_comparer.Compare(key, "Azure Environment") == 0 && base.Remove(key)) {
        _AzureEnvironment = "GLOBAL";
        return true;
      }
      if(_comparer.Compare(key, "Azure Shared Access Signature") == 0 && base.Remove(key)) {
        _AzureSharedAccessSignature = "";
        return true;
      }
      if(_comparer.Compare(key, "Azure Storage Account") == 0 && base.Remove(key)) {
        _AzureStorageAccount = "";
        return true;
      }
      if(_comparer.Compare(key, "Azure Tenant") == 0 && base.Remove(key)) {
        _AzureTenant = "";
        return true;
      }
      if(_comparer.Compare(key, "Batch Size") == 0 && base.Remove(key)) {
        // Numeric options reset to specific integers. Batch Size goes back to 0, while others
        // below use values such as 600, 255 or -1.
        _BatchSize = 0;
        return true;
      }
      if(_comparer.Compare(key, "Browsable Schemas") == 0 && base.Remove(key)) {
        _BrowsableSchemas = "";
        return true;
      }
      if(_comparer.Compare(key, "Buffer Changes") == 0 && base.Remove(key)) {
        _BufferChanges = true;
        return true;
      }
      if(_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
        _CacheConnection = "";
        return true;
      }
      if(_comparer.Compare(key, "Cache Driver") == 0 && base.Remove(key)) {
        _CacheDriver = "";
        return true;
      }
      if(_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
        // The reset path keeps the %APPDATA% token as literal text. Nothing in this method expands
        // the environment variable.
        _CacheLocation = "%APPDATA%\\EvdeFen\\Excel Data Provider";
        return true;
      }
      if(_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) {
        _CacheMetadata = false;
        return true;
      }
      if(_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key)) {
        _CacheProvider = "";
        return true;
      }
      if(_comparer.Compare(key, "Cache Tolerance") == 0 && base.Remove(key)) {
        // Cache Tolerance resets to the integer 600, which differs from its neighbours that reset
        // to empty strings or false.
        _CacheTolerance = 600;
        return true;
      }
      if(_comparer.Compare(key, "Callback URL") == 0 && base.Remove(key)) {
        _CallbackURL = "";
        return true;
      }
      if(_comparer.Compare(key, "Charset") == 0 && base.Remove(key)) {
        _Charset = "UTF-8";
        return true;
      }
      if(_comparer.Compare(key, "Client Culture") == 0 && base.Remove(key)) {
        _ClientCulture = "";
        return true;
      }
      if(_comparer.Compare(key, "Connection Type") == 0 && base.Remove(key)) {
        _ConnectionType = "Auto";
        return true;
      }
      if(_comparer.Compare(key, "Culture") == 0 && base.Remove(key)) {
        _Culture = "";
        return true;
      }
      if(_comparer.Compare(key, "Custom Headers") == 0 && base.Remove(key)) {
        _CustomHeaders = "";
        return true;
      }
      if(_comparer.Compare(key, "Custom Url Params") == 0 && base.Remove(key)) {
        _CustomUrlParams = "";
        return true;
      }
      if(_comparer.Compare(key, "Default Domain") == 0 && base.Remove(key)) {
        _DefaultDomain = "";
        return true;
      }
      if(_comparer.Compare(key, "Define Tables") == 0 && base.Remove(key)) {
        _DefineTables = "";
        return true;
      }
      if(_comparer.Compare(key, "Empty Value Mode") == 0 && base.Remove(key)) {
        _EmptyValueMode = "ReadAsEmpty";
        return true;
      }
      if(_comparer.Compare(key, "Enable Foreign Key Detection") == 0 && base.Remove(key)) {
        _EnableForeignKeyDetection = false;
        return true;
      }
      if(_comparer.Compare(key, "Enable Ole Db Compatibility") == 0 && base.Remove(key)) {
        _EnableOleDbCompatibility = false;
        return true;
      }
      if(_comparer.Compare(key, "Excel File") == 0 && base.Remove(key)) {
        _ExcelFile = "";
        return true;
      }
      if(_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) {
        _FirewallPassword = "";
        return true;
      }
      if(_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) {
        // Firewall Port resets to 0, while Proxy Port further down resets to 80. The two port
        // fields therefore do not share a reset value.
        _FirewallPort = 0;
        return true;
      }
      if(_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) {
        _FirewallServer = "";
        return true;
      }
      if(_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) {
        _FirewallType = "NONE";
        return true;
      }
      if(_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) {
        _FirewallUser = "";
        return true;
      }
      if(_comparer.Compare(key, "Has Cross Sheet References") == 0 && base.Remove(key)) {
        _HasCrossSheetReferences = false;
        return true;
      }
      if(_comparer.Compare(key, "Header") == 0 && base.Remove(key)) {
        // Header is stored as a string field, so its reset value is the text "true" rather than a
        // bool.
        _Header = "true";
        return true;
      }
      if(_comparer.Compare(key, "Ignore Calc Error") == 0 && base.Remove(key)) {
        _IgnoreCalcError = false;
        return true;
      }
      if(_comparer.Compare(key, "Include Custom Names") == 0 && base.Remove(key)) {
        _IncludeCustomNames = true;
        return true;
      }
      if(_comparer.Compare(key, "Include Dropbox Team Resources") == 0 && base.Remove(key)) {
        _IncludeDropboxTeamResources = false;
        return true;
      }
      if(_comparer.Compare(key, "Include Dual Table") == 0 && base.Remove(key)) {
        _IncludeDualTable = false;
        return true;
      }
      if(_comparer.Compare(key, "Initiate OAuth") == 0 && base.Remove(key)) {
        _InitiateOAuth = "GETANDREFRESH";
        return true;
      }
      if(_comparer.Compare(key, "Kerberos KDC") == 0 && base.Remove(key)) {
        _KerberosKDC = "";
        return true;
      }
      if(_comparer.Compare(key, "Kerberos Keytab File") == 0 && base.Remove(key)) {
        _KerberosKeytabFile = "";
        return true;
      }
      if(_comparer.Compare(key, "Kerberos Realm") == 0 && base.Remove(key)) {
        _KerberosRealm = "";
        return true;
      }
      if(_comparer.Compare(key, "Kerberos Service KDC") == 0 && base.Remove(key)) {
        _KerberosServiceKDC = "";
        return true;
      }
      if(_comparer.Compare(key, "Kerberos Service Realm") == 0 && base.Remove(key)) {
        _KerberosServiceRealm = "";
        return true;
      }
      if(_comparer.Compare(key, "Kerberos SPN") == 0 && base.Remove(key)) {
        _KerberosSPN = "";
        return true;
      }
      if(_comparer.Compare(key, "Kerberos Ticket Cache") == 0 && base.Remove(key)) {
        _KerberosTicketCache = "";
        return true;
      }
      if(_comparer.Compare(key, "Limit Key Size") == 0 && base.Remove(key)) {
        // Limit Key Size resets to 255.
        _LimitKeySize = 255;
        return true;
      }
      if(_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
        // Location resets to a path one folder below the Cache Location reset value. The path ends
        // in a Schema subfolder and, like that one, is not expanded here.
        _Location = "%APPDATA%\\EvdeFen\\Excel Data Provider\\Schema";
        return true;
      }
      if(_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
        _Logfile = "";
        return true;
      }
      if(_comparer.Compare(key, "Log Modules") == 0 && base.Remove(key)) {
        _LogModules = "";
        return true;
      }
      if(_comparer.Compare(key, "Map Bigint To Varchar") == 0 && base.Remove(key)) {
        _MapBigintToVarchar = false;
        return true;
      }
      if(_comparer.Compare(key, "Map To Int") == 0 && base.Remove(key)) {
        _MapToInt = false;
        return true;
      }
      if(_comparer.Compare(key, "Map To Long Varchar") == 0 && base.Remove(key)) {
        // This mapping option is a string field, so its reset value is the text "-1" rather than
        // an integer.
        _MapToLongVarchar = "-1";
        return true;
      }
      if(_comparer.Compare(key, "Map To WVarchar") == 0 && base.Remove(key)) {
        _MapToWVarchar = true;
        return true;
      }
      if(_comparer.Compare(key, "Maximum Column Size") == 0 && base.Remove(key)) {
        // Maximum Column Size resets to 16000.
        _MaximumColumnSize = 16000;
        return true;
      }
      if(_comparer.Compare(key, "Max Log File Count") == 0 && base.Remove(key)) {
        // Max Log File Count resets to -1, the same integer that Max Rows uses below.
        _MaxLogFileCount = -1;
        return true;
      }
      if(_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
        // The size is kept as the string "100MB". This method does not parse it into a byte count.
        _MaxLogFileSize = "100MB";
        return true;
      }
      if(_comparer.Compare(key, "Max Rows") == 0 && base.Remove(key)) {
        // Max Rows resets to -1.
        _MaxRows = -1;
        return true;
      }
      if(_comparer.Compare(key, "MFA Serial Number") == 0 && base.Remove(key)) {
        _MFASerialNumber = "";
        return true;
      }
      if(_comparer.Compare(key, "MFA Token") == 0 && base.Remove(key)) {
        _MFAToken = "";
        return true;
      }
      if(_comparer.Compare(key, "Null Value Mode") == 0 && base.Remove(key)) {
        _NullValueMode = "ReadAsNull";
        return true;
      }
      if(_comparer.Compare(key, "Null Values") == 0 && base.Remove(key)) {
        _NullValues = "";
        return true;
      }
      if(_comparer.Compare(key, "OAuth Access Token URL") == 0 && base.Remove(key)) {
        _OAuthAccessTokenURL = "";
        return true;
      }
      if(_comparer.Compare(key, "OAuth Authorization URL") == 0 && base.Remove(key)) {
        _OAuthAuthorizationURL = "";
        return true;
      }
      if(_comparer.Compare(key, "OAuth Client Id") == 0 && base.Remove(key)) {
        _OAuthClientId = "";
        return true;
      }
      if(_comparer.Compare(key, "OAuth Client Secret") == 0 && base.Remove(key)) {
        _OAuthClientSecret = "";
        return true;
      }
      if(_comparer.Compare(key, "OAuth Grant Type") == 0 && base.Remove(key)) {
        _OAuthGrantType = "CODE";
        return true;
      }
      if(_comparer.Compare(key, "OAuth Include Callback URL") == 0 && base.Remove(key)) {
        _OAuthIncludeCallbackURL = true;
        return true;
      }
      if(_comparer.Compare(key, "OAuth JWT Cert") == 0 && base.Remove(key)) {
        _OAuthJWTCert = "";
        return true;
      }
      if(_comparer.Compare(key, "OAuth JWT Cert Password") == 0 && base.Remove(key)) {
        _OAuthJWTCertPassword = "";
        return true;
      }
      if(_comparer.Compare(key, "OAuth JWT Cert Subject") == 0 && base.Remove(key)) {
        // Certificate subject fields reset to "*" rather than to an empty string. SSL Client Cert
        // Subject below does the same.
        _OAuthJWTCertSubject = "*";
        return true;
      }
      if(_comparer.Compare(key, "OAuth JWT Cert Type") == 0 && base.Remove(key)) {
        _OAuthJWTCertType = "USER";
        return true;
      }
      if(_comparer.Compare(key, "OAuth JWT Issuer") == 0 && base.Remove(key)) {
        _OAuthJWTIssuer = "";
        return true;
      }
      if(_comparer.Compare(key, "OAuth JWT Subject") == 0 && base.Remove(key)) {
        _OAuthJWTSubject = "";
        return true;
      }
      if(_comparer.Compare(key, "OAuth Params") == 0 && base.Remove(key)) {
        _OAuthParams = "";
        return true;
      }
      if(_comparer.Compare(key, "OAuth Password Grant Mode") == 0 && base.Remove(key)) {
        _OAuthPasswordGrantMode = "Post";
        return true;
      }
      if(_comparer.Compare(key, "OAuth Refresh Token URL") == 0 && base.Remove(key)) {
        _OAuthRefreshTokenURL = "";
        return true;
      }
      if(_comparer.Compare(key, "OAuth Request Token URL") == 0 && base.Remove(key)) {
        _OAuthRequestTokenURL = "";
        return true;
      }
      if(_comparer.Compare(key, "OAuth Verifier") == 0 && base.Remove(key)) {
        _OAuthVerifier = "";
        return true;
      }
      if(_comparer.Compare(key, "OAuth Version") == 0 && base.Remove(key)) {
        _OAuthVersion = "Disabled";
        return true;
      }
      if(_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) {
        _Offline = false;
        return true;
      }
      if(_comparer.Compare(key, "Oracle Namespace") == 0 && base.Remove(key)) {
        _OracleNamespace = "";
        return true;
      }
      if(_comparer.Compare(key, "Orientation") == 0 && base.Remove(key)) {
        _Orientation = "Vertical";
        return true;
      }
      if(_comparer.Compare(key, "Other") == 0 && base.Remove(key)) {
        _Other = "";
        return true;
      }
      if(_comparer.Compare(key, "Password") == 0 && base.Remove(key)) {
        // Credential fields such as this one are reset only by overwriting the field with an empty
        // string after the base entry is removed.
        _Password = "";
        return true;
      }
      if(_comparer.Compare(key, "Project Id") == 0 && base.Remove(key)) {
        _ProjectId = "";
        return true;
      }
      if(_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) {
        _ProxyAuthScheme = "BASIC";
        return true;
      }
      if(_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) {
        _ProxyAutoDetect = true;
        return true;
      }
      if(_comparer.Compare(key, "Proxy Exceptions") == 0 && base.Remove(key)) {
        _ProxyExceptions = "";
        return true;
      }
      if(_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) {
        _ProxyPassword = "";
        return true;
      }
      if(_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) {
        // Proxy Port resets to 80, not to 0 like Firewall Port.
        _ProxyPort = 80;
        return true;
      }
      if(_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) {
        _ProxyServer = "";
        return true;
      }
      if(_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) {
        _ProxySSLType = "AUTO";
        return true;
      }
      if(_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) {
        _ProxyUser = "";
        return true;
      }
      if(_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key)) {
        _PseudoColumns = "";
        return true;
      }
      if(_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) {
        _Readonly = false;
        return true;
      }
      if(_comparer.Compare(key, "Recalculate") == 0 && base.Remove(key)) {
        _Recalculate = true;
        return true;
      }
      if(_comparer.Compare(key, "Region") == 0 && base.Remove(key)) {
        _Region = "";
        return true;
      }
      if(_comparer.Compare(key, "Row Scan Depth") == 0 && base.Remove(key)) {
        // Row Scan Depth resets to 15.
        _RowScanDepth = 15;
        return true;
      }
      if(_comparer.Compare(key, "RTK") == 0 && base.Remove(key)) {
        _RTK = "";
        return true;
      }
      if(_comparer.Compare(key, "Scope") == 0 && base.Remove(key)) {
        _Scope = "";
        return true;
      }
      if(_comparer.Compare(key, "Secret Key") == 0 && base.Remove(key)) {
        _SecretKey = "";
        return true;
      }
      if(_comparer.Compare(key, "Share Point Edition") == 0 && base.Remove(key)) {
        _SharePointEdition = "SharePointOnline";
        return true;
      }
      if(_comparer.Compare(key, "Show Empty Rows") == 0 && base.Remove(key)) {
        _ShowEmptyRows = false;
        return true;
      }
      if(_comparer.Compare(key, "Skip Top") == 0 && base.Remove(key)) {
        _SkipTop = 0;
        return true;
      }
      if(_comparer.Compare(key, "SQLDBMS Name") == 0 && base.Remove(key)) {
        _SQLDBMSName = "";
        return true;
      }
      if(_comparer.Compare(key, "SSH Auth Mode") == 0 && base.Remove(key)) {
        _SSHAuthMode = "Password";
        return true;
      }
      if(_comparer.Compare(key, "SSH Client Cert") == 0 && base.Remove(key)) {
        _SSHClientCert = "";
        return true;
      }
      if(_comparer.Compare(key, "SSH Client Cert Password") == 0 && base.Remove(key)) {
        _SSHClientCertPassword = "";
        return true;
      }
      if(_comparer.Compare(key, "SSH Client Cert Type") == 0 && base.Remove(key)) {
        _SSHClientCertType = "PUBLIC_KEY_FILE";
        return true;
      }
      if(_comparer.Compare(key, "SSH Password") == 0 && base.Remove(key)) {
        _SSHPassword = "";
        return true;
      }
      if(_comparer.Compare(key, "SSH User") == 0 && base.Remove(key)) {
        _SSHUser = "";
        return true;
      }
      if(_comparer.Compare(key, "SSL Client Cert") == 0 && base.Remove(key)) {
        _SSLClientCert = "";
        return true;
      }
      if(_comparer.Compare(key, "SSL Client Cert Password") == 0 && base.Remove(key)) {
        _SSLClientCertPassword = "";
        return true;
      }
      if(_comparer.Compare(key, "SSL Client Cert Subject") == 0 && base.Remove(key)) {
        _SSLClientCertSubject = "*";
        return true;
      }
      if(_comparer.Compare(key, "SSL Client Cert Type") == 0 && base.Remove(key)) {
        _SSLClientCertType = "USER";
        return true;
      }
      if(_comparer.Compare(key, "SSL Mode") == 0 && base.Remove(key)) {
        _SSLMode = "AUTOMATIC";
        return true;
      }
      if(_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key)) {
        _SSLServerCert = "";
        return true;
      }
      if(_comparer.Compare(key, "SSO Login URL") == 0 && base.Remove(key)) {
        _SSOLoginURL = "";
        return true;
      }
      if(_comparer.Compare(key, "SSO Properties") == 0 && base.Remove(key)) {
        _SSOProperties = "";
        return true;
      }
      if(_comparer.Compare(key, "Storage Base URL") == 0 && base.Remove(key)) {
        _StorageBaseURL = "";
        return true;
      }
      if(_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
        _Tables = "";
        return true;
      }
      if(_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
        // Timeout resets to 60.
        _Timeout = 60;
        return true;
      }
      if(_comparer.Compare(key, "Type Detection Scheme") == 0 && base.Remove(key)) {
        _TypeDetectionScheme = "ColumnFormat";
        return true;
      }
      if(_comparer.Compare(key, "Upper Case Identifiers") == 0 && base.Remove(key)) {
        _UpperCaseIdentifiers = false;
        return true;
      }
      if(_comparer.Compare(key, "URI") == 0 && base.Remove(key)) {
        _URI = "";
        return true;
      }
      if(_comparer.Compare(key, "Use Fast Insert") == 0 && base.Remove(key)) {
        _UseFastInsert = false;
        return true;
      }
      if(_comparer.Compare(key, "User") == 0 && base.Remove(key)) {
        // Matching uses whole-key comparison through _comparer. So "User" and "User Defined Views"
        // are handled by separate branches, as long as the comparer does not report the two names
        // as equal.
        _User = "";
        return true;
      }
      if(_comparer.Compare(key, "User Defined Views") == 0 && base.Remove(key)) {
        _UserDefinedViews = "";
        return true;
      }
      if(_comparer.Compare(key, "Use Virtual Hosting") == 0 && base.Remove(key)) {
        _UseVirtualHosting = true;
        return true;
      }
      if(_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
        // Verbosity is a string field, so its reset value is the text "1" rather than a number.
        _Verbosity = "1";
        return true;
      }
      if(_comparer.Compare(key, "Views") == 0 && base.Remove(key)) {
        _Views = "";
        return true;
      }

      // Reached when no undocumented entry was removed and either no listed name matched or the
      // matching name had no base entry. Keys outside the list are not passed to base.Remove at
      // all, so they stay in the base store and the call returns false.
      return false;
    }
  }
}
