/*
 * Builds and parses connection strings for the Oracle Sales Cloud provider. Each setting is kept
 * twice: once in a typed backing field, and once it is assigned, as a string in the base
 * DbConnectionStringBuilder dictionary under its spaced display name. Parsing runs from the
 * ConnectionString setter to the base setter, then through the overridden indexer to TrySetValue,
 * which calls the matching property setter and then SetValue. Output runs the other way: the
 * ConnectionString getter walks Keys, keeps the names that have a base entry and reads their typed
 * values. Keys outside the 32 documented ones are accepted only if they are listed as
 * undocumented.
 */
namespace SelneVio.OracleSalesCloud {
   using System;
   using System.ComponentModel;
   using System.Data.Common;
   using System.IO;
   using System.Text.RegularExpressions;

   using System.Globalization;
   using System.Collections;
   using System.Collections.Generic;
   using System.Collections.ObjectModel;

  /// <summary>
  /// Each property's DisplayName must equal the keyword it passes to SetValue, its entry in Keys
  /// and the name tested in Remove, because those use the spaced name as the dictionary key.
  /// TryGetValue and TrySetValue use the same name with the spaces stripped. Each DefaultValue
  /// attribute repeats the value that Clear and Remove assign, so changing a default means changing
  /// it in all three places.
  /// </summary>
  [DefaultProperty("HostURL")]
  [TypeConverter(typeof(SelneVio.OracleSalesCloud.OracleSalesCloudConnectionStringBuilderPropertySorter))]
  public class OracleSalesCloudConnectionStringBuilder : DbConnectionStringBuilder {
        #region Private Members

        /// <summary>
        /// Typed backing fields for the 32 documented settings. The getters read only these fields,
        /// so each one always holds a value, the Clear default if nothing was assigned, whether or
        /// not the base dictionary has an entry for it.
        /// </summary>
        private bool _AutoCache;
        private string _CacheConnection;
        private string _CacheLocation;
        private bool _CacheMetadata;
        private string _CacheProvider;
        private string _FirewallPassword;
        private string _FirewallPort;
        private string _FirewallServer;
        private string _FirewallType;
        private string _FirewallUser;
        private string _HostURL;
        private string _Location;
        private string _Logfile;
        private string _MaxLogFileSize;
        private bool _Offline;
        private string _Other;
        private string _Password;
        private string _ProxyAuthScheme;
        private bool _ProxyAutoDetect;
        private string _ProxyPassword;
        private string _ProxyPort;
        private string _ProxyServer;
        private string _ProxySSLType;
        private string _ProxyUser;
        private string _QueryCache;
        private bool _Readonly;
        private string _SSLServerCert;
        private bool _SupportEnhancedSQL;
        private string _Tables;
        private string _Timeout;
        private string _Username;
        private string _Verbosity;
        /// <summary>
        /// Holds values for keys that match no documented property but appear in
        /// ProviderUndocumentedPropertyList, keyed by the lowercase, space-free name.
        /// UndocumentedProperties creates it on first use and Clear drops it again.
        /// </summary>
        private Dictionary<string,string> _undocumentedProperties;
        /// <summary>
        /// Cached result of ProviderUndocumentedPropertyList, built once per instance and not reset
        /// by Clear.
        /// </summary>
        private List<string> _providerUndocumentedPropertyList;
        #endregion

        /// <summary>
        /// Passes an empty string to the string constructor, so a new builder starts with every
        /// default in place and an empty base dictionary.
        /// </summary>
        public OracleSalesCloudConnectionStringBuilder() : this("") {}

        #region Keywords
        /// <summary>
        /// Built lazily by the Keys getter and reused afterwards; its order fixes the order of the
        /// pairs that the ConnectionString getter writes out.
        /// </summary>
        private ReadOnlyCollection<string> _validKeyWords = null;
        /// <summary>
        /// Case-insensitive ordinal comparer used for every keyword match, so "HOST URL" and "Host
        /// URL" are treated alike.
        /// </summary>
        private StringComparer _comparer = System.StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// Clear runs first to seed every field with its default, and only then is the string
        /// applied, so settings absent from connString keep those defaults.
        /// </summary>
        public OracleSalesCloudConnectionStringBuilder(string connString) {
          Clear();
          ConnectionString = connString;
        }

