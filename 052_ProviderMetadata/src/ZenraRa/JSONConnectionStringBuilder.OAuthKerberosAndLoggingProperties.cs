/*
 * Exposes firewall, schema flattening, file selection, OAuth and JWT, Kerberos, logging and AWS
 * MFA settings as typed properties on a DbConnectionStringBuilder, so a designer property grid can
 * show and edit them. Every property uses the same pattern. The getter returns a private backing
 * field. The setter writes that field and then calls SetValue with a key spelled the same as the
 * property's DisplayName text. Reads come only from the field, while writes go both to the field
 * and through SetValue. The attributes supply the grid's metadata: category, caption, description,
 * default, suggested choices, converters and editors.
 */
using System;
using System.ComponentModel;
using System.Data.Common;

namespace ZenraRa {
  public partial class JSONConnectionStringBuilder : DbConnectionStringBuilder {

    /// <summary>
    /// The CandidateValue list names the expected choices, but this setter does not check against
    /// it. Text such as "FOO", or null, is stored and passed to SetValue unchanged.
    /// RefreshProperties.All makes a property grid re-query and redraw every property after this
    /// one changes, not just this row.
    /// </summary>
    [Description("The protocol used by a proxy-based firewall.")]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [Category("Firewall")]
    [DisplayName("Firewall Type")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("NONE")]
    [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
    public string FirewallType {
      get {
        return _FirewallType;
      }
      // The field is written before SetValue runs. If SetValue throws, the field keeps the new
      // value, so the getter already returns it even though the SetValue call failed.
      set {
        _FirewallType = value;
        // The key "Firewall Type" is the same text as the DisplayName. Renaming one without the
        // other leaves the grid caption and the SetValue key spelled differently.
        SetValue("Firewall Type", value);
      }
    }

    /// <summary>
    /// An empty-string default means the grid treats "" as unchanged and offers a reset back to it.
    /// A null assignment is stored in the field and forwarded to SetValue as null.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall User")]
    [Description("The user name to use to authenticate with a proxy-based firewall.")]
    [DefaultValue("")]
    [Category("Firewall")]
    public string FirewallUser {
      get {
        return _FirewallUser;
      }
      set {
        _FirewallUser = value;
        SetValue("Firewall User", value);
      }
    }

    /// <summary>
    /// The description speaks of a number of elements, but the property is a string. A value such
    /// as "3" is kept as the text "3", and this setter does no parsing or range check.
    /// </summary>
    [DefaultValue("")]
    [Category("Schema")]
    [Description("By default, nested arrays are returned as strings of JSON. The FlattenArrays property can be used to flatten the elements of nested arrays into columns of their own. Set FlattenArrays to the number of elements you want to return from nested arrays.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Flatten Arrays")]
    public string FlattenArrays {
      get {
        return _FlattenArrays;
      }
      set {
        _FlattenArrays = value;
        SetValue("Flatten Arrays", value);
      }
    }

    /// <summary>
    /// DefaultValue(true) only tells the designer what the default is. It does not itself assign
    /// _FlattenObjects, so the field's starting value is set elsewhere.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Flatten Objects")]
    [Category("Schema")]
    [Description("Set FlattenObjects to true to flatten object properties into columns of their own. Otherwise, objects nested in arrays are returned as strings of JSON.")]
    [DefaultValue(true)]
    public bool FlattenObjects {
      get {
        return _FlattenObjects;
      }
      set {
        _FlattenObjects = value;
        // The bool itself is handed to SetValue, not its text form.
        SetValue("Flatten Objects", value);
      }
    }

    /// <summary>
    /// Category("") files this property under an empty category name rather than a named group. The
    /// default literal 250000 is an int, matching the property type. The designer compares the
    /// current value with the default using object equality, so a long or string literal there
    /// would never compare equal.
    /// </summary>
    [Description("The maximum number of rows that can result from a single flattened element.")]
    [Category("")]
    [DisplayName("Flatten Row Limit")]
    [DefaultValue(250000)]
    [RefreshProperties(RefreshProperties.All)]
    public int FlattenRowLimit {
      get {
        return _FlattenRowLimit;
      }
      set {
        // Any int, including zero or a negative number, is stored and forwarded without a range
        // check.
        _FlattenRowLimit = value;
        SetValue("Flatten Row Limit", value);
      }
    }

    /// <summary>
    /// The default comparison is case-sensitive string equality. "Never" counts as the default, but
    /// "never" is shown as changed even though it reads the same. This property carries the shared
    /// converter alongside its CandidateValue list, like every other property in this file that has
    /// one.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
    [Category("")]
    [DisplayName("Generate Schema Files")]
    [DefaultValue("Never")]
    [CandidateValue("Never,OnUse,OnStart,OnCreate")]
    [Description("Indicates the user preference as to when schemas should be generated and saved.")]
    public string GenerateSchemaFiles {
      get {
        return _GenerateSchemaFiles;
      }
      set {
        _GenerateSchemaFiles = value;
        // The key keeps the spaces of the DisplayName, "Generate Schema Files", rather than the
        // property name GenerateSchemaFiles.
        SetValue("Generate Schema Files", value);
      }
    }

    /// <summary>
    /// Boolean with default false; it follows the same field-then-SetValue sequence as the other
    /// properties.
    /// </summary>
    [DisplayName("Include Dropbox Team Resources")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue(false)]
    [Description("Indicates if you want to include Dropbox team files and folders.")]
    public bool IncludeDropboxTeamResources {
      get {
        return _IncludeDropboxTeamResources;
      }
      set {
        _IncludeDropboxTeamResources = value;
        SetValue("Include Dropbox Team Resources", value);
      }
    }

    /// <summary>
    /// The default "JSON,TXT" is one comma-separated string. Nothing here splits or trims it, so
    /// "JSON, TXT" with a space is stored exactly as typed.
    /// </summary>
    [DefaultValue("JSON,TXT")]
    [Description("Comma-separated list of file extensions to include into the set of the files modeled as tables.")]
    [DisplayName("Include Files")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    public string IncludeFiles {
      get {
        return _IncludeFiles;
      }
      set {
        _IncludeFiles = value;
        SetValue("Include Files", value);
      }
    }

    /// <summary>
    /// The three suggested values are uppercase. A lowercase entry is stored as written and
    /// compared against the default "OFF" case-sensitively.
    /// </summary>
    [DisplayName("Initiate OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
    [Category("OAuth")]
    [CandidateValue("OFF,GETANDREFRESH,REFRESH")]
    [DefaultValue("OFF")]
    [Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
    public string InitiateOAuth {
      get {
        return _InitiateOAuth;
      }
      set {
        _InitiateOAuth = value;
        SetValue("Initiate OAuth", value);
      }
    }

    /// <summary>
    /// Default "JSON" is the first of the three candidates. Changing it refreshes the whole grid
    /// because of RefreshProperties.All.
    /// </summary>
    [Description("Specifies the format of the JSON document.")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
    [DisplayName("JSON Format")]
    [Category("Connection")]
    [CandidateValue("JSON,JSONRows,LDJSON")]
    [DefaultValue("JSON")]
    public string JSONFormat {
      get {
        return _JSONFormat;
      }
      set {
        _JSONFormat = value;
        SetValue("JSON Format", value);
      }
    }

    /// <summary>
    /// The JSONPath expression is kept as raw text. No syntax check happens in this setter.
    /// </summary>
    [Category("Connection")]
    [Description("The JSONPath of an array element that defines the separation of rows.")]
    [DefaultValue("")]
    [DisplayName("JSON Path")]
    [RefreshProperties(RefreshProperties.All)]
    public string JSONPath {
      get {
        return _JSONPath;
      }
      set {
        _JSONPath = value;
        SetValue("JSON Path", value);
      }
    }

    /// <summary>
    /// First of seven Kerberos string properties. All default to "" and share the Kerberos category
    /// and the same field-then-SetValue pattern.
    /// </summary>
    [Category("Kerberos")]
    [DisplayName("Kerberos KDC")]
    [Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosKDC {
      get {
        return _KerberosKDC;
      }
      set {
        _KerberosKDC = value;
        SetValue("Kerberos KDC", value);
      }
    }

    /// <summary>
    /// The keytab path is stored as given. Whether the file exists is not checked here.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
    [DefaultValue("")]
    [Category("Kerberos")]
    [DisplayName("Kerberos Keytab File")]
    public string KerberosKeytabFile {
      get {
        return _KerberosKeytabFile;
      }
      set {
        _KerberosKeytabFile = value;
        SetValue("Kerberos Keytab File", value);
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Kerberos")]
    [DisplayName("Kerberos Realm")]
    [Description("The Kerberos Realm used to authenticate the user.")]
    [DefaultValue("")]
    public string KerberosRealm {
      get {
        return _KerberosRealm;
      }
      set {
        _KerberosRealm = value;
        SetValue("Kerberos Realm", value);
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Description("The Kerberos KDC of the service.")]
    [DisplayName("Kerberos Service KDC")]
    [DefaultValue("")]
    [Category("Kerberos")]
    public string KerberosServiceKDC {
      get {
        return _KerberosServiceKDC;
      }
      set {
        _KerberosServiceKDC = value;
        SetValue("Kerberos Service KDC", value);
      }
    }

    [Category("Kerberos")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Kerberos Service Realm")]
    [Description("The Kerberos realm of the service.")]
    public string KerberosServiceRealm {
      get {
        return _KerberosServiceRealm;
      }
      set {
        _KerberosServiceRealm = value;
        SetValue("Kerberos Service Realm", value);
      }
    }

    [Category("Kerberos")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
    [DisplayName("Kerberos SPN")]
    public string KerberosSPN {
      get {
        return _KerberosSPN;
      }
      set {
        _KerberosSPN = value;
        SetValue("Kerberos SPN", value);
      }
    }

    /// <summary>
    /// A path string like the other Kerberos settings. Unlike Location and Logfile, it has no
    /// Editor attribute, so the grid edits it as plain text.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Kerberos Ticket Cache")]
    [Description("The full file path to an MIT Kerberos credential cache file.")]
    [Category("Kerberos")]
    public string KerberosTicketCache {
      get {
        return _KerberosTicketCache;
      }
      set {
        _KerberosTicketCache = value;
        SetValue("Kerberos Ticket Cache", value);
      }
    }

    /// <summary>
    /// The Editor attribute attaches FolderSelector as the grid's drop-down editor for this value.
    /// The default text contains an unexpanded %APPDATA% token, and nothing in this property
    /// expands it.
    /// </summary>
    [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("%APPDATA%\\EvdeFen\\JSON Data Provider\\Schema")]
    [DisplayName("Location")]
    [Category("Schema")]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [RefreshProperties(RefreshProperties.All)]
    public string Location {
      get {
        return _Location;
      }
      set {
        _Location = value;
        SetValue("Location", value);
      }
    }

    /// <summary>
    /// FileSelector serves as the grid editor here, paralleling FolderSelector on Location. The
    /// chosen path is stored as text.
    /// </summary>
    [DefaultValue("")]
    [Description("A filepath which designates the name and location of the log file.")]
    [DisplayName("Logfile")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
    public string Logfile {
      get {
        return _Logfile;
      }
      set {
        _Logfile = value;
        SetValue("Logfile", value);
      }
    }

    [Category("Logging")]
    [Description("Core modules to be included in the log file.")]
    [DefaultValue("")]
    [DisplayName("Log Modules")]
    [RefreshProperties(RefreshProperties.All)]
    public string LogModules {
      get {
        return _LogModules;
      }
      set {
        _LogModules = value;
        SetValue("Log Modules", value);
      }
    }

    /// <summary>
    /// The int default 16000 matches the property type, so the grid can recognise an unchanged
    /// value. Negative sizes are not rejected here.
    /// </summary>
    [Category("")]
    [Description("The maximum column size.")]
    [DefaultValue(16000)]
    [DisplayName("Maximum Column Size")]
    [RefreshProperties(RefreshProperties.All)]
    public int MaximumColumnSize {
      get {
        return _MaximumColumnSize;
      }
      set {
        _MaximumColumnSize = value;
        SetValue("Maximum Column Size", value);
      }
    }

    /// <summary>
    /// The description mentions a string, but the property is an int and the grid edits it as a
    /// number. The default of -1 is stored and forwarded like any other value.
    /// </summary>
    [DisplayName("Max Log File Count")]
    [Category("Logging")]
    [DefaultValue(-1)]
    [Description("A string specifying the maximum file count of log files.")]
    [RefreshProperties(RefreshProperties.All)]
    public int MaxLogFileCount {
      get {
        return _MaxLogFileCount;
      }
      set {
        _MaxLogFileCount = value;
        SetValue("Max Log File Count", value);
      }
    }

    /// <summary>
    /// Unlike MaxLogFileCount, this size is a string. "100MB" or "10 MB" is kept verbatim, and the
    /// setter does no unit parsing.
    /// </summary>
    [Category("Logging")]
    [DisplayName("Max Log File Size")]
    [DefaultValue("100MB")]
    [Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
    [RefreshProperties(RefreshProperties.All)]
    public string MaxLogFileSize {
      get {
        return _MaxLogFileSize;
      }
      set {
        _MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }

    /// <summary>
    /// The default of -1 is an int literal that matches the property type. Any int is accepted and
    /// forwarded unchanged.
    /// </summary>
    [DisplayName("Max Rows")]
    [Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(-1)]
    public int MaxRows {
      get {
        return _MaxRows;
      }
      set {
        _MaxRows = value;
        SetValue("Max Rows", value);
      }
    }

    /// <summary>
    /// Stored as a plain string. The setter does not check that the URI is well formed.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Metadata Discovery URI")]
    [Category("")]
    [Description("Used when aggregating multiple files into one table, this property specifies a specific file to read to determined the aggregated table schema.")]
    public string MetadataDiscoveryURI {
      get {
        return _MetadataDiscoveryURI;
      }
      set {
        _MetadataDiscoveryURI = value;
        SetValue("Metadata Discovery URI", value);
      }
    }

    /// <summary>
    /// In this file, only this property and MFAToken carry MyBrowsable, and only they belong to the
    /// AWS Authentication category.
    /// </summary>
    [Category("AWS Authentication")]
    [DisplayName("MFA Serial Number")]
    [Description("The serial number of the MFA device if one is being used.")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable()]
    [DefaultValue("")]
    public string MFASerialNumber {
      get {
        return _MFASerialNumber;
      }
      set {
        _MFASerialNumber = value;
        SetValue("MFA Serial Number", value);
      }
    }

    [MyBrowsable()]
    [Category("AWS Authentication")]
    [DisplayName("MFA Token")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The temporary token available from your MFA device.")]
    [DefaultValue("")]
    public string MFAToken {
      get {
        return _MFAToken;
      }
      set {
        _MFAToken = value;
        SetValue("MFA Token", value);
      }
    }

    /// <summary>
    /// The token is kept in the field as plain text and handed to SetValue unchanged. This property
    /// has no PasswordPropertyText attribute.
    /// </summary>
    [Description("The access token for connecting using OAuth.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Access Token")]
    [DefaultValue("")]
    public string OAuthAccessToken {
      get {
        return _OAuthAccessToken;
      }
      set {
        _OAuthAccessToken = value;
        SetValue("OAuth Access Token", value);
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Description("The OAuth access token secret for connecting using OAuth.")]
    [DisplayName("OAuth Access Token Secret")]
    [DefaultValue("")]
    [Category("OAuth")]
    public string OAuthAccessTokenSecret {
      get {
        return _OAuthAccessTokenSecret;
      }
      set {
        _OAuthAccessTokenSecret = value;
        SetValue("OAuth Access Token Secret", value);
      }
    }

    /// <summary>
    /// This URL and the other OAuth URL properties default to "" and are stored without any format
    /// check.
    /// </summary>
    [Category("OAuth")]
    [Description("The URL to retrieve the OAuth access token from.")]
    [DisplayName("OAuth Access Token URL")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string OAuthAccessTokenURL {
      get {
        return _OAuthAccessTokenURL;
      }
      set {
        _OAuthAccessTokenURL = value;
        SetValue("OAuth Access Token URL", value);
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Authorization URL")]
    [DefaultValue("")]
    [Description("The authorization URL for the OAuth service.")]
    public string OAuthAuthorizationURL {
      get {
        return _OAuthAuthorizationURL;
      }
      set {
        _OAuthAuthorizationURL = value;
        SetValue("OAuth Authorization URL", value);
      }
    }

    [DefaultValue("")]
    [DisplayName("OAuth Client Id")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
    public string OAuthClientId {
      get {
        return _OAuthClientId;
      }
      set {
        _OAuthClientId = value;
        SetValue("OAuth Client Id", value);
      }
    }

    /// <summary>
    /// The secret follows the same pattern as the other strings, with no masking attribute in the
    /// grid.
    /// </summary>
    [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
    [DefaultValue("")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Client Secret")]
    public string OAuthClientSecret {
      get {
        return _OAuthClientSecret;
      }
      set {
        _OAuthClientSecret = value;
        SetValue("OAuth Client Secret", value);
      }
    }

    /// <summary>
    /// The description speaks of seconds, but the value is a string, so a lifetime such as 3600
    /// arrives as "3600". The getter's local copy returns exactly the field's value.
    /// </summary>
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The lifetime in seconds of the OAuth AccessToken.")]
    [DefaultValue("")]
    [DisplayName("OAuth Expires In")]
    public string OAuthExpiresIn {
      get {
        var value = _OAuthExpiresIn;
        return value;
      }
      set {
        _OAuthExpiresIn = value;
        SetValue("OAuth Expires In", value);
      }
    }

    /// <summary>
    /// The default "CODE" is one of the three candidates. OAuthPasswordGrantMode refers to the
    /// PASSWORD choice of this property.
    /// </summary>
    [Description("The grant type for the OAuth flow.")]
    [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
    [DisplayName("OAuth Grant Type")]
    [CandidateValue("CODE,CLIENT,PASSWORD")]
    [Category("OAuth")]
    [DefaultValue("CODE")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthGrantType {
      get {
        return _OAuthGrantType;
      }
      set {
        _OAuthGrantType = value;
        SetValue("OAuth Grant Type", value);
      }
    }

    /// <summary>
    /// Defaults to true, so a false value is the one the grid shows as changed from the default.
    /// </summary>
    [Description("Whether to include the callback URL in an access token request.")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Include Callback URL")]
    [DefaultValue(true)]
    public bool OAuthIncludeCallbackURL {
      get {
        return _OAuthIncludeCallbackURL;
      }
      set {
        _OAuthIncludeCallbackURL = value;
        SetValue("OAuth Include Callback URL", value);
      }
    }

    /// <summary>
    /// The audience list is one space-separated string. It is stored as typed, and splitting, if
    /// any, happens outside this setter.
    /// </summary>
    [DefaultValue("")]
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Audience")]
    [Description("A space-separated list of entities that may use the JWT.")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthJWTAudience {
      get {
        return _OAuthJWTAudience;
      }
      set {
        _OAuthJWTAudience = value;
        SetValue("OAuth JWT Audience", value);
      }
    }

    /// <summary>
    /// MultilineStringEditor lets the grid edit this value across several lines, so multi-line
    /// certificate text can be pasted in whole.
    /// </summary>
    [Description("The JWT Certificate store.")]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("")]
    [Category("JWT OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth JWT Cert")]
    public string OAuthJWTCert {
      get {
        return _OAuthJWTCert;
      }
      set {
        _OAuthJWTCert = value;
        SetValue("OAuth JWT Cert", value);
      }
    }

    /// <summary>
    /// PasswordPropertyText(true) makes the grid show masked characters. The field still holds the
    /// plain text, and SetValue receives it unchanged. In this file, this is the only property with
    /// that attribute.
    /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [Description("The password for the OAuth JWT certificate.")]
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert Password")]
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
    /// The default is the single character "*", not "". An empty assignment therefore counts as a
    /// change from the default.
    /// </summary>
    [Description("The subject of the OAuth JWT certificate.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert Subject")]
    [DefaultValue("*")]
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
    /// The candidates form one comma-separated string with no spaces. Adding a key store type means
    /// appending to this literal, and the default "USER" is its first entry.
    /// </summary>
    [Description("The type of key store containing the JWT Certificate.")]
    [DisplayName("OAuth JWT Cert Type")]
    [Category("JWT OAuth")]
    [DefaultValue("USER")]
    [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,GOOGLEJSON,GOOGLEJSONBLOB")]
    public string OAuthJWTCertType {
      get {
        return _OAuthJWTCertType;
      }
      set {
        _OAuthJWTCertType = value;
        SetValue("OAuth JWT Cert Type", value);
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The issuer of the Java Web Token.")]
    [DisplayName("OAuth JWT Issuer")]
    [Category("JWT OAuth")]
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
    [Category("JWT OAuth")]
    [DefaultValue("")]
    [Description("The user subject for which the application is requesting delegated access.")]
    [RefreshProperties(RefreshProperties.All)]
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
    /// The int default 3600 is in seconds. Zero or a negative validity is stored and forwarded
    /// without a check.
    /// </summary>
    [DefaultValue(3600)]
    [DisplayName("OAuth JWT Validity Time")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [Description("How long the JWT should remain valid, in seconds.")]
    public int OAuthJWTValidityTime {
      get {
        return _OAuthJWTValidityTime;
      }
      set {
        _OAuthJWTValidityTime = value;
        SetValue("OAuth JWT Validity Time", value);
      }
    }

    /// <summary>
    /// Extra parameters are kept as a single comma-separated string of name=value pairs. This
    /// setter neither splits nor validates them.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value.")]
    [DisplayName("OAuth Params")]
    public string OAuthParams {
      get {
        return _OAuthParams;
      }
      set {
        _OAuthParams = value;
        SetValue("OAuth Params", value);
      }
    }

    /// <summary>
    /// The candidates are mixed case, "Post" and "Basic". Since the default comparison is
    /// case-sensitive, "POST" is treated as a change.
    /// </summary>
    [CandidateValue("Post,Basic")]
    [DefaultValue("Post")]
    [Category("OAuth")]
    [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
    [Description("How to pass Client Id and Secret with OAuthGrantType is set to Password.")]
    [DisplayName("OAuth Password Grant Mode")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthPasswordGrantMode {
      get {
        return _OAuthPasswordGrantMode;
      }
      set {
        _OAuthPasswordGrantMode = value;
        SetValue("OAuth Password Grant Mode", value);
      }
    }

    /// <summary>
    /// The refresh token is stored as plain text, like OAuthAccessToken, and forwarded unchanged.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("OAuth Refresh Token")]
    [Description("The OAuth refresh token for the corresponding OAuth access token.")]
    [Category("OAuth")]
    public string OAuthRefreshToken {
      get {
        return _OAuthRefreshToken;
      }
      set {
        _OAuthRefreshToken = value;
        SetValue("OAuth Refresh Token", value);
      }
    }

    [DisplayName("OAuth Refresh Token URL")]
    [Description("The URL to refresh the OAuth token from.")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string OAuthRefreshTokenURL {
      get {
        return _OAuthRefreshTokenURL;
      }
      set {
        _OAuthRefreshTokenURL = value;
        SetValue("OAuth Refresh Token URL", value);
      }
    }

    /// <summary>
    /// The last property in this file. It follows the same field-then-SetValue order, so a throwing
    /// SetValue still leaves the new URL in the field.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("The URL the service provides to retrieve request tokens from. This is required in OAuth 1.0.")]
    [DefaultValue("")]
    [DisplayName("OAuth Request Token URL")]
    [Category("OAuth")]
    public string OAuthRequestTokenURL {
      get {
        return _OAuthRequestTokenURL;
      }
      set {
        _OAuthRequestTokenURL = value;
        SetValue("OAuth Request Token URL", value);
      }
    }
  }
}
