/*
 * A connection-string builder keeps each supported setting in two places: a typed private field
 * exposed as a designer-annotated property, and a string entry in the base
 * DbConnectionStringBuilder keyed by that property's display name. Every property setter writes
 * its field and then calls SetBaseValue, so the two stores change together. Clear and Remove put
 * fields back to the same values the DefaultValue attributes declare. Construction runs Clear and
 * then ApplyConnectionString, which falls back to GetDefaultConnectionString for null or empty
 * input. Keys reports a fixed keyword list, the indexer goes through TryGetValue and SetValue and
 * throws for keywords they reject, and two lazily built caches hold a string dictionary and a list
 * of extra property names read from configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace CertificateSelector {
  [DefaultProperty("ASPNetImpersonation")]
  [TypeConverter(typeof(PowerShellConnectionStringConverter))]
  partial class PowerShellConnectionStringBuilder : DbConnectionStringBuilder {
    #region Constructors
    
/// <summary>
/// Passes an empty string, which ApplyConnectionString treats like null and replaces with the
/// default connection string.
/// </summary>
public PowerShellConnectionStringBuilder() : this("") {
}

/// <summary>
/// Built on the first read of Keys and then reused for the life of the instance; Clear does not
/// reset it, because the keyword list does not depend on any setting.
/// </summary>
ReadOnlyCollection<string> keyList = null;
/// <summary>
/// Used by Remove, so "host", "HOST" and "Host" all match the same keyword. Field initializers run
/// before the constructor body, so this is ready when Clear and ApplyConnectionString execute.
/// </summary>
StringComparer comparer = StringComparer.OrdinalIgnoreCase;

/// <summary>
/// Clear runs first so every field holds its declared default before the string is applied;
/// settings the string does not name then keep those defaults instead of false or null.
/// </summary>
public PowerShellConnectionStringBuilder(string connectionString) {
  Clear();
  ApplyConnectionString(connectionString);
}

/// <summary>
/// Null and empty input both fall back to GetDefaultConnectionString; any other text, including one
/// made only of spaces, is assigned to ConnectionString as given.
/// </summary>
public void ApplyConnectionString(string connectionString) {
  bool hasValue = !string.IsNullOrEmpty(connectionString);
  if (!hasValue) {
    ConnectionString = GetDefaultConnectionString();
  } else {
    ConnectionString = connectionString;
  }
}

#endregion
#region Properties

private bool aspNetImpersonation;
/// <summary>
/// Every property below follows one pattern: the getter returns the private field, and the setter
/// stores the value and then mirrors it into the base under the DisplayName text, so the keyword in
/// a connection string is the display name, not the property name. The DefaultValue attribute must
/// match what Clear and Remove assign, or a property grid will show a reset value as changed.
/// RefreshProperties.All makes a property grid re-read every property after any edit.
/// </summary>
[Category("Authentication")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue(false)]
[Description("Indicates whether or not to allow ASP.NET impersonation.")]
[DisplayName("ASP Net Impersonation")]
public bool AspNetImpersonation {
  get {
    return aspNetImpersonation;
  }
  set {
    aspNetImpersonation = value;
    SetBaseValue("ASP Net Impersonation", value);
  }
}

private bool autoCache;
/// <summary>
/// Boolean settings reach the base as the strings "True" or "False", because SetBaseValue passes
/// them through Convert.ToString.
/// </summary>
[DefaultValue(false)]
[Description("The AutoCache property controls automatic caching of data.")]
[Category("Caching")]
[DisplayName("Auto Cache")]
[RefreshProperties(RefreshProperties.All)]
public bool AutoCache {
  get {
    return autoCache;
  }
  set {
    autoCache = value;
    SetBaseValue("Auto Cache", value);
  }
}

private string cacheConnection;
/// <summary>
/// Setting a string property to null leaves the field null but stores an empty string in the base,
/// since Convert.ToString returns an empty string for a null object.
/// </summary>
[Category("Caching")]
[DisplayName("Cache Connection")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[Description("The connection string for the cache database.")]
public string CacheConnection {
  get {
    return cacheConnection;
  }
  set {
    cacheConnection = value;
    SetBaseValue("Cache Connection", value);
  }
}

private string cacheLocation;
[DefaultValue("")]
[Category("Caching")]
[DisplayName("Cache Location")]
[Description("Specifies the path to the cache when caching to a file.")]
[RefreshProperties(RefreshProperties.All)]
public string CacheLocation {
  get {
    return cacheLocation;
  }
  set {
    cacheLocation = value;
    SetBaseValue("Cache Location", value);
  }
}

private bool cacheMetadata;
[RefreshProperties(RefreshProperties.All)]
[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
[Category("Caching")]
[DisplayName("Cache Metadata")]
[DefaultValue(false)]
public bool CacheMetadata {
  get {
    return cacheMetadata;
  }
  set {
    cacheMetadata = value;
    SetBaseValue("Cache Metadata", value);
  }
}

private bool executeQuery;
[RefreshProperties(RefreshProperties.All)]
[Category("Data")]
[Description("If true, the resulting data will be loaded into a temp database and the query will be executed against the database. Enables the use of additional SQL keywords such as WHERE, ORDER BY, and LIMIT.")]
[DefaultValue(false)]
[DisplayName("Execute Query")]
public bool ExecuteQuery {
  get {
    return executeQuery;
  }
  set {
    executeQuery = value;
    SetBaseValue("Execute Query", value);
  }
}

private string firewallAutoDetect;
/// <summary>
/// The default is the text "true", not a bool, so this setting is held and mirrored as a string and
/// any other text is kept as written.
/// </summary>
[DefaultValue("true")]
[Description("If true, Provider automatically detects and uses firewall system settings.")]
[DisplayName("Firewall Auto Detect")]
[RefreshProperties(RefreshProperties.All)]
[Category("SSH and Firewall")]
public string FirewallAutoDetect {
  get {
    return firewallAutoDetect;
  }
  set {
    firewallAutoDetect = value;
    SetBaseValue("Firewall Auto Detect", value);
  }
}

private string firewallHost;
[DefaultValue("")]
[Description("This field contains the name or IP address of the firewall (optional). If the Host property is set, the requested connections will be authenticated through the specified firewall.")]
[Category("SSH and Firewall")]
[DisplayName("Firewall Host")]
[RefreshProperties(RefreshProperties.All)]
public string FirewallHost {
  get {
    return firewallHost;
  }
  set {
    firewallHost = value;
    SetBaseValue("Firewall Host", value);
  }
}

private string firewallPassword;
[DefaultValue("")]
[Category("SSH and Firewall")]
[PasswordPropertyText(true)]
[DisplayName("Fire Wall Password")]
[Description("This field contains a password if authentication is to be used when connecting through the firewall.")]
[RefreshProperties(RefreshProperties.All)]
public string FirewallPassword {
  get {
    return firewallPassword;
  }
  set {
    firewallPassword = value;
    SetBaseValue("Fire Wall Password", value);
  }
}

private string firewallPort;
[DisplayName("Firewall Port")]
[Description("This field contains the TCP port for the firewall host. See the description of the Host field for details.")]
[Category("SSH and Firewall")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
public string FirewallPort {
  get {
    return firewallPort;
  }
  set {
    firewallPort = value;
    SetBaseValue("Firewall Port", value);
  }
}

private string firewallType;
/// <summary>
/// StandardValuesConverter and the AllowedValues list serve the designer; the setter itself accepts
/// any string unchanged.
/// </summary>
[Description("This field determines the type of firewall to connect through.")]
[TypeConverter(typeof(StandardValuesConverter))]
[RefreshProperties(RefreshProperties.All)]
[AllowedValues("None,Tunnel,SOCKS4,SOCKS5")]
[DefaultValue("None")]
[DisplayName("Firewall Type")]
[Category("SSH and Firewall")]
public string FirewallType {
  get {
    return firewallType;
  }
  set {
    firewallType = value;
    SetBaseValue("Firewall Type", value);
  }
}

private string firewallUser;
[DisplayName("Fire Wall User")]
[Category("SSH and Firewall")]
[Description("This field contains a username if authentication is to be used when connecting through a firewall.")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
public string FirewallUser {
  get {
    return firewallUser;
  }
  set {
    firewallUser = value;
    SetBaseValue("Fire Wall User", value);
  }
}

private string host;
[DisplayName("Host")]
[DefaultValue("localhost")]
[Description("The host where the command should be executed.")]
[Category("Remoting")]
[RefreshProperties(RefreshProperties.All)]
public string Host {
  get {
    return host;
  }
  set {
    host = value;
    SetBaseValue("Host", value);
  }
}

private bool includeDualTable;
[DisplayName("Include Dual Table")]
[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
[Category("")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue(false)]
public bool IncludeDualTable {
  get {
    return includeDualTable;
  }
  set {
    includeDualTable = value;
    SetBaseValue("Include Dual Table", value);
  }
}

private string limitKeySize;
/// <summary>
/// Numeric limits such as this one are held as strings, and the setter does no parsing, so
/// non-numeric text is stored as written.
/// </summary>
[Category("")]
[Description("The maximum length of a primary key column.")]
[DefaultValue("255")]
[DisplayName("Limit Key Size")]
[RefreshProperties(RefreshProperties.All)]
public string LimitKeySize {
  get {
    return limitKeySize;
  }
  set {
    limitKeySize = value;
    SetBaseValue("Limit Key Size", value);
  }
}

private string location;
/// <summary>
/// The Editor attribute gives the designer a folder picker; the stored value is just the path text.
/// </summary>
[Editor(typeof(FolderPathEditor), typeof(System.Drawing.Design.UITypeEditor))]
[RefreshProperties(RefreshProperties.All)]
[Category("Schema")]
[DisplayName("Location")]
[DefaultValue("")]
[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
public string Location {
  get {
    return location;
  }
  set {
    location = value;
    SetBaseValue("Location", value);
  }
}

private string logFile;
/// <summary>
/// The property is LogFile but the keyword is "Logfile"; Remove still matches either casing because
/// its comparer ignores case.
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Logfile")]
[DefaultValue("")]
[Category("Logging")]
[Editor(typeof(FilePathEditor), typeof(System.Drawing.Design.UITypeEditor))]
[Description("A path to the log file.")]
public string LogFile {
  get {
    return logFile;
  }
  set {
    logFile = value;
    SetBaseValue("Logfile", value);
  }
}

private bool mapToInt;
[DefaultValue(false)]
[RefreshProperties(RefreshProperties.All)]
[Category("")]
[DisplayName("Map To Int")]
[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
public bool MapToInt {
  get {
    return mapToInt;
  }
  set {
    mapToInt = value;
    SetBaseValue("Map To Int", value);
  }
}

private string mapToLongVarchar;
[Category("")]
[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
[DisplayName("Map To Long Varchar")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("-1")]
public string MapToLongVarchar {
  get {
    return mapToLongVarchar;
  }
  set {
    mapToLongVarchar = value;
    SetBaseValue("Map To Long Varchar", value);
  }
}

private bool mapToWVarchar;
/// <summary>
/// The only boolean whose default is true, so Clear and Remove set it back to true rather than
/// false.
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
[Category("")]
[DisplayName("Map To WVarchar")]
[DefaultValue(true)]
public bool MapToWVarchar {
  get {
    return mapToWVarchar;
  }
  set {
    mapToWVarchar = value;
    SetBaseValue("Map To WVarchar", value);
  }
}

private string maximumColumnSize;
[Category("")]
[DisplayName("Maximum Column Size")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("16000")]
[Description("The maximum column size.")]
public string MaximumColumnSize {
  get {
    return maximumColumnSize;
  }
  set {
    maximumColumnSize = value;
    SetBaseValue("Maximum Column Size", value);
  }
}

private string maxLogFileSize;
[DefaultValue("")]
[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
[RefreshProperties(RefreshProperties.All)]
[Category("Logging")]
[DisplayName("Max Log File Size")]
public string MaxLogFileSize {
  get {
    return maxLogFileSize;
  }
  set {
    maxLogFileSize = value;
    SetBaseValue("Max Log File Size", value);
  }
}

private bool offline;
[DisplayName("Offline")]
[DefaultValue(false)]
[Description("Use offline mode to get the data from the cache instead of the live source.")]
[Category("Caching")]
[RefreshProperties(RefreshProperties.All)]
public bool Offline {
  get {
    return offline;
  }
  set {
    offline = value;
    SetBaseValue("Offline", value);
  }
}

private string other;
[DefaultValue("")]
[Category("")]
[DisplayName("Other")]
[RefreshProperties(RefreshProperties.All)]
[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
public string Other {
  get {
    return other;
  }
  set {
    other = value;
    SetBaseValue("Other", value);
  }
}

private string password;
[DefaultValue("")]
[Description("The password to use when connecting to a remote Windows PowerShell session.")]
[RefreshProperties(RefreshProperties.All)]
[PasswordPropertyText(true)]
[DisplayName("Password")]
[Category("Authentication")]
public string Password {
  get {
    return password;
  }
  set {
    password = value;
    SetBaseValue("Password", value);
  }
}

private string port;
/// <summary>
/// Kept as the string "22", not a number; Clear and Remove restore that same text.
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("22")]
[Description("The TCP port number to use for remote connections.")]
[DisplayName("Port")]
[Category("Remoting")]
public string Port {
  get {
    return port;
  }
  set {
    port = value;
    SetBaseValue("Port", value);
  }
}

private string protocol;
[Description("The protocol to use for executing remote commands.")]
[DefaultValue("None")]
[RefreshProperties(RefreshProperties.All)]
[Category("Remoting")]
[DisplayName("Protocol")]
[TypeConverter(typeof(StandardValuesConverter))]
[AllowedValues("None,SSH")]
public string Protocol {
  get {
    return protocol;
  }
  set {
    protocol = value;
    SetBaseValue("Protocol", value);
  }
}

private string pseudoColumns;
[Category("")]
[RefreshProperties(RefreshProperties.All)]
[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
[DefaultValue("")]
[DisplayName("Pseudo Columns")]
public string PseudoColumns {
  get {
    return pseudoColumns;
  }
  set {
    pseudoColumns = value;
    SetBaseValue("Pseudo Columns", value);
  }
}

private string queryCache;
[Category("Caching")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[DisplayName("Query Cache")]
[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
public string QueryCache {
  get {
    return queryCache;
  }
  set {
    queryCache = value;
    SetBaseValue("Query Cache", value);
  }
}

private bool isReadonly;
/// <summary>
/// The field is named isReadonly because readonly is a C# keyword.
/// </summary>
[DefaultValue(false)]
[Description("You can use this property to enforce read-only access to PowerShell from the Provider.")]
[Category("")]
[DisplayName("Readonly")]
[RefreshProperties(RefreshProperties.All)]
public bool Readonly {
  get {
    return isReadonly;
  }
  set {
    isReadonly = value;
    SetBaseValue("Readonly", value);
  }
}

private string runtimeKey;
/// <summary>
/// Mirrored under the keyword "RTK", not the property name. The getter copies the field to a local
/// before returning it, which gives the same result as the other getters.
/// </summary>
[Category("")]
[DisplayName("RTK")]
[RefreshProperties(RefreshProperties.All)]
[Description("The runtime key used for licensing.")]
[DefaultValue("")]
public string RuntimeKey {
  get {
    string result = runtimeKey;
    return result;
  }
  set {
    runtimeKey = value;
    SetBaseValue("RTK", value);
  }
}

private string scriptLocation;
/// <summary>
/// The default holds a %PUBLIC% environment-variable reference; this code stores it as literal text
/// and never expands it.
/// </summary>
[DefaultValue("%PUBLIC%\\Documents\\EvdeFen PowerShell Scripts")]
[Description("A folder containing appropriately annotated PowerShell scripts.")]
[Category("Data")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Script Location")]
[ScriptLocation]
public string ScriptLocation {
  get {
    return scriptLocation;
  }
  set {
    scriptLocation = value;
    SetBaseValue("Script Location", value);
  }
}

private string sshAcceptServerKey;
[Description("Controls which SSH server host key is accepted during the connection.")]
[Category("SSH and Firewall")]
[DisplayName("SSH Accept Server Key")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("ANY")]
public string SshAcceptServerKey {
  get {
    return sshAcceptServerKey;
  }
  set {
    sshAcceptServerKey = value;
    SetBaseValue("SSH Accept Server Key", value);
  }
}

private string sshAuthMode;
[RefreshProperties(RefreshProperties.All)]
[Description("The SSH authentication method.")]
[DisplayName("SSH Auth Mode")]
[DefaultValue("password")]
[Category("SSH and Firewall")]
public string SshAuthMode {
  get {
    return sshAuthMode;
  }
  set {
    sshAuthMode = value;
    SetBaseValue("SSH Auth Mode", value);
  }
}

private string sshCertStore;
[Description("The name of the certificate store for the client certificate.")]
[Category("SSH and Firewall")]
[DisplayName("SSH Cert Store")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
public string SshCertStore {
  get {
    return sshCertStore;
  }
  set {
    sshCertStore = value;
    SetBaseValue("SSH Cert Store", value);
  }
}

private string sshCertStorePassword;
[Category("SSH and Firewall")]
[DisplayName("SSH Cert Store Password")]
[RefreshProperties(RefreshProperties.All)]
[PasswordPropertyText(true)]
[Description("If the certificate store is of a type that requires a password, this property is used to specify that password in order to open the certificate store.")]
[DefaultValue("")]
public string SshCertStorePassword {
  get {
    return sshCertStorePassword;
  }
  set {
    sshCertStorePassword = value;
    SetBaseValue("SSH Cert Store Password", value);
  }
}

private string sshCertStoreType;
[RefreshProperties(RefreshProperties.All)]
[Description("The type of certificate store for this certificate.")]
[Category("SSH and Firewall")]
[DisplayName("SSH Cert Store Type")]
[DefaultValue("User")]
public string SshCertStoreType {
  get {
    return sshCertStoreType;
  }
  set {
    sshCertStoreType = value;
    SetBaseValue("SSH Cert Store Type", value);
  }
}

private string sshCertSubject;
[Description("The distinguished name of the owner of the certificate used for client authentication.")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[Category("SSH and Firewall")]
[DisplayName("SSH Cert Subject")]
public string SshCertSubject {
  get {
    return sshCertSubject;
  }
  set {
    sshCertSubject = value;
    SetBaseValue("SSH Cert Subject", value);
  }
}

private string sshCompressionAlgorithms;
[DisplayName("SSH Compression Algorithms")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("zlib,none")]
[Category("SSH and Firewall")]
[Description("A comma-separated list containing all allowable compression algorithms.")]
public string SshCompressionAlgorithms {
  get {
    return sshCompressionAlgorithms;
  }
  set {
    sshCompressionAlgorithms = value;
    SetBaseValue("SSH Compression Algorithms", value);
  }
}

private string tables;
/// <summary>
/// The whole comma-separated list is stored as one string; the setter does not split or check it.
/// </summary>
[Category("Schema")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
[DisplayName("Tables")]
public string Tables {
  get {
    return tables;
  }
  set {
    tables = value;
    SetBaseValue("Tables", value);
  }
}

private string timeout;
/// <summary>
/// Lowercased with spaces removed, this keyword becomes "timeout", which is also an entry in
/// GetDefaultUndocumentedProperties.
/// </summary>
[DisplayName("Timeout")]
[RefreshProperties(RefreshProperties.All)]
[Category("")]
[Description("The timeout period in seconds.")]
[DefaultValue("15")]
public string Timeout {
  get {
    return timeout;
  }
  set {
    timeout = value;
    SetBaseValue("Timeout", value);
  }
}

private bool upperCaseIdentifiers;
[RefreshProperties(RefreshProperties.All)]
[Category("")]
[DefaultValue(false)]
[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
[DisplayName("Upper Case Identifiers")]
public bool UpperCaseIdentifiers {
  get {
    return upperCaseIdentifiers;
  }
  set {
    upperCaseIdentifiers = value;
    SetBaseValue("Upper Case Identifiers", value);
  }
}

private string user;
[Category("Authentication")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[Description("The username to use when connecting to a remote Windows PowerShell session.")]
[DisplayName("User")]
public string User {
  get {
    return user;
  }
  set {
    user = value;
    SetBaseValue("User", value);
  }
}

private string verbosity;
[DefaultValue("1")]
[Description("The verbosity level that determines the amount of detail included in the log file.")]
[Category("Logging")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Verbosity")]
public string Verbosity {
  get {
    return verbosity;
  }
  set {
    verbosity = value;
    SetBaseValue("Verbosity", value);
  }
}

#endregion

/// <summary>
/// The getter returns whatever TryGetValue yields for the keyword and turns a false result into the
/// ArgumentException from CreateKeywordException, so an unsupported keyword throws instead of
/// returning null. The setter hands the value to SetValue and throws the same exception when that
/// call returns false.
/// </summary>
public override object this[string keyword] {
  get {
    object value = null;
    bool missing = !TryGetValue(keyword, out value);
    if (!missing) {
      return value;
    } else {
      throw CreateKeywordException(keyword);
    }
  }
  set {
    bool accepted = SetValue(keyword, value);
    if (!accepted) {
      throw CreateKeywordException(keyword);
    }
  }
}

/// <summary>
/// base.Clear empties the string dictionary first. Each field is then assigned directly rather than
/// through its property, so nothing is written back to the base: afterwards the base holds no
/// entries while Keys still lists all 44 keywords. cachedDictionary is dropped as well, but keyList
/// and undocumentedProperties are kept.
/// </summary>
public override void Clear() {
  base.Clear();
  aspNetImpersonation = false;
  autoCache = false;
  cacheConnection = "";
  cacheLocation = "";
  cacheMetadata = false;
  executeQuery = false;
  firewallAutoDetect = "true";
  firewallHost = "";
  firewallPassword = "";
  firewallPort = "";
  firewallType = "None";
  firewallUser = "";
  host = "localhost";
  includeDualTable = false;
  limitKeySize = "255";
  location = "";
  logFile = "";
  mapToInt = false;
  mapToLongVarchar = "-1";
  mapToWVarchar = true;
  maximumColumnSize = "16000";
  maxLogFileSize = "";
  offline = false;
  other = "";
  password = "";
  port = "22";
  protocol = "None";
  pseudoColumns = "";
  queryCache = "";
  isReadonly = false;
  runtimeKey = "";
  scriptLocation = "%PUBLIC%\\Documents\\EvdeFen PowerShell Scripts";
  sshAcceptServerKey = "ANY";
  sshAuthMode = "password";
  sshCertStore = "";
  sshCertStorePassword = "";
  sshCertStoreType = "User";
  sshCertSubject = "";
  sshCompressionAlgorithms = "zlib,none";
  tables = "";
  timeout = "15";
  upperCaseIdentifiers = false;
  user = "";
  verbosity = "1";
  // Nulling the field instead of clearing the dictionary means a caller still holding the old
  // instance keeps its contents, while the next GetCachedDictionary call gets a new empty one.
  cachedDictionary = null;
}

/// <summary>
/// Unlike the base implementation, which lists only entries that are present, this returns all 44
/// supported keywords whatever has been set. Each name must match the keyword its property passes
/// to SetBaseValue, including the spellings "Fire Wall Password", "Fire Wall User", "Logfile" and
/// "RTK". The ReadOnlyCollection wrapper stops callers from adding or removing entries.
/// </summary>
public override ICollection Keys {
  get {
    if (keyList == null) {
      string[] names = {
        "ASP Net Impersonation",
        "Auto Cache",
        "Cache Connection",
        "Cache Location",
        "Cache Metadata",
        "Execute Query",
        "Firewall Auto Detect",
        "Firewall Host",
        "Fire Wall Password",
        "Firewall Port",
        "Firewall Type",
        "Fire Wall User",
        "Host",
        "Include Dual Table",
        "Limit Key Size",
        "Location",
        "Logfile",
        "Map To Int",
        "Map To Long Varchar",
        "Map To WVarchar",
        "Maximum Column Size",
        "Max Log File Size",
        "Offline",
        "Other",
        "Password",
        "Port",
        "Protocol",
        "Pseudo Columns",
        "Query Cache",
        "Readonly",
        "RTK",
        "Script Location",
        "SSH Accept Server Key",
        "SSH Auth Mode",
        "SSH Cert Store",
        "SSH Cert Store Password",
        "SSH Cert Store Type",
        "SSH Cert Subject",
        "SSH Compression Algorithms",
        "Tables",
        "Timeout",
        "Upper Case Identifiers",
        "User",
        "Verbosity"
      };
      keyList = new ReadOnlyCollection<string>(names);
    }
    return keyList;
  }
}

/// <summary>
/// Keywords are tested one by one with the case-insensitive comparer, and &amp;&amp; means
/// base.Remove runs only for the keyword that matched. The field is reset only when the base really
/// held that entry. Example: after Port = "5985", Remove("port") matches "Port", the base drops it,
/// port goes back to "22", and true is returned. A second call finds no base entry, matches nothing
/// else, and returns false. A null keyword compares unequal to every name. Each reset value must
/// equal the one Clear assigns.
/// </summary>
public override bool Remove(string keyword) {
  if (comparer.Compare(keyword, "ASP Net Impersonation") == 0 && base.Remove(keyword)) {
    aspNetImpersonation = false;
    return true;
  }
  if (comparer.Compare(keyword, "Auto Cache") == 0 && base.Remove(keyword)) {
    autoCache = false;
    return true;
  }
  if (comparer.Compare(keyword, "Cache Connection") == 0 && base.Remove(keyword)) {
    cacheConnection = "";
    return true;
  }
  if (comparer.Compare(keyword, "Cache Location") == 0 && base.Remove(keyword)) {
    cacheLocation = "";
    return true;
  }
  if (comparer.Compare(keyword, "Cache Metadata") == 0 && base.Remove(keyword)) {
    cacheMetadata = false;
    return true;
  }
  if (comparer.Compare(keyword, "Execute Query") == 0 && base.Remove(keyword)) {
    executeQuery = false;
    return true;
  }
  if (comparer.Compare(keyword, "Firewall Auto Detect") == 0 && base.Remove(keyword)) {
    firewallAutoDetect = "true";
    return true;
  }
  if (comparer.Compare(keyword, "Firewall Host") == 0 && base.Remove(keyword)) {
    firewallHost = "";
    return true;
  }
  if (comparer.Compare(keyword, "Fire Wall Password") == 0 && base.Remove(keyword)) {
    firewallPassword = "";
    return true;
  }
  if (comparer.Compare(keyword, "Firewall Port") == 0 && base.Remove(keyword)) {
    firewallPort = "";
    return true;
  }
  if (comparer.Compare(keyword, "Firewall Type") == 0 && base.Remove(keyword)) {
    firewallType = "None";
    return true;
  }
  if (comparer.Compare(keyword, "Fire Wall User") == 0 && base.Remove(keyword)) {
    firewallUser = "";
    return true;
  }
  if (comparer.Compare(keyword, "Host") == 0 && base.Remove(keyword)) {
    host = "localhost";
    return true;
  }
  if (comparer.Compare(keyword, "Include Dual Table") == 0 && base.Remove(keyword)) {
    includeDualTable = false;
    return true;
  }
  if (comparer.Compare(keyword, "Limit Key Size") == 0 && base.Remove(keyword)) {
    limitKeySize = "255";
    return true;
  }
  if (comparer.Compare(keyword, "Location") == 0 && base.Remove(keyword)) {
    location = "";
    return true;
  }
  if (comparer.Compare(keyword, "Logfile") == 0 && base.Remove(keyword)) {
    logFile = "";
    return true;
  }
  if (comparer.Compare(keyword, "Map To Int") == 0 && base.Remove(keyword)) {
    mapToInt = false;
    return true;
  }
  if (comparer.Compare(keyword, "Map To Long Varchar") == 0 && base.Remove(keyword)) {
    mapToLongVarchar = "-1";
    return true;
  }
  if (comparer.Compare(keyword, "Map To WVarchar") == 0 && base.Remove(keyword)) {
    mapToWVarchar = true;
    return true;
  }
  if (comparer.Compare(keyword, "Maximum Column Size") == 0 && base.Remove(keyword)) {
    maximumColumnSize = "16000";
    return true;
  }
  if (comparer.Compare(keyword, "Max Log File Size") == 0 && base.Remove(keyword)) {
    maxLogFileSize = "";
    return true;
  }
  if (comparer.Compare(keyword, "Offline") == 0 && base.Remove(keyword)) {
    offline = false;
    return true;
  }
  if (comparer.Compare(keyword, "Other") == 0 && base.Remove(keyword)) {
    other = "";
    return true;
  }
  if (comparer.Compare(keyword, "Password") == 0 && base.Remove(keyword)) {
    password = "";
    return true;
  }
  if (comparer.Compare(keyword, "Port") == 0 && base.Remove(keyword)) {
    port = "22";
    return true;
  }
  if (comparer.Compare(keyword, "Protocol") == 0 && base.Remove(keyword)) {
    protocol = "None";
    return true;
  }
  if (comparer.Compare(keyword, "Pseudo Columns") == 0 && base.Remove(keyword)) {
    pseudoColumns = "";
    return true;
  }
  if (comparer.Compare(keyword, "Query Cache") == 0 && base.Remove(keyword)) {
    queryCache = "";
    return true;
  }
  if (comparer.Compare(keyword, "Readonly") == 0 && base.Remove(keyword)) {
    isReadonly = false;
    return true;
  }
  if (comparer.Compare(keyword, "RTK") == 0 && base.Remove(keyword)) {
    runtimeKey = "";
    return true;
  }
  if (comparer.Compare(keyword, "Script Location") == 0 && base.Remove(keyword)) {
    scriptLocation = "%PUBLIC%\\Documents\\EvdeFen PowerShell Scripts";
    return true;
  }
  if (comparer.Compare(keyword, "SSH Accept Server Key") == 0 && base.Remove(keyword)) {
    sshAcceptServerKey = "ANY";
    return true;
  }
  if (comparer.Compare(keyword, "SSH Auth Mode") == 0 && base.Remove(keyword)) {
    sshAuthMode = "password";
    return true;
  }
  if (comparer.Compare(keyword, "SSH Cert Store") == 0 && base.Remove(keyword)) {
    sshCertStore = "";
    return true;
  }
  if (comparer.Compare(keyword, "SSH Cert Store Password") == 0 && base.Remove(keyword)) {
    sshCertStorePassword = "";
    return true;
  }
  if (comparer.Compare(keyword, "SSH Cert Store Type") == 0 && base.Remove(keyword)) {
    sshCertStoreType = "User";
    return true;
  }
  if (comparer.Compare(keyword, "SSH Cert Subject") == 0 && base.Remove(keyword)) {
    sshCertSubject = "";
    return true;
  }
  if (comparer.Compare(keyword, "SSH Compression Algorithms") == 0 && base.Remove(keyword)) {
    sshCompressionAlgorithms = "zlib,none";
    return true;
  }
  if (comparer.Compare(keyword, "Tables") == 0 && base.Remove(keyword)) {
    tables = "";
    return true;
  }
  if (comparer.Compare(keyword, "Timeout") == 0 && base.Remove(keyword)) {
    timeout = "15";
    return true;
  }
  if (comparer.Compare(keyword, "Upper Case Identifiers") == 0 && base.Remove(keyword)) {
    upperCaseIdentifiers = false;
    return true;
  }
  if (comparer.Compare(keyword, "User") == 0 && base.Remove(keyword)) {
    user = "";
    return true;
  }
  if (comparer.Compare(keyword, "Verbosity") == 0 && base.Remove(keyword)) {
    verbosity = "1";
    return true;
  }
  // Reached when no keyword matched or the matching entry was not in the base; in both cases
  // nothing has changed.
  return false;
}

/// <summary>
/// Builds the exception but does not throw it; the indexer throws it, so the stack trace starts at
/// the indexer. The template and a one-element array holding the keyword are passed to
/// MessageFormatter.u, and its result becomes the ArgumentException message.
/// </summary>
Exception CreateKeywordException(string keyword) {
  string format = "Keyword not supported: '{0}'";
  Exception error;
  object[] args = new object[1];
  args[0] = keyword;
  error = new ArgumentException(MessageFormatter.u(format, args));
  return error;
}

/// <summary>
/// base[keyword] calls the base indexer directly, so this write skips the overridden indexer and
/// SetValue. Convert.ToString turns a bool into "True" or "False" and null into an empty string, so
/// the base never receives a null value from here.
/// </summary>
void SetBaseValue(string keyword, object value) {
  base[keyword] = Convert.ToString(value);
}

/// <summary>
/// Created on demand and shared between calls until Clear sets it back to null.
/// </summary>
Dictionary<string, string> cachedDictionary;
/// <summary>
/// Returns the same instance on every call until Clear nulls the field; the first call after that
/// creates a new empty dictionary.
/// </summary>
internal Dictionary<string, string> GetCachedDictionary() {
  bool exists = !(cachedDictionary == null);
  if (!exists) {
    cachedDictionary = new Dictionary<string, string>();
  }
  return cachedDictionary;
}

/// <summary>
/// Filled once on first use and never reset, not even by Clear.
/// </summary>
List<string> undocumentedProperties;
/// <summary>
/// On the first call this starts from the default list, then reads "UndocumentedProperties" through
/// ConfigurationReader.o.f. If the result is non-empty, it passes it to StringUtil.G with true and
/// ",", and adds each returned name lowercased with all whitespace removed. Names are added without
/// a duplicate check, so a configured name already among the defaults appears twice. Later calls
/// return the cached list without reading configuration again.
/// </summary>
private List<string> GetUndocumentedProperties() {
  bool loaded = !(undocumentedProperties == null);
  if (!loaded) {
    undocumentedProperties = GetDefaultUndocumentedProperties();
    string configured = ConfigurationReader.o.f("UndocumentedProperties");
    bool empty = string.IsNullOrEmpty(configured);
    if (!empty) {
      string[] names = StringUtil.G(configured, true, ",");
      foreach (string name in names) {
        // \s+ removes every run of whitespace, not only leading or trailing runs. Example: "Max
        // Log Size" becomes "maxlogsize", the same form the default entries use.
        string normalized = Regex.Replace(name.ToLower(), @"\s+", string.Empty);
        undocumentedProperties.Add(normalized);
      }
    }
  }

  return undocumentedProperties;
}

/// <summary>
/// Builds a new list on each call, so the Add calls in GetUndocumentedProperties never change the
/// defaults seen later. Every entry is already lowercase with no spaces, matching the normalization
/// applied to configured names.
/// </summary>
private static List<string> GetDefaultUndocumentedProperties() {
  return new List<string> {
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
  };
}
 }
}
