/*
 * Defines the tail of the XML connection string builder: a group of typed properties, the string
 * indexer, Clear and Keys. Each property setter writes its private backing field first and then
 * passes the same value to SetValue under a spaced keyword, so the typed field and the base
 * key/value store change together. The indexer sends reads and writes through TryGetValue and
 * TrySetValue and throws the exception from InvalidKeyword when either returns false. Clear
 * empties the base store and then resets the backing fields to their defaults. Keys builds its
 * keyword list on first use and caches it for later calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Security;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ZenraRa
{
  /// <summary>
  /// A strongly typed connection string builder for the EvdeFen ODBC Driver for XML.
  /// </summary>
  public partial class XMLConnectionStringBuilder : DbConnectionStringBuilder {

    /// <summary>
    /// A filepath pointing to the JSON configuration file containing your custom views.
    /// </summary>
    [Category("")]
    [DefaultValue("")]
    [DisplayName("User Defined Views")]
    [Description("A filepath pointing to the JSON configuration file containing your custom views.")]
    [RefreshProperties(RefreshProperties.All)]
    public string UserDefinedViews {
      // The getter returns the private field instead of looking the keyword up in the base store,
      // so it shows the last value written by the setter or by Clear.
      get {
        return _UserDefinedViews;
      }
      // The keyword passed to SetValue must match the "User Defined Views" entry in Keys exactly,
      // including spaces and case, so that both views of the builder name the same setting.
      set {
        _UserDefinedViews = value;
        SetValue("User Defined Views", value);
      }
    }

    /// <summary>
    /// If true (default), buckets will be referenced in the request using the hosted-style request: http://yourbucket.s3.amazonaws.com/yourobject. If set to false, the bean will use the path-style request: http://s3.amazonaws.com/yourbucket/yourobject. Note that this property will be set to false, in case of an S3 based custom service when the CustomURL is specified.
    /// </summary>
    [Category("Connection")]
    [DefaultValue(true)]
    [DisplayName("Use Virtual Hosting")]
    [Description("If true (default), buckets will be referenced in the request using the hosted-style request: http://yourbucket.s3.amazonaws.com/yourobject. If set to false, the bean will use the path-style request: http://s3.amazonaws.com/yourbucket/yourobject. Note that this property will be set to false, in case of an S3 based custom service when the CustomURL is specified.")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseVirtualHosting {
      // The bool is kept unboxed in the backing field; only the copy handed to SetValue goes
      // through the object-typed store.
      get {
        return _UseVirtualHosting;
      }
      // The field is written before SetValue. If SetValue throws, the getter already reports the
      // new value while the base store may not hold it.
      set {
        _UseVirtualHosting = value;
        SetValue("Use Virtual Hosting", value);
      }
    }

    /// <summary>
    /// The verbosity level that determines the amount of detail included in the log file.
    /// </summary>
    [DisplayName("Verbosity")]
    [DefaultValue("1")]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    public string Verbosity {
      // Verbosity is stored as a string, not a number, so "1" and "01" are different values here.
      // The reset value in Clear matches the declared DefaultValue "1".
      get {
        return _Verbosity;
      }
      set {
        _Verbosity = value;
        SetValue("Verbosity", value);
      }
    }

    /// <summary>
    /// Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.
    /// </summary>
    [DisplayName("Views")]
    [DefaultValue("")]
    [Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    public string Views {
      // Views is one comma-separated string, for example "ViewA,ViewB,ViewC". Nothing in this
      // getter or setter splits it.
      get {
        return _Views;
      }
      // Any string, including an empty one, is stored as given. The empty string is both the
      // declared default and the value Clear restores.
      set {
        _Views = value;
        SetValue("Views", value);
      }
    }

    /// <summary>
    /// Specifies the format of the XML document.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("XML")]
    [Category("Connection")]
    [DisplayName("XML Format")]
    [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
    [Description("Specifies the format of the XML document.")]
    [CandidateValue("XML,XMLTABLE")]
    public string XMLFormat {
      // CandidateValue and the TypeConverter are attribute metadata for designers. The setter
      // below stores whatever string it receives, including values other than XML or XMLTABLE.
      get {
        return _XMLFormat;
      }
      // Follows the same field-then-SetValue order as the other setters. Here the base store's
      // keyword is "XML Format", with a space.
      set {
        _XMLFormat = value;
        SetValue("XML Format", value);
      }
    }

    /// <summary>
    /// The XPath of an element that repeats at the same height within the XML document (used to split the document into multiple rows).
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("The XPath of an element that repeats at the same height within the XML document (used to split the document into multiple rows).")]
    [DisplayName("XPath")]
    [DefaultValue("")]
    [Category("Connection")]
    public string XPath {
      // Returns the stored XPath text unchanged; no parsing or checking happens in this property.
      get {
        return _XPath;
      }
      // The XPath is written to the backing field and to the base store under the keyword "XPath".
      set {
        _XPath = value;
        SetValue("XPath", value);
      }
    }

    /// <summary>
    /// Returns the set value of property, cast to its native type.
    /// </summary>
    /// <param name="key">The name of the property that should be evaluated.</param>
    /// <returns>The set value of the property.</returns>
    public override object this[string key] {
      // TryGetValue fills value through its out parameter. When it reports false, the exception
      // built by InvalidKeyword is thrown. So builder["XPath"] returns the stored value, while
      // builder["No Such Key"] throws instead of returning null.
      get {
        object value = null;
        if(TryGetValue(key, out value))
          return value;
        else
          throw InvalidKeyword(key);
      }
      // Unlike the base DbConnectionStringBuilder indexer, which accepts any key, this setter only
      // succeeds when TrySetValue reports true. A false result raises the InvalidKeyword
      // exception, so an unrecognised name never passes silently.
      set {
        bool flag = TrySetValue(key, value);
        if (!flag)
          throw InvalidKeyword(key);
      }
    }

    /// <summary>
    /// Resets the connection string builder to its initial state.
    /// </summary>
    public override void Clear() {
      // base.Clear runs first and empties the key/value store. The field assignments below go
      // straight to the fields and do not call SetValue. After Clear the getters therefore report
      // defaults, but the base store and the connection string text hold no entries.
      base.Clear();
      // Each reset value matches the DefaultValue attribute of the matching property where one is
      // shown: UseVirtualHosting true, Verbosity "1", Views "", XMLFormat "XML", XPath "".
      _AccessKey = "";
      _ApiKey = "";
      _AuthKey = "";
      _AuthScheme = "None";
      _AuthToken = "";
      _AutoCache = false;
      _AWSAccessKey = "";
      _AWSCredentialsFile = "";
      _AWSCredentialsFileProfile = "default";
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
      _BackwardsCompatibilityMode = false;
      _BrowsableSchemas = "";
      _CacheConnection = "";
      // The %APPDATA% token is stored literally in the string. Nothing in this method expands it.
      _CacheLocation = "%APPDATA%\\EvdeFen\\XML Data Provider";
      _CacheMetadata = false;
      _CacheProvider = "";
      // Numeric defaults are kept as numbers in their fields, for example a cache tolerance of 600
      // and a page size of 1000.
      _CacheTolerance = 600;
      _CallbackURL = "";
      _Charset = "UTF-8";
      _ClientCulture = "";
      _ConnectionType = "Auto";
      _Culture = "";
      _CustomHeaders = "";
      _CustomUrlParams = "";
      _DataModel = "Document";
      _ExcludeFiles = "";
      _FirewallPassword = "";
      // A firewall port of 0 goes with the firewall type "NONE", whereas the proxy port resets to
      // 80 while proxy auto-detect resets to true.
      _FirewallPort = 0;
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _FlattenArrays = "";
      _FlattenObjects = true;
      _FlattenRowLimit = 250000;
      _GenerateSchemaFiles = "Never";
      _IncludeDropboxTeamResources = false;
      _IncludeFiles = "XML,TXT";
      _InitiateOAuth = "OFF";
      _KerberosKDC = "";
      _KerberosKeytabFile = "";
      _KerberosRealm = "";
      _KerberosServiceKDC = "";
      _KerberosServiceRealm = "";
      _KerberosSPN = "";
      _KerberosTicketCache = "";
      _Location = "%APPDATA%\\EvdeFen\\XML Data Provider\\Schema";
      _Logfile = "";
      _LogModules = "";
      _MaximumColumnSize = 16000;
      // -1 is the reset value for both the log file count and the row limit. The numeric values
      // here are assigned as written.
      _MaxLogFileCount = -1;
      _MaxLogFileSize = "100MB";
      _MaxRows = -1;
      _MetadataDiscoveryURI = "";
      _MFASerialNumber = "";
      _MFAToken = "";
      _OAuthAccessToken = "";
      _OAuthAccessTokenSecret = "";
      _OAuthAccessTokenURL = "";
      _OAuthAuthorizationURL = "";
      _OAuthClientId = "";
      _OAuthClientSecret = "";
      _OAuthExpiresIn = "";
      _OAuthGrantType = "CODE";
      _OAuthIncludeCallbackURL = true;
      _OAuthJWTAudience = "";
      _OAuthJWTCert = "";
      _OAuthJWTCertPassword = "";
      _OAuthJWTCertSubject = "*";
      _OAuthJWTCertType = "USER";
      _OAuthJWTIssuer = "";
      _OAuthJWTSubject = "";
      _OAuthJWTValidityTime = 3600;
      _OAuthParams = "";
      _OAuthPasswordGrantMode = "Post";
      _OAuthRefreshToken = "";
      _OAuthRefreshTokenURL = "";
      _OAuthRequestTokenURL = "";
      _OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\XML Data Provider\\OAuthSettings.txt";
      _OAuthTokenTimestamp = "";
      _OAuthVerifier = "";
      _OAuthVersion = "Disabled";
      _Offline = false;
      _OracleNamespace = "";
      _Other = "";
      _Pagesize = 1000;
      _Password = "";
      _PathSeparator = "_";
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
      _PushAttributes = true;
      _QualifyColumns = "None";
      _Readonly = false;
      _Region = "";
      // RowScanDepth is a string field, so it resets to "100" in quotes, unlike the integer fields
      // around it.
      _RowScanDepth = "100";
      _RTK = "";
      _Scope = "";
      _SecretKey = "";
      _ServerSideEncryption = "OFF";
      _SharePointEdition = "SharePointOnline";
      _SimpleUploadLimit = "";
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
      _TypeDetectionScheme = "RowScan";
      _URI = "";
      _URISeparator = ",";
      _User = "";
      _UserDefinedViews = "";
      _UseVirtualHosting = true;
      _Verbosity = "1";
      _Views = "";
      _XMLFormat = "XML";
      _XPath = "";

	  // The field is set to null rather than to an empty collection, so after Clear it refers to
	  // no instance at all.
	  _undocumentedProperties = null;
    }

    /// <summary>
    /// Gets an ICollection containing the keys of the connection string.
    /// </summary>
    public override ICollection Keys {
      // _validKeyWords is filled only on the first read and then reused. Clear does not touch it,
      // so the keyword list outlives any number of resets.
      get {
        // A null field is the only trigger for building the list, so every later call skips
        // straight to the return.
        if (_validKeyWords == null) {
          // Each entry must match, character for character, the keyword its property setter passes
          // to SetValue, for example "Share Point Edition" with spaces and "Pagesize" without.
          List<string> kw = new List<string>();
            kw.Add("Access Key");
            kw.Add("Api Key");
            kw.Add("Auth Key");
            kw.Add("Auth Scheme");
            kw.Add("Auth Token");
            kw.Add("Auto Cache");
            kw.Add("AWS Access Key");
            kw.Add("AWS Credentials File");
            kw.Add("AWS Credentials File Profile");
            kw.Add("AWS Principal ARN");
            kw.Add("AWS Region");
            kw.Add("AWS Role ARN");
            kw.Add("AWS Secret Key");
            kw.Add("AWS Session Token");
            kw.Add("Azure Access Key");
            kw.Add("Azure Environment");
            kw.Add("Azure Shared Access Signature");
            kw.Add("Azure Storage Account");
            kw.Add("Azure Tenant");
            kw.Add("Backwards Compatibility Mode");
            kw.Add("Browsable Schemas");
            kw.Add("Cache Connection");
            kw.Add("Cache Location");
            kw.Add("Cache Metadata");
            kw.Add("Cache Provider");
            kw.Add("Cache Tolerance");
            kw.Add("Callback URL");
            kw.Add("Charset");
            kw.Add("Client Culture");
            kw.Add("Connection Type");
            kw.Add("Culture");
            kw.Add("Custom Headers");
            kw.Add("Custom Url Params");
            kw.Add("Data Model");
            kw.Add("Exclude Files");
            kw.Add("Firewall Password");
            kw.Add("Firewall Port");
            kw.Add("Firewall Server");
            kw.Add("Firewall Type");
            kw.Add("Firewall User");
            kw.Add("Flatten Arrays");
            kw.Add("Flatten Objects");
            kw.Add("Flatten Row Limit");
            kw.Add("Generate Schema Files");
            kw.Add("Include Dropbox Team Resources");
            kw.Add("Include Files");
            kw.Add("Initiate OAuth");
            kw.Add("Kerberos KDC");
            kw.Add("Kerberos Keytab File");
            kw.Add("Kerberos Realm");
            kw.Add("Kerberos Service KDC");
            kw.Add("Kerberos Service Realm");
            kw.Add("Kerberos SPN");
            kw.Add("Kerberos Ticket Cache");
            kw.Add("Location");
            kw.Add("Logfile");
            kw.Add("Log Modules");
            kw.Add("Maximum Column Size");
            kw.Add("Max Log File Count");
            kw.Add("Max Log File Size");
            kw.Add("Max Rows");
            kw.Add("Metadata Discovery URI");
            kw.Add("MFA Serial Number");
            kw.Add("MFA Token");
            kw.Add("OAuth Access Token");
            kw.Add("OAuth Access Token Secret");
            kw.Add("OAuth Access Token URL");
            kw.Add("OAuth Authorization URL");
            kw.Add("OAuth Client Id");
            kw.Add("OAuth Client Secret");
            kw.Add("OAuth Expires In");
            kw.Add("OAuth Grant Type");
            kw.Add("OAuth Include Callback URL");
            kw.Add("OAuth JWT Audience");
            kw.Add("OAuth JWT Cert");
            kw.Add("OAuth JWT Cert Password");
            kw.Add("OAuth JWT Cert Subject");
            kw.Add("OAuth JWT Cert Type");
            kw.Add("OAuth JWT Issuer");
            kw.Add("OAuth JWT Subject");
            kw.Add("OAuth JWT Validity Time");
            kw.Add("OAuth Params");
            kw.Add("OAuth Password Grant Mode");
            kw.Add("OAuth Refresh Token");
            kw.Add("OAuth Refresh Token URL");
            kw.Add("OAuth Request Token URL");
            kw.Add("OAuth Settings Location");
            kw.Add("OAuth Token Timestamp");
            kw.Add("OAuth Verifier");
            kw.Add("OAuth Version");
            kw.Add("Offline");
            kw.Add("Oracle Namespace");
            kw.Add("Other");
            kw.Add("Pagesize");
            kw.Add("Password");
            kw.Add("Path Separator");
            kw.Add("Project Id");
            kw.Add("Proxy Auth Scheme");
            kw.Add("Proxy Auto Detect");
            kw.Add("Proxy Exceptions");
            kw.Add("Proxy Password");
            kw.Add("Proxy Port");
            kw.Add("Proxy Server");
            kw.Add("Proxy SSL Type");
            kw.Add("Proxy User");
            kw.Add("Pseudo Columns");
            kw.Add("Push Attributes");
            kw.Add("Qualify Columns");
            kw.Add("Readonly");
            kw.Add("Region");
            kw.Add("Row Scan Depth");
            kw.Add("RTK");
            kw.Add("Scope");
            kw.Add("Secret Key");
            kw.Add("Server Side Encryption");
            kw.Add("Share Point Edition");
            kw.Add("Simple Upload Limit");
            kw.Add("SSH Auth Mode");
            kw.Add("SSH Client Cert");
            kw.Add("SSH Client Cert Password");
            kw.Add("SSH Client Cert Subject");
            kw.Add("SSH Client Cert Type");
            kw.Add("SSH Password");
            kw.Add("SSH User");
            kw.Add("SSL Client Cert");
            kw.Add("SSL Client Cert Password");
            kw.Add("SSL Client Cert Subject");
            kw.Add("SSL Client Cert Type");
            kw.Add("SSL Mode");
            kw.Add("SSL Server Cert");
            kw.Add("SSO Login URL");
            kw.Add("SSO Properties");
            kw.Add("Storage Base URL");
            kw.Add("Tables");
            kw.Add("Timeout");
            kw.Add("Type Detection Scheme");
            kw.Add("URI");
            kw.Add("URI Separator");
            kw.Add("User");
            kw.Add("User Defined Views");
            kw.Add("Use Virtual Hosting");
            kw.Add("Verbosity");
            kw.Add("Views");
            kw.Add("XML Format");
            kw.Add("XPath");
            // Wrapping an array in a ReadOnlyCollection lets callers enumerate the keywords but
            // not add or remove them through this object.
            _validKeyWords = new ReadOnlyCollection<string>(kw.ToArray());
        }
        // The same cached collection instance is returned on every call after the first.
        return _validKeyWords;
      }
    }
  }
}
