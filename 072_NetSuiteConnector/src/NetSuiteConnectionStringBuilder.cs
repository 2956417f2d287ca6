/*
 * Holds the settings for a NetSuite ODBC connection both as typed properties and as keyword/value
 * pairs in the inherited DbConnectionStringBuilder dictionary, so the same state can be edited
 * property by property or read back as a connection string. Each property setter stores the value
 * in its own backing field and then writes its text form under the property's spaced display name,
 * such as "Account Id", through SetValue, while each getter reads only the field. Clear and Remove
 * reset the fields to the same defaults that the DefaultValue attributes declare, so these three
 * places must change together whenever a setting is added or a default changes. The indexer and
 * Keys give the keyword view, and the indexer throws ArgumentException when a lookup or
 * PrivateSetValue reports failure. A per-instance dictionary from GetMetadataCache and a lazily
 * built list of extra lowercase keyword names complete the shared state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Text.RegularExpressions;

using System.Data.Odbc;

namespace NetSuiteConnector
{
	/// <summary>
	/// Represents a connection string for the ODBC Provider for NetSuite.
	/// </summary>
	[System.ComponentModel.DefaultProperty("AccountId")]
	[TypeConverter(typeof(NetSuiteConnectionStringConverter))]
	internal partial class NetSuiteConnectionStringBuilder : DbConnectionStringBuilder
	{
    /// <summary>
    /// Backing fields, one per typed property, in the same order as the Keys list. Booleans stay
    /// bool here but reach the base dictionary as "True" or "False" text, and numeric-looking
    /// settings such as LimitKeySize are kept as strings and never parsed in this class.
    /// </summary>
    private string m_AccountId;
    private string m_AggregateColumnMode;
    private bool m_AutoCache;
    private string m_CacheConnection;
    private string m_CacheLocation;
    private bool m_CacheMetadata;
    private string m_FirewallPassword;
    private string m_FirewallPort;
    private string m_FirewallServer;
    private string m_FirewallType;
    private string m_FirewallUser;
    private bool m_IncludeChildTables;
    private bool m_IncludeCustomFieldColumns;
    private bool m_IncludeCustomListTables;
    private bool m_IncludeCustomRecordTables;
    private bool m_IncludeDualTable;
    private string m_IncludeReferenceColumns;
    private string m_LimitKeySize;
    private string m_Location;
    private string m_Logfile;
    private bool m_LogoutUnknownSessions;
    private bool m_MapToInt;
    private string m_MapToLongvarchar;
    private bool m_MapToWvarchar;
    private string m_MaximumColumnSize;
    private string m_MaximumConcurrentSessions;
    private string m_MaxLogFileSize;
    private string m_NetsuiteMetadataFolder;
    private bool m_Offline;
    private string m_Other;
    private string m_Pagesize;
    private string m_Password;
    private string m_ProxyAuthScheme;
    private bool m_ProxyAutoDetect;
    private string m_ProxyPassword;
    private string m_ProxyPort;
    private string m_ProxyServer;
    private string m_ProxySSLType;
    private string m_ProxyUser;
    private string m_PseudoColumns;
    private string m_QueryCache;
    private bool m_Readonly;
    private bool m_RequestMemorizedTransactions;
    private string m_RoleId;
    private string m_RTK;
    private string m_SSLCert;
    private string m_Tables;
    private string m_Timeout;
    private bool m_UpperCaseIdentifiers;
    private bool m_UseAsyncServices;
    private string m_User;
    private bool m_UseSandbox;
    private bool m_UseSessions;
    private bool m_UseUpserts;
    private string m_Verbosity;
    private string m_Version;
    private string m_WebServiceHost;
    /// <summary>
    /// Per-instance string cache handed out by GetMetadataCache; it is created on first request and
    /// set back to null by Clear, so its contents never outlive a reset.
    /// </summary>
    private Dictionary<string, string> _props;
    /// <summary>
    /// Cache behind _undocumentedProperties; it stays null until that property is first read and is
    /// not touched by Clear, so a built list lasts for the life of the instance.
    /// </summary>
    private List<string> _c_undocumentedProperties;

    /// <summary>
    /// Delegates to the string constructor with an empty string, which SetConnectionString turns
    /// into the offline-only connection string.
    /// </summary>
    public NetSuiteConnectionStringBuilder(): this("")
    {
    }
    /// <summary>
    /// Filled on the first read of Keys and reused afterwards; it lists the supported keywords, not
    /// the ones currently stored.
    /// </summary>
    ReadOnlyCollection<string> _knownKeywords = null;
    /// <summary>
    /// Case-insensitive ordinal comparison used by Remove, so "account id" and "ACCOUNT ID" both
    /// match "Account Id" while "AccountId" without the space does not.
    /// </summary>
    readonly StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
    
    /// <summary>
    /// Starts from the defaults and then applies the given connection string on top of them.
    /// </summary>
    public NetSuiteConnectionStringBuilder(string connectionString)
    {
	    // Clear runs first so every backing field holds its default before the connection string
	    // is applied; GetOfflineSetting relies on m_Offline already being set.
	    Clear();
	    SetConnectionString(connectionString);
    }
    
    /// <summary>
    /// Assigns the inherited ConnectionString, replacing a null or empty argument with the text
    /// from GetOfflineSetting so the builder never receives an empty connection string from this
    /// method.
    /// </summary>
    public void SetConnectionString(string connectionString)
    {
	    string connstring;
	    // Both null and "" take this branch; whitespace-only text does not and is passed through
	    // as given.
	    if (string.IsNullOrEmpty(connectionString))
	    {
		    connstring = GetOfflineSetting();
	    }
	    else
	    {
		    connstring = connectionString;
	    }
	    // The assignment goes through the inherited ConnectionString property, which parses the
	    // text into keyword/value pairs in the base dictionary.
	    ConnectionString = connstring;
    }
    
    /// <summary>
    /// Builds a one-pair connection string from the current Offline field; right after Clear that
    /// field is false, so the result is "Offline=False".
    /// </summary>
    public string GetOfflineSetting()
    {
	    // The bool is formatted with its default text, giving "Offline=True" or "Offline=False",
	    // the same text SetValue would store for that key.
	    return string.Format("Offline={0}",m_Offline);
    }
    
    /// <summary>
    /// Template for every property below: DisplayName must equal the keyword passed to SetValue and
    /// listed in Keys and Remove, and DefaultValue must match the value Clear and Remove assign, or
    /// the designer view and the connection string drift apart. RefreshProperties.All makes a
    /// property grid re-read all properties after a change.
    /// </summary>
    [Description("The company account your username is associated with on NetSuite.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Authentication")]
    [DefaultValue("")]
    [Credential()]
    [DisplayName("Account Id")]
    public string AccountId
    {
	    get
	    {
		    return m_AccountId;
	    }
	    set
	    {
		    // The field is written before the dictionary so the getter and the connection string
		    // agree once the setter returns; a null value stays null in the field but is stored as
		    // "" by SetValue.
		    m_AccountId = value;
		    SetValue("Account Id",value);
	    }
    }
    
    /// <summary>
    /// The setter does not check the value against AllowedValues; any string, including one outside
    /// Ignore, List and ListAndRetrieve, is stored as given.
    /// </summary>
    [TypeConverter(typeof(ValueListConverter))]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Indicating how aggregate columns should be treated.")]
    [AllowedValues("Ignore,List,ListAndRetrieve")]
    [DefaultValue("Ignore")]
    [Category("")]
    [DisplayName("Aggregate Column Mode")]
    public string AggregateColumnMode
    {
	    get
	    {
		    return m_AggregateColumnMode;
	    }
	    set
	    {
		    m_AggregateColumnMode = value;
		    SetValue("Aggregate Column Mode",value);
	    }
    }
    
    /// <summary>
    /// Boolean settings follow the same pattern: the field keeps the bool and the dictionary
    /// receives its text form.
    /// </summary>
    [Description("The AutoCache property controls automatic caching of data.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Auto Cache")]
    [Category("Caching")]
    public bool AutoCache
    {
	    get
	    {
		    return m_AutoCache;
	    }
	    set
	    {
		    // Setting true stores "True" under "Auto Cache" in the base dictionary, as traced
		    // through SetValue's Convert.ToString.
		    m_AutoCache = value;
		    SetValue("Auto Cache",value);
	    }
    }
    
    /// <summary>
    /// Free-form text; no parsing or validation happens in this class before the value is stored
    /// under "Cache Connection".
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DisplayName("Cache Connection")]
    [Description("The connection string for the cache database.")]
    [DefaultValue("")]
    public string CacheConnection
    {
	    get
	    {
		    return m_CacheConnection;
	    }
	    set
	    {
		    m_CacheConnection = value;
		    SetValue("Cache Connection",value);
	    }
    }
    
    [DisplayName("Cache Location")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("Caching")]
    public string CacheLocation
    {
	    get
	    {
		    return m_CacheLocation;
	    }
	    set
	    {
		    m_CacheLocation = value;
		    SetValue("Cache Location",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Cache Metadata"; Clear and Remove both return it to false, matching its
    /// DefaultValue.
    /// </summary>
    [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Cache Metadata")]
    [Category("Caching")]
    public bool CacheMetadata
    {
	    get
	    {
		    return m_CacheMetadata;
	    }
	    set
	    {
		    m_CacheMetadata = value;
		    SetValue("Cache Metadata",value);
	    }
    }
    
    /// <summary>
    /// PasswordPropertyText masks the value in a property grid, but the setter still writes it in
    /// plain text into the base dictionary and therefore into ConnectionString.
    /// </summary>
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("A password, if authentication is required to connect through a firewall.")]
    [DisplayName("Firewall Password")]
    [PasswordPropertyText(true)]
    public string FirewallPassword
    {
	    get
	    {
		    return m_FirewallPassword;
	    }
	    set
	    {
		    m_FirewallPassword = value;
		    SetValue("Firewall Password",value);
	    }
    }
    
    /// <summary>
    /// The port is a string, so a value such as "1080" is stored as typed and no numeric range
    /// check applies here.
    /// </summary>
    [DisplayName("Firewall Port")]
    [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
    [DefaultValue("")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallPort
    {
	    get
	    {
		    return m_FirewallPort;
	    }
	    set
	    {
		    m_FirewallPort = value;
		    SetValue("Firewall Port",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Firewall Server" and reset to "" by Clear and Remove.
    /// </summary>
    [DisplayName("Firewall Server")]
    [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    [DefaultValue("")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallServer
    {
	    get
	    {
		    return m_FirewallServer;
	    }
	    set
	    {
		    m_FirewallServer = value;
		    SetValue("Firewall Server",value);
	    }
    }
    
    /// <summary>
    /// The only firewall setting whose default is not empty: Clear and Remove put it back to
    /// "NONE".
    /// </summary>
    [Description("The type of firewall to connect through.")]
    [Category("Firewall")]
    [DefaultValue("NONE")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(ValueListConverter))]
    [AllowedValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [DisplayName("Firewall Type")]
    public string FirewallType
    {
	    get
	    {
		    return m_FirewallType;
	    }
	    set
	    {
		    m_FirewallType = value;
		    SetValue("Firewall Type",value);
	    }
    }
    
    [DisplayName("Firewall User")]
    [Category("Firewall")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The user name to authenticate with the firewall.")]
    public string FirewallUser
    {
	    get
	    {
		    return m_FirewallUser;
	    }
	    set
	    {
		    m_FirewallUser = value;
		    SetValue("Firewall User",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Include Child Tables"; the default is false in the attribute, in Clear and in
    /// Remove.
    /// </summary>
    [DefaultValue(false)]
    [Category("Authentication")]
    [DisplayName("Include Child Tables")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A boolean indicating if child tables should be displayed.")]
    public bool IncludeChildTables
    {
	    get
	    {
		    return m_IncludeChildTables;
	    }
	    set
	    {
		    m_IncludeChildTables = value;
		    SetValue("Include Child Tables",value);
	    }
    }
    
    /// <summary>
    /// One of the booleans that default to true, so Clear and Remove set it to true rather than
    /// false.
    /// </summary>
    [DefaultValue(true)]
    [Description("A boolean indicating if you would like to include custom field columns.")]
    [DisplayName("Include Custom Field Columns")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    public bool IncludeCustomFieldColumns
    {
	    get
	    {
		    return m_IncludeCustomFieldColumns;
	    }
	    set
	    {
		    m_IncludeCustomFieldColumns = value;
		    SetValue("Include Custom Field Columns",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Include Custom List Tables" and defaults to false.
    /// </summary>
    [DisplayName("Include Custom List Tables")]
    [Description("A boolean indicating if you would like to use tables based on custom lists.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool IncludeCustomListTables
    {
	    get
	    {
		    return m_IncludeCustomListTables;
	    }
	    set
	    {
		    m_IncludeCustomListTables = value;
		    SetValue("Include Custom List Tables",value);
	    }
    }
    
    /// <summary>
    /// Defaults to true in the attribute, in Clear and in Remove.
    /// </summary>
    [Description("A boolean indicating if you would like to use tables based on custom record types.")]
    [Category("")]
    [DefaultValue(true)]
    [DisplayName("Include Custom Record Tables")]
    [RefreshProperties(RefreshProperties.All)]
    public bool IncludeCustomRecordTables
    {
	    get
	    {
		    return m_IncludeCustomRecordTables;
	    }
	    set
	    {
		    m_IncludeCustomRecordTables = value;
		    SetValue("Include Custom Record Tables",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Include Dual Table" and defaults to false.
    /// </summary>
    [DefaultValue(false)]
    [DisplayName("Include Dual Table")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    public bool IncludeDualTable
    {
	    get
	    {
		    return m_IncludeDualTable;
	    }
	    set
	    {
		    m_IncludeDualTable = value;
		    SetValue("Include Dual Table",value);
	    }
    }
    
    /// <summary>
    /// The default text contains a comma and a space, "InternalId, Name", and is kept verbatim; no
    /// splitting of the list happens in this class.
    /// </summary>
    [DisplayName("Include Reference Columns")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("InternalId, Name")]
    [Category("")]
    [Description("A comma separated list representing the columns to include when retrieving data from a field representing a record reference.")]
    public string IncludeReferenceColumns
    {
	    get
	    {
		    return m_IncludeReferenceColumns;
	    }
	    set
	    {
		    m_IncludeReferenceColumns = value;
		    SetValue("Include Reference Columns",value);
	    }
    }
    
    /// <summary>
    /// Kept as text; the default "255" is a string, not an int, both here and in Clear.
    /// </summary>
    [Category("")]
    [Description("The maximum length of a primary key column.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("255")]
    [DisplayName("Limit Key Size")]
    public string LimitKeySize
    {
	    get
	    {
		    return m_LimitKeySize;
	    }
	    set
	    {
		    m_LimitKeySize = value;
		    SetValue("Limit Key Size",value);
	    }
    }
    
    /// <summary>
    /// FolderPathEditor supplies the editing UI in a designer; the stored value is whatever path
    /// text it or the caller provides.
    /// </summary>
    [Editor(typeof(FolderPathEditor), typeof(UITypeEditor))]
    [Category("Schema")]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [DisplayName("Location")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Location
    {
	    get
	    {
		    return m_Location;
	    }
	    set
	    {
		    m_Location = value;
		    SetValue("Location",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Logfile" as a plain path string and reset to "" by Clear and Remove.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("A path to the log file.")]
    [DefaultValue("")]
    [DisplayName("Logfile")]
    [Editor(typeof(FilePathEditor), typeof(UITypeEditor))]
    [Category("Logging")]
    public string Logfile
    {
	    get
	    {
		    return m_Logfile;
	    }
	    set
	    {
		    m_Logfile = value;
		    SetValue("Logfile",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Logout Unknown Sessions" and defaults to false.
    /// </summary>
    [Category("")]
    [DefaultValue(false)]
    [Description("Boolean indicating if unknown sessions already established to the user account should be removed.")]
    [DisplayName("Logout Unknown Sessions")]
    [RefreshProperties(RefreshProperties.All)]
    public bool LogoutUnknownSessions
    {
	    get
	    {
		    return m_LogoutUnknownSessions;
	    }
	    set
	    {
		    m_LogoutUnknownSessions = value;
		    SetValue("Logout Unknown Sessions",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Map To Int" and defaults to false.
    /// </summary>
    [Category("")]
    [DisplayName("Map To Int")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
    public bool MapToInt
    {
	    get
	    {
		    return m_MapToInt;
	    }
	    set
	    {
		    m_MapToInt = value;
		    SetValue("Map To Int",value);
	    }
    }
    
    /// <summary>
    /// The default is the string "-1", assigned the same way in Clear and Remove.
    /// </summary>
    [DisplayName("Map To Long Varchar")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue("-1")]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    public string MapToLongvarchar
    {
	    get
	    {
		    return m_MapToLongvarchar;
	    }
	    set
	    {
		    m_MapToLongvarchar = value;
		    SetValue("Map To Long Varchar",value);
	    }
    }
    
    /// <summary>
    /// The keyword is "Map To WVarchar" while the backing field is spelled m_MapToWvarchar; the
    /// default is true.
    /// </summary>
    [DisplayName("Map To WVarchar")]
    [DefaultValue(true)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
    public bool MapToWVarchar
    {
	    get
	    {
		    return m_MapToWvarchar;
	    }
	    set
	    {
		    m_MapToWvarchar = value;
		    SetValue("Map To WVarchar",value);
	    }
    }
    
    /// <summary>
    /// Stored as text; Clear and Remove both restore "16000".
    /// </summary>
    [DefaultValue("16000")]
    [Description("The maximum column size.")]
    [Category("")]
    [DisplayName("Maximum Column Size")]
    [RefreshProperties(RefreshProperties.All)]
    public string MaximumColumnSize
    {
	    get
	    {
		    return m_MaximumColumnSize;
	    }
	    set
	    {
		    m_MaximumColumnSize = value;
		    SetValue("Maximum Column Size",value);
	    }
    }
    
    /// <summary>
    /// Defaults to the string "0" in all three places.
    /// </summary>
    [Category("")]
    [DefaultValue("0")]
    [Description("The maximum number of concurrent sessions available for use by the username specified in the connection.")]
    [DisplayName("Maximum Concurrent Sessions")]
    [RefreshProperties(RefreshProperties.All)]
    public string MaximumConcurrentSessions
    {
	    get
	    {
		    return m_MaximumConcurrentSessions;
	    }
	    set
	    {
		    m_MaximumConcurrentSessions = value;
		    SetValue("Maximum Concurrent Sessions",value);
	    }
    }
    
    /// <summary>
    /// The size text, for example "10MB", is stored unchanged and not converted to a number here.
    /// </summary>
    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [DefaultValue("")]
    [Category("Logging")]
    [DisplayName("Max Log File Size")]
    [RefreshProperties(RefreshProperties.All)]
    public string MaxLogFileSize
    {
	    get
	    {
		    return m_MaxLogFileSize;
	    }
	    set
	    {
		    m_MaxLogFileSize = value;
		    SetValue("Max Log File Size",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Netsuite Metadata Folder" and reset to "" by Clear and Remove.
    /// </summary>
    [Category("Authentication")]
    [Editor(typeof(FolderPathEditor), typeof(UITypeEditor))]
    [Description("A path to a directory to download metadata files from NetSuite. Set this for best performance.")]
    [DefaultValue("")]
    [DisplayName("Netsuite Metadata Folder")]
    [RefreshProperties(RefreshProperties.All)]
    public string NetsuiteMetadataFolder
    {
	    get
	    {
		    return m_NetsuiteMetadataFolder;
	    }
	    set
	    {
		    m_NetsuiteMetadataFolder = value;
		    SetValue("Netsuite Metadata Folder",value);
	    }
    }
    
    /// <summary>
    /// GetOfflineSetting reads this field, so changing it before a null or empty
    /// SetConnectionString call changes the text that call produces.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DefaultValue(false)]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [DisplayName("Offline")]
    public bool Offline
    {
	    get
	    {
		    return m_Offline;
	    }
	    set
	    {
		    m_Offline = value;
		    SetValue("Offline",value);
	    }
    }
    
    /// <summary>
    /// Stored as a single value under the "Other" keyword; the builder does not split it into
    /// separate pairs.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [DefaultValue("")]
    [DisplayName("Other")]
    [Category("")]
    public string Other
    {
	    get
	    {
		    return m_Other;
	    }
	    set
	    {
		    m_Other = value;
		    SetValue("Other",value);
	    }
    }
    
    /// <summary>
    /// The property is PageSize but its keyword and DisplayName are "Pagesize", and that spelling
    /// is what Keys, Remove and the connection string use.
    /// </summary>
    [DefaultValue("")]
    [Category("")]
    [Description("The number of results to return per page from NetSuite.")]
    [DisplayName("Pagesize")]
    [RefreshProperties(RefreshProperties.All)]
    public string PageSize
    {
	    get
	    {
		    return m_Pagesize;
	    }
	    set
	    {
		    m_Pagesize = value;
		    SetValue("Pagesize",value);
	    }
    }
    
    /// <summary>
    /// Masked in a property grid, yet written unmasked into the base dictionary like every other
    /// value.
    /// </summary>
    [Description("The password of the NetSuite user used to authenticate.")]
    [DisplayName("Password")]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [Category("Authentication")]
    [Credential()]
    [RefreshProperties(RefreshProperties.All)]
    public string Password
    {
	    get
	    {
		    return m_Password;
	    }
	    set
	    {
		    m_Password = value;
		    SetValue("Password",value);
	    }
    }
    
    /// <summary>
    /// Clear and Remove leave this empty, matching its DefaultValue of "", and the setter accepts
    /// any string regardless of AllowedValues.
    /// </summary>
    [TypeConverter(typeof(ValueListConverter))]
    [DisplayName("Proxy Auth Scheme")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The proxy server authorization scheme (default: BASIC).")]
    [AllowedValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [DefaultValue("")]
    public string ProxyAuthScheme
    {
	    get
	    {
		    return m_ProxyAuthScheme;
	    }
	    set
	    {
		    m_ProxyAuthScheme = value;
		    SetValue("Proxy Auth Scheme",value);
	    }
    }
    
    /// <summary>
    /// Defaults to true, so a fresh or cleared builder holds true in the field.
    /// </summary>
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    [Category("Proxy")]
    [DisplayName("Proxy Auto Detect")]
    public bool ProxyAutoDetect
    {
	    get
	    {
		    return m_ProxyAutoDetect;
	    }
	    set
	    {
		    m_ProxyAutoDetect = value;
		    SetValue("Proxy Auto Detect",value);
	    }
    }
    
    /// <summary>
    /// Masked in a property grid but stored as plain text under "Proxy Password".
    /// </summary>
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy Password")]
    [Description("A password, if authenticating with a proxy server.")]
    public string ProxyPassword
    {
	    get
	    {
		    return m_ProxyPassword;
	    }
	    set
	    {
		    m_ProxyPassword = value;
		    SetValue("Proxy Password",value);
	    }
    }
    
    /// <summary>
    /// Kept as a string; Clear and Remove reset it to "".
    /// </summary>
    [Description("The TCP port for the proxy ProxyServer (default: 80).")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    [DisplayName("Proxy Port")]
    public string ProxyPort
    {
	    get
	    {
		    return m_ProxyPort;
	    }
	    set
	    {
		    m_ProxyPort = value;
		    SetValue("Proxy Port",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Proxy Server" and reset to "" by Clear and Remove.
    /// </summary>
    [DefaultValue("")]
    [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
    [Category("Proxy")]
    [DisplayName("Proxy Server")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyServer
    {
	    get
	    {
		    return m_ProxyServer;
	    }
	    set
	    {
		    m_ProxyServer = value;
		    SetValue("Proxy Server",value);
	    }
    }
    
    /// <summary>
    /// The property is ProxySslType, the field m_ProxySSLType and the keyword "Proxy SSL Type";
    /// Clear and Remove reset it to "".
    /// </summary>
    [Category("Proxy")]
    [AllowedValues("AUTO,ALWAYS,NEVER,TUNNEL")]
    [DefaultValue("")]
    [TypeConverter(typeof(ValueListConverter))]
    [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
    [DisplayName("Proxy SSL Type")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxySslType
    {
	    get
	    {
		    return m_ProxySSLType;
	    }
	    set
	    {
		    m_ProxySSLType = value;
		    SetValue("Proxy SSL Type",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Proxy User" and reset to "" by Clear and Remove.
    /// </summary>
    [Description("A user name, if authentication is to be used for the proxy.")]
    [DisplayName("Proxy User")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("Proxy")]
    public string ProxyUser
    {
	    get
	    {
		    return m_ProxyUser;
	    }
	    set
	    {
		    m_ProxyUser = value;
		    SetValue("Proxy User",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Pseudo Columns" and reset to "" by Clear and Remove.
    /// </summary>
    [Category("")]
    [DisplayName("Pseudo Columns")]
    [DefaultValue("")]
    [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
    [RefreshProperties(RefreshProperties.All)]
    public string PseudoColumns
    {
	    get
	    {
		    return m_PseudoColumns;
	    }
	    set
	    {
		    m_PseudoColumns = value;
		    SetValue("Pseudo Columns",value);
	    }
    }
    
    /// <summary>
    /// The duration stays text; no conversion to seconds happens in this class.
    /// </summary>
    [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DefaultValue("")]
    [DisplayName("Query Cache")]
    public string QueryCache
    {
	    get
	    {
		    return m_QueryCache;
	    }
	    set
	    {
		    m_QueryCache = value;
		    SetValue("Query Cache",value);
	    }
    }
    
    /// <summary>
    /// The property is ReadOnly but its keyword is "Readonly", which is the spelling Remove
    /// compares against.
    /// </summary>
    [Description("You can use this property to enforce read-only access to NetSuite from the provider.")]
    [DefaultValue(false)]
    [Category("")]
    [DisplayName("Readonly")]
    [RefreshProperties(RefreshProperties.All)]
    public bool ReadOnly
    {
	    get
	    {
		    return m_Readonly;
	    }
	    set
	    {
		    m_Readonly = value;
		    SetValue("Readonly",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Request Memorized Transactions" and defaults to false.
    /// </summary>
    [DefaultValue(false)]
    [Description("A boolean indicating if you would like to request memorized transactions when retrieving transactions from NetSuite.")]
    [Category("")]
    [DisplayName("Request Memorized Transactions")]
    [RefreshProperties(RefreshProperties.All)]
    public bool RequestMemorizedTransactions
    {
	    get
	    {
		    return m_RequestMemorizedTransactions;
	    }
	    set
	    {
		    m_RequestMemorizedTransactions = value;
		    SetValue("Request Memorized Transactions",value);
	    }
    }
    
    /// <summary>
    /// An empty string is the default and is written into the dictionary like any other value.
    /// </summary>
    [Description("The RoleId is the InternalId of the role that will be used to log in to NetSuite. Leave empty to use the user's default role.")]
    [DisplayName("Role Id")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string RoleId
    {
	    get
	    {
		    return m_RoleId;
	    }
	    set
	    {
		    m_RoleId = value;
		    SetValue("Role Id",value);
	    }
    }
    
    /// <summary>
    /// Stored under the keyword "RTK" and reset to "" by Clear and Remove.
    /// </summary>
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The runtime key used for licensing.")]
    [DisplayName("RTK")]
    public string Rtk
    {
	    get
	    {
		    // The getter copies the field to a local before returning it; the result is the same
		    // as returning the field directly.
		    string _RTK = m_RTK;
		    return _RTK;
	    }
	    set
	    {
		    m_RTK = value;
		    SetValue("RTK",value);
	    }
    }
    
    /// <summary>
    /// MultilineStringEditor lets a designer enter text spanning several lines; the setter stores
    /// it as one string under "SSL Cert".
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("The certificate to be accepted from the server when connecting using SSL.")]
    [DisplayName("SSL Cert")]
    [DefaultValue("")]
    [Category("")]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
    public string SslCert
    {
	    get
	    {
		    return m_SSLCert;
	    }
	    set
	    {
		    m_SSLCert = value;
		    SetValue("SSL Cert",value);
	    }
    }
    
    /// <summary>
    /// The comma-separated list is stored as one string under "Tables" without being split.
    /// </summary>
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
    [DefaultValue("")]
    [DisplayName("Tables")]
    public string Tables
    {
	    get
	    {
		    return m_Tables;
	    }
	    set
	    {
		    m_Tables = value;
		    SetValue("Tables",value);
	    }
    }
    
    /// <summary>
    /// Defaults to the string "0" in the attribute, in Clear and in Remove.
    /// </summary>
    [Category("")]
    [DisplayName("Timeout")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("0")]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    public string Timeout
    {
	    get
	    {
		    return m_Timeout;
	    }
	    set
	    {
		    m_Timeout = value;
		    SetValue("Timeout",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Upper Case Identifiers" and defaults to false.
    /// </summary>
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [DisplayName("Upper Case Identifiers")]
    public bool UpperCaseIdentifiers
    {
	    get
	    {
		    return m_UpperCaseIdentifiers;
	    }
	    set
	    {
		    m_UpperCaseIdentifiers = value;
		    SetValue("Upper Case Identifiers",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Use Async Services" and defaults to false.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("A boolean indicating if you would like to use asynchronous services when inserting, updating, and deleting.")]
    [Category("")]
    [DisplayName("Use Async Services")]
    public bool UseAsyncServices
    {
	    get
	    {
		    return m_UseAsyncServices;
	    }
	    set
	    {
		    m_UseAsyncServices = value;
		    SetValue("Use Async Services",value);
	    }
    }
    
    /// <summary>
    /// Marked with Credential alongside AccountId, Password and UseSandbox; stored under "User".
    /// </summary>
    [DefaultValue("")]
    [Credential()]
    [DisplayName("User")]
    [Category("Authentication")]
    [Description("The user of the NetSuite account used to authenticate.")]
    [RefreshProperties(RefreshProperties.All)]
    public string User
    {
	    get
	    {
		    return m_User;
	    }
	    set
	    {
		    m_User = value;
		    SetValue("User",value);
	    }
    }
    
    /// <summary>
    /// A boolean that also carries the Credential attribute; it defaults to false.
    /// </summary>
    [Description("A boolean indicating if you would like to use the sandbox instance of your NetSuite account.")]
    [RefreshProperties(RefreshProperties.All)]
    [Credential()]
    [DefaultValue(false)]
    [Category("Authentication")]
    [DisplayName("Use Sandbox")]
    public bool UseSandbox
    {
	    get
	    {
		    return m_UseSandbox;
	    }
	    set
	    {
		    m_UseSandbox = value;
		    SetValue("Use Sandbox",value);
	    }
    }
    
    /// <summary>
    /// Defaults to true, so Clear and Remove set it to true.
    /// </summary>
    [DisplayName("Use Sessions")]
    [DefaultValue(true)]
    [Description("Establish sessions with NetSuite, or instead submit user credentials on each request.")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseSessions
    {
	    get
	    {
		    return m_UseSessions;
	    }
	    set
	    {
		    m_UseSessions = value;
		    SetValue("Use Sessions",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Use Upserts" and defaults to false.
    /// </summary>
    [DisplayName("Use Upserts")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("A boolean indicating if you would like to perform an upsert when an insert operation is used.")]
    [Category("")]
    public bool UseUpserts
    {
	    get
	    {
		    return m_UseUpserts;
	    }
	    set
	    {
		    m_UseUpserts = value;
		    SetValue("Use Upserts",value);
	    }
    }
    
    /// <summary>
    /// The level is text, with "1" as the default in all three places.
    /// </summary>
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [DefaultValue("1")]
    [Category("Logging")]
    [DisplayName("Verbosity")]
    [RefreshProperties(RefreshProperties.All)]
    public string Verbosity
    {
	    get
	    {
		    return m_Verbosity;
	    }
	    set
	    {
		    m_Verbosity = value;
		    SetValue("Verbosity",value);
	    }
    }
    
    /// <summary>
    /// The version string is stored as given, and Clear and Remove restore the same literal that
    /// DefaultValue names.
    /// </summary>
    [DisplayName("Version")]
    [Description("The version of the NetSuite API in usage. Defaults to 2013_1.")]
    [DefaultValue("2013_1")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string Version
    {
	    get
	    {
		    return m_Version;
	    }
	    set
	    {
		    m_Version = value;
		    SetValue("Version",value);
	    }
    }
    
    /// <summary>
    /// Stored under "Web Service Host" and reset to "" by Clear and Remove.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue("")]
    [DisplayName("Web Service Host")]
    [Description("An optional override for the web service host such as webservices.na1.netsuite.com.")]
    public string WebServiceHost
    {
	    get
	    {
		    return m_WebServiceHost;
	    }
	    set
	    {
		    m_WebServiceHost = value;
		    SetValue("Web Service Host",value);
	    }
    }
    
    /// <summary>
    /// Keyword-based access that complements the typed properties; a failed read or write throws
    /// ArgumentException built by NonSupportingException instead of returning null or false.
    /// </summary>
    public override object this[string keyword]
    {
	    get
	    {
		    
		    object value = null;
		    // Reads through TryGetValue, so a keyword with no value stored makes the getter throw
		    // rather than return a default.
		    if (TryGetValue(keyword, out value))
		    {
			    return value;
		    }
		    else
		    {
			    // The message names the keyword exactly as the caller passed it.
			    throw NonSupportingException(keyword);
		    }
	    }
	    set
	    {
		    // PrivateSetValue decides whether the keyword is accepted and what is stored; this
		    // setter only turns a false result into an exception.
		    bool flag = PrivateSetValue(keyword, value);
		    if (!flag)
		    {
			    throw NonSupportingException(keyword);
		    }
		    
	    }
    }
    /// <summary>
    /// Empties the base dictionary and then resets every backing field to the default its
    /// DefaultValue attribute names, keeping the two views consistent after a reset.
    /// </summary>
    public override void Clear()
    {
	    // base.Clear runs first so the dictionary is empty before the fields are reset; the fields
	    // are assigned directly, not through the setters, so no keywords are written back into the
	    // dictionary.
	    base.Clear();
	    m_AccountId = "";
	    m_AggregateColumnMode = "Ignore";
	    m_AutoCache = false;
	    m_CacheConnection = "";
	    m_CacheLocation = "";
	    m_CacheMetadata = false;
	    m_FirewallPassword = "";
	    m_FirewallPort = "";
	    m_FirewallServer = "";
	    m_FirewallType = "NONE";
	    m_FirewallUser = "";
	    m_IncludeChildTables = false;
	    m_IncludeCustomFieldColumns = true;
	    m_IncludeCustomListTables = false;
	    m_IncludeCustomRecordTables = true;
	    m_IncludeDualTable = false;
	    m_IncludeReferenceColumns = "InternalId, Name";
	    m_LimitKeySize = "255";
	    m_Location = "";
	    m_Logfile = "";
	    m_LogoutUnknownSessions = false;
	    m_MapToInt = false;
	    m_MapToLongvarchar = "-1";
	    m_MapToWvarchar = true;
	    m_MaximumColumnSize = "16000";
	    m_MaximumConcurrentSessions = "0";
	    m_MaxLogFileSize = "";
	    m_NetsuiteMetadataFolder = "";
	    m_Offline = false;
	    m_Other = "";
	    m_Pagesize = "";
	    m_Password = "";
	    m_ProxyAuthScheme = "";
	    m_ProxyAutoDetect = true;
	    m_ProxyPassword = "";
	    m_ProxyPort = "";
	    m_ProxyServer = "";
	    m_ProxySSLType = "";
	    m_ProxyUser = "";
	    m_PseudoColumns = "";
	    m_QueryCache = "";
	    m_Readonly = false;
	    m_RequestMemorizedTransactions = false;
	    m_RoleId = "";
	    m_RTK = "";
	    m_SSLCert = "";
	    m_Tables = "";
	    m_Timeout = "0";
	    m_UpperCaseIdentifiers = false;
	    m_UseAsyncServices = false;
	    m_User = "";
	    m_UseSandbox = false;
	    m_UseSessions = true;
	    m_UseUpserts = false;
	    m_Verbosity = "1";
	    m_Version = "2013_1";
	    m_WebServiceHost = "";
	    // Dropping the cache means the next GetMetadataCache call returns a new empty dictionary;
	    // the Keys list and the extra-name list are left in place.
	    _props = null;
    }
    /// <summary>
    /// Returns the fixed list of all 57 supported keywords in the same order as the backing fields,
    /// whatever the dictionary currently holds.
    /// </summary>
    public override ICollection Keys
    {
    get
    {
	    List<string> temp;
	    ICollection _keysval;
	    // The list is built only on the first read and then reused.
	    if (_knownKeywords == null)
	    {
		    temp = new List<string>();
		    temp.Add("Account Id");
		    temp.Add("Aggregate Column Mode");
		    temp.Add("Auto Cache");
		    temp.Add("Cache Connection");
		    temp.Add("Cache Location");
		    temp.Add("Cache Metadata");
		    temp.Add("Firewall Password");
		    temp.Add("Firewall Port");
		    temp.Add("Firewall Server");
		    temp.Add("Firewall Type");
		    temp.Add("Firewall User");
		    temp.Add("Include Child Tables");
		    temp.Add("Include Custom Field Columns");
		    temp.Add("Include Custom List Tables");
		    temp.Add("Include Custom Record Tables");
		    temp.Add("Include Dual Table");
		    temp.Add("Include Reference Columns");
		    temp.Add("Limit Key Size");
		    temp.Add("Location");
		    temp.Add("Logfile");
		    temp.Add("Logout Unknown Sessions");
		    temp.Add("Map To Int");
		    temp.Add("Map To Long Varchar");
		    temp.Add("Map To WVarchar");
		    temp.Add("Maximum Column Size");
		    temp.Add("Maximum Concurrent Sessions");
		    temp.Add("Max Log File Size");
		    temp.Add("Netsuite Metadata Folder");
		    temp.Add("Offline");
		    temp.Add("Other");
		    temp.Add("Pagesize");
		    temp.Add("Password");
		    temp.Add("Proxy Auth Scheme");
		    temp.Add("Proxy Auto Detect");
		    temp.Add("Proxy Password");
		    temp.Add("Proxy Port");
		    temp.Add("Proxy Server");
		    temp.Add("Proxy SSL Type");
		    temp.Add("Proxy User");
		    temp.Add("Pseudo Columns");
		    temp.Add("Query Cache");
		    temp.Add("Readonly");
		    temp.Add("Request Memorized Transactions");
		    temp.Add("Role Id");
		    temp.Add("RTK");
		    temp.Add("SSL Cert");
		    temp.Add("Tables");
		    temp.Add("Timeout");
		    temp.Add("Upper Case Identifiers");
		    temp.Add("Use Async Services");
		    temp.Add("User");
		    temp.Add("Use Sandbox");
		    temp.Add("Use Sessions");
		    temp.Add("Use Upserts");
		    temp.Add("Verbosity");
		    temp.Add("Version");
		    temp.Add("Web Service Host");
		    // Wrapping a copied array in ReadOnlyCollection means callers cannot add to or remove
		    // from the returned keyword list.
		    _knownKeywords = new ReadOnlyCollection<string>(temp.ToArray());
	    }
	    // Every later read returns this same collection instance.
	    _keysval = _knownKeywords;
	    return _keysval;
    }
    }
    /// <summary>
    /// Removes one known keyword from the base dictionary and resets its field to its default; it
    /// returns false, without throwing, for an unknown keyword or for a known one that is not
    /// currently stored.
    /// </summary>
    public override bool Remove(string keyword)
    {
	    bool _remove;
	    // Both conditions must hold: the name must match case-insensitively and base.Remove must
	    // succeed. For example, Remove("account id") after AccountId was set removes the entry,
	    // sets m_AccountId to "" and returns true, while the same call on a fresh builder returns
	    // false and leaves the field alone.
	    if (_comparer.Compare(keyword, "Account Id") == 0 && base.Remove(keyword))
	    {
		    m_AccountId = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Aggregate Column Mode") == 0 && base.Remove(keyword))
	    {
		    m_AggregateColumnMode = "Ignore";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Auto Cache") == 0 && base.Remove(keyword))
	    {
		    m_AutoCache = false;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Cache Connection") == 0 && base.Remove(keyword))
	    {
		    m_CacheConnection = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Cache Location") == 0 && base.Remove(keyword))
	    {
		    m_CacheLocation = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Cache Metadata") == 0 && base.Remove(keyword))
	    {
		    m_CacheMetadata = false;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Firewall Password") == 0 && base.Remove(keyword))
	    {
		    m_FirewallPassword = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Firewall Port") == 0 && base.Remove(keyword))
	    {
		    m_FirewallPort = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Firewall Server") == 0 && base.Remove(keyword))
	    {
		    m_FirewallServer = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Firewall Type") == 0 && base.Remove(keyword))
	    {
		    m_FirewallType = "NONE";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Firewall User") == 0 && base.Remove(keyword))
	    {
		    m_FirewallUser = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Include Child Tables") == 0 && base.Remove(keyword))
	    {
		    m_IncludeChildTables = false;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Include Custom Field Columns") == 0 && base.Remove(keyword))
	    {
		    m_IncludeCustomFieldColumns = true;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Include Custom List Tables") == 0 && base.Remove(keyword))
	    {
		    m_IncludeCustomListTables = false;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Include Custom Record Tables") == 0 && base.Remove(keyword))
	    {
		    m_IncludeCustomRecordTables = true;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Include Dual Table") == 0 && base.Remove(keyword))
	    {
		    m_IncludeDualTable = false;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Include Reference Columns") == 0 && base.Remove(keyword))
	    {
		    m_IncludeReferenceColumns = "InternalId, Name";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Limit Key Size") == 0 && base.Remove(keyword))
	    {
		    m_LimitKeySize = "255";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Location") == 0 && base.Remove(keyword))
	    {
		    m_Location = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Logfile") == 0 && base.Remove(keyword))
	    {
		    m_Logfile = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Logout Unknown Sessions") == 0 && base.Remove(keyword))
	    {
		    m_LogoutUnknownSessions = false;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Map To Int") == 0 && base.Remove(keyword))
	    {
		    m_MapToInt = false;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Map To Long Varchar") == 0 && base.Remove(keyword))
	    {
		    m_MapToLongvarchar = "-1";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Map To WVarchar") == 0 && base.Remove(keyword))
	    {
		    m_MapToWvarchar = true;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Maximum Column Size") == 0 && base.Remove(keyword))
	    {
		    m_MaximumColumnSize = "16000";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Maximum Concurrent Sessions") == 0 && base.Remove(keyword))
	    {
		    m_MaximumConcurrentSessions = "0";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Max Log File Size") == 0 && base.Remove(keyword))
	    {
		    m_MaxLogFileSize = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Netsuite Metadata Folder") == 0 && base.Remove(keyword))
	    {
		    m_NetsuiteMetadataFolder = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Offline") == 0 && base.Remove(keyword))
	    {
		    m_Offline = false;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Other") == 0 && base.Remove(keyword))
	    {
		    m_Other = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Pagesize") == 0 && base.Remove(keyword))
	    {
		    m_Pagesize = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Password") == 0 && base.Remove(keyword))
	    {
		    m_Password = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Proxy Auth Scheme") == 0 && base.Remove(keyword))
	    {
		    m_ProxyAuthScheme = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Proxy Auto Detect") == 0 && base.Remove(keyword))
	    {
		    m_ProxyAutoDetect = true;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Proxy Password") == 0 && base.Remove(keyword))
	    {
		    m_ProxyPassword = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Proxy Port") == 0 && base.Remove(keyword))
	    {
		    m_ProxyPort = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Proxy Server") == 0 && base.Remove(keyword))
	    {
		    m_ProxyServer = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Proxy SSL Type") == 0 && base.Remove(keyword))
	    {
		    m_ProxySSLType = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Proxy User") == 0 && base.Remove(keyword))
	    {
		    m_ProxyUser = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Pseudo Columns") == 0 && base.Remove(keyword))
	    {
		    m_PseudoColumns = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Query Cache") == 0 && base.Remove(keyword))
	    {
		    m_QueryCache = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Readonly") == 0 && base.Remove(keyword))
	    {
		    m_Readonly = false;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Request Memorized Transactions") == 0 && base.Remove(keyword))
	    {
		    m_RequestMemorizedTransactions = false;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Role Id") == 0 && base.Remove(keyword))
	    {
		    m_RoleId = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "RTK") == 0 && base.Remove(keyword))
	    {
		    m_RTK = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "SSL Cert") == 0 && base.Remove(keyword))
	    {
		    m_SSLCert = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Tables") == 0 && base.Remove(keyword))
	    {
		    m_Tables = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Timeout") == 0 && base.Remove(keyword))
	    {
		    m_Timeout = "0";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Upper Case Identifiers") == 0 && base.Remove(keyword))
	    {
		    m_UpperCaseIdentifiers = false;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Use Async Services") == 0 && base.Remove(keyword))
	    {
		    m_UseAsyncServices = false;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "User") == 0 && base.Remove(keyword))
	    {
		    m_User = "";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Use Sandbox") == 0 && base.Remove(keyword))
	    {
		    m_UseSandbox = false;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Use Sessions") == 0 && base.Remove(keyword))
	    {
		    m_UseSessions = true;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Use Upserts") == 0 && base.Remove(keyword))
	    {
		    m_UseUpserts = false;
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Verbosity") == 0 && base.Remove(keyword))
	    {
		    m_Verbosity = "1";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Version") == 0 && base.Remove(keyword))
	    {
		    m_Version = "2013_1";
		    _remove = true;
	    }
	    else if (_comparer.Compare(keyword, "Web Service Host") == 0 && base.Remove(keyword))
	    {
		    m_WebServiceHost = "";
		    _remove = true;
	    }
	    else
	    {
		    // Reached for names not in the chain, and also for a matching name whose entry
		    // base.Remove could not delete, since no later branch can match that name.
		    _remove = false;
	    }
	    return _remove;
    }
    
    /// <summary>
    /// Builds the exception but does not throw it; the indexer throws the returned object so the
    /// throw stays at the call site.
    /// </summary>
    Exception NonSupportingException(string name)
    {
    string format = "Keyword not supported: '{0}'";
    Exception exception = new ArgumentException(string.Format(format, name));
    return exception;
    }
    /// <summary>
    /// Writes a value straight into the base dictionary, bypassing this class's indexer and
    /// PrivateSetValue, so it never throws for an unsupported keyword.
    /// </summary>
    void SetValue(string keyword, object value)
    {
    // Convert.ToString turns true into "True" and a null object into "", so the stored value is
    // never null and the key is always present after a setter runs.
    base[keyword] = Convert.ToString(value);
    }
    
    /// <summary>
    /// Returns the instance's metadata dictionary, creating it on first use; every caller gets the
    /// same object until Clear discards it.
    /// </summary>
    internal Dictionary<string, string> GetMetadataCache()
    {
	    // The check-then-create step has no locking, so the same instance should not be shared
	    // across threads while this runs.
	    if (_props == null) _props = new Dictionary<string, string>();
	    return _props;
    }
    /// <summary>
    /// Keyword names, lowercase with whitespace removed, made of the built-in list plus any names
    /// from the "UndocumentedProperties" application setting; built once per instance and cached.
    /// </summary>
    List<string> _undocumentedProperties
    {
	    get
	    {
		    // The null check makes the setting be read once; later changes to it are not picked up
		    // by this instance.
		    if (_c_undocumentedProperties == null)
		    {
			    // GetUndocumentedProperties returns a new list each call, so adding the configured
			    // names below does not alter the built-in list seen by other instances.
			    _c_undocumentedProperties = GetUndocumentedProperties();
			    // When this returns null or an empty string, only the built-in names are used.
			    string undocumentedProperties = AppSettings.I.I("UndocumentedProperties");
			    if (!string.IsNullOrEmpty(undocumentedProperties))
			    {
				    // ValueHelper.D is given the setting text, true and "," and each string it
				    // returns is normalized and added.
				    string[] props = ValueHelper.D(undocumentedProperties, true, ",");
				    for (int i = 0; i < props.Length; i++)
				    {
					    string prop = props[i];
					    // Lowercasing and then deleting every run of whitespace makes entries
					    // match the built-in form; for example " Cache Duration " becomes
					    // "cacheduration". Duplicates are not filtered out.
					    string replaced = Regex.Replace(prop.ToLower(), @"\s+", string.Empty, RegexOptions.None);
					    _c_undocumentedProperties.Add(replaced);
				    }
				    
			    }
			    
		    }
		    // Returns the cached list itself, so a caller that modifies it changes what later
		    // reads return.
		    return _c_undocumentedProperties;
	    }
		    
    }
    
    /// <summary>
    /// Builds a new list of 22 built-in names on every call, all already lowercase with no spaces,
    /// in the same form that the configured names are normalized to.
    /// </summary>
    static List<string> GetUndocumentedProperties()
    {
    List<string> datalist = new List<string>(new string[] { "allowreadonlycolumnsinupdate", 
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
    "timeout" });
			    // Returned as a new list each call, so callers may add to it freely.
			    return datalist;
    }
    
    }
}
