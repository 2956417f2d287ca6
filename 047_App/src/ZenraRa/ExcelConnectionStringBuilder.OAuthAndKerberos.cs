/*
 * Exposes a slice of a connection-string builder's settings as typed public properties: firewall,
 * data handling, Kerberos, schema, logging, AWS MFA, OAuth and JWT options. Each property keeps
 * its value in a private backing field, and its setter also forwards the same value to SetValue
 * under a key identical to its DisplayName. The attributes shape how a property grid presents
 * them: category grouping, declared default, description, custom editors, and
 * RefreshProperties.All, which makes the grid re-query every property after any edit. No setter
 * validates, trims or converts its input, so any value, null included, reaches both the field and
 * SetValue unchanged.
 */
namespace ZenraRa {
    using System;
    using System.ComponentModel;
    using System.Data.Common;
    using System.Drawing.Design;

  public partial class ExcelConnectionStringBuilder : DbConnectionStringBuilder
  {
    #region Public Members

    /// <summary>
    /// FirewallType is one of seven properties here that pair the shared converter with a
    /// CandidateValue list. The list names NONE, TUNNEL, SOCKS4 and SOCKS5, but the setter accepts
    /// any string, so a value outside the list is stored and forwarded as is.
    /// </summary>
    [TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
    [DefaultValue("NONE")]
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [Category("Firewall")]
    [Description("The protocol used by a proxy-based firewall.")]
    [DisplayName("Firewall Type")]
    public string FirewallType { 
      // The getter returns the backing field and never consults the key passed to SetValue.
      get { string result = _FirewallType; return result; }
      // The field is written before SetValue runs, so the getter already returns the new value
      // even if SetValue throws. Example: assigning "SOCKS5" stores "SOCKS5" in the field and then
      // calls SetValue("Firewall Type", "SOCKS5").
      set { _FirewallType = value;
      // The key matches the DisplayName attribute exactly, spaces included, and every property in
      // this file follows that pattern. Renaming one without the other splits the grid label from
      // the stored key.
      SetValue("Firewall Type", value); }
    }
    
    /// <summary>
    /// Like most string properties here, FirewallUser declares an empty-string default. Null is not
    /// rejected and is passed through unchanged.
    /// </summary>
    [Category("Firewall")]
    [DisplayName("Firewall User")]
    [DefaultValue("")]
    [Description("The user name to use to authenticate with a proxy-based firewall.")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallUser { 
      get { string result = _FirewallUser; return result; }
      set { _FirewallUser = value;
      SetValue("Firewall User", value); }
    }
    
    /// <summary>
    /// Bool properties hand SetValue a bool, not text, so any formatting of true or false happens
    /// outside this code.
    /// </summary>
    [Description("Indicates how cross sheet references are handled.")]
    [DefaultValue(false)]
    [DisplayName("Has Cross Sheet References")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Data")]
    public bool HasCrossSheetReferences { 
      get { bool result = _HasCrossSheetReferences; return result; }
      set { _HasCrossSheetReferences = value;
      SetValue("Has Cross Sheet References", value); }
    }
    
    /// <summary>
    /// Header is a string, and its declared default is the string "true", not a bool. A designer
    /// comparing with Equals will treat "True" or "yes" as different from that default.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("true")]
    [DisplayName("Header")]
    [Category("Connection")]
    [Description("Indicates whether the first row should be used as a column header.")]
    public string Header { 
      get { string result = _Header; return result; }
      set { _Header = value;
      SetValue("Header", value); }
    }
    
    /// <summary>
    /// IgnoreCalcError declares false as its default and uses the same field-then-SetValue setter
    /// as the other bools.
    /// </summary>
    [DisplayName("Ignore Calc Error")]
    [Description("Indicates whether to ignore errors that occurred during the calculation.")]
    [Category("Data")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool IgnoreCalcError { 
      get { bool result = _IgnoreCalcError; return result; }
      set { _IgnoreCalcError = value;
      SetValue("Ignore Calc Error", value); }
    }
    
    /// <summary>
    /// IncludeCustomNames and OAuthIncludeCallbackURL are the only bool properties whose declared
    /// default is true. The other bools default to false.
    /// </summary>
    [Category("Data")]
    [DisplayName("Include Custom Names")]
    [DefaultValue(true)]
    [Description("Indicates whether or not the defined names should be pushed.")]
    [RefreshProperties(RefreshProperties.All)]
    public bool IncludeCustomNames { 
      get { bool result = _IncludeCustomNames; return result; }
      set { _IncludeCustomNames = value;
      SetValue("Include Custom Names", value); }
    }
    
    /// <summary>
    /// IncludeDropboxTeamResources, MaximumColumnSize and MaxRows share an empty Category string
    /// instead of a named group like the rest.
    /// </summary>
    [Category("")]
    [DisplayName("Include Dropbox Team Resources")]
    [Description("Indicates if you want to include Dropbox team files and folders.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool IncludeDropboxTeamResources { 
      get { bool result = _IncludeDropboxTeamResources; return result; }
      set { _IncludeDropboxTeamResources = value;
      SetValue("Include Dropbox Team Resources", value); }
    }
    
    /// <summary>
    /// InitiateOAuth lists OFF, GETANDREFRESH and REFRESH as candidates and defaults to OFF.
    /// OAuthSettingsLocation's description refers to the last two modes, but nothing here links the
    /// two properties.
    /// </summary>
    [DisplayName("Initiate OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
    [CandidateValue("OFF,GETANDREFRESH,REFRESH")]
    [Category("OAuth")]
    [DefaultValue("OFF")]
    [Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
    public string InitiateOAuth { 
      get { string result = _InitiateOAuth; return result; }
      set { _InitiateOAuth = value;
      SetValue("Initiate OAuth", value); }
    }
    
    /// <summary>
    /// KerberosKDC starts seven string properties in the Kerberos category, all with an empty
    /// default. Each setter stores only its own value, so a realm and a KDC are never cross-checked
    /// against each other here.
    /// </summary>
    [Category("Kerberos")]
    [DisplayName("Kerberos KDC")]
    [Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosKDC { 
      get { string result = _KerberosKDC; return result; }
      set { _KerberosKDC = value;
      SetValue("Kerberos KDC", value); }
    }
    
    /// <summary>
    /// KerberosKeytabFile holds a path but has no Editor attribute, unlike Logfile and
    /// OAuthSettingsLocation. The grid therefore offers only plain text entry for it, as it does
    /// for KerberosTicketCache.
    /// </summary>
    [Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
    [DisplayName("Kerberos Keytab File")]
    [DefaultValue("")]
    [Category("Kerberos")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosKeytabFile { 
      get { string result = _KerberosKeytabFile; return result; }
      set { _KerberosKeytabFile = value;
      SetValue("Kerberos Keytab File", value); }
    }
    
    [Description("The Kerberos Realm used to authenticate the user.")]
    [Category("Kerberos")]
    [DefaultValue("")]
    [DisplayName("Kerberos Realm")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosRealm { 
      get { string result = _KerberosRealm; return result; }
      set { _KerberosRealm = value;
      SetValue("Kerberos Realm", value); }
    }
    
    /// <summary>
    /// KerberosServiceKDC parallels KerberosKDC for the service side. The two are stored
    /// independently, and setting one leaves the other untouched.
    /// </summary>
    [Category("Kerberos")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The Kerberos KDC of the service.")]
    [DefaultValue("")]
    [DisplayName("Kerberos Service KDC")]
    public string KerberosServiceKDC { 
      get { string result = _KerberosServiceKDC; return result; }
      set { _KerberosServiceKDC = value;
      SetValue("Kerberos Service KDC", value); }
    }
    
    /// <summary>
    /// KerberosServiceRealm mirrors KerberosRealm in the same way, with its own field and its own
    /// key.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The Kerberos realm of the service.")]
    [DisplayName("Kerberos Service Realm")]
    [Category("Kerberos")]
    public string KerberosServiceRealm { 
      get { string result = _KerberosServiceRealm; return result; }
      set { _KerberosServiceRealm = value;
      SetValue("Kerberos Service Realm", value); }
    }
    
    /// <summary>
    /// KerberosSPN is free text, and no format for the principal name is checked before it is
    /// stored.
    /// </summary>
    [Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
    [Category("Kerberos")]
    [DefaultValue("")]
    [DisplayName("Kerberos SPN")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosSPN { 
      get { string result = _KerberosSPN; return result; }
      set { _KerberosSPN = value;
      SetValue("Kerberos SPN", value); }
    }
    
    /// <summary>
    /// KerberosTicketCache is a file path stored verbatim; the setter does not check whether the
    /// file exists.
    /// </summary>
    [Description("The full file path to an MIT Kerberos credential cache file.")]
    [DisplayName("Kerberos Ticket Cache")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("Kerberos")]
    public string KerberosTicketCache { 
      get { string result = _KerberosTicketCache; return result; }
      set { _KerberosTicketCache = value;
      SetValue("Kerberos Ticket Cache", value); }
    }
    
    /// <summary>
    /// Location uses the FolderSelector editor. Its default contains the %APPDATA% token, and the
    /// setter stores text exactly as given without expanding environment variables.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [DefaultValue("%APPDATA%\\EvdeFen\\Excel Data Provider\\Schema")]
    [DisplayName("Location")]
    [Category("Schema")]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    public string Location { 
      // Returns the stored text, so a path with an unexpanded token comes back still unexpanded.
      get { string result = _Location; return result; }
      set { _Location = value;
      SetValue("Location", value); }
    }
    
    /// <summary>
    /// Logfile uses the FileSelector editor to pick a path, and the setter accepts any string.
    /// </summary>
    [Category("Logging")]
    [Description("A filepath which designates the name and location of the log file.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Logfile")]
    [DefaultValue("")]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    public string Logfile { 
      get { string result = _Logfile; return result; }
      set { _Logfile = value;
      SetValue("Logfile", value); }
    }
    
    /// <summary>
    /// LogModules is one string with an empty default and is not split or parsed here.
    /// </summary>
    [Category("Logging")]
    [DisplayName("Log Modules")]
    [DefaultValue("")]
    [Description("Core modules to be included in the log file.")]
    [RefreshProperties(RefreshProperties.All)]
    public string LogModules { 
      get { string result = _LogModules; return result; }
      set { _LogModules = value;
      SetValue("Log Modules", value); }
    }
    
    /// <summary>
    /// MaximumColumnSize is an int with a declared default of 16000. Zero and negative values are
    /// accepted without a check.
    /// </summary>
    [DisplayName("Maximum Column Size")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue(16000)]
    [Description("The maximum column size.")]
    public int MaximumColumnSize { 
      get { int result = _MaximumColumnSize; return result; }
      set { _MaximumColumnSize = value;
      // The int is passed to SetValue as an int, so no conversion to text happens in this setter.
      SetValue("Maximum Column Size", value); }
    }
    
    /// <summary>
    /// MaxLogFileCount is an int with a declared default of -1. It is stored and forwarded
    /// unchanged.
    /// </summary>
    [Category("Logging")]
    [DisplayName("Max Log File Count")]
    [Description("A string specifying the maximum file count of log files.")]
    [DefaultValue(-1)]
    [RefreshProperties(RefreshProperties.All)]
    public int MaxLogFileCount { 
      get { int result = _MaxLogFileCount; return result; }
      set { _MaxLogFileCount = value;
      SetValue("Max Log File Count", value); }
    }
    
    /// <summary>
    /// MaxLogFileSize is a string whose default is "100MB", so a size with a unit suffix is kept as
    /// text. Nothing here turns it into a byte count.
    /// </summary>
    [DisplayName("Max Log File Size")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [DefaultValue("100MB")]
    [Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
    public string MaxLogFileSize { 
      get { string result = _MaxLogFileSize; return result; }
      set { _MaxLogFileSize = value;
      SetValue("Max Log File Size", value); }
    }
    
    /// <summary>
    /// MaxRows is an int with a declared default of -1, and no range check is applied.
    /// </summary>
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(-1)]
    [Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
    [DisplayName("Max Rows")]
    public int MaxRows { 
      get { int result = _MaxRows; return result; }
      set { _MaxRows = value;
      SetValue("Max Rows", value); }
    }
    
    /// <summary>
    /// MFASerialNumber and MFAToken are the only properties carrying MyBrowsable, and they share
    /// the AWS Authentication category.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable()]
    [DefaultValue("")]
    [Description("The serial number of the MFA device if one is being used.")]
    [Category("AWS Authentication")]
    [DisplayName("MFA Serial Number")]
    public string MFASerialNumber { 
      get { string result = _MFASerialNumber; return result; }
      set { _MFASerialNumber = value;
      SetValue("MFA Serial Number", value); }
    }
    
    /// <summary>
    /// MFAToken follows the same pattern as MFASerialNumber: an empty default and its value
    /// forwarded as given.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable()]
    [DefaultValue("")]
    [DisplayName("MFA Token")]
    [Description("The temporary token available from your MFA device.")]
    [Category("AWS Authentication")]
    public string MFAToken { 
      get { string result = _MFAToken; return result; }
      set { _MFAToken = value;
      SetValue("MFA Token", value); }
    }
    
    /// <summary>
    /// NullValueMode offers ReadAsNull and ReadAsEmpty as candidates, defaulting to ReadAsNull. As
    /// with the other candidate lists, other strings are not refused.
    /// </summary>
    [TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
    [CandidateValue("ReadAsNull,ReadAsEmpty")]
    [DefaultValue("ReadAsNull")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Indicates whether to read empty cells as null or as empty.")]
    [Category("Data")]
    [DisplayName("Null Value Mode")]
    public string NullValueMode { 
      get { string result = _NullValueMode; return result; }
      set { _NullValueMode = value;
      SetValue("Null Value Mode", value); }
    }
    
    /// <summary>
    /// NullValues holds a comma-separated list as one string. For example, "NA,-" is stored as that
    /// single string and not split into items here.
    /// </summary>
    [DisplayName("Null Values")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Data")]
    [Description("A comma separated list which will be replaced with nulls if there are found in the CSV file.")]
    [DefaultValue("")]
    public string NullValues { 
      get { string result = _NullValues; return result; }
      set { _NullValues = value;
      SetValue("Null Values", value); }
    }
    
    /// <summary>
    /// OAuthAccessToken has no PasswordPropertyText attribute, so the grid shows its value as plain
    /// text.
    /// </summary>
    [DisplayName("OAuth Access Token")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("The access token for connecting using OAuth.")]
    public string OAuthAccessToken { 
      get { string result = _OAuthAccessToken; return result; }
      set { _OAuthAccessToken = value;
      SetValue("OAuth Access Token", value); }
    }
    
    /// <summary>
    /// OAuthAccessTokenSecret is stored the same way as the access token, with no pairing check
    /// between the two.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("OAuth Access Token Secret")]
    [Description("The OAuth access token secret for connecting using OAuth.")]
    [Category("OAuth")]
    public string OAuthAccessTokenSecret { 
      get { string result = _OAuthAccessTokenSecret; return result; }
      set { _OAuthAccessTokenSecret = value;
      SetValue("OAuth Access Token Secret", value); }
    }
    
    /// <summary>
    /// OAuthAccessTokenURL is stored as a string; it is not parsed as a URI here.
    /// </summary>
    [Description("The URL to retrieve the OAuth access token from.")]
    [DisplayName("OAuth Access Token URL")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string OAuthAccessTokenURL { 
      get { string result = _OAuthAccessTokenURL; return result; }
      set { _OAuthAccessTokenURL = value;
      SetValue("OAuth Access Token URL", value); }
    }
    
    /// <summary>
    /// OAuthAuthorizationURL is likewise plain text with an empty default.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Authorization URL")]
    [Description("The authorization URL for the OAuth service.")]
    [DefaultValue("")]
    public string OAuthAuthorizationURL { 
      get { string result = _OAuthAuthorizationURL; return result; }
      set { _OAuthAuthorizationURL = value;
      SetValue("OAuth Authorization URL", value); }
    }
    
    /// <summary>
    /// OAuthClientId and OAuthClientSecret are separate properties, and setting one never changes
    /// the other.
    /// </summary>
    [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
    [DefaultValue("")]
    [DisplayName("OAuth Client Id")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    public string OAuthClientId { 
      get { string result = _OAuthClientId; return result; }
      set { _OAuthClientId = value;
      SetValue("OAuth Client Id", value); }
    }
    
    /// <summary>
    /// OAuthClientSecret has no PasswordPropertyText attribute, so the grid does not mask it.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Client Secret")]
    [DefaultValue("")]
    [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
    public string OAuthClientSecret { 
      get { string result = _OAuthClientSecret; return result; }
      set { _OAuthClientSecret = value;
      SetValue("OAuth Client Secret", value); }
    }
    
    /// <summary>
    /// OAuthExpiresIn is a string even though it holds a lifetime in seconds. "3600" is stored as
    /// text, and a non-numeric value is accepted.
    /// </summary>
    [DisplayName("OAuth Expires In")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [Description("The lifetime in seconds of the OAuth AccessToken.")]
    [DefaultValue("")]
    public string OAuthExpiresIn { 
      get { string result = _OAuthExpiresIn; return result; }
      set { _OAuthExpiresIn = value;
      SetValue("OAuth Expires In", value); }
    }
    
    /// <summary>
    /// OAuthGrantType offers CODE, CLIENT and PASSWORD, defaulting to CODE. OAuthPasswordGrantMode
    /// is kept separately and is not reset when this changes.
    /// </summary>
    [Category("OAuth")]
    [DisplayName("OAuth Grant Type")]
    [CandidateValue("CODE,CLIENT,PASSWORD")]
    [DefaultValue("CODE")]
    [Description("The grant type for the OAuth flow.")]
    [TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthGrantType { 
      get { string result = _OAuthGrantType; return result; }
      set { _OAuthGrantType = value;
      SetValue("OAuth Grant Type", value); }
    }
    
    /// <summary>
    /// OAuthIncludeCallbackURL is a bool that defaults to true.
    /// </summary>
    [DisplayName("OAuth Include Callback URL")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [Category("OAuth")]
    [Description("Whether to include the callback URL in an access token request.")]
    public bool OAuthIncludeCallbackURL { 
      get { bool result = _OAuthIncludeCallbackURL; return result; }
      set { _OAuthIncludeCallbackURL = value;
      SetValue("OAuth Include Callback URL", value); }
    }
    
    /// <summary>
    /// OAuthJWTCert uses the framework's MultilineStringEditor, so the grid can edit text that
    /// spans several lines.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
    [DefaultValue("")]
    [Description("The JWT Certificate store.")]
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert")]
    public string OAuthJWTCert { 
      get { string result = _OAuthJWTCert; return result; }
      set { _OAuthJWTCert = value;
      SetValue("OAuth JWT Cert", value); }
    }
    
    /// <summary>
    /// OAuthJWTCertPassword is the only property here marked PasswordPropertyText, so a property
    /// grid masks its characters on display.
    /// </summary>
    [PasswordPropertyText(true)]
    [Description("The password for the OAuth JWT certificate.")]
    [Category("JWT OAuth")]
    [DefaultValue("")]
    [DisplayName("OAuth JWT Cert Password")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthJWTCertPassword { 
      get { string result = _OAuthJWTCertPassword; return result; }
      set { _OAuthJWTCertPassword = value;
      SetValue("OAuth JWT Cert Password", value); }
    }
    
    /// <summary>
    /// OAuthJWTCertSubject declares "*" as its default rather than an empty string. The setter
    /// still accepts any text.
    /// </summary>
    [DisplayName("OAuth JWT Cert Subject")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [DefaultValue("*")]
    [Description("The subject of the OAuth JWT certificate.")]
    public string OAuthJWTCertSubject { 
      get { string result = _OAuthJWTCertSubject; return result; }
      set { _OAuthJWTCertSubject = value;
      SetValue("OAuth JWT Cert Subject", value); }
    }
    
    /// <summary>
    /// OAuthJWTCertType has the longest candidate list here, with eighteen key-store kinds, and
    /// defaults to USER. The chosen kind is not checked against OAuthJWTCert's content.
    /// </summary>
    [TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,GOOGLEJSON,GOOGLEJSONBLOB")]
    [DefaultValue("USER")]
    [DisplayName("OAuth JWT Cert Type")]
    [Description("The type of key store containing the JWT Certificate.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    public string OAuthJWTCertType { 
      get { string result = _OAuthJWTCertType; return result; }
      set { _OAuthJWTCertType = value;
      SetValue("OAuth JWT Cert Type", value); }
    }
    
    /// <summary>
    /// OAuthJWTIssuer is free text with an empty default.
    /// </summary>
    [DisplayName("OAuth JWT Issuer")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [DefaultValue("")]
    [Description("The issuer of the Java Web Token.")]
    public string OAuthJWTIssuer { 
      get { string result = _OAuthJWTIssuer; return result; }
      set { _OAuthJWTIssuer = value;
      SetValue("OAuth JWT Issuer", value); }
    }
    
    /// <summary>
    /// OAuthJWTSubject is stored independently of OAuthJWTCertSubject, even though both are
    /// subjects.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [Description("The user subject for which the application is requesting delegated access.")]
    [DisplayName("OAuth JWT Subject")]
    [DefaultValue("")]
    public string OAuthJWTSubject { 
      get { string result = _OAuthJWTSubject; return result; }
      set { _OAuthJWTSubject = value;
      SetValue("OAuth JWT Subject", value); }
    }
    
    /// <summary>
    /// OAuthParams takes paramname=value pairs separated by commas as one string. For example,
    /// "a=1,b=2" is stored exactly and not split into pairs here.
    /// </summary>
    [DisplayName("OAuth Params")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value.")]
    [Category("OAuth")]
    public string OAuthParams { 
      get { string result = _OAuthParams; return result; }
      set { _OAuthParams = value;
      SetValue("OAuth Params", value); }
    }
    
    /// <summary>
    /// OAuthPasswordGrantMode offers Post and Basic, defaulting to Post. The setter does not look
    /// at OAuthGrantType.
    /// </summary>
    [Description("How to pass Client Id and Secret with OAuthGrantType is set to Password.")]
    [Category("OAuth")]
    [CandidateValue("Post,Basic")]
    [TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Password Grant Mode")]
    [DefaultValue("Post")]
    public string OAuthPasswordGrantMode { 
      get { string result = _OAuthPasswordGrantMode; return result; }
      set { _OAuthPasswordGrantMode = value;
      SetValue("OAuth Password Grant Mode", value); }
    }
    
    /// <summary>
    /// OAuthRefreshToken is stored as given and has no link to OAuthAccessToken in this code.
    /// </summary>
    [DefaultValue("")]
    [Description("The OAuth refresh token for the corresponding OAuth access token.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Refresh Token")]
    [Category("OAuth")]
    public string OAuthRefreshToken { 
      get { string result = _OAuthRefreshToken; return result; }
      set { _OAuthRefreshToken = value;
      SetValue("OAuth Refresh Token", value); }
    }
    
    /// <summary>
    /// OAuthRefreshTokenURL is separate from OAuthAccessTokenURL, and each keeps its own value.
    /// </summary>
    [DefaultValue("")]
    [DisplayName("OAuth Refresh Token URL")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [Description("The URL to refresh the OAuth token from.")]
    public string OAuthRefreshTokenURL { 
      get { string result = _OAuthRefreshTokenURL; return result; }
      set { _OAuthRefreshTokenURL = value;
      SetValue("OAuth Refresh Token URL", value); }
    }
    
    /// <summary>
    /// OAuthRequestTokenURL is plain text with an empty default.
    /// </summary>
    [Category("OAuth")]
    [DisplayName("OAuth Request Token URL")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The URL the service provides to retrieve request tokens from. This is required in OAuth 1.0.")]
    [DefaultValue("")]
    public string OAuthRequestTokenURL { 
      get { string result = _OAuthRequestTokenURL; return result; }
      set { _OAuthRequestTokenURL = value;
      SetValue("OAuth Request Token URL", value); }
    }
    
    [Description("The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH. Alternatively, this can be held in memory by specifying a value starting with memory://.")]
    [Category("OAuth")]
    [DefaultValue("%APPDATA%\\EvdeFen\\Excel Data Provider\\OAuthSettings.txt")]
    [DisplayName("OAuth Settings Location")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    public string OAuthSettingsLocation { 
      get { string result = _OAuthSettingsLocation; return result; }
      set { _OAuthSettingsLocation = value;
      SetValue("OAuth Settings Location", value); }
    }
    
    /// <summary>
    /// OAuthTokenTimestamp holds a millisecond epoch value as a string, so no numeric parsing or
    /// range check occurs.
    /// </summary>
    [DefaultValue("")]
    [DisplayName("OAuth Token Timestamp")]
    [Description("The Unix epoch timestamp in milliseconds when the current Access Token was created.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    public string OAuthTokenTimestamp { 
      get { string result = _OAuthTokenTimestamp; return result; }
      set { _OAuthTokenTimestamp = value;
      SetValue("OAuth Token Timestamp", value); }
    }
    
    /// <summary>
    /// OAuthVerifier is free text with an empty default.
    /// </summary>
    [Category("OAuth")]
    [DisplayName("OAuth Verifier")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The verifier code returned from the OAuth authorization URL.")]
    [DefaultValue("")]
    public string OAuthVerifier { 
      get { string result = _OAuthVerifier; return result; }
      set { _OAuthVerifier = value;
      SetValue("OAuth Verifier", value); }
    }
    
    /// <summary>
    /// OAuthVersion offers Disabled, 1.0 and 2.0 as candidate strings, defaulting to Disabled.
    /// "1.0" is text, not a number, so "1" would be a different value.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
    [DefaultValue("Disabled")]
    [Category("OAuth")]
    [DisplayName("OAuth Version")]
    [Description("The version of OAuth being used.")]
    [CandidateValue("Disabled,1.0,2.0")]
    public string OAuthVersion { 
      get { string result = _OAuthVersion; return result; }
      set { _OAuthVersion = value;
      // As in every setter above, the key passed to SetValue repeats the DisplayName exactly.
      SetValue("OAuth Version", value); }
    }
    
    #endregion // #Region Public Members
  }
}
