/*
 * Gives the Excel connection string builder a fixed set of named settings, each with its own
 * backing field, instead of accepting any key the way the base DbConnectionStringBuilder does. The
 * string indexer sends reads and writes through TryGetValue and TrySetValue, and turns a false
 * result into the exception that InvalidKeyword returns, so an unknown keyword fails instead of
 * being stored. Clear empties the base key/value store and then writes a default into each backing
 * field it lists. Keys builds the list of accepted keyword names on first use and hands back that
 * same collection on later calls.
 */
namespace ZenraRa {
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Collections;
  using System.ComponentModel;
  using System.Data.Common;

  // A provider specific ConnectionStringBuilder
  public partial class ExcelConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {

    /// <summary>
    /// Overrides the base indexer so every lookup by name goes through this builder's own keyword
    /// handling. A get or set with a keyword that TryGetValue or TrySetValue rejects throws,
    /// instead of returning null or adding a new entry.
    /// </summary>
    public override object this[string key] {
      get {
        object value = null;
        // The throw expression only runs when TryGetValue returns false. A found value is returned
        // as is, even when that value is null or an empty string.
        return TryGetValue(key, out value) ? value : throw InvalidKeyword(key);
      }
      set {
        // A false result from TrySetValue means the value was not taken, and the caller gets the
        // exception from InvalidKeyword with the offending key.
        if (!TrySetValue(key, value)) throw InvalidKeyword(key);
      }
    }

    /// <summary>
    /// Reset the connection string to default values.
    /// </summary>
    public override void Clear() {
      // The base dictionary is emptied first, so after Clear the ConnectionString text holds no
      // pairs. The plain assignments below only change the backing fields and add nothing back to
      // that dictionary.
      base.Clear();
      _AccessKey = "";
      // Defaults are set one by one and not left to the type's zero value. This flag, for example,
      // comes back as true, not false.
      _AllowFormula = true;
      _AuthKey = "";
      // Choice-type settings like this one are kept as string literals. Clear restores the exact
      // text shown, with its casing, such as "None" here or "NORTHERNVIRGINIA" for the region.
      _AuthScheme = "None";
      _AuthToken = "";
      _AutoCache = false;
      _AWSAccessKey = "";
      _AWSPrincipalARN = "";
      _AWSRegion = "NORTHERNVIRGINIA";
      _AWSRoleARN = "";
      _AWSSecretKey = "";
      _AWSSessionToken = "";
      _AzureAccessKey = "";
      _AzureEnvironment = "GLOBAL";
      _AzureSharedAccessSignature = "";
      _AzureStorageAccount = "";
      _AzureTenant = "";
      _BrowsableSchemas = "";
      _BufferChanges = true;
      _CacheConnection = "";
      // The path is stored as written, with the %APPDATA% token left unexpanded. The Location and
      // OAuth settings paths below follow the same pattern under the same folder.
      _CacheLocation = "%APPDATA%\\EvdeFen\\Excel Data Provider";
      _CacheMetadata = false;
      _CacheProvider = "";
      _CacheTolerance = 600;
      _CallbackURL = "";
      _Charset = "UTF-8";
      _ClientCulture = "";
      _ConnectionType = "Auto";
      _Culture = "";
      _CustomHeaders = "";
      _CustomUrlParams = "";
      _DefineTables = "";
      _EmptyValueMode = "ReadAsEmpty";
      _EnableOleDbCompatibility = false;
      _ExcelFile = "";
      _FirewallPassword = "";
      _FirewallPort = 0;
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _HasCrossSheetReferences = false;
      // Header's default is the string "true", not a bool. Unlike Allow Formula or Offline, this
      // setting is held as text.
      _Header = "true";
      _IgnoreCalcError = false;
      _IncludeCustomNames = true;
      _IncludeDropboxTeamResources = false;
      _InitiateOAuth = "OFF";
      _KerberosKDC = "";
      _KerberosKeytabFile = "";
      _KerberosRealm = "";
      _KerberosServiceKDC = "";
      _KerberosServiceRealm = "";
      _KerberosSPN = "";
      _KerberosTicketCache = "";
      _Location = "%APPDATA%\\EvdeFen\\Excel Data Provider\\Schema";
      _Logfile = "";
      _LogModules = "";
      // Numeric settings get explicit non-zero defaults here. Maximum Column Size becomes 16000,
      // Cache Tolerance 600, Row Scan Depth 15, Timeout 60 and Proxy Port 80.
      _MaximumColumnSize = 16000;
      _MaxLogFileCount = -1;
      _MaxLogFileSize = "100MB";
      _MaxRows = -1;
      _MFASerialNumber = "";
      _MFAToken = "";
      _NullValueMode = "ReadAsNull";
      _NullValues = "";
      _OAuthAccessToken = "";
      _OAuthAccessTokenSecret = "";
      _OAuthAccessTokenURL = "";
      _OAuthAuthorizationURL = "";
      _OAuthClientId = "";
      _OAuthClientSecret = "";
      _OAuthExpiresIn = "";
      _OAuthGrantType = "CODE";
      _OAuthIncludeCallbackURL = true;
      _OAuthJWTCert = "";
      _OAuthJWTCertPassword = "";
      _OAuthJWTCertSubject = "*";
      _OAuthJWTCertType = "USER";
      _OAuthJWTIssuer = "";
      _OAuthJWTSubject = "";
      _OAuthParams = "";
      _OAuthPasswordGrantMode = "Post";
      _OAuthRefreshToken = "";
      _OAuthRefreshTokenURL = "";
      _OAuthRequestTokenURL = "";
      _OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\Excel Data Provider\\OAuthSettings.txt";
      _OAuthTokenTimestamp = "";
      _OAuthVerifier = "";
      _OAuthVersion = "Disabled";
      _Offline = false;
      _OracleNamespace = "";
      _Orientation = "Vertical";
      _Other = "";
      _Password = "";
      _ProjectId = "";
      _ProxyAuthScheme = "BASIC";
      _ProxyAutoDetect = true;
      _ProxyExceptions = "";
      _ProxyPassword = "";
      _ProxyPort = 80;
      _ProxyServer = "";
      _ProxySSLType = "AUTO";
      _ProxyUser = "";
      _PseudoColumns = "";
      _Readonly = false;
      _Recalculate = true;
      _Region = "";
      _RowScanDepth = 15;
      _RTK = "";
      _Scope = "";
      _SecretKey = "";
      _SharePointEdition = "SharePointOnline";
      _ShowEmptyRows = false;
      _SkipTop = 0;
      _SSHAuthMode = "Password";
      _SSHClientCert = "";
      _SSHClientCertPassword = "";
      _SSHClientCertSubject = "*";
      _SSHClientCertType = "PEMKEY_FILE";
      _SSHPassword = "";
      _SSHUser = "";
      _SSLClientCert = "";
      _SSLClientCertPassword = "";
      _SSLClientCertSubject = "*";
      _SSLClientCertType = "USER";
      _SSLMode = "AUTOMATIC";
      _SSLServerCert = "";
      _SSOLoginURL = "";
      _SSOProperties = "";
      _StorageBaseURL = "";
      _Tables = "";
      _Timeout = 60;
      _TypeDetectionScheme = "ColumnFormat";
      _URI = "";
      _UseFastInsert = false;
      _User = "";
      _UserDefinedViews = "";
      _UseVirtualHosting = true;
      // Verbosity is also held as a string, so its default is the text "1" and not the integer 1.
      _Verbosity = "1";
      _Views = "";

      // Undocumented properties
      _undocumentedProperties = null;
    }

