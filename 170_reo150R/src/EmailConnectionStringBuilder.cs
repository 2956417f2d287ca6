/*
 * Holds connection settings for an email data provider as 47 typed properties layered over
 * DbConnectionStringBuilder's string dictionary. Each setter updates its own backing field and
 * then writes the string form into the base store under a fixed keyword, so the field and the
 * connection string change together. The constructor first resets every field to its default and
 * then applies a connection string, using "Offline=False" when none is given. Keys lists the
 * supported keywords, and Remove puts a removed keyword's field back to its default. The indexer
 * throws ArgumentException when a lookup fails or O rejects a pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing.Design;
using System.Text.RegularExpressions;

namespace reo150R {
  [TypeConverter(typeof(EmailConnectionStringBuilderPropertySorter))]
  [DefaultProperty("Protocol")]
  internal partial class EmailConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Backing fields, one per public property. The bool fields keep typed values, while the base
    /// store keeps the text that Convert.ToString makes of them, such as "True". Clear and
    /// ResetToDefault set each field to its starting value.
    /// </summary>
    private bool autoCache;
    private string cacheConnection;
    private string cacheLocation;
    private bool cacheMetadata;
    private string emailService;
    private string firewallPassword;
    private string firewallPort;
    private string firewallServer;
    private string firewallType;
    private string firewallUser;
    private bool includeDualTable;
    private string keepAlive;
    private string limitKeySize;
    private string listMailboxes;
    private string location;
    private string logfile;
    private bool mapToInt;
    private string mapToLongVarchar;
    private bool mapToWVarchar;
    private string maximumColumnSize;
    private string maxLogFileSize;
    private bool offline;
    private string other;
    private string password;
    private string port;
    private string protocol;
    private string proxyAuthScheme;
    private bool proxyAutoDetect;
    private string proxyPassword;
    private string proxyPort;
    private string proxyServer;
    private string proxySslType;
    private string proxyUser;
    private string pseudoColumns;
    private string queryCache;
    private bool isReadonly;
    private string rtk;
    private string server;
    private string smtpPort;
    private string smtpServer;
    private string sslCert;
    private string tables;
    private string timeout;
    private string uidMode;
    private bool upperCaseIdentifiers;
    private string user;
    private string verbosity;
    /// <summary>
    /// Null until AdditionalProperties is first read, and set back to null by Clear.
    /// </summary>
    private Dictionary<string, string> additionalProperties;
    /// <summary>
    /// Filled once by the UndocumentedProperties getter and never reset afterwards, not even by
    /// Clear.
    /// </summary>
    private List<string> undocumentedProperties;

    /// <summary>
    /// Passes an empty string to the other constructor, where SetConnectionString replaces it with
    /// the default text built by GetDefaultConnectionString.
    /// </summary>
    public EmailConnectionStringBuilder() : this("") { }
    /// <summary>
    /// Cache for Keys. It stays null until Keys is first read, then holds the same read-only list
    /// for the life of the instance. Clear does not reset it.
    /// </summary>
    private ReadOnlyCollection<string> keys = null;
    /// <summary>
    /// Lets Remove match keywords without regard to case, so "smtp port" finds "SMTP Port".
    /// </summary>
    private StringComparer keyComparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Clear must run first so every field holds its default before any pair from the string is
    /// applied. A keyword absent from the string keeps that default.
    /// </summary>
    public EmailConnectionStringBuilder(string connectionString) {
      Clear();
      SetConnectionString(connectionString);
    }

    public void SetConnectionString(string connectionString) {
      // Null and the empty string both take the default branch.
      bool hasValue = !string.IsNullOrEmpty(connectionString);
      if (!hasValue) {
        // Right after Clear, Offline is false, so the text assigned here is "Offline=False".
        this.ConnectionString = GetDefaultConnectionString();
      } else {
        // The base class parses this text, empties the builder, and assigns each parsed pair
        // through the overridden indexer, whose setter passes the pair to O.
        this.ConnectionString = connectionString;
      }
    }

    public string GetDefaultConnectionString() {
      // Depends on current state rather than a constant. It gives "Offline=False" after Clear and
      // "Offline=True" once Offline has been set. The capital letter comes from bool.ToString.
      return string.Format("Offline={0}",Offline);
    }

    /// <summary>
    /// Pattern shared by every property below. The DefaultValue equals what Clear and
    /// ResetToDefault assign. RefreshProperties.All makes a property grid re-read all properties
    /// after one is edited. The keyword passed to SetValue is the same text as the DisplayName.
    /// </summary>
    [DefaultValue(false)]
    [Category("Caching")]
    [Description("The AutoCache property controls automatic caching of data.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Auto Cache")]
    public bool AutoCache {
      get {
        return this.autoCache;
      }
      set {
        this.autoCache = value;
        // Convert.ToString turns the bool into "True" or "False", and that text is what the
        // connection string carries.
        SetValue("Auto Cache", value);
      }
    }

    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [Description("The connection string for the cache database.")]
    [DisplayName("Cache Connection")]
    public string CacheConnection {
      get {
        return cacheConnection;
      }
      set {
        // Assigning null stores null in the field, but Convert.ToString inside SetValue makes it
        // an empty string in the base store.
        cacheConnection = value;
        SetValue("Cache Connection", value);
      }
    }

    [Description("Specifies the path to the cache when caching to a file.")]
    [DisplayName("Cache Location")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    public string CacheLocation {
      get {
        return cacheLocation;
      }
      set {
        cacheLocation = value;
        SetValue("Cache Location", value);
      }
    }

    /// <summary>
    /// The setter only stores the flag. Nothing here reads CacheConnection or CacheLocation.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DefaultValue(false)]
    [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
    [DisplayName("Cache Metadata")]
    public bool CacheMetadata {
      get {
        return cacheMetadata;
      }
      set {
        cacheMetadata = value;
        SetValue("Cache Metadata", value);
      }
    }

    /// <summary>
    /// Defaults to "Other". That is only this field's text; it has no link to the Other property.
    /// </summary>
    [Description("Optimizes the IMAP connection for the service you are working with.")]
    [DisplayName("Email Service")]
    [DefaultValue("Other")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    public string EmailService {
      get {
        return emailService;
      }
      set {
        emailService = value;
        SetValue("Email Service", value);
      }
    }

    /// <summary>
    /// PasswordPropertyText only masks the value in a property grid. SetValue still writes the same
    /// text into the base store and so into the connection string.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Password")]
    [Category("Firewall")]
    [Description("A password, if authentication is required to connect through a firewall.")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    public string FirewallPassword {
      get {
        return firewallPassword;
      }
      set {
        firewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }

    /// <summary>
    /// Port numbers here are held as strings, so no number or range check happens. The default is
    /// the empty string.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
    [DisplayName("Firewall Port")]
    [Category("Firewall")]
    [DefaultValue("")]
    public string FirewallPort {
      get {
        return firewallPort;
      }
      set {
        firewallPort = value;
        SetValue("Firewall Port", value);
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("Firewall")]
    [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    [DisplayName("Firewall Server")]
    public string FirewallServer {
      get {
        return this.firewallServer;
      }
      set {
        this.firewallServer = value;
        SetValue("Firewall Server", value);
      }
    }

    /// <summary>
    /// The allowed values are listed in the AllowedValues attribute. The setter does not check them, so any
    /// string is stored as given.
    /// </summary>
    [DefaultValue("NONE")]
    [TypeConverter(typeof(StringListConverter))]
    [Description("The type of firewall to connect through.")]
    [AllowedValuesAttribute("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [DisplayName("Firewall Type")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallType {
      get {
        return firewallType;
      }
      set {
        firewallType = value;
        SetValue("Firewall Type", value);
      }
    }

    /// <summary>
    /// Stored and mirrored like the other firewall strings. No setter in this group reads another
    /// one.
    /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Firewall")]
    [DisplayName("Firewall User")]
    [Description("The user name to authenticate with the firewall.")]
    public string FirewallUser {
      get {
        return firewallUser;
      }
      set {
        firewallUser = value;
        SetValue("Firewall User", value);
      }
    }

    /// <summary>
    /// A bool like AutoCache, so it serialises as "True" or "False".
    /// </summary>
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Include Dual Table")]
    [Category("")]
    [DefaultValue(false)]
    public bool IncludeDualTable {
      get {
        return includeDualTable;
      }
      set {
        includeDualTable = value;
        SetValue("Include Dual Table", value);
      }
    }

    /// <summary>
    /// A string with default "TRUE", not a bool. Its text is stored upper case as given, unlike the
    /// "True" that bool properties produce.
    /// </summary>
    [DefaultValue("TRUE")]
    [Description("Determines whether to keep the connection alive across connections.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("Keep Alive")]
    public string KeepAlive {
      get {
        return keepAlive;
      }
      set {
        keepAlive = value;
        SetValue("Keep Alive", value);
      }
    }

    /// <summary>
    /// "255" is kept as text. Nothing here parses it, so any string is accepted.
    /// </summary>
    [DefaultValue("255")]
    [Description("The maximum length of a primary key column.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("Limit Key Size")]
    public string LimitKeySize {
      get {
        return limitKeySize;
      }
      set {
        limitKeySize = value;
        SetValue("Limit Key Size", value);
      }
    }

    /// <summary>
    /// StringListConverter and AllowedValuesAttribute sit only on the property. The setter stores
    /// whatever text it receives.
    /// </summary>
    [TypeConverter(typeof(StringListConverter))]
    [DefaultValue("All")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Other")]
    [Description("Whether to list all mailboxes or just the subscribed IMAP mailboxes. IMAP Only.")]
    [AllowedValuesAttribute("All,Subscribed")]
    [DisplayName("List Mailboxes")]
    public string ListMailboxes {
      get {
        return listMailboxes;
      }
      set {
        listMailboxes = value;
        SetValue("List Mailboxes", value);
      }
    }

    /// <summary>
    /// The Editor attribute only affects how a property grid edits the value. The path is stored
    /// exactly as given.
    /// </summary>
    [Editor(typeof(FolderPathEditor),typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Location")]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [DefaultValue("")]
    [Category("Schema")]
    public string Location {
      get {
        return location;
      }
      set {
        location = value;
        SetValue("Location", value);
      }
    }

    [DefaultValue("")]
    [Editor(typeof(FilePathEditor),typeof(UITypeEditor))]
    [DisplayName("Logfile")]
    [Description("A path to the log file.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    public string Logfile {
      get {
        return logfile;
      }
      set {
        logfile = value;
        SetValue("Logfile", value);
      }
    }

    /// <summary>
    /// Defaults to false, in Clear as well as in the attribute.
    /// </summary>
    [DisplayName("Map To Int")]
    [DefaultValue(false)]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool MapToInt {
      get {
        return mapToInt;
      }
      set {
        mapToInt = value;
        SetValue("Map To Int", value);
      }
    }

    /// <summary>
    /// "-1" is held as a string. The setter does no conversion.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("-1")]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    [DisplayName("Map To Long Varchar")]
    [Category("")]
    public string MapToLongVarchar {
      get {
        return mapToLongVarchar;
      }
      set {
        mapToLongVarchar = value;
        SetValue("Map To Long Varchar", value);
      }
    }

    /// <summary>
    /// One of only two bool properties that default to true, the other being ProxyAutoDetect. Clear
    /// and ResetToDefault therefore set it true.
    /// </summary>
    [DefaultValue(true)]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
    [DisplayName("Map To WVarchar")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool MapToWVarchar {
      get {
        return mapToWVarchar;
      }
      set {
        mapToWVarchar = value;
        SetValue("Map To WVarchar", value);
      }
    }

    /// <summary>
    /// "16000" is held as text. No numeric check takes place here.
    /// </summary>
    [DefaultValue("16000")]
    [Category("")]
    [Description("The maximum column size.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Maximum Column Size")]
    public string MaximumColumnSize {
      get {
        return maximumColumnSize;
      }
      set {
        maximumColumnSize = value;
        SetValue("Maximum Column Size", value);
      }
    }

    /// <summary>
    /// Size text such as "10MB" is stored unparsed. This class does not interpret units.
    /// </summary>
    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [DefaultValue("")]
    [DisplayName("Max Log File Size")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    public string MaxLogFileSize {
      get {
        return maxLogFileSize;
      }
      set {
        maxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }

    /// <summary>
    /// The only property GetDefaultConnectionString reads, so its value at that moment decides the
    /// default text.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Offline")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    public bool Offline {
      get {
        return offline;
      }
      set {
        offline = value;
        SetValue("Offline", value);
      }
    }

    /// <summary>
    /// The whole text is stored under the single keyword "Other". It is not split into separate
    /// pairs here.
    /// </summary>
    [Category("")]
    [DefaultValue("")]
    [DisplayName("Other")]
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [RefreshProperties(RefreshProperties.All)]
    public string Other {
      get {
        return other;
      }
      set {
        other = value;
        SetValue("Other", value);
      }
    }

    /// <summary>
    /// Password, Port, Protocol, Server, SMTP Port, SMTP Server and User carry the ConnectionSetting attribute. No
    /// other property does.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ConnectionSettingAttribute]
    [PasswordPropertyText(true)]
    [Category("Authentication")]
    [DefaultValue("")]
    [Description("The password of the email account used to authenticate.")]
    [DisplayName("Password")]
    public string Password {
      get {
        return password;
      }
      set {
        password = value;
        SetValue("Password", value);
      }
    }

    /// <summary>
    /// Defaults to the empty string. The setter does not derive a port from Protocol.
    /// </summary>
    [DefaultValue("")]
    [Category("Authentication")]
    [DisplayName("Port")]
    [ConnectionSettingAttribute]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The port of the mail server. The default value is 143 for IMAP and 110 for POP.")]
    public string Port {
      get {
        return port;
      }
      set {
        port = value;
        SetValue("Port", value);
      }
    }

    /// <summary>
    /// The class's DefaultProperty names this property, so a property grid selects it first.
    /// </summary>
    [DefaultValue("IMAP")]
    [DisplayName("Protocol")]
    [AllowedValuesAttribute("IMAP,POP")]
    [TypeConverter(typeof(StringListConverter))]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The type of email server to connect to.")]
    [Category("Authentication")]
    [ConnectionSettingAttribute]
    public string Protocol {
      get {
        return protocol;
      }
      set {
        protocol = value;
        SetValue("Protocol", value);
      }
    }

    [TypeConverter(typeof(StringListConverter))]
    [AllowedValuesAttribute("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The proxy server authorization scheme (default: BASIC).")]
    [Category("Proxy")]
    [DefaultValue("")]
    [DisplayName("Proxy Auth Scheme")]
    public string ProxyAuthScheme {
      get {
        return proxyAuthScheme;
      }
      set {
        proxyAuthScheme = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }

    /// <summary>
    /// The second bool that defaults to true. It serialises as "True" until set otherwise.
    /// </summary>
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy Auto Detect")]
    [Category("Proxy")]
    [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    public bool ProxyAutoDetect {
      get {
        return proxyAutoDetect;
      }
      set {
        proxyAutoDetect = value;
        SetValue("Proxy Auto Detect", value);
      }
    }

    /// <summary>
    /// Masked in a property grid only, like FirewallPassword. The base store keeps the text as
    /// given.
    /// </summary>
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [Category("Proxy")]
    [DisplayName("Proxy Password")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A password, if authenticating with a proxy server.")]
    public string ProxyPassword {
      get {
        return proxyPassword;
      }
      set {
        proxyPassword = value;
        SetValue("Proxy Password", value);
      }
    }

    /// <summary>
    /// The default is the empty string, even though the description names a port. Nothing here
    /// fills one in.
    /// </summary>
    [Description("The TCP port for the proxy ProxyServer (default: 80).")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy Port")]
    [DefaultValue("")]
    public string ProxyPort {
      get {
        return proxyPort;
      }
      set {
        proxyPort = value;
        SetValue("Proxy Port", value);
      }
    }

    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    [DisplayName("Proxy Server")]
    [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
    public string ProxyServer {
      get {
        return proxyServer;
      }
      set {
        proxyServer = value;
        SetValue("Proxy Server", value);
      }
    }

    /// <summary>
    /// Allowed values are listed only in the attribute. The stored default is the empty string.
    /// </summary>
    [TypeConverter(typeof(StringListConverter))]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    [DisplayName("Proxy SSL Type")]
    [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
    [AllowedValuesAttribute("AUTO,ALWAYS,NEVER,TUNNEL")]
    [DefaultValue("")]
    public string ProxySSLType {
      get {
        return proxySslType;
      }
      set {
        proxySslType = value;
        SetValue("Proxy SSL Type", value);
      }
    }

    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy User")]
    [Category("Proxy")]
    [Description("A user name, if authentication is to be used for the proxy.")]
    public string ProxyUser {
      get {
        return proxyUser;
      }
      set {
        proxyUser = value;
        SetValue("Proxy User", value);
      }
    }

    /// <summary>
    /// Kept as a single string with default "". This class does no parsing of it.
    /// </summary>
    [DefaultValue("")]
    [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Pseudo Columns")]
    public string PseudoColumns {
      get {
        return pseudoColumns;
      }
      set {
        pseudoColumns = value;
        SetValue("Pseudo Columns", value);
      }
    }

    /// <summary>
    /// The duration is held as text. Nothing here turns it into a number.
    /// </summary>
    [Category("Caching")]
    [DefaultValue("")]
    [DisplayName("Query Cache")]
    [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
    [RefreshProperties(RefreshProperties.All)]
    public string QueryCache {
      get {
        return queryCache;
      }
      set {
        queryCache = value;
        SetValue("Query Cache", value);
      }
    }

    /// <summary>
    /// The field is named isReadonly. The keyword is "Readonly".
    /// </summary>
    [DefaultValue(false)]
    [Description("You can use this property to enforce read-only access to IMAP from the provider.")]
    [DisplayName("Readonly")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Readonly {
      get {
        return isReadonly;
      }
      set {
        isReadonly = value;
        SetValue("Readonly", value);
      }
    }

    /// <summary>
    /// Stored and mirrored like any other string. Nothing here checks its form.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [Description("The runtime key used for licensing.")]
    [DefaultValue("")]
    [DisplayName("RTK")]
    public string RTK {
      get {
        // Copying to a local first gives the same result as returning the field directly.
        string result = rtk;
        return result;
      }
      set {
        rtk = value;
        SetValue("RTK", value);
      }
    }

    [Category("Authentication")]
    [DefaultValue("")]
    [Description("The name or address of the mail server.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Server")]
    [ConnectionSettingAttribute]
    public string Server {
      get {
        return server;
      }
      set {
        server = value;
        SetValue("Server", value);
      }
    }

    /// <summary>
    /// The default "25" is a string, so it appears in the connection string as written.
    /// </summary>
    [Description("The server port for SMTP (default 25).")]
    [Category("SMTP Configuration")]
    [DefaultValue("25")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("SMTP Port")]
    [ConnectionSettingAttribute]
    public string SMTPPort {
      get {
        return smtpPort;
      }
      set {
        smtpPort = value;
        SetValue("SMTP Port", value);
      }
    }

    [Category("SMTP Configuration")]
    [DisplayName("SMTP Server")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The name or address of the mail server (SMTP server).")]
    [DefaultValue("")]
    [ConnectionSettingAttribute]
    public string SMTPServer {
      get {
        return smtpServer;
      }
      set {
        smtpServer = value;
        SetValue("SMTP Server", value);
      }
    }

    /// <summary>
    /// MultilineStringEditor lets a property grid take text with line breaks. The text is stored
    /// unchanged.
    /// </summary>
    [DefaultValue("")]
    [Editor(typeof(MultilineStringEditor),typeof(UITypeEditor))]
    [Category("")]
    [DisplayName("SSL Cert")]
    [Description("The certificate to be accepted from the server when connecting using SSL.")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLCert {
      get {
        return sslCert;
      }
      set {
        sslCert = value;
        SetValue("SSL Cert", value);
      }
    }

    /// <summary>
    /// Kept as one comma-separated string. This class never splits it.
    /// </summary>
    [DefaultValue("")]
    [Category("Schema")]
    [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Tables")]
    public string Tables {
      get {
        return tables;
      }
      set {
        tables = value;
        SetValue("Tables", value);
      }
    }

    /// <summary>
    /// Its lowercase form "timeout" also appears in GetDefaultUndocumentedProperties. The two lists
    /// are kept separately.
    /// </summary>
    [Category("")]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("60")]
    [DisplayName("Timeout")]
    public string Timeout {
      get {
        return timeout;
      }
      set {
        timeout = value;
        SetValue("Timeout", value);
      }
    }

    /// <summary>
    /// A string defaulting to lowercase "false". It serialises as "false", while the bool
    /// properties serialise as "False".
    /// </summary>
    [Description("If true, permanent message Ids are used instead of the default temporary Ids.")]
    [DefaultValue("false")]
    [DisplayName("UID Mode")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    public string UIDMode {
      get {
        return uidMode;
      }
      set {
        uidMode = value;
        SetValue("UID Mode", value);
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [DisplayName("Upper Case Identifiers")]
    [Category("")]
    public bool UpperCaseIdentifiers {
      get {
        return upperCaseIdentifiers;
      }
      set {
        upperCaseIdentifiers = value;
        SetValue("Upper Case Identifiers", value);
      }
    }

    /// <summary>
    /// Carries ConnectionSettingAttribute, like the other Authentication properties.
    /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("User")]
    [Description("The user of the Email account used to authenticate.")]
    [Category("Authentication")]
    [ConnectionSettingAttribute]
    public string User {
      get {
        return user;
      }
      set {
        user = value;
        SetValue("User", value);
      }
    }

    /// <summary>
    /// The level "1" is kept as text. No range check happens here.
    /// </summary>
    [Category("Logging")]
    [DisplayName("Verbosity")]
    [DefaultValue("1")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    public string Verbosity {
      get {
        return verbosity;
      }
      set {
        verbosity = value;
        SetValue("Verbosity", value);
      }
    }

    /// <summary>
    /// The getter reads only the base store. A keyword is found only after a setter or a
    /// connection-string pair has put it there. For example, right after Clear, this["Timeout"]
    /// throws even though the timeout field holds "60", because Clear empties the store.
    /// </summary>
    public override object this[string keyword] {
      get {
        object value = null;
        if (!TryGetValue(keyword, out value)) {
          throw KeywordNotSupported(keyword);
        }
        return value;
      }
      set {
        // O decides whether the pair is accepted. A false result becomes the same
        // ArgumentException the getter throws.
        if (!O(keyword, value)) {
          throw KeywordNotSupported(keyword);
        }
      }
    }

    /// <summary>
    /// base.Clear empties the string store first. The fields are then reset to the same defaults
    /// ResetToDefault uses. Nothing is written back, so the store stays empty until setters or a
    /// connection string fill it.
    /// </summary>
    public override void Clear() {
      base.Clear();
      this.autoCache = false;
      cacheConnection = "";
      cacheLocation = "";
      cacheMetadata = false;
      emailService = "Other";
      firewallPassword = "";
      firewallPort = "";
      this.firewallServer = "";
      firewallType = "NONE";
      firewallUser = "";
      includeDualTable = false;
      keepAlive = "TRUE";
      limitKeySize = "255";
      listMailboxes = "All";
      location = "";
      logfile = "";
      mapToInt = false;
      mapToLongVarchar = "-1";
      mapToWVarchar = true;
      maximumColumnSize = "16000";
      maxLogFileSize = "";
      offline = false;
      other = "";
      password = "";
      port = "";
      protocol = "IMAP";
      proxyAuthScheme = "";
      proxyAutoDetect = true;
      proxyPassword = "";
      proxyPort = "";
      proxyServer = "";
      proxySslType = "";
      proxyUser = "";
      pseudoColumns = "";
      queryCache = "";
      isReadonly = false;
      rtk = "";
      server = "";
      smtpPort = "25";
      smtpServer = "";
      sslCert = "";
      tables = "";
      timeout = "60";
      uidMode = "false";
      upperCaseIdentifiers = false;
      user = "";
      verbosity = "1";
      // Nulling drops the dictionary, so the next read of AdditionalProperties makes a new empty
      // one.
      additionalProperties = null;
    }

    /// <summary>
    /// Returns the fixed list of 47 supported keywords, not the keywords present in the store. It
    /// therefore includes keywords that were never set.
    /// </summary>
    public override ICollection Keys {
      get {
        List<string> names;
        ICollection result;
        bool built = !(keys == null);
        if (!built) {
          names = new List<string>();
          names.Add("Auto Cache");
          names.Add("Cache Connection");
          names.Add("Cache Location");
          names.Add("Cache Metadata");
          names.Add("Email Service");
          names.Add("Firewall Password");
          names.Add("Firewall Port");
          names.Add("Firewall Server");
          names.Add("Firewall Type");
          names.Add("Firewall User");
          names.Add("Include Dual Table");
          names.Add("Keep Alive");
          names.Add("Limit Key Size");
          names.Add("List Mailboxes");
          names.Add("Location");
          names.Add("Logfile");
          names.Add("Map To Int");
          names.Add("Map To Long Varchar");
          names.Add("Map To WVarchar");
          names.Add("Maximum Column Size");
          names.Add("Max Log File Size");
          names.Add("Offline");
          names.Add("Other");
          names.Add("Password");
          names.Add("Port");
          names.Add("Protocol");
          names.Add("Proxy Auth Scheme");
          names.Add("Proxy Auto Detect");
          names.Add("Proxy Password");
          names.Add("Proxy Port");
          names.Add("Proxy Server");
          names.Add("Proxy SSL Type");
          names.Add("Proxy User");
          names.Add("Pseudo Columns");
          names.Add("Query Cache");
          names.Add("Readonly");
          names.Add("RTK");
          names.Add("Server");
          names.Add("SMTP Port");
          names.Add("SMTP Server");
          names.Add("SSL Cert");
          names.Add("Tables");
          names.Add("Timeout");
          names.Add("UID Mode");
          names.Add("Upper Case Identifiers");
          names.Add("User");
          names.Add("Verbosity");
          // Wrapping the array in a ReadOnlyCollection stops callers from changing the cached
          // list. Each entry must match the keyword its setter passes to SetValue and a case in
          // ResetToDefault.
          keys = new ReadOnlyCollection<string>(names.ToArray());
        }
        result = keys;
        return result;
      }
    }

    /// <summary>
    /// Walks Keys with a case-insensitive compare, and the first match decides the outcome. For
    /// example, Remove("smtp port") matches "SMTP Port"; if the store held that keyword, smtpPort
    /// goes back to "25" and true is returned. A keyword not in Keys returns false.
    /// </summary>
    public override bool Remove(string keyword) {
      foreach (string key in Keys) {
        if (keyComparer.Compare(keyword, key) != 0) {
          continue;
        }
        // The field is reset only after the base store reports a removal. A keyword that is known
        // but was never set returns false and leaves its field unchanged.
        if (!base.Remove(keyword)) {
          return false;
        }
        // Passes the canonical key from Keys rather than the caller's spelling, because the switch
        // in ResetToDefault compares case exactly.
        ResetToDefault(key);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Assigns the same defaults as Clear, one field per case. The field changes but the base store
    /// does not. A key matching no case, including one with different casing, is ignored.
    /// </summary>
    private void ResetToDefault(string key) {
      switch (key) {
        case "Auto Cache": this.autoCache = false; break;
        case "Cache Connection": cacheConnection = ""; break;
        case "Cache Location": cacheLocation = ""; break;
        case "Cache Metadata": cacheMetadata = false; break;
        case "Email Service": emailService = "Other"; break;
        case "Firewall Password": firewallPassword = ""; break;
        case "Firewall Port": firewallPort = ""; break;
        case "Firewall Server": this.firewallServer = ""; break;
        case "Firewall Type": firewallType = "NONE"; break;
        case "Firewall User": firewallUser = ""; break;
        case "Include Dual Table": includeDualTable = false; break;
        case "Keep Alive": keepAlive = "TRUE"; break;
        case "Limit Key Size": limitKeySize = "255"; break;
        case "List Mailboxes": listMailboxes = "All"; break;
        case "Location": location = ""; break;
        case "Logfile": logfile = ""; break;
        case "Map To Int": mapToInt = false; break;
        case "Map To Long Varchar": mapToLongVarchar = "-1"; break;
        case "Map To WVarchar": mapToWVarchar = true; break;
        case "Maximum Column Size": maximumColumnSize = "16000"; break;
        case "Max Log File Size": maxLogFileSize = ""; break;
        case "Offline": offline = false; break;
        case "Other": other = ""; break;
        case "Password": password = ""; break;
        case "Port": port = ""; break;
        case "Protocol": protocol = "IMAP"; break;
        case "Proxy Auth Scheme": proxyAuthScheme = ""; break;
        case "Proxy Auto Detect": proxyAutoDetect = true; break;
        case "Proxy Password": proxyPassword = ""; break;
        case "Proxy Port": proxyPort = ""; break;
        case "Proxy Server": proxyServer = ""; break;
        case "Proxy SSL Type": proxySslType = ""; break;
        case "Proxy User": proxyUser = ""; break;
        case "Pseudo Columns": pseudoColumns = ""; break;
        case "Query Cache": queryCache = ""; break;
        case "Readonly": isReadonly = false; break;
        case "RTK": rtk = ""; break;
        case "Server": server = ""; break;
        case "SMTP Port": smtpPort = "25"; break;
        case "SMTP Server": smtpServer = ""; break;
        case "SSL Cert": sslCert = ""; break;
        case "Tables": tables = ""; break;
        case "Timeout": timeout = "60"; break;
        case "UID Mode": uidMode = "false"; break;
        case "Upper Case Identifiers": upperCaseIdentifiers = false; break;
        case "User": user = ""; break;
        case "Verbosity": verbosity = "1"; break;
      }
    }

    /// <summary>
    /// Builds the exception without throwing it, so each caller throws it itself. The keyword is
    /// the single argument passed with the format to MessageFormatter.d.
    /// </summary>
    private Exception KeywordNotSupported(string keyword) {
      string format = "Keyword not supported: '{0}'";
      Exception result;
      object[] args = new object[1];
      args[0] = keyword;
      result = new ArgumentException(MessageFormatter.d(format, args));
      return result;
    }

    /// <summary>
    /// Every typed setter passes through here. Convert.ToString gives "True" or "False" for bools
    /// and "" for null. Writing through base[...] goes straight to the base indexer, so the
    /// overridden indexer and O are not involved.
    /// </summary>
    private void SetValue(string keyword, object value) {
      base[keyword] = Convert.ToString(value);
    }

    /// <summary>
    /// Created on demand so a read never returns null. Callers share and change the same instance
    /// until Clear drops it. Nothing in this class writes its entries into the base store.
    /// </summary>
    internal Dictionary<string, string> AdditionalProperties {
      get {
        Dictionary<string, string> result;
        bool exists = !(additionalProperties == null);
        if (!exists) {
          additionalProperties = new Dictionary<string, string>();
        }
        result = additionalProperties;
        return result;
      }
    }

    /// <summary>
    /// Built on first read from the 22 default names plus any names found in
    /// AppSettings.p.f("UndocumentedProperties"). The result is cached, so later changes to that
    /// setting are not picked up.
    /// </summary>
    private List<string> UndocumentedProperties {
      get {
        if (undocumentedProperties == null) {
          undocumentedProperties = GetDefaultUndocumentedProperties();
          string configured = AppSettings.p.f("UndocumentedProperties");
          // A null or empty setting skips the loop and leaves only the defaults.
          if (!string.IsNullOrEmpty(configured)) {
            // WRo.c receives the setting text, true and ",". Each entry it returns is normalised
            // below.
            string[] names = WRo.c(configured,true,",");
            for (int index = 0; index < names.Length; index++) {
              // Lowercases the name and removes every run of whitespace, not just the ends. For
              // example, " Max Log Size " becomes "maxlogsize", the same form as the defaults.
              // Names are added without a duplicate check.
              string name = System.Text.RegularExpressions.Regex.Replace(names[index].ToLower(), "\\s+", string.Empty);
              undocumentedProperties.Add(name);
            }
          }
        }
        return undocumentedProperties;
      }
    }

    /// <summary>
    /// Returns a new list on each call, so the cached copy in UndocumentedProperties can be
    /// extended without changing these names. Every entry is lowercase with no spaces.
    /// </summary>
    private static List<string> GetDefaultUndocumentedProperties() {
      List<string> result;
      string[] names = new string[22];
      names[0] = "allowreadonlycolumnsinupdate";
      names[1] = "cachecommandtimeout";
      names[2] = "cachetransactionsize";
      names[3] = "clientculture";
      names[4] = "culture";
      names[5] = "defaultcolumnsize";
      names[6] = "enablemultiplesyncs";
      names[7] = "executestoredprocforschema";
      names[8] = "ignoretypes";
      names[9] = "initiateoauth";
      names[10] = "maxlogsize";
      names[11] = "maxprecision";
      names[12] = "oauthrefreshtoken";
      names[13] = "oauthsettingslocation";
      names[14] = "preloaddatalocation";
      names[15] = "replaceinvaliddateswithnull";
      names[16] = "replicateignoredeletederrors";
      names[17] = "replicateinterval";
      names[18] = "replicatestartdate";
      names[19] = "schemacacheduration";
      names[20] = "supportaccesslinkedmode";
      names[21] = "timeout";
      result = new List<string>(names);
      return result;
    }
  }
}
