/*
 * Removes a named setting from the connection-string builder and puts the matching typed backing
 * field back to its default value, so that the builder's entries and its strongly typed fields
 * stay in step after a key is dropped. The key is first normalised and looked up in
 * UndocumentedProperties; a hit there ends the call without touching the base dictionary.
 * Otherwise the raw key is tested in turn against a fixed list of keyword names, and the first
 * name that compares equal and is actually present in the base builder has its field reset. The
 * method reports true only when an entry was really removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq.Expressions;
using System.Security;
using System.Windows.Forms;
using System.Web.UI.Design;
using System.ComponentModel.Design;

namespace ZenraRa {
  public partial class XMLConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Returns true when the key was removed from either UndocumentedProperties or the base
    /// builder, and false when neither held it. Each branch returns at once, so at most one backing
    /// field is reset per call. For example, if UndocumentedProperties has no entry for the
    /// normalised key and the base dictionary holds a Timeout entry, Remove("Timeout") drops that
    /// entry, sets _Timeout to 60 and returns true.
    /// </summary>
    public override bool Remove(string key) {
      // Before this lookup, every match of regex is deleted from the key and the rest is
      // lowercased with the invariant culture, so entries here are looked up by that normalised
      // form while the named checks below use the raw key. A successful removal returns
      // immediately: such a key never reaches base.Remove and no typed field changes.
      if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
        return true;
      }
      // Each check compares the raw key against one fixed name first and calls base.Remove only on
      // a match, because && short-circuits; the field is reset only when base.Remove reports that
      // the key was really present. If the name matches but base.Remove returns false, control
      // falls through to the later checks instead of returning, and unless another name also
      // compares equal the method ends with false. A zero result from _comparer.Compare is what
      // counts as a match, so how case and spacing are treated is decided by _comparer.
      if (0 == _comparer.Compare("Access Key", key) && base.Remove(key)) {
        // String settings without a specific default are reset to the empty string, not to null.
        _AccessKey = "";
        return true;
      }
      if (0 == _comparer.Compare("Api Key", key) && base.Remove(key)) {
        _ApiKey = "";
        return true;
      }
      if (0 == _comparer.Compare("Auth Key", key) && base.Remove(key)) {
        _AuthKey = "";
        return true;
      }
      if (0 == _comparer.Compare("Auth Scheme", key) && base.Remove(key)) {
        // Some fields are reset to a non-empty default rather than cleared: after this branch
        // _AuthScheme holds "None", not an empty string.
        _AuthScheme = "None";
        return true;
      }
      if (0 == _comparer.Compare("Auth Token", key) && base.Remove(key)) {
        _AuthToken = "";
        return true;
      }
      if (0 == _comparer.Compare("Auto Cache", key) && base.Remove(key)) {
        // Boolean settings are not all reset to false: Flatten Objects, OAuth Include Callback
        // URL, Proxy Auto Detect, Push Attributes and Use Virtual Hosting go back to true further
        // down, so each branch's literal is the default for that key alone.
        _AutoCache = false;
        return true;
      }
      if (0 == _comparer.Compare("AWS Access Key", key) && base.Remove(key)) {
        _AWSAccessKey = "";
        return true;
      }
      if (0 == _comparer.Compare("AWS Credentials File", key) && base.Remove(key)) {
        _AWSCredentialsFile = "";
        return true;
      }
      if (0 == _comparer.Compare("AWS Credentials File Profile", key) && base.Remove(key)) {
        // The profile setting falls back to the literal "default" instead of being emptied, so
        // after removal the field still names a profile.
        _AWSCredentialsFileProfile = "default";
        return true;
      }
      if (0 == _comparer.Compare("AWS Principal ARN", key) && base.Remove(key)) {
        _AWSPrincipalARN = "";
        return true;
      }
      if (0 == _comparer.Compare("AWS Region", key) && base.Remove(key)) {
        // Reset values are stored exactly as written, with their own casing: "NORTHERNVIRGINIA"
        // here, "GLOBAL" for Azure Environment and "Auto" for Connection Type below. Nothing in
        // this method normalises them.
        _AWSRegion = "NORTHERNVIRGINIA";
        return true;
      }
      if (0 == _comparer.Compare("AWS Role ARN", key) && base.Remove(key)) {
        _AWSRoleARN = "";
        return true;
      }
      if (0 == _comparer.Compare("AWS Secret Key", key) && base.Remove(key)) {
        _AWSSecretKey = "";
        return true;
      }
      if (0 == _comparer.Compare("AWS Session Token", key) && base.Remove(key)) {
        _AWSSessionToken = "";
        return true;
      }
      if (0 == _comparer.Compare("Azure Access Key", key) && base.Remove(key)) {
        _AzureAccessKey = "";
        return true;
      }
      if (0 == _comparer.Compare("Azure Environment", key) && base.Remove(key)) {
        _AzureEnvironment = "GLOBAL";
        return true;
      }
      if (0 == _comparer.Compare("Azure Shared Access Signature", key) && base.Remove(key)) {
        _AzureSharedAccessSignature = "";
        return true;
      }
      if (0 == _comparer.Compare("Azure Storage Account", key) && base.Remove(key)) {
        _AzureStorageAccount = "";
        return true;
      }
      if (0 == _comparer.Compare("Azure Tenant", key) && base.Remove(key)) {
        _AzureTenant = "";
        return true;
      }
      if (0 == _comparer.Compare("Backwards Compatibility Mode", key) && base.Remove(key)) {
        _BackwardsCompatibilityMode = false;
        return true;
      }
      if (0 == _comparer.Compare("Browsable Schemas", key) && base.Remove(key)) {
        _BrowsableSchemas = "";
        return true;
      }
      if (0 == _comparer.Compare("Cache Connection", key) && base.Remove(key)) {
        _CacheConnection = "";
        return true;
      }
      if (0 == _comparer.Compare("Cache Location", key) && base.Remove(key)) {
        // The default path is stored with %APPDATA% still in it; this method does not resolve the
        // variable. The doubled backslashes are C# string escapes, each standing for one
        // backslash.
        _CacheLocation = "%APPDATA%\\EvdeFen\\XML Data Provider";
        return true;
      }
      if (0 == _comparer.Compare("Cache Metadata", key) && base.Remove(key)) {
        _CacheMetadata = false;
        return true;
      }
      if (0 == _comparer.Compare("Cache Provider", key) && base.Remove(key)) {
        _CacheProvider = "";
        return true;
      }
      if (0 == _comparer.Compare("Cache Tolerance", key) && base.Remove(key)) {
        // Numeric settings are reset with integer literals; Cache Tolerance goes back to 600.
        _CacheTolerance = 600;
        return true;
      }
      if (0 == _comparer.Compare("Callback URL", key) && base.Remove(key)) {
        _CallbackURL = "";
        return true;
      }
      if (0 == _comparer.Compare("Charset", key) && base.Remove(key)) {
        _Charset = "UTF-8";
        return true;
      }
      if (0 == _comparer.Compare("Client Culture", key) && base.Remove(key)) {
        _ClientCulture = "";
        return true;
      }
      if (0 == _comparer.Compare("Connection Type", key) && base.Remove(key)) {
        // Mode-like strings such as Connection Type ("Auto") and Data Model ("Document") are reset
        // to a named value, not to empty, so these fields always hold text after removal.
        _ConnectionType = "Auto";
        return true;
      }
      if (0 == _comparer.Compare("Culture", key) && base.Remove(key)) {
        _Culture = "";
        return true;
      }
      if (0 == _comparer.Compare("Custom Headers", key) && base.Remove(key)) {
        _CustomHeaders = "";
        return true;
      }
      if (0 == _comparer.Compare("Custom Url Params", key) && base.Remove(key)) {
        _CustomUrlParams = "";
        return true;
      }
      if (0 == _comparer.Compare("Data Model", key) && base.Remove(key)) {
        _DataModel = "Document";
        return true;
      }
      if (0 == _comparer.Compare("Exclude Files", key) && base.Remove(key)) {
        _ExcludeFiles = "";
        return true;
      }
      if (0 == _comparer.Compare("Firewall Password", key) && base.Remove(key)) {
        _FirewallPassword = "";
        return true;
      }
      // Firewall Port resets to 0 while Proxy Port further down resets to 80, so the two port
      // fields do not share a default.
      if (0 == _comparer.Compare("Firewall Port", key) && base.Remove(key)) {
        _FirewallPort = 0;
        return true;
      }
      if (0 == _comparer.Compare("Firewall Server", key) && base.Remove(key)) {
        _FirewallServer = "";
        return true;
      }
      if (0 == _comparer.Compare("Firewall Type", key) && base.Remove(key)) {
        _FirewallType = "NONE";
        return true;
      }
      if (0 == _comparer.Compare("Firewall User", key) && base.Remove(key)) {
        _FirewallUser = "";
        return true;
      }
      if (0 == _comparer.Compare("Flatten Arrays", key) && base.Remove(key)) {
        // Flatten Arrays is reset with a string literal, whereas Flatten Objects just below is
        // reset with the boolean true, so the two flattening settings have different field types.
        _FlattenArrays = "";
        return true;
      }
      if (0 == _comparer.Compare("Flatten Objects", key) && base.Remove(key)) {
        _FlattenObjects = true;
        return true;
      }
      if (0 == _comparer.Compare("Flatten Row Limit", key) && base.Remove(key)) {
        // The row limit for flattening returns to 250000.
        _FlattenRowLimit = 250000;
        return true;
      }
      if (0 == _comparer.Compare("Generate Schema Files", key) && base.Remove(key)) {
        // Generate Schema Files resets to "Never" and Initiate OAuth below to "OFF"; the literals
        // differ in casing, so each field keeps the spelling given here.
        _GenerateSchemaFiles = "Never";
        return true;
      }
      if (0 == _comparer.Compare("Include Dropbox Team Resources", key) && base.Remove(key)) {
        _IncludeDropboxTeamResources = false;
        return true;
      }
      if (0 == _comparer.Compare("Include Files", key) && base.Remove(key)) {
        // Include Files resets to the comma-separated list "XML,TXT", so after removal the field
        // still names two entries rather than being empty.
        _IncludeFiles = "XML,TXT";
        return true;
      }
      if (0 == _comparer.Compare("Initiate OAuth", key) && base.Remove(key)) {
        _InitiateOAuth = "OFF";
        return true;
      }
      if (0 == _comparer.Compare("Kerberos KDC", key) && base.Remove(key)) {
        _KerberosKDC = "";
        return true;
      }
      if (0 == _comparer.Compare("Kerberos Keytab File", key) && base.Remove(key)) {
        _KerberosKeytabFile = "";
        return true;
      }
      if (0 == _comparer.Compare("Kerberos Realm", key) && base.Remove(key)) {
        _KerberosRealm = "";
        return true;
      }
      if (0 == _comparer.Compare("Kerberos Service KDC", key) && base.Remove(key)) {
        _KerberosServiceKDC = "";
        return true;
      }
      if (0 == _comparer.Compare("Kerberos Service Realm", key) && base.Remove(key)) {
        _KerberosServiceRealm = "";
        return true;
      }
      if (0 == _comparer.Compare("Kerberos SPN", key) && base.Remove(key)) {
        _KerberosSPN = "";
        return true;
      }
      if (0 == _comparer.Compare("Kerberos Ticket Cache", key) && base.Remove(key)) {
        _KerberosTicketCache = "";
        return true;
      }
      if (0 == _comparer.Compare("Location", key) && base.Remove(key)) {
        // This default shares its folder prefix with Cache Location and appends \Schema; OAuth
        // Settings Location further down uses the same prefix with a file name.
        _Location = "%APPDATA%\\EvdeFen\\XML Data Provider\\Schema";
        return true;
      }
      if (0 == _comparer.Compare("Logfile", key) && base.Remove(key)) {
        _Logfile = "";
        return true;
      }
      if (0 == _comparer.Compare("Log Modules", key) && base.Remove(key)) {
        _LogModules = "";
        return true;
      }
      if (0 == _comparer.Compare("Maximum Column Size", key) && base.Remove(key)) {
        _MaximumColumnSize = 16000;
        return true;
      }
      if (0 == _comparer.Compare("Max Log File Count", key) && base.Remove(key)) {
        // Max Log File Count and Max Rows both reset to -1, while Max Log File Size resets to the
        // string "100MB", so the size is carried as text with a unit suffix rather than as a
        // number.
        _MaxLogFileCount = -1;
        return true;
      }
      if (0 == _comparer.Compare("Max Log File Size", key) && base.Remove(key)) {
        _MaxLogFileSize = "100MB";
        return true;
      }
      if (0 == _comparer.Compare("Max Rows", key) && base.Remove(key)) {
        _MaxRows = -1;
        return true;
      }
      if (0 == _comparer.Compare("Metadata Discovery URI", key) && base.Remove(key)) {
        _MetadataDiscoveryURI = "";
        return true;
      }
      if (0 == _comparer.Compare("MFA Serial Number", key) && base.Remove(key)) {
        _MFASerialNumber = "";
        return true;
      }
      if (0 == _comparer.Compare("MFA Token", key) && base.Remove(key)) {
        _MFAToken = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Access Token", key) && base.Remove(key)) {
        _OAuthAccessToken = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Access Token Secret", key) && base.Remove(key)) {
        _OAuthAccessTokenSecret = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Access Token URL", key) && base.Remove(key)) {
        _OAuthAccessTokenURL = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Authorization URL", key) && base.Remove(key)) {
        _OAuthAuthorizationURL = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Client Id", key) && base.Remove(key)) {
        _OAuthClientId = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Client Secret", key) && base.Remove(key)) {
        _OAuthClientSecret = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Expires In", key) && base.Remove(key)) {
        _OAuthExpiresIn = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Grant Type", key) && base.Remove(key)) {
        // OAuth Grant Type resets to "CODE"; OAuth Password Grant Mode and OAuth Version below
        // reset to "Post" and "Disabled", each in its own casing.
        _OAuthGrantType = "CODE";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Include Callback URL", key) && base.Remove(key)) {
        _OAuthIncludeCallbackURL = true;
        return true;
      }
      if (0 == _comparer.Compare("OAuth JWT Audience", key) && base.Remove(key)) {
        _OAuthJWTAudience = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth JWT Cert", key) && base.Remove(key)) {
        _OAuthJWTCert = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth JWT Cert Password", key) && base.Remove(key)) {
        _OAuthJWTCertPassword = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth JWT Cert Subject", key) && base.Remove(key)) {
        // Certificate subject settings reset to "*" rather than to empty; the same literal is used
        // for SSH Client Cert Subject and SSL Client Cert Subject below.
        _OAuthJWTCertSubject = "*";
        return true;
      }
      if (0 == _comparer.Compare("OAuth JWT Cert Type", key) && base.Remove(key)) {
        // OAuth JWT Cert Type and SSL Client Cert Type both reset to "USER", while SSH Client Cert
        // Type resets to "PEMKEY_FILE".
        _OAuthJWTCertType = "USER";
        return true;
      }
      if (0 == _comparer.Compare("OAuth JWT Issuer", key) && base.Remove(key)) {
        _OAuthJWTIssuer = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth JWT Subject", key) && base.Remove(key)) {
        _OAuthJWTSubject = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth JWT Validity Time", key) && base.Remove(key)) {
        // The JWT validity setting is numeric and returns to 3600.
        _OAuthJWTValidityTime = 3600;
        return true;
      }
      if (0 == _comparer.Compare("OAuth Params", key) && base.Remove(key)) {
        _OAuthParams = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Password Grant Mode", key) && base.Remove(key)) {
        _OAuthPasswordGrantMode = "Post";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Refresh Token", key) && base.Remove(key)) {
        _OAuthRefreshToken = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Refresh Token URL", key) && base.Remove(key)) {
        _OAuthRefreshTokenURL = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Request Token URL", key) && base.Remove(key)) {
        _OAuthRequestTokenURL = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Settings Location", key) && base.Remove(key)) {
        // This default is a full file path under the same folder as Cache Location, ending in
        // OAuthSettings.txt, and is stored without expanding %APPDATA%.
        _OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\XML Data Provider\\OAuthSettings.txt";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Token Timestamp", key) && base.Remove(key)) {
        _OAuthTokenTimestamp = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Verifier", key) && base.Remove(key)) {
        _OAuthVerifier = "";
        return true;
      }
      if (0 == _comparer.Compare("OAuth Version", key) && base.Remove(key)) {
        _OAuthVersion = "Disabled";
        return true;
      }
      if (0 == _comparer.Compare("Offline", key) && base.Remove(key)) {
        _Offline = false;
        return true;
      }
      if (0 == _comparer.Compare("Oracle Namespace", key) && base.Remove(key)) {
        _OracleNamespace = "";
        return true;
      }
      if (0 == _comparer.Compare("Other", key) && base.Remove(key)) {
        _Other = "";
        return true;
      }
      if (0 == _comparer.Compare("Pagesize", key) && base.Remove(key)) {
        // Pagesize is numeric and resets to 1000.
        _Pagesize = 1000;
        return true;
      }
      if (0 == _comparer.Compare("Password", key) && base.Remove(key)) {
        _Password = "";
        return true;
      }
      if (0 == _comparer.Compare("Path Separator", key) && base.Remove(key)) {
        // Path Separator resets to "_" while URI Separator near the end resets to ",", so the two
        // separators have different defaults.
        _PathSeparator = "_";
        return true;
      }
      if (0 == _comparer.Compare("Project Id", key) && base.Remove(key)) {
        _ProjectId = "";
        return true;
      }
      if (0 == _comparer.Compare("Proxy Auth Scheme", key) && base.Remove(key)) {
        // Proxy Auth Scheme resets to "BASIC", whereas Auth Scheme near the top resets to "None".
        _ProxyAuthScheme = "BASIC";
        return true;
      }
      if (0 == _comparer.Compare("Proxy Auto Detect", key) && base.Remove(key)) {
        _ProxyAutoDetect = true;
        return true;
      }
      if (0 == _comparer.Compare("Proxy Exceptions", key) && base.Remove(key)) {
        _ProxyExceptions = "";
        return true;
      }
      if (0 == _comparer.Compare("Proxy Password", key) && base.Remove(key)) {
        _ProxyPassword = "";
        return true;
      }
      if (0 == _comparer.Compare("Proxy Port", key) && base.Remove(key)) {
        _ProxyPort = 80;
        return true;
      }
      if (0 == _comparer.Compare("Proxy Server", key) && base.Remove(key)) {
        _ProxyServer = "";
        return true;
      }
      if (0 == _comparer.Compare("Proxy SSL Type", key) && base.Remove(key)) {
        _ProxySSLType = "AUTO";
        return true;
      }
      if (0 == _comparer.Compare("Proxy User", key) && base.Remove(key)) {
        _ProxyUser = "";
        return true;
      }
      if (0 == _comparer.Compare("Pseudo Columns", key) && base.Remove(key)) {
        _PseudoColumns = "";
        return true;
      }
      if (0 == _comparer.Compare("Push Attributes", key) && base.Remove(key)) {
        _PushAttributes = true;
        return true;
      }
      if (0 == _comparer.Compare("Qualify Columns", key) && base.Remove(key)) {
        // Qualify Columns is string-typed and resets to "None", not to a boolean.
        _QualifyColumns = "None";
        return true;
      }
      if (0 == _comparer.Compare("Readonly", key) && base.Remove(key)) {
        _Readonly = false;
        return true;
      }
      if (0 == _comparer.Compare("Region", key) && base.Remove(key)) {
        _Region = "";
        return true;
      }
      if (0 == _comparer.Compare("Row Scan Depth", key) && base.Remove(key)) {
        // Row Scan Depth, and Verbosity below, reset to the strings "100" and "1", not to
        // integers, so these fields are string-typed even though their defaults are digits.
        _RowScanDepth = "100";
        return true;
      }
      if (0 == _comparer.Compare("RTK", key) && base.Remove(key)) {
        _RTK = "";
        return true;
      }
      if (0 == _comparer.Compare("Scope", key) && base.Remove(key)) {
        _Scope = "";
        return true;
      }
      if (0 == _comparer.Compare("Secret Key", key) && base.Remove(key)) {
        _SecretKey = "";
        return true;
      }
      if (0 == _comparer.Compare("Server Side Encryption", key) && base.Remove(key)) {
        // Server Side Encryption resets to "OFF", matching the casing of Initiate OAuth rather
        // than of Auth Scheme.
        _ServerSideEncryption = "OFF";
        return true;
      }
      if (0 == _comparer.Compare("Share Point Edition", key) && base.Remove(key)) {
        _SharePointEdition = "SharePointOnline";
        return true;
      }
      if (0 == _comparer.Compare("Simple Upload Limit", key) && base.Remove(key)) {
        _SimpleUploadLimit = "";
        return true;
      }
      if (0 == _comparer.Compare("SSH Auth Mode", key) && base.Remove(key)) {
        // SSH Auth Mode resets to "Password", so after removal the field names a mode instead of
        // being empty.
        _SSHAuthMode = "Password";
        return true;
      }
      if (0 == _comparer.Compare("SSH Client Cert", key) && base.Remove(key)) {
        _SSHClientCert = "";
        return true;
      }
      if (0 == _comparer.Compare("SSH Client Cert Password", key) && base.Remove(key)) {
        _SSHClientCertPassword = "";
        return true;
      }
      if (0 == _comparer.Compare("SSH Client Cert Subject", key) && base.Remove(key)) {
        _SSHClientCertSubject = "*";
        return true;
      }
      if (0 == _comparer.Compare("SSH Client Cert Type", key) && base.Remove(key)) {
        _SSHClientCertType = "PEMKEY_FILE";
        return true;
      }
      if (0 == _comparer.Compare("SSH Password", key) && base.Remove(key)) {
        _SSHPassword = "";
        return true;
      }
      if (0 == _comparer.Compare("SSH User", key) && base.Remove(key)) {
        _SSHUser = "";
        return true;
      }
      if (0 == _comparer.Compare("SSL Client Cert", key) && base.Remove(key)) {
        _SSLClientCert = "";
        return true;
      }
      if (0 == _comparer.Compare("SSL Client Cert Password", key) && base.Remove(key)) {
        _SSLClientCertPassword = "";
        return true;
      }
      if (0 == _comparer.Compare("SSL Client Cert Subject", key) && base.Remove(key)) {
        _SSLClientCertSubject = "*";
        return true;
      }
      if (0 == _comparer.Compare("SSL Client Cert Type", key) && base.Remove(key)) {
        _SSLClientCertType = "USER";
        return true;
      }
      if (0 == _comparer.Compare("SSL Mode", key) && base.Remove(key)) {
        // SSL Mode resets to "AUTOMATIC", which differs in spelling and case from Proxy SSL Type's
        // "AUTO" above.
        _SSLMode = "AUTOMATIC";
        return true;
      }
      if (0 == _comparer.Compare("SSL Server Cert", key) && base.Remove(key)) {
        _SSLServerCert = "";
        return true;
      }
      if (0 == _comparer.Compare("SSO Login URL", key) && base.Remove(key)) {
        _SSOLoginURL = "";
        return true;
      }
      if (0 == _comparer.Compare("SSO Properties", key) && base.Remove(key)) {
        _SSOProperties = "";
        return true;
      }
      if (0 == _comparer.Compare("Storage Base URL", key) && base.Remove(key)) {
        _StorageBaseURL = "";
        return true;
      }
      if (0 == _comparer.Compare("Tables", key) && base.Remove(key)) {
        _Tables = "";
        return true;
      }
      if (0 == _comparer.Compare("Timeout", key) && base.Remove(key)) {
        // Timeout is numeric and resets to 60.
        _Timeout = 60;
        return true;
      }
      if (0 == _comparer.Compare("Type Detection Scheme", key) && base.Remove(key)) {
        // Type Detection Scheme resets to "RowScan"; this is the text left in the field after
        // removal, not an empty string.
        _TypeDetectionScheme = "RowScan";
        return true;
      }
      if (0 == _comparer.Compare("URI", key) && base.Remove(key)) {
        _URI = "";
        return true;
      }
      if (0 == _comparer.Compare("URI Separator", key) && base.Remove(key)) {
        _URISeparator = ",";
        return true;
      }
      if (0 == _comparer.Compare("User", key) && base.Remove(key)) {
        _User = "";
        return true;
      }
      if (0 == _comparer.Compare("User Defined Views", key) && base.Remove(key)) {
        _UserDefinedViews = "";
        return true;
      }
      if (0 == _comparer.Compare("Use Virtual Hosting", key) && base.Remove(key)) {
        _UseVirtualHosting = true;
        return true;
      }
      if (0 == _comparer.Compare("Verbosity", key) && base.Remove(key)) {
        _Verbosity = "1";
        return true;
      }
      if (0 == _comparer.Compare("Views", key) && base.Remove(key)) {
        _Views = "";
        return true;
      }
      if (0 == _comparer.Compare("XML Format", key) && base.Remove(key)) {
        // XML Format resets to "XML", so after removal the field still names a format.
        _XMLFormat = "XML";
        return true;
      }
      if (0 == _comparer.Compare("XPath", key) && base.Remove(key)) {
        _XPath = "";
        return true;
      }
      // Reached when no store held the key: either no name compared equal, or a name matched but
      // base.Remove found nothing. No field has been touched in that case, so a missing key leaves
      // the builder unchanged and the caller sees false.
      return false;
    }
  }
}
