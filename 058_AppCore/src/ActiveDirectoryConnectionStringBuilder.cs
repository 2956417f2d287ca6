/*
 * Holds the settings for an Active Directory data connection twice: as typed private fields and as
 * the key/value entries of a DbConnectionStringBuilder, so a connection string can be built from
 * properties or parsed back into them. Every property setter writes its private field and then
 * copies the value as a string into the base store under a spaced keyword such as "Auth
 * Mechanism", while every getter reads only the field. Clear, Remove and the DefaultValue
 * attributes carry the same defaults, so a reset keyword reads back as its declared default and
 * drops out of the ConnectionString text. Keys lists the 45 known keywords. The indexer routes
 * lookups through TryGetValue and _SetValue and throws ArgumentException for names they reject.
 * Two lazily built caches hold extra property values and a list of accepted undocumented names.
 */
namespace App.Core {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Data.Common;
    using System.Drawing.Design;
    using System.Text.RegularExpressions;

    [TypeConverter(typeof(ConnectionStringBuilderConverter))]
    [DefaultProperty("User")]
    internal partial class ActiveDirectoryConnectionStringBuilder : DbConnectionStringBuilder {
        /// <summary>
        /// The parameterless form passes an empty string, which the chained constructor replaces
        /// with the default connection string through SetConnectionString, so the builder is not
        /// left empty.
        /// </summary>
        public ActiveDirectoryConnectionStringBuilder() : this("") {
        }

        /// <summary>
        /// Backing fields for the typed properties. They start null and get their defaults only
        /// when Clear runs, which the constructor does before any parsing. After construction no
        /// getter returns null unless a setter has been given null.
        /// </summary>
        private string _AuthMechanism;
        private bool _AutoCache;
        private string _BaseDN;
        private string _CacheConnection;
        private string _CacheLocation;
        private bool _CacheMetadata;
        private string _FWPassword;
        private string _FWPort;
        private string _FWServer;
        private string _FWType;
        private string _FWUser;
        private bool _FollowReferrals;
        private bool _IncludeDualTable;
        private string _LdapVersion;
        private string _LimitKeySize;
        private string _Location;
        private string _Logfile;
        private bool _MapToInt;
        private string _MapToLongVarchar;
        private bool _MapToWVarchar;
        private string _MaxColumnSize;
        private string _MaxLogFileSize;
        private bool m_Offline;
        private string _Other;
        private string _Password;
        private string _Port;
        private string _ProxyAuthScheme;
        private bool _ProxyAutoDetect;
        private string _ProxyPassword;
        private string _ProxyPort;
        private string _ProxyServer;
        private string _ProxySSLType;
        private string _ProxyUser;
        private string _PseudoColumns;
        private string _QueryCache;
        private bool _ReadOnly;
        private string _RTK;
        private string _SearchScope;
        private string _Server;
        private string _SSLCert;
        private string _Tables;
        private string _Timeout;
        private bool _UpperCaseIdentifiers;
        private string _User;
        private string _Verbosity;
        /// <summary>
        /// Created on the first GetPropertyCache call and dropped by Clear, so values kept here
        /// last only until the next reset.
        /// </summary>
        private Dictionary<string, string> m_undocumentedProperties = null;
        /// <summary>
        /// Filled once by _undocumentedPropertyList. Unlike the dictionary above, Clear does not
        /// reset it, so it lasts for the life of the instance.
        /// </summary>
        private List<string> m_undocumentedPropertyList = null;
        /// <summary>
        /// An ordinal, case-insensitive comparer shared by all instances. Remove uses it, so "auth
        /// mechanism" and "AUTH MECHANISM" both match the "Auth Mechanism" branch.
        /// </summary>
        private static StringComparer InvariantCompareNoCase = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// Cached result of Keys. It is built on first read and never rebuilt, which is sound
        /// because the keyword list it copies is fixed.
        /// </summary>
        private ReadOnlyCollection<string> _keys = null;

        /// <summary>
        /// Clear has to run before parsing. It puts every typed field at its default, so keywords
        /// missing from the incoming string still read back as their defaults instead of null.
        /// </summary>
        public ActiveDirectoryConnectionStringBuilder(string connectionString) {
            Clear();
            SetConnectionString(connectionString);
        }

