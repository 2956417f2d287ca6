/*
 * Holds one typed property per connection option for connecting to Salesforce, each backed by a
 * private field and mirrored into the builder's keyword store. Every setter first assigns its
 * field, then calls SetValue with a keyword that matches the property's DisplayName, so the typed
 * value and the keyword entry are written in the same step. Getters read only the field. The
 * component-model attributes drive design-time editing: grouping, descriptions, masking, editors
 * and designer defaults. The string indexer is the untyped path: it reads through TryGetValue and
 * writes through TrySetValue, and throws the exception built by InvalidKeyword when either reports
 * failure.
 */
using System;
using System.Data.Common;
using System.ComponentModel;
using System.Drawing.Design;
using CsDefaultValueAttribute = System.ComponentModel.DefaultValueAttribute;


namespace ZenraRa {
  public partial class SalesforceConnectionStringBuilder : DbConnectionStringBuilder {

    /// <summary>
    /// RefreshProperties.All tells a property grid to requery every property after this one
    /// changes. CsDefaultValue is an alias for System.ComponentModel.DefaultValueAttribute, so it
    /// only tells designers and serializers which value counts as default; it does not set the
    /// backing field.
    /// </summary>
    [DisplayName("OAuth JWT Cert")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [Description("The JWT Certificate store.")]
    [CsDefaultValue("")]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string OAuthJWTCert {
       get {
         // The getter returns the field directly and never reads the keyword store, so a value
         // written only through the indexer appears here only if TrySetValue also updates this
         // field.
         return _OAuthJWTCert;
       }
       set {
        // The field is assigned before SetValue runs, and nothing is validated, so null or an
        // empty string is passed on unchanged under the keyword "OAuth JWT Cert", which matches
        // the DisplayName.
        _OAuthJWTCert = value;
          SetValue("OAuth JWT Cert", value);
       }
    }
    
    /// <summary>
    /// PasswordPropertyText(true) masks the value in a property grid only; the field holds it and
    /// SetValue receives it as an ordinary string.
    /// </summary>
    [DisplayName("OAuth JWT Cert Password")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [Description("The password for the OAuth JWT certificate.")]
    [CsDefaultValue("")]
    [PasswordPropertyText(true)]
    public string OAuthJWTCertPassword {
      get {
        return _OAuthJWTCertPassword;
      }
      set {
        _OAuthJWTCertPassword = value;
        SetValue("OAuth JWT Cert Password", value);
      }
    }
    
    /// <summary>
    /// The designer default is "*" rather than an empty string, so a designer reset restores "*";
    /// this setter does not interpret that value.
    /// </summary>
    [DisplayName("OAuth JWT Cert Subject")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [Description("The subject of the OAuth JWT certificate.")]
    [CsDefaultValue("*")]
   public string OAuthJWTCertSubject {
       get {
         return _OAuthJWTCertSubject;
       }
       set {
        _OAuthJWTCertSubject = value;
          SetValue("OAuth JWT Cert Subject", value);
       }
    }
    
    /// <summary>
    /// The CandidateValue list and the TypeConverter are attached for design-time use, but the
    /// setter accepts any string, including one outside the list, and stores it exactly as given.
    /// </summary>
    [DisplayName("OAuth JWT Cert Type")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [Description("The type of key store containing the JWT Certificate.")]
    [CsDefaultValue("PFXFILE")]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
    [TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
    public string OAuthJWTCertType {
       get {
         return _OAuthJWTCertType;
       }
       set {
        _OAuthJWTCertType = value;
          SetValue("OAuth JWT Cert Type", value);
       }
    }
    
    /// <summary>
    /// Issuer and subject are stored as independent strings; nothing here checks that they are set
    /// together with the certificate properties.
    /// </summary>
    [DisplayName("OAuth JWT Issuer")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [Description("The issuer of the Java Web Token.")]
    [CsDefaultValue("")]
    public string OAuthJWTIssuer {
       get {
         return _OAuthJWTIssuer;
       }
       set {
        _OAuthJWTIssuer = value;
          SetValue("OAuth JWT Issuer", value);
       }
    }
    
    [DisplayName("OAuth JWT Subject")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [Description("The user subject for which the application is requesting delegated access.")]
    [CsDefaultValue("")]
    public string OAuthJWTSubject {
       get {
         return _OAuthJWTSubject;
       }
       set {
        _OAuthJWTSubject = value;
          SetValue("OAuth JWT Subject", value);
       }
    }
    
    /// <summary>
    /// The refresh token is only stored and forwarded; no request is made here and nothing ties it
    /// to an access token.
    /// </summary>
    [CsDefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Refresh Token")]
    [Category("OAuth")]
    [Description("The OAuth refresh token for the corresponding OAuth access token.")]
    public string OAuthRefreshToken {
       get {
         return _OAuthRefreshToken;
       }
       set {
        _OAuthRefreshToken = value;
          SetValue("OAuth Refresh Token", value);
       }
    }
    
    /// <summary>
    /// The URL is not parsed or checked for a scheme; a malformed value is stored and handed to
    /// SetValue as is.
    /// </summary>
    [CsDefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Server URL")]
    [Category("OAuth")]
    [Description("The server URL to use if authenticating with OAuth.")]
    public string OAuthServerURL {
       get {
         return _OAuthServerURL;
       }
       set {
        _OAuthServerURL = value;
          SetValue("OAuth Server URL", value);
       }
    }
    
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Settings Location")]
    [CsDefaultValue("%APPDATA%\\EvdeFen\\Salesforce Data Provider\\OAuthSettings.txt")]
    [Category("OAuth")]
    [Description("The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH. Alternatively, this can be held in memory by specifying a value starting with memory://.")]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    public string OAuthSettingsLocation {
       get {
         return _OAuthSettingsLocation;
       }
       set {
        _OAuthSettingsLocation = value;
          SetValue("OAuth Settings Location", value);
       }
    }
    
    /// <summary>
    /// The timestamp is held as a string, so any text is accepted: "12345" and "abc" are stored
    /// alike, and no numeric conversion happens here.
    /// </summary>
    [DisplayName("OAuth Token Timestamp")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [Description("The Unix epoch timestamp in milliseconds when the current Access Token was created.")]
    [CsDefaultValue("")]
    public string OAuthTokenTimestamp {
       get {
         return _OAuthTokenTimestamp;
       }
       set {
        _OAuthTokenTimestamp = value;
          SetValue("OAuth Token Timestamp", value);
       }
    }
    
    /// <summary>
    /// Clearing the verifier means assigning an empty string or null; both reach SetValue
    /// unchanged.
    /// </summary>
    [DisplayName("OAuth Verifier")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [Description("The verifier code returned from the OAuth authorization URL.")]
    [CsDefaultValue("")]
    public string OAuthVerifier {
       get {
         return _OAuthVerifier;
       }
       set {
        _OAuthVerifier = value;
          SetValue("OAuth Verifier", value);
       }
    }
    
    /// <summary>
    /// The setter does no cross-check against other caching options; the bool is simply stored and
    /// forwarded.
    /// </summary>
    [DisplayName("Offline")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [CsDefaultValue(false)]
    public bool Offline {
      get {
        return _Offline;
      }
      set {
        _Offline = value;
        SetValue("Offline", value);
      }
    }
    
    /// <summary>
    /// The Category is an empty string here and for several options below, so these carry no named
    /// grouping; the value is one free-form string.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Other")]
    [Category("")]
    [Description("These hidden properties are used only in specific use cases.")]
    [CsDefaultValue("")]
    public string Other {
       get {
         return _Other;
       }
       set {
        _Other = value;
          SetValue("Other", value);
       }
    }
    
    /// <summary>
    /// MyBrowsable appears only on the Authentication-category properties Password, Security Token,
    /// User and Use Sandbox; Password is also masked in the grid.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue("")]
    [MyBrowsable()]
    [PasswordPropertyText(true)]
    [DisplayName("Password")]
    [Category("Authentication")]
    [Description("The password used to authenticate the user.")]
    public string Password {
       get {
         return _Password;
       }
       set {
        _Password = value;
          SetValue("Password", value);
       }
    }
    
    /// <summary>
    /// Proxy options are independent fields; setting the scheme neither requires nor clears
    /// ProxyUser or ProxyPassword, and any string outside the candidate list is still accepted.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue("BASIC")]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [DisplayName("Proxy Auth Scheme")]
    [Category("Proxy")]
    [TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
    [Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
    public string ProxyAuthScheme {
       get {
         return _ProxyAuthScheme;
       }
       set {
        _ProxyAuthScheme = value;
          SetValue("Proxy Auth Scheme", value);
       }
    }
    
    /// <summary>
    /// This and ServerSideAggregation are the only booleans here with a designer default of true,
    /// so a designer reset turns automatic detection back on; the setter does not clear ProxyServer
    /// or ProxyPort.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue(true)]
    [DisplayName("Proxy Auto Detect")]
    [Category("Proxy")]
    [Description("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.")]
    public bool ProxyAutoDetect {
      get {
        return _ProxyAutoDetect;
      }
      set {
        _ProxyAutoDetect = value;
        SetValue("Proxy Auto Detect", value);
      }
    }
    
    /// <summary>
    /// The semicolon-separated list is stored as one string; no splitting or trimming happens here.
    /// </summary>
    [CsDefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy Exceptions")]
    [Category("Proxy")]
    [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
    public string ProxyExceptions {
       get {
         return _ProxyExceptions;
       }
       set {
        _ProxyExceptions = value;
          SetValue("Proxy Exceptions", value);
       }
    }
    
    /// <summary>
    /// Masked in the grid like the other password properties; stored and forwarded as an ordinary
    /// string.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue("")]
    [PasswordPropertyText(true)]
    [DisplayName("Proxy Password")]
    [Category("Proxy")]
    [Description("A password to be used to authenticate to the ProxyServer proxy.")]
    public string ProxyPassword {
       get {
         return _ProxyPassword;
       }
       set {
        _ProxyPassword = value;
          SetValue("Proxy Password", value);
       }
    }
    
    /// <summary>
    /// No range check is made: 0, negative values or values above 65535 are stored and passed to
    /// SetValue unchanged. The designer default 80 is an int, matching the property type.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue(80)]
    [DisplayName("Proxy Port")]
    [Category("Proxy")]
    [Description("The TCP port the ProxyServer proxy is running on.")]
    public int ProxyPort {
      get {
        return _ProxyPort;
      }
      set {
        _ProxyPort = value;
        SetValue("Proxy Port", value);
      }
    }
    
    /// <summary>
    /// The hostname or address is neither resolved nor validated here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue("")]
    [DisplayName("Proxy Server")]
    [Category("Proxy")]
    [Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
    public string ProxyServer {
       get {
         return _ProxyServer;
       }
       set {
        _ProxyServer = value;
          SetValue("Proxy Server", value);
       }
    }
    
    /// <summary>
    /// As with ProxyAuthScheme, the candidate list is not enforced by the setter; a lower-case
    /// "auto" is stored exactly as written.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue("AUTO")]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
    [DisplayName("Proxy SSL Type")]
    [Category("Proxy")]
    [Description("The SSL type to use when connecting to the ProxyServer proxy.")]
    public string ProxySSLType {
       get {
         return _ProxySSLType;
       }
       set {
        _ProxySSLType = value;
          SetValue("Proxy SSL Type", value);
       }
    }
    
    /// <summary>
    /// Stored independently of ProxyPassword and ProxyAuthScheme.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue("")]
    [DisplayName("Proxy User")]
    [Category("Proxy")]
    [Description("A user name to be used to authenticate to the ProxyServer proxy.")]
    public string ProxyUser {
       get {
         return _ProxyUser;
       }
       set {
        _ProxyUser = value;
          SetValue("Proxy User", value);
       }
    }
    
    /// <summary>
    /// Although the description reads as a yes-or-no choice, this is a string property with an
    /// empty designer default, so any text is accepted.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Pseudo Columns")]
    [Category("")]
    [Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
    [CsDefaultValue("")]
    public string PseudoColumns {
       get {
         return _PseudoColumns;
       }
       set {
        _PseudoColumns = value;
          SetValue("Pseudo Columns", value);
       }
    }
    
    /// <summary>
    /// Stored and forwarded only; this setter does not look at or change Readonly or any other
    /// option.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue(false)]
    [DisplayName("Query Passthrough")]
    [Category("")]
    [Description("Whether to accept SOQL queries.")]
    public bool QueryPassthrough {
      get {
        return _QueryPassthrough;
      }
      set {
        _QueryPassthrough = value;
        SetValue("Query Passthrough", value);
      }
    }
    
    /// <summary>
    /// The flag is only stored and forwarded here; nothing in this setter blocks writes.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue(false)]
    [DisplayName("Readonly")]
    [Category("")]
    [Description("You can use this property to enforce read-only access to Salesforce from the provider.")]
    public bool Readonly {
      get {
        return _Readonly;
      }
      set {
        _Readonly = value;
        SetValue("Readonly", value);
      }
    }
    
    /// <summary>
    /// Stored and forwarded only; no text is inspected or replaced here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue(false)]
    [DisplayName("Replace Invalid UTF8 Chars")]
    [Category("")]
    [Description("Specifies whether to replace invalid UTF8 characters with a '?'.")]
    public bool ReplaceInvalidUTF8Chars {
      get {
        return _ReplaceInvalidUTF8Chars;
      }
      set {
        _ReplaceInvalidUTF8Chars = value;
        SetValue("Replace Invalid UTF8 Chars", value);
      }
    }
    
    /// <summary>
    /// Stored and forwarded like any other string; its format is not checked here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue("")]
    [DisplayName("RTK")]
    [Category("")]
    [Description("The runtime key used for licensing.")]
    public string RTK {
       get {
         return _RTK;
       }
       set {
        _RTK = value;
          SetValue("RTK", value);
       }
    }
    
    /// <summary>
    /// Carries the MyBrowsable attribute with the other Authentication properties; the token is
    /// kept separate from Password and is not joined to it here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue("")]
    [MyBrowsable()]
    [DisplayName("Security Token")]
    [Category("Authentication")]
    [Description("The security token used to authenticate access to the Salesforce account.")]
    public string SecurityToken {
       get {
         return _SecurityToken;
       }
       set {
        _SecurityToken = value;
          SetValue("Security Token", value);
       }
    }
    
    /// <summary>
    /// The other boolean whose designer default is true.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue(true)]
    [DisplayName("Server Side Aggregation")]
    [Category("")]
    [Description("A boolean determining if server side aggregation should be used.")]
    public bool ServerSideAggregation {
      get {
        return _ServerSideAggregation;
      }
      set {
        _ServerSideAggregation = value;
        SetValue("Server Side Aggregation", value);
      }
    }
    
    /// <summary>
    /// Minutes are held as a string with designer default "10", so "10" and "ten" are accepted
    /// alike; no numeric conversion happens here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue("10")]
    [DisplayName("Session Timeout")]
    [Category("")]
    [Description("The time in minutes for which a Salesforce login session is reused.")]
    public string SessionTimeout {
       get {
         return _SessionTimeout;
       }
       set {
        _SessionTimeout = value;
          SetValue("Session Timeout", value);
       }
    }
    
    /// <summary>
    /// Stored and forwarded only.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue(false)]
    [DisplayName("Skip Formula Fields")]
    [Category("")]
    [Description("Set to true if formula fields should be skipped when listing columns.")]
    public bool SkipFormulaFields {
      get {
        return _SkipFormulaFields;
      }
      set {
        _SkipFormulaFields = value;
        SetValue("Skip Formula Fields", value);
      }
    }
    
    /// <summary>
    /// Stored and forwarded only; column order is not touched here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue(false)]
    [DisplayName("Sort Columns")]
    [Category("")]
    [Description("Set to true to sort table columns instead of reporting them in the Salesforce order.")]
    public bool SortColumns {
      get {
        return _SortColumns;
      }
      set {
        _SortColumns = value;
        SetValue("Sort Columns", value);
      }
    }
    
    /// <summary>
    /// The multiline string editor lets certificate text spanning several lines be entered in a
    /// property grid; the content is not parsed here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue("")]
    [DisplayName("SSL Server Cert")]
    [Category("SSL")]
    [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string SSLServerCert {
       get {
         return _SSLServerCert;
       }
       set {
        _SSLServerCert = value;
          SetValue("SSL Server Cert", value);
       }
    }
    
    /// <summary>
    /// The SSO values are independent strings; none of them is checked against the others or
    /// against the authentication properties.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue("")]
    [DisplayName("SSO Exchange Url")]
    [Category("SSO")]
    [Description("The url used for consuming the SAML response and exchanging it with Salesforce specific credentials.")]
    public string SSOExchangeUrl {
       get {
         return _SSOExchangeUrl;
       }
       set {
        _SSOExchangeUrl = value;
          SetValue("SSO Exchange Url", value);
       }
    }
    
    /// <summary>
    /// Not parsed or validated as a URL.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue("")]
    [DisplayName("SSO Login URL")]
    [Category("SSO")]
    [Description("The identity provider's login URL.")]
    public string SSOLoginURL {
       get {
         return _SSOLoginURL;
       }
       set {
        _SSOLoginURL = value;
          SetValue("SSO Login URL", value);
       }
    }
    
    /// <summary>
    /// The semicolon-separated list is stored as one string, without splitting.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue("")]
    [DisplayName("SSO Properties")]
    [Category("SSO")]
    [Description("Additional properties required to connect to the identity provider in a semicolon-separated list.")]
    public string SSOProperties {
       get {
         return _SSOProperties;
       }
       set {
        _SSOProperties = value;
          SetValue("SSO Properties", value);
       }
    }
    
    /// <summary>
    /// A list such as TableA,TableB is stored as one string; it is not split or checked against
    /// existing tables here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Tables")]
    [Category("Schema")]
    [Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
    [CsDefaultValue("")]
    public string Tables {
       get {
         return _Tables;
       }
       set {
        _Tables = value;
          SetValue("Tables", value);
       }
    }
    
    /// <summary>
    /// Unlike SessionTimeout this is an int; there is no range check, so 0 or negative values are
    /// stored as given.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue(60)]
    [DisplayName("Timeout")]
    [Category("")]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    public int Timeout {
      get {
        return _Timeout;
      }
      set {
        _Timeout = value;
        SetValue("Timeout", value);
      }
    }
    
    /// <summary>
    /// Stored independently of UseToolingAPI and WaitForBulkResults; setting one does not change
    /// the others.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue(false)]
    [DisplayName("Use Bulk API")]
    [Category("BulkAPI")]
    [Description("Whether to use the synchronous SOAP API or the asynchronous Bulk API.")]
    public bool UseBulkAPI {
      get {
        return _UseBulkAPI;
      }
      set {
        _UseBulkAPI = value;
        SetValue("Use Bulk API", value);
      }
    }
    
    /// <summary>
    /// Stored and forwarded only.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue(false)]
    [DisplayName("Use Display Names")]
    [Category("")]
    [Description("Boolean determining if the display names for the columns should be used instead of the API names.")]
    public bool UseDisplayNames {
      get {
        return _UseDisplayNames;
      }
      set {
        _UseDisplayNames = value;
        SetValue("Use Display Names", value);
      }
    }
    
    /// <summary>
    /// Carries MyBrowsable like the other Authentication properties; the name is stored as given,
    /// without trimming.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue("")]
    [MyBrowsable()]
    [DisplayName("User")]
    [Category("Authentication")]
    [Description("The Salesforce user account used to authenticate.")]
    public string User {
       get {
         return _User;
       }
       set {
        _User = value;
          SetValue("User", value);
       }
    }
    
    /// <summary>
    /// The file path is not checked for existence or read here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("User Defined Views")]
    [Category("")]
    [Description("A filepath pointing to the JSON configuration file containing your custom views.")]
    [CsDefaultValue("")]
    public string UserDefinedViews {
       get {
         return _UserDefinedViews;
       }
       set {
        _UserDefinedViews = value;
          SetValue("User Defined Views", value);
       }
    }
    
    /// <summary>
    /// Carries MyBrowsable; the flag is stored and forwarded only.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue(false)]
    [MyBrowsable()]
    [DisplayName("Use Sandbox")]
    [Category("Authentication")]
    [Description("A boolean determining if the connection should be made to a Salesforce sandbox account.")]
    public bool UseSandbox {
      get {
        return _UseSandbox;
      }
      set {
        _UseSandbox = value;
        SetValue("Use Sandbox", value);
      }
    }
    
    /// <summary>
    /// Stored independently of UseBulkAPI.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue(false)]
    [DisplayName("Use Tooling API")]
    [Category("ToolingAPI")]
    [Description("Whether to use the Salesforce Tooling API.")]
    public bool UseToolingAPI {
      get {
        return _UseToolingAPI;
      }
      set {
        _UseToolingAPI = value;
        SetValue("Use Tooling API", value);
      }
    }
    
    /// <summary>
    /// The level is a string with designer default "1"; no numeric check or range applies here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue("1")]
    [DisplayName("Verbosity")]
    [Category("Logging")]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    public string Verbosity {
       get {
         return _Verbosity;
       }
       set {
        _Verbosity = value;
          SetValue("Verbosity", value);
       }
    }
    
    /// <summary>
    /// Like Tables, the list is stored as one string without splitting.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Views")]
    [Category("Schema")]
    [Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
    [CsDefaultValue("")]
    public string Views {
       get {
         return _Views;
       }
       set {
        _Views = value;
          SetValue("Views", value);
       }
    }
    
    /// <summary>
    /// The setter accepts true even while UseBulkAPI is false; it does not read UseBulkAPI.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CsDefaultValue(false)]
    [DisplayName("Wait For Bulk Results")]
    [Category("BulkAPI")]
    [Description("Whether to wait for bulk results when using the asynchronous API. Only active when UseBulkAPI is true.")]
    public bool WaitForBulkResults {
      get {
        return _WaitForBulkResults;
      }
      set {
        _WaitForBulkResults = value;
        SetValue("Wait For Bulk Results", value);
      }
    }
    
    
    /// <summary>
    /// Overrides the base keyword indexer. An unknown keyword fails with the exception returned by
    /// InvalidKeyword rather than returning null, and writes by keyword bypass the typed
    /// properties, going through TrySetValue instead.
    /// </summary>
    public override object this[string key] {
      get {
        object value = null;
        // TryGetValue fills value; a keyword that is present with a null value returns null rather
        // than throwing.
        if (TryGetValue(key, out value)) {
          return value;
        } else {
          throw InvalidKeyword(key);
        }
      }
      set {
        // Only a false result from TrySetValue triggers the InvalidKeyword throw; the value is
        // passed through without any conversion here.
        if (!TrySetValue(key, value)) {
          throw InvalidKeyword(key);
        }
      }
    }
    
  }
}
