/*
 * Holds the provider's connection settings as typed fields and mirrors each one into the base
 * DbConnectionStringBuilder dictionary, so a setting can be read through its property or by
 * keyword. The constructor first calls Clear to put every field at its default, then hands the
 * caller's string, or an Offline-only default, to the base ConnectionString setter for parsing.
 * Each property setter updates its field and then writes the value, converted to a string, into
 * the base dictionary under the spaced display name. Remove and Clear reset both the field and the
 * base entry. A separate, lazily built list collects extra property names, lower-cased and
 * stripped of whitespace, from a built-in list plus a provider setting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Text.RegularExpressions;
namespace App.Results
{
    [DefaultProperty("OAuthClientId")]
    [TypeConverter(typeof(ConnectionStringBuilderConverter))]
    internal partial class HubSpotConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// One backing field per public property, holding the typed value that the property getters
        /// return. keyNames caches the keyword list built on the first Keys call. keyComparer makes
        /// Remove match keywords case-insensitively, so "timeout" matches "Timeout". customValues
        /// is created only on demand by GetCustomValues and is dropped again by Clear.
        /// </summary>
        private bool autoCache; private string cacheConnection; private string cacheLocation; private bool cacheMetadata; private string firewallPassword; private string firewallPort; private string firewallServer; private string firewallType; private string firewallUser; private string hubId; private bool includeDualTable; private string limitKeySize; private string location; private string logfile; private bool mapToInt; private string mapToLongVarchar; private bool mapToWVarchar; private string maximumColumnSize; private string maxLogFileSize; private string oauthClientId; private string oauthClientSecret; private bool offline; private string other; private string proxyAuthScheme; private bool proxyAutoDetect; private string proxyPassword; private string proxyPort; private string proxyServer; private string proxySslType; private string proxyUser; private string pseudoColumns; private string queryCache; private bool readOnly; private string rtk; private string sslCert; private string tables; private string timeout; private bool upperCaseIdentifiers; private string verbosity; private ReadOnlyCollection<string> keyNames = null; private StringComparer keyComparer = StringComparer.OrdinalIgnoreCase; private Dictionary<string, string> customValues;
        /// <summary>
        /// Built on first use by GetUndocumentedProperties and kept for the object's lifetime;
        /// Clear does not reset it.
        /// </summary>
        private List<string> undocumentedProperties;
        internal static char[] separators;

        /// <summary>
        /// Passing an empty string sends construction down the default branch of
        /// SetConnectionString, which produces "Offline=False".
        /// </summary>
        public HubSpotConnectionStringBuilder() : this("")
        {
        }

        /// <summary>
        /// A null or empty argument is treated the same as the parameterless constructor.
        /// </summary>
        public HubSpotConnectionStringBuilder(string connectionString)
        {
            // Resetting first means every typed field holds its documented default before any
            // keyword from the string is applied.
            Clear();
            // Parsing happens after Clear so that values from the string overwrite the defaults
            // and do not get reset by them.
            SetConnectionString(connectionString);
        }

        /// <summary>
        /// Replaces the whole string through the base setter instead of merging it into the current
        /// settings.
        /// </summary>
        public void SetConnectionString(string connectionString)
        {
            // Null and "" both count as no string, so the builder never ends up with an empty
            // connection string.
            if (string.IsNullOrEmpty(connectionString))
            {
                // With a freshly cleared builder this produces "Offline=False".
                base.ConnectionString = this.DefaultConnectionString();
            }
            else
            {
                base.ConnectionString = connectionString;
            }
        }

        /// <summary>
        /// Reads the current Offline field rather than a constant, so the result follows whatever
        /// Offline holds at call time.
        /// </summary>
        public string DefaultConnectionString()
        {
            // Boolean formatting gives capitalised text. For example, offline == true yields
            // "Offline=True" and the default false yields "Offline=False".
            return string.Format("Offline={0}", this.Offline);
        }

        /// <summary>
        /// Category and DisplayName drive grouping and labels in a property grid.
        /// RefreshProperties.All makes the grid re-read every property after this one changes.
        /// DefaultValue matches the value Clear assigns, so the grid can show this property as
        /// unchanged at its default.
        /// </summary>
        [Category("Caching")]
        [DisplayName("Auto Cache")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [Description("The AutoCache property controls automatic caching of data.")]
        public bool AutoCache
        {
            // Returns the typed field, not the base dictionary entry, so the default false is
            // returned even before the key has been written to the base.
            get
            {
                return this.autoCache;
            }

            set
            {
                // The field is updated before the base entry, so both views agree once the setter
                // returns.
                this.autoCache = value;
                // The bool is stored as text, so true becomes "True" in the base dictionary and in
                // the generated connection string.
                this.SetBaseValue("Auto Cache", value);
            }
        }

        /// <summary>
        /// Stored as raw text with no validation, including any separators or quoting the nested
        /// string contains.
        /// </summary>
        [Description("The connection string for the cache database.")]
        [Category("Caching")]
        [DisplayName("Cache Connection")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string CacheConnection
        {
            get
            {
                return this.cacheConnection;
            }

            set
            {
                this.cacheConnection = value;
                this.SetBaseValue("Cache Connection", value);
            }
        }

        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Cache Location")]
        [Description("Specifies the path to the cache when caching to a file.")]
        [Category("Caching")]
        public string CacheLocation
        {
            get
            {
                return this.cacheLocation;
            }

            set
            {
                this.cacheLocation = value;
                this.SetBaseValue("Cache Location", value);
            }
        }

        [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
        [Category("Caching")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [DisplayName("Cache Metadata")]
        public bool CacheMetadata
        {
            get
            {
                return this.cacheMetadata;
            }

            set
            {
                this.cacheMetadata = value;
                this.SetBaseValue("Cache Metadata", value);
            }
        }

        /// <summary>
        /// PasswordPropertyText masks the value in a property grid. It still goes into the base
        /// dictionary, and so into the connection string, as plain text.
        /// </summary>
        [Description("A password, if authentication is required to connect through a firewall.")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Firewall Password")]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        [Category("Firewall")]
        public string FirewallPassword
        {
            get
            {
                return this.firewallPassword;
            }

            set
            {
                this.firewallPassword = value;
                this.SetBaseValue("Firewall Password", value);
            }
        }

        /// <summary>
        /// Kept as a string, so a non-numeric port is accepted here without any check.
        /// </summary>
        [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Category("Firewall")]
        [DisplayName("Firewall Port")]
        public string FirewallPort
        {
            get
            {
                return this.firewallPort;
            }

            set
            {
                this.firewallPort = value;
                this.SetBaseValue("Firewall Port", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
        [Category("Firewall")]
        [DisplayName("Firewall Server")]
        public string FirewallServer
        {
            get
            {
                return this.firewallServer;
            }

            set
            {
                this.firewallServer = value;
                this.SetBaseValue("Firewall Server", value);
            }
        }

        /// <summary>
        /// The setter does not check the value against the ValidValues list, so any text can be
        /// stored. The default "NONE" set in Clear and Remove is one of the listed options.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("The type of firewall to connect through.")]
        [DisplayName("Firewall Type")]
        [TypeConverter(typeof(OptionListConverter))]
        [Category("Firewall")]
        [DefaultValue("NONE")]
        [ValidValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
        public string FirewallType
        {
            get
            {
                return this.firewallType;
            }

            set
            {
                this.firewallType = value;
                this.SetBaseValue("Firewall Type", value);
            }
        }

        [Category("Firewall")]
        [DisplayName("Firewall User")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("The user name to authenticate with the firewall.")]
        public string FirewallUser
        {
            get
            {
                return this.firewallUser;
            }

            set
            {
                this.firewallUser = value;
                this.SetBaseValue("Firewall User", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Authentication")]
        [Description("The Hub Id identifies the HubSpot account you are authenticating to.")]
        [DisplayName("Hub Id")]
        [DefaultValue("")]
        public string HubId
        {
            get
            {
                return this.hubId;
            }

            set
            {
                this.hubId = value;
                this.SetBaseValue("Hub Id", value);
            }
        }

        /// <summary>
        /// An empty category groups this property with the other unnamed-category settings in a
        /// property grid.
        /// </summary>
        [Category("")]
        [DisplayName("Include Dual Table")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        public bool IncludeDualTable
        {
            get
            {
                return this.includeDualTable;
            }

            set
            {
                this.includeDualTable = value;
                this.SetBaseValue("Include Dual Table", value);
            }
        }

        /// <summary>
        /// Numeric limits like this one are held as strings. "255" is both the DefaultValue and the
        /// value that Clear and Remove restore.
        /// </summary>
        [Category("")]
        [DisplayName("Limit Key Size")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("255")]
        [Description("The maximum length of a primary key column.")]
        public string LimitKeySize
        {
            get
            {
                return this.limitKeySize;
            }

            set
            {
                this.limitKeySize = value;
                this.SetBaseValue("Limit Key Size", value);
            }
        }

        /// <summary>
        /// The Editor attribute picks a folder-browsing editor in a property grid. The stored value
        /// is still a plain string.
        /// </summary>
        [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
        [DisplayName("Location")]
        [Editor(typeof(FolderPathEditor), typeof(UITypeEditor))]
        [Category("Schema")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public string Location
        {
            get
            {
                return this.location;
            }

            set
            {
                this.location = value;
                this.SetBaseValue("Location", value);
            }
        }

        /// <summary>
        /// Uses a file-path editor instead of the folder editor used by Location.
        /// </summary>
        [Category("Logging")]
        [DefaultValue("")]
        [Editor(typeof(FilePathEditor), typeof(UITypeEditor))]
        [DisplayName("Logfile")]
        [Description("A path to the log file.")]
        [RefreshProperties(RefreshProperties.All)]
        public string Logfile
        {
            get
            {
                return this.logfile;
            }

            set
            {
                this.logfile = value;
                this.SetBaseValue("Logfile", value);
            }
        }

        [DisplayName("Map To Int")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
        [Category("")]
        public bool MapToInt
        {
            get
            {
                return this.mapToInt;
            }

            set
            {
                this.mapToInt = value;
                this.SetBaseValue("Map To Int", value);
            }
        }

        /// <summary>
        /// The default "-1" is stored as text. Clear and Remove restore the same string.
        /// </summary>
        [Category("")]
        [DefaultValue("-1")]
        [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Map To Long Varchar")]
        public string MapToLongVarchar
        {
            get
            {
                return this.mapToLongVarchar;
            }

            set
            {
                this.mapToLongVarchar = value;
                this.SetBaseValue("Map To Long Varchar", value);
            }
        }

        /// <summary>
        /// One of two boolean properties that default to true. Clear and Remove both set it back to
        /// true, not false.
        /// </summary>
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(true)]
        [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
        [DisplayName("Map To WVarchar")]
        public bool MapToWVarchar
        {
            get
            {
                return this.mapToWVarchar;
            }

            set
            {
                this.mapToWVarchar = value;
                this.SetBaseValue("Map To WVarchar", value);
            }
        }

        [DisplayName("Maximum Column Size")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The maximum column size.")]
        [Category("")]
        [DefaultValue("16000")]
        public string MaximumColumnSize
        {
            get
            {
                return this.maximumColumnSize;
            }

            set
            {
                this.maximumColumnSize = value;
                this.SetBaseValue("Maximum Column Size", value);
            }
        }

        /// <summary>
        /// The size is kept as free text such as "10MB". No parsing happens here.
        /// </summary>
        [DefaultValue("")]
        [DisplayName("Max Log File Size")]
        [Category("Logging")]
        [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
        [RefreshProperties(RefreshProperties.All)]
        public string MaxLogFileSize
        {
            get
            {
                return this.maxLogFileSize;
            }

            set
            {
                this.maxLogFileSize = value;
                this.SetBaseValue("Max Log File Size", value);
            }
        }

        [Category("OAuth")]
        [DisplayName("OAuth Client Id")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
        public string OAuthClientId
        {
            get
            {
                return this.oauthClientId;
            }

            set
            {
                this.oauthClientId = value;
                this.SetBaseValue("OAuth Client Id", value);
            }
        }

        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("OAuth Client Secret")]
        [Category("OAuth")]
        [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
        public string OAuthClientSecret
        {
            get
            {
                return this.oauthClientSecret;
            }

            set
            {
                this.oauthClientSecret = value;
                this.SetBaseValue("OAuth Client Secret", value);
            }
        }

        /// <summary>
        /// DefaultConnectionString reads this property, so its value at the time of an empty-string
        /// SetConnectionString decides the generated text.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [Category("Caching")]
        [DisplayName("Offline")]
        [Description("Use offline mode to get the data from the cache instead of the live source.")]
        public bool Offline
        {
            get
            {
                return this.offline;
            }

            set
            {
                this.offline = value;
                this.SetBaseValue("Offline", value);
            }
        }

        [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
        [DefaultValue("")]
        [Category("")]
        [DisplayName("Other")]
        [RefreshProperties(RefreshProperties.All)]
        public string Other
        {
            get
            {
                return this.other;
            }

            set
            {
                this.other = value;
                this.SetBaseValue("Other", value);
            }
        }

        /// <summary>
        /// The DefaultValue is an empty string even though the description names a different
        /// default. What the field holds after Clear is "".
        /// </summary>
        [ValidValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        [TypeConverter(typeof(OptionListConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [DisplayName("Proxy Auth Scheme")]
        [Category("Proxy")]
        [Description("The proxy server authorization scheme (default: BASIC).")]
        public string ProxyAuthScheme
        {
            get
            {
                return this.proxyAuthScheme;
            }

            set
            {
                this.proxyAuthScheme = value;
                this.SetBaseValue("Proxy Auth Scheme", value);
            }
        }

        /// <summary>
        /// The other boolean defaulting to true. Remove resets it to true, matching Clear.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Proxy Auto Detect")]
        [Category("Proxy")]
        [DefaultValue(true)]
        [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
        public bool ProxyAutoDetect
        {
            get
            {
                return this.proxyAutoDetect;
            }

            set
            {
                this.proxyAutoDetect = value;
                this.SetBaseValue("Proxy Auto Detect", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Proxy")]
        [PasswordPropertyText(true)]
        [Description("A password, if authenticating with a proxy server.")]
        [DefaultValue("")]
        [DisplayName("Proxy Password")]
        public string ProxyPassword
        {
            get
            {
                return this.proxyPassword;
            }

            set
            {
                this.proxyPassword = value;
                this.SetBaseValue("Proxy Password", value);
            }
        }

        [DisplayName("Proxy Port")]
        [DefaultValue("")]
        [Category("Proxy")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The TCP port for the proxy ProxyServer (default: 80).")]
        public string ProxyPort
        {
            get
            {
                return this.proxyPort;
            }

            set
            {
                this.proxyPort = value;
                this.SetBaseValue("Proxy Port", value);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Proxy")]
        [DefaultValue("")]
        [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
        [DisplayName("Proxy Server")]
        public string ProxyServer
        {
            get
            {
                return this.proxyServer;
            }

            set
            {
                this.proxyServer = value;
                this.SetBaseValue("Proxy Server", value);
            }
        }

        [DisplayName("Proxy SSL Type")]
        [DefaultValue("")]
        [Category("Proxy")]
        [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
        [RefreshProperties(RefreshProperties.All)]
        [ValidValues("AUTO,ALWAYS,NEVER,TUNNEL")]
        [TypeConverter(typeof(OptionListConverter))]
        public string ProxySslType
        {
            get
            {
                return this.proxySslType;
            }

            set
            {
                this.proxySslType = value;
                this.SetBaseValue("Proxy SSL Type", value);
            }
        }

        [DisplayName("Proxy User")]
        [Description("A user name, if authentication is to be used for the proxy.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Proxy")]
        public string ProxyUser
        {
            get
            {
                return this.proxyUser;
            }

            set
            {
                this.proxyUser = value;
                this.SetBaseValue("Proxy User", value);
            }
        }

        [DisplayName("Pseudo Columns")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Category("")]
        [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
        public string PseudoColumns
        {
            get
            {
                return this.pseudoColumns;
            }

            set
            {
                this.pseudoColumns = value;
                this.SetBaseValue("Pseudo Columns", value);
            }
        }

        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
        [Category("Caching")]
        [DisplayName("Query Cache")]
        public string QueryCache
        {
            get
            {
                return this.queryCache;
            }

            set
            {
                this.queryCache = value;
                this.SetBaseValue("Query Cache", value);
            }
        }

        /// <summary>
        /// The keyword is "Readonly", with a lower-case o, while the backing field is readOnly.
        /// Remove and Keys both use the keyword spelling.
        /// </summary>
        [DisplayName("Readonly")]
        [Description("You can use this property to enforce read-only access to HubSpot from the provider.")]
        [DefaultValue(false)]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        public bool Readonly
        {
            get
            {
                return this.readOnly;
            }

            set
            {
                this.readOnly = value;
                this.SetBaseValue("Readonly", value);
            }
        }

        [Description("The runtime key used for licensing.")]
        [DefaultValue("")]
        [Category("")]
        [DisplayName("RTK")]
        [RefreshProperties(RefreshProperties.All)]
        public string Rtk
        {
            get
            {
                // Copies the field into a local and returns it, which behaves the same as
                // returning the field directly.
                string rtk = this.rtk;
                return rtk;
            }

            set
            {
                this.rtk = value;
                // The display name is upper-case "RTK". This keyword is what appears in the
                // connection string and in Keys.
                this.SetBaseValue("RTK", value);
            }
        }

        /// <summary>
        /// The multiline editor lets a property grid edit certificate text that spans several
        /// lines.
        /// </summary>
        [Category("")]
        [Description("The certificate to be accepted from the server when connecting using SSL.")]
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [DisplayName("SSL Cert")]
        public string SslCert
        {
            get
            {
                return this.sslCert;
            }

            set
            {
                this.sslCert = value;
                this.SetBaseValue("SSL Cert", value);
            }
        }

        [DisplayName("Tables")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
        [Category("Schema")]
        public string Tables
        {
            get
            {
                return this.tables;
            }

            set
            {
                this.tables = value;
                this.SetBaseValue("Tables", value);
            }
        }

        /// <summary>
        /// Like the other numeric settings, this is a string defaulting to "60". "timeout" also
        /// appears in the default undocumented-property list, in lower-case, unspaced form.
        /// </summary>
        [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
        [DefaultValue("60")]
        [Category("")]
        [DisplayName("Timeout")]
        [RefreshProperties(RefreshProperties.All)]
        public string Timeout
        {
            get
            {
                return this.timeout;
            }

            set
            {
                this.timeout = value;
                this.SetBaseValue("Timeout", value);
            }
        }

        [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
        [DisplayName("Upper Case Identifiers")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        public bool UpperCaseIdentifiers
        {
            get
            {
                return this.upperCaseIdentifiers;
            }

            set
            {
                this.upperCaseIdentifiers = value;
                this.SetBaseValue("Upper Case Identifiers", value);
            }
        }

        [Description("The verbosity level that determines the amount of detail included in the log file.")]
        [DisplayName("Verbosity")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("1")]
        [Category("Logging")]
        public string Verbosity
        {
            get
            {
                return this.verbosity;
            }

            set
            {
                this.verbosity = value;
                this.SetBaseValue("Verbosity", value);
            }
        }

        /// <summary>
        /// Reading goes to the base dictionary, while writing goes through the unshown helper p.
        /// Either direction throws ArgumentException instead of returning null.
        /// </summary>
        public override object this[string keyword]
        {
            get
            {
                // Seeded with null because TryGetValue overwrites it on every call.
                object found = null;
                object result;
                // Only entries actually present in the base dictionary are found. A keyword still
                // at its Clear default has never been written to the base, so reading it here
                // throws even though its property returns the default.
                if (base.TryGetValue(keyword, out found))
                {
                    result = found;
                }
                else
                {
                    // Unknown keywords and keywords not yet stored both end up here with the same
                    // message.
                    throw this.KeywordNotSupported(keyword);
                }

                return result;
            }

            set
            {
                // The returned flag tells whether p accepted the keyword. False means the keyword
                // is rejected.
                bool isSet = this.p(keyword, value);
                if (!isSet)
                {
                    // A rejected keyword raises instead of being silently ignored, so a misspelt
                    // keyword in a parsed string stops the parse.
                    throw this.KeywordNotSupported(keyword);
                }
            }
        }

        /// <summary>
        /// The typed backing fields and the custom-value map are reset here, and base.Clear empties
        /// the base dictionary. The constructor calls this
        /// before parsing so that every field starts at its documented default.
        /// </summary>
        public override void Clear()
        {
            // The base dictionary is emptied first. Until a setter writes them again, the fields
            // below exist only as typed values, not as base entries.
            base.Clear();
            this.autoCache = false;
            this.cacheConnection = "";
            this.cacheLocation = "";
            this.cacheMetadata = false;
            this.firewallPassword = "";
            this.firewallPort = "";
            this.firewallServer = "";
            // The same default string that the FirewallType DefaultValue attribute and Remove use.
            this.firewallType = "NONE";
            this.firewallUser = "";
            this.hubId = "";
            this.includeDualTable = false;
            this.limitKeySize = "255";
            this.location = "";
            this.logfile = "";
            this.mapToInt = false;
            this.mapToLongVarchar = "-1";
            // This setting and proxyAutoDetect are the only booleans reset to true.
            this.mapToWVarchar = true;
            this.maximumColumnSize = "16000";
            this.maxLogFileSize = "";
            this.oauthClientId = "";
            this.oauthClientSecret = "";
            this.offline = false;
            this.other = "";
            this.proxyAuthScheme = "";
            this.proxyAutoDetect = true;
            this.proxyPassword = "";
            this.proxyPort = "";
            this.proxyServer = "";
            this.proxySslType = "";
            this.proxyUser = "";
            this.pseudoColumns = "";
            this.queryCache = "";
            this.readOnly = false;
            this.rtk = "";
            this.sslCert = "";
            this.tables = "";
            this.timeout = "60";
            this.upperCaseIdentifiers = false;
            this.verbosity = "1";
            // Setting the map to null means the next GetCustomValues call creates a fresh, empty
            // dictionary instead of returning earlier custom entries.
            this.customValues = null;
        }

        /// <summary>
        /// Returns the fixed list of supported keywords, not the keys currently stored, so the
        /// count stays at 39 whatever has been set.
        /// </summary>
        public override ICollection Keys
        {
            get
            {
                List<string> list;
                // The list is built once and then reused by every later call.
                if (this.keyNames == null)
                {
                    // The order here follows the property declarations, and each name matches the
                    // keyword the matching setter writes.
                    list = new List<string>();
                    list.Add("Auto Cache");
                    list.Add("Cache Connection");
                    list.Add("Cache Location");
                    list.Add("Cache Metadata");
                    list.Add("Firewall Password");
                    list.Add("Firewall Port");
                    list.Add("Firewall Server");
                    list.Add("Firewall Type");
                    list.Add("Firewall User");
                    list.Add("Hub Id");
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
                    list.Add("SSL Cert");
                    list.Add("Tables");
                    list.Add("Timeout");
                    list.Add("Upper Case Identifiers");
                    list.Add("Verbosity");
                    // Wrapping a copied array in ReadOnlyCollection stops callers from adding or
                    // removing keywords through the returned collection.
                    this.keyNames = new ReadOnlyCollection<string>(list.ToArray());
                }

                // The cached collection is returned as the non-generic ICollection that the base
                // API expects.
                ICollection keys = keyNames;
                return keys;
            }
        }

        /// <summary>
        /// Returns true only when the keyword names a supported setting and the base dictionary
        /// actually held it. The typed field is reset only in that case, and unknown keywords
        /// return false rather than throwing.
        /// </summary>
        public override bool Remove(string keyword)
        {
            bool result;
            // Each branch checks the name case-insensitively before calling base.Remove, so the
            // entry is removed only for its own keyword. If a keyword matches but is not stored,
            // base.Remove returns false, the later branches cannot match, and the result is false
            // with the field left as it was.
            if (this.keyComparer.Compare(keyword, "Auto Cache") == 0 && base.Remove(keyword))
            {
                this.autoCache = false;
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Cache Connection") == 0 && base.Remove(keyword))
            {
                this.cacheConnection = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Cache Location") == 0 && base.Remove(keyword))
            {
                this.cacheLocation = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Cache Metadata") == 0 && base.Remove(keyword))
            {
                this.cacheMetadata = false;
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Firewall Password") == 0 && base.Remove(keyword))
            {
                this.firewallPassword = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Firewall Port") == 0 && base.Remove(keyword))
            {
                this.firewallPort = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Firewall Server") == 0 && base.Remove(keyword))
            {
                this.firewallServer = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Firewall Type") == 0 && base.Remove(keyword))
            {
                // The reset values mirror the ones in Clear. For example, removing "firewall type"
                // puts the field back to "NONE".
                this.firewallType = "NONE";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Firewall User") == 0 && base.Remove(keyword))
            {
                this.firewallUser = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Hub Id") == 0 && base.Remove(keyword))
            {
                this.hubId = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Include Dual Table") == 0 && base.Remove(keyword))
            {
                this.includeDualTable = false;
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Limit Key Size") == 0 && base.Remove(keyword))
            {
                this.limitKeySize = "255";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Location") == 0 && base.Remove(keyword))
            {
                this.location = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Logfile") == 0 && base.Remove(keyword))
            {
                this.logfile = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Map To Int") == 0 && base.Remove(keyword))
            {
                this.mapToInt = false;
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Map To Long Varchar") == 0 && base.Remove(keyword))
            {
                // Removing "Map To Long Varchar" restores the string "-1", not an empty string.
                this.mapToLongVarchar = "-1";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Map To WVarchar") == 0 && base.Remove(keyword))
            {
                this.mapToWVarchar = true;
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Maximum Column Size") == 0 && base.Remove(keyword))
            {
                this.maximumColumnSize = "16000";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Max Log File Size") == 0 && base.Remove(keyword))
            {
                this.maxLogFileSize = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "OAuth Client Id") == 0 && base.Remove(keyword))
            {
                this.oauthClientId = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "OAuth Client Secret") == 0 && base.Remove(keyword))
            {
                this.oauthClientSecret = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Offline") == 0 && base.Remove(keyword))
            {
                this.offline = false;
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Other") == 0 && base.Remove(keyword))
            {
                this.other = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Proxy Auth Scheme") == 0 && base.Remove(keyword))
            {
                this.proxyAuthScheme = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Proxy Auto Detect") == 0 && base.Remove(keyword))
            {
                this.proxyAutoDetect = true;
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Proxy Password") == 0 && base.Remove(keyword))
            {
                this.proxyPassword = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Proxy Port") == 0 && base.Remove(keyword))
            {
                this.proxyPort = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Proxy Server") == 0 && base.Remove(keyword))
            {
                this.proxyServer = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Proxy SSL Type") == 0 && base.Remove(keyword))
            {
                this.proxySslType = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Proxy User") == 0 && base.Remove(keyword))
            {
                this.proxyUser = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Pseudo Columns") == 0 && base.Remove(keyword))
            {
                this.pseudoColumns = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Query Cache") == 0 && base.Remove(keyword))
            {
                this.queryCache = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Readonly") == 0 && base.Remove(keyword))
            {
                this.readOnly = false;
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "RTK") == 0 && base.Remove(keyword))
            {
                this.rtk = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "SSL Cert") == 0 && base.Remove(keyword))
            {
                this.sslCert = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Tables") == 0 && base.Remove(keyword))
            {
                this.tables = "";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Timeout") == 0 && base.Remove(keyword))
            {
                // Example: after Timeout = "30", Remove("TIMEOUT") matches "Timeout", deletes the
                // base entry, sets the field back to "60" and returns true. A second call returns
                // false because the entry is gone.
                this.timeout = "60";
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Upper Case Identifiers") == 0 && base.Remove(keyword))
            {
                this.upperCaseIdentifiers = false;
                result = true;
            }
            else if (this.keyComparer.Compare(keyword, "Verbosity") == 0 && base.Remove(keyword))
            {
                this.verbosity = "1";
                result = true;
            }
            else
            {
                // Reached for unsupported keywords and for supported ones that were not stored.
                // customValues is never changed by Remove.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Builds the exception without throwing it, so callers write "throw
        /// this.KeywordNotSupported(keyword)" and the throw stays visible at the call site.
        /// </summary>
        private Exception KeywordNotSupported(string keyword)
        {
            // The offending keyword is passed as the single argument for the {0} placeholder in
            // the message template.
            Exception result = new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[]
            {
                keyword
            }));
            return result;
        }

        /// <summary>
        /// Shared by every property setter so that the base dictionary always stores text, whatever
        /// the property's type.
        /// </summary>
        private void SetBaseValue(string keyword, object value)
        {
            // Convert.ToString turns true into "True" and passes strings through unchanged.
            // Indexer reads therefore return strings even for boolean properties.
            base[keyword] = Convert.ToString(value);
        }

        /// <summary>
        /// Creates the map lazily on first request and afterwards returns the same instance.
        /// Callers add to this live dictionary rather than to a copy.
        /// </summary>
        internal Dictionary<string, string> GetCustomValues()
        {
            if (this.customValues == null)
            {
                this.customValues = new Dictionary<string, string>();
            }

            return this.customValues;
        }

        /// <summary>
        /// Builds the list once per builder. The built-in names come first, followed by any names
        /// from the provider setting.
        /// </summary>
        private List<string> GetUndocumentedProperties()
        {
            // Later calls skip the setting lookup entirely and return the cached list, even if the
            // setting changes.
            if (this.undocumentedProperties == null)
            {
                // Starts from a new list each time it is built, so adding configured names below
                // does not affect the built-in list.
                this.undocumentedProperties = HubSpotConnectionStringBuilder.GetDefaultUndocumentedProperties();
                // The setting is looked up under the key "UndocumentedProperties". A missing or
                // empty value leaves only the built-in names.
                string text = App.Items.ProviderSettings.p.U("UndocumentedProperties");
                if (!string.IsNullOrEmpty(text))
                {
                    // The text is split on commas. The result is then walked index by index.
                    string[] array = App.Items.AttributeHelper.A(text, true, ",");
                    int num = 0;
                    // Visits indices 0 through array.Length - 1 and stops once num passes the last
                    // index. An empty array adds nothing.
                    while (true)
                    {
                        int num2 = num;
                        int num3 = array.Length - 1;
                        if (num2 > num3)
                        {
                            break;
                        }

                        string property = array[num];
                        // Normalises each name to the same form as the built-in entries. For
                        // example, " Cache Command Timeout " becomes "cachecommandtimeout".
                        string item = Regex.Replace(property.ToLower(), "\\s+", string.Empty);
                        // No duplicate check is made, so a configured name that already appears
                        // among the built-in ones, such as "timeout", ends up in the list twice.
                        this.undocumentedProperties.Add(item);
                        num++;
                    }
                }
            }

            return this.undocumentedProperties;
        }

        /// <summary>
        /// Returns a new list on every call, so callers may change their copy freely.
        /// </summary>
        static private List<string> GetDefaultUndocumentedProperties()
        {
            // The entries are already lower-case with no spaces, the same form that
            // GetUndocumentedProperties gives configured names.
            List<string> result = new List<string>(new string[]
            {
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
            // The caller owns the returned list, and later additions to it do not affect other
            // calls.
            return result;
        }

    }
}
