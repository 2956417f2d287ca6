using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing.Design;
using System.Reflection;
using System.Text.RegularExpressions;

namespace App.CertificateSelection
{

    /// <summary>
    /// A connection string builder for the MongoDB ODBC Driver
    /// </summary>
    [DefaultProperty("User"), TypeConverter(typeof(ConnectionStringPropertyConverter))]
    internal partial class MongoDbConnectionStringBuilder : DbConnectionStringBuilder
    {
        private string authDatabase;
        private bool autoCache;
        private string cacheConnection;
        private string cacheLocation;
        private bool cacheMetadata;
        private string database;
        private string firewallPassword;
        private string firewallPort;
        private string firewallServer;
        private string firewallType;
        private string firewallUser;
        private string flattenArrays;
        private bool flattenObjects;
        private bool includeDualTable;
        private string limitKeySize;
        private string location;
        private string logfile;
        private bool mapToInt;
        private string mapToLongVarchar;
        private bool mapToWVarchar;
        private string maximumColumnSize;
        private string maxLogFileSize;
        private string maxResults;
        private bool offline;
        private string other;
        private string password;
        private string port;
        private string proxyAuthScheme;
        private bool proxyAutoDetect;
        private string proxyPassword;
        private string proxyPort;
        private string proxyServer;
        private string proxySslType;
        private string proxyUser;
        private string pseudoColumns;
        private string queryCache;
        private bool readOnly;
        private string readPreference;
        private string rowScanDepth;
        private string runtimeKey;
        private string server;
        private bool slaveOk;
        private string sslCert;
        private string tables;
        private string timeout;
        private bool upperCaseIdentifiers;
        private string user;
        private bool useSsl;
        private string verbosity;
        private Dictionary<string, string> customValues;
        private List<string> undocumentedProperties;
        private ReadOnlyCollection<string> keys = null;
        private StringComparer comparer = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Constructs a connections string builder with default values
        /// </summary>
        public MongoDbConnectionStringBuilder() : this("")
        {
        }

        /// <summary>
        /// Constructs a connection string builder with the given connection string
        /// </summary>
        /// <param name="connectionString">An ODBC connection string to initialize the builder with</param>
        public MongoDbConnectionStringBuilder(string connectionString)
        {
            // Clear runs first so every backing field holds its default before the connection
            // string is applied; keys absent from the string then keep those defaults rather than
            // whatever the fields held before.
            Clear();
            // A null or empty string here does not leave the builder empty: ApplyConnectionString
            // substitutes the default connection string.
            ApplyConnectionString(connectionString);
        }

        /// <summary>
        /// Sets the connection string for the builder
        /// </summary>
        /// <param name="connectionString">The connection string</param>
        public void ApplyConnectionString(string connectionString)
        {
            // Null and empty are treated alike, and both are replaced by
            // GetDefaultConnectionString. Assigning ConnectionString on DbConnectionStringBuilder
            // parses the string and assigns each pair through the indexer, so every key in it must
            // be one that TrySetProperty accepts, or the assignment throws.
            if (string.IsNullOrEmpty(connectionString))
                ConnectionString = GetDefaultConnectionString();
            else
                ConnectionString = connectionString;
        }
        #region Properties