        /// <summary>
        /// Declared without override, so it hides the base property instead of replacing it: code
        /// that holds the object as a DbConnectionStringBuilder reaches the base getter and setter,
        /// not these.
        /// </summary>
        public string ConnectionString {
          get {
            // Walks Keys in their fixed order and lowercases each display name, so "Proxy Port"
            // becomes "proxy port". A name is written out only when ShouldSerialize reports a base
            // entry for it, so settings never assigned since the last Clear are left out.
            // Undocumented properties are not part of Keys and are never written here.
            XmlDataProvider.ConnectionStringComposer connStringWriter = new XmlDataProvider.ConnectionStringComposer();
            foreach(string keyword in Keys) {
              string lower = keyword.ToLowerInvariant();
              object value;
              // TryGetValue succeeds for every documented keyword once whitespace is removed,
              // whether it was set or not, so the ShouldSerialize test is what filters out
              // unassigned settings. The value is read through the indexer as the typed field and
              // formatted with the invariant culture, so a bool becomes "True" or "False" on any
              // machine.
              if(ShouldSerialize(lower) && TryGetValue(lower, out value)) {
                connStringWriter.Append(lower, this[lower] == null ? null : Convert.ToString(this[lower], System.Globalization.CultureInfo.InvariantCulture));
              }
            }

            return connStringWriter.GetConnectionString();
          }
          set {
            // A null or empty string goes straight to the base setter without being parsed here.
            if(string.IsNullOrEmpty(value)) {
              base.ConnectionString = value;
              return;
            }

            // Reads the input one pair at a time until GetNextPair returns null and re-emits each
            // pair through the composer, so the base setter only ever receives text that
            // ConnectionStringComposer produced. Keys pass through as written and are matched
            // later, in TrySetValue.
            XmlDataProvider.ConnectionStringReader parser = new XmlDataProvider.ConnectionStringReader(value);
            XmlDataProvider.ConnectionStringComposer connStringWriter = new XmlDataProvider.ConnectionStringComposer();
            for(XmlDataProvider.ConnectionStringPair parameter = parser.GetNextPair(); parameter != null; parameter = parser.GetNextPair()) {
              connStringWriter.Append(parameter.Left, parameter.Right);
            }

            // The base setter clears the builder and assigns each parsed pair through the
            // overridden indexer, so every key reaches TrySetValue. A key that is neither
            // documented nor in ProviderUndocumentedPropertyList makes the indexer throw the
            // ArgumentException built by InvalidKeyword.
            base.ConnectionString = connStringWriter.GetConnectionString();
          }
        }
        #endregion

        #region Properties

        [Category("Caching")]
        [Description("The AutoCache property controls the automatic caching of data.")]
        [DefaultValue(false)]
        [DisplayName("Auto Cache")]
        [RefreshProperties(RefreshProperties.All)]
        public bool AutoCache {
          get {
            return _AutoCache;
          }
          // Like every property setter in this class, it first updates the backing field and then
          // mirrors the value into the base dictionary through SetValue, which is what makes the
          // ConnectionString getter write it out. The bool is stored there as its Convert.ToString
          // form, for example "True".
          set {
            _AutoCache = value;
            SetValue("Auto Cache", value);
          }
        }