        /// <summary>
        /// Public way to load a string after construction. A null or empty argument is replaced by
        /// _defaultConnectionString(), so the result is never an empty builder.
        /// </summary>
        public void SetConnectionString(string connectionString) {
            if (string.IsNullOrEmpty(connectionString)) {
                ConnectionString = _defaultConnectionString();
            } else {
                // Assigning the base ConnectionString property reparses the text into key/value
                // pairs. A malformed string makes that assignment throw, and the exception comes
                // out of this method and out of the constructor.
                ConnectionString = connectionString;
            }
        }

        /// <summary>
        /// RefreshProperties.All tells a property grid to requery every property after this one
        /// changes. The default "SIMPLE" matches the values set in Clear and Remove, so a reset
        /// reads back as the declared default.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Authentication")]
        [DefaultValue("SIMPLE")]
        [Description("The authentication mechanism to be used when connecting to the Active Directory server.")]
        [DisplayName("Auth Mechanism")]
        [TypeConverter(typeof(ChoiceListConverter))]
        [AllowedValues("SIMPLE,DIGESTMD5,NEGOTIATE")]
        [AuthenticationSetting]
        public string AuthMechanism {
            get {
                return this._AuthMechanism;
            }
            // Writes the field first, then the base entry through Set. Both writes are needed: the
            // getter reads only the field, while ConnectionString is built only from base entries.
            // Every setter below repeats this two-step pattern.
            set {
                this._AuthMechanism = value;
                Set("Auth Mechanism", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        [DefaultValue(false)]
        [Description("The AutoCache property controls automatic caching of data.")]
        [DisplayName("Auto Cache")]
        public bool AutoCache {
            get {
                return this._AutoCache;
            }
            // Set stores the bool as text, so true is kept under "Auto Cache" as "True" and false
            // as "False". Remove deletes the entry instead of storing "False".
            set {
                this._AutoCache = value;
                Set("Auto Cache", value);
            }
        }

        /// <summary>
        /// The property is named BaseDn, but the base store keeps the value under "Base DN", the
        /// spelling that Keys lists and Remove matches.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Authentication")]
        [DefaultValue("")]
        [Description("The base portion of the distinguished name, used for limiting results to specific subtrees.")]
        [DisplayName("Base DN")]
        [AuthenticationSetting]
        public string BaseDn {
            get {
                return this._BaseDN;
            }
            set {
                this._BaseDN = value;
                Set("Base DN", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        [DefaultValue("")]
        [Description("The connection string for the cache database.")]
        [DisplayName("Cache Connection")]
        public string CacheConnection {
            get {
                return this._CacheConnection;
            }
            set {
                this._CacheConnection = value;
                Set("Cache Connection", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        [DefaultValue("")]
        [Description("Specifies the path to the cache when caching to a file.")]
        [DisplayName("Cache Location")]
        public string CacheLocation {
            get {
                return this._CacheLocation;
            }
            set {
                this._CacheLocation = value;
                Set("Cache Location", value);
            }
        }

        /// <summary>
        /// Only the flag is stored here. This class does not tie it to CacheConnection or
        /// CacheLocation; the three settings are held independently.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        [DefaultValue(false)]
        [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
        [DisplayName("Cache Metadata")]
        public bool CacheMetadata {
            get {
                return this._CacheMetadata;
            }
            set {
                this._CacheMetadata = value;
                Set("Cache Metadata", value);
            }
        }

        /// <summary>
        /// PasswordPropertyText only masks the value in a property grid. Set still writes the plain
        /// text into the base store, so the password appears in ConnectionString.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Firewall")]
        [DefaultValue("")]
        [Description("A password, if authentication is required to connect through a firewall.")]
        [DisplayName("Firewall Password")]
        [PasswordPropertyText(true)]
        public string FirewallPassword {
            get {
                return this._FWPassword;
            }
            set {
                this._FWPassword = value;
                Set("Firewall Password", value);
            }
        }

        /// <summary>
        /// The port is kept as a string and passed to the base store without parsing, so any text
        /// is accepted here, including the empty default.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Firewall")]
        [DefaultValue("")]
        [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
        [DisplayName("Firewall Port")]
        public string FirewallPort {
            get {
                return this._FWPort;
            }
            set {
                this._FWPort = value;
                Set("Firewall Port", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Firewall")]
        [DefaultValue("")]
        [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
        [DisplayName("Firewall Server")]
        public string FirewallServer {
            get {
                return this._FWServer;
            }
            set {
                this._FWServer = value;
                Set("Firewall Server", value);
            }
        }

        /// <summary>
        /// The other firewall settings default to the empty string, but this one defaults to "NONE"
        /// in the attribute, in Clear and in Remove.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Firewall")]
        [DefaultValue("NONE")]
        [Description("The type of firewall to connect through.")]
        [TypeConverter(typeof(ChoiceListConverter))]
        [AllowedValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
        [DisplayName("Firewall Type")]
        public string FirewallType {
            get {
                return this._FWType;
            }
            set {
                this._FWType = value;
                Set("Firewall Type", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Firewall")]
        [DefaultValue("")]
        [Description("The user name to authenticate with the firewall.")]
        [DisplayName("Firewall User")]
        public string FirewallUser {
            get {
                return this._FWUser;
            }
            set {
                this._FWUser = value;
                Set("Firewall User", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue(false)]
        [Description("Whether or not to follow referrals returned by the Active Directory server.")]
        [DisplayName("Follow Referrals")]
        public bool FollowReferrals {
            get {
                return this._FollowReferrals;
            }
            set {
                this._FollowReferrals = value;
                Set("Follow Referrals", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue(false)]
        [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        [DisplayName("Include Dual Table")]
        public bool IncludeDualTable {
            get {
                return this._IncludeDualTable;
            }
            set {
                this._IncludeDualTable = value;
                Set("Include Dual Table", value);
            }
        }

        /// <summary>
        /// The version is a string with default "2". The setter does no range check, so a value
        /// such as "3" or "abc" is stored as given.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Authentication")]
        [DefaultValue("2")]
        [Description("The LDAP version used to connect to and communicate with the server.")]
        [DisplayName("LDAP Version")]
        [AuthenticationSetting]
        public string LdapVersion {
            get {
                return this._LdapVersion;
            }
            set {
                this._LdapVersion = value;
                Set("LDAP Version", value);
            }
        }

        /// <summary>
        /// The default "255" is stored as text. As with the other number-like settings, this class
        /// does no parsing or bounds check.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue("255")]
        [Description("The maximum length of a primary key column.")]
        [DisplayName("Limit Key Size")]
        public string LimitKeySize {
            get {
                return this._LimitKeySize;
            }
            set {
                this._LimitKeySize = value;
                Set("Limit Key Size", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Schema")]
        [DefaultValue("")]
        [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
        [DisplayName("Location")]
        [Editor(typeof(FolderPathEditor), typeof(UITypeEditor))]
        public string Location {
            get {
                return this._Location;
            }
            set {
                this._Location = value;
                Set("Location", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Logging")]
        [DefaultValue("")]
        [Description("A path to the log file.")]
        [DisplayName("Logfile")]
        [Editor(typeof(FilePathEditor), typeof(UITypeEditor))]
        public string Logfile {
            get {
                return this._Logfile;
            }
            set {
                this._Logfile = value;
                Set("Logfile", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue(false)]
        [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
        [DisplayName("Map To Int")]
        public bool MapToInt {
            get {
                return this._MapToInt;
            }
            set {
                this._MapToInt = value;
                Set("Map To Int", value);
            }
        }

        /// <summary>
        /// The default "-1" is text, kept identically in the attribute, Clear and Remove.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue("-1")]
        [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        [DisplayName("Map To Long Varchar")]
        public string MapToLongVarchar {
            get {
                return this._MapToLongVarchar;
            }
            set {
                this._MapToLongVarchar = value;
                Set("Map To Long Varchar", value);
            }
        }

        /// <summary>
        /// One of only two bool settings whose default is true; the other is ProxyAutoDetect. Clear
        /// and Remove both restore true, so removing the keyword turns the mapping back on, not
        /// off.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue(true)]
        [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
        [DisplayName("Map To WVarchar")]
        public bool MapToWVarchar {
            get {
                return this._MapToWVarchar;
            }
            set {
                this._MapToWVarchar = value;
                Set("Map To WVarchar", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue("16000")]
        [Description("The maximum column size.")]
        [DisplayName("Maximum Column Size")]
        public string MaximumColumnSize {
            get {
                return this._MaxColumnSize;
            }
            set {
                this._MaxColumnSize = value;
                Set("Maximum Column Size", value);
            }
        }

        /// <summary>
        /// Free text such as "10MB". This class neither parses the unit nor checks the size.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Logging")]
        [DefaultValue("")]
        [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
        [DisplayName("Max Log File Size")]
        public string MaxLogFileSize {
            get {
                return this._MaxLogFileSize;
            }
            set {
                this._MaxLogFileSize = value;
                Set("Max Log File Size", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        [DefaultValue(false)]
        [Description("Use offline mode to get the data from the cache instead of the live source.")]
        [DisplayName("Offline")]
        public bool Offline {
            get {
                return this.m_Offline;
            }
            set {
                this.m_Offline = value;
                Set("Offline", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue("")]
        [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
        [DisplayName("Other")]
        public string Other {
            get {
                return this._Other;
            }
            set {
                this._Other = value;
                Set("Other", value);
            }
        }

        /// <summary>
        /// One of eight properties marked AuthenticationSetting, along with User, Server, Port,
        /// BaseDn, LdapVersion, Scope and AuthMechanism. Like the other password settings, it is
        /// written to the base store as plain text.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Authentication")]
        [DefaultValue("")]
        [Description("The password for the distinguished name of the specified user.")]
        [DisplayName("Password")]
        [PasswordPropertyText(true)]
        [AuthenticationSetting]
        public string Password {
            get {
                return this._Password;
            }
            set {
                this._Password = value;
                Set("Password", value);
            }
        }

        /// <summary>
        /// Kept as the string "389", not an integer. Clear and Remove restore the same text.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Authentication")]
        [DefaultValue("389")]
        [Description("The port the Active Directory server is running on.")]
        [DisplayName("Port")]
        [AuthenticationSetting]
        public string Port {
            get {
                return this._Port;
            }
            set {
                this._Port = value;
                Set("Port", value);
            }
        }

        /// <summary>
        /// The attribute, Clear and Remove all use the empty string as the default, so this class
        /// stores no value for this setting until a caller assigns one.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Proxy")]
        [DefaultValue("")]
        [Description("The proxy server authorization scheme (default: BASIC).")]
        [DisplayName("Proxy Auth Scheme")]
        [TypeConverter(typeof(ChoiceListConverter))]
        [AllowedValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        public string ProxyAuthScheme {
            get {
                return this._ProxyAuthScheme;
            }
            set {
                this._ProxyAuthScheme = value;
                Set("Proxy Auth Scheme", value);
            }
        }

        /// <summary>
        /// Defaults to true, so a builder fresh from Clear reports automatic proxy detection as on
        /// even though no "Proxy Auto Detect" entry exists in the base store.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Proxy")]
        [DefaultValue(true)]
        [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
        [DisplayName("Proxy Auto Detect")]
        public bool ProxyAutoDetect {
            get {
                return this._ProxyAutoDetect;
            }
            set {
                this._ProxyAutoDetect = value;
                Set("Proxy Auto Detect", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Proxy")]
        [DefaultValue("")]
        [Description("A password, if authenticating with a proxy server.")]
        [DisplayName("Proxy Password")]
        [PasswordPropertyText(true)]
        public string ProxyPassword {
            get {
                return this._ProxyPassword;
            }
            set {
                this._ProxyPassword = value;
                Set("Proxy Password", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Proxy")]
        [DefaultValue("")]
        [Description("The TCP port for the proxy ProxyServer (default: 80).")]
        [DisplayName("Proxy Port")]
        public string ProxyPort {
            get {
                return this._ProxyPort;
            }
            set {
                this._ProxyPort = value;
                Set("Proxy Port", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Proxy")]
        [DefaultValue("")]
        [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
        [DisplayName("Proxy Server")]
        public string ProxyServer {
            get {
                return this._ProxyServer;
            }
            set {
                this._ProxyServer = value;
                Set("Proxy Server", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Proxy")]
        [DefaultValue("")]
        [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
        [DisplayName("Proxy SSL Type")]
        [TypeConverter(typeof(ChoiceListConverter))]
        [AllowedValues("AUTO,ALWAYS,NEVER,TUNNEL")]
        public string ProxySslType {
            get {
                return this._ProxySSLType;
            }
            set {
                this._ProxySSLType = value;
                Set("Proxy SSL Type", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Proxy")]
        [DefaultValue("")]
        [Description("A user name, if authentication is to be used for the proxy.")]
        [DisplayName("Proxy User")]
        public string ProxyUser {
            get {
                return this._ProxyUser;
            }
            set {
                this._ProxyUser = value;
                Set("Proxy User", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue("")]
        [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
        [DisplayName("Pseudo Columns")]
        public string PseudoColumns {
            get {
                return this._PseudoColumns;
            }
            set {
                this._PseudoColumns = value;
                Set("Pseudo Columns", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        [DefaultValue("")]
        [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
        [DisplayName("Query Cache")]
        public string QueryCache {
            get {
                return this._QueryCache;
            }
            set {
                this._QueryCache = value;
                Set("Query Cache", value);
            }
        }

        /// <summary>
        /// The keyword is "Readonly", with a lowercase "o", not the property name. Remove matches
        /// it case-insensitively, so "ReadOnly" also finds the branch.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue(false)]
        [Description("You can use this property to enforce read-only access to ActiveDirectory from the provider.")]
        [DisplayName("Readonly")]
        public bool ReadOnly {
            get {
                return this._ReadOnly;
            }
            set {
                this._ReadOnly = value;
                Set("Readonly", value);
            }
        }

        /// <summary>
        /// Stored under the short keyword "RTK" instead of the property name. The getter copies the
        /// field into a local before returning it, so it returns the same reference.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue("")]
        [Description("The runtime key used for licensing.")]
        [DisplayName("RTK")]
        public string RuntimeKey {
            get {
                string value = this._RTK;
                return value;
            }
            set {
                this._RTK = value;
                Set("RTK", value);
            }
        }

        /// <summary>
        /// The property is named Scope, its field _SearchScope and its keyword "Scope". Clear and
        /// Remove restore "WHOLESUBTREE".
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Authentication")]
        [DefaultValue("WHOLESUBTREE")]
        [Description("Whether to limit the scope of the search to the whole subtree (BaseDN and all of its descendants), a single level (BaseDN and its direct descendants), or the base object (BaseDN only).")]
        [DisplayName("Scope")]
        [TypeConverter(typeof(ChoiceListConverter))]
        [AllowedValues("WHOLESUBTREE,SINGLELEVEL,BASEOBJECT")]
        [AuthenticationSetting]
        public string Scope {
            get {
                return this._SearchScope;
            }
            set {
                this._SearchScope = value;
                Set("Scope", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Authentication")]
        [DefaultValue("")]
        [Description("The domain name or IP of the Active Directory server.")]
        [DisplayName("Server")]
        [AuthenticationSetting]
        public string Server {
            get {
                return this._Server;
            }
            set {
                this._Server = value;
                Set("Server", value);
            }
        }

        /// <summary>
        /// The value is held as one string, line breaks included, and stored as a single base entry
        /// under "SSL Cert".
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue("")]
        [Description("The certificate to be accepted from the server when connecting using SSL.")]
        [DisplayName("SSL Cert")]
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        public string SslCert {
            get {
                return this._SSLCert;
            }
            set {
                this._SSLCert = value;
                Set("SSL Cert", value);
            }
        }

        /// <summary>
        /// Held as one comma-separated string. This class neither splits nor checks the list.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Schema")]
        [DefaultValue("")]
        [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
        [DisplayName("Tables")]
        public string Tables {
            get {
                return this._Tables;
            }
            set {
                this._Tables = value;
                Set("Tables", value);
            }
        }

        /// <summary>
        /// The default "60" is text. "timeout" also appears in _defaultUndocumentedProperties; it
        /// is the lowercase, space-free form of this same keyword.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue("60")]
        [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
        [DisplayName("Timeout")]
        public string Timeout {
            get {
                return this._Timeout;
            }
            set {
                this._Timeout = value;
                Set("Timeout", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue(false)]
        [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
        [DisplayName("Upper Case Identifiers")]
        public bool UpperCaseIdentifiers {
            get {
                return this._UpperCaseIdentifiers;
            }
            set {
                this._UpperCaseIdentifiers = value;
                Set("Upper Case Identifiers", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Authentication")]
        [DefaultValue("")]
        [Description("The distinguished name of a user.")]
        [DisplayName("User")]
        [AuthenticationSetting]
        public string User {
            get {
                return this._User;
            }
            set {
                this._User = value;
                Set("User", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Logging")]
        [DefaultValue("1")]
        [Description("The verbosity level that determines the amount of detail included in the log file.")]
        [DisplayName("Verbosity")]
        public string Verbosity {
            get {
                return this._Verbosity;
            }
            set {
                this._Verbosity = value;
                Set("Verbosity", value);
            }
        }

        /// <summary>
        /// Reads go through TryGetValue and writes through _SetValue. If either rejects the
        /// keyword, the indexer throws the ArgumentException built by _NotSupportedException; it
        /// never returns null or silently drops the value.
        /// </summary>
        public override object this[string keyword] {
            get {
                object value = null;
                if (TryGetValue(keyword, out value)) {
                    return value;
                } else {
                    throw _NotSupportedException(keyword);
                }
            }
            set {
                if (!_SetValue(keyword, value)) {
                    throw _NotSupportedException(keyword);
                }
            }
        }

        /// <summary>
        /// base.Clear() first empties the key/value store, then every field goes back to the
        /// default its DefaultValue attribute declares. Clear writes no base entries. Right after
        /// it, ConnectionString is empty while every getter still returns its default: Port reads
        /// "389" with no "Port" entry present.
        /// </summary>
        public override void Clear() {
            base.Clear();
            this._AuthMechanism = "SIMPLE";
            this._AutoCache = false;
            this._BaseDN = "";
            this._CacheConnection = "";
            this._CacheLocation = "";
            this._CacheMetadata = false;
            this._FWPassword = "";
            this._FWPort = "";
            this._FWServer = "";
            this._FWType = "NONE";
            this._FWUser = "";
            this._FollowReferrals = false;
            this._IncludeDualTable = false;
            this._LdapVersion = "2";
            this._LimitKeySize = "255";
            this._Location = "";
            this._Logfile = "";
            this._MapToInt = false;
            this._MapToLongVarchar = "-1";
            this._MapToWVarchar = true;
            this._MaxColumnSize = "16000";
            this._MaxLogFileSize = "";
            this.m_Offline = false;
            this._Other = "";
            this._Password = "";
            this._Port = "389";
            this._ProxyAuthScheme = "";
            this._ProxyAutoDetect = true;
            this._ProxyPassword = "";
            this._ProxyPort = "";
            this._ProxyServer = "";
            this._ProxySSLType = "";
            this._ProxyUser = "";
            this._PseudoColumns = "";
            this._QueryCache = "";
            this._ReadOnly = false;
            this._RTK = "";
            this._SearchScope = "WHOLESUBTREE";
            this._Server = "";
            this._SSLCert = "";
            this._Tables = "";
            this._Timeout = "60";
            this._UpperCaseIdentifiers = false;
            this._User = "";
            this._Verbosity = "1";
            // Dropping the dictionary discards values held through GetPropertyCache. The
            // undocumented-name list and the cached Keys are left alone.
            this.m_undocumentedProperties = null;
        }

        /// <summary>
        /// Returns the 45 documented keywords in property order, not the entries actually in the
        /// base store. A freshly cleared builder still reports all 45.
        /// </summary>
        public override ICollection Keys {
            get {
                if ((this._keys == null)) {
                    List<string> list = new List<string>();
                    list.Add("Auth Mechanism");
                    list.Add("Auto Cache");
                    list.Add("Base DN");
                    list.Add("Cache Connection");
                    list.Add("Cache Location");
                    list.Add("Cache Metadata");
                    list.Add("Firewall Password");
                    list.Add("Firewall Port");
                    list.Add("Firewall Server");
                    list.Add("Firewall Type");
                    list.Add("Firewall User");
                    list.Add("Follow Referrals");
                    list.Add("Include Dual Table");
                    list.Add("LDAP Version");
                    list.Add("Limit Key Size");
                    list.Add("Location");
                    list.Add("Logfile");
                    list.Add("Map To Int");
                    list.Add("Map To Long Varchar");
                    list.Add("Map To WVarchar");
                    list.Add("Maximum Column Size");
                    list.Add("Max Log File Size");
                    list.Add("Offline");
                    list.Add("Other");
                    list.Add("Password");
                    list.Add("Port");
                    list.Add("Proxy Auth Scheme");
                    list.Add("Proxy Auto Detect");
                    list.Add("Proxy Password");
                    list.Add("Proxy Port");
                    list.Add("Proxy Server");
                    list.Add("Proxy SSL Type");
                    list.Add("Proxy User");
                    list.Add("Pseudo Columns");
                    list.Add("Query Cache");
                    list.Add("Readonly");
                    list.Add("RTK");
                    list.Add("Scope");
                    list.Add("Server");
                    list.Add("SSL Cert");
                    list.Add("Tables");
                    list.Add("Timeout");
                    list.Add("Upper Case Identifiers");
                    list.Add("User");
                    list.Add("Verbosity");
                    // Copying to an array before wrapping makes the cached collection independent
                    // of the temporary list, and ReadOnlyCollection stops callers from adding
                    // keywords.
                    this._keys = new ReadOnlyCollection<string>(list.ToArray());
                }
                return this._keys;
            }
        }

        /// <summary>
        /// Compares the keyword case-insensitively with each known name. Only when the base store
        /// really held that entry does it reset the field to the Clear default. For example,
        /// Remove("port") on a builder holding "Port=636" deletes the entry, sets _Port back to
        /// "389" and returns true.
        /// </summary>
        public override bool Remove(string keyword) {
            if ((InvariantCompareNoCase.Compare(keyword, "Auth Mechanism") == 0)) {
                // The field is reset only after a successful base removal. If the keyword is known
                // but not in the store, the field keeps its value and control falls to the final
                // return false.
                if (base.Remove(keyword)) {
                    this._AuthMechanism = "SIMPLE";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Auto Cache") == 0)) {
                if (base.Remove(keyword)) {
                    this._AutoCache = false;
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Base DN") == 0)) {
                if (base.Remove(keyword)) {
                    this._BaseDN = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Cache Connection") == 0)) {
                if (base.Remove(keyword)) {
                    this._CacheConnection = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Cache Location") == 0)) {
                if (base.Remove(keyword)) {
                    this._CacheLocation = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Cache Metadata") == 0)) {
                if (base.Remove(keyword)) {
                    this._CacheMetadata = false;
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Firewall Password") == 0)) {
                if (base.Remove(keyword)) {
                    this._FWPassword = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Firewall Port") == 0)) {
                if (base.Remove(keyword)) {
                    this._FWPort = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Firewall Server") == 0)) {
                if (base.Remove(keyword)) {
                    this._FWServer = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Firewall Type") == 0)) {
                if (base.Remove(keyword)) {
                    this._FWType = "NONE";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Firewall User") == 0)) {
                if (base.Remove(keyword)) {
                    this._FWUser = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Follow Referrals") == 0)) {
                if (base.Remove(keyword)) {
                    this._FollowReferrals = false;
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Include Dual Table") == 0)) {
                if (base.Remove(keyword)) {
                    this._IncludeDualTable = false;
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "LDAP Version") == 0)) {
                if (base.Remove(keyword)) {
                    this._LdapVersion = "2";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Limit Key Size") == 0)) {
                if (base.Remove(keyword)) {
                    this._LimitKeySize = "255";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Location") == 0)) {
                if (base.Remove(keyword)) {
                    this._Location = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Logfile") == 0)) {
                if (base.Remove(keyword)) {
                    this._Logfile = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Map To Int") == 0)) {
                if (base.Remove(keyword)) {
                    this._MapToInt = false;
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Map To Long Varchar") == 0)) {
                if (base.Remove(keyword)) {
                    this._MapToLongVarchar = "-1";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Map To WVarchar") == 0)) {
                if (base.Remove(keyword)) {
                    this._MapToWVarchar = true;
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Maximum Column Size") == 0)) {
                if (base.Remove(keyword)) {
                    this._MaxColumnSize = "16000";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Max Log File Size") == 0)) {
                if (base.Remove(keyword)) {
                    this._MaxLogFileSize = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Offline") == 0)) {
                if (base.Remove(keyword)) {
                    this.m_Offline = false;
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Other") == 0)) {
                if (base.Remove(keyword)) {
                    this._Other = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Password") == 0)) {
                if (base.Remove(keyword)) {
                    this._Password = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Port") == 0)) {
                if (base.Remove(keyword)) {
                    this._Port = "389";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Proxy Auth Scheme") == 0)) {
                if (base.Remove(keyword)) {
                    this._ProxyAuthScheme = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Proxy Auto Detect") == 0)) {
                if (base.Remove(keyword)) {
                    this._ProxyAutoDetect = true;
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Proxy Password") == 0)) {
                if (base.Remove(keyword)) {
                    this._ProxyPassword = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Proxy Port") == 0)) {
                if (base.Remove(keyword)) {
                    this._ProxyPort = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Proxy Server") == 0)) {
                if (base.Remove(keyword)) {
                    this._ProxyServer = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Proxy SSL Type") == 0)) {
                if (base.Remove(keyword)) {
                    this._ProxySSLType = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Proxy User") == 0)) {
                if (base.Remove(keyword)) {
                    this._ProxyUser = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Pseudo Columns") == 0)) {
                if (base.Remove(keyword)) {
                    this._PseudoColumns = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Query Cache") == 0)) {
                if (base.Remove(keyword)) {
                    this._QueryCache = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Readonly") == 0)) {
                if (base.Remove(keyword)) {
                    this._ReadOnly = false;
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "RTK") == 0)) {
                if (base.Remove(keyword)) {
                    this._RTK = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Scope") == 0)) {
                if (base.Remove(keyword)) {
                    this._SearchScope = "WHOLESUBTREE";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Server") == 0)) {
                if (base.Remove(keyword)) {
                    this._Server = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "SSL Cert") == 0)) {
                if (base.Remove(keyword)) {
                    this._SSLCert = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Tables") == 0)) {
                if (base.Remove(keyword)) {
                    this._Tables = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Timeout") == 0)) {
                if (base.Remove(keyword)) {
                    this._Timeout = "60";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Upper Case Identifiers") == 0)) {
                if (base.Remove(keyword)) {
                    this._UpperCaseIdentifiers = false;
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "User") == 0)) {
                if (base.Remove(keyword)) {
                    this._User = "";
                    return true;
                }
            } else if ((InvariantCompareNoCase.Compare(keyword, "Verbosity") == 0)) {
                if (base.Remove(keyword)) {
                    this._Verbosity = "1";
                    return true;
                }
            } else {
                // An unrecognised keyword returns false without calling base.Remove, so any entry
                // stored under it stays in the base store.
                return false;
            }

            // Reached only when a known keyword matched but base.Remove found no entry to delete.
            return false;
        }

        /// <summary>
        /// Builds the exception but does not throw it; the indexer throws the result. The keyword
        /// goes into the message through ResourceFormatter.F, as in "Keyword not supported: 'Foo'".
        /// </summary>
        private Exception _NotSupportedException(string keyword) {
            return new ArgumentException(ResourceFormatter.F("Keyword not supported: '{0}'", keyword));
        }

        /// <summary>
        /// Writes straight to the base indexer, not this class's override, so values set through
        /// the typed properties skip _SetValue. Convert.ToString turns a null argument into an
        /// empty string. Assigning null to a property therefore stores "" under its keyword while
        /// the field holds null.
        /// </summary>
        private void Set(string keyword, object value) {
            base[keyword] = System.Convert.ToString(value);
        }

        /// <summary>
        /// Creates the dictionary on first use and returns the same instance on later calls, so all
        /// callers share and change one store. After Clear, the next call starts a new, empty
        /// dictionary.
        /// </summary>
        internal Dictionary<string, string> GetPropertyCache() {
            if ((this.m_undocumentedProperties == null)) {
                this.m_undocumentedProperties = new Dictionary<string, string>();
            }

            return this.m_undocumentedProperties;
        }

        /// <summary>
        /// Built once per instance: first the 22 default names, then any names from the
        /// "UndocumentedProperties" setting. Every entry ends up lowercase with no whitespace, the
        /// same form as the defaults.
        /// </summary>
        private List<string> _undocumentedPropertyList {
            get {
                if ((this.m_undocumentedPropertyList == null)) {
                    this.m_undocumentedPropertyList = _defaultUndocumentedProperties();
                    string val = SettingsStore.w.K("UndocumentedProperties");
                    // A null or empty result leaves the list with only the defaults.
                    if (!string.IsNullOrEmpty(val)) {
                        // The comma is passed as the separator argument to ValueParser.h. Each
                        // returned entry is normalised below.
                        string[] names = ValueParser.h(val, true, ",");
                        for (int i = 0; (i < names.Length); i = (i + 1)) {
                            string n = names[i];
                            // Lowercases the entry, then deletes every run of whitespace, so " Max
                            // Log Size " becomes "maxlogsize". Duplicates are kept: a configured
                            // "Timeout" adds a second "timeout" next to the default one.
                            string normalized = Regex.Replace(n.ToLower(), "\\s+", string.Empty);
                            this.m_undocumentedPropertyList.Add(normalized);
                        }
                    }
                }

                return this.m_undocumentedPropertyList;
            }
        }

        /// <summary>
        /// Returns a new list on every call, so appending to one instance's list never changes
        /// these 22 defaults for other builders.
        /// </summary>
        private static List<string> _defaultUndocumentedProperties() {
            return new List<string>(new string[] {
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
                        "timeout"});
        }
    }
}
