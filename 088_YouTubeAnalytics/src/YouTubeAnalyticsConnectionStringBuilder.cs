using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace YouTubeAnalytics
{
	/// <summary>
	/// A <see cref="T:System.Data.Common.DbConnectionStringBuilder" /> for YouTube Analytics.
	/// </summary>
	[DefaultProperty("ChannelId")]
    [TypeConverter(typeof(PropertySortConverter))]
    internal partial class YouTubeAnalyticsConnectionStringBuilder
        : DbConnectionStringBuilder
    {
        /// <summary>
        /// An empty string makes the other constructor fall back to BuildDefaultConnectionString,
        /// so a new builder starts as "Offline=False" rather than blank.
        /// </summary>
        public YouTubeAnalyticsConnectionStringBuilder() : this("")
        {
        }
        /// <summary>
        /// Each property setter writes both the backing field and the base keyword dictionary, so
        /// the property and the connection string text stay in step. The default in each
        /// DefaultValue attribute must equal the value restored in Clear and Remove, or the
        /// designer will show a reset value as changed.
        /// </summary>
        private bool autoCache;
        /// <summary>
        /// The AutoCache property controls automatic caching of data.
        /// </summary>
        [Category("Caching")]
        [DefaultValue(false)]
        [Description("The AutoCache property controls automatic caching of data.")]
        [DisplayName("Auto Cache")]
        [RefreshProperties(RefreshProperties.All)]
        public bool AutoCache { get { return (autoCache); } set { autoCache = value; SetValue("Auto Cache", value); } }

        private string cacheConnection;
        /// <summary>
        /// The connection string for the cache database.
        /// </summary>
        [Category("Caching")]
        [DefaultValue("")]
        [Description("The connection string for the cache database.")]
        [DisplayName("Cache Connection")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheConnection { get { return (cacheConnection); } set { cacheConnection = value; SetValue("Cache Connection", value); } }

        private string cacheLocation;
        /// <summary>
        /// Specifies the path to the cache when caching to a file.
        /// </summary>
        [Category("Caching")]
        [DefaultValue("")]
        [Description("Specifies the path to the cache when caching to a file.")]
        [DisplayName("Cache Location")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheLocation { get { return (cacheLocation); } set { cacheLocation = value; SetValue("Cache Location", value); } }

        private bool cacheMetadata;
        /// <summary>
        /// Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.
        /// </summary>
        [Category("Caching")]
        [DefaultValue(false)]
        [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
        [DisplayName("Cache Metadata")]
        [RefreshProperties(RefreshProperties.All)]
        public bool CacheMetadata { get { return (cacheMetadata); } set { cacheMetadata = value; SetValue("Cache Metadata", value); } }

        private string cacheProvider;
        /// <summary>
        /// The name of the provider to be used to cache data.
        /// </summary>
        [Category("Caching")]
        [DefaultValue("")]
        [Description("The name of the provider to be used to cache data.")]
        [DisplayName("Cache Provider")]
        [RefreshProperties(RefreshProperties.All)]
        public string CacheProvider { get { return (cacheProvider); } set { cacheProvider = value; SetValue("Cache Provider", value); } }

        private string callbackUrl;
        /// <summary>
        /// The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
        [Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
        [DisplayName("Callback URL")]
        [RefreshProperties(RefreshProperties.All)]
        public string CallbackUrl { get { return (callbackUrl); } set { callbackUrl = value; SetValue("Callback URL", value); } }

        /// <summary>
        /// ChannelId is the designer's default property, as named on the class attribute.
        /// </summary>
        private string channelId;
        /// <summary>
        /// The YouTube Analytics Channel Id. This can be set to the Id of the channel.  If not specified, MINE will be used.
        /// </summary>
        [Category("Authentication")]
        [DefaultValue("")]
        [Description("The YouTube Analytics Channel Id. This can be set to the Id of the channel.  If not specified, MINE will be used.")]
        [DisplayName("Channel Id")]
        [RefreshProperties(RefreshProperties.All)]
        [Marker()]
        public string ChannelId { get { return (channelId); } set { channelId = value; SetValue("Channel Id", value); } }

        private string fennoNixwnerId;
        /// <summary>
        /// The YouTube Analytics Content Owner Id.
        /// </summary>
        [Category("Authentication")]
        [DefaultValue("")]
        [Description("The YouTube Analytics Content Owner Id.")]
        [DisplayName("Content Owner Id")]
        [RefreshProperties(RefreshProperties.All)]
        [Marker()]
        public string FennoNixwnerId { get { return (fennoNixwnerId); } set { fennoNixwnerId = value; SetValue("Content Owner Id", value); } }

        /// <summary>
        /// Unlike most string settings here, this one has a non-empty default. Clear and Remove
        /// must restore "EndDate=Today", not "".
        /// </summary>
        private string defaultFilter;
        /// <summary>
        /// A default filter to be applied to all queries.  Convenient for setting default Dimensions, StartDate, EndDate, and Segments for all queries.  These values will be overridden if set in the query.  Example value: Dimensions=Year AND EndDate=Today.
        /// </summary>
        [Category("")]
        [DefaultValue("EndDate=Today")]
        [Description("A default filter to be applied to all queries.  Convenient for setting default Dimensions, StartDate, EndDate, and Segments for all queries.  These values will be overridden if set in the query.  Example value: Dimensions=Year AND EndDate=Today.")]
        [DisplayName("Default Filter")]
        [RefreshProperties(RefreshProperties.All)]
        public string DefaultFilter { get { return (defaultFilter); } set { defaultFilter = value; SetValue("Default Filter", value); } }

        private string firewallPassword;
        /// <summary>
        /// A password, if authentication is required to connect through a firewall.
        /// </summary>
        [Category("Firewall")]
        [DefaultValue("")]
        [Description("A password, if authentication is required to connect through a firewall.")]
        [DisplayName("Firewall Password")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallPassword { get { return (firewallPassword); } set { firewallPassword = value; SetValue("Firewall Password", value); } }

        private string firewallPort;
        /// <summary>
        /// The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.
        /// </summary>
        [Category("Firewall")]
        [DefaultValue("")]
        [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
        [DisplayName("Firewall Port")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallPort { get { return (firewallPort); } set { firewallPort = value; SetValue("Firewall Port", value); } }

        private string firewallServer;
        /// <summary>
        /// Specify a firewall name or IP address to authenticate requested connections, if necessary.
        /// </summary>
        [Category("Firewall")]
        [DefaultValue("")]
        [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
        [DisplayName("Firewall Server")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallServer { get { return (firewallServer); } set { firewallServer = value; SetValue("Firewall Server", value); } }

        /// <summary>
        /// The designer offers only the values in ValueList; "NONE" is also the value Clear and
        /// Remove restore.
        /// </summary>
        private string firewallType;
        /// <summary>
        /// The type of firewall to connect through.
        /// </summary>
        [Category("Firewall")]
        [DefaultValue("NONE")]
        [Description("The type of firewall to connect through.")]
        [DisplayName("Firewall Type")]
        [RefreshProperties(RefreshProperties.All)]
        [ValueList("NONE,TUNNEL,SOCKS4,SOCKS5")]
        [TypeConverter(typeof(DelimitedValuesConverter))]
        public string FirewallType { get { return (firewallType); } set { firewallType = value; SetValue("Firewall Type", value); } }

        private string firewallUser;
        /// <summary>
        /// The user name to authenticate with the firewall.
        /// </summary>
        [Category("Firewall")]
        [DefaultValue("")]
        [Description("The user name to authenticate with the firewall.")]
        [DisplayName("Firewall User")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallUser { get { return (firewallUser); } set { firewallUser = value; SetValue("Firewall User", value); } }

        private bool includeDualTable;
        /// <summary>
        /// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        [DisplayName("Include Dual Table")]
        [RefreshProperties(RefreshProperties.All)]
        public bool IncludeDualTable { get { return (includeDualTable); } set { includeDualTable = value; SetValue("Include Dual Table", value); } }

        /// <summary>
        /// Numeric limits are kept as strings, so the default "255" is compared and restored as
        /// text, not parsed.
        /// </summary>
        private string limitKeySize;
        /// <summary>
        /// The maximum length of a primary key column.
        /// </summary>
        [Category("")]
        [DefaultValue("255")]
        [Description("The maximum length of a primary key column.")]
        [DisplayName("Limit Key Size")]
        [RefreshProperties(RefreshProperties.All)]
        public string LimitKeySize { get { return (limitKeySize); } set { limitKeySize = value; SetValue("Limit Key Size", value); } }

        private string location;
        /// <summary>
        /// A path to the directory that contains the schema files defining tables, views, and stored procedures.
        /// </summary>
        [Category("Schema")]
        [DefaultValue("")]
        [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
        [DisplayName("Location")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(FolderPathEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Location { get { return (location); } set { location = value; SetValue("Location", value); } }

        private string logfile;
        /// <summary>
        /// A path to the log file.
        /// </summary>
        [Category("Logging")]
        [DefaultValue("")]
        [Description("A path to the log file.")]
        [DisplayName("Logfile")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(FilePathEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Logfile { get { return (logfile); } set { logfile = value; SetValue("Logfile", value); } }

        private bool mapToInt;
        /// <summary>
        /// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
        [DisplayName("Map To Int")]
        [RefreshProperties(RefreshProperties.All)]
        public bool MapToInt { get { return (mapToInt); } set { mapToInt = value; SetValue("Map To Int", value); } }

        private string mapToLongVarchar;
        /// <summary>
        /// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
        /// </summary>
        [Category("")]
        [DefaultValue("-1")]
        [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        [DisplayName("Map To Long Varchar")]
        [RefreshProperties(RefreshProperties.All)]
        public string MapToLongVarchar { get { return (mapToLongVarchar); } set { mapToLongVarchar = value; SetValue("Map To Long Varchar", value); } }

        private bool mapToWVarchar;
        /// <summary>
        /// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.
        /// </summary>
        [Category("")]
        [DefaultValue(true)]
        [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
        [DisplayName("Map To WVarchar")]
        [RefreshProperties(RefreshProperties.All)]
        public bool MapToWVarchar { get { return (mapToWVarchar); } set { mapToWVarchar = value; SetValue("Map To WVarchar", value); } }

        private string maximumColumnSize;
        /// <summary>
        /// The maximum column size.
        /// </summary>
        [Category("")]
        [DefaultValue("16000")]
        [Description("The maximum column size.")]
        [DisplayName("Maximum Column Size")]
        [RefreshProperties(RefreshProperties.All)]
        public string MaximumColumnSize { get { return (maximumColumnSize); } set { maximumColumnSize = value; SetValue("Maximum Column Size", value); } }

        private string maxLogFileSize;
        /// <summary>
        /// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
        /// </summary>
        [Category("Logging")]
        [DefaultValue("")]
        [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
        [DisplayName("Max Log File Size")]
        [RefreshProperties(RefreshProperties.All)]
        public string MaxLogFileSize { get { return (maxLogFileSize); } set { maxLogFileSize = value; SetValue("Max Log File Size", value); } }

        private string oauthClientId;
        /// <summary>
        /// The client Id assigned when you register your application with an OAuth authorization server.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
        [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
        [DisplayName("OAuth Client Id")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthClientId { get { return (oauthClientId); } set { oauthClientId = value; SetValue("OAuth Client Id", value); } }

        private string oauthClientSecret;
        /// <summary>
        /// The client secret assigned when you register your application with an OAuth authorization server.
        /// </summary>
        [Category("OAuth")]
        [DefaultValue("")]
        [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
        [DisplayName("OAuth Client Secret")]
        [RefreshProperties(RefreshProperties.All)]
        public string OAuthClientSecret { get { return (oauthClientSecret); } set { oauthClientSecret = value; SetValue("OAuth Client Secret", value); } }

        private bool offline;
        /// <summary>
        /// Use offline mode to get the data from the cache instead of the live source.
        /// </summary>
        [Category("Caching")]
        [DefaultValue(false)]
        [Description("Use offline mode to get the data from the cache instead of the live source.")]
        [DisplayName("Offline")]
        [RefreshProperties(RefreshProperties.All)]
        public bool Offline { get { return (offline); } set { offline = value; SetValue("Offline", value); } }

        private string other;
        /// <summary>
        /// The other parameters necessary to connect to a data source, such as username and password, when applicable.
        /// </summary>
        [Category("")]
        [DefaultValue("")]
        [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
        [DisplayName("Other")]
        [RefreshProperties(RefreshProperties.All)]
        public string Other { get { return (other); } set { other = value; SetValue("Other", value); } }

        private string proxyAuthScheme;
        /// <summary>
        /// The proxy server authorization scheme (default: BASIC).
        /// </summary>
        [Category("Proxy")]
        [DefaultValue("")]
        [Description("The proxy server authorization scheme (default: BASIC).")]
        [DisplayName("Proxy Auth Scheme")]
        [RefreshProperties(RefreshProperties.All)]
        [ValueList("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        [TypeConverter(typeof(DelimitedValuesConverter))]
        public string ProxyAuthScheme { get { return (proxyAuthScheme); } set { proxyAuthScheme = value; SetValue("Proxy Auth Scheme", value); } }

        private bool proxyAutoDetect;
        /// <summary>
        /// This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
        /// </summary>
        [Category("Proxy")]
        [DefaultValue(true)]
        [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
        [DisplayName("Proxy Auto Detect")]
        [RefreshProperties(RefreshProperties.All)]
        public bool ProxyAutoDetect { get { return (proxyAutoDetect); } set { proxyAutoDetect = value; SetValue("Proxy Auto Detect", value); } }

        private string proxyPassword;
        /// <summary>
        /// A password, if authenticating with a proxy server.
        /// </summary>
        [Category("Proxy")]
        [DefaultValue("")]
        [Description("A password, if authenticating with a proxy server.")]
        [DisplayName("Proxy Password")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyPassword { get { return (proxyPassword); } set { proxyPassword = value; SetValue("Proxy Password", value); } }

        private string proxyPort;
        /// <summary>
        /// The TCP port for the proxy ProxyServer (default: 80).
        /// </summary>
        [Category("Proxy")]
        [DefaultValue("")]
        [Description("The TCP port for the proxy ProxyServer (default: 80).")]
        [DisplayName("Proxy Port")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyPort { get { return (proxyPort); } set { proxyPort = value; SetValue("Proxy Port", value); } }

        private string proxyServer;
        /// <summary>
        /// If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
        /// </summary>
        [Category("Proxy")]
        [DefaultValue("")]
        [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
        [DisplayName("Proxy Server")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyServer { get { return (proxyServer); } set { proxyServer = value; SetValue("Proxy Server", value); } }

        private string proxySslType;
        /// <summary>
        /// The SSL type to use when connecting to the proxy server (default: AUTO).
        /// </summary>
        [Category("Proxy")]
        [DefaultValue("")]
        [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
        [DisplayName("Proxy SSL Type")]
        [RefreshProperties(RefreshProperties.All)]
        [ValueList("AUTO,ALWAYS,NEVER,TUNNEL")]
        [TypeConverter(typeof(DelimitedValuesConverter))]
        public string ProxySslType { get { return (proxySslType); } set { proxySslType = value; SetValue("Proxy SSL Type", value); } }

        private string proxyUser;
        /// <summary>
        /// A user name, if authentication is to be used for the proxy.
        /// </summary>
        [Category("Proxy")]
        [DefaultValue("")]
        [Description("A user name, if authentication is to be used for the proxy.")]
        [DisplayName("Proxy User")]
        [RefreshProperties(RefreshProperties.All)]
        public string ProxyUser { get { return (proxyUser); } set { proxyUser = value; SetValue("Proxy User", value); } }

        private string pseudoColumns;
        /// <summary>
        /// Indicates whether or not to include pseudo columns as columns to the table.
        /// </summary>
        [Category("")]
        [DefaultValue("")]
        [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
        [DisplayName("Pseudo Columns")]
        [RefreshProperties(RefreshProperties.All)]
        public string PseudoColumns { get { return (pseudoColumns); } set { pseudoColumns = value; SetValue("Pseudo Columns", value); } }

        private string queryCache;
        /// <summary>
        /// The time duration, in seconds, for which the in-memory cached data is reused.
        /// </summary>
        [Category("Caching")]
        [DefaultValue("")]
        [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
        [DisplayName("Query Cache")]
        [RefreshProperties(RefreshProperties.All)]
        public string QueryCache { get { return (queryCache); } set { queryCache = value; SetValue("Query Cache", value); } }

        private bool isReadonly;
        /// <summary>
        /// You can use this property to enforce read-only access to YouTube Analytics from the provider.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("You can use this property to enforce read-only access to YouTube Analytics from the provider.")]
        [DisplayName("Readonly")]
        [RefreshProperties(RefreshProperties.All)]
        public bool Readonly { get { return (isReadonly); } set { isReadonly = value; SetValue("Readonly", value); } }

        private string rtk;
        /// <summary>
        /// The runtime key used for licensing.
        /// </summary>
        [Category("")]
        [DefaultValue("")]
        [Description("The runtime key used for licensing.")]
        [DisplayName("RTK")]
        [RefreshProperties(RefreshProperties.All)]
        public string Rtk { get { return (rtk); } set { rtk = value; SetValue("RTK", value); } }

        private string sslServerCert;
        /// <summary>
        /// The certificate to be accepted from the server when connecting using TLS/SSL.
        /// </summary>
        [Category("")]
        [DefaultValue("")]
        [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
        [DisplayName("SSL Server Cert")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string SslServerCert { get { return (sslServerCert); } set { sslServerCert = value; SetValue("SSL Server Cert", value); } }

        private string tables;
        /// <summary>
        /// Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.
        /// </summary>
        [Category("Schema")]
        [DefaultValue("")]
        [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
        [DisplayName("Tables")]
        [RefreshProperties(RefreshProperties.All)]
        public string Tables { get { return (tables); } set { tables = value; SetValue("Tables", value); } }

        private string timeout;
        /// <summary>
        /// The value in seconds until the timeout error is thrown, canceling the operation.
        /// </summary>
        [Category("")]
        [DefaultValue("60")]
        [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
        [DisplayName("Timeout")]
        [RefreshProperties(RefreshProperties.All)]
        public string Timeout { get { return (timeout); } set { timeout = value; SetValue("Timeout", value); } }

        private bool upperCaseIdentifiers;
        /// <summary>
        /// Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
        /// </summary>
        [Category("")]
        [DefaultValue(false)]
        [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
        [DisplayName("Upper Case Identifiers")]
        [RefreshProperties(RefreshProperties.All)]
        public bool UpperCaseIdentifiers { get { return (upperCaseIdentifiers); } set { upperCaseIdentifiers = value; SetValue("Upper Case Identifiers", value); } }

        private string verbosity;
        /// <summary>
        /// The verbosity level that determines the amount of detail included in the log file.
        /// </summary>
        [Category("Logging")]
        [DefaultValue("1")]
        [Description("The verbosity level that determines the amount of detail included in the log file.")]
        [DisplayName("Verbosity")]
        [RefreshProperties(RefreshProperties.All)]
        public string Verbosity { get { return (verbosity); } set { verbosity = value; SetValue("Verbosity", value); } }

        /// <summary>
        /// Built on first read of Keys and then reused for the life of the instance.
        /// </summary>
        private ReadOnlyCollection<string> keys = null;
        /// <summary>
        /// Keyword matching in Remove is ordinal and ignores case, so "auto cache" and "AUTO CACHE"
        /// both match "Auto Cache".
        /// </summary>
        private StringComparer comparer = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// Fields are reset before the text is applied. Keywords the string leaves out therefore
        /// keep their defaults rather than values from a previous string.
        /// </summary>
        public YouTubeAnalyticsConnectionStringBuilder(string connectionString)
        {
            Clear();
            SetConnectionString(connectionString);
        }

        public void SetConnectionString(string connectionString)
        {
            // Null and "" are treated alike: both produce the default connection string instead of
            // an empty one.
            if (string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = BuildDefaultConnectionString();
            }
            else
            {
                ConnectionString = connectionString;
            }
        }

        public string BuildDefaultConnectionString()
        {
            // A bool formats as "True" or "False", so right after Clear this yields
            // "Offline=False".
            string connectionString = string.Format("Offline={0}",Offline);
            return connectionString;
        }
        /// <summary>
        /// Gets or sets the value of the specified property as an object.
        /// </summary>
        /// <param name="keyword">The key of the property to get or set.</param>
        /// <returns>The value of the specified property.</returns>
        /// <exception cref="T:System.ArgumentException"><paramref name="keyword" /> is a null or empty string.<para />-or-<para />No property matching <paramref name="keyword" /> is found.</exception>
        public override object this[string keyword]
        {
            // Reads go through TryGetValue. A missing or unsupported keyword throws instead of
            // returning null.
            get
            {
                object item = null;
                if (TryGetValue(keyword, out item))
                {
                    return item;
                }
                throw ExceptionKeyword(keyword);
            }
            set
            {
                // When K reports false, the keyword is rejected with the same "Keyword not
                // supported" error the getter uses.
                if (!K(keyword, value))
                {
                    throw ExceptionKeyword(keyword);
                }
            }
        }

        /// <summary>
        /// Clears the contents of the <see cref="T:System.Data.Common.DbConnectionStringBuilder" /> instance.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            // These values must match each property's DefaultValue attribute and the values
            // restored in Remove. A change to one default needs all three places updated.
            autoCache = false;
            cacheConnection = "";
            cacheLocation = "";
            cacheMetadata = false;
            cacheProvider = "";
            callbackUrl = "";
            channelId = "";
            fennoNixwnerId = "";
            defaultFilter = "EndDate=Today";
            firewallPassword = "";
            firewallPort = "";
            firewallServer = "";
            firewallType = "NONE";
            firewallUser = "";
            includeDualTable = false;
            limitKeySize = "255";
            location = "";
            logfile = "";
            mapToInt = false;
            mapToLongVarchar = "-1";
            mapToWVarchar = true;
            maximumColumnSize = "16000";
            maxLogFileSize = "";
            oauthClientId = "";
            oauthClientSecret = "";
            offline = false;
            other = "";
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
            sslServerCert = "";
            tables = "";
            timeout = "60";
            upperCaseIdentifiers = false;
            verbosity = "1";
            // Dropping the cache means the next GetLookupCache call starts with an empty
            // dictionary, so lookups from earlier settings are not reused.
            lookupCache = null;
        }
        /// <summary>
        /// Gets a collection containing the keys in a <see cref="T:System.Data.Common.DbConnectionStringBuilder" />.
        /// </summary>
        /// <returns>An object reference to a <see cref="T:System.Collections.ICollection" /> object containing the keys for this <see cref="T:System.Data.Common.DbConnectionStringBuilder" />.</returns>
        public override ICollection Keys
        {
            get
            {
                // The list is built only once per instance. Each name must be spelled exactly as
                // in the matching SetValue call and Remove branch, because these are the keywords
                // the builder reports.
                if (keys == null)
                {
                    List<string> list = new List<string>();
                    list.Add("Auto Cache");
                    list.Add("Cache Connection");
                    list.Add("Cache Location");
                    list.Add("Cache Metadata");
                    list.Add("Cache Provider");
                    list.Add("Callback URL");
                    list.Add("Channel Id");
                    list.Add("Content Owner Id");
                    list.Add("Default Filter");
                    list.Add("Firewall Password");
                    list.Add("Firewall Port");
                    list.Add("Firewall Server");
                    list.Add("Firewall Type");
                    list.Add("Firewall User");
                    list.Add("Include Dual Table");
                    list.Add("Limit Key Size");
                    list.Add("Location");
                    list.Add("Logfile");
                    list.Add("Map To Int");
                    list.Add("Map To Long Varchar");
                    list.Add("Map To WVarchar");
                    list.Add("Maximum Column Size");
                    list.Add("Max Log File Size");
                    list.Add("OAuth Client Id");
                    list.Add("OAuth Client Secret");
                    list.Add("Offline");
                    list.Add("Other");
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
                    list.Add("SSL Server Cert");
                    list.Add("Tables");
                    list.Add("Timeout");
                    list.Add("Upper Case Identifiers");
                    list.Add("Verbosity");
                    // Wrapping an array copy in ReadOnlyCollection stops callers from adding or
                    // removing keys through the returned collection.
                    keys = new ReadOnlyCollection<string>(list.ToArray());
                }
                return keys;
            }
        }
        /// <summary>
        /// Removes the entry with the specified key from the <see cref="T:System.Data.Common.DbConnectionStringBuilder" /> instance.
        /// </summary>
        /// <param name="keyword">The key of the key/value pair to be removed from the connection string in this <see cref="T:System.Data.Common.DbConnectionStringBuilder" />.</param>
        /// <returns>
        /// <see langword="true" /> if the key existed within the connection string and was removed; <see langword="false" /> if the key could not be found.</returns>
        public override bool Remove(string keyword)
        {
            // The && short-circuits, so base.Remove runs only for the matching keyword. If the
            // keyword matches but is not currently set, base.Remove returns false and the field
            // keeps its value. The search then continues and ends in false.
            if (comparer.Compare(keyword, "Auto Cache") == 0 && base.Remove(keyword))
            {
                // The field goes back to its default only after the base entry is actually
                // removed, so the property and the connection string agree again.
                autoCache = false;
                return true;
            }
            if (comparer.Compare(keyword, "Cache Connection") == 0 && base.Remove(keyword))
            {
                cacheConnection = "";
                return true;
            }
            if (comparer.Compare(keyword, "Cache Location") == 0 && base.Remove(keyword))
            {
                cacheLocation = "";
                return true;
            }
            if (comparer.Compare(keyword, "Cache Metadata") == 0 && base.Remove(keyword))
            {
                cacheMetadata = false;
                return true;
            }
            if (comparer.Compare(keyword, "Cache Provider") == 0 && base.Remove(keyword))
            {
                cacheProvider = "";
                return true;
            }
            if (comparer.Compare(keyword, "Callback URL") == 0 && base.Remove(keyword))
            {
                callbackUrl = "";
                return true;
            }
            if (comparer.Compare(keyword, "Channel Id") == 0 && base.Remove(keyword))
            {
                channelId = "";
                return true;
            }
            if (comparer.Compare(keyword, "Content Owner Id") == 0 && base.Remove(keyword))
            {
                fennoNixwnerId = "";
                return true;
            }
            if (comparer.Compare(keyword, "Default Filter") == 0 && base.Remove(keyword))
            {
                // Removal restores "EndDate=Today", not "", to match Clear and the DefaultValue
                // attribute.
                defaultFilter = "EndDate=Today";
                return true;
            }
            if (comparer.Compare(keyword, "Firewall Password") == 0 && base.Remove(keyword))
            {
                firewallPassword = "";
                return true;
            }
            if (comparer.Compare(keyword, "Firewall Port") == 0 && base.Remove(keyword))
            {
                firewallPort = "";
                return true;
            }
            if (comparer.Compare(keyword, "Firewall Server") == 0 && base.Remove(keyword))
            {
                firewallServer = "";
                return true;
            }
            if (comparer.Compare(keyword, "Firewall Type") == 0 && base.Remove(keyword))
            {
                // Removal restores "NONE", the Clear default, rather than an empty string.
                firewallType = "NONE";
                return true;
            }
            if (comparer.Compare(keyword, "Firewall User") == 0 && base.Remove(keyword))
            {
                firewallUser = "";
                return true;
            }
            if (comparer.Compare(keyword, "Include Dual Table") == 0 && base.Remove(keyword))
            {
                includeDualTable = false;
                return true;
            }
            if (comparer.Compare(keyword, "Limit Key Size") == 0 && base.Remove(keyword))
            {
                limitKeySize = "255";
                return true;
            }
            if (comparer.Compare(keyword, "Location") == 0 && base.Remove(keyword))
            {
                location = "";
                return true;
            }
            if (comparer.Compare(keyword, "Logfile") == 0 && base.Remove(keyword))
            {
                logfile = "";
                return true;
            }
            if (comparer.Compare(keyword, "Map To Int") == 0 && base.Remove(keyword))
            {
                mapToInt = false;
                return true;
            }
            if (comparer.Compare(keyword, "Map To Long Varchar") == 0 && base.Remove(keyword))
            {
                mapToLongVarchar = "-1";
                return true;
            }
            if (comparer.Compare(keyword, "Map To WVarchar") == 0 && base.Remove(keyword))
            {
                // This bool defaults to true, so removing the keyword turns the mapping back on.
                mapToWVarchar = true;
                return true;
            }
            if (comparer.Compare(keyword, "Maximum Column Size") == 0 && base.Remove(keyword))
            {
                maximumColumnSize = "16000";
                return true;
            }
            if (comparer.Compare(keyword, "Max Log File Size") == 0 && base.Remove(keyword))
            {
                maxLogFileSize = "";
                return true;
            }
            if (comparer.Compare(keyword, "OAuth Client Id") == 0 && base.Remove(keyword))
            {
                oauthClientId = "";
                return true;
            }
            if (comparer.Compare(keyword, "OAuth Client Secret") == 0 && base.Remove(keyword))
            {
                oauthClientSecret = "";
                return true;
            }
            if (comparer.Compare(keyword, "Offline") == 0 && base.Remove(keyword))
            {
                offline = false;
                return true;
            }
            if (comparer.Compare(keyword, "Other") == 0 && base.Remove(keyword))
            {
                other = "";
                return true;
            }
            if (comparer.Compare(keyword, "Proxy Auth Scheme") == 0 && base.Remove(keyword))
            {
                proxyAuthScheme = "";
                return true;
            }
            if (comparer.Compare(keyword, "Proxy Auto Detect") == 0 && base.Remove(keyword))
            {
                // This bool also defaults to true, so removing the keyword turns auto detection
                // back on.
                proxyAutoDetect = true;
                return true;
            }
            if (comparer.Compare(keyword, "Proxy Password") == 0 && base.Remove(keyword))
            {
                proxyPassword = "";
                return true;
            }
            if (comparer.Compare(keyword, "Proxy Port") == 0 && base.Remove(keyword))
            {
                proxyPort = "";
                return true;
            }
            if (comparer.Compare(keyword, "Proxy Server") == 0 && base.Remove(keyword))
            {
                proxyServer = "";
                return true;
            }
            if (comparer.Compare(keyword, "Proxy SSL Type") == 0 && base.Remove(keyword))
            {
                proxySslType = "";
                return true;
            }
            if (comparer.Compare(keyword, "Proxy User") == 0 && base.Remove(keyword))
            {
                proxyUser = "";
                return true;
            }
            if (comparer.Compare(keyword, "Pseudo Columns") == 0 && base.Remove(keyword))
            {
                pseudoColumns = "";
                return true;
            }
            if (comparer.Compare(keyword, "Query Cache") == 0 && base.Remove(keyword))
            {
                queryCache = "";
                return true;
            }
            if (comparer.Compare(keyword, "Readonly") == 0 && base.Remove(keyword))
            {
                isReadonly = false;
                return true;
            }
            if (comparer.Compare(keyword, "RTK") == 0 && base.Remove(keyword))
            {
                rtk = "";
                return true;
            }
            if (comparer.Compare(keyword, "SSL Server Cert") == 0 && base.Remove(keyword))
            {
                sslServerCert = "";
                return true;
            }
            if (comparer.Compare(keyword, "Tables") == 0 && base.Remove(keyword))
            {
                tables = "";
                return true;
            }
            if (comparer.Compare(keyword, "Timeout") == 0 && base.Remove(keyword))
            {
                timeout = "60";
                return true;
            }
            if (comparer.Compare(keyword, "Upper Case Identifiers") == 0 && base.Remove(keyword))
            {
                upperCaseIdentifiers = false;
                return true;
            }
            if (comparer.Compare(keyword, "Verbosity") == 0 && base.Remove(keyword))
            {
                verbosity = "1";
                return true;
            }

            // An unknown keyword, or a known one that is not set, returns false without throwing.
            // This differs from the indexer, which throws on unknown keywords.
            return false;
        }

        /// <summary>
        /// The exception is returned, not thrown, so each caller throws it with its own throw
        /// statement.
        /// </summary>
        private Exception ExceptionKeyword(string keyword)
        {
            string template = "Keyword not supported: '{0}'";
            var ex = new ArgumentException(ErrorFactory.w(template, new object[] { keyword }));
            return ex;
        }

        private void SetValue(string keyword, object value)
        {
            // Every value is stored as text, so a bool appears in the connection string as "True"
            // or "False".
            base[keyword] = Convert.ToString(value);
        }

        private Dictionary<string, string> lookupCache = null;
        /// <summary>
        /// The dictionary is created on first use and shared with callers. Clear discards it, so a
        /// caller holding the old reference will not see entries added later.
        /// </summary>
        internal Dictionary<string, string> GetLookupCache()
        {
            if (lookupCache == null)
            {
                lookupCache = new Dictionary<string, string>();
            }
            return lookupCache;
        }

        private List<string> undocumentedProperties = null;
        /// <summary>
        /// The list is built once per instance and then reused. Changes to the registry value after
        /// the first call are not picked up.
        /// </summary>
        private List<string> GetUndocumentedProperties()
        {
            if (undocumentedProperties == null)
            {
                undocumentedProperties = GetBuiltInUndocumentedProperties();

                // Extra entries read from the driver registry are appended after the built-in
                // names, so the built-in list is always included.
                string undocumentedOptions = DriverRegistry.connectionSettings.Q("UndocumentedProperties");
                if (!string.IsNullOrEmpty(undocumentedOptions))
                {
                    // Each entry is lowercased and stripped of all whitespace, so " Max Rows " is
                    // stored as "maxrows". This matches the form of the built-in names.
                    string[] options = StringHelper.I(undocumentedOptions, true, ",");
                    for (int i = 0; i < options.Length; i++)
                    {
                        string option = options[i];
                        string key = Regex.Replace(option.ToLower(), "\\s+", string.Empty);
                        undocumentedProperties.Add(key);
                    }
                }
            }
            return undocumentedProperties;
        }

        private static List<string> GetBuiltInUndocumentedProperties()
        {
            // Entries are written lowercase with no spaces because registry entries are normalized
            // to that form. A new name added here must follow the same form to match.
            List<string> ret = new List<string>(new string[] { "allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "logfile", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "sslcert", "supportaccesslinkedmode", "timeout", "verbosity" });
            return ret;
        }
    }
}
