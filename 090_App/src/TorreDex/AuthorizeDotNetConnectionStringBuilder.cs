/*
 * Holds the settings of a data connection as a DbConnectionStringBuilder, keeping each known
 * setting twice: in a typed backing field read by the public properties, and as a string in the
 * base dictionary from which the base builds the ConnectionString text. Each typed property setter
 * writes the field and then the base entry. The indexer reaches those setters through TrySetValue,
 * and Clear and Remove reset both copies to the same defaults. Keys may arrive in any case and
 * spacing, because TryGetValue and TrySetValue strip whitespace before matching. Unknown keys go
 * into a separate extras dictionary if they are on an allowed list or validation is off; otherwise
 * the indexer throws. The constructor must run Clear and settle validation before it applies the
 * first connection string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using App.Items;

namespace TorreDex
{
    /// <summary>
    /// DefaultProperty names LoginID as the property a property grid selects first. The
    /// TypeConverter attribute attaches the named converter type to the class as a whole.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(AuthorizeDotNetConnectionStringBuilderPropertySorter))]
    [System.ComponentModel.DefaultProperty("LoginID")]
    public class AuthorizeDotNetConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// Passes an empty string, which the ConnectionString setter replaces with
        /// GetDefaultConnectionString. A new builder therefore starts with Offline=False in its
        /// base dictionary rather than empty. Trace: this("") runs Clear, then the empty value
        /// becomes "Offline=False", which the base parses and assigns back through the indexer, so
        /// SetValue stores "False" under "Offline".
        /// </summary>
        public AuthorizeDotNetConnectionStringBuilder() : this("") { }
        /// <summary>
        /// Backing fields for the typed properties. Each one mirrors the string stored under the
        /// property's spaced key in the base dictionary. The setters write both copies, and Clear
        /// and Remove reset both, so code that writes a field directly lets the two drift apart.
        /// Numeric-looking settings such as _Timeout, _LimitKeySize and _MaximumColumnSize are held
        /// as strings. This class never parses or range-checks them, so Timeout = "abc" is stored
        /// exactly as given.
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
        private bool _IncludeDualTable;
        private string _LimitKeySize;
        private string _Location;
        private string _Logfile;
        private string _LoginID;
        private bool _MapToInt;
        private string _MapToLongVarchar;
        private bool _MapToWVarchar;
        private string _MaximumColumnSize;
        private string _MaxLogFileSize;
        private bool _Offline;
        private string _Other;
        private string _ProxyAuthScheme;
        private bool _ProxyAutoDetect;
        private string _ProxyPassword;
        private string _ProxyPort;
        private string _ProxyServer;
        private string _ProxySSLType;
        private string _ProxyUser;
        private string _PseudoColumns;
        private string _QueryCache;
        private bool _Readonly;
        private string _RTK;
        private string _SSLServerCert;
        private string _Tables;
        private string _Timeout;
        private string _TransactionKey;
        private bool _UpperCaseIdentifiers;
        private string _Url;
        private string _Verbosity;

        /// <summary>
        /// Extra settings that have no typed property, keyed by their lowercased, whitespace-free
        /// names. UndocumentedProperties creates the dictionary on first use and Clear sets it back
        /// to null. These entries are never written to the base dictionary, so they never appear in
        /// the ConnectionString text.
        /// </summary>
        private Dictionary<string, string> _undocumentedProperties;
        /// <summary>
        /// Lowercased, whitespace-free names that TrySetValue accepts as extra settings.
        /// ProviderUndocumentedPropertyList builds the list once per instance, and Clear leaves it
        /// in place.
        /// </summary>
        private List<string> _providerUndocumentedPropertyList;

        /// <summary>
        /// When false, TrySetValue stores any unmatched key as an extra setting instead of
        /// returning false, so the indexer never throws for an unknown keyword. The constructor
        /// settles this flag before the first connection string is applied, and nothing changes it
        /// afterwards.
        /// </summary>
        private bool validateConnectionProperties = true;

        /// <summary>
        /// Cached result of Keys. It is built on the first read and never reset, because the
        /// keyword list it holds is fixed in code.
        /// </summary>
        private ReadOnlyCollection<string> _validKeyWords = null;
        /// <summary>
        /// Ordinal, case-insensitive comparison used by every keyword match, so "LOGIN ID" and
        /// "login id" select the same setting; culture plays no part in the match.
        /// </summary>
        private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Order matters here. Clear gives the fields their defaults, the validation switch is
        /// settled, and only then is the connection string applied, because applying it runs
        /// TrySetValue for each key and may read Offline for the default string. An unknown key
        /// throws ArgumentException from this constructor while validation is on, and a non-boolean
        /// value for a boolean key throws FormatException.
        /// </summary>
        public AuthorizeDotNetConnectionStringBuilder(string connString)
            : base()
        {
            // Without this call the fields would keep the language defaults, for example null for
            // _Timeout and false for _MapToWVarchar and _ProxyAutoDetect, instead of "60", true
            // and true.
            Clear();
            // When this settings lookup returns true for "HasDynamicProperty", keyword validation
            // is switched off for this instance. The lookup happens only here, so a later change
            // to that setting does not affect an existing builder.
            if (App.Items.ProviderSettings.p.w("HasDynamicProperty")) { validateConnectionProperties = false; }
            // Assigns through this class's property rather than the base one, so an empty input is
            // replaced by the default string and a non-empty one is rebuilt before the base parses
            // it.
            ConnectionString = connString;
        }

        /// <summary>
        /// Hides the base property with new instead of overriding it, so this setter runs only when
        /// the builder is used through this class's own type. Through a DbConnectionStringBuilder
        /// reference the base setter runs directly, without the empty-string default or the rebuild
        /// below.
        /// </summary>
        public new string ConnectionString
        {
            // Returns the text the base builds from its dictionary. Only typed settings are in it,
            // because extras are kept in a separate dictionary.
            get { return base.ConnectionString; }
            set
            {
                // Null and empty input are treated alike: both fall back to the default string, so
                // assigning an empty value never leaves the base dictionary empty. Offline keeps
                // its current value across the reset, since the default string is built from it.
                if (string.IsNullOrEmpty(value))
                    base.ConnectionString = GetDefaultConnectionString();
                else
                {
                    // The input is read pair by pair with ConnectionStringParser and written back
                    // as text before the base ever sees it. For a pair whose Q is "Other" and
                    // whose u is null, the text gains Other=''; so the key still reaches the base
                    // parser, with an empty quoted value, instead of being dropped.
                    ConnectionStringParser parser = new ConnectionStringParser(value);
                    string s = "";
                    // The loop calls f() until it returns null. Each returned pair adds one Q=u
                    // segment ended by a semicolon, in the order the pairs arrive.
                    for (ConnectionStringPair prop; (prop = parser.f()) != null; )
                        s += prop.Q + "=" + (prop.u == null ? "''" : prop.u) + ";";
                    // The base setter parses s, calls the overridden Clear, then assigns each pair
                    // through the overridden indexer. Every key therefore passes through
                    // TrySetValue, and fields, base entries and extras are rebuilt from this
                    // string alone, so settings made before this assignment are lost.
                    base.ConnectionString = s;
                }
            }
        }

        /// <summary>
        /// Formats the current Offline value, giving "Offline=False" or "Offline=True", since a
        /// bool formats as False or True. At construction Clear has already set _Offline to false,
        /// so the result there is "Offline=False". If Offline is true and ConnectionString is later
        /// set to "", every other setting resets but Offline=True is kept.
        /// </summary>
        public string GetDefaultConnectionString()
        {
            return string.Format("Offline={0}", Offline);
        }

        /// <summary>
        /// You can use this property to enforce read-only access to Authorize.Net from the provider.
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("You can use this property to enforce read-only access to Authorize.Net from the provider.")]
        [System.ComponentModel.DisplayName("Readonly")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public bool Readonly
        {
            get { return _Readonly; }
            // Its keyword is "Readonly" with no space. Keys, Remove and Clear use the same
            // spelling, and TryGetValue and TrySetValue match it as "readonly". Like every setter,
            // it sets the field first and then the base entry, storing the bool as the string
            // "True" or "False".
            set
            {
                _Readonly = value;
                SetValue("Readonly", value);
            }
        }


        #region Connection Properties

        /// <summary>
        /// The AutoCache property controls automatic caching of data.
        /// </summary>
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("The AutoCache property controls automatic caching of data.")]
        [System.ComponentModel.DisplayName("Auto Cache")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public bool AutoCache
        {
            get { return _AutoCache; }
            // An example of the setter pattern every typed property follows. AutoCache = true sets
            // _AutoCache, SetValue writes "True" under "Auto Cache", and ConnectionString then
            // contains Auto Cache=True. The key passed to SetValue must match the spelling in Keys
            // and Remove, or Remove("Auto Cache") would not find the stored entry.
            set
            {
                _AutoCache = value;
                SetValue("Auto Cache", value);
            }
        }

        /// <summary>
        /// The connection string for the cache database.
        /// </summary>
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The connection string for the cache database.")]
        [System.ComponentModel.DisplayName("Cache Connection")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string CacheConnection
        {
            get { return _CacheConnection; }
            set
            {
                _CacheConnection = value;
                SetValue("Cache Connection", value);
            }
        }

        /// <summary>
        /// Specifies the path to the cache when caching to a file.
        /// </summary>
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("Specifies the path to the cache when caching to a file.")]
        [System.ComponentModel.DisplayName("Cache Location")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string CacheLocation
        {
            get { return _CacheLocation; }
            set
            {
                _CacheLocation = value;
                SetValue("Cache Location", value);
            }
        }

        /// <summary>
        /// Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.
        /// </summary>
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
        [System.ComponentModel.DisplayName("Cache Metadata")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public bool CacheMetadata
        {
            get { return _CacheMetadata; }
            set
            {
                _CacheMetadata = value;
                SetValue("Cache Metadata", value);
            }
        }

        /// <summary>
        /// The name of the provider to be used to cache data.
        /// </summary>
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The name of the provider to be used to cache data.")]
        [System.ComponentModel.DisplayName("Cache Provider")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string CacheProvider
        {
            get { return _CacheProvider; }
            set
            {
                _CacheProvider = value;
                SetValue("Cache Provider", value);
            }
        }

        /// <summary>
        /// A password, if authentication is required to connect through a firewall.
        /// </summary>
        [System.ComponentModel.Category("Firewall")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("A password, if authentication is required to connect through a firewall.")]
        [System.ComponentModel.DisplayName("Firewall Password")]
        [System.ComponentModel.PasswordPropertyText(true)]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string FirewallPassword
        {
            // PasswordPropertyText changes only how a property grid displays the value. The setter
            // stores it in the base dictionary like any other string.
            get { return _FirewallPassword; }
            set
            {
                _FirewallPassword = value;
                SetValue("Firewall Password", value);
            }
        }

        /// <summary>
        /// The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.
        /// </summary>
        [System.ComponentModel.Category("Firewall")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
        [System.ComponentModel.DisplayName("Firewall Port")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string FirewallPort
        {
            get { return _FirewallPort; }
            set
            {
                _FirewallPort = value;
                SetValue("Firewall Port", value);
            }
        }

        /// <summary>
        /// Specify a firewall name or IP address to authenticate requested connections, if necessary.
        /// </summary>
        [System.ComponentModel.Category("Firewall")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
        [System.ComponentModel.DisplayName("Firewall Server")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string FirewallServer
        {
            get { return _FirewallServer; }
            set
            {
                _FirewallServer = value;
                SetValue("Firewall Server", value);
            }
        }

        /// <summary>
        /// The type of firewall to connect through.
        /// </summary>
        [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
        [System.ComponentModel.Category("Firewall")]
        [System.ComponentModel.DefaultValue("NONE")]
        [System.ComponentModel.Description("The type of firewall to connect through.")]
        [System.ComponentModel.DisplayName("Firewall Type")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.TypeConverter(typeof(AuthorizeDotNetConnectionStringBuilderConverter))]
        public string FirewallType
        {
            get { return _FirewallType; }
            // Any string is accepted here. Nothing in this setter limits it to the candidate list
            // in the attribute above. Its reset value is "NONE" in both Clear and Remove, matching
            // DefaultValue.
            set
            {
                _FirewallType = value;
                SetValue("Firewall Type", value);
            }
        }

        /// <summary>
        /// The user name to authenticate with the firewall.
        /// </summary>
        [System.ComponentModel.Category("Firewall")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The user name to authenticate with the firewall.")]
        [System.ComponentModel.DisplayName("Firewall User")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string FirewallUser
        {
            get { return _FirewallUser; }
            set
            {
                _FirewallUser = value;
                SetValue("Firewall User", value);
            }
        }

        /// <summary>
        /// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        [System.ComponentModel.DisplayName("Include Dual Table")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public bool IncludeDualTable
        {
            get { return _IncludeDualTable; }
            set
            {
                _IncludeDualTable = value;
                SetValue("Include Dual Table", value);
            }
        }

        /// <summary>
        /// The maximum length of a primary key column.
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DefaultValue("255")]
        [System.ComponentModel.Description("The maximum length of a primary key column.")]
        [System.ComponentModel.DisplayName("Limit Key Size")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string LimitKeySize
        {
            get { return _LimitKeySize; }
            set
            {
                _LimitKeySize = value;
                SetValue("Limit Key Size", value);
            }
        }

        /// <summary>
        /// A path to the directory that contains the schema files defining tables, views, and stored procedures.
        /// </summary>
        [System.ComponentModel.Category("Schema")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
        [System.ComponentModel.DisplayName("Location")]
        [System.ComponentModel.Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string Location
        {
            get { return _Location; }
            set
            {
                _Location = value;
                SetValue("Location", value);
            }
        }

        /// <summary>
        /// A path to the log file.
        /// </summary>
        [System.ComponentModel.Category("Logging")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("A path to the log file.")]
        [System.ComponentModel.DisplayName("Logfile")]
        [System.ComponentModel.Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string Logfile
        {
            get { return _Logfile; }
            set
            {
                _Logfile = value;
                SetValue("Logfile", value);
            }
        }

        /// <summary>
        /// The Authorize.NET Login Id.
        /// </summary>
        [MyBrowsable]
        [System.ComponentModel.Category("Authentication")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The Authorize.NET Login Id.")]
        [System.ComponentModel.DisplayName("Login ID")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string LoginID
        {
            // Getters return the field, not the base entry. After Clear they show the default,
            // here an empty string, even though the base dictionary then holds no Login ID entry
            // at all.
            get { return _LoginID; }
            set
            {
                _LoginID = value;
                SetValue("Login ID", value);
            }
        }

        /// <summary>
        /// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
        [System.ComponentModel.DisplayName("Map To Int")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public bool MapToInt
        {
            get { return _MapToInt; }
            set
            {
                _MapToInt = value;
                SetValue("Map To Int", value);
            }
        }

        /// <summary>
        /// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DefaultValue("-1")]
        [System.ComponentModel.Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        [System.ComponentModel.DisplayName("Map To Long Varchar")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string MapToLongVarchar
        {
            get { return _MapToLongVarchar; }
            set
            {
                _MapToLongVarchar = value;
                SetValue("Map To Long Varchar", value);
            }
        }

        /// <summary>
        /// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
        [System.ComponentModel.DisplayName("Map To WVarchar")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public bool MapToWVarchar
        {
            get { return _MapToWVarchar; }
            // One of the two bool settings whose reset value is true; ProxyAutoDetect is the
            // other. A connection-string value of "false" reaches this setter as false through
            // Convert.ToBoolean in TrySetValue.
            set
            {
                _MapToWVarchar = value;
                SetValue("Map To WVarchar", value);
            }
        }

        /// <summary>
        /// The maximum column size.
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DefaultValue("16000")]
        [System.ComponentModel.Description("The maximum column size.")]
        [System.ComponentModel.DisplayName("Maximum Column Size")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string MaximumColumnSize
        {
            get { return _MaximumColumnSize; }
            set
            {
                _MaximumColumnSize = value;
                SetValue("Maximum Column Size", value);
            }
        }

        /// <summary>
        /// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
        /// </summary>
        [System.ComponentModel.Category("Logging")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
        [System.ComponentModel.DisplayName("Max Log File Size")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string MaxLogFileSize
        {
            get { return _MaxLogFileSize; }
            set
            {
                _MaxLogFileSize = value;
                SetValue("Max Log File Size", value);
            }
        }

        /// <summary>
        /// Use offline mode to get the data from the cache instead of the live source.
        /// </summary>
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Use offline mode to get the data from the cache instead of the live source.")]
        [System.ComponentModel.DisplayName("Offline")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public bool Offline
        {
            get { return _Offline; }
            // Offline is the one value GetDefaultConnectionString reads, so its current state
            // survives when ConnectionString is set to null or empty.
            set
            {
                _Offline = value;
                SetValue("Offline", value);
            }
        }

        /// <summary>
        /// The other parameters necessary to connect to a data source, such as username and password, when applicable.
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
        [System.ComponentModel.DisplayName("Other")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string Other
        {
            get { return _Other; }
            set
            {
                _Other = value;
                SetValue("Other", value);
            }
        }

        /// <summary>
        /// The proxy server authorization scheme (default: BASIC).
        /// </summary>
        [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The proxy server authorization scheme (default: BASIC).")]
        [System.ComponentModel.DisplayName("Proxy Auth Scheme")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.TypeConverter(typeof(AuthorizeDotNetConnectionStringBuilderConverter))]
        public string ProxyAuthScheme
        {
            get { return _ProxyAuthScheme; }
            set
            {
                _ProxyAuthScheme = value;
                SetValue("Proxy Auth Scheme", value);
            }
        }

        /// <summary>
        /// This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
        /// </summary>
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
        [System.ComponentModel.DisplayName("Proxy Auto Detect")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public bool ProxyAutoDetect
        {
            get { return _ProxyAutoDetect; }
            // Reset to true, not false, by both Clear and Remove, in line with its DefaultValue
            // attribute.
            set
            {
                _ProxyAutoDetect = value;
                SetValue("Proxy Auto Detect", value);
            }
        }

        /// <summary>
        /// A password, if authenticating with a proxy server.
        /// </summary>
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("A password, if authenticating with a proxy server.")]
        [System.ComponentModel.DisplayName("Proxy Password")]
        [System.ComponentModel.PasswordPropertyText(true)]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string ProxyPassword
        {
            get { return _ProxyPassword; }
            set
            {
                _ProxyPassword = value;
                SetValue("Proxy Password", value);
            }
        }

        /// <summary>
        /// The TCP port for the proxy ProxyServer (default: 80).
        /// </summary>
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The TCP port for the proxy ProxyServer (default: 80).")]
        [System.ComponentModel.DisplayName("Proxy Port")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string ProxyPort
        {
            get { return _ProxyPort; }
            set
            {
                _ProxyPort = value;
                SetValue("Proxy Port", value);
            }
        }

        /// <summary>
        /// If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
        /// </summary>
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
        [System.ComponentModel.DisplayName("Proxy Server")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string ProxyServer
        {
            get { return _ProxyServer; }
            set
            {
                _ProxyServer = value;
                SetValue("Proxy Server", value);
            }
        }

        /// <summary>
        /// The SSL type to use when connecting to the proxy server (default: AUTO).
        /// </summary>
        [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
        [System.ComponentModel.DisplayName("Proxy SSL Type")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.TypeConverter(typeof(AuthorizeDotNetConnectionStringBuilderConverter))]
        public string ProxySSLType
        {
            get { return _ProxySSLType; }
            set
            {
                _ProxySSLType = value;
                SetValue("Proxy SSL Type", value);
            }
        }

        /// <summary>
        /// A user name, if authentication is to be used for the proxy.
        /// </summary>
        [System.ComponentModel.Category("Proxy")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("A user name, if authentication is to be used for the proxy.")]
        [System.ComponentModel.DisplayName("Proxy User")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string ProxyUser
        {
            get { return _ProxyUser; }
            set
            {
                _ProxyUser = value;
                SetValue("Proxy User", value);
            }
        }

        /// <summary>
        /// Indicates whether or not to include pseudo columns as columns to the table.
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("Indicates whether or not to include pseudo columns as columns to the table.")]
        [System.ComponentModel.DisplayName("Pseudo Columns")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string PseudoColumns
        {
            get { return _PseudoColumns; }
            set
            {
                _PseudoColumns = value;
                SetValue("Pseudo Columns", value);
            }
        }

        /// <summary>
        /// The time duration, in seconds, for which the in-memory cached data is reused.
        /// </summary>
        [System.ComponentModel.Category("Caching")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
        [System.ComponentModel.DisplayName("Query Cache")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string QueryCache
        {
            get { return _QueryCache; }
            set
            {
                _QueryCache = value;
                SetValue("Query Cache", value);
            }
        }

        /// <summary>
        /// The runtime key used for licensing.
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The runtime key used for licensing.")]
        [System.ComponentModel.DisplayName("RTK")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string RTK
        {
            get { return _RTK; }
            set
            {
                _RTK = value;
                SetValue("RTK", value);
            }
        }

        /// <summary>
        /// The certificate to be accepted from the server when connecting using TLS/SSL.
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
        [System.ComponentModel.DisplayName("SSL Server Cert")]
        [System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string SSLServerCert
        {
            get { return _SSLServerCert; }
            set
            {
                _SSLServerCert = value;
                SetValue("SSL Server Cert", value);
            }
        }

        /// <summary>
        /// Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.
        /// </summary>
        [System.ComponentModel.Category("Schema")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
        [System.ComponentModel.DisplayName("Tables")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string Tables
        {
            get { return _Tables; }
            set
            {
                _Tables = value;
                SetValue("Tables", value);
            }
        }

        /// <summary>
        /// The value in seconds until the timeout error is thrown, canceling the operation.
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DefaultValue("60")]
        [System.ComponentModel.Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
        [System.ComponentModel.DisplayName("Timeout")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string Timeout
        {
            get { return _Timeout; }
            // Stored as the text given, with "60" as the reset value. A value such as "30" is kept
            // as the string "30", and nothing here checks that it is a number.
            set
            {
                _Timeout = value;
                SetValue("Timeout", value);
            }
        }

        /// <summary>
        /// The Authorize.NET transaction key.
        /// </summary>
        [MyBrowsable]
        [System.ComponentModel.Category("Authentication")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The Authorize.NET transaction key.")]
        [System.ComponentModel.DisplayName("Transaction Key")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string TransactionKey
        {
            get { return _TransactionKey; }
            set
            {
                _TransactionKey = value;
                SetValue("Transaction Key", value);
            }
        }

        /// <summary>
        /// Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
        /// </summary>
        [System.ComponentModel.Category("")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
        [System.ComponentModel.DisplayName("Upper Case Identifiers")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public bool UpperCaseIdentifiers
        {
            get { return _UpperCaseIdentifiers; }
            set
            {
                _UpperCaseIdentifiers = value;
                SetValue("Upper Case Identifiers", value);
            }
        }

        /// <summary>
        /// The Authorize.NET API endpoint. Could be set to either production or sandbox.
        /// </summary>
        [MyBrowsable]
        [System.ComponentModel.Category("Authentication")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The Authorize.NET API endpoint. Could be set to either production or sandbox.")]
        [System.ComponentModel.DisplayName("Url")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string Url
        {
            get { return _Url; }
            // The endpoint is stored as given. Nothing here checks that it is a well-formed
            // address.
            set
            {
                _Url = value;
                SetValue("Url", value);
            }
        }

        /// <summary>
        /// The verbosity level that determines the amount of detail included in the log file.
        /// </summary>
        [System.ComponentModel.Category("Logging")]
        [System.ComponentModel.DefaultValue("1")]
        [System.ComponentModel.Description("The verbosity level that determines the amount of detail included in the log file.")]
        [System.ComponentModel.DisplayName("Verbosity")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public string Verbosity
        {
            get { return _Verbosity; }
            set
            {
                _Verbosity = value;
                SetValue("Verbosity", value);
            }
        }
        #endregion

        /// <summary>
        /// Both directions accept the key in any case and spacing, because TryGetValue and
        /// TrySetValue strip whitespace first. An unmatched key becomes the ArgumentException built
        /// by InvalidKeyword.
        /// </summary>
        public override object this[string key]
        {
            // Only typed settings can be read here. TryGetValue does not consult the extras, so
            // reading an extra key through the indexer throws even after it was stored. Bool
            // settings come back boxed as bool, not as the strings held in the base dictionary.
            get
            {
                object value = null;
                if (TryGetValue(key, out value))
                    return value;
                throw InvalidKeyword(key);
            }
            // This override is what the base ConnectionString parsing calls for each pair. It is
            // the single entry point both for connection-string text and for code such as
            // builder["Login ID"] = "x". A false result from TrySetValue is turned into an
            // exception rather than ignored.
            set
            {
                if (!TrySetValue(key, value)) { throw InvalidKeyword(key); }
            }
        }

        /// <summary>
        /// Resets the typed fields, the extra-settings dictionary and the base dictionary. Each
        /// default here must
        /// equal both the property's DefaultValue attribute and the value Remove restores.
        /// Otherwise the property grid marks a reset value as changed, and Remove and Clear leave
        /// different states.
        /// </summary>
        public override void Clear()
        {
            // Empties the base dictionary first. The defaults set below are not written back to
            // it, so right after Clear the ConnectionString text is empty while getters such as
            // Timeout return "60".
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
            _IncludeDualTable = false;
            _LimitKeySize = "255";
            _Location = "";
            _Logfile = "";
            _LoginID = "";
            _MapToInt = false;
            _MapToLongVarchar = "-1";
            _MapToWVarchar = true;
            _MaximumColumnSize = "16000";
            _MaxLogFileSize = "";
            _Offline = false;
            _Other = "";
            _ProxyAuthScheme = "";
            _ProxyAutoDetect = true;
            _ProxyPassword = "";
            _ProxyPort = "";
            _ProxyServer = "";
            _ProxySSLType = "";
            _ProxyUser = "";
            _PseudoColumns = "";
            _QueryCache = "";
            _Readonly = false;
            _RTK = "";
            _SSLServerCert = "";
            _Tables = "";
            _Timeout = "60";
            _TransactionKey = "";
            _UpperCaseIdentifiers = false;
            _Url = "";
            _Verbosity = "1";
            // Extras are dropped by nulling the dictionary, and UndocumentedProperties creates a
            // new one on next use. _providerUndocumentedPropertyList, _validKeyWords and
            // validateConnectionProperties are left alone, because they come from settings and the
            // fixed keyword list, not from current values.
            _undocumentedProperties = null;
        }

        /// <summary>
        /// Returns the 40 spaced keywords of the typed settings, spelled as the setters store them.
        /// Extra settings are never listed, whatever UndocumentedProperties holds.
        /// </summary>
        public override ICollection Keys
        {
            get
            {
                if (_validKeyWords == null)
                {
                    List<string> list = new List<string>();
                    list.Add("Auto Cache");
                    list.Add("Cache Connection");
                    list.Add("Cache Location");
                    list.Add("Cache Metadata");
                    list.Add("Cache Provider");
                    list.Add("Firewall Password");
                    list.Add("Firewall Port");
                    list.Add("Firewall Server");
                    list.Add("Firewall Type");
                    list.Add("Firewall User");
                    list.Add("Include Dual Table");
                    list.Add("Limit Key Size");
                    list.Add("Location");
                    list.Add("Logfile");
                    list.Add("Login ID");
                    list.Add("Map To Int");
                    list.Add("Map To Long Varchar");
                    list.Add("Map To WVarchar");
                    list.Add("Maximum Column Size");
                    list.Add("Max Log File Size");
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
                    list.Add("Transaction Key");
                    list.Add("Upper Case Identifiers");
                    list.Add("Url");
                    list.Add("Verbosity");
                    // Wrapped read-only so a caller cannot add or remove entries in the cached
                    // list that every later call to Keys returns.
                    _validKeyWords = new ReadOnlyCollection<string>(list.ToArray());
                }
                return _validKeyWords;
            }
        }

        /// <summary>
        /// Matches the key only against the spaced spellings, case-insensitively, so Remove("login
        /// id") works but Remove("loginid") returns false. A matched key resets its field only when
        /// base.Remove finds an entry. If the key is not stored, the later checks all fail and
        /// false is returned with the field untouched. Extras are never removed here.
        /// </summary>
        public override bool Remove(string key)
        {
            // The name comparison runs first, so base.Remove is called only for the key that
            // matched, and at most once per call. Example: after AutoCache = true, Remove("AUTO
            // CACHE") matches, base.Remove deletes the "Auto Cache" entry, _AutoCache goes back to
            // false, and the method returns true.
            if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key))
            {
                _AutoCache = false;
                return true;
            }
            if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key))
            {
                _CacheConnection = "";
                return true;
            }
            if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key))
            {
                _CacheLocation = "";
                return true;
            }
            if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key))
            {
                _CacheMetadata = false;
                return true;
            }
            if (_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key))
            {
                _CacheProvider = "";
                return true;
            }
            if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key))
            {
                _FirewallPassword = "";
                return true;
            }
            if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key))
            {
                _FirewallPort = "";
                return true;
            }
            if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key))
            {
                _FirewallServer = "";
                return true;
            }
            if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key))
            {
                _FirewallType = "NONE";
                return true;
            }
            if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key))
            {
                _FirewallUser = "";
                return true;
            }
            if (_comparer.Compare(key, "Include Dual Table") == 0 && base.Remove(key))
            {
                _IncludeDualTable = false;
                return true;
            }
            if (_comparer.Compare(key, "Limit Key Size") == 0 && base.Remove(key))
            {
                _LimitKeySize = "255";
                return true;
            }
            if (_comparer.Compare(key, "Location") == 0 && base.Remove(key))
            {
                _Location = "";
                return true;
            }
            if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key))
            {
                _Logfile = "";
                return true;
            }
            if (_comparer.Compare(key, "Login ID") == 0 && base.Remove(key))
            {
                _LoginID = "";
                return true;
            }
            if (_comparer.Compare(key, "Map To Int") == 0 && base.Remove(key))
            {
                _MapToInt = false;
                return true;
            }
            if (_comparer.Compare(key, "Map To Long Varchar") == 0 && base.Remove(key))
            {
                _MapToLongVarchar = "-1";
                return true;
            }
            if (_comparer.Compare(key, "Map To WVarchar") == 0 && base.Remove(key))
            {
                _MapToWVarchar = true;
                return true;
            }
            if (_comparer.Compare(key, "Maximum Column Size") == 0 && base.Remove(key))
            {
                _MaximumColumnSize = "16000";
                return true;
            }
            if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key))
            {
                _MaxLogFileSize = "";
                return true;
            }
            if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key))
            {
                _Offline = false;
                return true;
            }
            if (_comparer.Compare(key, "Other") == 0 && base.Remove(key))
            {
                _Other = "";
                return true;
            }
            if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key))
            {
                _ProxyAuthScheme = "";
                return true;
            }
            if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key))
            {
                _ProxyAutoDetect = true;
                return true;
            }
            if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key))
            {
                _ProxyPassword = "";
                return true;
            }
            if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key))
            {
                _ProxyPort = "";
                return true;
            }
            if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key))
            {
                _ProxyServer = "";
                return true;
            }
            if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key))
            {
                _ProxySSLType = "";
                return true;
            }
            if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key))
            {
                _ProxyUser = "";
                return true;
            }
            if (_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key))
            {
                _PseudoColumns = "";
                return true;
            }
            if (_comparer.Compare(key, "Query Cache") == 0 && base.Remove(key))
            {
                _QueryCache = "";
                return true;
            }
            if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key))
            {
                _Readonly = false;
                return true;
            }
            if (_comparer.Compare(key, "RTK") == 0 && base.Remove(key))
            {
                _RTK = "";
                return true;
            }
            if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key))
            {
                _SSLServerCert = "";
                return true;
            }
            if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key))
            {
                _Tables = "";
                return true;
            }
            if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key))
            {
                _Timeout = "60";
                return true;
            }
            if (_comparer.Compare(key, "Transaction Key") == 0 && base.Remove(key))
            {
                _TransactionKey = "";
                return true;
            }
            if (_comparer.Compare(key, "Upper Case Identifiers") == 0 && base.Remove(key))
            {
                _UpperCaseIdentifiers = false;
                return true;
            }
            if (_comparer.Compare(key, "Url") == 0 && base.Remove(key))
            {
                _Url = "";
                return true;
            }
            // The trailing else pairs only with this Verbosity check. Reaching it means no spaced
            // keyword both matched and was present in the base dictionary.
            if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key))
            {
                _Verbosity = "1";
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Builds the exception but does not throw it, so each caller writes throw
        /// InvalidKeyword(key) and the stack trace starts at the indexer. The message comes from
        /// MessageFormatter.n, given the fixed format text and the keyword.
        /// </summary>
        Exception InvalidKeyword(string keyword)
        {
            return new ArgumentException(MessageFormatter.n("Keyword not supported: '{0}'", keyword));
        }

        /// <summary>
        /// Writes through base[key], the base class indexer rather than the override in this class,
        /// so a property setter never loops back into TrySetValue. Values are stored as strings by
        /// Convert.ToString: true becomes "True", and a null string value becomes an empty string.
        /// </summary>
        void SetValue(string key, object value)
        {
            base[key] = Convert.ToString(value);
        }

        /// <summary>
        /// Matches the whitespace-free key against each typed name and returns the property value,
        /// boxed as its own type, rather than the string in the base dictionary. The two agree as
        /// long as writes go through the setters. Unlike TrySetValue it does not lowercase the key,
        /// relying on the ignore-case comparer instead, and it never looks in the extras.
        /// </summary>
        public override bool TryGetValue(string key, out object value)
        {
            // Removing all whitespace lets "Login ID", "LoginID" and "Login  ID" all match
            // "loginid". A null key makes Regex.Replace throw ArgumentNullException before any
            // comparison runs.
            key = Regex.Replace(key, @"\s+", string.Empty);
            // C# requires the out parameter to be assigned on every path, so callers see null when
            // no name matches.
            value = null;
            if (_comparer.Compare(key, "autocache") == 0)
            {
                value = AutoCache;
                return true;
            }
            if (_comparer.Compare(key, "cacheconnection") == 0)
            {
                value = CacheConnection;
                return true;
            }
            if (_comparer.Compare(key, "cachelocation") == 0)
            {
                value = CacheLocation;
                return true;
            }
            if (_comparer.Compare(key, "cachemetadata") == 0)
            {
                value = CacheMetadata;
                return true;
            }
            if (_comparer.Compare(key, "cacheprovider") == 0)
            {
                value = CacheProvider;
                return true;
            }
            if (_comparer.Compare(key, "firewallpassword") == 0)
            {
                value = FirewallPassword;
                return true;
            }
            if (_comparer.Compare(key, "firewallport") == 0)
            {
                value = FirewallPort;
                return true;
            }
            if (_comparer.Compare(key, "firewallserver") == 0)
            {
                value = FirewallServer;
                return true;
            }
            if (_comparer.Compare(key, "firewalltype") == 0)
            {
                value = FirewallType;
                return true;
            }
            if (_comparer.Compare(key, "firewalluser") == 0)
            {
                value = FirewallUser;
                return true;
            }
            if (_comparer.Compare(key, "includedualtable") == 0)
            {
                value = IncludeDualTable;
                return true;
            }
            if (_comparer.Compare(key, "limitkeysize") == 0)
            {
                value = LimitKeySize;
                return true;
            }
            if (_comparer.Compare(key, "location") == 0)
            {
                value = Location;
                return true;
            }
            if (_comparer.Compare(key, "logfile") == 0)
            {
                value = Logfile;
                return true;
            }
            if (_comparer.Compare(key, "loginid") == 0)
            {
                value = LoginID;
                return true;
            }
            if (_comparer.Compare(key, "maptoint") == 0)
            {
                value = MapToInt;
                return true;
            }
            if (_comparer.Compare(key, "maptolongvarchar") == 0)
            {
                value = MapToLongVarchar;
                return true;
            }
            if (_comparer.Compare(key, "maptowvarchar") == 0)
            {
                value = MapToWVarchar;
                return true;
            }
            if (_comparer.Compare(key, "maximumcolumnsize") == 0)
            {
                value = MaximumColumnSize;
                return true;
            }
            if (_comparer.Compare(key, "maxlogfilesize") == 0)
            {
                value = MaxLogFileSize;
                return true;
            }
            if (_comparer.Compare(key, "offline") == 0)
            {
                value = Offline;
                return true;
            }
            if (_comparer.Compare(key, "other") == 0)
            {
                value = Other;
                return true;
            }
            if (_comparer.Compare(key, "proxyauthscheme") == 0)
            {
                value = ProxyAuthScheme;
                return true;
            }
            if (_comparer.Compare(key, "proxyautodetect") == 0)
            {
                value = ProxyAutoDetect;
                return true;
            }
            if (_comparer.Compare(key, "proxypassword") == 0)
            {
                value = ProxyPassword;
                return true;
            }
            if (_comparer.Compare(key, "proxyport") == 0)
            {
                value = ProxyPort;
                return true;
            }
            if (_comparer.Compare(key, "proxyserver") == 0)
            {
                value = ProxyServer;
                return true;
            }
            if (_comparer.Compare(key, "proxyssltype") == 0)
            {
                value = ProxySSLType;
                return true;
            }
            if (_comparer.Compare(key, "proxyuser") == 0)
            {
                value = ProxyUser;
                return true;
            }
            if (_comparer.Compare(key, "pseudocolumns") == 0)
            {
                value = PseudoColumns;
                return true;
            }
            if (_comparer.Compare(key, "querycache") == 0)
            {
                value = QueryCache;
                return true;
            }
            if (_comparer.Compare(key, "readonly") == 0)
            {
                value = Readonly;
                return true;
            }
            if (_comparer.Compare(key, "rtk") == 0)
            {
                value = RTK;
                return true;
            }
            if (_comparer.Compare(key, "sslservercert") == 0)
            {
                value = SSLServerCert;
                return true;
            }
            if (_comparer.Compare(key, "tables") == 0)
            {
                value = Tables;
                return true;
            }
            if (_comparer.Compare(key, "timeout") == 0)
            {
                value = Timeout;
                return true;
            }
            if (_comparer.Compare(key, "transactionkey") == 0)
            {
                value = TransactionKey;
                return true;
            }
            if (_comparer.Compare(key, "uppercaseidentifiers") == 0)
            {
                value = UpperCaseIdentifiers;
                return true;
            }
            if (_comparer.Compare(key, "url") == 0)
            {
                value = Url;
                return true;
            }
            if (_comparer.Compare(key, "verbosity") == 0)
            {
                value = Verbosity;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Creates the extras dictionary on first access, so a builder without extras never
        /// allocates one and a fresh one appears after Clear nulls the field. Keys are in the
        /// lowercased, whitespace-free form TrySetValue produces, such as "cachecommandtimeout".
        /// The dictionary uses the default case-sensitive comparer, so other code must look keys up
        /// in that same form.
        /// </summary>
        internal Dictionary<string, string> UndocumentedProperties
        {

            get
            {
                if (_undocumentedProperties == null)
                {
                    _undocumentedProperties = new Dictionary<string, string>();
                }
                return _undocumentedProperties;
            }

        }

        /// <summary>
        /// Combines the fixed default names with the comma-separated "UndocumentedProperties"
        /// provider setting, built once on first use. The Contains test in TrySetValue is
        /// case-sensitive, so every entry is brought to the same lowercase, whitespace-free form as
        /// the incoming key.
        /// </summary>
        private List<string> ProviderUndocumentedPropertyList
        {

            get
            {
                if (_providerUndocumentedPropertyList == null)
                {
                    // Starts from a fresh copy of the default names, so appending below never
                    // changes the list another instance uses.
                    _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
                    string undocumentedPropertiesString = App.Items.ProviderSettings.p.U("UndocumentedProperties");
                    // When the setting is null or empty, only the default names are accepted.
                    if (!string.IsNullOrEmpty(undocumentedPropertiesString))
                    {
                        // The setting text is passed to AttributeHelper.A with true and a comma
                        // separator, and each returned item is normalised below before it is
                        // added.
                        string[] properties = AttributeHelper.A(undocumentedPropertiesString, true, ",");
                        foreach (string property in properties)
                        {
                            // For example, an item " Max Rows " becomes "maxrows", which then
                            // matches a key "Max Rows" or "MAXROWS" in TrySetValue. An item
                            // repeating a default name is added a second time, which does not
                            // change the result of Contains.
                            string propName = Regex.Replace(property.ToLower(), @"\s+", string.Empty);
                            _providerUndocumentedPropertyList.Add(propName);
                        }
                    }
                }
                return _providerUndocumentedPropertyList;
            }

        }

        /// <summary>
        /// The names are already lowercase and space-free, the form TrySetValue compares against. A
        /// new list is returned on each call, so the caller may append to it.
        /// </summary>
        private static List<string> GetDefaultUndocumentedPropertyList()
        {
            return new List<string>(new string[] { "allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "logfile", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "sslcert", "supportaccesslinkedmode", "timeout", "verbosity" });
        }

        /// <summary>
        /// Routes a keyword to its typed property setter, converting the object value to the
        /// property's type; the setter then stores both the field and the base entry. The typed
        /// comparisons would ignore case anyway, but the lowercase key matters for the extras test
        /// and for the extras key at the end. Returns false only when the key is neither a typed
        /// name nor accepted as an extra.
        /// </summary>
        private bool TrySetValue(string key, object value)
        {
            // Example: "Proxy SSL Type" becomes "proxyssltype" and matches below. "Cache Command
            // Timeout" becomes "cachecommandtimeout", matches no typed name, and is then checked
            // against the extras list.
            key = Regex.Replace(key, @"\s+", string.Empty).ToLowerInvariant();
            if (_comparer.Compare(key, "autocache") == 0)
            {
                // Convert.ToBoolean accepts a bool, a number (non-zero is true) or the strings
                // "true" and "false" in any case, and it turns null into false. A string such as
                // "1" or "yes" throws FormatException, which propagates out of the indexer and the
                // ConnectionString setter rather than producing a false return.
                AutoCache = Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "cacheconnection") == 0)
            {
                // String settings take Convert.ToString of the value, so a number such as 30 is
                // stored as "30" and null as an empty string.
                CacheConnection = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "cachelocation") == 0)
            {
                CacheLocation = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "cachemetadata") == 0)
            {
                CacheMetadata = Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "cacheprovider") == 0)
            {
                CacheProvider = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "firewallpassword") == 0)
            {
                FirewallPassword = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "firewallport") == 0)
            {
                FirewallPort = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "firewallserver") == 0)
            {
                FirewallServer = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "firewalltype") == 0)
            {
                FirewallType = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "firewalluser") == 0)
            {
                FirewallUser = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "includedualtable") == 0)
            {
                IncludeDualTable = Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "limitkeysize") == 0)
            {
                LimitKeySize = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "location") == 0)
            {
                Location = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "logfile") == 0)
            {
                Logfile = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "loginid") == 0)
            {
                LoginID = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "maptoint") == 0)
            {
                MapToInt = Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "maptolongvarchar") == 0)
            {
                MapToLongVarchar = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "maptowvarchar") == 0)
            {
                MapToWVarchar = Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "maximumcolumnsize") == 0)
            {
                MaximumColumnSize = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "maxlogfilesize") == 0)
            {
                MaxLogFileSize = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "offline") == 0)
            {
                Offline = Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "other") == 0)
            {
                Other = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "proxyauthscheme") == 0)
            {
                ProxyAuthScheme = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "proxyautodetect") == 0)
            {
                ProxyAutoDetect = Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "proxypassword") == 0)
            {
                ProxyPassword = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "proxyport") == 0)
            {
                ProxyPort = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "proxyserver") == 0)
            {
                ProxyServer = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "proxyssltype") == 0)
            {
                ProxySSLType = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "proxyuser") == 0)
            {
                ProxyUser = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "pseudocolumns") == 0)
            {
                PseudoColumns = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "querycache") == 0)
            {
                QueryCache = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "readonly") == 0)
            {
                Readonly = Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "rtk") == 0)
            {
                RTK = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "sslservercert") == 0)
            {
                SSLServerCert = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "tables") == 0)
            {
                Tables = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "timeout") == 0)
            {
                Timeout = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "transactionkey") == 0)
            {
                TransactionKey = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "uppercaseidentifiers") == 0)
            {
                UpperCaseIdentifiers = Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "url") == 0)
            {
                Url = Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "verbosity") == 0)
            {
                Verbosity = Convert.ToString(value);
                return true;
            }
            // This is checked only after every typed name fails. A key is stored as an extra
            // setting if it appears in the list exactly, after lowercasing, like the names in it,
            // or if validation is off. Otherwise false makes the indexer
            // throw.
            if (ProviderUndocumentedPropertyList.Contains(key) || !validateConnectionProperties)
            {
                // Assigning by key means a repeated extra keeps only its last value. The base
                // dictionary is not touched, so ConnectionString never includes the entry.
                // Example: with validation off, "Foo Bar" set to 1 is stored as foobar with the
                // value "1", and reading it back through the indexer still throws.
                UndocumentedProperties[key] = Convert.ToString(value);
                return true;
            }
            else
                return false;
        }
    }
}