        [Category("Caching")]
        [DisplayName("Cache Connection")]
        [DefaultValue("")]
        [Description("The connection string for the cache database.")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheConnection {
          get {
            return _CacheConnection;
          }
          set {
            _CacheConnection = value;
            SetValue("Cache Connection", value);
          }
        }

        [Description("Specifies the path to the cache when caching to a file.")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        [DisplayName("Cache Location")]
        [DefaultValue("")]
        public string CacheLocation {
          get {
            return _CacheLocation;
          }
          set {
            _CacheLocation = value;
            SetValue("Cache Location", value);
          }
        }

        [Category("Caching")]
        [DisplayName("Cache Metadata")]
        [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        public bool CacheMetadata {
          get {
            return _CacheMetadata;
          }
          set {
            _CacheMetadata = value;
            SetValue("Cache Metadata", value);
          }
        }

        [DisplayName("Cache Provider")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        [DefaultValue("")]
        [Description("The name of the provider to be used to cache data.")]
        public string CacheProvider {
          get {
            return _CacheProvider;
          }
          set {
            _CacheProvider = value;
            SetValue("Cache Provider", value);
          }
        }

        /// <summary>
        /// PasswordPropertyText changes only how a designer shows the value. The plain text is
        /// still kept in the field and the base dictionary, and the ConnectionString getter writes
        /// it out once it is assigned.
        /// </summary>
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        [DisplayName("Firewall Password")]
        [Description("A password, if authentication is required to connect through a firewall.")]
        [Category("Firewall")]
        public string FirewallPassword {
          get {
            return _FirewallPassword;
          }
          set {
            _FirewallPassword = value;
            SetValue("Firewall Password", value);
          }
        }

        [DisplayName("Firewall Port")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Firewall")]
        [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
        [DefaultValue("")]
        public string FirewallPort {
          get {
            return _FirewallPort;
          }
          set {
            _FirewallPort = value;
            SetValue("Firewall Port", value);
          }
        }

        [DefaultValue("")]
        [Category("Firewall")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Firewall Server")]
        [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
        public string FirewallServer {
          get {
            return _FirewallServer;
          }
          set {
            _FirewallServer = value;
            SetValue("Firewall Server", value);
          }
        }

        /// <summary>
        /// CandidateValue lists the choices offered with the TypeConverter, but the setter stores
        /// any string exactly as given; Clear and Remove set it back to "NONE".
        /// </summary>
        [Description("The type of firewall to connect through.")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(SelneVio.OracleSalesCloud.OracleSalesCloudConnectionStringBuilderConverter))]
        [Category("Firewall")]
        [DefaultValue("NONE")]
        [DisplayName("Firewall Type")]
        [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
        public string FirewallType {
          get {
            return _FirewallType;
          }
          set {
            _FirewallType = value;
            SetValue("Firewall Type", value);
          }
        }

        [Category("Firewall")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The user name to authenticate with the firewall.")]
        [DisplayName("Firewall User")]
        [DefaultValue("")]
        public string FirewallUser {
          get {
            return _FirewallUser;
          }
          set {
            _FirewallUser = value;
            SetValue("Firewall User", value);
          }
        }

        [Description("The URL to the Oracle Sales Cloud server used for logging in.")]
        [DisplayName("Host URL")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Authentication")]
        [MyBrowsable]
        [DefaultValue("")]
        public string HostURL {
          get {
            return _HostURL;
          }
          set {
            _HostURL = value;
            SetValue("Host URL", value);
          }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(SelneVio.OracleSalesCloud.FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayName("Location")]
        [DefaultValue("")]
        [Category("Schema")]
        [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
        public string Location {
          get {
            return _Location;
          }
          set {
            _Location = value;
            SetValue("Location", value);
          }
        }

        [Category("Logging")]
        [DisplayName("Logfile")]
        [Editor(typeof(SelneVio.OracleSalesCloud.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("A path to the log file.")]
        public string Logfile {
          get {
            return _Logfile;
          }
          set {
            _Logfile = value;
            SetValue("Logfile", value);
          }
        }

        /// <summary>
        /// Kept as raw text such as "10MB"; this class does no parsing and no unit check on it.
        /// </summary>
        [DisplayName("Max Log File Size")]
        [Category("Logging")]
        [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
        [DefaultValue("")]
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

        [DisplayName("Offline")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Use offline mode to get the data from the cache instead of the live source.")]
        [Category("Caching")]
        [DefaultValue(false)]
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
        /// Kept as a single string value; the builder does not split it into further pairs.
        /// </summary>
        [DisplayName("Other")]
        [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
        [DefaultValue("")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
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
        /// Stored as plain text in the field and the base dictionary, like FirewallPassword; the
        /// attribute only masks it in a designer.
        /// </summary>
        [DisplayName("Password")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable]
        [Category("Authentication")]
        [PasswordPropertyText(true)]
        [DefaultValue("")]
        [Description("The password of the Oracle Sales Cloud account used to authenticate to the Oracle Sales Cloud server.")]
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
        /// Any string is accepted, whether or not it is one of the candidate values; Clear and
        /// Remove restore "BASIC".
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(SelneVio.OracleSalesCloud.OracleSalesCloudConnectionStringBuilderConverter))]
        [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        [Category("Proxy")]
        [DisplayName("Proxy Auth Scheme")]
        [DefaultValue("BASIC")]
        [Description("The proxy server authorization scheme (default: BASIC).")]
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
        /// One of only two settings whose default is true, the other being SupportEnhancedSQL, so
        /// after Clear or Remove it reads as True, not False.
        /// </summary>
        [Category("Proxy")]
        [DisplayName("Proxy Auto Detect")]
        [DefaultValue(true)]
        [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
        [RefreshProperties(RefreshProperties.All)]
        public bool ProxyAutoDetect {
          get {
            return _ProxyAutoDetect;
          }
          set {
            _ProxyAutoDetect = value;
            SetValue("Proxy Auto Detect", value);
          }
        }

        [Category("Proxy")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Proxy Password")]
        [PasswordPropertyText(true)]
        [DefaultValue("")]
        [Description("A password, if authenticating with a proxy server.")]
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
        /// Held as a string, not a number: the default is "80", and the setter accepts any text,
        /// including text that is not numeric.
        /// </summary>
        [DefaultValue("80")]
        [Category("Proxy")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Proxy Port")]
        [Description("The TCP port for the proxy ProxyServer (default: 80).")]
        public string ProxyPort {
          get {
            return _ProxyPort;
          }
          set {
            _ProxyPort = value;
            SetValue("Proxy Port", value);
          }
        }

        [Category("Proxy")]
        [DisplayName("Proxy Server")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
        public string ProxyServer {
          get {
            return _ProxyServer;
          }
          set {
            _ProxyServer = value;
            SetValue("Proxy Server", value);
          }
        }

        [Category("Proxy")]
        [TypeConverter(typeof(SelneVio.OracleSalesCloud.OracleSalesCloudConnectionStringBuilderConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Proxy SSL Type")]
        [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
        [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
        [DefaultValue("AUTO")]
        public string ProxySSLType {
          get {
            return _ProxySSLType;
          }
          set {
            _ProxySSLType = value;
            SetValue("Proxy SSL Type", value);
          }
        }

        [Description("A user name, if authentication is to be used for the proxy.")]
        [Category("Proxy")]
        [DefaultValue("")]
        [DisplayName("Proxy User")]
        [RefreshProperties(RefreshProperties.All)]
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
        /// Held as text and empty by default; this class neither converts nor range-checks the
        /// number of seconds.
        /// </summary>
        [DisplayName("Query Cache")]
        [Category("Caching")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
        public string QueryCache {
          get {
            return _QueryCache;
          }
          set {
            _QueryCache = value;
            SetValue("Query Cache", value);
          }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Description("You can use this property to enforce read-only access to Oracle Sales Cloud from the provider.")]
        [Category("")]
        [DisplayName("Readonly")]
        [DefaultValue(false)]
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
        /// Stored exactly as given, including multi-line text; MultilineStringEditor only affects
        /// editing in a designer.
        /// </summary>
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("SSL Server Cert")]
        [Category("")]
        [DefaultValue("")]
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
        /// Defaults to true, so Clear and Remove restore true; like the other settings, it is
        /// written to the connection string only after it has been assigned, whatever the value.
        /// </summary>
        [DefaultValue(true)]
        [Category("")]
        [DisplayName("Support Enhanced SQL")]
        [Description("If set to true, the provider will cache the entire table in memory and issue the current query against the memory cache. Allows queries with aggregate functions that are otherwise unsupported. The entire memory cache is discarded after the query is executed, unlike QueryCache.")]
        [RefreshProperties(RefreshProperties.All)]
        public bool SupportEnhancedSQL {
          get {
            return _SupportEnhancedSQL;
          }
          set {
            _SupportEnhancedSQL = value;
            SetValue("Support Enhanced SQL", value);
          }
        }

        /// <summary>
        /// Held as one comma-separated string; the names are not split or checked here.
        /// </summary>
        [DisplayName("Tables")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Category("Schema")]
        [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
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
        /// Held as text with a default of "60"; TrySetValue converts any assigned value with
        /// Convert.ToString, so an int 30 ends up as "30".
        /// </summary>
        [Category("")]
        [DisplayName("Timeout")]
        [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("60")]
        public string Timeout {
          get {
            return _Timeout;
          }
          set {
            _Timeout = value;
            SetValue("Timeout", value);
          }
        }

        [DisplayName("Username")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable]
        [Description("The username of the Oracle Sales Cloud account used to authenticate to the server.")]
        [Category("Authentication")]
        [DefaultValue("")]
        public string Username {
          get {
            return _Username;
          }
          set {
            _Username = value;
            SetValue("Username", value);
          }
        }

        /// <summary>
        /// Held as text with a default of "1"; the level is not checked against any range here.
        /// </summary>
        [Category("Logging")]
        [DefaultValue("1")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Verbosity")]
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

        #endregion
        #region Properties Code
        /// <summary>
        /// The getter resolves the name through TryGetValue, so it accepts names with or without
        /// spaces ("ProxyPort" or "Proxy Port") and returns the typed value, a boxed bool for the
        /// bool settings. Undocumented properties are checked only on the setter side, so reading
        /// one here throws even after it was assigned.
        /// </summary>
        public override object this[string key] {
          get {
            object value = null;
            if(TryGetValue(key, out value)) {
              return value;
            }

            throw InvalidKeyword(key);
          }
          // TrySetValue converts the value and routes it to the matching property or to
          // UndocumentedProperties; a false result means the key matched neither, and the setter
          // throws.
          set {
            if(!TrySetValue(key, value)) {
              throw InvalidKeyword(key);
            }
          }
        }
        /// <summary>
        /// base.Clear empties the dictionary first, and the fields are then written directly
        /// instead of through the properties. No SetValue runs, the base dictionary stays empty,
        /// and so the defaults stay out of the ConnectionString getter until a caller assigns them.
        /// These defaults must match the DefaultValue attributes and the values Remove restores.
        /// </summary>
        public override void Clear() {
          base.Clear();
          _AutoCache = false;
          _CacheConnection = "";
          _CacheLocation = "";
          _CacheMetadata = false;
          _CacheProvider = "";
          _FirewallPassword = "";
          _FirewallPort = "";
          _FirewallServer = "";
          _FirewallType = "NONE";
          _FirewallUser = "";
          _HostURL = "";
          _Location = "";
          _Logfile = "";
          _MaxLogFileSize = "";
          _Offline = false;
          _Other = "";
          _Password = "";
          _ProxyAuthScheme = "BASIC";
          _ProxyAutoDetect = true;
          _ProxyPassword = "";
          _ProxyPort = "80";
          _ProxyServer = "";
          _ProxySSLType = "AUTO";
          _ProxyUser = "";
          _QueryCache = "";
          _Readonly = false;
          _SSLServerCert = "";
          _SupportEnhancedSQL = true;
          _Tables = "";
          _Timeout = "60";
          _Username = "";
          _Verbosity = "1";
          _undocumentedProperties = null;
        }

        /// <summary>
        /// Returns all 32 display names whether or not they have been assigned, so it describes the
        /// supported keywords, not the stored entries. The list is built on first access and cached
        /// in _validKeyWords.
        /// </summary>
        public override ICollection Keys {
          get {
            if(_validKeyWords == null) {
              List<string> keywords = new List<string>();
              keywords.Add("Auto Cache");
              keywords.Add("Cache Connection");
              keywords.Add("Cache Location");
              keywords.Add("Cache Metadata");
              keywords.Add("Cache Provider");
              keywords.Add("Firewall Password");
              keywords.Add("Firewall Port");
              keywords.Add("Firewall Server");
              keywords.Add("Firewall Type");
              keywords.Add("Firewall User");
              keywords.Add("Host URL");
              keywords.Add("Location");
              keywords.Add("Logfile");
              keywords.Add("Max Log File Size");
              keywords.Add("Offline");
              keywords.Add("Other");
              keywords.Add("Password");
              keywords.Add("Proxy Auth Scheme");
              keywords.Add("Proxy Auto Detect");
              keywords.Add("Proxy Password");
              keywords.Add("Proxy Port");
              keywords.Add("Proxy Server");
              keywords.Add("Proxy SSL Type");
              keywords.Add("Proxy User");
              keywords.Add("Query Cache");
              keywords.Add("Readonly");
              keywords.Add("SSL Server Cert");
              keywords.Add("Support Enhanced SQL");
              keywords.Add("Tables");
              keywords.Add("Timeout");
              keywords.Add("Username");
              keywords.Add("Verbosity");
              _validKeyWords = new ReadOnlyCollection<string>(keywords.ToArray());
            }
            return _validKeyWords;
          }
        }

        /// <summary>
        /// Each test compares key with the spaced display name using the case-insensitive comparer,
        /// so "proxy port" matches but "ProxyPort" does not, unlike TryGetValue and TrySetValue,
        /// which strip whitespace. A field is reset only when base.Remove actually removed an
        /// entry. For example, after ProxyPort = "8080", Remove("Proxy Port") drops the entry, sets
        /// _ProxyPort back to "80" and returns true; a second call returns false and changes
        /// nothing.
        /// </summary>
        public override bool Remove(string key) {
          if(_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
            _AutoCache = false;
            return true;
          }
          if(_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
            _CacheConnection = "";
            return true;
          }
          if(_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
            _CacheLocation = "";
            return true;
          }
          if(_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) {
            _CacheMetadata = false;
            return true;
          }
          if(_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key)) {
            _CacheProvider = "";
            return true;
          }
          if(_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) {
            _FirewallPassword = "";
            return true;
          }
          if(_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) {
            _FirewallPort = "";
            return true;
          }
          if(_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) {
            _FirewallServer = "";
            return true;
          }
          if(_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) {
            _FirewallType = "NONE";
            return true;
          }
          if(_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) {
            _FirewallUser = "";
            return true;
          }
          if(_comparer.Compare(key, "Host URL") == 0 && base.Remove(key)) {
            _HostURL = "";
            return true;
          }
          if(_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
            _Location = "";
            return true;
          }
          if(_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
            _Logfile = "";
            return true;
          }
          if(_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
            _MaxLogFileSize = "";
            return true;
          }
          if(_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) {
            _Offline = false;
            return true;
          }
          if(_comparer.Compare(key, "Other") == 0 && base.Remove(key)) {
            _Other = "";
            return true;
          }
          if(_comparer.Compare(key, "Password") == 0 && base.Remove(key)) {
            _Password = "";
            return true;
          }
          if(_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) {
            _ProxyAuthScheme = "BASIC";
            return true;
          }
          if(_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) {
            _ProxyAutoDetect = true;
            return true;
          }
          if(_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) {
            _ProxyPassword = "";
            return true;
          }
          if(_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) {
            _ProxyPort = "80";
            return true;
          }
          if(_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) {
            _ProxyServer = "";
            return true;
          }
          if(_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) {
            _ProxySSLType = "AUTO";
            return true;
          }
          if(_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) {
            _ProxyUser = "";
            return true;
          }
          if(_comparer.Compare(key, "Query Cache") == 0 && base.Remove(key)) {
            _QueryCache = "";
            return true;
          }
          if(_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) {
            _Readonly = false;
            return true;
          }
          if(_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key)) {
            _SSLServerCert = "";
            return true;
          }
          if(_comparer.Compare(key, "Support Enhanced SQL") == 0 && base.Remove(key)) {
            _SupportEnhancedSQL = true;
            return true;
          }
          if(_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
            _Tables = "";
            return true;
          }
          if(_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
            _Timeout = "60";
            return true;
          }
          if(_comparer.Compare(key, "Username") == 0 && base.Remove(key)) {
            _Username = "";
            return true;
          }
          if(_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
            _Verbosity = "1";
            return true;
          }
          // Reached for unknown names, for names written without their spaces, for documented keys
          // that have no base entry, and for undocumented properties, which this method does not
          // touch.
          return false;
        }
        /// <summary>
        /// Only builds the exception; the indexer getter and setter throw it.
        /// </summary>
        private Exception InvalidKeyword(string keyword) {
          return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[] { keyword }));
        }

        /// <summary>
        /// Writes the string form into the base dictionary under the display name, and this entry
        /// is what marks the setting for output in the ConnectionString getter. Convert.ToString
        /// here uses the current culture, but the getter re-reads the typed field with the
        /// invariant culture, so the emitted text does not depend on what is stored here. A null
        /// value is passed on as null, not as an empty string.
        /// </summary>
        private void SetValue(string key, object value) {
          base[key] = value == null ? null : Convert.ToString(value);
        }

        /// <summary>
        /// Removes all whitespace but does not lowercase, because the comparer ignores case, so
        /// "Host URL", "hosturl" and "HOSTURL" all return HostURL. It returns true for every
        /// documented keyword even if it was never assigned, yielding the field's default. For
        /// anything else, including keys kept in UndocumentedProperties, it returns false with
        /// value set to null.
        /// </summary>
        public override bool TryGetValue(string key, out object value) {
          key = Regex.Replace(key, @"\s+", String.Empty);
          value = null;
          if(_comparer.Compare(key, "autocache") == 0) {
            value = AutoCache;
            return true;
          }
          if(_comparer.Compare(key, "cacheconnection") == 0) {
            value = CacheConnection;
            return true;
          }
          if(_comparer.Compare(key, "cachelocation") == 0) {
            value = CacheLocation;
            return true;
          }
          if(_comparer.Compare(key, "cachemetadata") == 0) {
            value = CacheMetadata;
            return true;
          }
          if(_comparer.Compare(key, "cacheprovider") == 0) {
            value = CacheProvider;
            return true;
          }
          if(_comparer.Compare(key, "firewallpassword") == 0) {
            value = FirewallPassword;
            return true;
          }
          if(_comparer.Compare(key, "firewallport") == 0) {
            value = FirewallPort;
            return true;
          }
          if(_comparer.Compare(key, "firewallserver") == 0) {
            value = FirewallServer;
            return true;
          }
          if(_comparer.Compare(key, "firewalltype") == 0) {
            value = FirewallType;
            return true;
          }
          if(_comparer.Compare(key, "firewalluser") == 0) {
            value = FirewallUser;
            return true;
          }
          if(_comparer.Compare(key, "hosturl") == 0) {
            value = HostURL;
            return true;
          }
          if(_comparer.Compare(key, "location") == 0) {
            value = Location;
            return true;
          }
          if(_comparer.Compare(key, "logfile") == 0) {
            value = Logfile;
            return true;
          }
          if(_comparer.Compare(key, "maxlogfilesize") == 0) {
            value = MaxLogFileSize;
            return true;
          }
          if(_comparer.Compare(key, "offline") == 0) {
            value = Offline;
            return true;
          }
          if(_comparer.Compare(key, "other") == 0) {
            value = Other;
            return true;
          }
          if(_comparer.Compare(key, "password") == 0) {
            value = Password;
            return true;
          }
          if(_comparer.Compare(key, "proxyauthscheme") == 0) {
            value = ProxyAuthScheme;
            return true;
          }
          if(_comparer.Compare(key, "proxyautodetect") == 0) {
            value = ProxyAutoDetect;
            return true;
          }
          if(_comparer.Compare(key, "proxypassword") == 0) {
            value = ProxyPassword;
            return true;
          }
          if(_comparer.Compare(key, "proxyport") == 0) {
            value = ProxyPort;
            return true;
          }
          if(_comparer.Compare(key, "proxyserver") == 0) {
            value = ProxyServer;
            return true;
          }
          if(_comparer.Compare(key, "proxyssltype") == 0) {
            value = ProxySSLType;
            return true;
          }
          if(_comparer.Compare(key, "proxyuser") == 0) {
            value = ProxyUser;
            return true;
          }
          if(_comparer.Compare(key, "querycache") == 0) {
            value = QueryCache;
            return true;
          }
          if(_comparer.Compare(key, "readonly") == 0) {
            value = Readonly;
            return true;
          }
          if(_comparer.Compare(key, "sslservercert") == 0) {
            value = SSLServerCert;
            return true;
          }
          if(_comparer.Compare(key, "supportenhancedsql") == 0) {
            value = SupportEnhancedSQL;
            return true;
          }
          if(_comparer.Compare(key, "tables") == 0) {
            value = Tables;
            return true;
          }
          if(_comparer.Compare(key, "timeout") == 0) {
            value = Timeout;
            return true;
          }
          if(_comparer.Compare(key, "username") == 0) {
            value = Username;
            return true;
          }
          if(_comparer.Compare(key, "verbosity") == 0) {
            value = Verbosity;
            return true;
          }
        return false;
        }
        /// <summary>
        /// Gets the collection of undocumented properties.
        /// </summary>
        /// <value>The collection of undocumented properties.</value>
        internal Dictionary<string,string> UndocumentedProperties {
          // Creates the dictionary on first access, so callers never get null, even after Clear
          // has reset the field.
          get {
            if(_undocumentedProperties == null) {
              _undocumentedProperties = new Dictionary<string, string>();
            }

            return _undocumentedProperties;
          }
        }

        /// <summary>
        /// Load undocumented properties from the provider.
        /// </summary>
        /// <value>The default list of undocumented properties.</value>
        private List<string> ProviderUndocumentedPropertyList {
          // Built once per instance. It starts from the default list, then appends each entry of
          // the provider's comma-separated "UndocumentedProperties" setting, lowercased and with
          // whitespace removed. That is the form TrySetValue gives its key, so a configured "Cache
          // Options" matches an assigned "CacheOptions". Entries are appended without a duplicate
          // check, and Contains works the same with duplicates.
          get {
            if(_providerUndocumentedPropertyList == null) {
              _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();

              string properties = App.Items.ProviderSettings.p.U("UndocumentedProperties");
              // If no value is configured, only the default list is used.
              if(!String.IsNullOrEmpty(properties)) {
                string[] undocumentedProperties = App.Items.AttributeHelper.A(properties, true, ",");
                for(int i = 0; i < undocumentedProperties.Length; i++) {
                  string undocumentedProperty = undocumentedProperties[i];
                  string propertyName = Regex.Replace(undocumentedProperty.ToLower(), @"\s+", String.Empty);
                  _providerUndocumentedPropertyList.Add(propertyName);
                }
              }
            }

            return _providerUndocumentedPropertyList;
          }
        }

        /// <summary>
        /// Gets the default undocumented property list.
        /// </summary>
        /// <value>The default list of undocumented properties.</value>
        private static List<string> GetDefaultUndocumentedPropertyList() {
          // Returns a new list on each call, so additions made by ProviderUndocumentedPropertyList
          // change only the calling instance's copy. Every entry is already lowercase and
          // space-free, the form TrySetValue compares against.
          return new List<string>(new string[] {
  "allowreadonlycolumnsinupdate",
  "cachecommandtimeout",
  "cachetransactionsize",
  "cacheoptions",
  "checkpromptmode",
  "clientculture",
  "culture",
  "defaultcolumnsize",
  "enablemultiplesyncs",
  "executestoredprocforschema",
  "ignoretypes",
  "initiateoauth",
  "logfile",
  "maxlogsize",
  "maxprecision",
  "oauthsettingslocation",
  "preloaddatalocation",
  "replaceinvaliddateswithnull",
  "replicateignoredeletederrors",
  "replicateinterval",
  "replicatestartdate",
  "schemacacheduration",
  "supportaccesslinkedmode",
  "timeout",
  "verbosity",
          });
        }

        /// <summary>
        /// Sets the value associated with the specified keyword.
        /// </summary>
        /// <remarks>This method does not perform validation</remarks>
        /// <param name="key">Keyword to set in the connection-string</param>
        /// <param name="value">Value to assign to the key, this can be <c>null</c></param>
        private bool TrySetValue(string key, object value) {
          // Whitespace is removed and the key lowercased, so the undocumented check below matches
          // "CacheOptions" to "cacheoptions".
          key = Regex.Replace(key, @"\s+", String.Empty).ToLowerInvariant();
          // Documented keywords are tested before the undocumented list, so a name that appears in
          // both is routed to its typed property.
          if(_comparer.Compare(key, "autocache") == 0) {
            // Convert.ToBoolean accepts a bool, or a string "true" or "false" in any case, and
            // throws FormatException for other text such as "yes"; a null value gives false.
            AutoCache = Convert.ToBoolean(value);
            return true;
          }
          if(_comparer.Compare(key, "cacheconnection") == 0) {
            // Convert.ToString turns a null value into an empty string, so null never reaches the
            // string properties through this path; a number such as 8080 becomes "8080".
            CacheConnection = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "cachelocation") == 0) {
            CacheLocation = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "cachemetadata") == 0) {
            CacheMetadata = Convert.ToBoolean(value);
            return true;
          }
          if(_comparer.Compare(key, "cacheprovider") == 0) {
            CacheProvider = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "firewallpassword") == 0) {
            FirewallPassword = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "firewallport") == 0) {
            FirewallPort = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "firewallserver") == 0) {
            FirewallServer = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "firewalltype") == 0) {
            FirewallType = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "firewalluser") == 0) {
            FirewallUser = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "hosturl") == 0) {
            HostURL = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "location") == 0) {
            Location = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "logfile") == 0) {
            Logfile = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "maxlogfilesize") == 0) {
            MaxLogFileSize = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "offline") == 0) {
            Offline = Convert.ToBoolean(value);
            return true;
          }
          if(_comparer.Compare(key, "other") == 0) {
            Other = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "password") == 0) {
            Password = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "proxyauthscheme") == 0) {
            ProxyAuthScheme = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "proxyautodetect") == 0) {
            ProxyAutoDetect = Convert.ToBoolean(value);
            return true;
          }
          if(_comparer.Compare(key, "proxypassword") == 0) {
            ProxyPassword = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "proxyport") == 0) {
            ProxyPort = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "proxyserver") == 0) {
            ProxyServer = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "proxyssltype") == 0) {
            ProxySSLType = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "proxyuser") == 0) {
            ProxyUser = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "querycache") == 0) {
            QueryCache = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "readonly") == 0) {
            Readonly = Convert.ToBoolean(value);
            return true;
          }
          if(_comparer.Compare(key, "sslservercert") == 0) {
            SSLServerCert = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "supportenhancedsql") == 0) {
            SupportEnhancedSQL = Convert.ToBoolean(value);
            return true;
          }
          if(_comparer.Compare(key, "tables") == 0) {
            Tables = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "timeout") == 0) {
            Timeout = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "username") == 0) {
            Username = Convert.ToString(value);
            return true;
          }
          if(_comparer.Compare(key, "verbosity") == 0) {
            Verbosity = Convert.ToString(value);
            return true;
          }
          // Reached only when no documented keyword matched. The value is stored as a string under
          // the normalized key, replacing any earlier value; for example, "Cache Options" = 5
          // stores "5" under "cacheoptions".
          if(ProviderUndocumentedPropertyList.Contains(key)) {
            UndocumentedProperties[key] = Convert.ToString(value);
            return true;
          }
          // Unknown key; the indexer setter turns this into an ArgumentException.
          return false;
        }
        #endregion
        #region Nested Classes
        #endregion
    }
}