        /// <summary>
        ///  The name of the MongoDB database for authentication.
        /// </summary>
        [Description("The name of the MongoDB database for authentication.")]
        [RefreshProperties(RefreshProperties.All), DisplayName("Auth Database"), Category("Authentication"), DefaultValue("")]
        public string AuthDatabase
        {
            // The getter reads the backing field, not the base dictionary. The setter updates
            // both, which keeps them in step as long as every change goes through the property,
            // Clear or Remove.
            get { string result = authDatabase; return result; }
            // The key passed to SetBaseValue must match the display name, the entry in Keys and
            // the name tested in Remove; otherwise the value is stored under a second key that
            // Remove cannot reset.
            set { authDatabase = value; SetBaseValue("Auth Database", value); }
        }
        /// <summary>
        /// The AutoCache property controls automatic caching of data.
        /// </summary>
        [Description("The AutoCache property controls automatic caching of data."), RefreshProperties(RefreshProperties.All), DefaultValue(false), Category("Caching"), DisplayName("Auto Cache")]
        public bool AutoCache
        {
            get { bool result = autoCache; return result; }
            // Boolean values reach the base dictionary through Convert.ToString, so they are
            // stored as "True" or "False".
            set { autoCache = value; SetBaseValue("Auto Cache", value); }
        }
        /// <summary>
        /// The connection string for the cache database.
        /// </summary>
        [Description("The connection string for the cache database."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Caching"), DisplayName("Cache Connection")]
        public string CacheConnection
        {
            get { string result = cacheConnection; return result; }
            set { cacheConnection = value; SetBaseValue("Cache Connection", value); }
        }
        /// <summary>
        /// Specifies the path to the cache when caching to a file.
        /// </summary>
        [Description("Specifies the path to the cache when caching to a file."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Caching"), DisplayName("Cache Location")]
        public string CacheLocation
        {
            get { string result = cacheLocation; return result; }
            set { cacheLocation = value; SetBaseValue("Cache Location", value); }
        }
        /// <summary>
        /// Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.
        /// </summary>
        [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set."), RefreshProperties(RefreshProperties.All), DefaultValue(false), Category("Caching"), DisplayName("Cache Metadata")]
        public bool CacheMetadata
        {
            get { bool result = cacheMetadata; return result; }
            set { cacheMetadata = value; SetBaseValue("Cache Metadata", value); }
        }
        /// <summary>
        /// The name of the MongoDB database.
        /// </summary>
        [Description("The name of the MongoDB database."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Database"), DisplayName("Database")]
        [ConnectionKey]
        public string Database
        {
            get { string result = database; return result; }
            set { database = value; SetBaseValue("Database", value); }
        }
        /// <summary>
        /// A password, if authentication is required to connect through a firewall.
        /// </summary>
        [Description("A password, if authentication is required to connect through a firewall."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Firewall"), DisplayName("Firewall Password"), PasswordPropertyText(true)]
        public string FirewallPassword
        {
            get { string result = firewallPassword; return result; }
            set { firewallPassword = value; SetBaseValue("Firewall Password", value); }
        }
        /// <summary>
        /// The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.
        /// </summary>
        [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Firewall"), DisplayName("Firewall Port")]
        public string FirewallPort
        {
            get { string result = firewallPort; return result; }
            set { firewallPort = value; SetBaseValue("Firewall Port", value); }
        }
        /// <summary>
        /// Specify a firewall name or IP address to authenticate requested connections, if necessary.
        /// </summary>
        [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Firewall"), DisplayName("Firewall Server")]
        public string FirewallServer
        {
            get { string result = firewallServer; return result; }
            set { firewallServer = value; SetBaseValue("Firewall Server", value); }
        }
        /// <summary>
        /// The type of firewall to connect through.
        /// </summary>
        [Description("The type of firewall to connect through."), RefreshProperties(RefreshProperties.All), TypeConverter(typeof(AllowedValuesConverter)), DefaultValue("NONE"), Category("Firewall"), DisplayName("Firewall Type"), AllowedValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
        public string FirewallType
        {
            get { string result = firewallType; return result; }
            // The default "NONE" is repeated in the DefaultValue attribute, in Clear and in
            // Remove; all three must change together.
            set { firewallType = value; SetBaseValue("Firewall Type", value); }
        }
        /// <summary>
        /// The user name to authenticate with the firewall.
        /// </summary>
        [Description("The user name to authenticate with the firewall."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Firewall"), DisplayName("Firewall User")]
        public string FirewallUser
        {
            get { string result = firewallUser; return result; }
            set { firewallUser = value; SetBaseValue("Firewall User", value); }
        }
        /// <summary>
        /// By default, nested arrays are returned as strings of JSON. The FlattenArrays property can be used to flatten the elements of nested arrays into columns of their own. Set FlattenArrays to the number of elements you want to return from nested arrays.
        /// </summary>
        [Description("By default, nested arrays are returned as strings of JSON. The FlattenArrays property can be used to flatten the elements of nested arrays into columns of their own. Set FlattenArrays to the number of elements you want to return from nested arrays."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category(""), DisplayName("Flatten Arrays")]
        public string FlattenArrays
        {
            get { string result = flattenArrays; return result; }
            set { flattenArrays = value; SetBaseValue("Flatten Arrays", value); }
        }
        /// <summary>
        /// By default, nested objects are returned as strings of JSON. When FlattenObjects is set to true, object properties are flattened into columns of their own.
        /// </summary>
        [Description("By default, nested objects are returned as strings of JSON. When FlattenObjects is set to true, object properties are flattened into columns of their own."), RefreshProperties(RefreshProperties.All), DefaultValue(true), Category(""), DisplayName("Flatten Objects")]
        public bool FlattenObjects
        {
            get { bool result = flattenObjects; return result; }
            set { flattenObjects = value; SetBaseValue("Flatten Objects", value); }
        }
        /// <summary>
        /// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
        /// </summary>
        [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database."), RefreshProperties(RefreshProperties.All), DefaultValue(false), Category(""), DisplayName("Include Dual Table")]
        public bool IncludeDualTable
        {
            get { bool result = includeDualTable; return result; }
            set { includeDualTable = value; SetBaseValue("Include Dual Table", value); }
        }
        /// <summary>
        /// The maximum length of a primary key column.
        /// </summary>
        [Description("The maximum length of a primary key column."), RefreshProperties(RefreshProperties.All), DefaultValue("255"), Category(""), DisplayName("Limit Key Size")]
        public string LimitKeySize
        {
            get { string result = limitKeySize; return result; }
            // Numeric options are kept as strings, so no range or format is checked here. "255" is
            // the default in the attribute, in Clear and in Remove.
            set { limitKeySize = value; SetBaseValue("Limit Key Size", value); }
        }
        /// <summary>
        /// A path to the directory that contains the schema files defining tables, views, and stored procedures.
        /// </summary>
        [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Schema"), DisplayName("Location"), Editor(typeof(DirectoryPathEditor), typeof(UITypeEditor))]
        public string Location
        {
            get { string result = location; return result; }
            set { location = value; SetBaseValue("Location", value); }
        }
        /// <summary>
        /// A path to the log file.
        /// </summary>
        [Description("A path to the log file."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Logging"), DisplayName("Logfile"), Editor(typeof(FilePathEditor), typeof(UITypeEditor))]
        public string Logfile
        {
            get { string result = logfile; return result; }
            set { logfile = value; SetBaseValue("Logfile", value); }
        }
        /// <summary>
        /// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.
        /// </summary>
        [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default."), RefreshProperties(RefreshProperties.All), DefaultValue(false), Category(""), DisplayName("Map To Int")]
        public bool MapToInt
        {
            get { bool result = mapToInt; return result; }
            set { mapToInt = value; SetBaseValue("Map To Int", value); }
        }
        /// <summary>
        /// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
        /// </summary>
        [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR."), RefreshProperties(RefreshProperties.All), DefaultValue("-1"), Category(""), DisplayName("Map To Long Varchar")]
        public string MapToLongVarchar
        {
            get { string result = mapToLongVarchar; return result; }
            // "-1" is the default in the attribute, in Clear and in Remove.
            set { mapToLongVarchar = value; SetBaseValue("Map To Long Varchar", value); }
        }
        /// <summary>
        /// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.
        /// </summary>
        [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default."), RefreshProperties(RefreshProperties.All), DefaultValue(true), Category(""), DisplayName("Map To WVarchar")]
        public bool MapToWVarchar
        {
            get { bool result = mapToWVarchar; return result; }
            set { mapToWVarchar = value; SetBaseValue("Map To WVarchar", value); }
        }
        /// <summary>
        /// The maximum column size.
        /// </summary>
        [Description("The maximum column size."), RefreshProperties(RefreshProperties.All), DefaultValue("16000"), Category(""), DisplayName("Maximum Column Size")]
        public string MaximumColumnSize
        {
            get { string result = maximumColumnSize; return result; }
            // "16000" is the default in the attribute, in Clear and in Remove.
            set { maximumColumnSize = value; SetBaseValue("Maximum Column Size", value); }
        }
        /// <summary>
        /// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
        /// </summary>
        [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Logging"), DisplayName("Max Log File Size")]
        public string MaxLogFileSize
        {
            get { string result = maxLogFileSize; return result; }
            set { maxLogFileSize = value; SetBaseValue("Max Log File Size", value); }
        }
        /// <summary>
        /// The number of rows to return per query. -1 means unlimited.  This property will have no effect if LIMIT is specified.
        /// </summary>
        [Description("The number of rows to return per query. -1 means unlimited.  This property will have no effect if LIMIT is specified."), RefreshProperties(RefreshProperties.All), DefaultValue("-1"), Category(""), DisplayName("Max Results")]
        public string MaxResults
        {
            get { string result = maxResults; return result; }
            // The default "-1" is a string, repeated in the attribute, in Clear and in Remove.
            set { maxResults = value; SetBaseValue("Max Results", value); }
        }
        /// <summary>
        /// Use offline mode to get the data from the cache instead of the live source.
        /// </summary>
        [Description("Use offline mode to get the data from the cache instead of the live source."), RefreshProperties(RefreshProperties.All), DefaultValue(false), Category("Caching"), DisplayName("Offline")]
        public bool Offline
        {
            get { bool result = offline; return result; }
            set { offline = value; SetBaseValue("Offline", value); }
        }
        /// <summary>
        /// The other parameters necessary to connect to a data source, such as username and password, when applicable.
        /// </summary>
        [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category(""), DisplayName("Other")]
        public string Other
        {
            get { string result = other; return result; }
            set { other = value; SetBaseValue("Other", value); }
        }
        /// <summary>
        /// The password used to authenticate with MongoDB.
        /// </summary>
        [Description("The password used to authenticate with MongoDB."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Authentication"), DisplayName("Password"), PasswordPropertyText(true)]
        [ConnectionKey]
        public string Password
        {
            get { string result = password; return result; }
            set { password = value; SetBaseValue("Password", value); }
        }
        /// <summary>
        /// The port for the MongoDB database.
        /// </summary>
        [Description("The port for the MongoDB database."), RefreshProperties(RefreshProperties.All), DefaultValue("27017"), Category("Authentication"), DisplayName("Port")]
        [ConnectionKey]
        public string Port
        {
            get { string result = port; return result; }
            // The default "27017" is a string, and the same text appears in the attribute, in
            // Clear and in Remove.
            set { port = value; SetBaseValue("Port", value); }
        }
        /// <summary>
        /// The proxy server authorization scheme (default: BASIC).
        /// </summary>
        [Description("The proxy server authorization scheme (default: BASIC)."), RefreshProperties(RefreshProperties.All), TypeConverter(typeof(AllowedValuesConverter)), DefaultValue(""), Category("Proxy"), DisplayName("Proxy Auth Scheme"), AllowedValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        public string ProxyAuthScheme
        {
            get { string result = proxyAuthScheme; return result; }
            set { proxyAuthScheme = value; SetBaseValue("Proxy Auth Scheme", value); }
        }
        /// <summary>
        /// This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
        /// </summary>
        [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings."), RefreshProperties(RefreshProperties.All), DefaultValue(true), Category("Proxy"), DisplayName("Proxy Auto Detect")]
        public bool ProxyAutoDetect
        {
            get { bool result = proxyAutoDetect; return result; }
            set { proxyAutoDetect = value; SetBaseValue("Proxy Auto Detect", value); }
        }
        /// <summary>
        /// A password, if authenticating with a proxy server.
        /// </summary>
        [Description("A password, if authenticating with a proxy server."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Proxy"), DisplayName("Proxy Password"), PasswordPropertyText(true)]
        public string ProxyPassword
        {
            get { string result = proxyPassword; return result; }
            set { proxyPassword = value; SetBaseValue("Proxy Password", value); }
        }
        /// <summary>
        /// The TCP port for the proxy ProxyServer (default: 80).
        /// </summary>
        [Description("The TCP port for the proxy ProxyServer (default: 80)."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Proxy"), DisplayName("Proxy Port")]
        public string ProxyPort
        {
            get { string result = proxyPort; return result; }
            set { proxyPort = value; SetBaseValue("Proxy Port", value); }
        }
        /// <summary>
        /// If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
        /// </summary>
        [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Proxy"), DisplayName("Proxy Server")]
        public string ProxyServer
        {
            get { string result = proxyServer; return result; }
            set { proxyServer = value; SetBaseValue("Proxy Server", value); }
        }
        /// <summary>
        /// The SSL type to use when connecting to the proxy server (default: AUTO).
        /// </summary>
        [Description("The SSL type to use when connecting to the proxy server (default: AUTO)."), RefreshProperties(RefreshProperties.All), TypeConverter(typeof(AllowedValuesConverter)), DefaultValue(""), Category("Proxy"), DisplayName("Proxy SSL Type"), AllowedValues("AUTO,ALWAYS,NEVER,TUNNEL")]
        public string ProxySslType
        {
            get { string result = proxySslType; return result; }
            set { proxySslType = value; SetBaseValue("Proxy SSL Type", value); }
        }
        /// <summary>
        /// A user name, if authentication is to be used for the proxy.
        /// </summary>
        [Description("A user name, if authentication is to be used for the proxy."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Proxy"), DisplayName("Proxy User")]
        public string ProxyUser
        {
            get { string result = proxyUser; return result; }
            set { proxyUser = value; SetBaseValue("Proxy User", value); }
        }
        /// <summary>
        /// Indicates whether or not to include pseudo columns as columns to the table.
        /// </summary>
        [Description("Indicates whether or not to include pseudo columns as columns to the table."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category(""), DisplayName("Pseudo Columns")]
        public string PseudoColumns
        {
            get { string result = pseudoColumns; return result; }
            set { pseudoColumns = value; SetBaseValue("Pseudo Columns", value); }
        }
        /// <summary>
        /// The time duration, in seconds, for which the in-memory cached data is reused.
        /// </summary>
        [Description("The time duration, in seconds, for which the in-memory cached data is reused."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Caching"), DisplayName("Query Cache")]
        public string QueryCache
        {
            get { string result = queryCache; return result; }
            set { queryCache = value; SetBaseValue("Query Cache", value); }
        }
        /// <summary>
        /// You can use this property to enforce read-only access to Mongo DB from the provider.
        /// </summary>
        [Description("You can use this property to enforce read-only access to Mongo DB from the provider."), RefreshProperties(RefreshProperties.All), DefaultValue(false), Category(""), DisplayName("Readonly")]
        public bool Readonly
        {
            get { bool result = readOnly; return result; }
            // The property is spelled Readonly with the key "Readonly", while the backing field is
            // readOnly. The key is what Keys and Remove match on.
            set { readOnly = value; SetBaseValue("Readonly", value); }
        }
        /// <summary>
        /// Set this property to specify the read preference mode. Accepted values are primary, primaryPreferred, secondary, secondaryPreferred, and nearest.
        /// </summary>
        [Description("Set this property to specify the read preference mode. Accepted values are primary, primaryPreferred, secondary, secondaryPreferred, and nearest."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category(""), DisplayName("Read Preference")]
        public string ReadPreference
        {
            get { string result = readPreference; return result; }
            set { readPreference = value; SetBaseValue("Read Preference", value); }
        }
        /// <summary>
        /// The maximum number of rows to scan to look for the columns available in a table. Set this property to  gain more control over how the provider applies data types to collections.
        /// </summary>
        [Description("The maximum number of rows to scan to look for the columns available in a table. Set this property to  gain more control over how the provider applies data types to collections."), RefreshProperties(RefreshProperties.All), DefaultValue("100"), Category(""), DisplayName("Row Scan Depth")]
        public string RowScanDepth
        {
            get { string result = rowScanDepth; return result; }
            // "100" is the default in the attribute, in Clear and in Remove.
            set { rowScanDepth = value; SetBaseValue("Row Scan Depth", value); }
        }
        /// <summary>
        /// The runtime key used for licensing.
        /// </summary>
        [Description("The runtime key used for licensing."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category(""), DisplayName("RTK")]
        public string RuntimeKey
        {
            get { string result = runtimeKey; return result; }
            // This property is stored under the key "RTK", not under its property name. Keys and
            // Remove use "RTK" as well.
            set { runtimeKey = value; SetBaseValue("RTK", value); }
        }
        /// <summary>
        /// The host name or IP address of the server hosting the MongoDB database.
        /// </summary>
        [Description("The host name or IP address of the server hosting the MongoDB database."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Authentication"), DisplayName("Server")]
        [ConnectionKey]
        public string Server
        {
            get { string result = server; return result; }
            set { server = value; SetBaseValue("Server", value); }
        }
        /// <summary>
        /// This property sets whether the provider is allowed to read from secondary (slave) servers.
        /// </summary>
        [Description("This property sets whether the provider is allowed to read from secondary (slave) servers."), RefreshProperties(RefreshProperties.All), DefaultValue(false), Category(""), DisplayName("Slave OK")]
        public bool SlaveOK
        {
            get { bool result = slaveOk; return result; }
            set { slaveOk = value; SetBaseValue("Slave OK", value); }
        }
        /// <summary>
        /// The certificate to be accepted from the server when connecting using SSL.
        /// </summary>
        [Description("The certificate to be accepted from the server when connecting using SSL."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category(""), DisplayName("SSL Cert"), Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        public string SslCert
        {
            get { string result = sslCert; return result; }
            set { sslCert = value; SetBaseValue("SSL Cert", value); }
        }
        /// <summary>
        /// Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.
        /// </summary>
        [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Schema"), DisplayName("Tables")]
        public string Tables
        {
            get { string result = tables; return result; }
            set { tables = value; SetBaseValue("Tables", value); }
        }
        /// <summary>
        /// The value in seconds until the timeout error is thrown, canceling the operation.
        /// </summary>
        [Description("The value in seconds until the timeout error is thrown, canceling the operation."), RefreshProperties(RefreshProperties.All), DefaultValue("60"), Category(""), DisplayName("Timeout")]
        public string Timeout
        {
            get { string result = timeout; return result; }
            // "60" is the default in the attribute, in Clear and in Remove.
            set { timeout = value; SetBaseValue("Timeout", value); }
        }
        /// <summary>
        /// Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
        /// </summary>
        [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway."), RefreshProperties(RefreshProperties.All), DefaultValue(false), Category(""), DisplayName("Upper Case Identifiers")]
        public bool UpperCaseIdentifiers
        {
            get { bool result = upperCaseIdentifiers; return result; }
            set { upperCaseIdentifiers = value; SetBaseValue("Upper Case Identifiers", value); }
        }
        /// <summary>
        /// The username used to authenticate with MongoDB.
        /// </summary>
        [Description("The username used to authenticate with MongoDB."), RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Authentication"), DisplayName("User")]
        [ConnectionKey]
        public string User
        {
            get { string result = user; return result; }
            set { user = value; SetBaseValue("User", value); }
        }
        /// <summary>
        /// This field sets whether SSL is enabled.
        /// </summary>
        [Description("This field sets whether SSL is enabled."), RefreshProperties(RefreshProperties.All), DefaultValue(false), Category("Authentication"), DisplayName("Use SSL")]
        public bool UseSSL
        {
            get { bool result = useSsl; return result; }
            set { useSsl = value; SetBaseValue("Use SSL", value); }
        }
        /// <summary>
        /// The verbosity level that determines the amount of detail included in the log file.
        /// </summary>
        [Description("The verbosity level that determines the amount of detail included in the log file."), RefreshProperties(RefreshProperties.All), DefaultValue("1"), Category("Logging"), DisplayName("Verbosity")]
        public string Verbosity
        {
            get { string result = verbosity; return result; }
            // "1" is the default in the attribute, in Clear and in Remove.
            set { verbosity = value; SetBaseValue("Verbosity", value); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets a value for the given keyword
        /// </summary>
        /// <param name="keyword">The keyword to get the value for</param>
        /// <returns>The value associated with the keyword</returns>
        [Browsable(false)]
        public override object this[string keyword]
        {
            // The lookup goes through TryGetValue. A keyword for which it returns false raises an
            // ArgumentException that names the keyword, instead of returning null.
            get
            {
                object result = null;
                // result stays null if TryGetValue fails, but that path never returns it, because
                // the else branch throws.
                if (TryGetValue(keyword, out result))
                    return result;
                else
                    throw CreateKeywordException(keyword);
            }
            // Every write by keyword, including each pair parsed from ConnectionString, passes
            // through TrySetProperty. A false result turns into the same "Keyword not supported"
            // exception that the getter throws.
            set
            {
                if (!TrySetProperty(keyword, value))
                    throw CreateKeywordException(keyword);
            }
        }
        /// <summary>
        /// Clear property values and reset to default
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            // These values must match the DefaultValue attribute on each property and the value
            // restored in Remove. A builder that is cleared and one whose key was removed then
            // report the same default.
            authDatabase = "";
            autoCache = false;
            cacheConnection = "";
            cacheLocation = "";
            cacheMetadata = false;
            database = "";
            firewallPassword = "";
            firewallPort = "";
            firewallServer = "";
            firewallType = "NONE";
            firewallUser = "";
            flattenArrays = "";
            flattenObjects = true;
            includeDualTable = false;
            limitKeySize = "255";
            location = "";
            logfile = "";
            mapToInt = false;
            mapToLongVarchar = "-1";
            mapToWVarchar = true;
            maximumColumnSize = "16000";
            maxLogFileSize = "";
            maxResults = "-1";
            offline = false;
            other = "";
            password = "";
            port = "27017";
            proxyAuthScheme = "";
            proxyAutoDetect = true;
            proxyPassword = "";
            proxyPort = "";
            proxyServer = "";
            proxySslType = "";
            proxyUser = "";
            pseudoColumns = "";
            queryCache = "";
            readOnly = false;
            readPreference = "";
            rowScanDepth = "100";
            runtimeKey = "";
            server = "";
            slaveOk = false;
            sslCert = "";
            tables = "";
            timeout = "60";
            upperCaseIdentifiers = false;
            user = "";
            useSsl = false;
            verbosity = "1";
            // Setting customValues to null drops all custom values. GetCustomValues creates a new,
            // empty dictionary the next time it is called.
            customValues = null;
        }
        /// <summary>
        /// Gets a collection of all the keys in the connection string
        /// </summary>
        public override System.Collections.ICollection Keys
        {
            get
            {
                // The key list is built once per instance and cached. It is read-only, so callers
                // cannot add keys through it.
                if (keys == null)
                {
                    // The order here follows the property list. Any key added as a property must
                    // also be added here and in Remove and Clear, or it will be missing from Keys.
                    List<string> keyList = new List<string>();
                    keyList.Add("Auth Database");
                    keyList.Add("Auto Cache");
                    keyList.Add("Cache Connection");
                    keyList.Add("Cache Location");
                    keyList.Add("Cache Metadata");
                    keyList.Add("Database");
                    keyList.Add("Firewall Password");
                    keyList.Add("Firewall Port");
                    keyList.Add("Firewall Server");
                    keyList.Add("Firewall Type");
                    keyList.Add("Firewall User");
                    keyList.Add("Flatten Arrays");
                    keyList.Add("Flatten Objects");
                    keyList.Add("Include Dual Table");
                    keyList.Add("Limit Key Size");
                    keyList.Add("Location");
                    keyList.Add("Logfile");
                    keyList.Add("Map To Int");
                    keyList.Add("Map To Long Varchar");
                    keyList.Add("Map To WVarchar");
                    keyList.Add("Maximum Column Size");
                    keyList.Add("Max Log File Size");
                    keyList.Add("Max Results");
                    keyList.Add("Offline");
                    keyList.Add("Other");
                    keyList.Add("Password");
                    keyList.Add("Port");
                    keyList.Add("Proxy Auth Scheme");
                    keyList.Add("Proxy Auto Detect");
                    keyList.Add("Proxy Password");
                    keyList.Add("Proxy Port");
                    keyList.Add("Proxy Server");
                    keyList.Add("Proxy SSL Type");
                    keyList.Add("Proxy User");
                    keyList.Add("Pseudo Columns");
                    keyList.Add("Query Cache");
                    keyList.Add("Readonly");
                    keyList.Add("Read Preference");
                    keyList.Add("Row Scan Depth");
                    keyList.Add("RTK");
                    keyList.Add("Server");
                    keyList.Add("Slave OK");
                    keyList.Add("SSL Cert");
                    keyList.Add("Tables");
                    keyList.Add("Timeout");
                    keyList.Add("Upper Case Identifiers");
                    keyList.Add("User");
                    keyList.Add("Use SSL");
                    keyList.Add("Verbosity");
                    // The list is copied into an array before it is wrapped, so later changes to
                    // keyList cannot show through the cached collection.
                    keys = new System.Collections.ObjectModel.ReadOnlyCollection<string>(keyList.ToArray());
                }
                return keys;
            }
        }
        /// <summary>
        /// Removes the entry with the specified key from the StringDictionary instance.
        /// </summary>
        /// <param name="keyword">The key of the entry to remove</param>
        /// <returns>true if the key existed within the connection string and was removed, false if the key did not exist.</returns>
        public override bool Remove(string keyword)
        {
            // Keywords are compared with OrdinalIgnoreCase, so "auth database" matches too.
            // Because of && short-circuiting, base.Remove runs only for the key that matched, and
            // the field is reset to its default only when the base dictionary actually held that
            // key.
            if ((0 == comparer.Compare(keyword, "Auth Database")) && base.Remove(keyword))
            {
                authDatabase = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Auto Cache")) && base.Remove(keyword))
            {
                autoCache = false;
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Cache Connection")) && base.Remove(keyword))
            {
                cacheConnection = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Cache Location")) && base.Remove(keyword))
            {
                cacheLocation = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Cache Metadata")) && base.Remove(keyword))
            {
                cacheMetadata = false;
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Database")) && base.Remove(keyword))
            {
                database = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Firewall Password")) && base.Remove(keyword))
            {
                firewallPassword = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Firewall Port")) && base.Remove(keyword))
            {
                firewallPort = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Firewall Server")) && base.Remove(keyword))
            {
                firewallServer = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Firewall Type")) && base.Remove(keyword))
            {
                // Removing Firewall Type restores "NONE", not an empty string, to match Clear and
                // the DefaultValue attribute.
                firewallType = "NONE";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Firewall User")) && base.Remove(keyword))
            {
                firewallUser = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Flatten Arrays")) && base.Remove(keyword))
            {
                flattenArrays = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Flatten Objects")) && base.Remove(keyword))
            {
                // This option and Map To WVarchar and Proxy Auto Detect default to true, so
                // removing them sets the field to true.
                flattenObjects = true;
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Include Dual Table")) && base.Remove(keyword))
            {
                includeDualTable = false;
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Limit Key Size")) && base.Remove(keyword))
            {
                limitKeySize = "255";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Location")) && base.Remove(keyword))
            {
                location = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Logfile")) && base.Remove(keyword))
            {
                logfile = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Map To Int")) && base.Remove(keyword))
            {
                mapToInt = false;
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Map To Long Varchar")) && base.Remove(keyword))
            {
                mapToLongVarchar = "-1";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Map To WVarchar")) && base.Remove(keyword))
            {
                mapToWVarchar = true;
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Maximum Column Size")) && base.Remove(keyword))
            {
                maximumColumnSize = "16000";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Max Log File Size")) && base.Remove(keyword))
            {
                maxLogFileSize = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Max Results")) && base.Remove(keyword))
            {
                maxResults = "-1";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Offline")) && base.Remove(keyword))
            {
                offline = false;
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Other")) && base.Remove(keyword))
            {
                other = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Password")) && base.Remove(keyword))
            {
                password = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Port")) && base.Remove(keyword))
            {
                // Removing the port restores "27017", the same default that Clear sets.
                port = "27017";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Proxy Auth Scheme")) && base.Remove(keyword))
            {
                proxyAuthScheme = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Proxy Auto Detect")) && base.Remove(keyword))
            {
                proxyAutoDetect = true;
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Proxy Password")) && base.Remove(keyword))
            {
                proxyPassword = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Proxy Port")) && base.Remove(keyword))
            {
                proxyPort = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Proxy Server")) && base.Remove(keyword))
            {
                proxyServer = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Proxy SSL Type")) && base.Remove(keyword))
            {
                proxySslType = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Proxy User")) && base.Remove(keyword))
            {
                proxyUser = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Pseudo Columns")) && base.Remove(keyword))
            {
                pseudoColumns = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Query Cache")) && base.Remove(keyword))
            {
                queryCache = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Readonly")) && base.Remove(keyword))
            {
                readOnly = false;
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Read Preference")) && base.Remove(keyword))
            {
                readPreference = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Row Scan Depth")) && base.Remove(keyword))
            {
                rowScanDepth = "100";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "RTK")) && base.Remove(keyword))
            {
                runtimeKey = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Server")) && base.Remove(keyword))
            {
                server = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Slave OK")) && base.Remove(keyword))
            {
                slaveOk = false;
                return true;
            }
            if ((0 == comparer.Compare(keyword, "SSL Cert")) && base.Remove(keyword))
            {
                sslCert = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Tables")) && base.Remove(keyword))
            {
                tables = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Timeout")) && base.Remove(keyword))
            {
                timeout = "60";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Upper Case Identifiers")) && base.Remove(keyword))
            {
                upperCaseIdentifiers = false;
                return true;
            }
            if ((0 == comparer.Compare(keyword, "User")) && base.Remove(keyword))
            {
                user = "";
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Use SSL")) && base.Remove(keyword))
            {
                useSsl = false;
                return true;
            }
            if ((0 == comparer.Compare(keyword, "Verbosity")) && base.Remove(keyword))
            {
                verbosity = "1";
                return true;
            }
            // This is reached for an unknown keyword, and also for a known one that was not
            // present in the base dictionary. In both cases no field is changed.
            return false;
        }
        /// <summary>
        /// The exception is returned, not thrown, so each caller writes throw itself and the
        /// compiler can see that the code path ends there.
        /// </summary>
        private Exception CreateKeywordException(string keyword)
        {
            return new ArgumentException(StringFormatter.Format("Keyword not supported: '{0}'", new object[] { keyword }));
        }
        private void SetBaseValue(string keyword, object value)
        {
            // Every value is stored as text. Booleans become "True" or "False", and a null string
            // becomes an empty string through Convert.ToString.
            base[keyword] = Convert.ToString(value);
        }

        /// <summary>
        /// Provides the ability to store custom properties.
        /// </summary>
        internal Dictionary<string, string> GetCustomValues()
        {
            // Created lazily. Callers get the live dictionary, not a copy, so their changes are
            // kept until the next Clear.
            if (customValues == null)
                customValues = new Dictionary<string, string>();
            return customValues;
        }

        /// <summary>
        /// Built once and cached. Later changes to the configuration setting are not picked up by
        /// the same instance.
        /// </summary>
        private List<string> GetUndocumentedProperties()
        {
            if (undocumentedProperties == null)
            {
                // Starts from a fresh list of fixed names on every build, so adding the configured
                // names never changes the static set itself.
                undocumentedProperties = GetHiddenPropertyNames();
                string configured = ProviderConfig.AppConfiguration.GetValue("UndocumentedProperties");
                // A missing or empty setting leaves only the fixed names.
                if (!(string.IsNullOrEmpty(configured)))
                {
                    // The names are split on commas. The true argument is passed to
                    // MongoHelper.Split as given.
                    string[] names = MongoHelper.Split(configured, true, ",");
                    for (int index = 0; index < names.Length; index++)
                    {
                        string name = names[index];
                        // Names are lowercased and all whitespace is removed, so they compare like
                        // the fixed list. For example, "Max Log Size" becomes "maxlogsize". No
                        // check for duplicates is made, so a configured name already in the fixed
                        // list appears twice.
                        string normalized = Regex.Replace(name.ToLower(), "\\s+", string.Empty);
                        undocumentedProperties.Add(normalized);
                    }
                }
            }
            return undocumentedProperties;
        }

        /// <summary>
        /// Returns a new list on each call, so the caller can add to it freely.
        /// </summary>
        private static List<string> GetHiddenPropertyNames()
        {
            // These entries must be lowercase with no spaces to match the normalized configured
            // names.
            List<string> names = new List<string>(new String[] { "allowreadonlycolumnsinupdate", "cachecommandtimeout",
                                                             "cachetransactionsize", "clientculture", 
                                                             "culture", "defaultcolumnsize", 
                                                             "enablemultiplesyncs", "executestoredprocforschema", 
                                                             "ignoretypes","initiateoauth", 
                                                             "maxlogsize", "maxprecision",
                                                             "oauthrefreshtoken", "oauthsettingslocation",
                                                             "preloaddatalocation", "replaceinvaliddateswithnull",
                                                             "replicateignoredeletederrors", "replicateinterval",
                                                             "replicatestartdate", "schemacacheduration", "supportaccesslinkedmode", "timeout"   });
            // **************************
            // NOTE: All items should be lowercase for consistency's sake.
            // *************************

            return names;
        }

        #endregion
    }
}
