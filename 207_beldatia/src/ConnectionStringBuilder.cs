/*
 * Presents a fixed set of data-provider connection keywords as typed properties on a
 * DbConnectionStringBuilder, with attributes that tell a property grid how to label, group, mask
 * and edit each one. Every property setter stores the typed value in its own field and also writes
 * its string form into the base keyword dictionary under the property's display name, which keeps
 * the field and the connection string in step. Clear and Remove return fields to the same defaults
 * that the DefaultValue attributes declare, and the constructor depends on Clear running before
 * any connection string is applied. The overridden indexer rejects keywords it does not recognise,
 * while Keys, Properties and the list of extra accepted names are each built lazily and cached per
 * instance.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ServiceProcess;
using System.Configuration;
using System.Configuration.Install;
using System.Web;
using System.Management;
using System.Text.RegularExpressions;
using System.Security.Principal;
using System.Security;

namespace beldatia
{
    [TypeConverter(typeof(PropertyConverter))]
    [DefaultProperty("User")]
    partial class ConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// There is one backing field per documented keyword, holding the typed value that the
        /// matching property returns, while the base dictionary holds its string form. Clear and
        /// Remove give each field its default, so adding a keyword means touching its property,
        /// Clear, Keys and Remove together.
        /// </summary>
        private bool _autoCache;
        private string _cacheConnection;
        private string _cacheLocation;
        private bool _cacheMetadata;
        private string _cacheProvider;
        private string _clientId;
        private string _companyId;
        private string _firewallPassword;
        private string _firewallPort;
        private string _firewallServer;
        private string _firewallType;
        private string _firewallUser;
        private bool _includeDualTable;
        private string _limitKeySize;
        private string _location;
        private string _locationId;
        private string _logFile;
        private bool _mapToInt;
        private string _mapToLongVarchar;
        private bool _mapToWVarchar;
        private string _maxColumnSize;
        private string _maxLogFileSize;
        private bool _offline;
        private string _other;
        private string _password;
        private string _proxyAuthScheme;
        private bool _proxyAutoDetect;
        private string _proxyPassword;
        private string _proxyPort;
        private string _proxyServer;
        private string _proxySSLType;
        private string _proxyUser;
        private string _pseudoColumns;
        private string _queryCache;
        private bool _readOnly;
        private string _RTK;
        private string _senderId;
        private string _senderPassword;
        private string _sSLServerCert;
        private string _tables;
        private string _timeout;
        private bool _upperCaseIdentifiers;
        private string _user;
        private string _verbosity;

        /// <summary>
        /// Created lazily by the Properties getter and set back to null by Clear, so the first read
        /// after a Clear yields a fresh, empty dictionary.
        /// </summary>
        private Dictionary<string, string> _properties;
        /// <summary>
        /// Filled on the first read of UndocumentedProperties and kept for the life of the
        /// instance. Clear does not reset it, so the settings value is read at most once per
        /// builder.
        /// </summary>
        private List<string> _knownProperties;

        /// <summary>
        /// Passes an empty string to the other constructor, and ConnectionStringOrDefault turns
        /// that into the default connection string rather than an empty one.
        /// </summary>
        public ConnectionStringBuilder() : this(string.Empty)
        {
        }

        /// <summary>
        /// Cache for the Keys getter. It is filled on first access and never rebuilt, because the
        /// keyword list is fixed.
        /// </summary>
        private ReadOnlyCollection<string> _keys = null;
        /// <summary>
        /// Ordinal, case-insensitive comparison used by Remove. "auto cache" matches "Auto Cache",
        /// but "AutoCache" does not, because the space is part of the keyword.
        /// </summary>
        private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Clear must run first so that every field holds its default before any keyword from the
        /// string is applied. Keywords that are absent from the string then keep those defaults.
        /// </summary>
        public ConnectionStringBuilder(string connectionString)
        {
            Clear();
            ConnectionStringOrDefault = connectionString;
        }

        /// <summary>
        /// Write-only entry point that substitutes a default connection string for missing input.
        /// </summary>
        public string ConnectionStringOrDefault
        {
            set
            {
                // Both null and "" count as missing. A string of only spaces is not empty, so it
                // is passed to ConnectionString unchanged.
                if (string.IsNullOrEmpty(value))
                    ConnectionString = GetDefaultConnectionString();
                else
                    ConnectionString = value;
            }
        }

        /// <summary>
        /// Every property below follows this pattern: the getter returns the field, and the setter
        /// stores the value and writes Convert.ToString(value) under the DisplayName text. A bool
        /// is stored as "True" or "False", so setting AutoCache to true puts Auto Cache=True into
        /// the connection string. RefreshProperties.All makes a property grid re-read every
        /// property after an edit.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Auto Cache")]
        [Description("The AutoCache property controls automatic caching of data.")]
        [Category("Caching")]
        [DefaultValue(false)]
        public bool AutoCache
        {
            get { return _autoCache; }
            // Writing through base[...] skips this class's indexer override, so this write can
            // never be rejected as an unknown keyword.
            set { _autoCache = value; base["Auto Cache"] = Convert.ToString(value); }
        }

        /// <summary>
        /// The key written here, "Cache Connection", must match the entry in Keys and the name
        /// tested in Remove, apart from case. If it does not, Remove will not reset this field.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Cache Connection")]
        [Description("The connection string for the cache database.")]
        [Category("Caching")]
        [DefaultValue("")]
        public string CacheConnection
        {
            get { return _cacheConnection; }
            set { _cacheConnection = value; base["Cache Connection"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Cache Location")]
        [Description("Specifies the path to the cache when caching to a file.")]
        [Category("Caching")]
        [DefaultValue("")]
        public string CacheLocation
        {
            get { return _cacheLocation; }
            set { _cacheLocation = value; base["Cache Location"] = Convert.ToString(value); }
        }

        /// <summary>
        /// Defaults to false, the same value that Clear and Remove restore.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Cache Metadata")]
        [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
        [Category("Caching")]
        [DefaultValue(false)]
        public bool CacheMetadata
        {
            get { return _cacheMetadata; }
            set { _cacheMetadata = value; base["Cache Metadata"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Cache Provider")]
        [Description("The name of the provider to be used to cache data.")]
        [Category("Caching")]
        [DefaultValue("")]
        public string CacheProvider
        {
            get { return _cacheProvider; }
            set { _cacheProvider = value; base["Cache Provider"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Client ID")]
        [Description("The Client ID of the distributed child company to access.")]
        [Category("")]
        [DefaultValue("")]
        public string ClientId
        {
            get { return _clientId; }
            set { _clientId = value; base["Client ID"] = Convert.ToString(value); }
        }

        /// <summary>
        /// CompanyId carries CredentialsPropertyAttribute, as do Password, SenderId, SenderPassword
        /// and User. Those five are the only properties in this class marked with it; the firewall
        /// and proxy credentials are not.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Company ID")]
        [Description("The Company ID of the user who is authenticating to Intacct.")]
        [Category("Authentication")]
        [CredentialsPropertyAttribute]
        [DefaultValue("")]
        public string CompanyId
        {
            get { return _companyId; }
            set { _companyId = value; base["Company ID"] = Convert.ToString(value); }
        }

        /// <summary>
        /// PasswordPropertyText(true) only masks the value in a property grid. The plain text is
        /// still what gets written into the connection string.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Firewall Password")]
        [Description("A password, if authentication is required to connect through a firewall.")]
        [Category("Firewall")]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        public string FirewallPassword
        {
            get { return _firewallPassword; }
            set { _firewallPassword = value; base["Firewall Password"] = Convert.ToString(value); }
        }

        /// <summary>
        /// Held as a string and not parsed, so a non-numeric port is stored exactly as given.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Firewall Port")]
        [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
        [Category("Firewall")]
        [DefaultValue("")]
        public string FirewallPort
        {
            get { return _firewallPort; }
            set { _firewallPort = value; base["Firewall Port"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Firewall Server")]
        [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
        [Category("Firewall")]
        [DefaultValue("")]
        public string FirewallServer
        {
            get { return _firewallServer; }
            set { _firewallServer = value; base["Firewall Server"] = Convert.ToString(value); }
        }

        /// <summary>
        /// The default "NONE" is one of the four ValueList choices and is also what Clear and
        /// Remove restore. The setter itself accepts any string without checking it against the
        /// list.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Firewall Type")]
        [Description("The type of firewall to connect through.")]
        [TypeConverter(typeof(FilteredStringConverter))]
        [ValueList("NONE,TUNNEL,SOCKS4,SOCKS5")]
        [Category("Firewall")]
        [DefaultValue("NONE")]
        public string FirewallType
        {
            get { return _firewallType; }
            set { _firewallType = value; base["Firewall Type"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Firewall User")]
        [Description("The user name to authenticate with the firewall.")]
        [Category("Firewall")]
        [DefaultValue("")]
        public string FirewallUser
        {
            get { return _firewallUser; }
            set { _firewallUser = value; base["Firewall User"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Include Dual Table")]
        [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        [Category("")]
        [DefaultValue(false)]
        public bool IncludeDualTable
        {
            get { return _includeDualTable; }
            set { _includeDualTable = value; base["Include Dual Table"] = Convert.ToString(value); }
        }

        /// <summary>
        /// LimitKeySize, MapToLongVarchar, MaxColumnSize, Timeout and Verbosity hold numbers as
        /// strings. Their defaults "255", "-1", "16000", "60" and "1" each appear three times, in
        /// DefaultValue, Clear and Remove, and must change together.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Limit Key Size")]
        [Description("The maximum length of a primary key column.")]
        [Category("")]
        [DefaultValue("255")]
        public string LimitKeySize
        {
            get { return _limitKeySize; }
            set { _limitKeySize = value; base["Limit Key Size"] = Convert.ToString(value); }
        }

        /// <summary>
        /// "Location" is a prefix of "Location ID", but the two stay separate keys because every
        /// comparison here covers the whole string.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Location")]
        [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
        [Category("Schema")]
        [DefaultValue("")]
        [Editor(typeof(FolderEditor), typeof(UITypeEditor))]
        public string Location
        {
            get { return _location; }
            set { _location = value; base["Location"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Location ID")]
        [Description("The Location ID of the shared child company to access.")]
        [Category("")]
        [DefaultValue("")]
        public string LocationId
        {
            get { return _locationId; }
            set { _locationId = value; base["Location ID"] = Convert.ToString(value); }
        }

        /// <summary>
        /// The keyword is "Logfile" as one word, not "Log File", and Keys and Remove use the same
        /// spelling.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Logfile")]
        [Description("A path to the log file.")]
        [Category("Logging")]
        [DefaultValue("")]
        [Editor(typeof(LogFileEditor), typeof(UITypeEditor))]
        public string LogFile
        {
            get { return _logFile; }
            set { _logFile = value; base["Logfile"] = Convert.ToString(value); }
        }

        /// <summary>
        /// Defaults to false, as set in Clear and restored by Remove.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Map To Int")]
        [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
        [Category("")]
        [DefaultValue(false)]
        public bool MapToInt
        {
            get { return _mapToInt; }
            set { _mapToInt = value; base["Map To Int"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Map To Long Varchar")]
        [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        [Category("")]
        [DefaultValue("-1")]
        public string MapToLongVarchar
        {
            get { return _mapToLongVarchar; }
            set { _mapToLongVarchar = value; base["Map To Long Varchar"] = Convert.ToString(value); }
        }

        /// <summary>
        /// One of only two bool properties whose default is true, the other being ProxyAutoDetect.
        /// Clear and Remove therefore set it to true, not false.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Map To WVarchar")]
        [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
        [Category("")]
        [DefaultValue(true)]
        public bool MapToWVarchar
        {
            get { return _mapToWVarchar; }
            set { _mapToWVarchar = value; base["Map To WVarchar"] = Convert.ToString(value); }
        }

        /// <summary>
        /// The keyword "Maximum Column Size" differs from the property name, and only this display
        /// text is used as the dictionary key.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Maximum Column Size")]
        [Description("The maximum column size.")]
        [Category("")]
        [DefaultValue("16000")]
        public string MaxColumnSize
        {
            get { return _maxColumnSize; }
            set { _maxColumnSize = value; base["Maximum Column Size"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Max Log File Size")]
        [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
        [Category("Logging")]
        [DefaultValue("")]
        public string MaxLogFileSize
        {
            get { return _maxLogFileSize; }
            set { _maxLogFileSize = value; base["Max Log File Size"] = Convert.ToString(value); }
        }

        /// <summary>
        /// Defaults to false, as set in Clear and restored by Remove.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Offline")]
        [Description("Use offline mode to get the data from the cache instead of the live source.")]
        [Category("Caching")]
        [DefaultValue(false)]
        public bool Offline
        {
            get { return _offline; }
            set { _offline = value; base["Offline"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Other")]
        [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
        [Category("")]
        [DefaultValue("")]
        public string Other
        {
            get { return _other; }
            set { _other = value; base["Other"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Password")]
        [Description("The password used to authenticate to Intacct.")]
        [Category("Authentication")]
        [CredentialsPropertyAttribute]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        public string Password
        {
            get { return _password; }
            set { _password = value; base["Password"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Proxy Auth Scheme")]
        [Description("The proxy server authorization scheme (default: BASIC).")]
        [Category("Proxy")]
        [DefaultValue("")]
        [TypeConverter(typeof(FilteredStringConverter))]
        [ValueList("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        public string ProxyAuthScheme
        {
            get { return _proxyAuthScheme; }
            set { _proxyAuthScheme = value; base["Proxy Auth Scheme"] = Convert.ToString(value); }
        }

        /// <summary>
        /// Defaults to true in the attribute, in Clear and in Remove alike.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Proxy Auto Detect")]
        [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
        [Category("Proxy")]
        [DefaultValue(true)]
        public bool ProxyAutoDetect
        {
            get { return _proxyAutoDetect; }
            set { _proxyAutoDetect = value; base["Proxy Auto Detect"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Proxy Password")]
        [Description("A password, if authenticating with a proxy server.")]
        [Category("Proxy")]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        public string ProxyPassword
        {
            get { return _proxyPassword; }
            set { _proxyPassword = value; base["Proxy Password"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Proxy Port")]
        [Description("The TCP port for the proxy ProxyServer (default: 80).")]
        [Category("Proxy")]
        [DefaultValue("")]
        public string ProxyPort
        {
            get { return _proxyPort; }
            set { _proxyPort = value; base["Proxy Port"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Proxy Server")]
        [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
        [Category("Proxy")]
        [DefaultValue("")]
        public string ProxyServer
        {
            get { return _proxyServer; }
            set { _proxyServer = value; base["Proxy Server"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Proxy SSL Type")]
        [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
        [Category("Proxy")]
        [DefaultValue("")]
        [TypeConverter(typeof(FilteredStringConverter))]
        [ValueList("AUTO,ALWAYS,NEVER,TUNNEL")]
        public string ProxySSLType
        {
            get { return _proxySSLType; }
            set { _proxySSLType = value; base["Proxy SSL Type"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Proxy User")]
        [Description("A user name, if authentication is to be used for the proxy.")]
        [Category("Proxy")]
        [DefaultValue("")]
        public string ProxyUser
        {
            get { return _proxyUser; }
            set { _proxyUser = value; base["Proxy User"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Pseudo Columns")]
        [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
        [Category("")]
        [DefaultValue("")]
        public string PseudoColumns
        {
            get { return _pseudoColumns; }
            set { _pseudoColumns = value; base["Pseudo Columns"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Query Cache")]
        [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
        [Category("Caching")]
        [DefaultValue("")]
        public string QueryCache
        {
            get { return _queryCache; }
            set { _queryCache = value; base["Query Cache"] = Convert.ToString(value); }
        }

        /// <summary>
        /// Stored under "Readonly" with a lower-case o, which differs from the property name
        /// ReadOnly. The comparison in Remove is case-insensitive, so either casing removes it.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Readonly")]
        [Description("You can use this property to enforce read-only access to Intacct from the provider.")]
        [Category("")]
        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; base["Readonly"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("RTK")]
        [Description("The runtime key used for licensing.")]
        [Category("")]
        [DefaultValue("")]
        public string RTK
        {
            get { return _RTK; }
            set { _RTK = value; base["RTK"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Sender ID")]
        [Description("The Web Services SenderID assigned to you by Intacct.")]
        [Category("Authentication")]
        [CredentialsPropertyAttribute]
        [DefaultValue("")]
        public string SenderId
        {
            get { return _senderId; }
            set { _senderId = value; base["Sender ID"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Sender Password")]
        [Description("Your registered Web Services password.")]
        [Category("Authentication")]
        [CredentialsPropertyAttribute]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        public string SenderPassword
        {
            get { return _senderPassword; }
            set { _senderPassword = value; base["Sender Password"] = Convert.ToString(value); }
        }

        /// <summary>
        /// Uses the multiline string editor, so certificate text that spans several lines can be
        /// entered in a property grid.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("SSL Server Cert")]
        [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
        [Category("")]
        [DefaultValue("")]
        [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        public string SSLServerCert
        {
            get { return _sSLServerCert; }
            set { _sSLServerCert = value; base["SSL Server Cert"] = Convert.ToString(value); }
        }

        /// <summary>
        /// The comma-separated list is stored as one string and is not split or checked here.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Tables")]
        [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
        [Category("Schema")]
        [DefaultValue("")]
        public string Tables
        {
            get { return _tables; }
            set { _tables = value; base["Tables"] = Convert.ToString(value); }
        }

        /// <summary>
        /// Default "60" matches the value set by Clear and by Remove.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Timeout")]
        [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
        [Category("")]
        [DefaultValue("60")]
        public string Timeout
        {
            get { return _timeout; }
            set { _timeout = value; base["Timeout"] = Convert.ToString(value); }
        }

        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Upper Case Identifiers")]
        [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
        [Category("")]
        [DefaultValue(false)]
        public bool UpperCaseIdentifiers
        {
            get { return _upperCaseIdentifiers; }
            set { _upperCaseIdentifiers = value; base["Upper Case Identifiers"] = Convert.ToString(value); }
        }

        /// <summary>
        /// DefaultProperty("User") on the class makes this the property a grid selects first.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("User")]
        [Description("The user who is authenticating to Intacct.")]
        [Category("Authentication")]
        [CredentialsPropertyAttribute]
        [DefaultValue("")]
        public string User
        {
            get { return _user; }
            set { _user = value; base["User"] = Convert.ToString(value); }
        }

        /// <summary>
        /// Default "1" matches the value set by Clear and by Remove.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Verbosity")]
        [Description("The verbosity level that determines the amount of detail included in the log file.")]
        [Category("Logging")]
        [DefaultValue("1")]
        public string Verbosity
        {
            get { return _verbosity; }
            set { _verbosity = value; base["Verbosity"] = Convert.ToString(value); }
        }

        /// <summary>
        /// Replaces the base indexer so that reads and writes by keyword go through lookup helpers,
        /// and any keyword they do not accept raises ArgumentException instead of being stored. The
        /// typed properties avoid this path by writing through base[...].
        /// </summary>
        public override object this[string keyword]
        {
            get
            {
                object value = null;
                
                // A keyword that is found returns its stored value, which for the typed properties
                // is the string form, such as "60" for Timeout.
                if (TryGetValue(keyword, out value))
                    return value;

                // A miss throws rather than returning null. For the keyword "Foo", the message
                // reads Keyword not supported: 'Foo'.
                throw GetInvalidKeyException(keyword);
            }
            set
            {
                // Writes by keyword, including those the base class makes while parsing an
                // assigned connection string, are handed to TrySetUndocumentedProperty. Only a
                // false result leads to the exception below.
                if (TrySetUndocumentedProperty(keyword, value))
                    return;

                throw GetInvalidKeyException(keyword);
            }
        }

        /// <summary>
        /// Restores the defaults declared by the DefaultValue attributes. base.Clear runs first to
        /// empty the keyword dictionary, and then the fields are set directly rather than through
        /// their properties, so no keywords are written back and the connection string is left
        /// empty.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            _autoCache = false;
            _cacheConnection = "";
            _cacheLocation = "";
            _cacheMetadata = false;
            _cacheProvider = "";
            _clientId = "";
            _companyId = "";
            _firewallPassword = "";
            _firewallPort = "";
            _firewallServer = "";
            _firewallType = "NONE";
            _firewallUser = "";
            _includeDualTable = false;
            _limitKeySize = "255";
            _location = "";
            _locationId = "";
            _logFile = "";
            _mapToInt = false;
            _mapToLongVarchar = "-1";
            _mapToWVarchar = true;
            _maxColumnSize = "16000";
            _maxLogFileSize = "";
            _offline = false;
            _other = "";
            _password = "";
            _proxyAuthScheme = "";
            _proxyAutoDetect = true;
            _proxyPassword = "";
            _proxyPort = "";
            _proxyServer = "";
            _proxySSLType = "";
            _proxyUser = "";
            _pseudoColumns = "";
            _queryCache = "";
            _readOnly = false;
            _RTK = "";
            _senderId = "";
            _senderPassword = "";
            _sSLServerCert = "";
            _tables = "";
            _timeout = "60";
            _upperCaseIdentifiers = false;
            _user = "";
            _verbosity = "1";
            // Dropping the dictionary makes Properties build a new empty one on its next read.
            // _keys and _knownProperties are kept.
            _properties = null;
        }

        /// <summary>
        /// Returns the 44 documented display names in a fixed order, not the keywords currently in
        /// the connection string. Undocumented keywords never appear here.
        /// </summary>
        public override ICollection Keys 
        {
            get
            {
                // Built once per instance, then served from _keys.
                if(_keys == null)
                {
                    var tmp = new List<String>();
                    tmp.Add("Auto Cache");
                    tmp.Add("Cache Connection");
                    tmp.Add("Cache Location");
                    tmp.Add("Cache Metadata");
                    tmp.Add("Cache Provider");
                    tmp.Add("Client ID");
                    tmp.Add("Company ID");
                    tmp.Add("Firewall Password");
                    tmp.Add("Firewall Port");
                    tmp.Add("Firewall Server");
                    tmp.Add("Firewall Type");
                    tmp.Add("Firewall User");
                    tmp.Add("Include Dual Table");
                    tmp.Add("Limit Key Size");
                    tmp.Add("Location");
                    tmp.Add("Location ID");
                    tmp.Add("Logfile");
                    tmp.Add("Map To Int");
                    tmp.Add("Map To Long Varchar");
                    tmp.Add("Map To WVarchar");
                    tmp.Add("Maximum Column Size");
                    tmp.Add("Max Log File Size");
                    tmp.Add("Offline");
                    tmp.Add("Other");
                    tmp.Add("Password");
                    tmp.Add("Proxy Auth Scheme");
                    tmp.Add("Proxy Auto Detect");
                    tmp.Add("Proxy Password");
                    tmp.Add("Proxy Port");
                    tmp.Add("Proxy Server");
                    tmp.Add("Proxy SSL Type");
                    tmp.Add("Proxy User");
                    tmp.Add("Pseudo Columns");
                    tmp.Add("Query Cache");
                    tmp.Add("Readonly");
                    tmp.Add("RTK");
                    tmp.Add("Sender ID");
                    tmp.Add("Sender Password");
                    tmp.Add("SSL Server Cert");
                    tmp.Add("Tables");
                    tmp.Add("Timeout");
                    tmp.Add("Upper Case Identifiers");
                    tmp.Add("User");
                    tmp.Add("Verbosity");
                    // Wrapped read-only so that callers cannot add to or reorder the cached list.
                    _keys = new ReadOnlyCollection<string>(tmp.ToArray());
                }
                return _keys;
            }
        }

        /// <summary>
        /// Removes one documented keyword and resets its field to the default that Clear uses. Each
        /// test compares the name first and calls base.Remove only on a match, so the first block
        /// whose name matches decides the result.
        /// </summary>
        public override bool Remove(string keyword)
        {
        // For example, Remove("auto cache") matches here. If the string held Auto Cache=True, the
        // entry is dropped and _autoCache returns to false; if the keyword was absent, base.Remove
        // returns false, the field is untouched and every later name test fails.
        if ((_comparer.Compare(keyword, "Auto Cache") == 0) && base.Remove(keyword))
        {
            _autoCache = false;
            return true;
        }
        if ((_comparer.Compare(keyword, "Cache Connection") == 0) && base.Remove(keyword))
        {
            _cacheConnection = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Cache Location") == 0) && base.Remove(keyword))
        {
            _cacheLocation = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Cache Metadata") == 0) && base.Remove(keyword))
        {
            _cacheMetadata = false;
            return true;
        }
        if ((_comparer.Compare(keyword, "Cache Provider") == 0) && base.Remove(keyword))
        {
            _cacheProvider = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Client ID") == 0) && base.Remove(keyword))
        {
            _clientId = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Company ID") == 0) && base.Remove(keyword))
        {
            _companyId = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Firewall Password") == 0) && base.Remove(keyword))
        {
            _firewallPassword = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Firewall Port") == 0) && base.Remove(keyword))
        {
            _firewallPort = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Firewall Server") == 0) && base.Remove(keyword))
        {
            _firewallServer = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Firewall Type") == 0) && base.Remove(keyword))
        {
            _firewallType = "NONE";
            return true;
        }
        if ((_comparer.Compare(keyword, "Firewall User") == 0) && base.Remove(keyword))
        {
            _firewallUser = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Include Dual Table") == 0) && base.Remove(keyword))
        {
            _includeDualTable = false;
            return true;
        }
        if ((_comparer.Compare(keyword, "Limit Key Size") == 0) && base.Remove(keyword))
        {
            _limitKeySize = "255";
            return true;
        }
        // "Location ID" fails this test because the comparison covers the whole string, so it
        // falls through to the next block.
        if ((_comparer.Compare(keyword, "Location") == 0) && base.Remove(keyword))
        {
            _location = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Location ID") == 0) && base.Remove(keyword))
        {
            _locationId = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Logfile") == 0) && base.Remove(keyword))
        {
            _logFile = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Map To Int") == 0) && base.Remove(keyword))
        {
            _mapToInt = false;
            return true;
        }
        if ((_comparer.Compare(keyword, "Map To Long Varchar") == 0) && base.Remove(keyword))
        {
            _mapToLongVarchar = "-1";
            return true;
        }
        if ((_comparer.Compare(keyword, "Map To WVarchar") == 0) && base.Remove(keyword))
        {
            _mapToWVarchar = true;
            return true;
        }
        if ((_comparer.Compare(keyword, "Maximum Column Size") == 0) && base.Remove(keyword))
        {
            _maxColumnSize = "16000";
            return true;
        }
        if ((_comparer.Compare(keyword, "Max Log File Size") == 0) && base.Remove(keyword))
        {
            _maxLogFileSize = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Offline") == 0) && base.Remove(keyword))
        {
            _offline = false;
            return true;
        }
        if ((_comparer.Compare(keyword, "Other") == 0) && base.Remove(keyword))
        {
            _other = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Password") == 0) && base.Remove(keyword))
        {
            _password = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Proxy Auth Scheme") == 0) && base.Remove(keyword))
        {
            _proxyAuthScheme = "";
            return true;
        }
        // Restores true here, unlike the other bool keywords except Map To WVarchar.
        if ((_comparer.Compare(keyword, "Proxy Auto Detect") == 0) && base.Remove(keyword))
        {
            _proxyAutoDetect = true;
            return true;
        }
        if ((_comparer.Compare(keyword, "Proxy Password") == 0) && base.Remove(keyword))
        {
            _proxyPassword = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Proxy Port") == 0) && base.Remove(keyword))
        {
            _proxyPort = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Proxy Server") == 0) && base.Remove(keyword))
        {
            _proxyServer = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Proxy SSL Type") == 0) && base.Remove(keyword))
        {
            _proxySSLType = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Proxy User") == 0) && base.Remove(keyword))
        {
            _proxyUser = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Pseudo Columns") == 0) && base.Remove(keyword))
        {
            _pseudoColumns = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Query Cache") == 0) && base.Remove(keyword))
        {
            _queryCache = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Readonly") == 0) && base.Remove(keyword))
        {
            _readOnly = false;
            return true;
        }
        if ((_comparer.Compare(keyword, "RTK") == 0) && base.Remove(keyword))
        {
            _RTK = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Sender ID") == 0) && base.Remove(keyword))
        {
            _senderId = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Sender Password") == 0) && base.Remove(keyword))
        {
            _senderPassword = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "SSL Server Cert") == 0) && base.Remove(keyword))
        {
            _sSLServerCert = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Tables") == 0) && base.Remove(keyword))
        {
            _tables = "";
            return true;
        }
        // Timeout goes back to "60", the same value that Clear uses.
        if ((_comparer.Compare(keyword, "Timeout") == 0) && base.Remove(keyword))
        {
            _timeout = "60";
            return true;
        }
        if ((_comparer.Compare(keyword, "Upper Case Identifiers") == 0) && base.Remove(keyword))
        {
            _upperCaseIdentifiers = false;
            return true;
        }
        if ((_comparer.Compare(keyword, "User") == 0) && base.Remove(keyword))
        {
            _user = "";
            return true;
        }
        if ((_comparer.Compare(keyword, "Verbosity") == 0) && base.Remove(keyword))
        {
            _verbosity = "1";
            return true;
        }

            // Reached for names outside the 44 documented keywords and for documented ones that
            // were not present. Such calls change nothing in the base dictionary or the fields.
            return false;
        }

        /// <summary>
        /// Builds the exception without throwing it, so both indexer accessors can throw it and
        /// report the same message.
        /// </summary>
        private Exception GetInvalidKeyException(string keyword)
        {
            return new ArgumentException(String.Format("Keyword not supported: '{0}'", keyword));
        }

        /// <summary>
        /// Writes the string form of any value under the given key through base[...], which skips
        /// the indexer override and its keyword check.
        /// </summary>
        private void SetProperty(string property, object value)
        {
            base[property] = Convert.ToString(value);
        }

        /// <summary>
        /// Never returns null to callers. Because Clear resets the field to null, the dictionary is
        /// in effect emptied by Clear.
        /// </summary>
        internal Dictionary<string, string> Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = new Dictionary<string, string>();
                }
                return _properties;
            }
        }

        /// <summary>
        /// Names accepted beyond the documented keywords, all lower case and with no whitespace.
        /// </summary>
        private List<string> UndocumentedProperties
        {
            get
            {
                if (_knownProperties == null)
                {
                    // Starts from a fresh copy of the built-in names, so appending configured
                    // names below never alters the list that other instances receive.
                    _knownProperties = GetWellKnownProperties();
                    // Extra names come from the provider settings as one comma-separated value.
                    // When that value is null or empty, only the built-in names are used.
                    string knownProperties = ProviderSettings.Current.GetValue("UndocumentedProperties");
                    if (!string.IsNullOrEmpty(knownProperties))
                    {
                        var items = Strings.Split(knownProperties, true, ",");
                        foreach (var item in items)
                        {
                            // Each configured name is brought to the same shape as the built-in
                            // ones, so " Cache Timeout " becomes "cachetimeout". A name that is
                            // already in the list is added again, because a List keeps duplicates.
                            var key = Regex.Replace(item.ToLower(), @"\s+", string.Empty);
                            _knownProperties.Add(key);
                        }
                    }
                }
                return _knownProperties;
            }
        }

        /// <summary>
        /// Returns a new list on each call, written in the lower-case, space-free form that
        /// configured names are converted to. It includes "logfile", "timeout" and "verbosity",
        /// which equal the documented keywords Logfile, Timeout and Verbosity once case and spaces
        /// are taken out.
        /// </summary>
        private static List<string> GetWellKnownProperties()
        {
            return new List<string>()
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
             "logfile",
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
             "sslcert",
             "supportaccesslinkedmode",
             "timeout",
             "verbosity"
            };
        }        
    }
}
