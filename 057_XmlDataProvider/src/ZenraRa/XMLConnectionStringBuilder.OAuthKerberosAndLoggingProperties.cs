/*
 * Exposes a block of connection settings on the connection string builder as typed properties for
 * a property grid: firewall, schema flattening, file inclusion, Kerberos, logging, row and column
 * limits, multi-factor and OAuth or JWT options. Every property has the same shape. The getter
 * returns a private backing field. The setter writes that field and then calls SetValue with a key
 * whose text matches the property's DisplayName, so each edit updates both places in that order.
 * The attributes only describe how a designer groups, labels and edits each entry, and none of the
 * setters validate or convert their input.
 */
namespace ZenraRa {
  using System;
  using System.ComponentModel;
  using System.Data.Odbc;

  public partial class XMLConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {
    /// <summary>
    /// RefreshProperties.All makes a property grid requery every property after this one changes,
    /// so any display that depends on other values is redrawn. The setter never checks the value
    /// against the comma-separated CandidateValue list, so a string outside NONE, TUNNEL, SOCKS4
    /// and SOCKS5 is stored and passed on unchanged.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Firewall")]
    [DisplayName("Firewall Type")]
    [Description("The protocol used by a proxy-based firewall.")]
    [DefaultValue("NONE")]
    [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    public string FirewallType {
      // Returns only the backing field. The base builder's stored entries are not consulted here,
      // so the getter reflects the last value assigned through this setter.
      get { return _FirewallType; }
      // The setter shape below is repeated by every property in this class, so the notes on this
      // one apply to all of them.
      set {
        // The field is assigned before SetValue runs. If SetValue throws, this property already
        // reports the new value even though the call that records it did not finish.
        _FirewallType = value;
        // The key string is the same text as the DisplayName attribute, including its spaces. When
        // renaming either one, change both so the label a designer shows and the key passed here
        // stay in step.
        SetValue("Firewall Type", value);
      }
    }
    /// <summary>
    /// Free text with no format rule. Any string, including null, goes to the field and to SetValue
    /// without a check.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Firewall")]
    [DisplayName("Firewall User")]
    [Description("The user name to use to authenticate with a proxy-based firewall.")]
    [DefaultValue("")]
    public string FirewallUser {
      get { return _FirewallUser; }
      set {
        _FirewallUser = value;
        SetValue("Firewall User", value);
      }
    }
    /// <summary>
    /// The description speaks of a number of elements, but the property is a string. A count of 3
    /// therefore arrives as the text "3", and this setter does no parsing, so a value such as
    /// "three" is kept too.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema")]
    [DisplayName("Flatten Arrays")]
    [Description("By default, nested arrays are returned as strings of XML. The FlattenArrays property can be used to flatten the elements of nested arrays into columns of their own. Set FlattenArrays to the number of elements you want to return from nested arrays.")]
    [DefaultValue("")]
    public string FlattenArrays {
      get { return _FlattenArrays; }
      set {
        _FlattenArrays = value;
        SetValue("Flatten Arrays", value);
      }
    }
    /// <summary>
    /// A bool, so SetValue receives true or false rather than text. DefaultValue(true) only tells a
    /// designer which value counts as the default; it does not initialise the field.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema")]
    [DisplayName("Flatten Objects")]
    [Description("Set FlattenObjects to true to flatten object properties into columns of their own. Otherwise, objects nested in arrays are returned as strings of XML.")]
    [DefaultValue(true)]
    public bool FlattenObjects {
      get { return _FlattenObjects; }
      set {
        _FlattenObjects = value;
        SetValue("Flatten Objects", value);
      }
    }
    /// <summary>
    /// An int with a designer default of 250000. Zero and negative numbers are accepted without a
    /// range check and passed on as given.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("Flatten Row Limit")]
    [Description("The maximum number of rows that can result from a single flattened element.")]
    [DefaultValue(250000)]
    public int FlattenRowLimit {
      get { return _FlattenRowLimit; }
      set {
        _FlattenRowLimit = value;
        SetValue("Flatten Row Limit", value);
      }
    }
    /// <summary>
    /// The candidate strings here are mixed case (Never, OnUse, OnStart, OnCreate), unlike the
    /// upper-case lists on other properties. The setter keeps whatever casing it is given.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("Generate Schema Files")]
    [Description("Indicates the user preference as to when schemas should be generated and saved.")]
    [DefaultValue("Never")]
    [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
    [CandidateValue("Never,OnUse,OnStart,OnCreate")]
    public string GenerateSchemaFiles {
      get { return _GenerateSchemaFiles; }
      set {
        _GenerateSchemaFiles = value;
        SetValue("Generate Schema Files", value);
      }
    }
    /// <summary>
    /// A plain flag with a designer default of false. Like the other bool properties, it passes the
    /// bool itself to SetValue.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("Include Dropbox Team Resources")]
    [Description("Indicates if you want to include Dropbox team files and folders.")]
    [DefaultValue(false)]
    public bool IncludeDropboxTeamResources {
      get { return _IncludeDropboxTeamResources; }
      set {
        _IncludeDropboxTeamResources = value;
        SetValue("Include Dropbox Team Resources", value);
      }
    }
    /// <summary>
    /// The extensions are held as one comma-separated string. Adding JSON to the default gives
    /// "XML,TXT,JSON", which this setter stores verbatim without splitting, trimming or removing
    /// duplicates.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("Include Files")]
    [Description("Comma-separated list of file extensions to include into the set of the files modeled as tables.")]
    [DefaultValue("XML,TXT")]
    public string IncludeFiles {
      get { return _IncludeFiles; }
      set {
        _IncludeFiles = value;
        SetValue("Include Files", value);
      }
    }
    /// <summary>
    /// GETANDREFRESH and REFRESH are the values that OAuthSettingsLocation's description refers to.
    /// This class does not link the two properties in code; each setter touches only its own field
    /// and key.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("Initiate OAuth")]
    [Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
    [DefaultValue("OFF")]
    [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
    [CandidateValue("OFF,GETANDREFRESH,REFRESH")]
    public string InitiateOAuth {
      get { return _InitiateOAuth; }
      set {
        _InitiateOAuth = value;
        SetValue("Initiate OAuth", value);
      }
    }
    /// <summary>
    /// The Kerberos properties from here on are independent strings. No setter checks that the
    /// realm, the KDC and the SPN are supplied together.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Kerberos")]
    [DisplayName("Kerberos KDC")]
    [Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
    [DefaultValue("")]
    public string KerberosKDC {
      get { return _KerberosKDC; }
      set {
        _KerberosKDC = value;
        SetValue("Kerberos KDC", value);
      }
    }
    /// <summary>
    /// Holds a keytab path as text. The file is neither opened nor checked for existence here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Kerberos")]
    [DisplayName("Kerberos Keytab File")]
    [Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
    [DefaultValue("")]
    public string KerberosKeytabFile {
      get { return _KerberosKeytabFile; }
      set {
        _KerberosKeytabFile = value;
        SetValue("Kerberos Keytab File", value);
      }
    }
    /// <summary>
    /// Setting the realm does not change KerberosServiceRealm, which keeps its own field and key.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Kerberos")]
    [DisplayName("Kerberos Realm")]
    [Description("The Kerberos Realm used to authenticate the user.")]
    [DefaultValue("")]
    public string KerberosRealm {
      get { return _KerberosRealm; }
      set {
        _KerberosRealm = value;
        SetValue("Kerberos Realm", value);
      }
    }
    /// <summary>
    /// Kept separate from KerberosKDC. Assigning one leaves the other as it was, so a service KDC
    /// has to be set explicitly when it differs.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Kerberos")]
    [DisplayName("Kerberos Service KDC")]
    [Description("The Kerberos KDC of the service.")]
    [DefaultValue("")]
    public string KerberosServiceKDC {
      get { return _KerberosServiceKDC; }
      set {
        _KerberosServiceKDC = value;
        SetValue("Kerberos Service KDC", value);
      }
    }
    /// <summary>
    /// Independent of KerberosRealm. Nothing copies a value between the two when only one is set.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Kerberos")]
    [DisplayName("Kerberos Service Realm")]
    [Description("The Kerberos realm of the service.")]
    [DefaultValue("")]
    public string KerberosServiceRealm {
      get { return _KerberosServiceRealm; }
      set {
        _KerberosServiceRealm = value;
        SetValue("Kerberos Service Realm", value);
      }
    }
    /// <summary>
    /// Stored as given. No check is made that the string has the form of a service principal name.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Kerberos")]
    [DisplayName("Kerberos SPN")]
    [Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
    [DefaultValue("")]
    public string KerberosSPN {
      get { return _KerberosSPN; }
      set {
        _KerberosSPN = value;
        SetValue("Kerberos SPN", value);
      }
    }
    /// <summary>
    /// A file path held as text. The setter neither reads the cache file nor confirms that it
    /// exists.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Kerberos")]
    [DisplayName("Kerberos Ticket Cache")]
    [Description("The full file path to an MIT Kerberos credential cache file.")]
    [DefaultValue("")]
    public string KerberosTicketCache {
      get { return _KerberosTicketCache; }
      set {
        _KerberosTicketCache = value;
        SetValue("Kerberos Ticket Cache", value);
      }
    }
    /// <summary>
    /// The Editor attribute attaches a UITypeEditor that a property grid opens to edit this value.
    /// The default contains %APPDATA% and single backslashes as literal text, and this setter
    /// stores whatever arrives without expanding environment variables.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema")]
    [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [DisplayName("Location")]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [DefaultValue("%APPDATA%\\EvdeFen\\XML Data Provider\\Schema")]
    public string Location {
      get { return _Location; }
      set {
        _Location = value;
        SetValue("Location", value);
      }
    }
    /// <summary>
    /// A log path is stored as text. Assigning it does not create, open or test the file.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [DisplayName("Logfile")]
    [Description("A filepath which designates the name and location of the log file.")]
    [DefaultValue("")]
    public string Logfile {
      get { return _Logfile; }
      set {
        _Logfile = value;
        SetValue("Logfile", value);
      }
    }
    /// <summary>
    /// The module list is kept as a single string, with no splitting or checking of module names
    /// here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [DisplayName("Log Modules")]
    [Description("Core modules to be included in the log file.")]
    [DefaultValue("")]
    public string LogModules {
      get { return _LogModules; }
      set {
        _LogModules = value;
        SetValue("Log Modules", value);
      }
    }
    /// <summary>
    /// An int with a designer default of 16000. The setter accepts any int, including zero or
    /// negative values.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("Maximum Column Size")]
    [Description("The maximum column size.")]
    [DefaultValue(16000)]
    public int MaximumColumnSize {
      get { return _MaximumColumnSize; }
      set {
        _MaximumColumnSize = value;
        SetValue("Maximum Column Size", value);
      }
    }
    /// <summary>
    /// The description calls this a string, but the property is an int, so SetValue receives a
    /// number. The designer default is -1, and no range check applies.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [DisplayName("Max Log File Count")]
    [Description("A string specifying the maximum file count of log files.")]
    [DefaultValue(-1)]
    public int MaxLogFileCount {
      get { return _MaxLogFileCount; }
      set {
        _MaxLogFileCount = value;
        SetValue("Max Log File Count", value);
      }
    }
    /// <summary>
    /// Kept as text such as "100MB", or "10 MB" as in the description. This setter converts neither
    /// form to a byte count, so spacing and unit spelling reach SetValue exactly as typed.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [DisplayName("Max Log File Size")]
    [Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
    [DefaultValue("100MB")]
    public string MaxLogFileSize {
      get { return _MaxLogFileSize; }
      set {
        _MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }
    /// <summary>
    /// An int whose designer default is -1. The setter applies no bounds, so any int is stored and
    /// passed on.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("Max Rows")]
    [Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
    [DefaultValue(-1)]
    public int MaxRows {
      get { return _MaxRows; }
      set {
        _MaxRows = value;
        SetValue("Max Rows", value);
      }
    }
    /// <summary>
    /// Held as text. The setter does not parse it as a URI or check that the target exists.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("Metadata Discovery URI")]
    [Description("Used when aggregating multiple files into one table, this property specifies a specific file to read to determined the aggregated table schema.")]
    [DefaultValue("")]
    public string MetadataDiscoveryURI {
      get { return _MetadataDiscoveryURI; }
      set {
        _MetadataDiscoveryURI = value;
        SetValue("Metadata Discovery URI", value);
      }
    }
    /// <summary>
    /// Stored independently of MFAToken. Neither setter requires the other to be set.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("AWS Authentication")]
    [DisplayName("MFA Serial Number")]
    [Description("The serial number of the MFA device if one is being used.")]
    [DefaultValue("")]
    [MyBrowsable()]
    public string MFASerialNumber {
      get { return _MFASerialNumber; }
      set {
        _MFASerialNumber = value;
        SetValue("MFA Serial Number", value);
      }
    }
    /// <summary>
    /// Held as text and passed on as given. No length or format check is made here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("AWS Authentication")]
    [DisplayName("MFA Token")]
    [Description("The temporary token available from your MFA device.")]
    [DefaultValue("")]
    [MyBrowsable()]
    public string MFAToken {
      get { return _MFAToken; }
      set {
        _MFAToken = value;
        SetValue("MFA Token", value);
      }
    }
    /// <summary>
    /// The token is stored as plain text in the field and passed on unchanged.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Access Token")]
    [Description("The access token for connecting using OAuth.")]
    [DefaultValue("")]
    public string OAuthAccessToken {
      get { return _OAuthAccessToken; }
      set {
        _OAuthAccessToken = value;
        SetValue("OAuth Access Token", value);
      }
    }
    /// <summary>
    /// Set separately from OAuthAccessToken. Nothing here requires the two to be assigned together.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Access Token Secret")]
    [Description("The OAuth access token secret for connecting using OAuth.")]
    [DefaultValue("")]
    public string OAuthAccessTokenSecret {
      get { return _OAuthAccessTokenSecret; }
      set {
        _OAuthAccessTokenSecret = value;
        SetValue("OAuth Access Token Secret", value);
      }
    }
    /// <summary>
    /// Held as text with no URL parsing, so a malformed address is accepted.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Access Token URL")]
    [Description("The URL to retrieve the OAuth access token from.")]
    [DefaultValue("")]
    public string OAuthAccessTokenURL {
      get { return _OAuthAccessTokenURL; }
      set {
        _OAuthAccessTokenURL = value;
        SetValue("OAuth Access Token URL", value);
      }
    }
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Authorization URL")]
    [Description("The authorization URL for the OAuth service.")]
    [DefaultValue("")]
    public string OAuthAuthorizationURL {
      get { return _OAuthAuthorizationURL; }
      set {
        _OAuthAuthorizationURL = value;
        SetValue("OAuth Authorization URL", value);
      }
    }
    /// <summary>
    /// The client id is stored verbatim. This class does not pair it with OAuthClientSecret.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Client Id")]
    [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
    [DefaultValue("")]
    public string OAuthClientId {
      get { return _OAuthClientId; }
      set {
        _OAuthClientId = value;
        SetValue("OAuth Client Id", value);
      }
    }
    /// <summary>
    /// Kept in the field as a plain string and handed to SetValue unchanged.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Client Secret")]
    [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
    [DefaultValue("")]
    public string OAuthClientSecret {
      get { return _OAuthClientSecret; }
      set {
        _OAuthClientSecret = value;
        SetValue("OAuth Client Secret", value);
      }
    }
    /// <summary>
    /// A lifetime in seconds kept as a string, so 3600 is stored as the text "3600". Compare
    /// OAuthJWTValidityTime, which holds its seconds as an int.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Expires In")]
    [Description("The lifetime in seconds of the OAuth AccessToken.")]
    [DefaultValue("")]
    public string OAuthExpiresIn {
      get { return _OAuthExpiresIn; }
      set {
        _OAuthExpiresIn = value;
        SetValue("OAuth Expires In", value);
      }
    }
    /// <summary>
    /// CODE, CLIENT and PASSWORD are offered as candidates, but the setter stores any string.
    /// OAuthPasswordGrantMode's description applies to the PASSWORD value.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Grant Type")]
    [Description("The grant type for the OAuth flow.")]
    [DefaultValue("CODE")]
    [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
    [CandidateValue("CODE,CLIENT,PASSWORD")]
    public string OAuthGrantType {
      get { return _OAuthGrantType; }
      set {
        _OAuthGrantType = value;
        SetValue("OAuth Grant Type", value);
      }
    }
    /// <summary>
    /// A bool with a designer default of true. It is passed to SetValue as a bool, not as text.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Include Callback URL")]
    [Description("Whether to include the callback URL in an access token request.")]
    [DefaultValue(true)]
    public bool OAuthIncludeCallbackURL {
      get { return _OAuthIncludeCallbackURL; }
      set {
        _OAuthIncludeCallbackURL = value;
        SetValue("OAuth Include Callback URL", value);
      }
    }
    /// <summary>
    /// A space-separated list, unlike the comma-separated lists on other properties. It is stored
    /// as one string without splitting.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Audience")]
    [Description("A space-separated list of entities that may use the JWT.")]
    [DefaultValue("")]
    public string OAuthJWTAudience {
      get { return _OAuthJWTAudience; }
      set {
        _OAuthJWTAudience = value;
        SetValue("OAuth JWT Audience", value);
      }
    }
    /// <summary>
    /// MultilineStringEditor lets a property grid edit text that spans several lines, so a pasted
    /// certificate block can keep its line breaks. The setter stores that text as it is.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DisplayName("OAuth JWT Cert")]
    [Description("The JWT Certificate store.")]
    [DefaultValue("")]
    public string OAuthJWTCert {
      get { return _OAuthJWTCert; }
      set {
        _OAuthJWTCert = value;
        SetValue("OAuth JWT Cert", value);
      }
    }
    /// <summary>
    /// PasswordPropertyText(true) makes a property grid mask the characters it shows. The field and
    /// SetValue still receive the plain string.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert Password")]
    [Description("The password for the OAuth JWT certificate.")]
    [DefaultValue("")]
    [PasswordPropertyTextAttribute(true)]
    public string OAuthJWTCertPassword {
      get { return _OAuthJWTCertPassword; }
      set {
        _OAuthJWTCertPassword = value;
        SetValue("OAuth JWT Cert Password", value);
      }
    }
    /// <summary>
    /// The designer default is the one-character string "*". The setter stores any subject string
    /// as given.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert Subject")]
    [Description("The subject of the OAuth JWT certificate.")]
    [DefaultValue("*")]
    public string OAuthJWTCertSubject {
      get { return _OAuthJWTCertSubject; }
      set {
        _OAuthJWTCertSubject = value;
        SetValue("OAuth JWT Cert Subject", value);
      }
    }
    /// <summary>
    /// Names the kind of store that OAuthJWTCert refers to. The two are set separately, and nothing
    /// here checks that the certificate text matches the chosen type or that the type is in the
    /// candidate list.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert Type")]
    [Description("The type of key store containing the JWT Certificate.")]
    [DefaultValue("USER")]
    [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,GOOGLEJSON,GOOGLEJSONBLOB")]
    public string OAuthJWTCertType {
      get { return _OAuthJWTCertType; }
      set {
        _OAuthJWTCertType = value;
        SetValue("OAuth JWT Cert Type", value);
      }
    }
    /// <summary>
    /// The issuer is held as text and not checked here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Issuer")]
    [Description("The issuer of the Java Web Token.")]
    [DefaultValue("")]
    public string OAuthJWTIssuer {
      get { return _OAuthJWTIssuer; }
      set {
        _OAuthJWTIssuer = value;
        SetValue("OAuth JWT Issuer", value);
      }
    }
    /// <summary>
    /// Stored as given. This is separate from OAuthJWTCertSubject, which names a certificate rather
    /// than a user.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Subject")]
    [Description("The user subject for which the application is requesting delegated access.")]
    [DefaultValue("")]
    public string OAuthJWTSubject {
      get { return _OAuthJWTSubject; }
      set {
        _OAuthJWTSubject = value;
        SetValue("OAuth JWT Subject", value);
      }
    }
    /// <summary>
    /// Seconds held as an int. The default of 3600 is 60 minutes, and negative or zero values pass
    /// without a check.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Validity Time")]
    [Description("How long the JWT should remain valid, in seconds.")]
    [DefaultValue(3600)]
    public int OAuthJWTValidityTime {
      get { return _OAuthJWTValidityTime; }
      set {
        _OAuthJWTValidityTime = value;
        SetValue("OAuth JWT Validity Time", value);
      }
    }
    /// <summary>
    /// Pairs of the form paramname=value joined by commas, such as "a=1,b=2", are kept as one
    /// string. This setter neither splits the pairs nor checks their form.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Params")]
    [Description("A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value.")]
    [DefaultValue("")]
    public string OAuthParams {
      get { return _OAuthParams; }
      set {
        _OAuthParams = value;
        SetValue("OAuth Params", value);
      }
    }
    /// <summary>
    /// Per its description, this matters when OAuthGrantType is PASSWORD. No code here checks the
    /// grant type, and any string is stored even outside Post and Basic.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Password Grant Mode")]
    [Description("How to pass Client Id and Secret with OAuthGrantType is set to Password.")]
    [DefaultValue("Post")]
    [TypeConverter(typeof(XMLConnectionStringBuilderConverter))]
    [CandidateValue("Post,Basic")]
    public string OAuthPasswordGrantMode {
      get { return _OAuthPasswordGrantMode; }
      set {
        _OAuthPasswordGrantMode = value;
        SetValue("OAuth Password Grant Mode", value);
      }
    }
    /// <summary>
    /// The refresh token is stored as text, independent of OAuthAccessToken.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Refresh Token")]
    [Description("The OAuth refresh token for the corresponding OAuth access token.")]
    [DefaultValue("")]
    public string OAuthRefreshToken {
      get { return _OAuthRefreshToken; }
      set {
        _OAuthRefreshToken = value;
        SetValue("OAuth Refresh Token", value);
      }
    }
    /// <summary>
    /// Held as text, separate from OAuthAccessTokenURL. Setting one does not fill in the other.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Refresh Token URL")]
    [Description("The URL to refresh the OAuth token from.")]
    [DefaultValue("")]
    public string OAuthRefreshTokenURL {
      get { return _OAuthRefreshTokenURL; }
      set {
        _OAuthRefreshTokenURL = value;
        SetValue("OAuth Refresh Token URL", value);
      }
    }
    /// <summary>
    /// The description ties this URL to OAuth 1.0. The setter stores it regardless of the other
    /// OAuth settings.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Request Token URL")]
    [Description("The URL the service provides to retrieve request tokens from. This is required in OAuth 1.0.")]
    [DefaultValue("")]
    public string OAuthRequestTokenURL {
      get { return _OAuthRequestTokenURL; }
      set {
        _OAuthRequestTokenURL = value;
        SetValue("OAuth Request Token URL", value);
      }
    }
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [DisplayName("OAuth Settings Location")]
    [Description("The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH. Alternatively, this can be held in memory by specifying a value starting with memory://.")]
    [DefaultValue("%APPDATA%\\EvdeFen\\XML Data Provider\\OAuthSettings.txt")]
    public string OAuthSettingsLocation {
      get { return _OAuthSettingsLocation; }
      set {
        _OAuthSettingsLocation = value;
        SetValue("OAuth Settings Location", value);
      }
    }
    /// <summary>
    /// Unix epoch milliseconds kept as text, so a time 1.5 seconds after the epoch would be stored
    /// as "1500". Nothing here compares it with OAuthExpiresIn.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Token Timestamp")]
    [Description("The Unix epoch timestamp in milliseconds when the current Access Token was created.")]
    [DefaultValue("")]
    public string OAuthTokenTimestamp {
      get { return _OAuthTokenTimestamp; }
      set {
        _OAuthTokenTimestamp = value;
        SetValue("OAuth Token Timestamp", value);
      }
    }
  }
}
