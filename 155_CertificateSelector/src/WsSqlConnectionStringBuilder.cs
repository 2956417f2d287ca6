/*
 * Builds and reads connection strings for a web-service SQL data source, holding each of 41
 * settings in two places: a typed private field that the public property returns, and a string
 * entry in the base DbConnectionStringBuilder dictionary that makes up the ConnectionString text.
 * Every property setter writes its field first and then the base entry through SetBaseValue, while
 * Clear and Remove put fields back to one shared set of defaults and drop base entries.
 * Construction runs Clear and then ApplyConnectionString, which falls back to a text built from
 * Offline when the input is null or empty. The indexer turns unknown keywords into an
 * ArgumentException, Keys reports the fixed list of supported names, and two lazily built members
 * supply a per-instance lookup dictionary and a list of normalized property names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace CertificateSelector
{
    [System.ComponentModel.DefaultProperty("Url")]
    [System.ComponentModel.TypeConverter(typeof(SettingsTypeConverter))]
    internal partial class WsSqlConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder
    {
        /// <summary>
        /// Backing field for AutoCache; like every bool field here it starts false or true in
        /// Clear, and its base entry text is "True" or "False" once the property is set.
        /// </summary>
        private bool autoCache;

        /// <summary>
        /// The string fields below keep the value exactly as assigned, while the base entry keeps
        /// Convert.ToString of it, so a null assignment leaves null here but an empty string in the
        /// base entry.
        /// </summary>
        private string cacheConnection;

        private string cacheLocation;

        private bool cacheMetadata;

        /// <summary>
        /// Cluster is the one authentication field whose Clear and Remove default is not empty:
        /// both put back "hthor", which matches the DefaultValue attribute on the property.
        /// </summary>
        private string cluster;

        private string firewallPassword;

        private string firewallPort;

        private string firewallServer;

        /// <summary>
        /// Holds any string. The ValueList of NONE, TUNNEL, SOCKS4 and SOCKS5 on the property is
        /// attribute data for the designer converter, and the setter does not check against it, so
        /// "socks5" or "x" is stored as given. Clear and Remove reset it to "NONE".
        /// </summary>
        private string firewallType;

        private string firewallUser;

        private bool includeDualTable;

        /// <summary>
        /// Numeric settings such as this one ("255" by default) are kept as text and never parsed
        /// here, so a value like "abc" is accepted and passed through to the connection string
        /// unchanged.
        /// </summary>
        private string limitKeySize;

        private string location;

        private string logfile;

        private bool mapToInt;

        /// <summary>
        /// Defaults to the text "-1" in Clear and Remove; the value is not read as a number
        /// anywhere in this class.
        /// </summary>
        private string mapToLongVarchar;

        /// <summary>
        /// One of the two bool settings whose default is true rather than false (the other is
        /// proxyAutoDetect), set in both Clear and Remove.
        /// </summary>
        private bool mapToWVarchar;

        private string maximumColumnSize;

        private string maxLogFileSize;

        /// <summary>
        /// Offline is the only setting that feeds GetDefaultConnectionString, so its value at the
        /// moment an empty connection string is applied decides the fallback text.
        /// </summary>
        private bool offline;

        private string other;

        private string password;

        private string proxyAuthScheme;

        private bool proxyAutoDetect;

        private string proxyPassword;

        private string proxyPort;

        private string proxyServer;

        private string proxySslType;

        private string proxyUser;

        private string pseudoColumns;

        private string queryCache;

        /// <summary>
        /// Backs the Readonly property; the field name differs from the property and from its
        /// "Readonly" keyword, so searches by one name will not find the others.
        /// </summary>
        private bool isReadonly;

        private string rtk;

        private string sslCert;

        private string tables;

        /// <summary>
        /// Holds the timeout as text, "60" after Clear. The same lowercase word "timeout" also sits
        /// in the default undocumented list, which is separate from this field.
        /// </summary>
        private string timeout;

        private bool upperCaseIdentifiers;

        private string url;

        private string user;

        private string verbosity;

        private string version;

        /// <summary>
        /// Per-instance string dictionary created on first use by GetLookupCache and dropped to
        /// null by Clear, so a Clear also throws away anything stored in it.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> lookupCache;

        /// <summary>
        /// Filled once by GetUndocumentedProperties and kept for the life of the instance; Clear
        /// does not reset it.
        /// </summary>
        private System.Collections.Generic.List<string> undocumentedProperties;

        /// <summary>
        /// Chains to the string constructor with an empty string, which makes ApplyConnectionString
        /// take its default path, so a new builder starts with ConnectionString "Offline=False".
        /// </summary>
        public WsSqlConnectionStringBuilder() : this(string.Empty)
        {
        }

        /// <summary>
        /// Cached read-only list of supported key names, built on the first read of Keys and then
        /// reused; Clear leaves it in place because the names never change.
        /// </summary>
        private System.Collections.ObjectModel.ReadOnlyCollection<string> keys = null;

        /// <summary>
        /// Case-insensitive ordinal comparison used by RemovesKey, so Remove("proxy port") matches
        /// the "Proxy Port" name; the base dictionary also looks keys up case-insensitively.
        /// </summary>
        private System.StringComparer comparer = System.StringComparer.OrdinalIgnoreCase;

        //
        // Summary:
        //     Initializes a new instance of the connection string builder.
        public WsSqlConnectionStringBuilder(string connectionString)
        {
            // Clear runs first so every field holds its default before any text is parsed; keys
            // missing from the given connection string then keep those defaults rather than the
            // zero values the runtime gives new fields.
            this.Clear();
            // Loads the argument or, when it is null or empty, the default text; either way the
            // result goes through the ConnectionString setter.
            this.ApplyConnectionString(connectionString);
        }

        //
        // Summary:
        //     Applies the given connection string, or the default one when it is empty.
        [System.Runtime.CompilerServices.SpecialName]
        public void ApplyConnectionString(string connectionString)
        {
            // Null and empty both count as no value; a string of spaces is not empty and is passed
            // on to the ConnectionString setter as is.
            bool hasValue = !string.IsNullOrEmpty(connectionString);
            if (!hasValue)
            {
                // Example: with Offline left false after Clear, GetDefaultConnectionString returns
                // "Offline=False", so that is what the builder is given. Assigning
                // ConnectionString lets the base class parse the text and store each pair through
                // this type's Clear and indexer.
                this.ConnectionString = this.GetDefaultConnectionString();
            }
            else
            {
                // A non-empty string is handed straight to the base setter; keywords it contains
                // that the indexer does not accept raise the ArgumentException from
                // CreateKeywordNotSupportedException.
                this.ConnectionString = connectionString;
            }
        }

        /// <summary>
        /// Builds the fallback text from the current Offline field alone; string.Format turns the
        /// bool into "True" or "False", giving "Offline=False" or "Offline=True".
        /// </summary>
        public System.String GetDefaultConnectionString()
        {
            return string.Format("Offline={0}", this.Offline);
        }

        //
        //  Summary:
        //     The AutoCache property controls automatic caching of data.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.Description("The AutoCache property controls automatic caching of data.")]
        [System.ComponentModel.DisplayName("Auto Cache")]
        [System.ComponentModel.DefaultValue(false)]
        public bool AutoCache
        {
            get
            {
                return this.autoCache;
            }

            set
            {
                // Field first, then base entry: the getter reads only the field, so both writes
                // are needed for the property and ConnectionString to agree. The base entry holds
                // "True" or "False" from Convert.ToString.
                this.autoCache = value;
                this.SetBaseValue("Auto Cache", value);
            }
        }

        //
        // Summary:
        //     The connection string for the cache database.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The connection string for the cache database.")]
        [System.ComponentModel.DisplayName("Cache Connection")]
        public string CacheConnection
        {
            get
            {
                return this.cacheConnection;
            }

            set
            {
                // A null value here is kept as null in the field, while SetBaseValue stores an
                // empty string under "Cache Connection".
                this.cacheConnection = value;
                this.SetBaseValue("Cache Connection", value);
            }
        }

        //
        // Summary:
        //     Specifies the path to the cache when caching to a file.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Cache Location")]
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.Description("Specifies the path to the cache when caching to a file.")]
        [System.ComponentModel.DefaultValue("")]
        public string CacheLocation
        {
            get
            {
                return this.cacheLocation;
            }

            set
            {
                this.cacheLocation = value;
                // The key text passed to SetBaseValue matches the DisplayName attribute and the
                // entry in Keys; changing one without the others breaks lookup and Remove for this
                // setting.
                this.SetBaseValue("Cache Location", value);
            }
        }

        //
        // Summary:
        //     Whether or not to cache the table metadata. The cache will be stored in memory unless
        //     CacheConnection or CacheLocation are set.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DisplayName("Cache Metadata")]
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool CacheMetadata
        {
            get
            {
                return this.cacheMetadata;
            }

            set
            {
                this.cacheMetadata = value;
                // Stored in the base dictionary as "True" or "False", not as a bool, so reading
                // base entries returns strings for every setting.
                this.SetBaseValue("Cache Metadata", value);
            }
        }

        //
        //  Summary:
        //     The name of the target cluster.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Authentication")]
        [System.ComponentModel.Description("The name of the target cluster.")]
        [System.ComponentModel.DisplayName("Cluster")]
        [System.ComponentModel.DefaultValue("hthor")]
        [ConnectionSetting]
        public string Cluster
        {
            get
            {
                return this.cluster;
            }

            set
            {
                this.cluster = value;
                // Assigning an empty string here does not restore "hthor"; only Clear or
                // Remove("Cluster") put the default back.
                this.SetBaseValue("Cluster", value);
            }
        }

        //
        // Summary:
        //     A password, if authentication is required to connect through a firewall.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.PasswordPropertyText(true)]
        [System.ComponentModel.Category("Firewall")]
        [System.ComponentModel.Description("A password, if authentication is required to connect through a firewall.")]
        [System.ComponentModel.DisplayName("Firewall Password")]
        [System.ComponentModel.DefaultValue("")]
        public string FirewallPassword
        {
            get
            {
                return this.firewallPassword;
            }

            set
            {
                this.firewallPassword = value;
                // Written into the base dictionary like every other value, so the password text
                // becomes part of the ConnectionString string produced by the base class.
                this.SetBaseValue("Firewall Password", value);
            }
        }

        //
        // Summary:
        //     The TCP port for the firewall FirewallServer
        //     -- see the description of the FirewallServer option for details.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Firewall")]
        [System.ComponentModel.Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
        [System.ComponentModel.DisplayName("Firewall Port")]
        [System.ComponentModel.DefaultValue("")]
        public string FirewallPort
        {
            get
            {
                return this.firewallPort;
            }

            set
            {
                this.firewallPort = value;
                // Any text is accepted as a port; nothing checks that it is a number or in range.
                this.SetBaseValue("Firewall Port", value);
            }
        }

        //
        // Summary:
        //     Specify a firewall name or IP address to authenticate requested connections, if
        //     necessary.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Firewall")]
        [System.ComponentModel.Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
        [System.ComponentModel.DisplayName("Firewall Server")]
        [System.ComponentModel.DefaultValue("")]
        public string FirewallServer
        {
            get
            {
                return this.firewallServer;
            }

            set
            {
                this.firewallServer = value;
                // Stored as given; the setter does not look at FirewallType, so a server can be
                // set while the type is still "NONE".
                this.SetBaseValue("Firewall Server", value);
            }
        }

        //
        // Summary:
        //     The type of firewall to connect through.
        [ValueList("NONE,TUNNEL,SOCKS4,SOCKS5")]
        [System.ComponentModel.DefaultValue("NONE")]
        [System.ComponentModel.Category("Firewall")]
        [System.ComponentModel.Description("The type of firewall to connect through.")]
        [System.ComponentModel.DisplayName("Firewall Type")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.TypeConverter(typeof(ValueListConverter))]
        public string FirewallType
        {
            get
            {
                return this.firewallType;
            }

            set
            {
                this.firewallType = value;
                // Example: setting "SOCKS5" stores "SOCKS5" in the field and under the "Firewall
                // Type" key; setting "bogus" stores "bogus" the same way.
                this.SetBaseValue("Firewall Type", value);
            }
        }

        //
        // Summary:
        //     The user name to authenticate with the firewall.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Firewall")]
        [System.ComponentModel.Description("The user name to authenticate with the firewall.")]
        [System.ComponentModel.DisplayName("Firewall User")]
        [System.ComponentModel.DefaultValue("")]
        public string FirewallUser
        {
            get
            {
                return this.firewallUser;
            }

            set
            {
                this.firewallUser = value;
                // Same two-step write as the other settings, under the key "Firewall User".
                this.SetBaseValue("Firewall User", value);
            }
        }

        //
        // Summary:
        //     Set this property to mock the Oracle DUAL table for better compatibility with Oracle
        //     database.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        [System.ComponentModel.DisplayName("Include Dual Table")]
        [System.ComponentModel.DefaultValue(false)]
        public bool IncludeDualTable
        {
            get
            {
                return this.includeDualTable;
            }

            set
            {
                this.includeDualTable = value;
                // Base entry becomes "True" or "False"; Remove puts the field back to false.
                this.SetBaseValue("Include Dual Table", value);
            }
        }

        //
        // Summary:
        //     The maximum length of a primary key column.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("The maximum length of a primary key column.")]
        [System.ComponentModel.DisplayName("Limit Key Size")]
        [System.ComponentModel.DefaultValue("255")]
        public string LimitKeySize
        {
            get
            {
                return this.limitKeySize;
            }

            set
            {
                this.limitKeySize = value;
                // Kept as text, so "0", "-5" or "255" all pass through unchanged; "255" is the
                // Clear default.
                this.SetBaseValue("Limit Key Size", value);
            }
        }

        //
        // Summary:
        //     A path to the directory that contains the schema files defining tables, views,
        //     and stored procedures.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Editor(typeof(DirectoryPathEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
        [System.ComponentModel.Category("Schema")]
        [System.ComponentModel.DisplayName("Location")]
        [System.ComponentModel.DefaultValue("")]
        public string Location
        {
            get
            {
                return this.location;
            }

            set
            {
                this.location = value;
                // The key "Location" is compared as a whole string in Remove, so it never matches
                // "Cache Location" even though one name contains the other.
                this.SetBaseValue("Location", value);
            }
        }

        /// <summary>
        /// Path to a log file. The attribute editor is only metadata for property grids; the setter
        /// below accepts any text, including an empty path.
        /// </summary>
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Logging")]
        [System.ComponentModel.Editor(typeof(FilePathEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Description("A path to the log file.")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.DisplayName("Logfile")]
        public string Logfile
        {
            get
            {
                return this.logfile;
            }

            set
            {
                this.logfile = value;
                // Writes under "Logfile", one word, which is the spelling Keys and Remove use.
                this.SetBaseValue("Logfile", value);
            }
        }

        //
        // Summary:
        //     This property controls whether or not the long type maps to SQL_INTEGER instead
        //     of SQL_BIGINT. It is false by default.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
        [System.ComponentModel.DisplayName("Map To Int")]
        [System.ComponentModel.DefaultValue(false)]
        public bool MapToInt
        {
            get
            {
                return this.mapToInt;
            }

            set
            {
                this.mapToInt = value;
                // Base entry holds "True" or "False"; the default after Clear or Remove is false.
                this.SetBaseValue("Map To Int", value);
            }
        }

        //
        // Summary:
        //     This property controls whether or not a column is returned as SQL_LONGVARCHAR.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        [System.ComponentModel.DisplayName("Map To Long Varchar")]
        [System.ComponentModel.DefaultValue("-1")]
        public string MapToLongVarchar
        {
            get
            {
                return this.mapToLongVarchar;
            }

            set
            {
                this.mapToLongVarchar = value;
                // Example: assigning "-1" (the default) still adds a "Map To Long Varchar=-1" pair
                // to ConnectionString, because the setter writes the base entry whatever the value
                // is.
                this.SetBaseValue("Map To Long Varchar", value);
            }
        }

        //
        // Summary:
        //     This property controls whether or not string types map to SQL_WVARCHAR instead
        //     of SQL_VARCHAR. It is set by default.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
        [System.ComponentModel.DisplayName("Map To WVarchar")]
        [System.ComponentModel.DefaultValue(true)]
        public bool MapToWVarchar
        {
            get
            {
                return this.mapToWVarchar;
            }

            set
            {
                this.mapToWVarchar = value;
                // Remove resets this field to true, not false, to match its default.
                this.SetBaseValue("Map To WVarchar", value);
            }
        }

        //
        // Summary:
        //     The maximum column size.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("The maximum column size.")]
        [System.ComponentModel.DisplayName("Maximum Column Size")]
        [System.ComponentModel.DefaultValue("16000")]
        public string MaximumColumnSize
        {
            get
            {
                return this.maximumColumnSize;
            }

            set
            {
                this.maximumColumnSize = value;
                // Default "16000" is text; any string is kept.
                this.SetBaseValue("Maximum Column Size", value);
            }
        }

        //
        // Summary:
        //     A string specifying the maximum size in bytes for a log file (ex: 10MB).  When
        //     the limit is hit, a new log is created in the same folder with the date and time
        //     appended to the end.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Logging")]
        [System.ComponentModel.Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
        [System.ComponentModel.DisplayName("Max Log File Size")]
        [System.ComponentModel.DefaultValue("")]
        public string MaxLogFileSize
        {
            get
            {
                return this.maxLogFileSize;
            }

            set
            {
                this.maxLogFileSize = value;
                // The size text, such as "10MB", is stored without being parsed or checked here.
                this.SetBaseValue("Max Log File Size", value);
            }
        }

        //
        // Summary:
        //     Use offline mode to get the data from the cache instead of the live source.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.Description("Use offline mode to get the data from the cache instead of the live source.")]
        [System.ComponentModel.DisplayName("Offline")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Offline
        {
            get
            {
                return this.offline;
            }

            set
            {
                this.offline = value;
                // Setting Offline after construction changes the field and the base entry but not
                // the fallback text already applied; GetDefaultConnectionString reads the field
                // only when it is called.
                this.SetBaseValue("Offline", value);
            }
        }

        //
        // Summary:
        //     The other parameters necessary to connect to a data source, such as username and
        //     password, when applicable.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
        [System.ComponentModel.DisplayName("Other")]
        [System.ComponentModel.DefaultValue("")]
        public string Other
        {
            get
            {
                return this.other;
            }

            set
            {
                this.other = value;
                // Stored as one opaque string under "Other"; if it contains semicolons or equals
                // signs, quoting in the final connection text is left to the base class.
                this.SetBaseValue("Other", value);
            }
        }

        //
        // Summary:
        //     The password of the HPCC System account used to authenticate to the WsSQL Web server.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [ConnectionSetting]
        [System.ComponentModel.Category("Authentication")]
        [System.ComponentModel.PasswordPropertyText(true)]
        [System.ComponentModel.Description("The password of the HPCC System account used to authenticate to the WsSQL Web server.")]
        [System.ComponentModel.DisplayName("Password")]
        [System.ComponentModel.DefaultValue("")]
        public string Password
        {
            get
            {
                return this.password;
            }

            set
            {
                this.password = value;
                // Written to the base dictionary as plain text, so it appears in ConnectionString
                // like any other value.
                this.SetBaseValue("Password", value);
            }
        }

        //
        // Summary:
        //     The proxy server authorization scheme (default: BASIC).
        [ValueList("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        [System.ComponentModel.TypeConverter(typeof(ValueListConverter))]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.Description("The proxy server authorization scheme (default: BASIC).")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.DisplayName("Proxy Auth Scheme")]
        public string ProxyAuthScheme
        {
            get
            {
                return this.proxyAuthScheme;
            }

            set
            {
                this.proxyAuthScheme = value;
                // The ValueList is attribute data only; the setter stores whatever string it
                // receives. Clear and Remove reset this to an empty string.
                this.SetBaseValue("Proxy Auth Scheme", value);
            }
        }

        //
        // Summary:
        //     This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect
        //     to FALSE to use custom proxy settings. This  takes precedence over other proxy
        //     settings.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
        [System.ComponentModel.DisplayName("Proxy Auto Detect")]
        [System.ComponentModel.DefaultValue(true)]
        public bool ProxyAutoDetect
        {
            get
            {
                return this.proxyAutoDetect;
            }

            set
            {
                this.proxyAutoDetect = value;
                // Remove resets this to true, so removing the key turns automatic proxy detection
                // back on rather than off.
                this.SetBaseValue("Proxy Auto Detect", value);
            }
        }

        //
        // Summary:
        //     A password, if authenticating with a proxy server.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.PasswordPropertyText(true)]
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.Description("A password, if authenticating with a proxy server.")]
        [System.ComponentModel.DisplayName("Proxy Password")]
        [System.ComponentModel.DefaultValue("")]
        public string ProxyPassword
        {
            get
            {
                return this.proxyPassword;
            }

            set
            {
                this.proxyPassword = value;
                // Same field-then-base write as the other proxy settings.
                this.SetBaseValue("Proxy Password", value);
            }
        }

        //
        // Summary:
        //     The TCP port for the proxy ProxyServer (default: 80).
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.Description("The TCP port for the proxy ProxyServer (default: 80).")]
        [System.ComponentModel.DisplayName("Proxy Port")]
        [System.ComponentModel.DefaultValue("")]
        public string ProxyPort
        {
            get
            {
                return this.proxyPort;
            }

            set
            {
                this.proxyPort = value;
                // Any text is stored; Clear and Remove reset it to an empty string.
                this.SetBaseValue("Proxy Port", value);
            }
        }

        //
        // Summary:
        //     If a proxy server is given, then the HTTP request is sent to the proxy instead
        //     of the specified server.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
        [System.ComponentModel.DisplayName("Proxy Server")]
        [System.ComponentModel.DefaultValue("")]
        public string ProxyServer
        {
            get
            {
                return this.proxyServer;
            }

            set
            {
                this.proxyServer = value;
                // Stored as given under "Proxy Server".
                this.SetBaseValue("Proxy Server", value);
            }
        }

        //
        // Summary:
        //     The SSL type to use when connecting to the proxy server (default: AUTO).
        [ValueList("AUTO,ALWAYS,NEVER,TUNNEL")]
        [System.ComponentModel.TypeConverter(typeof(ValueListConverter))]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.DisplayName("Proxy SSL Type")]
        public string ProxySslType
        {
            get
            {
                return this.proxySslType;
            }

            set
            {
                this.proxySslType = value;
                // Written under "Proxy SSL Type"; the "SSL" casing must match Keys and Remove,
                // although lookups ignore case.
                this.SetBaseValue("Proxy SSL Type", value);
            }
        }

        //
        // Summary:
        //     A user name, if authentication is to be used for the proxy.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.Description("A user name, if authentication is to be used for the proxy.")]
        [System.ComponentModel.DisplayName("Proxy User")]
        [System.ComponentModel.DefaultValue("")]
        public string ProxyUser
        {
            get
            {
                return this.proxyUser;
            }

            set
            {
                this.proxyUser = value;
                // Stored under "Proxy User"; a null value leaves the field null and the base entry
                // empty.
                this.SetBaseValue("Proxy User", value);
            }
        }

        //
        // Summary:
        //     Indicates whether or not to include pseudo columns as columns to the table.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("Indicates whether or not to include pseudo columns as columns to the table.")]
        [System.ComponentModel.DisplayName("Pseudo Columns")]
        [System.ComponentModel.DefaultValue("")]
        public string PseudoColumns
        {
            get
            {
                return this.pseudoColumns;
            }

            set
            {
                this.pseudoColumns = value;
                // Kept as free text under "Pseudo Columns"; nothing parses it here.
                this.SetBaseValue("Pseudo Columns", value);
            }
        }

        //
        // Summary:
        //     The time duration, in seconds, for which the in-memory cached data is reused.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
        [System.ComponentModel.DisplayName("Query Cache")]
        [System.ComponentModel.DefaultValue("")]
        public string QueryCache
        {
            get
            {
                return this.queryCache;
            }

            set
            {
                this.queryCache = value;
                // The number of seconds is text and is not parsed here.
                this.SetBaseValue("Query Cache", value);
            }
        }

        //
        // Summary:
        //     You can use this property to enforce read-only access to HPCC from the provider.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("You can use this property to enforce read-only access to HPCC from the provider.")]
        [System.ComponentModel.DisplayName("Readonly")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Readonly
        {
            get
            {
                return this.isReadonly;
            }

            set
            {
                this.isReadonly = value;
                // The property is Readonly, the field isReadonly and the key "Readonly"; all three
                // refer to the same setting.
                this.SetBaseValue("Readonly", value);
            }
        }

        //
        // Summary:
        //     The runtime key used for licensing.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("The runtime key used for licensing.")]
        [System.ComponentModel.DisplayName("RTK")]
        [System.ComponentModel.DefaultValue("")]
        public string Rtk
        {
            get
            {
                // Returns the field as assigned, so after a null assignment the getter gives null
                // while the base entry holds an empty string.
                string result = this.rtk;
                return result;
            }

            set
            {
                this.rtk = value;
                // Stored under the key "RTK" in capitals, matching Keys and Remove.
                this.SetBaseValue("RTK", value);
            }
        }

        //
        // Summary:
        //     The certificate to be accepted from the server when connecting using SSL.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("The certificate to be accepted from the server when connecting using SSL.")]
        [System.ComponentModel.DisplayName("SSL Cert")]
        [System.ComponentModel.DefaultValue("TRUSTED")]
        public string SslCert
        {
            get
            {
                return this.sslCert;
            }

            set
            {
                this.sslCert = value;
                // Remove resets this to "TRUSTED", not to an empty string.
                this.SetBaseValue("SSL Cert", value);
            }
        }

        //
        // Summary:
        //     Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Schema")]
        [System.ComponentModel.Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
        [System.ComponentModel.DisplayName("Tables")]
        [System.ComponentModel.DefaultValue("")]
        public string Tables
        {
            get
            {
                return this.tables;
            }

            set
            {
                this.tables = value;
                // Example: "TableA,TableB,TableC" is stored as one string; the list is not split
                // here.
                this.SetBaseValue("Tables", value);
            }
        }

        //
        // Summary:
        //     The value in seconds until the timeout error is thrown, canceling the operation.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
        [System.ComponentModel.DisplayName("Timeout")]
        [System.ComponentModel.DefaultValue("60")]
        public string Timeout
        {
            get
            {
                return this.timeout;
            }

            set
            {
                this.timeout = value;
                // Example: assigning "120" stores "120" in both places; Remove("Timeout") later
                // brings the field back to "60".
                this.SetBaseValue("Timeout", value);
            }
        }

        //
        // Summary:
        //     Report all identifiers in uppercase. This is the default for Oracle databases and
        //     thus allows better integration with Oracle tools such as the Oracle Database Gateway.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("")]
        [System.ComponentModel.Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
        [System.ComponentModel.DisplayName("Upper Case Identifiers")]
        [System.ComponentModel.DefaultValue(false)]
        public bool UpperCaseIdentifiers
        {
            get
            {
                return this.upperCaseIdentifiers;
            }

            set
            {
                this.upperCaseIdentifiers = value;
                // Base entry holds "True" or "False"; Clear and Remove reset it to false.
                this.SetBaseValue("Upper Case Identifiers", value);
            }
        }

        //
        // Summary:
        //     The root URL of the Organization or the HPCC system WsSQL Web services file. Specify
        //     both the server and port. For example, http://server:port.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [ConnectionSetting]
        [System.ComponentModel.Category("Authentication")]
        [System.ComponentModel.Description("The root URL of the Organization or the HPCC system WsSQL Web services file. Specify both the server and port. For example, http://server:port.")]
        [System.ComponentModel.DisplayName("Url")]
        [System.ComponentModel.DefaultValue("")]
        public string Url
        {
            get
            {
                return this.url;
            }

            set
            {
                this.url = value;
                // Url is the DefaultProperty named on the class, so designers open on it, but the
                // setter treats it like any other string setting.
                this.SetBaseValue("Url", value);
            }
        }

        //
        // Summary:
        //     The username of the HPCC System account used to authenticate to the server.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Authentication")]
        [System.ComponentModel.Description("The username of the HPCC System account used to authenticate to the server.")]
        [System.ComponentModel.DisplayName("User")]
        [ConnectionSetting]
        [System.ComponentModel.DefaultValue("")]
        public string User
        {
            get
            {
                return this.user;
            }

            set
            {
                this.user = value;
                // The key "User" is checked in Remove only after "Upper Case Identifiers" and
                // "Url", but whole-string comparison keeps the order from mattering.
                this.SetBaseValue("User", value);
            }
        }

        //
        // Summary:
        //     The verbosity level that determines the amount of detail included in the log file.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.Category("Logging")]
        [System.ComponentModel.Description("The verbosity level that determines the amount of detail included in the log file.")]
        [System.ComponentModel.DisplayName("Verbosity")]
        [System.ComponentModel.DefaultValue("1")]
        public string Verbosity
        {
            get
            {
                return this.verbosity;
            }

            set
            {
                this.verbosity = value;
                // Default "1" is text; any level string is accepted.
                this.SetBaseValue("Verbosity", value);
            }
        }

        //
        // Summary:
        //     The WsSQL Web server version.
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [ConnectionSetting]
        [System.ComponentModel.Category("Authentication")]
        [System.ComponentModel.Description("The WsSQL Web server version.")]
        [System.ComponentModel.DisplayName("Version")]
        [System.ComponentModel.DefaultValue("1")]
        public string Version
        {
            get
            {
                // Reads the field without this., which is the same field as in the other getters.
                return version;
            }

            set
            {
                version = value;
                // Stored under "Version"; Clear and Remove reset the field to "1".
                this.SetBaseValue("Version", value);
            }
        }

        //
        // Summary:
        //     Gets or sets the value associated with the supplied key; an unsupported key throws.
        public override System.Object this[string keyword]
        {
            get
            {
                // The getter relies on TryGetValue; when it reports false, the keyword is treated
                // as unsupported and an ArgumentException is thrown rather than returning null.
                object value = null;
                bool found = this.TryGetValue(keyword, out value);
                if (!found)
                {
                    // Example: this["Nope"] fails the lookup and throws ArgumentException with the
                    // message built from "Keyword not supported: '{0}'" and "Nope".
                    throw this.CreateKeywordNotSupportedException(keyword);
                }
                return value;
            }

            set
            {
                // The setter hands the raw keyword and object to TrySetValue; when it returns
                // false the call ends in the same ArgumentException as the getter, which is what
                // the base ConnectionString setter meets for unknown keywords while parsing.
                bool applied = this.TrySetValue(keyword, value);
                if (!applied)
                {
                    throw this.CreateKeywordNotSupportedException(keyword);
                }
            }
        }

        //
        // Summary:
        //     Resets every setting to its default value.
        public override void Clear()
        {
            // Empties the base dictionary first; the field resets below never call SetBaseValue,
            // so after Clear the ConnectionString text is empty even though every property reports
            // its default.
            base.Clear();
            this.autoCache = false;
            this.cacheConnection = "";
            this.cacheLocation = "";
            this.cacheMetadata = false;
            // Non-empty defaults set here ("hthor", "NONE", "255", "-1", true for mapToWVarchar
            // and proxyAutoDetect, "16000", "TRUSTED", "60", "1") must match the ones in Remove
            // and the DefaultValue attributes for the three to agree.
            this.cluster = "hthor";
            this.firewallPassword = "";
            this.firewallPort = "";
            this.firewallServer = "";
            this.firewallType = "NONE";
            this.firewallUser = "";
            this.includeDualTable = false;
            this.limitKeySize = "255";
            this.location = "";
            this.logfile = "";
            this.mapToInt = false;
            this.mapToLongVarchar = "-1";
            this.mapToWVarchar = true;
            this.maximumColumnSize = "16000";
            this.maxLogFileSize = "";
            this.offline = false;
            this.other = "";
            this.password = "";
            this.proxyAuthScheme = "";
            this.proxyAutoDetect = true;
            this.proxyPassword = "";
            this.proxyPort = "";
            this.proxyServer = "";
            this.proxySslType = "";
            this.proxyUser = "";
            this.pseudoColumns = "";
            this.queryCache = "";
            this.isReadonly = false;
            this.rtk = "";
            this.sslCert = "TRUSTED";
            this.tables = "";
            this.timeout = "60";
            this.upperCaseIdentifiers = false;
            this.url = "";
            this.user = "";
            this.verbosity = "1";
            this.version = "1";
            // Dropping the lookup cache means the next GetLookupCache call builds a new empty
            // dictionary; undocumentedProperties and keys are kept.
            this.lookupCache = null;
        }


        //
        // Summary:
        //     Gets a System.Collections.ICollection containing the supported keys.
        public override System.Collections.ICollection Keys
        {
            get
            {
                // Built once per instance; later reads return the same ReadOnlyCollection.
                if (this.keys == null)
                {
                    // Unlike the base Keys, which lists only stored entries, this fixed list
                    // always reports all 41 supported names, whether or not they are set. Its
                    // order and spelling match the SetBaseValue keys and the checks in Remove.
                    string[] names = new string[]
                    {
                        "Auto Cache",
                        "Cache Connection",
                        "Cache Location",
                        "Cache Metadata",
                        "Cluster",
                        "Firewall Password",
                        "Firewall Port",
                        "Firewall Server",
                        "Firewall Type",
                        "Firewall User",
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
                        "Proxy Auth Scheme",
                        "Proxy Auto Detect",
                        "Proxy Password",
                        "Proxy Port",
                        "Proxy Server",
                        "Proxy SSL Type",
                        "Proxy User",
                        "Pseudo Columns",
                        "Query Cache",
                        "Readonly",
                        "RTK",
                        "SSL Cert",
                        "Tables",
                        "Timeout",
                        "Upper Case Identifiers",
                        "Url",
                        "User",
                        "Verbosity",
                        "Version"
                    };
                    // The ReadOnlyCollection wraps the array, and nothing else holds the array, so
                    // callers cannot change the list.
                    this.keys = new System.Collections.ObjectModel.ReadOnlyCollection<string>(names);
                }
                return this.keys;
            }
        }

        //
        // Summary:
        //     Removes the entry with the specified key and resets the matching setting to its default.
        public override System.Boolean Remove(string keyword)
        {
            // Each line compares the keyword with one name and, on a match, removes the base entry
            // and resets the field. Example: Remove("timeout") matches "Timeout", removes the
            // stored entry and sets timeout to "60".
            if (this.RemovesKey(keyword, "Auto Cache")) { this.autoCache = false; return true; }
            if (this.RemovesKey(keyword, "Cache Connection")) { this.cacheConnection = ""; return true; }
            if (this.RemovesKey(keyword, "Cache Location")) { this.cacheLocation = ""; return true; }
            if (this.RemovesKey(keyword, "Cache Metadata")) { this.cacheMetadata = false; return true; }
            if (this.RemovesKey(keyword, "Cluster")) { this.cluster = "hthor"; return true; }
            if (this.RemovesKey(keyword, "Firewall Password")) { this.firewallPassword = ""; return true; }
            if (this.RemovesKey(keyword, "Firewall Port")) { this.firewallPort = ""; return true; }
            if (this.RemovesKey(keyword, "Firewall Server")) { this.firewallServer = ""; return true; }
            if (this.RemovesKey(keyword, "Firewall Type")) { this.firewallType = "NONE"; return true; }
            if (this.RemovesKey(keyword, "Firewall User")) { this.firewallUser = ""; return true; }
            if (this.RemovesKey(keyword, "Include Dual Table")) { this.includeDualTable = false; return true; }
            if (this.RemovesKey(keyword, "Limit Key Size")) { this.limitKeySize = "255"; return true; }
            if (this.RemovesKey(keyword, "Location")) { this.location = ""; return true; }
            if (this.RemovesKey(keyword, "Logfile")) { this.logfile = ""; return true; }
            if (this.RemovesKey(keyword, "Map To Int")) { this.mapToInt = false; return true; }
            if (this.RemovesKey(keyword, "Map To Long Varchar")) { this.mapToLongVarchar = "-1"; return true; }
            if (this.RemovesKey(keyword, "Map To WVarchar")) { this.mapToWVarchar = true; return true; }
            if (this.RemovesKey(keyword, "Maximum Column Size")) { this.maximumColumnSize = "16000"; return true; }
            if (this.RemovesKey(keyword, "Max Log File Size")) { this.maxLogFileSize = ""; return true; }
            // When a name matches but the base holds no such entry, base.Remove returns false, the
            // field is left as it is, and the search runs on through the remaining names to the
            // final false.
            if (this.RemovesKey(keyword, "Offline")) { this.offline = false; return true; }
            if (this.RemovesKey(keyword, "Other")) { this.other = ""; return true; }
            if (this.RemovesKey(keyword, "Password")) { this.password = ""; return true; }
            if (this.RemovesKey(keyword, "Proxy Auth Scheme")) { this.proxyAuthScheme = ""; return true; }
            if (this.RemovesKey(keyword, "Proxy Auto Detect")) { this.proxyAutoDetect = true; return true; }
            if (this.RemovesKey(keyword, "Proxy Password")) { this.proxyPassword = ""; return true; }
            if (this.RemovesKey(keyword, "Proxy Port")) { this.proxyPort = ""; return true; }
            if (this.RemovesKey(keyword, "Proxy Server")) { this.proxyServer = ""; return true; }
            if (this.RemovesKey(keyword, "Proxy SSL Type")) { this.proxySslType = ""; return true; }
            if (this.RemovesKey(keyword, "Proxy User")) { this.proxyUser = ""; return true; }
            if (this.RemovesKey(keyword, "Pseudo Columns")) { this.pseudoColumns = ""; return true; }
            if (this.RemovesKey(keyword, "Query Cache")) { this.queryCache = ""; return true; }
            if (this.RemovesKey(keyword, "Readonly")) { this.isReadonly = false; return true; }
            if (this.RemovesKey(keyword, "RTK")) { this.rtk = ""; return true; }
            if (this.RemovesKey(keyword, "SSL Cert")) { this.sslCert = "TRUSTED"; return true; }
            if (this.RemovesKey(keyword, "Tables")) { this.tables = ""; return true; }
            if (this.RemovesKey(keyword, "Timeout")) { this.timeout = "60"; return true; }
            if (this.RemovesKey(keyword, "Upper Case Identifiers")) { this.upperCaseIdentifiers = false; return true; }
            if (this.RemovesKey(keyword, "Url")) { this.url = ""; return true; }
            if (this.RemovesKey(keyword, "User")) { this.user = ""; return true; }
            if (this.RemovesKey(keyword, "Verbosity")) { this.verbosity = "1"; return true; }
            if (this.RemovesKey(keyword, "Version")) { this.version = "1"; return true; }
            // Reached for unknown keywords and for known keywords with no stored base entry; no
            // exception is thrown in either case.
            return false;
        }

        /// <summary>
        /// True only when keyword equals name ignoring case and the base dictionary held and
        /// removed that entry; the &amp;&amp; makes base.Remove run only after a name match.
        /// </summary>
        private bool RemovesKey(string keyword, string name)
        {
            return comparer.Compare(keyword, name) == 0 && base.Remove(keyword);
        }

        private System.Exception CreateKeywordNotSupportedException(string keyword)
        {
            // The single quotes around the placeholder frame the rejected keyword in the message.
            string format = "Keyword not supported: '{0}'";
            System.Exception exception;
            object[] arguments = new object[1];
            arguments[0] = keyword;
            // The message comes from MessageFormatter.u, given the format and the keyword, and is
            // wrapped in an ArgumentException that the indexer throws.
            exception = new System.ArgumentException(MessageFormatter.u(format, arguments));
            return exception;
        }

        /// <summary>
        /// Every property setter funnels through here, so each stored base value is a string.
        /// </summary>
        private void SetBaseValue(string keyword, object value)
        {
            // Convert.ToString gives "True"/"False" for bools and an empty string for null; the
            // base indexer then stores that text under the keyword.
            base[keyword] = System.Convert.ToString(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal System.Collections.Generic.Dictionary<string, string> GetLookupCache()
        {
            System.Collections.Generic.Dictionary<string, string> result;
            // Creates the dictionary on first call and again after Clear has nulled it; otherwise
            // returns the same instance, so callers share and can change its contents.
            bool exists = !(this.lookupCache == null);
            if (!exists)
            {
                // Uses the default string comparer, so unlike the builder's keys this dictionary's
                // keys are case-sensitive.
                this.lookupCache = new System.Collections.Generic.Dictionary<string, string>();
            }
            result = this.lookupCache;
            return result;
        }

        /// <summary>Gets the normalized names of the undocumented properties.</summary>
        [System.Runtime.CompilerServices.SpecialName]
        private System.Collections.Generic.List<string> GetUndocumentedProperties()
        {
            string configured, name, normalized;
            System.Collections.Generic.List<string> result;
            // Filled only on the first call per instance; later calls return the cached list even
            // if the configured string has changed since.
            bool loaded = !(undocumentedProperties == null);
            if (!loaded)
            {
                // Starts from the 22 built-in lowercase names, then appends any extra names found
                // under "UndocumentedProperties".
                this.undocumentedProperties = CreateDefaultUndocumentedProperties();
                // ConfigurationReader.o.f is asked for the "UndocumentedProperties" entry; a null
                // or empty result leaves just the built-in names.
                configured = ConfigurationReader.o.f("UndocumentedProperties");
                bool hasConfigured = !string.IsNullOrEmpty(configured);
                if (hasConfigured)
                {
                    // StringUtil.G is given the configured text, true and a comma, and each string
                    // in the array it returns is normalized and added.
                    string[] parts = StringUtil.G(configured, true, ",");
                    for (int index = 0; index < parts.Length; index++)
                    {
                        name = parts[index];
                        // Lowercases and strips every run of whitespace, so "Max Log Size" becomes
                        // "maxlogsize", the same shape as the built-in names. Duplicates are not
                        // filtered, so a configured "Timeout" adds a second "timeout".
                        normalized = System.Text.RegularExpressions.Regex.Replace(name.ToLower(), "\\s+", string.Empty);
                        this.undocumentedProperties.Add(normalized);
                    }
                }
            }
            // Returns the live list, not a copy, so changes a caller makes to it persist for the
            // instance.
            result = this.undocumentedProperties;
            return result;
        }

        private static System.Collections.Generic.List<string> CreateDefaultUndocumentedProperties()
        {
            System.Collections.Generic.List<string> result;
            // Each call returns a new list built from these 22 names, already lowercase with no
            // spaces to match the normalized form used for configured entries.
            result = new System.Collections.Generic.List<string>(new string[] { "allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "supportaccesslinkedmode", "timeout" });
            return result;
        }

    }
}
