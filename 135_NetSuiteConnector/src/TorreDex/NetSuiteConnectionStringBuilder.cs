/*
 * Holds the NetSuite provider's connection settings as typed properties and keeps
 * DbConnectionStringBuilder's string dictionary in step with them. Each property setter writes its
 * backing field and then copies the value as text into the base dictionary, under a spaced display
 * name such as "Account Id". Parsing runs the other way. Assigning ConnectionString makes the base
 * class call Clear and then the overridden indexer for each pair. TrySetValue strips whitespace
 * from the key, matches it ignoring case and routes it to the matching setter. Keys outside the
 * documented set are accepted only when they are in a lazily built list of extra names, and their
 * values live only in UndocumentedProperties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Drawing.Design;

namespace TorreDex
{
#region NetSuiteConnectionStringBuilder
#region NetSuiteConnectionStringBuilder
/// <summary>
/// DefaultProperty names AccountId as the grid's default entry. Every typed property below follows
/// one pattern: the getter returns the field, and the setter writes the field and then the base
/// dictionary through SetValue. Adding a setting means touching the field, the property, Clear,
/// Keys, Remove, TryGetValue and TrySetValue, with the same default wherever one is given.
/// </summary>
[TypeConverter(typeof(NetSuiteConnectionStringBuilderPropertySorter))]
[DefaultProperty("AccountId")]
public class NetSuiteConnectionStringBuilder : DbConnectionStringBuilder
{
#region Instance Fields
/// <summary>
/// The backing fields hold the typed values that the getters and TryGetValue return. The base
/// dictionary holds the same settings only as strings, so a bool field holding true appears there
/// as "True".
/// </summary>
private string _AccountId;
private string _AggregateColumnMode;
/// <summary>
/// Bool settings are parsed with Convert.ToBoolean in TrySetValue, so only text such as "true" or
/// "False" is accepted; "1" or "yes" throws FormatException.
/// </summary>
private bool _AutoCache;
private string _CacheConnection;
private string _CacheLocation;
private bool _CacheMetadata;
private string _FirewallPassword;
private string _FirewallPort;
private string _FirewallServer;
private string _FirewallType;
private string _FirewallUser;
private bool _IncludeChildTables;
private bool _IncludeCustomFieldColumns;
private bool _IncludeCustomListTables;
private bool _IncludeCustomRecordTables;
private bool _IncludeDualTable;
private string _IncludeReferenceColumns;
private string _LimitKeySize;
private string _Location;
private string _Logfile;
private bool _LogoutUnknownSessions;
private bool _MapToInt;
private string _MapToLongVarchar;
private bool _MapToWVarchar;
/// <summary>
/// Numeric settings such as this one are kept as strings, so no range or format check happens in
/// this class; a value like "abc" is stored exactly as given.
/// </summary>
private string _MaximumColumnSize;
private string _MaximumConcurrentSessions;
private string _MaxLogFileSize;
private string _NetsuiteMetadataFolder;
private bool _Offline;
private string _Other;
private string _Pagesize;
private string _Password;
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
private bool _RequestMemorizedTransactions;
private string _RoleId;
private string _RTK;
private string _SSLCert;
private string _Tables;
private string _Timeout;
private bool _UpperCaseIdentifiers;
private bool _UseAsyncServices;
private string _User;
private bool _UseSandbox;
private bool _UseSessions;
private bool _UseUpserts;
private string _Verbosity;
private string _Version;
private string _WebServiceHost;
/// <summary>
/// Created on the first read of UndocumentedProperties and set to null by Clear, so a fresh, empty
/// dictionary appears after each reset. Its keys are the normalized names, lowercase and without
/// whitespace.
/// </summary>
private Dictionary<string, string> _undocumentedProperties;
/// <summary>
/// Caches the accepted undocumented names. It is filled once, on first use, and Clear does not
/// reset it, so later changes to the configured list are not seen by this instance.
/// </summary>
private List<string> _providerUndocumentedPropertyList;
#endregion
#region Constructors
/// <summary>
/// Delegates to the string constructor with an empty string, which produces the default connection
/// string "Offline=False".
/// </summary>
public NetSuiteConnectionStringBuilder() : this("")
{
}
#endregion

#region Variables
/// <summary>
/// Cached read-only list returned by Keys; it is built on first access and then reused for the life
/// of the instance.
/// </summary>
private ReadOnlyCollection<string> _validKeyWords = null;
/// <summary>
/// Case-insensitive ordinal comparison used by every key match in Remove, TryGetValue and
/// TrySetValue, so "ACCOUNTID" and "accountid" reach the same branch.
/// </summary>
private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
#endregion



/// <summary>
/// Clear runs first so every field holds its starting value before parsing. The ConnectionString
/// assignment then re-applies any keys present in connString through the indexer.
/// </summary>
public NetSuiteConnectionStringBuilder(string connString)
{
	Clear();
	ConnectionString = connString;
}

/// <summary>
/// Declared without override, so this property hides the base one. Only calls made through a
/// NetSuiteConnectionStringBuilder reference get the empty-string fallback below; code holding a
/// DbConnectionStringBuilder reference sets the base property directly.
/// </summary>
public string ConnectionString
{
	get
	{
		// Returns the string the base class builds from its dictionary, so it shows every key
		// written by SetValue, using the spaced display names.
		return base.ConnectionString;
	}

	set
	{
		// A null or empty value does not leave the builder empty; it is replaced by the default
		// string, so the result still carries the Offline key.
		if(string.IsNullOrEmpty(value))
		{
            // Example: after the constructor's Clear, Offline is false, so this assigns
            // "Offline=False". The base setter then sends the key "Offline" through the indexer to
            // TrySetValue, which sets Offline to false and writes "False" back into the
            // dictionary.
            base.ConnectionString = GetDefaultConnectionString();
		}
		else
		{
            // The base setter calls Clear, which resets every field, and then sends each parsed
            // pair through the overridden indexer. So "AccountId=123" sets AccountId to "123" and
            // stores it under "Account Id", and reading ConnectionString afterwards gives "Account
            // Id=123". An unknown key makes the indexer throw ArgumentException.
            base.ConnectionString = value;
		}
	}
}
/// <summary>
/// Builds the string from the current Offline field, not from a constant, so a builder whose
/// Offline is true yields "Offline=True". string.Format renders the bool as "True" or "False", text
/// that Convert.ToBoolean can parse back.
/// </summary>
public string GetDefaultConnectionString()
{
    return string.Format("Offline={0}", Offline);
}

#region Properties
/// <summary>
/// SetValue receives the spaced display name as its key, while TryGetValue and TrySetValue accept
/// the compact "accountid" after removing whitespace. Both spellings therefore reach this property.
/// </summary>
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[MyBrowsable()]
[DisplayName("Account Id")]
[Description("The company account your username is associated with on NetSuite.")]
[DefaultValue("")]
[Category("Authentication")]
public string AccountId
{
  get
  {
    return _AccountId;
  }
  set
  {
    _AccountId = value;
    // Setting null leaves the field null, but SetValue stores an empty string in the dictionary,
    // because Convert.ToString of a null object returns an empty string.
    SetValue("Account Id", value);
  }
}
/// <summary>
/// CandidateValue lists the choices offered in a grid, but the setter accepts any string. "Ignore"
/// is the starting value restored by Clear and Remove.
/// </summary>
[Description("Indicating how aggregate columns should be treated.")]
[TypeConverter(typeof(NetSuiteConnectionStringBuilderConverter))]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DisplayName("Aggregate Column Mode")]
[Category("")]
[DefaultValue("Ignore")]
[CandidateValue("Ignore,List,ListAndRetrieve")]
public string AggregateColumnMode
{
  get
  {
    return _AggregateColumnMode;
  }
  set
  {
    _AggregateColumnMode = value;
    SetValue("Aggregate Column Mode", value);
  }
}
/// <summary>
/// SetValue stores this in the dictionary as "True" or "False"; TryGetValue instead hands back the
/// boxed bool from the field.
/// </summary>
[DefaultValue(false)]
[Description("The AutoCache property controls automatic caching of data.")]
[DisplayName("Auto Cache")]
[Category("Caching")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
public bool AutoCache
{
  get
  {
    return _AutoCache;
  }
  set
  {
    _AutoCache = value;
    SetValue("Auto Cache", value);
  }
}
/// <summary>
/// Stored as one value even when it contains semicolons or equals signs; the base class handles
/// quoting when it builds ConnectionString.
/// </summary>
[Category("Caching")]
[DefaultValue("")]
[DisplayName("Cache Connection")]
[Description("The connection string for the cache database.")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
public string CacheConnection
{
  get
  {
    return _CacheConnection;
  }
  set
  {
    _CacheConnection = value;
    SetValue("Cache Connection", value);
  }
}
[DisplayName("Cache Location")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Category("Caching")]
[Description("Specifies the path to the cache when caching to a file.")]
[DefaultValue("")]
public string CacheLocation
{
  get
  {
    return _CacheLocation;
  }
  set
  {
    _CacheLocation = value;
    SetValue("Cache Location", value);
  }
}
[DisplayName("Cache Metadata")]
[DefaultValue(false)]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Category("Caching")]
[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
public bool CacheMetadata
{
  get
  {
    return _CacheMetadata;
  }
  set
  {
    _CacheMetadata = value;
    SetValue("Cache Metadata", value);
  }
}
/// <summary>
/// PasswordPropertyText only masks the value in a property grid. The plain text still appears in
/// ConnectionString, because SetValue writes it into the base dictionary.
/// </summary>
[PasswordPropertyText(true)]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DisplayName("Firewall Password")]
[DefaultValue("")]
[Description("A password, if authentication is required to connect through a firewall.")]
[Category("Firewall")]
public string FirewallPassword
{
  get
  {
    return _FirewallPassword;
  }
  set
  {
    _FirewallPassword = value;
    SetValue("Firewall Password", value);
  }
}
/// <summary>
/// Kept as a string whose starting value is empty; no port-number check is made in this class.
/// </summary>
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Category("Firewall")]
[DisplayName("Firewall Port")]
[DefaultValue("")]
[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
public string FirewallPort
{
  get
  {
    return _FirewallPort;
  }
  set
  {
    _FirewallPort = value;
    SetValue("Firewall Port", value);
  }
}
[Category("Firewall")]
[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
[DefaultValue("")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DisplayName("Firewall Server")]
public string FirewallServer
{
  get
  {
    return _FirewallServer;
  }
  set
  {
    _FirewallServer = value;
    SetValue("Firewall Server", value);
  }
}
/// <summary>
/// Starts as "NONE" after Clear or Remove. Strings outside the CandidateValue list are stored
/// unchanged.
/// </summary>
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[TypeConverter(typeof(NetSuiteConnectionStringBuilderConverter))]
[DisplayName("Firewall Type")]
[DefaultValue("NONE")]
[Description("The type of firewall to connect through.")]
[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
[Category("Firewall")]
public string FirewallType
{
  get
  {
    return _FirewallType;
  }
  set
  {
    _FirewallType = value;
    SetValue("Firewall Type", value);
  }
}
[Category("Firewall")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DisplayName("Firewall User")]
[Description("The user name to authenticate with the firewall.")]
[DefaultValue("")]
public string FirewallUser
{
  get
  {
    return _FirewallUser;
  }
  set
  {
    _FirewallUser = value;
    SetValue("Firewall User", value);
  }
}
[Description("A boolean indicating if child tables should be displayed.")]
[DefaultValue(false)]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Category("Authentication")]
[DisplayName("Include Child Tables")]
public bool IncludeChildTables
{
  get
  {
    return _IncludeChildTables;
  }
  set
  {
    _IncludeChildTables = value;
    SetValue("Include Child Tables", value);
  }
}
/// <summary>
/// Starts as true, unlike most bool settings here, and Remove("Include Custom Field Columns") sets
/// it back to true rather than false.
/// </summary>
[DefaultValue(true)]
[DisplayName("Include Custom Field Columns")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Category("")]
[Description("A boolean indicating if you would like to include custom field columns.")]
public bool IncludeCustomFieldColumns
{
  get
  {
    return _IncludeCustomFieldColumns;
  }
  set
  {
    _IncludeCustomFieldColumns = value;
    SetValue("Include Custom Field Columns", value);
  }
}
[DisplayName("Include Custom List Tables")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DefaultValue(false)]
[Category("")]
[Description("A boolean indicating if you would like to use tables based on custom lists.")]
public bool IncludeCustomListTables
{
  get
  {
    return _IncludeCustomListTables;
  }
  set
  {
    _IncludeCustomListTables = value;
    SetValue("Include Custom List Tables", value);
  }
}
/// <summary>
/// Also starts as true; removing its key restores true.
/// </summary>
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Description("A boolean indicating if you would like to use tables based on custom record types.")]
[DefaultValue(true)]
[Category("")]
[DisplayName("Include Custom Record Tables")]
public bool IncludeCustomRecordTables
{
  get
  {
    return _IncludeCustomRecordTables;
  }
  set
  {
    _IncludeCustomRecordTables = value;
    SetValue("Include Custom Record Tables", value);
  }
}
[DefaultValue(false)]
[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
[DisplayName("Include Dual Table")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Category("")]
public bool IncludeDualTable
{
  get
  {
    return _IncludeDualTable;
  }
  set
  {
    _IncludeDualTable = value;
    SetValue("Include Dual Table", value);
  }
}
/// <summary>
/// Starts as "InternalId, Name", with a space after the comma. The value is stored verbatim and is
/// not split in this class.
/// </summary>
[DefaultValue("InternalId, Name")]
[DisplayName("Include Reference Columns")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Description("A comma separated list representing the columns to include when retrieving data from a field representing a record reference.")]
[Category("")]
public string IncludeReferenceColumns
{
  get
  {
    return _IncludeReferenceColumns;
  }
  set
  {
    _IncludeReferenceColumns = value;
    SetValue("Include Reference Columns", value);
  }
}
/// <summary>
/// Starts as the string "255"; any text is accepted without a numeric check.
/// </summary>
[DisplayName("Limit Key Size")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DefaultValue("255")]
[Description("The maximum length of a primary key column.")]
[Category("")]
public string LimitKeySize
{
  get
  {
    return _LimitKeySize;
  }
  set
  {
    _LimitKeySize = value;
    SetValue("Limit Key Size", value);
  }
}
/// <summary>
/// FolderSelector is attached as the grid editor; the setter does not check that the path exists.
/// </summary>
[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
[DefaultValue("")]
[DisplayName("Location")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
[Category("Schema")]
public string Location
{
  get
  {
    return _Location;
  }
  set
  {
    _Location = value;
    SetValue("Location", value);
  }
}
[Category("Logging")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Description("A path to the log file.")]
[DisplayName("Logfile")]
[Editor(typeof(FileSelector), typeof(UITypeEditor))]
[DefaultValue("")]
public string Logfile
{
  get
  {
    return _Logfile;
  }
  set
  {
    _Logfile = value;
    SetValue("Logfile", value);
  }
}
/// <summary>
/// A plain bool flag with the usual pattern; parsing "LogoutUnknownSessions=true" sets it and
/// writes "True" under "Logout Unknown Sessions".
/// </summary>
[Category("")]
[DisplayName("Logout Unknown Sessions")]
[DefaultValue(false)]
[Description("Boolean indicating if unknown sessions already established to the user account should be removed.")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
public bool LogoutUnknownSessions
{
  get
  {
    return _LogoutUnknownSessions;
  }
  set
  {
    _LogoutUnknownSessions = value;
    SetValue("Logout Unknown Sessions", value);
  }
}
[DisplayName("Map To Int")]
[Category("")]
[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
[DefaultValue(false)]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
public bool MapToInt
{
  get
  {
    return _MapToInt;
  }
  set
  {
    _MapToInt = value;
    SetValue("Map To Int", value);
  }
}
/// <summary>
/// Starts as the string "-1" and is kept as text; TryGetValue returns that string, not a number.
/// </summary>
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DefaultValue("-1")]
[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
[Category("")]
[DisplayName("Map To Long Varchar")]
public string MapToLongVarchar
{
  get
  {
    return _MapToLongVarchar;
  }
  set
  {
    _MapToLongVarchar = value;
    SetValue("Map To Long Varchar", value);
  }
}
/// <summary>
/// Starts as true, so Clear and Remove put true back, not false.
/// </summary>
[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
[DefaultValue(true)]
[Category("")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DisplayName("Map To WVarchar")]
public bool MapToWVarchar
{
  get
  {
    return _MapToWVarchar;
  }
  set
  {
    _MapToWVarchar = value;
    SetValue("Map To WVarchar", value);
  }
}
[Category("")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DisplayName("Maximum Column Size")]
[Description("The maximum column size.")]
[DefaultValue("16000")]
public string MaximumColumnSize
{
  get
  {
    return _MaximumColumnSize;
  }
  set
  {
    _MaximumColumnSize = value;
    SetValue("Maximum Column Size", value);
  }
}
/// <summary>
/// Starts as the string "0"; no range check is made here.
/// </summary>
[Description("The maximum number of concurrent sessions available for use by the username specified in the connection.")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DisplayName("Maximum Concurrent Sessions")]
[DefaultValue("0")]
[Category("")]
public string MaximumConcurrentSessions
{
  get
  {
    return _MaximumConcurrentSessions;
  }
  set
  {
    _MaximumConcurrentSessions = value;
    SetValue("Maximum Concurrent Sessions", value);
  }
}
/// <summary>
/// Text such as "10MB" is stored as given; this class does not parse the size.
/// </summary>
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DefaultValue("")]
[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
[Category("Logging")]
[DisplayName("Max Log File Size")]
public string MaxLogFileSize
{
  get
  {
    return _MaxLogFileSize;
  }
  set
  {
    _MaxLogFileSize = value;
    SetValue("Max Log File Size", value);
  }
}
/// <summary>
/// The spaced key "Netsuite Metadata Folder" is what appears in ConnectionString, while
/// "NetsuiteMetadataFolder" and "netsuite metadata folder" are also accepted when parsing.
/// </summary>
[Description("A path to a directory to download metadata files from NetSuite. Set this for best performance.")]
[DisplayName("Netsuite Metadata Folder")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
[DefaultValue("")]
[Category("Authentication")]
public string NetsuiteMetadataFolder
{
  get
  {
    return _NetsuiteMetadataFolder;
  }
  set
  {
    _NetsuiteMetadataFolder = value;
    SetValue("Netsuite Metadata Folder", value);
  }
}
/// <summary>
/// GetDefaultConnectionString reads this property, so its value decides what a null or empty
/// ConnectionString turns into.
/// </summary>
[DefaultValue(false)]
[Category("Caching")]
[DisplayName("Offline")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Description("Use offline mode to get the data from the cache instead of the live source.")]
public bool Offline
{
  get
  {
    return _Offline;
  }
  set
  {
    _Offline = value;
    SetValue("Offline", value);
  }
}
/// <summary>
/// Stored as one opaque string under the key "Other"; this builder does not parse the pairs inside
/// it.
/// </summary>
[DisplayName("Other")]
[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
[Category("")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DefaultValue("")]
public string Other
{
  get
  {
    return _Other;
  }
  set
  {
    _Other = value;
    SetValue("Other", value);
  }
}
[DefaultValue("")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Description("The number of results to return per page from NetSuite.")]
[Category("")]
[DisplayName("Pagesize")]
public string Pagesize
{
  get
  {
    return _Pagesize;
  }
  set
  {
    _Pagesize = value;
    SetValue("Pagesize", value);
  }
}
/// <summary>
/// The value is kept as plain text in both the field and the base dictionary; the attribute affects
/// display only.
/// </summary>
[PasswordPropertyText(true)]
[MyBrowsable()]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DisplayName("Password")]
[Description("The password of the NetSuite user used to authenticate.")]
[Category("Authentication")]
[DefaultValue("")]
public string Password
{
  get
  {
    return _Password;
  }
  set
  {
    _Password = value;
    SetValue("Password", value);
  }
}
/// <summary>
/// Starts as an empty string after Clear or Remove, in line with its DefaultValue attribute.
/// </summary>
[DefaultValue("")]
[DisplayName("Proxy Auth Scheme")]
[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
[Category("Proxy")]
[Description("The proxy server authorization scheme (default: BASIC).")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[TypeConverter(typeof(NetSuiteConnectionStringBuilderConverter))]
public string ProxyAuthScheme
{
  get
  {
    return _ProxyAuthScheme;
  }
  set
  {
    _ProxyAuthScheme = value;
    SetValue("Proxy Auth Scheme", value);
  }
}
/// <summary>
/// Starts as true. Parsing "ProxyAutoDetect=false" sets it to false and writes "False" under "Proxy
/// Auto Detect".
/// </summary>
[DisplayName("Proxy Auto Detect")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Category("Proxy")]
[DefaultValue(true)]
[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
public bool ProxyAutoDetect
{
  get
  {
    return _ProxyAutoDetect;
  }
  set
  {
    _ProxyAutoDetect = value;
    SetValue("Proxy Auto Detect", value);
  }
}
[DisplayName("Proxy Password")]
[DefaultValue("")]
[PasswordPropertyText(true)]
[Description("A password, if authenticating with a proxy server.")]
[Category("Proxy")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
public string ProxyPassword
{
  get
  {
    return _ProxyPassword;
  }
  set
  {
    _ProxyPassword = value;
    SetValue("Proxy Password", value);
  }
}
[Description("The TCP port for the proxy ProxyServer (default: 80).")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DefaultValue("")]
[Category("Proxy")]
[DisplayName("Proxy Port")]
public string ProxyPort
{
  get
  {
    return _ProxyPort;
  }
  set
  {
    _ProxyPort = value;
    SetValue("Proxy Port", value);
  }
}
[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
[Category("Proxy")]
[DefaultValue("")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DisplayName("Proxy Server")]
public string ProxyServer
{
  get
  {
    return _ProxyServer;
  }
  set
  {
    _ProxyServer = value;
    SetValue("Proxy Server", value);
  }
}
/// <summary>
/// Starts as an empty string; values outside the CandidateValue list are accepted unchanged.
/// </summary>
[DefaultValue("")]
[DisplayName("Proxy SSL Type")]
[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Category("Proxy")]
[TypeConverter(typeof(NetSuiteConnectionStringBuilderConverter))]
public string ProxySSLType
{
  get
  {
    return _ProxySSLType;
  }
  set
  {
    _ProxySSLType = value;
    SetValue("Proxy SSL Type", value);
  }
}
[DefaultValue("")]
[Category("Proxy")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Description("A user name, if authentication is to be used for the proxy.")]
[DisplayName("Proxy User")]
public string ProxyUser
{
  get
  {
    return _ProxyUser;
  }
  set
  {
    _ProxyUser = value;
    SetValue("Proxy User", value);
  }
}
[Category("")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
[DisplayName("Pseudo Columns")]
[DefaultValue("")]
public string PseudoColumns
{
  get
  {
    return _PseudoColumns;
  }
  set
  {
    _PseudoColumns = value;
    SetValue("Pseudo Columns", value);
  }
}
[Category("Caching")]
[DefaultValue("")]
[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
[DisplayName("Query Cache")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
public string QueryCache
{
  get
  {
    return _QueryCache;
  }
  set
  {
    _QueryCache = value;
    SetValue("Query Cache", value);
  }
}
/// <summary>
/// A bool flag whose starting value is false; it is stored as "True" or "False" once set.
/// </summary>
[Category("")]
[DefaultValue(false)]
[Description("You can use this property to enforce read-only access to NetSuite from the provider.")]
[DisplayName("Readonly")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
public bool Readonly
{
  get
  {
    return _Readonly;
  }
  set
  {
    _Readonly = value;
    SetValue("Readonly", value);
  }
}
[DisplayName("Request Memorized Transactions")]
[Category("")]
[DefaultValue(false)]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Description("A boolean indicating if you would like to request memorized transactions when retrieving transactions from NetSuite.")]
public bool RequestMemorizedTransactions
{
  get
  {
    return _RequestMemorizedTransactions;
  }
  set
  {
    _RequestMemorizedTransactions = value;
    SetValue("Request Memorized Transactions", value);
  }
}
[DefaultValue("")]
[Description("The RoleId is the InternalId of the role that will be used to log in to NetSuite. Leave empty to use the user's default role.")]
[Category("Authentication")]
[DisplayName("Role Id")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
public string RoleId
{
  get
  {
    return _RoleId;
  }
  set
  {
    _RoleId = value;
    SetValue("Role Id", value);
  }
}
/// <summary>
/// Same pattern as the other string settings; the getter returns the field through a local variable
/// without changing it.
/// </summary>
[DisplayName("RTK")]
[Description("The runtime key used for licensing.")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Category("")]
[DefaultValue("")]
public string RTK
{
  get
  {
    string value = _RTK;
    return value;
  }
  set
  {
    _RTK = value;
    SetValue("RTK", value);
  }
}
/// <summary>
/// MultilineStringEditor lets a grid edit multi-line text, and any line breaks are kept in the
/// stored value as entered.
/// </summary>
[DefaultValue("")]
[DisplayName("SSL Cert")]
[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
[Description("The certificate to be accepted from the server when connecting using SSL.")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Category("")]
public string SSLCert
{
  get
  {
    return _SSLCert;
  }
  set
  {
    _SSLCert = value;
    SetValue("SSL Cert", value);
  }
}
/// <summary>
/// Kept as one comma-separated string; no splitting or trimming happens in this class.
/// </summary>
[DisplayName("Tables")]
[DefaultValue("")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
[Category("Schema")]
public string Tables
{
  get
  {
    return _Tables;
  }
  set
  {
    _Tables = value;
    SetValue("Tables", value);
  }
}
/// <summary>
/// Starts as "0". The normalized key "timeout" is matched by its documented branch in TrySetValue
/// before the undocumented list is consulted.
/// </summary>
[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DefaultValue("0")]
[Category("")]
[DisplayName("Timeout")]
public string Timeout
{
  get
  {
    return _Timeout;
  }
  set
  {
    _Timeout = value;
    SetValue("Timeout", value);
  }
}
[DefaultValue(false)]
[Category("")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
[DisplayName("Upper Case Identifiers")]
public bool UpperCaseIdentifiers
{
  get
  {
    return _UpperCaseIdentifiers;
  }
  set
  {
    _UpperCaseIdentifiers = value;
    SetValue("Upper Case Identifiers", value);
  }
}
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Category("")]
[DefaultValue(false)]
[Description("A boolean indicating if you would like to use asynchronous services when inserting, updating, and deleting.")]
[DisplayName("Use Async Services")]
public bool UseAsyncServices
{
  get
  {
    return _UseAsyncServices;
  }
  set
  {
    _UseAsyncServices = value;
    SetValue("Use Async Services", value);
  }
}
/// <summary>
/// The compact name "user" is compared against the whole normalized key, so it does not match
/// "useasyncservices" or "usesandbox".
/// </summary>
[Category("Authentication")]
[MyBrowsable()]
[DefaultValue("")]
[Description("The user of the NetSuite account used to authenticate.")]
[DisplayName("User")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
public string User
{
  get
  {
    return _User;
  }
  set
  {
    _User = value;
    SetValue("User", value);
  }
}
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[DisplayName("Use Sandbox")]
[Description("A boolean indicating if you would like to use the sandbox instance of your NetSuite account.")]
[MyBrowsable()]
[DefaultValue(false)]
[Category("Authentication")]
public bool UseSandbox
{
  get
  {
    return _UseSandbox;
  }
  set
  {
    _UseSandbox = value;
    SetValue("Use Sandbox", value);
  }
}
/// <summary>
/// Starts as true; removing its key restores true.
/// </summary>
[Description("Establish sessions with NetSuite, or instead submit user credentials on each request.")]
[Category("Authentication")]
[DisplayName("Use Sessions")]
[DefaultValue(true)]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
public bool UseSessions
{
  get
  {
    return _UseSessions;
  }
  set
  {
    _UseSessions = value;
    SetValue("Use Sessions", value);
  }
}
[DefaultValue(false)]
[Description("A boolean indicating if you would like to perform an upsert when an insert operation is used.")]
[Category("")]
[DisplayName("Use Upserts")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
public bool UseUpserts
{
  get
  {
    return _UseUpserts;
  }
  set
  {
    _UseUpserts = value;
    SetValue("Use Upserts", value);
  }
}
/// <summary>
/// Starts as the string "1"; it is stored as text and not checked against any level range.
/// </summary>
[DisplayName("Verbosity")]
[Description("The verbosity level that determines the amount of detail included in the log file.")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Category("Logging")]
[DefaultValue("1")]
public string Verbosity
{
  get
  {
    return _Verbosity;
  }
  set
  {
    _Verbosity = value;
    SetValue("Verbosity", value);
  }
}
/// <summary>
/// Starts as "2013_1" after Clear or Remove; the string is passed through unchanged.
/// </summary>
[DefaultValue("2013_1")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
[Description("The version of the NetSuite API in usage. Defaults to 2013_1.")]
[Category("Authentication")]
[DisplayName("Version")]
public string Version
{
  get
  {
    return _Version;
  }
  set
  {
    _Version = value;
    SetValue("Version", value);
  }
}
/// <summary>
/// Starts empty; the setter stores any host text without checking it.
/// </summary>
[DefaultValue("")]
[Description("An optional override for the web service host such as webservices.na1.netsuite.com.")]
[DisplayName("Web Service Host")]
[Category("")]
[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
public string WebServiceHost
{
  get
  {
    return _WebServiceHost;
  }
  set
  {
    _WebServiceHost = value;
    SetValue("Web Service Host", value);
  }
}
#endregion
#region Indexers
/// <summary>
/// Both accessors accept keys with or without spaces, in any case. An unknown key throws
/// ArgumentException built by InvalidKeyword instead of returning null.
/// </summary>
public override object this[string key]
{
	get
	{
		object value = null;
		// TryGetValue does not look in UndocumentedProperties, so reading an undocumented key that
		// TrySetValue accepted still throws here.
		if(TryGetValue(key, out value))
		{
			return value;
		}
		else
		{
			throw InvalidKeyword(key);
		}
	}
	set
	{
		// TrySetValue returns false only for a name outside both the documented set and the
		// undocumented list. A bool value that fails conversion throws FormatException from
		// Convert.ToBoolean instead.
		if(!TrySetValue(key, value))
		{
			throw InvalidKeyword(key);
		}
	}
}
#endregion
#region Methods
/// <summary>
/// This resets the typed fields, the undocumented dictionary and the base dictionary. The defaults
/// here must stay
/// equal to each DefaultValue attribute and to the resets in Remove.
/// </summary>
public override void Clear()
{
	// base.Clear empties the string dictionary first. The resets below restore the typed fields
	// without writing them back, so right after Clear ConnectionString is empty while the getters
	// report starting values.
	base.Clear();
	_AccountId = "";
	_AggregateColumnMode = "Ignore";
	_AutoCache = false;
	_CacheConnection = "";
	_CacheLocation = "";
	_CacheMetadata = false;
	_FirewallPassword = "";
	_FirewallPort = "";
	_FirewallServer = "";
	_FirewallType = "NONE";
	_FirewallUser = "";
	_IncludeChildTables = false;
	_IncludeCustomFieldColumns = true;
	_IncludeCustomListTables = false;
	_IncludeCustomRecordTables = true;
	_IncludeDualTable = false;
	_IncludeReferenceColumns = "InternalId, Name";
	_LimitKeySize = "255";
	_Location = "";
	_Logfile = "";
	_LogoutUnknownSessions = false;
	_MapToInt = false;
	_MapToLongVarchar = "-1";
	_MapToWVarchar = true;
	_MaximumColumnSize = "16000";
	_MaximumConcurrentSessions = "0";
	_MaxLogFileSize = "";
	_NetsuiteMetadataFolder = "";
	_Offline = false;
	_Other = "";
	_Pagesize = "";
	_Password = "";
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
	_RequestMemorizedTransactions = false;
	_RoleId = "";
	_RTK = "";
	_SSLCert = "";
	_Tables = "";
	_Timeout = "0";
	_UpperCaseIdentifiers = false;
	_UseAsyncServices = false;
	_User = "";
	_UseSandbox = false;
	_UseSessions = true;
	_UseUpserts = false;
	_Verbosity = "1";
	_Version = "2013_1";
	_WebServiceHost = "";
	// Setting the field to null drops every undocumented value, and the next read of
	// UndocumentedProperties creates an empty dictionary. The cached name list in
	// _providerUndocumentedPropertyList is left as it is.
	_undocumentedProperties = null;
}

/// <summary>
/// Returns the 57 spaced display names, one for each typed property and in the same order as the
/// backing fields. Undocumented names are not listed.
/// </summary>
public override ICollection Keys
{
	get
	{
		// The list is built only once and does not track the values set, so keys that hold
		// starting values or were removed still appear.
		if(_validKeyWords == null)
		{
			List<string> tmp = new List<string>();
				tmp.Add("Account Id");
				tmp.Add("Aggregate Column Mode");
				tmp.Add("Auto Cache");
				tmp.Add("Cache Connection");
				tmp.Add("Cache Location");
				tmp.Add("Cache Metadata");
				tmp.Add("Firewall Password");
				tmp.Add("Firewall Port");
				tmp.Add("Firewall Server");
				tmp.Add("Firewall Type");
				tmp.Add("Firewall User");
				tmp.Add("Include Child Tables");
				tmp.Add("Include Custom Field Columns");
				tmp.Add("Include Custom List Tables");
				tmp.Add("Include Custom Record Tables");
				tmp.Add("Include Dual Table");
				tmp.Add("Include Reference Columns");
				tmp.Add("Limit Key Size");
				tmp.Add("Location");
				tmp.Add("Logfile");
				tmp.Add("Logout Unknown Sessions");
				tmp.Add("Map To Int");
				tmp.Add("Map To Long Varchar");
				tmp.Add("Map To WVarchar");
				tmp.Add("Maximum Column Size");
				tmp.Add("Maximum Concurrent Sessions");
				tmp.Add("Max Log File Size");
				tmp.Add("Netsuite Metadata Folder");
				tmp.Add("Offline");
				tmp.Add("Other");
				tmp.Add("Pagesize");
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
				tmp.Add("Request Memorized Transactions");
				tmp.Add("Role Id");
				tmp.Add("RTK");
				tmp.Add("SSL Cert");
				tmp.Add("Tables");
				tmp.Add("Timeout");
				tmp.Add("Upper Case Identifiers");
				tmp.Add("Use Async Services");
				tmp.Add("User");
				tmp.Add("Use Sandbox");
				tmp.Add("Use Sessions");
				tmp.Add("Use Upserts");
				tmp.Add("Verbosity");
				tmp.Add("Version");
				tmp.Add("Web Service Host");
			// Wrapping a copied array in ReadOnlyCollection stops callers from adding or removing
			// names.
			_validKeyWords = new ReadOnlyCollection<string>(tmp.ToArray());
		}
		return _validKeyWords;
	}
}

/// <summary>
/// Matches only the spaced display names, ignoring case, so Remove("account id") works but
/// Remove("AccountId") returns false. A field is reset only when base.Remove reports that its key
/// was present; otherwise the method returns false and the field keeps its value.
/// </summary>
public override bool Remove(string key)
{
	// When the name matches but base.Remove returns false, evaluation falls through the remaining
	// branches. None of them can match the same name, so it ends at return false.
	if(0 == _comparer.Compare(key, "Account Id") && base.Remove(key))
	{
		_AccountId = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Aggregate Column Mode") && base.Remove(key))
	{
		_AggregateColumnMode = "Ignore";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Auto Cache") && base.Remove(key))
	{
		_AutoCache = false;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Cache Connection") && base.Remove(key))
	{
		_CacheConnection = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Cache Location") && base.Remove(key))
	{
		_CacheLocation = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Cache Metadata") && base.Remove(key))
	{
		_CacheMetadata = false;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Firewall Password") && base.Remove(key))
	{
		_FirewallPassword = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Firewall Port") && base.Remove(key))
	{
		_FirewallPort = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Firewall Server") && base.Remove(key))
	{
		_FirewallServer = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Firewall Type") && base.Remove(key))
	{
		_FirewallType = "NONE";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Firewall User") && base.Remove(key))
	{
		_FirewallUser = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Include Child Tables") && base.Remove(key))
	{
		_IncludeChildTables = false;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Include Custom Field Columns") && base.Remove(key))
	{
		_IncludeCustomFieldColumns = true;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Include Custom List Tables") && base.Remove(key))
	{
		_IncludeCustomListTables = false;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Include Custom Record Tables") && base.Remove(key))
	{
		_IncludeCustomRecordTables = true;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Include Dual Table") && base.Remove(key))
	{
		_IncludeDualTable = false;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Include Reference Columns") && base.Remove(key))
	{
		_IncludeReferenceColumns = "InternalId, Name";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Limit Key Size") && base.Remove(key))
	{
		_LimitKeySize = "255";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Location") && base.Remove(key))
	{
		_Location = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Logfile") && base.Remove(key))
	{
		_Logfile = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Logout Unknown Sessions") && base.Remove(key))
	{
		_LogoutUnknownSessions = false;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Map To Int") && base.Remove(key))
	{
		_MapToInt = false;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Map To Long Varchar") && base.Remove(key))
	{
		_MapToLongVarchar = "-1";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Map To WVarchar") && base.Remove(key))
	{
		_MapToWVarchar = true;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Maximum Column Size") && base.Remove(key))
	{
		_MaximumColumnSize = "16000";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Maximum Concurrent Sessions") && base.Remove(key))
	{
		_MaximumConcurrentSessions = "0";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Max Log File Size") && base.Remove(key))
	{
		_MaxLogFileSize = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Netsuite Metadata Folder") && base.Remove(key))
	{
		_NetsuiteMetadataFolder = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Offline") && base.Remove(key))
	{
		_Offline = false;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Other") && base.Remove(key))
	{
		_Other = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Pagesize") && base.Remove(key))
	{
		_Pagesize = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Password") && base.Remove(key))
	{
		_Password = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Proxy Auth Scheme") && base.Remove(key))
	{
		_ProxyAuthScheme = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Proxy Auto Detect") && base.Remove(key))
	{
		_ProxyAutoDetect = true;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Proxy Password") && base.Remove(key))
	{
		_ProxyPassword = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Proxy Port") && base.Remove(key))
	{
		_ProxyPort = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Proxy Server") && base.Remove(key))
	{
		_ProxyServer = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Proxy SSL Type") && base.Remove(key))
	{
		_ProxySSLType = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Proxy User") && base.Remove(key))
	{
		_ProxyUser = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Pseudo Columns") && base.Remove(key))
	{
		_PseudoColumns = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Query Cache") && base.Remove(key))
	{
		_QueryCache = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Readonly") && base.Remove(key))
	{
		_Readonly = false;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Request Memorized Transactions") && base.Remove(key))
	{
		_RequestMemorizedTransactions = false;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Role Id") && base.Remove(key))
	{
		_RoleId = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "RTK") && base.Remove(key))
	{
		_RTK = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "SSL Cert") && base.Remove(key))
	{
		_SSLCert = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Tables") && base.Remove(key))
	{
		_Tables = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Timeout") && base.Remove(key))
	{
		_Timeout = "0";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Upper Case Identifiers") && base.Remove(key))
	{
		_UpperCaseIdentifiers = false;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Use Async Services") && base.Remove(key))
	{
		_UseAsyncServices = false;
		return true;
	}
	else if(0 == _comparer.Compare(key, "User") && base.Remove(key))
	{
		_User = "";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Use Sandbox") && base.Remove(key))
	{
		_UseSandbox = false;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Use Sessions") && base.Remove(key))
	{
		_UseSessions = true;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Use Upserts") && base.Remove(key))
	{
		_UseUpserts = false;
		return true;
	}
	else if(0 == _comparer.Compare(key, "Verbosity") && base.Remove(key))
	{
		_Verbosity = "1";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Version") && base.Remove(key))
	{
		_Version = "2013_1";
		return true;
	}
	else if(0 == _comparer.Compare(key, "Web Service Host") && base.Remove(key))
	{
		_WebServiceHost = "";
		return true;
	}
	else
	{
		// Undocumented keys also land here, so Remove does not take values out of
		// UndocumentedProperties.
		return false;
	}
}

/// <summary>
/// Returns the exception rather than throwing it; the indexer accessors throw the result. The key
/// is quoted as the caller passed it, before any whitespace was removed.
/// </summary>
private Exception InvalidKeyword(string keyword)
{
	return new ArgumentException(string.Format("Keyword not supported: '{0}'", keyword));
}

private void SetValue(string key, object value)
{
	// Writes through base[key], the base indexer, and not this[key]. The overridden indexer would
	// run TrySetValue, which calls the property setter, which calls back here without end.
	// Convert.ToString turns true into "True" and a null string into an empty string.
	base[key] = Convert.ToString(value);
}

public override bool TryGetValue(string key, out object value)
{
	// Whitespace is removed before matching, so "Account Id", "AccountId" and "account id" all
	// reach the same branch. A null key makes Regex.Replace throw ArgumentNullException.
	key = Regex.Replace(key, @"\s+", string.Empty);
	// value stays null when no branch matches, and the method then returns false.
	value = null;
	if(0 == _comparer.Compare(key, "accountid"))
	{
		// Values come from the typed properties, not the base dictionary, so a bool key yields a
		// boxed bool rather than the stored text.
		value = AccountId;
		return true;
	}
	else if(0 == _comparer.Compare(key, "aggregatecolumnmode"))
	{
		value = AggregateColumnMode;
		return true;
	}
	else if(0 == _comparer.Compare(key, "autocache"))
	{
		value = AutoCache;
		return true;
	}
	else if(0 == _comparer.Compare(key, "cacheconnection"))
	{
		value = CacheConnection;
		return true;
	}
	else if(0 == _comparer.Compare(key, "cachelocation"))
	{
		value = CacheLocation;
		return true;
	}
	else if(0 == _comparer.Compare(key, "cachemetadata"))
	{
		value = CacheMetadata;
		return true;
	}
	else if(0 == _comparer.Compare(key, "firewallpassword"))
	{
		value = FirewallPassword;
		return true;
	}
	else if(0 == _comparer.Compare(key, "firewallport"))
	{
		value = FirewallPort;
		return true;
	}
	else if(0 == _comparer.Compare(key, "firewallserver"))
	{
		value = FirewallServer;
		return true;
	}
	else if(0 == _comparer.Compare(key, "firewalltype"))
	{
		value = FirewallType;
		return true;
	}
	else if(0 == _comparer.Compare(key, "firewalluser"))
	{
		value = FirewallUser;
		return true;
	}
	else if(0 == _comparer.Compare(key, "includechildtables"))
	{
		value = IncludeChildTables;
		return true;
	}
	else if(0 == _comparer.Compare(key, "includecustomfieldcolumns"))
	{
		value = IncludeCustomFieldColumns;
		return true;
	}
	else if(0 == _comparer.Compare(key, "includecustomlisttables"))
	{
		value = IncludeCustomListTables;
		return true;
	}
	else if(0 == _comparer.Compare(key, "includecustomrecordtables"))
	{
		value = IncludeCustomRecordTables;
		return true;
	}
	else if(0 == _comparer.Compare(key, "includedualtable"))
	{
		value = IncludeDualTable;
		return true;
	}
	else if(0 == _comparer.Compare(key, "includereferencecolumns"))
	{
		value = IncludeReferenceColumns;
		return true;
	}
	else if(0 == _comparer.Compare(key, "limitkeysize"))
	{
		value = LimitKeySize;
		return true;
	}
	else if(0 == _comparer.Compare(key, "location"))
	{
		value = Location;
		return true;
	}
	else if(0 == _comparer.Compare(key, "logfile"))
	{
		value = Logfile;
		return true;
	}
	else if(0 == _comparer.Compare(key, "logoutunknownsessions"))
	{
		value = LogoutUnknownSessions;
		return true;
	}
	else if(0 == _comparer.Compare(key, "maptoint"))
	{
		value = MapToInt;
		return true;
	}
	else if(0 == _comparer.Compare(key, "maptolongvarchar"))
	{
		value = MapToLongVarchar;
		return true;
	}
	else if(0 == _comparer.Compare(key, "maptowvarchar"))
	{
		value = MapToWVarchar;
		return true;
	}
	else if(0 == _comparer.Compare(key, "maximumcolumnsize"))
	{
		value = MaximumColumnSize;
		return true;
	}
	else if(0 == _comparer.Compare(key, "maximumconcurrentsessions"))
	{
		value = MaximumConcurrentSessions;
		return true;
	}
	else if(0 == _comparer.Compare(key, "maxlogfilesize"))
	{
		value = MaxLogFileSize;
		return true;
	}
	else if(0 == _comparer.Compare(key, "netsuitemetadatafolder"))
	{
		value = NetsuiteMetadataFolder;
		return true;
	}
	else if(0 == _comparer.Compare(key, "offline"))
	{
		value = Offline;
		return true;
	}
	else if(0 == _comparer.Compare(key, "other"))
	{
		value = Other;
		return true;
	}
	else if(0 == _comparer.Compare(key, "pagesize"))
	{
		value = Pagesize;
		return true;
	}
	else if(0 == _comparer.Compare(key, "password"))
	{
		value = Password;
		return true;
	}
	else if(0 == _comparer.Compare(key, "proxyauthscheme"))
	{
		value = ProxyAuthScheme;
		return true;
	}
	else if(0 == _comparer.Compare(key, "proxyautodetect"))
	{
		value = ProxyAutoDetect;
		return true;
	}
	else if(0 == _comparer.Compare(key, "proxypassword"))
	{
		value = ProxyPassword;
		return true;
	}
	else if(0 == _comparer.Compare(key, "proxyport"))
	{
		value = ProxyPort;
		return true;
	}
	else if(0 == _comparer.Compare(key, "proxyserver"))
	{
		value = ProxyServer;
		return true;
	}
	else if(0 == _comparer.Compare(key, "proxyssltype"))
	{
		value = ProxySSLType;
		return true;
	}
	else if(0 == _comparer.Compare(key, "proxyuser"))
	{
		value = ProxyUser;
		return true;
	}
	else if(0 == _comparer.Compare(key, "pseudocolumns"))
	{
		value = PseudoColumns;
		return true;
	}
	else if(0 == _comparer.Compare(key, "querycache"))
	{
		value = QueryCache;
		return true;
	}
	else if(0 == _comparer.Compare(key, "readonly"))
	{
		value = Readonly;
		return true;
	}
	else if(0 == _comparer.Compare(key, "requestmemorizedtransactions"))
	{
		value = RequestMemorizedTransactions;
		return true;
	}
	else if(0 == _comparer.Compare(key, "roleid"))
	{
		value = RoleId;
		return true;
	}
	else if(0 == _comparer.Compare(key, "rtk"))
	{
		value = RTK;
		return true;
	}
	else if(0 == _comparer.Compare(key, "sslcert"))
	{
		value = SSLCert;
		return true;
	}
	else if(0 == _comparer.Compare(key, "tables"))
	{
		value = Tables;
		return true;
	}
	else if(0 == _comparer.Compare(key, "timeout"))
	{
		value = Timeout;
		return true;
	}
	else if(0 == _comparer.Compare(key, "uppercaseidentifiers"))
	{
		value = UpperCaseIdentifiers;
		return true;
	}
	else if(0 == _comparer.Compare(key, "useasyncservices"))
	{
		value = UseAsyncServices;
		return true;
	}
	else if(0 == _comparer.Compare(key, "user"))
	{
		value = User;
		return true;
	}
	else if(0 == _comparer.Compare(key, "usesandbox"))
	{
		value = UseSandbox;
		return true;
	}
	else if(0 == _comparer.Compare(key, "usesessions"))
	{
		value = UseSessions;
		return true;
	}
	else if(0 == _comparer.Compare(key, "useupserts"))
	{
		value = UseUpserts;
		return true;
	}
	else if(0 == _comparer.Compare(key, "verbosity"))
	{
		value = Verbosity;
		return true;
	}
	else if(0 == _comparer.Compare(key, "version"))
	{
		value = Version;
		return true;
	}
	else if(0 == _comparer.Compare(key, "webservicehost"))
	{
		value = WebServiceHost;
		return true;
	}
	else
	{
		// Undocumented names are not checked here, so their values can be read only through
		// UndocumentedProperties.
		return false;
	}
}
#endregion
#region Undocumented Properties
/// <summary>
/// Declared internal, so only code in the same assembly reads the undocumented values set through
/// TrySetValue. The dictionary is created lazily, and Clear sets its backing field to null.
/// </summary>
internal Dictionary<string, string> UndocumentedProperties
{
    get
    {
        if ((_undocumentedProperties == null))
        {
            _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
    }
}
/// <summary>
/// Combines the fixed default names with any names configured for the provider. It is built once
/// per instance, on first use from TrySetValue, and later reads return the same list object.
/// </summary>
private List<string> ProviderUndocumentedPropertyList
{
    get
    {
        if ((_providerUndocumentedPropertyList == null))
        {
            _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
            // The configured value is fetched by the name "UndocumentedProperties"; a null or
            // empty result leaves only the default names.
            string configuredProperties = App.Items.ProviderSettings.p.U("UndocumentedProperties");
            if ((!string.IsNullOrEmpty(configuredProperties)))
            {
                // Each entry from the comma split is lowercased and stripped of all whitespace, so
                // a configured " Foo Bar" becomes "foobar". That form matches the key TrySetValue
                // normalizes the same way. Entries already in the default list are appended again
                // without a check, and Contains still finds them.
                foreach (string undocumentedProperty in StringUtilities.SplitQualified(configuredProperties, true, ","))
                {
                    string undocumentedPropertyName = Regex.Replace(undocumentedProperty.ToLower(), @"\s+", string.Empty);
                    _providerUndocumentedPropertyList.Add(undocumentedPropertyName);
                }
            }
        }
        return _providerUndocumentedPropertyList;
    }
}
/// <summary>
/// Returns a new list on each call, so the configured names appended in
/// ProviderUndocumentedPropertyList do not change later calls. The entries are already lowercase
/// with no spaces, matching the form of a normalized key.
/// </summary>
private static List<string> GetDefaultUndocumentedPropertyList()
{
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
/// <summary>
/// Unlike TryGetValue, this lowercases the key with ToLowerInvariant as well as stripping
/// whitespace. The documented branches would match without that, because _comparer ignores case,
/// but List.Contains in the last branch compares exactly. Lowercasing lets "Client Culture" match
/// "clientculture".
/// </summary>
private bool TrySetValue(string key, object value)
{
	// Example: "Auto Cache" becomes "autocache", and "MAP TO INT" becomes "maptoint".
	key = Regex.Replace(key, @"\s+", string.Empty).ToLowerInvariant();
	if(0 == _comparer.Compare(key, "accountid"))
	{
		// Convert.ToString turns a null value into an empty string, so string setters reached
		// through this method receive an empty string rather than null.
		AccountId = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "aggregatecolumnmode"))
	{
		AggregateColumnMode = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "autocache"))
	{
		// Convert.ToBoolean accepts a bool or the text "true" or "false" in any case, and a null
		// value gives false. Other text such as "yes" throws FormatException before the setter
		// runs, leaving the property unchanged.
		AutoCache = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "cacheconnection"))
	{
		CacheConnection = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "cachelocation"))
	{
		CacheLocation = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "cachemetadata"))
	{
		CacheMetadata = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "firewallpassword"))
	{
		FirewallPassword = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "firewallport"))
	{
		FirewallPort = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "firewallserver"))
	{
		FirewallServer = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "firewalltype"))
	{
		FirewallType = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "firewalluser"))
	{
		FirewallUser = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "includechildtables"))
	{
		IncludeChildTables = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "includecustomfieldcolumns"))
	{
		IncludeCustomFieldColumns = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "includecustomlisttables"))
	{
		IncludeCustomListTables = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "includecustomrecordtables"))
	{
		IncludeCustomRecordTables = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "includedualtable"))
	{
		IncludeDualTable = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "includereferencecolumns"))
	{
		IncludeReferenceColumns = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "limitkeysize"))
	{
		LimitKeySize = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "location"))
	{
		Location = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "logfile"))
	{
		Logfile = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "logoutunknownsessions"))
	{
		LogoutUnknownSessions = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "maptoint"))
	{
		MapToInt = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "maptolongvarchar"))
	{
		MapToLongVarchar = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "maptowvarchar"))
	{
		MapToWVarchar = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "maximumcolumnsize"))
	{
		MaximumColumnSize = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "maximumconcurrentsessions"))
	{
		MaximumConcurrentSessions = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "maxlogfilesize"))
	{
		MaxLogFileSize = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "netsuitemetadatafolder"))
	{
		NetsuiteMetadataFolder = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "offline"))
	{
		Offline = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "other"))
	{
		Other = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "pagesize"))
	{
		Pagesize = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "password"))
	{
		Password = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "proxyauthscheme"))
	{
		ProxyAuthScheme = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "proxyautodetect"))
	{
		ProxyAutoDetect = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "proxypassword"))
	{
		ProxyPassword = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "proxyport"))
	{
		ProxyPort = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "proxyserver"))
	{
		ProxyServer = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "proxyssltype"))
	{
		ProxySSLType = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "proxyuser"))
	{
		ProxyUser = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "pseudocolumns"))
	{
		PseudoColumns = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "querycache"))
	{
		QueryCache = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "readonly"))
	{
		Readonly = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "requestmemorizedtransactions"))
	{
		RequestMemorizedTransactions = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "roleid"))
	{
		RoleId = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "rtk"))
	{
		RTK = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "sslcert"))
	{
		SSLCert = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "tables"))
	{
		Tables = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "timeout"))
	{
		// This branch handles "timeout" before the undocumented list is consulted, so the value
		// goes to the typed property and the base dictionary.
		Timeout = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "uppercaseidentifiers"))
	{
		UpperCaseIdentifiers = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "useasyncservices"))
	{
		UseAsyncServices = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "user"))
	{
		// Reached only when the whole normalized key equals "user"; longer names that begin with
		// "use" have their own branches.
		User = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "usesandbox"))
	{
		UseSandbox = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "usesessions"))
	{
		UseSessions = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "useupserts"))
	{
		UseUpserts = Convert.ToBoolean(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "verbosity"))
	{
		Verbosity = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "version"))
	{
		Version = Convert.ToString(value);
		return true;
	}
	else if(0 == _comparer.Compare(key, "webservicehost"))
	{
		WebServiceHost = Convert.ToString(value);
		return true;
	}
	else if(ProviderUndocumentedPropertyList.Contains(key))
	{
		// Setting the same undocumented key twice keeps the later value. These values are kept
		// only here and never written to the base connection string.
		UndocumentedProperties[key] = Convert.ToString(value);
		return true;
	}
	else
	{
		// Reached for any name outside both sets. The indexer turns this into an
		// ArgumentException, so a connection string containing such a key fails to parse.
		return false;
	}
}
#endregion
#endregion
}
#endregion

}