    /// <summary>
    /// Overrides the base Keys, which lists only the keys currently stored. This version always
    /// returns the full list of keyword names the builder accepts, whatever has been set.
    /// </summary>
    public override ICollection Keys {
      get {
        // The list is built only while the cached field is null. On later calls the same
        // collection object is returned without rebuilding it, and Clear does not reset this
        // cache.
        if (_validKeyWords == null) {
          List<string> keyword_list = new List<string>();
          // Names use the spaced form a connection string uses, such as "Excel File" for the
          // _ExcelFile field. Each one pairs with a backing field reset in Clear, and entries are
          // added in the order shown.
          keyword_list.Add("Access Key");
          keyword_list.Add("Allow Formula");
          keyword_list.Add("Auth Key");
          keyword_list.Add("Auth Scheme");
          keyword_list.Add("Auth Token");
          keyword_list.Add("Auto Cache");
          keyword_list.Add("AWS Access Key");
          keyword_list.Add("AWS Principal ARN");
          keyword_list.Add("AWS Region");
          keyword_list.Add("AWS Role ARN");
          keyword_list.Add("AWS Secret Key");
          keyword_list.Add("AWS Session Token");
          keyword_list.Add("Azure Access Key");
          keyword_list.Add("Azure Environment");
          keyword_list.Add("Azure Shared Access Signature");
          keyword_list.Add("Azure Storage Account");
          keyword_list.Add("Azure Tenant");
          keyword_list.Add("Browsable Schemas");
          keyword_list.Add("Buffer Changes");
          keyword_list.Add("Cache Connection");
          keyword_list.Add("Cache Location");
          keyword_list.Add("Cache Metadata");
          keyword_list.Add("Cache Provider");
          keyword_list.Add("Cache Tolerance");
          keyword_list.Add("Callback URL");
          keyword_list.Add("Charset");
          keyword_list.Add("Client Culture");
          keyword_list.Add("Connection Type");
          keyword_list.Add("Culture");
          keyword_list.Add("Custom Headers");
          keyword_list.Add("Custom Url Params");
          keyword_list.Add("Define Tables");
          keyword_list.Add("Empty Value Mode");
          keyword_list.Add("Enable Ole Db Compatibility");
          keyword_list.Add("Excel File");
          keyword_list.Add("Firewall Password");
          keyword_list.Add("Firewall Port");
          keyword_list.Add("Firewall Server");
          keyword_list.Add("Firewall Type");
          keyword_list.Add("Firewall User");
          keyword_list.Add("Has Cross Sheet References");
          keyword_list.Add("Header");
          keyword_list.Add("Ignore Calc Error");
          keyword_list.Add("Include Custom Names");
          keyword_list.Add("Include Dropbox Team Resources");
          keyword_list.Add("Initiate OAuth");
          keyword_list.Add("Kerberos KDC");
          keyword_list.Add("Kerberos Keytab File");
          keyword_list.Add("Kerberos Realm");
          keyword_list.Add("Kerberos Service KDC");
          keyword_list.Add("Kerberos Service Realm");
          keyword_list.Add("Kerberos SPN");
          keyword_list.Add("Kerberos Ticket Cache");
          keyword_list.Add("Location");
          keyword_list.Add("Logfile");
          keyword_list.Add("Log Modules");
          keyword_list.Add("Maximum Column Size");
          keyword_list.Add("Max Log File Count");
          keyword_list.Add("Max Log File Size");
          keyword_list.Add("Max Rows");
          keyword_list.Add("MFA Serial Number");
          keyword_list.Add("MFA Token");
          keyword_list.Add("Null Value Mode");
          keyword_list.Add("Null Values");
          keyword_list.Add("OAuth Access Token");
          keyword_list.Add("OAuth Access Token Secret");
          keyword_list.Add("OAuth Access Token URL");
          keyword_list.Add("OAuth Authorization URL");
          keyword_list.Add("OAuth Client Id");
          keyword_list.Add("OAuth Client Secret");
          keyword_list.Add("OAuth Expires In");
          keyword_list.Add("OAuth Grant Type");
          keyword_list.Add("OAuth Include Callback URL");
          keyword_list.Add("OAuth JWT Cert");
          keyword_list.Add("OAuth JWT Cert Password");
          keyword_list.Add("OAuth JWT Cert Subject");
          keyword_list.Add("OAuth JWT Cert Type");
          keyword_list.Add("OAuth JWT Issuer");
          keyword_list.Add("OAuth JWT Subject");
          keyword_list.Add("OAuth Params");
          keyword_list.Add("OAuth Password Grant Mode");
          keyword_list.Add("OAuth Refresh Token");
          keyword_list.Add("OAuth Refresh Token URL");
          keyword_list.Add("OAuth Request Token URL");
          keyword_list.Add("OAuth Settings Location");
          keyword_list.Add("OAuth Token Timestamp");
          keyword_list.Add("OAuth Verifier");
          keyword_list.Add("OAuth Version");
          keyword_list.Add("Offline");
          keyword_list.Add("Oracle Namespace");
          keyword_list.Add("Orientation");
          keyword_list.Add("Other");
          keyword_list.Add("Password");
          keyword_list.Add("Project Id");
          keyword_list.Add("Proxy Auth Scheme");
          keyword_list.Add("Proxy Auto Detect");
          keyword_list.Add("Proxy Exceptions");
          keyword_list.Add("Proxy Password");
          keyword_list.Add("Proxy Port");
          keyword_list.Add("Proxy Server");
          keyword_list.Add("Proxy SSL Type");
          keyword_list.Add("Proxy User");
          keyword_list.Add("Pseudo Columns");
          keyword_list.Add("Readonly");
          keyword_list.Add("Recalculate");
          keyword_list.Add("Region");
          keyword_list.Add("Row Scan Depth");
          keyword_list.Add("RTK");
          keyword_list.Add("Scope");
          keyword_list.Add("Secret Key");
          keyword_list.Add("Share Point Edition");
          keyword_list.Add("Show Empty Rows");
          keyword_list.Add("Skip Top");
          keyword_list.Add("SSH Auth Mode");
          keyword_list.Add("SSH Client Cert");
          keyword_list.Add("SSH Client Cert Password");
          keyword_list.Add("SSH Client Cert Subject");
          keyword_list.Add("SSH Client Cert Type");
          keyword_list.Add("SSH Password");
          keyword_list.Add("SSH User");
          keyword_list.Add("SSL Client Cert");
          keyword_list.Add("SSL Client Cert Password");
          keyword_list.Add("SSL Client Cert Subject");
          keyword_list.Add("SSL Client Cert Type");
          keyword_list.Add("SSL Mode");
          keyword_list.Add("SSL Server Cert");
          keyword_list.Add("SSO Login URL");
          keyword_list.Add("SSO Properties");
          keyword_list.Add("Storage Base URL");
          keyword_list.Add("Tables");
          keyword_list.Add("Timeout");
          keyword_list.Add("Type Detection Scheme");
          keyword_list.Add("URI");
          keyword_list.Add("Use Fast Insert");
          keyword_list.Add("User");
          keyword_list.Add("User Defined Views");
          keyword_list.Add("Use Virtual Hosting");
          keyword_list.Add("Verbosity");
          keyword_list.Add("Views");
          // The list is copied to an array and wrapped read-only, so callers cannot add or remove
          // keywords through the returned ICollection.
          _validKeyWords = new ReadOnlyCollection<string>(keyword_list.ToArray());
        }
        // Each caller gets the shared cached instance, so every call returns the same reference.
        return _validKeyWords;
      }
    }
  }
}
