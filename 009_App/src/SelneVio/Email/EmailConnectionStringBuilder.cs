/*
 * Maps the keywords of an email connection string (the Protocol property offers IMAP or POP) onto
 * typed properties that a property grid can edit. Each keyword is held twice: a private field with
 * the typed value, and a string entry in the DbConnectionStringBuilder base dictionary. A write,
 * either to a property or through the indexer via TrySetValue, updates the field and then SetValue
 * pushes the string form into the base, so ConnectionString reflects it. Reads through the indexer
 * go to TryGetValue, which returns field values, while Clear and Remove reset fields directly to
 * their defaults. Keys outside the named set are accepted only if they appear in a default or
 * provider-configured list, and are kept in a separate dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Drawing.Design;
using System.Collections;
using System.Collections.ObjectModel;
namespace SelneVio.Email {
 /// <summary>
 /// Adding a keyword means changing seven places together: a field, a property whose DefaultValue
 /// attribute matches the reset value, Clear, Keys, Remove, TryGetValue and TrySetValue. If one of
 /// them is missing the name, that path treats the keyword as unknown or leaves a stale value.
 /// </summary>
 [DefaultProperty("Protocol")]
 [TypeConverter(typeof(EmailConnectionStringBuilderPropertySorter))]
 public class EmailConnectionStringBuilder : DbConnectionStringBuilder {
 /// <summary>
 /// Typed mirror of each keyword; these values are what TryGetValue returns, while the base
 /// dictionary holds only their string forms. Clear sets all the defaults, and Remove restores the
 /// same defaults one field at a time.
 /// </summary>
 bool _AutoCache;
 string _CacheConnection;
 string _CacheLocation;
 bool _CacheMetadata;
 string _EmailService;
 string _FirewallPassword;
 string _FirewallPort;
 string _FirewallServer;
 string _FirewallType;
 string _FirewallUser;
 string _KeepAlive;
 string _ListMailboxes;
 string _Location;
 string _Logfile;
 string _MaxLogFileSize;
 bool _Offline;
 string _Other;
 string _Password;
 string _Port;
 string _Protocol;
 string _ProxyAuthScheme;
 bool _ProxyAutoDetect;
 string _ProxyPassword;
 string _ProxyPort;
 string _ProxyServer;
 string _ProxySSLType;
 string _ProxyUser;
 string _QueryCache;
 bool _Readonly;
 string _Server;
 string _SMTPPort;
 string _SMTPServer;
 string _SSLCert;
 string _Tables;
 string _Timeout;
 string _UIDMode;
 string _User;
 string _Verbosity;
 /// <summary>
 /// Values of accepted undocumented keywords, keyed by the lowercased, whitespace-free name.
 /// UndocumentedProperties creates it on first use, and Clear sets it back to null.
 /// </summary>
 Dictionary<string, string> _undocumentedProperties;
 /// <summary>
 /// Lazily built list of lowercase undocumented keyword names. Clear does not reset it, so it is
 /// built at most once per instance.
 /// </summary>
 List<string> _providerUndocumentedPropertyList;
 /// <summary>
 /// Starts from an empty string, which the ConnectionString setter replaces with the default
 /// string.
 /// </summary>
 public EmailConnectionStringBuilder() : this("") {
 }

 /// <summary>
 /// Filled on the first read of Keys and reused afterwards; these field initializers run before
 /// either constructor body.
 /// </summary>
 ReadOnlyCollection<string> _validKeyWords = null;
 /// <summary>
 /// Case-insensitive ordinal comparison used for every keyword match, so "SMTP PORT" and "smtp
 /// port" are the same key.
 /// </summary>
 StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
 /// <summary>
 /// Clear runs first so every field holds its default before the string is parsed; keywords absent
 /// from connString keep those defaults.
 /// </summary>
 public EmailConnectionStringBuilder(string connString) {
   Clear();
   ConnectionString = connString;
 }

 /// <summary>
 /// Declared without override, so it hides the base property, and only callers typed as this class
 /// get the null or empty substitution. Each keyword parsed from the text is assigned through this
 /// class's overridden indexer, which is how the typed fields get filled.
 /// </summary>
 public string ConnectionString {
  get { return base.ConnectionString; }
  set {
    if (string.IsNullOrEmpty(value)) {
     base.ConnectionString = GetDefaultConnectionString();
    } else {
      base.ConnectionString = value;
    }
  }
 }
 /// <summary>
 /// Built from the current Offline field. After Clear it yields "Offline=False", so an empty input
 /// still leaves one keyword in the base dictionary: the parse sends "False" through TrySetValue,
 /// Convert.ToBoolean gives false, and SetValue stores "False" under "Offline".
 /// </summary>
 public string GetDefaultConnectionString() {
  return string.Format("Offline={0}", Offline);
 }
  /// <summary>
  /// Every property below follows one pattern: the setter stores the typed value, then SetValue
  /// writes its string form under the spaced display key, so ConnectionString shows, for example,
  /// "Auto Cache=True". TrySetValue calls these same setters, so the indexer and direct assignment
  /// behave alike.
  /// </summary>
  [Description("The AutoCache property controls automatic caching of data.")]
  [Category("Caching")]
  [DisplayName("Auto Cache")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(false)]
 public bool AutoCache {
  get { return _AutoCache; }
  set {
   _AutoCache = value;
   SetValue("Auto Cache", value);
  }
 }
  // END GetSetProperty
  [Category("Caching")]
  [Description("The connection string for the cache database.")]
  [DisplayName("Cache Connection")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
 public string CacheConnection {
  get { return _CacheConnection; }
  set {
   _CacheConnection = value;
   SetValue("Cache Connection", value);
  }
 }
  // END GetSetProperty
  [Category("Caching")]
  [Description("Specifies the path to the cache when caching to a file.")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [DisplayName("Cache Location")]
 public string CacheLocation {
  get { return _CacheLocation; }
  set {
   _CacheLocation = value;
   SetValue("Cache Location", value);
  }
 }
  // END GetSetProperty
  [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
  [DisplayName("Cache Metadata")]
  [Category("Caching")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(false)]
 public bool CacheMetadata {
  get { return _CacheMetadata; }
  set {
   _CacheMetadata = value;
   SetValue("Cache Metadata", value);
  }
 }
  // END GetSetProperty
  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
  [DisplayName("Email Service")]
  [Description("Optimizes the IMAP connection for the service you are working with.")]
  [DefaultValue("Other")]
 public string EmailService {
  get { return _EmailService; }
  set {
   _EmailService = value;
   SetValue("Email Service", value);
  }
 }
  // END GetSetProperty
  [DisplayName("Firewall Password")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("A password, if authentication is required to connect through a firewall.")]
  [Category("Firewall")]
  [PasswordPropertyText(true)]
  [DefaultValue("")]
 public string FirewallPassword {
  // PasswordPropertyText masks the value only in a property grid; the plain text still goes into
  // the base dictionary and into ConnectionString.
  get { return _FirewallPassword; }
  set {
   _FirewallPassword = value;
   SetValue("Firewall Password", value);
  }
 }
  // END GetSetProperty
  [Category("Firewall")]
  [DisplayName("Firewall Port")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
  [DefaultValue("")]
 public string FirewallPort {
  get { return _FirewallPort; }
  set {
   _FirewallPort = value;
   SetValue("Firewall Port", value);
  }
 }
  // END GetSetProperty
  [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Firewall Server")]
  [Category("Firewall")]
  [DefaultValue("")]
 public string FirewallServer {
  get { return _FirewallServer; }
  set {
   _FirewallServer = value;
   SetValue("Firewall Server", value);
  }
 }
  // END GetSetProperty
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Firewall Type")]
  [Category("Firewall")]
  [Description("The type of firewall to connect through.")]
  [DefaultValue("NONE")]
  [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
  [TypeConverter(typeof(EmailConnectionStringBuilderConverter))]
 public string FirewallType {
  get { return _FirewallType; }
  // The setter stores any string. The listed candidate values are not checked here, so a lowercase
  // or unlisted word is kept exactly as given.
  set {
   _FirewallType = value;
   SetValue("Firewall Type", value);
  }
 }
  // END GetSetProperty
  [Description("The user name to authenticate with the firewall.")]
  [Category("Firewall")]
  [DisplayName("Firewall User")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
 public string FirewallUser {
  get { return _FirewallUser; }
  set {
   _FirewallUser = value;
   SetValue("Firewall User", value);
  }
 }
  // END GetSetProperty
  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
  [Description("Determines whether to keep the connection alive across connections.")]
  [DefaultValue("TRUE")]
  [DisplayName("Keep Alive")]
 public string KeepAlive {
  // The default is the text "TRUE", not a bool, so TryGetValue returns a string for this keyword
  // and TrySetValue accepts any text.
  get { return _KeepAlive; }
  set {
   _KeepAlive = value;
   SetValue("Keep Alive", value);
  }
 }
  // END GetSetProperty
  [DefaultValue("All")]
  [DisplayName("List Mailboxes")]
  [Description("Whether to list all mailboxes or just the subscribed IMAP mailboxes. IMAP Only.")]
  [TypeConverter(typeof(EmailConnectionStringBuilderConverter))]
  [Category("Other")]
  [CandidateValue("All,Subscribed")]
  [RefreshProperties(RefreshProperties.All)]
 public string ListMailboxes {
  get { return _ListMailboxes; }
  set {
   _ListMailboxes = value;
   SetValue("List Mailboxes", value);
  }
 }
  // END GetSetProperty
  [Category("Schema")]
  [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
  [DisplayName("Location")]
  [RefreshProperties(RefreshProperties.All)]
  [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
  [DefaultValue("")]
 public string Location {
  // The Editor attribute only affects design-time editing; the property itself is a plain path
  // string, and nothing here checks that the folder exists.
  get { return _Location; }
  set {
   _Location = value;
   SetValue("Location", value);
  }
 }
  // END GetSetProperty
  [Editor(typeof(FileSelector), typeof(UITypeEditor))]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [DisplayName("Logfile")]
  [Category("Logging")]
  [Description("A path to the log file.")]
 public string Logfile {
  get { return _Logfile; }
  set {
   _Logfile = value;
   SetValue("Logfile", value);
  }
 }
  // END GetSetProperty
  [DefaultValue("")]
  [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
  [Category("Logging")]
  [DisplayName("Max Log File Size")]
  [RefreshProperties(RefreshProperties.All)]
 public string MaxLogFileSize {
  // The only property without a DefaultValue attribute; Clear and Remove still reset it to an
  // empty string.
  get { return _MaxLogFileSize; }
  set {
   _MaxLogFileSize = value;
   SetValue("Max Log File Size", value);
  }
 }
  // END GetSetProperty
  [Description("Use offline mode to get the data from the cache instead of the live source.")]
  [DefaultValue(false)]
  [RefreshProperties(RefreshProperties.All)]
  [Category("Caching")]
  [DisplayName("Offline")]
 public bool Offline {
  // GetDefaultConnectionString reads this field, so it decides the text used when an empty
  // connection string is assigned.
  get { return _Offline; }
  set {
   _Offline = value;
   SetValue("Offline", value);
  }
 }
  // END GetSetProperty
  [DisplayName("Other")]
  [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
  [DefaultValue("")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
 public string Other {
  get { return _Other; }
  set {
   _Other = value;
   SetValue("Other", value);
  }
 }
  // END GetSetProperty
  [PasswordPropertyText(true)]
  [DefaultValue("")]
  [DisplayName("Password")]
  [MyBrowsable]
  [RefreshProperties(RefreshProperties.All)]
  [Category("Authentication")]
  [Description("The password of the email account used to authenticate.")]
 public string Password {
  get { return _Password; }
  set {
   _Password = value;
   SetValue("Password", value);
  }
 }
  // END GetSetProperty
  [Category("Authentication")]
  [RefreshProperties(RefreshProperties.All)]
  [MyBrowsable]
  [DefaultValue("")]
  [Description("The port of the mail server. The default value is 143 for IMAP and 110 for POP.")]
  [DisplayName("Port")]
 public string Port {
  // Held as text, not a number. An empty value is still written to the base dictionary as an empty
  // entry, and no range check happens here.
  get { return _Port; }
  set {
   _Port = value;
   SetValue("Port", value);
  }
 }
  // END GetSetProperty
  [CandidateValue("IMAP,POP")]
  [TypeConverter(typeof(EmailConnectionStringBuilderConverter))]
  [MyBrowsable]
  [Description("The type of email server to connect to.")]
  [DisplayName("Protocol")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("IMAP")]
  [Category("Authentication")]
 public string Protocol {
  get { return _Protocol; }
  set {
   _Protocol = value;
   SetValue("Protocol", value);
  }
 }
  // END GetSetProperty
  [TypeConverter(typeof(EmailConnectionStringBuilderConverter))]
  [RefreshProperties(RefreshProperties.All)]
  [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
  [Category("Proxy")]
  [Description("The proxy server authorization scheme (default: BASIC).")]
  [DefaultValue("")]
  [DisplayName("Proxy Auth Scheme")]
 public string ProxyAuthScheme {
  get { return _ProxyAuthScheme; }
  set {
   _ProxyAuthScheme = value;
   SetValue("Proxy Auth Scheme", value);
  }
 }
  // END GetSetProperty
  [RefreshProperties(RefreshProperties.All)]
  [Category("Proxy")]
  [DisplayName("Proxy Auto Detect")]
  [DefaultValue(true)]
  [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
 public bool ProxyAutoDetect {
  // One of the few keywords whose reset value is true; Clear and Remove both restore true,
  // matching the DefaultValue attribute.
  get { return _ProxyAutoDetect; }
  set {
   _ProxyAutoDetect = value;
   SetValue("Proxy Auto Detect", value);
  }
 }
  // END GetSetProperty
  [PasswordPropertyText(true)]
  [DisplayName("Proxy Password")]
  [Category("Proxy")]
  [DefaultValue("")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("A password, if authenticating with a proxy server.")]
 public string ProxyPassword {
  // The same masking applies as for FirewallPassword: it is hidden in the grid but stored in plain
  // text.
  get { return _ProxyPassword; }
  set {
   _ProxyPassword = value;
   SetValue("Proxy Password", value);
  }
 }
  // END GetSetProperty
  [Description("The TCP port for the proxy ProxyServer (default: 80).")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Category("Proxy")]
  [DisplayName("Proxy Port")]
 public string ProxyPort {
  get { return _ProxyPort; }
  set {
   _ProxyPort = value;
   SetValue("Proxy Port", value);
  }
 }
  // END GetSetProperty
  [DisplayName("Proxy Server")]
  [DefaultValue("")]
  [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
  [Category("Proxy")]
  [RefreshProperties(RefreshProperties.All)]
 public string ProxyServer {
  get { return _ProxyServer; }
  set {
   _ProxyServer = value;
   SetValue("Proxy Server", value);
  }
 }
  // END GetSetProperty
  [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
  [DisplayName("Proxy SSL Type")]
  [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
  [Category("Proxy")]
  [DefaultValue("")]
  [RefreshProperties(RefreshProperties.All)]
  [TypeConverter(typeof(EmailConnectionStringBuilderConverter))]
 public string ProxySSLType {
  get { return _ProxySSLType; }
  set {
   _ProxySSLType = value;
   SetValue("Proxy SSL Type", value);
  }
 }
  // END GetSetProperty
  [DefaultValue("")]
  [Category("Proxy")]
  [DisplayName("Proxy User")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("A user name, if authentication is to be used for the proxy.")]
 public string ProxyUser {
  get { return _ProxyUser; }
  set {
   _ProxyUser = value;
   SetValue("Proxy User", value);
  }
 }
  // END GetSetProperty
  [Category("Caching")]
  [DefaultValue("")]
  [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
  [DisplayName("Query Cache")]
  [RefreshProperties(RefreshProperties.All)]
 public string QueryCache {
  get { return _QueryCache; }
  set {
   _QueryCache = value;
   SetValue("Query Cache", value);
  }
 }
  // END GetSetProperty
  [DefaultValue(false)]
  [RefreshProperties(RefreshProperties.All)]
  [Description("You can use this property to enforce read-only access to IMAP from the provider.")]
  [Category("")]
  [DisplayName("Readonly")]
 public bool Readonly {
  get { return _Readonly; }
  set {
   _Readonly = value;
   SetValue("Readonly", value);
  }
 }
  // END GetSetProperty
  [DefaultValue("")]
  [Category("Authentication")]
  [MyBrowsable]
  [RefreshProperties(RefreshProperties.All)]
  [Description("The name or address of the mail server.")]
  [DisplayName("Server")]
 public string Server {
  get { return _Server; }
  set {
   _Server = value;
   SetValue("Server", value);
  }
 }
  // END GetSetProperty
  [MyBrowsable]
  [RefreshProperties(RefreshProperties.All)]
  [Category("SMTP Configuration")]
  [Description("The server port for SMTP (default 25).")]
  [DefaultValue("25")]
  [DisplayName("SMTP Port")]
 public string SMTPPort {
  // The numeric default is kept as the string "25", so Clear, Remove and the DefaultValue
  // attribute agree on the same text.
  get { return _SMTPPort; }
  set {
   _SMTPPort = value;
   SetValue("SMTP Port", value);
  }
 }
  // END GetSetProperty
  [Description("The name or address of the mail server (SMTP server).")]
  [DefaultValue("")]
  [MyBrowsable]
  [Category("SMTP Configuration")]
  [DisplayName("SMTP Server")]
  [RefreshProperties(RefreshProperties.All)]
 public string SMTPServer {
  get { return _SMTPServer; }
  set {
   _SMTPServer = value;
   SetValue("SMTP Server", value);
  }
 }
  // END GetSetProperty
  [DefaultValue("")]
  [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
  [Description("The certificate to be accepted from the server when connecting using SSL.")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("SSL Cert")]
  [Category("")]
 public string SSLCert {
  get { return _SSLCert; }
  set {
   _SSLCert = value;
   SetValue("SSL Cert", value);
  }
 }
  // END GetSetProperty
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Category("Schema")]
  [DisplayName("Tables")]
  [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
 public string Tables {
  get { return _Tables; }
  set {
   _Tables = value;
   SetValue("Tables", value);
  }
 }
  // END GetSetProperty
  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
  [DefaultValue("60")]
  [DisplayName("Timeout")]
  [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
 public string Timeout {
  // "timeout" also appears in the default undocumented list, but TrySetValue matches this property
  // first. A Timeout keyword therefore always lands here and never in UndocumentedProperties.
  get { return _Timeout; }
  set {
   _Timeout = value;
   SetValue("Timeout", value);
  }
 }
  // END GetSetProperty
  [DisplayName("UID Mode")]
  [Category("")]
  [DefaultValue("false")]
  [Description("If true, permanent message Ids are used instead of the default temporary Ids.")]
  [RefreshProperties(RefreshProperties.All)]
 public string UIDMode {
  get { return _UIDMode; }
  // Although it holds true/false text, it is a string property: TrySetValue uses Convert.ToString,
  // so "yes" is accepted unchanged, and TryGetValue returns a string rather than a bool.
  set {
   _UIDMode = value;
   SetValue("UID Mode", value);
  }
 }
  // END GetSetProperty
  [MyBrowsable]
  [DisplayName("User")]
  [Category("Authentication")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Description("The user of the Email account used to authenticate.")]
 public string User {
  get { return _User; }
  set {
   _User = value;
   SetValue("User", value);
  }
 }
  // END GetSetProperty
  [DisplayName("Verbosity")]
  [DefaultValue("1")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("Logging")]
  [Description("The verbosity level that determines the amount of detail included in the log file.")]
 public string Verbosity {
  get { return _Verbosity; }
  set {
   _Verbosity = value;
   SetValue("Verbosity", value);
  }
 }
  // END GetSetProperty
  // END OF PROPERTIES
 public override object this[string key] {
 // Overrides the base indexer so every keyword access goes through the typed fields. Get returns
 // the field value, which is a bool for the five boolean keywords, not the stored string. An
 // unknown key throws ArgumentException instead of returning null, and so does an undocumented
 // key, even after it was set.
 get {
   object value = null;
   if (TryGetValue(key, out value)) {
     return value;
   } else {
     throw InvalidKeyword(key);
   }
 }
 set {
   // TrySetValue returns false only when the key matches no named property and is not on the
   // undocumented list; the exception names the key as the caller gave it, spaces included.
   if (!TrySetValue(key, value)) {
     throw InvalidKeyword(key);
   }
 }
  } // END
 /// <summary>
 /// Each reset value matches the property's DefaultValue attribute, and MaxLogFileSize gets "".
 /// Fields are assigned directly, and base.Clear runs last, so the base dictionary ends empty and
 /// the defaults live only in the fields until a setter writes them.
 /// </summary>
 public override void Clear() {
   _AutoCache = false;
   _CacheConnection = "";
   _CacheLocation = "";
   _CacheMetadata = false;
   _EmailService = "Other";
   _FirewallPassword = "";
   _FirewallPort = "";
   _FirewallServer = "";
   _FirewallType = "NONE";
   _FirewallUser = "";
   _KeepAlive = "TRUE";
   _ListMailboxes = "All";
   _Location = "";
   _Logfile = "";
   _MaxLogFileSize = "";
   _Offline = false;
   _Other = "";
   _Password = "";
   _Port = "";
   _Protocol = "IMAP";
   _ProxyAuthScheme = "";
   _ProxyAutoDetect = true;
   _ProxyPassword = "";
   _ProxyPort = "";
   _ProxyServer = "";
   _ProxySSLType = "";
   _ProxyUser = "";
   _QueryCache = "";
   _Readonly = false;
   _Server = "";
   _SMTPPort = "25";
   _SMTPServer = "";
   _SSLCert = "";
   _Tables = "";
   _Timeout = "60";
   _UIDMode = "false";
   _User = "";
   _Verbosity = "1";
   // Set to null rather than emptied, so UndocumentedProperties builds a fresh dictionary on next
   // use; the provider name list is kept.
   _undocumentedProperties = null;
   base.Clear();
 }

 /// <summary>
 /// Returns all 38 supported keywords in their spaced form whether or not they are set, unlike the
 /// base Keys, which lists only stored entries. Undocumented keywords are never included, even
 /// after being set.
 /// </summary>
 public override System.Collections.ICollection Keys {
   get {
     if (_validKeyWords == null) {
       List<string> keys = new List<string>();
      keys.Add("Auto Cache");
      keys.Add("Cache Connection");
      keys.Add("Cache Location");
      keys.Add("Cache Metadata");
      keys.Add("Email Service");
      keys.Add("Firewall Password");
      keys.Add("Firewall Port");
      keys.Add("Firewall Server");
      keys.Add("Firewall Type");
      keys.Add("Firewall User");
      keys.Add("Keep Alive");
      keys.Add("List Mailboxes");
      keys.Add("Location");
      keys.Add("Logfile");
      keys.Add("Max Log File Size");
      keys.Add("Offline");
      keys.Add("Other");
      keys.Add("Password");
      keys.Add("Port");
      keys.Add("Protocol");
      keys.Add("Proxy Auth Scheme");
      keys.Add("Proxy Auto Detect");
      keys.Add("Proxy Password");
      keys.Add("Proxy Port");
      keys.Add("Proxy Server");
      keys.Add("Proxy SSL Type");
      keys.Add("Proxy User");
      keys.Add("Query Cache");
      keys.Add("Readonly");
      keys.Add("Server");
      keys.Add("SMTP Port");
      keys.Add("SMTP Server");
      keys.Add("SSL Cert");
      keys.Add("Tables");
      keys.Add("Timeout");
      keys.Add("UID Mode");
      keys.Add("User");
      keys.Add("Verbosity");
       // Wrapped read-only so callers cannot alter the cached list shared by later reads.
       _validKeyWords = new ReadOnlyCollection<string>(keys.ToArray());
     }
     return _validKeyWords;
   }
 }

 /// <summary>
 /// Unlike TryGetValue, the key is not stripped of whitespace, so only the spaced form matches:
 /// Remove("smtp port") can succeed, while Remove("SMTPPort") returns false. A field is reset only
 /// when base.Remove actually removed an entry. A known key that was never stored falls through
 /// every branch and returns false with the field unchanged. Undocumented keywords always return
 /// false.
 /// </summary>
 public override bool Remove(string key) {
    if ((_comparer.Compare(key, "Auto Cache") == 0) && base.Remove(key)) {
      // The field is reset directly because the property setter would call SetValue and put the
      // key straight back into the base dictionary.
      _AutoCache = false;
      return true;
    } else if ((_comparer.Compare(key, "Cache Connection") == 0) && base.Remove(key)) {
      _CacheConnection = "";
      return true;
    } else if ((_comparer.Compare(key, "Cache Location") == 0) && base.Remove(key)) {
      _CacheLocation = "";
      return true;
    } else if ((_comparer.Compare(key, "Cache Metadata") == 0) && base.Remove(key)) {
      _CacheMetadata = false;
      return true;
    } else if ((_comparer.Compare(key, "Email Service") == 0) && base.Remove(key)) {
      _EmailService = "Other";
      return true;
    } else if ((_comparer.Compare(key, "Firewall Password") == 0) && base.Remove(key)) {
      _FirewallPassword = "";
      return true;
    } else if ((_comparer.Compare(key, "Firewall Port") == 0) && base.Remove(key)) {
      _FirewallPort = "";
      return true;
    } else if ((_comparer.Compare(key, "Firewall Server") == 0) && base.Remove(key)) {
      _FirewallServer = "";
      return true;
    } else if ((_comparer.Compare(key, "Firewall Type") == 0) && base.Remove(key)) {
      _FirewallType = "NONE";
      return true;
    } else if ((_comparer.Compare(key, "Firewall User") == 0) && base.Remove(key)) {
      _FirewallUser = "";
      return true;
    } else if ((_comparer.Compare(key, "Keep Alive") == 0) && base.Remove(key)) {
      _KeepAlive = "TRUE";
      return true;
    } else if ((_comparer.Compare(key, "List Mailboxes") == 0) && base.Remove(key)) {
      _ListMailboxes = "All";
      return true;
    } else if ((_comparer.Compare(key, "Location") == 0) && base.Remove(key)) {
      _Location = "";
      return true;
    } else if ((_comparer.Compare(key, "Logfile") == 0) && base.Remove(key)) {
      _Logfile = "";
      return true;
    } else if ((_comparer.Compare(key, "Max Log File Size") == 0) && base.Remove(key)) {
      _MaxLogFileSize = "";
      return true;
    } else if ((_comparer.Compare(key, "Offline") == 0) && base.Remove(key)) {
      _Offline = false;
      return true;
    } else if ((_comparer.Compare(key, "Other") == 0) && base.Remove(key)) {
      _Other = "";
      return true;
    } else if ((_comparer.Compare(key, "Password") == 0) && base.Remove(key)) {
      _Password = "";
      return true;
    } else if ((_comparer.Compare(key, "Port") == 0) && base.Remove(key)) {
      _Port = "";
      return true;
    } else if ((_comparer.Compare(key, "Protocol") == 0) && base.Remove(key)) {
      _Protocol = "IMAP";
      return true;
    } else if ((_comparer.Compare(key, "Proxy Auth Scheme") == 0) && base.Remove(key)) {
      _ProxyAuthScheme = "";
      return true;
    } else if ((_comparer.Compare(key, "Proxy Auto Detect") == 0) && base.Remove(key)) {
      _ProxyAutoDetect = true;
      return true;
    } else if ((_comparer.Compare(key, "Proxy Password") == 0) && base.Remove(key)) {
      _ProxyPassword = "";
      return true;
    } else if ((_comparer.Compare(key, "Proxy Port") == 0) && base.Remove(key)) {
      _ProxyPort = "";
      return true;
    } else if ((_comparer.Compare(key, "Proxy Server") == 0) && base.Remove(key)) {
      _ProxyServer = "";
      return true;
    } else if ((_comparer.Compare(key, "Proxy SSL Type") == 0) && base.Remove(key)) {
      _ProxySSLType = "";
      return true;
    } else if ((_comparer.Compare(key, "Proxy User") == 0) && base.Remove(key)) {
      _ProxyUser = "";
      return true;
    } else if ((_comparer.Compare(key, "Query Cache") == 0) && base.Remove(key)) {
      _QueryCache = "";
      return true;
    } else if ((_comparer.Compare(key, "Readonly") == 0) && base.Remove(key)) {
      _Readonly = false;
      return true;
    } else if ((_comparer.Compare(key, "Server") == 0) && base.Remove(key)) {
      _Server = "";
      return true;
    } else if ((_comparer.Compare(key, "SMTP Port") == 0) && base.Remove(key)) {
      _SMTPPort = "25";
      return true;
    } else if ((_comparer.Compare(key, "SMTP Server") == 0) && base.Remove(key)) {
      _SMTPServer = "";
      return true;
    } else if ((_comparer.Compare(key, "SSL Cert") == 0) && base.Remove(key)) {
      _SSLCert = "";
      return true;
    } else if ((_comparer.Compare(key, "Tables") == 0) && base.Remove(key)) {
      _Tables = "";
      return true;
    } else if ((_comparer.Compare(key, "Timeout") == 0) && base.Remove(key)) {
      _Timeout = "60";
      return true;
    } else if ((_comparer.Compare(key, "UID Mode") == 0) && base.Remove(key)) {
      _UIDMode = "false";
      return true;
    } else if ((_comparer.Compare(key, "User") == 0) && base.Remove(key)) {
      _User = "";
      return true;
    } else if ((_comparer.Compare(key, "Verbosity") == 0) && base.Remove(key)) {
      _Verbosity = "1";
      return true;
    }
    return false;
 }
 /// <summary>
 /// Builds the exception without throwing it, so the throw statements stay in the indexer where the
 /// failure is detected.
 /// </summary>
 private Exception InvalidKeyword(string keyword) {
  return new ArgumentException(string.Format("Keyword not supported: '{0}'", keyword));
 }

 /// <summary>
 /// Every property setter funnels through here. base[key] calls the base indexer directly, which
 /// avoids this class's override and so avoids recursing into TrySetValue. Booleans become "True"
 /// or "False", and other values keep their text, for example "Timeout=60".
 /// </summary>
 void SetValue(string key, object value) {
  base[key] = Convert.ToString(value);
 }
 /// <summary>
 /// Reads the typed field, not the base dictionary, so a keyword that was never set still returns
 /// true with its Clear default.
 /// </summary>
 public override bool TryGetValue(string key, out object value) {
   // Whitespace is removed before matching, so "Auto Cache", "AutoCache" and "auto cache" all
   // reach the autocache branch.
   key = Regex.Replace(key, @"\s+", string.Empty);
   value = null;
  if (_comparer.Compare(key, "autocache") == 0) {
   // Boolean fields come back boxed as bool; every other keyword comes back as a string.
   value = AutoCache;
   return true;
  } else if (_comparer.Compare(key, "cacheconnection") == 0) {
   value = CacheConnection;
   return true;
  } else if (_comparer.Compare(key, "cachelocation") == 0) {
   value = CacheLocation;
   return true;
  } else if (_comparer.Compare(key, "cachemetadata") == 0) {
   value = CacheMetadata;
   return true;
  } else if (_comparer.Compare(key, "emailservice") == 0) {
   value = EmailService;
   return true;
  } else if (_comparer.Compare(key, "firewallpassword") == 0) {
   value = FirewallPassword;
   return true;
  } else if (_comparer.Compare(key, "firewallport") == 0) {
   value = FirewallPort;
   return true;
  } else if (_comparer.Compare(key, "firewallserver") == 0) {
   value = FirewallServer;
   return true;
  } else if (_comparer.Compare(key, "firewalltype") == 0) {
   value = FirewallType;
   return true;
  } else if (_comparer.Compare(key, "firewalluser") == 0) {
   value = FirewallUser;
   return true;
  } else if (_comparer.Compare(key, "keepalive") == 0) {
   value = KeepAlive;
   return true;
  } else if (_comparer.Compare(key, "listmailboxes") == 0) {
   value = ListMailboxes;
   return true;
  } else if (_comparer.Compare(key, "location") == 0) {
   value = Location;
   return true;
  } else if (_comparer.Compare(key, "logfile") == 0) {
   value = Logfile;
   return true;
  } else if (_comparer.Compare(key, "maxlogfilesize") == 0) {
   value = MaxLogFileSize;
   return true;
  } else if (_comparer.Compare(key, "offline") == 0) {
   value = Offline;
   return true;
  } else if (_comparer.Compare(key, "other") == 0) {
   value = Other;
   return true;
  } else if (_comparer.Compare(key, "password") == 0) {
   value = Password;
   return true;
  } else if (_comparer.Compare(key, "port") == 0) {
   value = Port;
   return true;
  } else if (_comparer.Compare(key, "protocol") == 0) {
   value = Protocol;
   return true;
  } else if (_comparer.Compare(key, "proxyauthscheme") == 0) {
   value = ProxyAuthScheme;
   return true;
  } else if (_comparer.Compare(key, "proxyautodetect") == 0) {
   value = ProxyAutoDetect;
   return true;
  } else if (_comparer.Compare(key, "proxypassword") == 0) {
   value = ProxyPassword;
   return true;
  } else if (_comparer.Compare(key, "proxyport") == 0) {
   value = ProxyPort;
   return true;
  } else if (_comparer.Compare(key, "proxyserver") == 0) {
   value = ProxyServer;
   return true;
  } else if (_comparer.Compare(key, "proxyssltype") == 0) {
   value = ProxySSLType;
   return true;
  } else if (_comparer.Compare(key, "proxyuser") == 0) {
   value = ProxyUser;
   return true;
  } else if (_comparer.Compare(key, "querycache") == 0) {
   value = QueryCache;
   return true;
  } else if (_comparer.Compare(key, "readonly") == 0) {
   value = Readonly;
   return true;
  } else if (_comparer.Compare(key, "server") == 0) {
   value = Server;
   return true;
  } else if (_comparer.Compare(key, "smtpport") == 0) {
   value = SMTPPort;
   return true;
  } else if (_comparer.Compare(key, "smtpserver") == 0) {
   value = SMTPServer;
   return true;
  } else if (_comparer.Compare(key, "sslcert") == 0) {
   value = SSLCert;
   return true;
  } else if (_comparer.Compare(key, "tables") == 0) {
   value = Tables;
   return true;
  } else if (_comparer.Compare(key, "timeout") == 0) {
   value = Timeout;
   return true;
  } else if (_comparer.Compare(key, "uidmode") == 0) {
   value = UIDMode;
   return true;
  } else if (_comparer.Compare(key, "user") == 0) {
   value = User;
   return true;
  } else if (_comparer.Compare(key, "verbosity") == 0) {
   value = Verbosity;
   return true;
  } else {
   // Undocumented keywords are not looked up here. A key accepted by TrySetValue through the
   // provider list still returns false, and its value can be read only from
   // UndocumentedProperties.
   return false;
  }
 }
 /// <summary>
 /// Internal access point for undocumented values. The getter creates the dictionary on demand, so
 /// callers never see null, including right after Clear.
 /// </summary>
 internal Dictionary<string, string> UndocumentedProperties {
  get {
   if (_undocumentedProperties == null) {
    _undocumentedProperties = new Dictionary<string, string>();
   }
   return _undocumentedProperties;
  }
 }
 /// <summary>
 /// Built once per instance: it starts from the defaults and appends names from a comma-separated
 /// provider setting. Entries are lowercased and stripped of whitespace so they match the key form
 /// that TrySetValue looks up. Duplicates are not removed, which only leaves a repeated entry for
 /// Contains to pass over.
 /// </summary>
 List<string> ProviderUndocumentedPropertyList {
  get {
   if (_providerUndocumentedPropertyList == null) {
    _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
    var upList = App.Items.ProviderSettings.p.U("UndocumentedProperties");
    // A null or empty setting leaves only the default names.
    if (!String.IsNullOrEmpty(upList)) {
     // Empty pieces between commas are dropped, so "a,,b," adds just two names.
     string[] upProps = upList.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
     foreach (var upProp in upProps) {
      // Example: " Max Precision " becomes "maxprecision", the same form as the default entries.
      string upPropName = Regex.Replace(upProp.ToLower(), @"\s+", string.Empty);
      _providerUndocumentedPropertyList.Add(upPropName);
     }
    }
   }
   return _providerUndocumentedPropertyList;
  }
 }
 /// <summary>
 /// Returns a new list on each call, so the lazily built list can append provider names without
 /// touching these defaults. The names are already lowercase with no spaces, matching the
 /// normalised key.
 /// </summary>
 static List<string> GetDefaultUndocumentedPropertyList() {
  return new List<string>(new string[]{
    "allowreadonlycolumnsinupdate",
    "cachecommandtimeout",
    "cachetransactionsize",
    "clientculture",
    "culture",
    "defaultcolumnsize",
    "enablemultiplesyncs",
    "executestoredprocforschema",
    "ignoretypes",
    "initiateoauth",
    "maxlogsize",
    "maxprecision",
    "oauthrefreshtoken",
    "oauthsettingslocation",
    "preloaddatalocation",
    "replaceinvaliddateswithnull",
    "replicateignoredeletederrors",
    "replicateinterval",
    "replicatestartdate",
    "schemacacheduration",
    "supportaccesslinkedmode",
    "timeout"
  });
 }
 /// <summary>
 /// Whitespace is stripped but case is kept, so the named properties match in any case. The
 /// key is lowercased before the provider list lookup, so "maxlogsize" and "MaxLogSize" are both
 /// accepted.
 /// </summary>
 bool TrySetValue(string key, object value) {
  key = Regex.Replace(key, @"\s+", string.Empty);
  // Named properties are tested first, so the undocumented list only sees keys that match none of
  // them.
  if (_comparer.Compare(key, "autocache") == 0) {
   // Convert.ToBoolean accepts bool values and the text "true" or "false" in any case. Other text,
   // such as "yes", throws FormatException, which escapes through the indexer to the caller.
   AutoCache = Convert.ToBoolean(value);
   return true;
  } else if (_comparer.Compare(key, "cacheconnection") == 0) {
   CacheConnection = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "cachelocation") == 0) {
   CacheLocation = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "cachemetadata") == 0) {
   CacheMetadata = Convert.ToBoolean(value);
   return true;
  } else if (_comparer.Compare(key, "emailservice") == 0) {
   EmailService = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "firewallpassword") == 0) {
   FirewallPassword = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "firewallport") == 0) {
   FirewallPort = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "firewallserver") == 0) {
   FirewallServer = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "firewalltype") == 0) {
   FirewallType = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "firewalluser") == 0) {
   FirewallUser = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "keepalive") == 0) {
   KeepAlive = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "listmailboxes") == 0) {
   ListMailboxes = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "location") == 0) {
   Location = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "logfile") == 0) {
   Logfile = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "maxlogfilesize") == 0) {
   MaxLogFileSize = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "offline") == 0) {
   Offline = Convert.ToBoolean(value);
   return true;
  } else if (_comparer.Compare(key, "other") == 0) {
   Other = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "password") == 0) {
   Password = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "port") == 0) {
   Port = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "protocol") == 0) {
   Protocol = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "proxyauthscheme") == 0) {
   ProxyAuthScheme = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "proxyautodetect") == 0) {
   ProxyAutoDetect = Convert.ToBoolean(value);
   return true;
  } else if (_comparer.Compare(key, "proxypassword") == 0) {
   ProxyPassword = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "proxyport") == 0) {
   ProxyPort = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "proxyserver") == 0) {
   ProxyServer = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "proxyssltype") == 0) {
   ProxySSLType = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "proxyuser") == 0) {
   ProxyUser = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "querycache") == 0) {
   QueryCache = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "readonly") == 0) {
   Readonly = Convert.ToBoolean(value);
   return true;
  } else if (_comparer.Compare(key, "server") == 0) {
   Server = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "smtpport") == 0) {
   SMTPPort = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "smtpserver") == 0) {
   SMTPServer = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "sslcert") == 0) {
   SSLCert = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "tables") == 0) {
   Tables = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "timeout") == 0) {
   Timeout = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "uidmode") == 0) {
   UIDMode = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "user") == 0) {
   User = Convert.ToString(value);
   return true;
  } else if (_comparer.Compare(key, "verbosity") == 0) {
   Verbosity = Convert.ToString(value);
   return true;
  } else if (ProviderUndocumentedPropertyList.Contains(key.ToLowerInvariant())) {
   // Stored under the lowercase key, so later writes with different casing overwrite the same
   // entry. Nothing is written to the base dictionary, so these values do not appear in
   // ConnectionString or Keys.
   UndocumentedProperties[key.ToLowerInvariant()] = Convert.ToString(value);
   return true;
  } else {
   // The indexer turns this into an ArgumentException that reports the key as originally given,
   // since only this local copy had its whitespace removed.
   return false;
  }
 }

}
}
