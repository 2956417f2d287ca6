/*
 * Keeps the settings of a GaltaLor connection as a DbConnectionStringBuilder subclass, and holds
 * each documented setting in two places. A typed backing field holds the value that is actually
 * read. A string under the spaced display name in the base dictionary only marks that the setting
 * was assigned. Text comes in through the ConnectionString setter or the indexer, where
 * TrySetValue strips whitespace from the keyword, lowercases it, converts the value and routes it
 * to the matching property; names on a fixed provider list or starting with "_persist_" go to a
 * separate string dictionary instead. The ConnectionString getter walks Keys, keeps only the
 * settings the base dictionary holds, reads their typed values through TryGetValue and then
 * appends the listed hidden settings. Clear and Remove restore the same defaults that the
 * DefaultValue attributes declare, so a changed default must be edited in all three places.
 */
using System;  
using System.Collections;  
using System.Collections.Generic;  
using System.ComponentModel;  
using System.Data.Common;  
using DataProviderSettings;

namespace ZenraRa {
    /// <summary>
    /// Exposes fifty documented settings as typed properties, with AuthScheme as the default
    /// property for editors and a sorter as the type converter; keyword lookups go through
    /// TryGetValue and TrySetValue instead of reading the base dictionary directly.
    /// </summary>
    [DefaultProperty("AuthScheme")]
    [TypeConverter(typeof(GaltaLorConnectionStringBuilderPropertySorter))]
	public class GaltaLorConnectionStringBuilder : DbConnectionStringBuilder {
		/// <summary>
		/// A new instance of the GaltaLorConnectionStringBuilder allows you to update and create connectionstrings that 
		///	 can be used with the GaltaLorConnection. For details please refer to "Help File".
		///</summary>
		public GaltaLorConnectionStringBuilder() : this("") {
        }
		/// <summary>
		/// Clear runs first so that every backing field holds its default before the string is
		/// applied; the parameterless constructor passes an empty string, which leaves only those
		/// defaults.
		/// </summary>
		public GaltaLorConnectionStringBuilder(string connString){
			Clear();
			// This assigns the ConnectionString declared below with new, not the base property, so
			// the text is first normalized through ConnectionStringParser.
			ConnectionString = connString;
		}
	

		/// <summary>
		///	Gets or sets the connection string associated with the <see cref="GaltaLorConnectionStringBuilder"/>.
		///</summary>
        public new string ConnectionString {
            // Because the property is declared with new, code that holds this object as a
            // DbConnectionStringBuilder reaches the base getter instead of this one. The text is
            // rebuilt on each call from typed values. A key is written only if the base dictionary
            // holds it, which SetValue arranges when a property setter runs, so untouched settings
            // are left out even though they have defaults.
            get {
                // A fresh builder on every call, so the result always reflects the current field
                // values and never a cached string.
                var builder = new ConnectionStringBuilder();
                foreach (string key in Keys) {
                   // Keys yields spaced display names, and lowercasing gives the key that is
                   // written out: "Proxy SSL Type" becomes "proxy ssl type". TryGetValue later
                   // strips the spaces to "proxyssltype" to find the property.
                   var normalizedKey = key.ToLowerInvariant();
                    // ShouldSerialize consults the base dictionary, whose key matching ignores
                    // case, so the lowercase name still finds the entry that SetValue stored as
                    // "Proxy SSL Type".
                    if (ShouldSerialize(normalizedKey) && TryGetValue(normalizedKey, out object index))
                    {
                        // The value comes from the typed field through the indexer, not from the
                        // base dictionary's string, and is formatted with the invariant culture.
                        // For example, Timeout = 30 yields the pair ("timeout", "30"), and a bool
                        // yields "True" or "False".
                        builder.Add(normalizedKey, this[normalizedKey] == null ? null : Convert.ToString(this[normalizedKey], System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                // Hidden settings follow the typed ones, in provider-list order. Only names on
                // that list are written, so values stored under a "_persist_" key are not part of
                // the output.
                foreach (string key in ProviderUndocumentedPropertyList)
                {
                    var normalizedKey = key.ToLowerInvariant();
                    // Names on the provider list are already lowercase with no spaces, which is
                    // the same form TrySetValue uses for dictionary keys, so the lookup matches
                    // what was stored.
                    if (UndocumentedProperties.ContainsKey(normalizedKey))
                    {
                        builder.Add(normalizedKey, UndocumentedProperties[normalizedKey]);
                    }
                }
                return builder.ToConnectionString();                
            }
            // A null or empty value skips parsing and is handed to the base setter unchanged.
            set{
				if(string.IsNullOrEmpty (value)) 
                     base.ConnectionString = value;
                else {
                    // Other text is read pair by pair until Next returns null, then re-serialized
                    // through ConnectionStringBuilder, so the base setter receives normalized text
                    // rather than the caller's original string.
                    var parser = new ConnectionStringParser(value);
                    ConnectionStringPair pair;
                    var builder = new ConnectionStringBuilder();
                    while ((pair = parser.Next()) != null)
                    {
                        // Keys and values are copied as the parser returns them; nothing in this
                        // loop checks them against Keys or the provider list.
                        builder.Add(pair.Key, pair.Value);
                    }
                    base.ConnectionString = builder.ToConnectionString();
                }
            }
        }

		/// <summary>
		/// The scheme to use to perform user authentication
		/// </summary>
		[DisplayName("Auth Scheme"), Category("Authentication"), DescriptionAttribute("The scheme used for authentication. Accepted entries are Basic, Digest, or None."), TypeConverterAttribute(typeof(GaltaLorConnectionStringBuilderConverter)), CandidateValue("Basic,Digest,None"), DefaultValue("Basic"), RefreshPropertiesAttribute(RefreshProperties.All), MyBrowsable]
		public string AuthScheme{ 
			get { 
				return _AuthScheme; 
			}
			// Every property setter follows this pattern. The typed field keeps the value that the
			// getters and ConnectionString read, and SetValue records a string under the spaced
			// display name so ShouldSerialize reports the key as set. The name passed to SetValue
			// must match the Keys entry and the Remove branch, or the setting would never be
			// written or reset.
			set{
				_AuthScheme = value;
				SetValue ("Auth Scheme", value);
			}
		} 
		/// <summary>
		/// Default "Basic", restored by Clear and by Remove; TrySetValue fills it from the
		/// "authscheme" keyword through Convert.ToString.
		/// </summary>
		string _AuthScheme;

		/// <summary>
		/// Automatically caches the results of SELECT queries into the cache database specified by either
		///	CacheLocation or both of CacheConnection and CacheProvider.
		///</summary>
		[DisplayName("Auto Cache"), Category("Caching"), DescriptionAttribute("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider ."), DefaultValue(false), RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool AutoCache{ 
			get { 
				return _AutoCache; 
			}
			// Reached from text as "autocache". TrySetValue uses Convert.ToBoolean, so "true" or
			// "False" parse, but "1" or "yes" raise FormatException.
			set{
				_AutoCache = value;
				SetValue ("Auto Cache", value);
			}
		} 
		bool _AutoCache;

		/// <summary>
		///A connection string to the cache database used to store cached results.
		///</summary>
		[DisplayName("Cache Connection"), Category("Caching"), DescriptionAttribute("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string CacheConnection{ 
			get { 
				return _CacheConnection; 
			}
			// When set through the indexer, a null value arrives here as an empty string, because
			// TrySetValue calls Convert.ToString, which turns null into String.Empty.
			set{
				_CacheConnection = value;
				SetValue ("Cache Connection", value);
			}
		} 
		string _CacheConnection;

		/// <summary>
		/// The path to the cache when caching to a file.
		///</summary>
		[EditorAttribute(typeof(FolderSelector),typeof(System.Drawing.Design.UITypeEditor)),DisplayName("Cache Location"), Category("Caching"), DescriptionAttribute("Specifies the path to the cache when caching to a file."), DefaultValue("%APPDATA%\\EvdeFen\\GaltaLor Data Provider"), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string CacheLocation{ 
			get { 
				return _CacheLocation; 
			}
			// The default is literal text containing %APPDATA%. Nothing in this class expands the
			// environment variable, so the string is stored and written out unchanged.
			set{
				_CacheLocation = value;
				SetValue ("Cache Location", value);
			}
		} 
		string _CacheLocation;

		/// <summary>
		/// Determines whether or not to cache the table metadata to a file store.
		///</summary>
		[DisplayName("Cache Metadata"), Category("Caching"), DescriptionAttribute("This property determines whether or not to cache the table metadata to a file store."), DefaultValue(false), RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool CacheMetadata{ 
			get { 
				return _CacheMetadata; 
			}
			// Keyword "cachemetadata"; it is converted with Convert.ToBoolean like AutoCache.
			set{
				_CacheMetadata = value;
				SetValue ("Cache Metadata", value);
			}
		} 
		bool _CacheMetadata;

		/// <summary>
		/// The name of the provider used to cache data.
		///</summary>
		[DisplayName("Cache Provider"), Category("Caching"), DescriptionAttribute("The name of the provider to be used to cache data."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string CacheProvider{ 
			get { 
				return _CacheProvider; 
			}
			// Keyword "cacheprovider"; it is stored as plain text with default "".
			set{
				_CacheProvider = value;
				SetValue ("Cache Provider", value);
			}
		} 
		string _CacheProvider;
		
		/// <summary>
		/// An integer value indicating the tolerance for how stale data in the cache can be as specified in seconds.
		///</summary>
		[DisplayName("Cache Tolerance"), Category("Caching"), DescriptionAttribute("The tolerance for stale data in the cache specified in seconds when using AutoCache ."), DefaultValue(600), RefreshPropertiesAttribute(RefreshProperties.All)]
		public int CacheTolerance{ 
			get { 
				return _CacheTolerance; 
			}
			// Keyword "cachetolerance". Convert.ToInt32 rejects non-numeric text with
			// FormatException and text beyond the Int32 range, such as "3000000000", with
			// OverflowException. Neither becomes the ArgumentException that the indexer raises for
			// unknown keywords.
			set{
				_CacheTolerance = value;
				SetValue ("Cache Tolerance", value);
			}
		} 
		int _CacheTolerance;
		
		/// <summary>
		/// This property is used for the Oracle Database Gateway for ODBC.
		///</summary>
		[DisplayName("Default Domain"), Category(""), DescriptionAttribute("This property is used for the Oracle Database Gateway for ODBC."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string DefaultDomain{ 
			get { 
				return _DefaultDomain; 
			}
			// Its Category is empty text, unlike the grouped settings; the keyword is
			// "defaultdomain".
			set{
				_DefaultDomain = value;
				SetValue ("Default Domain", value);
			}
		} 
		string _DefaultDomain;

		/// <summary>
		/// Whether to detect the foreign keys in ODBC. 
		///</summary>
		[DisplayName("Enable Foreign Key Detection"), Category(""), DescriptionAttribute("Whether to detect the foreign keys in ODBC."), DefaultValue(false), RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool EnableForeignKeyDetection{ 
			get { 
				return _EnableForeignKeyDetection; 
			}
			// TrySetValue strips all whitespace from the incoming keyword, so "Enable Foreign Key
			// Detection", "EnableForeignKeyDetection" and "enable foreignkey detection" all reach
			// this setter.
			set{
				_EnableForeignKeyDetection = value;
				SetValue ("Enable Foreign Key Detection", value);
			}
		} 
		bool _EnableForeignKeyDetection;
		
		/// <summary>
		/// A password used to authenticate to a proxy-based firewall.  This property is only applicable if the  Firewall Type property is set to TUNNEL, SOCKS4, or SOCKS5.
		///</summary>
		[DisplayName("Firewall Password"), Category("Firewall"), DescriptionAttribute("A password used to authenticate to a proxy-based firewall."), PasswordPropertyTextAttribute(true), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string FirewallPassword{ 
			get { 
				return _FirewallPassword; 
			}
			// PasswordPropertyText affects editors only; ConnectionString writes this value like
			// any other assigned setting.
			set{
				_FirewallPassword = value;
				SetValue ("Firewall Password", value);
			}
		} 
		string _FirewallPassword;

		/// <summary>
		/// The TCP port for a proxy-based firewall.  This property is only applicable if the  Firewall Type property is set to TUNNEL, SOCKS4, or SOCKS5.
		///</summary>
		[DisplayName("Firewall Port"), Category("Firewall"), DescriptionAttribute("The TCP port for a proxy-based firewall."), DefaultValue(0), RefreshPropertiesAttribute(RefreshProperties.All)]
		public int FirewallPort{ 
			get { 
				return _FirewallPort; 
			}
			// Default 0. Any Int32, including negatives, is stored and written as given.
			set{
				_FirewallPort = value;
				SetValue ("Firewall Port", value);
			}
		} 
		int _FirewallPort;

		/// <summary>
		/// The name or IP address of a proxy-based firewall.  This property is only applicable if the  Firewall Type property is set to TUNNEL, SOCKS4, or SOCKS5.
		///</summary>
		[DisplayName("Firewall Server"), Category("Firewall"), DescriptionAttribute("The name or IP address of a proxy-based firewall."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string FirewallServer{ 
			get { 
				return _FirewallServer; 
			}
			// Keyword "firewallserver"; it is stored as plain text with default "".
			set{
				_FirewallServer = value;
				SetValue ("Firewall Server", value);
			}
		} 
		string _FirewallServer;

		/// <summary>
		/// The protocol used by a proxy-based firewall.  This property is only applicable if the  Firewall Type property is set to TUNNEL, SOCKS4, or SOCKS5. Note that specifying TUNNEL will cause the driver to send commands to the firewall server with the HTTP CONNECT verb.
		///</summary>
		[DisplayName("Firewall Type"), Category("Firewall"), DescriptionAttribute("The protocol used by a proxy-based firewall."), TypeConverterAttribute(typeof(GaltaLorConnectionStringBuilderConverter)), CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5"), DefaultValue("NONE"), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string FirewallType{ 
			get { 
				return _FirewallType; 
			}
			// CandidateValue names four choices, but the setter stores any string as given;
			// default "NONE".
			set{
				_FirewallType = value;
				SetValue ("Firewall Type", value);
			}
		} 
		string _FirewallType;

		/// <summary>
		/// A user name to be used to authenticate to a proxy-based firewall.  This property is only applicable if the  Firewall Type property is set to TUNNEL, SOCKS4, or SOCKS5.
		///</summary>
		[DisplayName("Firewall User"), Category("Firewall"), DescriptionAttribute("The user name to use to authenticate with a proxy-based firewall."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string FirewallUser{ 
			get { 
				return _FirewallUser; 
			}
			// Keyword "firewalluser"; it is stored as plain text with default "".
			set{
				_FirewallUser = value;
				SetValue ("Firewall User", value);
			}
		} 
		string _FirewallUser;

		/// <summary>
		/// Mocks the Oracle DUAL table for better compatibility with Oracle database.
		///</summary>
		[DisplayName("Include Dual Table"), Category("Misc"), DescriptionAttribute("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database."), DefaultValue(false), RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool IncludeDualTable{ 
			get { 
				return _IncludeDualTable; 
			}
			// Keyword "includedualtable"; it is converted with Convert.ToBoolean and defaults to
			// false.
			set{
				_IncludeDualTable = value;
				SetValue ("Include Dual Table", value);
			}
		} 
		bool _IncludeDualTable;

		/// <summary>
		/// The maximum length of a primary key column. 
		///</summary>
		[DisplayName("Limit Key Size"), Category("Misc"), DescriptionAttribute("The maximum length of a primary key column."), DefaultValue(255), RefreshPropertiesAttribute(RefreshProperties.All)]
		public int LimitKeySize{ 
			get { 
				return _LimitKeySize; 
			}
			// Default 255, restored by Clear and Remove; it is converted with Convert.ToInt32.
			set{
				_LimitKeySize = value;
				SetValue ("Limit Key Size", value);
			}
		} 
		int _LimitKeySize;
		
		/// <summary>
		/// A path to the directory that contains the schema files defining tables, views, and stored procedures.
		///</summary>
		[EditorAttribute(typeof(FolderSelector),typeof(System.Drawing.Design.UITypeEditor)),DisplayName("Location"), Category("Schema"), DescriptionAttribute("A path to the directory that contains the schema files defining tables, views, and stored procedures."), DefaultValue("%APPDATA%\\EvdeFen\\GaltaLor Data Provider\\Schema"), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string Location{ 
			get { 
				return _Location; 
			}
			// A single-word display name, so the spaced and compact forms coincide and TrySetValue
			// matches "location". The default is literal %APPDATA% text that is not expanded here.
			set{
				_Location = value;
				SetValue ("Location", value);
			}
		} 
		string _Location;

		/// <summary>
		///  A filepath which designates the name and location of the log file.
		///</summary>
		[EditorAttribute(typeof(FileSelector),typeof(System.Drawing.Design.UITypeEditor)),DisplayName("Logfile"), Category("Logging"), DescriptionAttribute("A filepath which designates the name and location of the log file."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string Logfile{ 
			get { 
				return _Logfile; 
			}
			// Keyword "logfile"; the path is stored as given with default "".
			set{
				_Logfile = value;
				SetValue ("Logfile", value);
			}
		} 
		string _Logfile;

		/// <summary>
		/// Core modules to be included in the log file.
		///</summary>
		[DisplayName("Log Modules"), Category("Logging"), DescriptionAttribute("Core modules to be included in the log file."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string LogModules{ 
			get { 
				return _LogModules; 
			}
			// Keyword "logmodules"; the value is kept as one string and is not split here.
			set{
				_LogModules = value;
				SetValue ("Log Modules", value);
			}
		} 
		string _LogModules;

		/// <summary>
		/// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
		///</summary>
		[DisplayName("Map To Int"), Category("Misc"), DescriptionAttribute("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default."), DefaultValue(false), RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool MapToInt{ 
			get { 
				return _MapToInt; 
			}
			// Keyword "maptoint"; it is converted with Convert.ToBoolean and defaults to false.
			set{
				_MapToInt = value;
				SetValue ("Map To Int", value);
			}
		} 
		bool _MapToInt;

		/// <summary>
		/// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
		///</summary>
		[DisplayName("Map To Long Varchar"), Category("Misc"), DescriptionAttribute("This property controls whether or not a column is returned as SQL_LONGVARCHAR."), DefaultValue("-1"), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string MapToLongVarchar{ 
			get { 
				return _MapToLongVarchar; 
			}
			// Held as a string with default "-1" rather than as an int, so TrySetValue uses
			// Convert.ToString and no numeric check takes place.
			set{
				_MapToLongVarchar = value;
				SetValue ("Map To Long Varchar", value);
			}
		} 
		string _MapToLongVarchar;

		/// <summary>
		/// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR.
		///This property is set by default.
		///</summary>
		[DisplayName("Map To WVarchar"), Category("Misc"), DescriptionAttribute("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default."), DefaultValue(true), RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool MapToWVarchar{ 
			get { 
				return _MapToWVarchar; 
			}
			// One of the boolean settings whose default is true; Clear and Remove both restore
			// true, not false.
			set{
				_MapToWVarchar = value;
				SetValue ("Map To WVarchar", value);
			}
		} 
		bool _MapToWVarchar;

		/// <summary>
		/// The maximum column size.
		///</summary>
		[DisplayName("Maximum Column Size"), Category("Misc"), DescriptionAttribute("The maximum column size."), DefaultValue(16000), RefreshPropertiesAttribute(RefreshProperties.All)]
		public int MaximumColumnSize{ 
			get { 
				return _MaximumColumnSize; 
			}
			// Default 16000; it is converted with Convert.ToInt32, so non-numeric text raises
			// FormatException.
			set{
				_MaximumColumnSize = value;
				SetValue ("Maximum Column Size", value);
			}
		} 
		int _MaximumColumnSize;

		/// <summary>
		///  A string specifying the maximum file count of log files. When the limit is hit, a new log is created in the same folder with the date and time appended to the end and the oldest log file will be deleted.
		///</summary>
		[DisplayName("Max Log File Count"), Category("Logging"), DescriptionAttribute("A string specifying the maximum file count of log files. When the limit is hit, a new log is created in the same folder with the date and time appended to the end and the oldest log file will be deleted."), DefaultValue(-1), RefreshPropertiesAttribute(RefreshProperties.All)]
		public int MaxLogFileCount{ 
			get { 
				return _MaxLogFileCount; 
			}
			// Default -1, restored by Clear and Remove; it is converted with Convert.ToInt32.
			set{
				_MaxLogFileCount = value;
				SetValue ("Max Log File Count", value);
			}
		} 
		int _MaxLogFileCount;

		/// <summary>
		///A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
		///</summary>
		[DisplayName("Max Log File Size"), Category("Logging"), DescriptionAttribute("A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end."), DefaultValue("100MB"), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string MaxLogFileSize{ 
			get { 
				return _MaxLogFileSize; 
			}
			// Kept as text such as the default "100MB"; no size parsing happens in this class.
			set{
				_MaxLogFileSize = value;
				SetValue ("Max Log File Size", value);
			}
		} 
		string _MaxLogFileSize;
		
		/// <summary>
		/// Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.
		///</summary>
		[DisplayName("Max Rows"), Category("Misc"), DescriptionAttribute("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time."), DefaultValue(-1), RefreshPropertiesAttribute(RefreshProperties.All)]
		public int MaxRows{ 
			get { 
				return _MaxRows; 
			}
			// Default -1, restored by Clear and Remove; keyword "maxrows".
			set{
				_MaxRows = value;
				SetValue ("Max Rows", value);
			}
		} 
		int _MaxRows;

		/// <summary>
		/// Whether or not to obtain live data from the source, or to return data from a cache instead.
		///</summary>
		[DisplayName("Offline"), Category("Caching"), DescriptionAttribute("Use offline mode to get the data from the cache instead of the live source."), DefaultValue(false), RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool Offline{ 
			get { 
				return _Offline; 
			}
			// Keyword "offline"; it is converted with Convert.ToBoolean and defaults to false.
			set{
				_Offline = value;
				SetValue ("Offline", value);
			}
		} 
		bool _Offline;

		/// <summary>
		/// These hidden properties are used only in specific use cases.
		///</summary>
		[DisplayName("Other"), Category("Misc"), DescriptionAttribute("These hidden properties are used only in specific use cases."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string Other{ 
			get { 
				return _Other; 
			}
			// Keyword "other"; the whole value is stored as one string and is not parsed here.
			set{
				_Other = value;
				SetValue ("Other", value);
			}
		} 
		string _Other;

		/// <summary>
		/// The maximum number of results to return per page from Sage 50 UK.
		///</summary>
		[DisplayName("Pagesize"), Category(""), DescriptionAttribute("The maximum number of results to return per page from Sage 50 UK."), DefaultValue(1000), RefreshPropertiesAttribute(RefreshProperties.All)]
		public int Pagesize{ 
			get { 
				return _Pagesize; 
			}
			// Keyword "pagesize", with default 1000; its Category is empty text.
			set{
				_Pagesize = value;
				SetValue ("Pagesize", value);
			}
		} 
		int _Pagesize;

		/// <summary>
		/// The password that is used to authenticate to Sage 50 UK 
		/// </summary>
		[DisplayName("Password"), Category("Authentication"), DescriptionAttribute("The password used to authenticate the user."), PasswordPropertyTextAttribute(true), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All), MyBrowsable]
		public string Password{ 
			get { 
				return _Password; 
			}
			// Only the name "password" reaches this setter. "pwd" sits on the provider list and is
			// stored among the hidden settings instead.
			set{
				_Password = value;
				SetValue ("Password", value);
			}
		} 
		string _Password;

		/// <summary>
		/// The authentication type to use to authenticate to the ProxyServer proxy.
		///</summary>
		[DisplayName("Proxy Auth Scheme"), Category("Proxy"), DescriptionAttribute("The authentication type to use to authenticate to the ProxyServer proxy."), TypeConverterAttribute(typeof(GaltaLorConnectionStringBuilderConverter)), CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY"), DefaultValue("BASIC"), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string ProxyAuthScheme{ 
			get { 
				return _ProxyAuthScheme; 
			}
			// Default "BASIC", in upper case unlike AuthScheme's "Basic"; the value is stored as
			// given without checking it against CandidateValue.
			set{
				_ProxyAuthScheme = value;
				SetValue ("Proxy Auth Scheme", value);
			}
		} 
		string _ProxyAuthScheme;

		/// <summary>
		/// This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.
		///</summary>
		[DisplayName("Proxy Auto Detect"), Category("Proxy"), DescriptionAttribute("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings."), DefaultValue(true), RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool ProxyAutoDetect{ 
			get { 
				return _ProxyAutoDetect; 
			}
			// Defaults to true; Clear and Remove both restore true.
			set{
				_ProxyAutoDetect = value;
				SetValue ("Proxy Auto Detect", value);
			}
		} 
		bool _ProxyAutoDetect;

		/// <summary>
		/// A semi-colon (';') separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .
		///</summary>
		[DisplayName("Proxy Exceptions"), Category("Proxy"), DescriptionAttribute("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer ."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string ProxyExceptions{ 
			get { 
				return _ProxyExceptions; 
			}
			// Stored as one string; the list is not split or checked in this class.
			set{
				_ProxyExceptions = value;
				SetValue ("Proxy Exceptions", value);
			}
		} 
		string _ProxyExceptions;

		/// <summary>
		/// A password to be used to authenticate to the ProxyServer proxy.
		///</summary>
		[DisplayName("Proxy Password"), Category("Proxy"), DescriptionAttribute("A password to be used to authenticate to the ProxyServer proxy."), PasswordPropertyTextAttribute(true), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string ProxyPassword{ 
			get { 
				return _ProxyPassword; 
			}
			// Keyword "proxypassword"; like FirewallPassword, it is written out like any other
			// assigned setting.
			set{
				_ProxyPassword = value;
				SetValue ("Proxy Password", value);
			}
		} 
		string _ProxyPassword;

		/// <summary>
		/// The TCP port the ProxyServer proxy is running on.
		///</summary>
		[DisplayName("Proxy Port"), Category("Proxy"), DescriptionAttribute("The TCP port the ProxyServer proxy is running on."), DefaultValue(80), RefreshPropertiesAttribute(RefreshProperties.All)]
		public int ProxyPort{ 
			get { 
				return _ProxyPort; 
			}
			// Default 80, restored by Clear and Remove; it is converted with Convert.ToInt32.
			set{
				_ProxyPort = value;
				SetValue ("Proxy Port", value);
			}
		} 
		int _ProxyPort;

		/// <summary>
		/// The hostname or IP address of a proxy to route HTTP traffic through.
		///</summary>
		[DisplayName("Proxy Server"), Category("Proxy"), DescriptionAttribute("The hostname or IP address of a proxy to route HTTP traffic through."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string ProxyServer{ 
			get { 
				return _ProxyServer; 
			}
			// Keyword "proxyserver"; it is stored as plain text with default "".
			set{
				_ProxyServer = value;
				SetValue ("Proxy Server", value);
			}
		} 
		string _ProxyServer;

		/// <summary>
		/// The SSL type to use when connecting to the ProxyServer proxy.
		///</summary>
		[DisplayName("Proxy SSL Type"), Category("Proxy"), DescriptionAttribute("The SSL type to use when connecting to the ProxyServer proxy."), TypeConverterAttribute(typeof(GaltaLorConnectionStringBuilderConverter)), CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL"), DefaultValue("AUTO"), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string ProxySSLType{ 
			get { 
				return _ProxySSLType; 
			}
			// Keyword "proxyssltype", derived from "Proxy SSL Type"; default "AUTO".
			set{
				_ProxySSLType = value;
				SetValue ("Proxy SSL Type", value);
			}
		} 
		string _ProxySSLType;

		/// <summary>
		/// A user name to be used to authenticate to the ProxyServer proxy.
		///</summary>
		[DisplayName("Proxy User"), Category("Proxy"), DescriptionAttribute("A user name to be used to authenticate to the ProxyServer proxy."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string ProxyUser{ 
			get { 
				return _ProxyUser; 
			}
			// Keyword "proxyuser"; it is stored as plain text with default "".
			set{
				_ProxyUser = value;
				SetValue ("Proxy User", value);
			}
		} 
		string _ProxyUser;

		/// <summary>
		/// Indicates whether or not to include pseudo columns as columns to the table.
		///</summary>
		[DisplayName("Pseudo Columns"), Category("Misc"), DescriptionAttribute("This property indicates whether or not to include pseudo columns as columns to the table."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string PseudoColumns{ 
			get { 
				return _PseudoColumns; 
			}
			// Keyword "pseudocolumns"; it is stored as a string with default "".
			set{
				_PseudoColumns = value;
				SetValue ("Pseudo Columns", value);
			}
		} 
		string _PseudoColumns;

		/// <summary>
		/// You can use this property to enforce read-only access to Sage 50 UK from the provider.
		///</summary>
		[DisplayName("Readonly"), Category("Misc"), DescriptionAttribute("You can use this property to enforce read-only access to Sage 50 UK from the provider."), DefaultValue(false), RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool Readonly{ 
			get { 
				return _Readonly; 
			}
			// Keyword "readonly"; it is converted with Convert.ToBoolean and defaults to false.
			set{
				_Readonly = value;
				SetValue ("Readonly", value);
			}
		} 
		bool _Readonly;

		/// <summary>
		/// The runtime key used for licensing.
		///</summary>
		[DisplayName("RTK"), Category("Misc"), DescriptionAttribute("The runtime key used for licensing."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string RTK{ 
			get { 
				string value = _RTK;
				return value; 
			}
			// Keyword "rtk"; it is stored as given with default "".
			set{
				_RTK = value;
				SetValue ("RTK", value);
			}
		} 
		string _RTK;

		/// <summary>
		/// The certificate to be accepted from the server when connecting using TLS/SSL.
		///</summary>
		[EditorAttribute(typeof(System.ComponentModel.Design.MultilineStringEditor),typeof(System.Drawing.Design.UITypeEditor)),DisplayName("SSL Server Cert"), Category("SSL"), DescriptionAttribute("The certificate to be accepted from the server when connecting using TLS/SSL."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string SSLServerCert{ 
			get { 
				return _SSLServerCert; 
			}
			// It is edited with a multiline editor, so the value may contain line breaks; it is
			// stored as given.
			set{
				_SSLServerCert = value;
				SetValue ("SSL Server Cert", value);
			}
		} 
		string _SSLServerCert;
		
		/// <summary>
		/// This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.
		///</summary>
		[DisplayName("Support Enhanced SQL"), Category("Misc"), DescriptionAttribute("This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing."), DefaultValue(true), RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool SupportEnhancedSQL{ 
			get { 
				return _SupportEnhancedSQL; 
			}
			// Defaults to true; Clear and Remove both restore true.
			set{
				_SupportEnhancedSQL = value;
				SetValue ("Support Enhanced SQL", value);
			}
		} 
		bool _SupportEnhancedSQL;

		/// <summary>
		/// Restricts the tables reported to a subset of the available tables (i.e. Tables=TableA,TableB,TableC).
		///</summary>
		[DisplayName("Tables"), Category("Schema"), DescriptionAttribute("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string Tables{ 
			get { 
				return _Tables; 
			}
			// Kept as one comma-separated string; the list is not split in this class.
			set{
				_Tables = value;
				SetValue ("Tables", value);
			}
		} 
		string _Tables;

		/// <summary>
		/// The value in seconds until the timeout error is thrown, canceling the operation.
		///</summary>
		[DisplayName("Timeout"), Category("Misc"), DescriptionAttribute("The value in seconds until the timeout error is thrown, canceling the operation."), DefaultValue(60), RefreshPropertiesAttribute(RefreshProperties.All)]
		public int Timeout{ 
			get { 
				return _Timeout; 
			}
			// Default 60, restored by Clear and Remove; it is converted with Convert.ToInt32.
			set{
				_Timeout = value;
				SetValue ("Timeout", value);
			}
		} 
		int _Timeout;
		
		/// <summary>
		/// Enables or disables the reporting of all uppercase identifiers, for better integration with Oracle tools.
		///</summary>
		[DisplayName("Upper Case Identifiers"), Category("Misc"), DescriptionAttribute("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway."), DefaultValue(false), RefreshPropertiesAttribute(RefreshProperties.All)]
		public bool UpperCaseIdentifiers{ 
			get { 
				return _UpperCaseIdentifiers; 
			}
			// Keyword "uppercaseidentifiers"; it is converted with Convert.ToBoolean and defaults
			// to false.
			set{
				_UpperCaseIdentifiers = value;
				SetValue ("Upper Case Identifiers", value);
			}
		} 
		bool _UpperCaseIdentifiers;

		/// <summary>
		/// The base URL to the SData API exposed by Sage 50 UK.
		///</summary>
		[DisplayName("URL"), Category("Authentication"), DescriptionAttribute("URL to the Sage 50 UK SData service. For example, http://MySite:5493/sdata/accounts50/GCRM/MyDatasetId/."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All), MyBrowsable]
		public string URL{ 
			get { 
				return _URL; 
			}
			// Keyword "url"; the text is stored as given and not validated here.
			set{
				_URL = value;
				SetValue ("URL", value);
			}
		} 
		string _URL;

		/// <summary>
		/// The user account used to authenticate to Sage 50 UK
		/// </summary>
		[DisplayName("User"), Category("Authentication"), DescriptionAttribute("The Sage 50 UK user account used to authenticate."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All), MyBrowsable]
		public string User{ 
			get { 
				return _User; 
			}
			// Only "user" reaches this setter; "uid" and "username" are on the provider list and
			// are stored among the hidden settings.
			set{
				_User = value;
				SetValue ("User", value);
			}
		} 
		string _User;

		/// <summary>
		/// The verbosity level that determines the amount of detail included in the log file.
		///</summary>
		[DisplayName("Verbosity"), Category("Logging"), DescriptionAttribute("The verbosity level that determines the amount of detail included in the log file."), DefaultValue("1"), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string Verbosity{ 
			get { 
				return _Verbosity; 
			}
			// A string defaulting to "1", so numeric text is not checked.
			set{
				_Verbosity = value;
				SetValue ("Verbosity", value);
			}
		} 
		string _Verbosity;
		
		/// <summary>
		/// An optional parameter accepting a comma-separated list of views whose metadata will be reported to the client  (i.e. Views=ViewA,ViewB,ViewC).
		///</summary>
		[DisplayName("Views"), Category("Schema"), DescriptionAttribute("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC."), DefaultValue(""), RefreshPropertiesAttribute(RefreshProperties.All)]
		public string Views{ 
			get { 
				return _Views; 
			}
			// Keyword "views"; it is kept as one comma-separated string.
			set{
				_Views = value;
				SetValue ("Views", value);
			}
		} 
		string _Views;

		/// <summary>
		/// Gets or sets the value associated with the specified key.
		/// </summary>
		/// <param name="key">The connection-string property keyword.</param>		
		public override object this[string key] {
			// Lookup goes through TryGetValue, so any spacing or case of a documented name works.
			// A name on the provider list, or one with the "_persist_" prefix, returns its stored
			// string or null. Anything else throws the ArgumentException from InvalidKeyword.
			get { 
				object value = null;
				return TryGetValue(key, out value)?value:throw InvalidKeyword(key);
				}
			// TrySetValue converts and routes the value. An unknown keyword throws
			// ArgumentException, while a known keyword with unconvertible text throws the
			// FormatException or OverflowException from Convert instead.
			set { 
				if(!TrySetValue(key,value))
					throw InvalidKeyword(key);
				}
		}

		/// <summary>
		/// Clears the contents of the <see cref="GaltaLorConnectionStringBuilder"/> instance.
		/// </summary>
		public override void Clear(){
			// base.Clear empties the dictionary that ShouldSerialize reads, so after Clear the
			// ConnectionString getter writes nothing until a setter runs again. Each value below
			// must match that property's DefaultValue attribute and its Remove branch.
			base.Clear();
			_AuthScheme  = "Basic";
			_AutoCache  = false;
			_CacheConnection  = "";
			_CacheLocation  = "%APPDATA%\\EvdeFen\\GaltaLor Data Provider";
			_CacheMetadata  = false;
			_CacheProvider  = "";
			_CacheTolerance  = 600;
			_DefaultDomain  = "";
			_EnableForeignKeyDetection  = false;
			_FirewallPassword  = "";
			_FirewallPort  = 0;
			_FirewallServer  = "";
			_FirewallType  = "NONE";
			_FirewallUser  = "";
			_IncludeDualTable  = false;
			_LimitKeySize  = 255;
			_Location  = "%APPDATA%\\EvdeFen\\GaltaLor Data Provider\\Schema";
			_Logfile  = "";
			_LogModules  = "";
			_MapToInt  = false;
			_MapToLongVarchar  = "-1";
			_MapToWVarchar  = true;
			_MaximumColumnSize  = 16000;
			_MaxLogFileCount  = -1;
			_MaxLogFileSize  = "100MB";
			_MaxRows  = -1;
			_Offline  = false;
			_Other  = "";
			_Pagesize  = 1000;
			_Password  = "";
			_ProxyAuthScheme  = "BASIC";
			_ProxyAutoDetect  = true;
			_ProxyExceptions  = "";
			_ProxyPassword  = "";
			_ProxyPort  = 80;
			_ProxyServer  = "";
			_ProxySSLType  = "AUTO";
			_ProxyUser  = "";
			_PseudoColumns  = "";
			_Readonly  = false;
			_RTK  = "";
			_SSLServerCert  = "";
			_SupportEnhancedSQL  = true;
			_Tables  = "";
			_Timeout  = 60;
			_UpperCaseIdentifiers  = false;
			_URL  = "";
			_User  = "";
			_Verbosity  = "1";
			_Views  = "";
			// Dropping the hidden-setting dictionary discards every provider-list and "_persist_"
			// value; the property creates an empty one on next use. The cached Keys collection and
			// the provider list are kept, since neither changes.
			_undocumentedProperties = null;
		}

		/// <summary>
		/// Gets an <see cref="T:System.Collections.ICollection"/>
		/// that contains the keys in the <see cref="T:System.Data.Common.DbConnectionStringBuilder"/>.
		/// </summary>
		override public ICollection Keys { 
			// Built once per instance and then cached. Its fifty spaced names are the ones
			// SetValue stores and the ConnectionString getter walks, and hidden settings never
			// appear here. A new property needs its name added here too, or it will not be written
			// out.
			get {
				if(_validKeyWords == null){
					var arrayList = new List<string>();
					arrayList.Add ("Auth Scheme");
					arrayList.Add ("Auto Cache");
					arrayList.Add ("Cache Connection");
					arrayList.Add ("Cache Location");
					arrayList.Add ("Cache Metadata");
					arrayList.Add ("Cache Provider");
					arrayList.Add ("Cache Tolerance");
					arrayList.Add ("Default Domain");
					arrayList.Add ("Enable Foreign Key Detection");
					arrayList.Add ("Firewall Password");
					arrayList.Add ("Firewall Port");
					arrayList.Add ("Firewall Server");
					arrayList.Add ("Firewall Type");
					arrayList.Add ("Firewall User");
					arrayList.Add ("Include Dual Table");
					arrayList.Add ("Limit Key Size");
					arrayList.Add ("Location");
					arrayList.Add ("Logfile");
					arrayList.Add ("Log Modules");
					arrayList.Add ("Map To Int");
					arrayList.Add ("Map To Long Varchar");
					arrayList.Add ("Map To WVarchar");
					arrayList.Add ("Maximum Column Size");
					arrayList.Add ("Max Log File Count");
					arrayList.Add ("Max Log File Size");
					arrayList.Add ("Max Rows");
					arrayList.Add ("Offline");
					arrayList.Add ("Other");
					arrayList.Add ("Pagesize");
					arrayList.Add ("Password");
					arrayList.Add ("Proxy Auth Scheme");
					arrayList.Add ("Proxy Auto Detect");
					arrayList.Add ("Proxy Exceptions");
					arrayList.Add ("Proxy Password");
					arrayList.Add ("Proxy Port");
					arrayList.Add ("Proxy Server");
					arrayList.Add ("Proxy SSL Type");
					arrayList.Add ("Proxy User");
					arrayList.Add ("Pseudo Columns");
					arrayList.Add ("Readonly");
					arrayList.Add ("RTK");
					arrayList.Add ("SSL Server Cert");
					arrayList.Add ("Support Enhanced SQL");
					arrayList.Add ("Tables");
					arrayList.Add ("Timeout");
					arrayList.Add ("Upper Case Identifiers");
					arrayList.Add ("URL");
					arrayList.Add ("User");
					arrayList.Add ("Verbosity");
					arrayList.Add ("Views");
					// The read-only wrapper stops callers from adding or removing names through
					// the returned collection.
					_validKeyWords = new System.Collections.ObjectModel.ReadOnlyCollection<string>( arrayList.ToArray() );
				}
				return _validKeyWords;
			}
		}

		/// <summary>
		/// Remove drops a hidden key from its own list, or clears one documented key from the base
		/// dictionary and restores its typed default, so the key is no longer written out.
		/// </summary>
		override public bool Remove(string key) {
			// Hidden names are normalized the same way TrySetValue stores them, so "Batch Size"
			// becomes "batchsize". Reading UndocumentedProperties here also creates the dictionary
			// if it was null.
			if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
				return true;
			}
			// Documented names match only their spaced display form, ignoring case, because that
			// is how SetValue keyed them: "auth scheme" matches but "AuthScheme" does not. The
			// field is reset only when base.Remove succeeds, meaning the setting had been
			// assigned; otherwise the chain continues and ends in false.
			if(_comparer.Compare(key, "Auth Scheme") == 0 && base.Remove(key)) {
				_AuthScheme = "Basic";
				return true; 
			}
			if(_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
				_AutoCache = false;
				return true; 
			}
			if(_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
				_CacheConnection = "";
				return true; 
			}
			if(_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
				_CacheLocation = "%APPDATA%\\EvdeFen\\GaltaLor Data Provider";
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
			if(_comparer.Compare(key, "Cache Tolerance") == 0 && base.Remove(key)) {
				_CacheTolerance = 600;
				return true; 
			}
			if(_comparer.Compare(key, "Default Domain") == 0 && base.Remove(key)) {
				_DefaultDomain = "";
				return true; 
			}
			if(_comparer.Compare(key, "Enable Foreign Key Detection") == 0 && base.Remove(key)) {
				_EnableForeignKeyDetection = false;
				return true; 
			}
			if(_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) {
				_FirewallPassword = "";
				return true; 
			}
			if(_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) {
				_FirewallPort = 0;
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
			if(_comparer.Compare(key, "Include Dual Table") == 0 && base.Remove(key)) {
				_IncludeDualTable = false;
				return true; 
			}
			if(_comparer.Compare(key, "Limit Key Size") == 0 && base.Remove(key)) {
				_LimitKeySize = 255;
				return true; 
			}
			if(_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
				_Location = "%APPDATA%\\EvdeFen\\GaltaLor Data Provider\\Schema";
				return true; 
			}
			if(_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
				_Logfile = "";
				return true; 
			}
			if(_comparer.Compare(key, "Log Modules") == 0 && base.Remove(key)) {
				_LogModules = "";
				return true; 
			}
			if(_comparer.Compare(key, "Map To Int") == 0 && base.Remove(key)) {
				_MapToInt = false;
				return true; 
			}
			if(_comparer.Compare(key, "Map To Long Varchar") == 0 && base.Remove(key)) {
				_MapToLongVarchar = "-1";
				return true; 
			}
			if(_comparer.Compare(key, "Map To WVarchar") == 0 && base.Remove(key)) {
				_MapToWVarchar = true;
				return true; 
			}
			if(_comparer.Compare(key, "Maximum Column Size") == 0 && base.Remove(key)) {
				_MaximumColumnSize = 16000;
				return true; 
			}
			if(_comparer.Compare(key, "Max Log File Count") == 0 && base.Remove(key)) {
				_MaxLogFileCount = -1;
				return true; 
			}
			if(_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
				_MaxLogFileSize = "100MB";
				return true; 
			}
			if(_comparer.Compare(key, "Max Rows") == 0 && base.Remove(key)) {
				_MaxRows = -1;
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
			if(_comparer.Compare(key, "Pagesize") == 0 && base.Remove(key)) {
				_Pagesize = 1000;
				return true; 
			}
			// Removing Password resets only this field; a "pwd" value held among the hidden
			// settings needs its own Remove call.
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
			if(_comparer.Compare(key, "Proxy Exceptions") == 0 && base.Remove(key)) {
				_ProxyExceptions = "";
				return true; 
			}
			if(_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) {
				_ProxyPassword = "";
				return true; 
			}
			if(_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) {
				_ProxyPort = 80;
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
			if(_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key)) {
				_PseudoColumns = "";
				return true; 
			}
			if(_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) {
				_Readonly = false;
				return true; 
			}
			if(_comparer.Compare(key, "RTK") == 0 && base.Remove(key)) {
				_RTK = "";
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
				_Timeout = 60;
				return true; 
			}
			if(_comparer.Compare(key, "Upper Case Identifiers") == 0 && base.Remove(key)) {
				_UpperCaseIdentifiers = false;
				return true; 
			}
			if(_comparer.Compare(key, "URL") == 0 && base.Remove(key)) {
				_URL = "";
				return true; 
			}
			if(_comparer.Compare(key, "User") == 0 && base.Remove(key)) {
				_User = "";
				return true; 
			}
			if(_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
				_Verbosity = "1";
				return true; 
			}
			if(_comparer.Compare(key, "Views") == 0 && base.Remove(key)) {
				_Views = "";
				return true; 
			}
			// Hidden settings were handled at the top; this returns false for any unknown key.
			return false;
		}

		/// <summary>
		/// Determines whether the connection string builder contains a specific key.
		/// </summary>
		/// <param name="keyword">The key to locate in the <see cref="GaltaLorConnectionStringBuilder"/>.</param>
		/// <returns><c>true</c> if the <see cref="GaltaLorConnectionStringBuilder"/>
		/// contains an entry with the specified key; otherwise <c>false</c>.</returns>
		public override bool ContainsKey(string keyword) {
			// Answers whether a keyword is recognized, not whether it was set: every documented
			// property matches in its compact or spaced form, ignoring case, even when untouched.
			// Unlike TryGetValue, no whitespace is stripped, so "Auth  Scheme" with two spaces
			// falls through to the base lookup.
			if(_comparer.Compare(keyword, "AuthScheme") == 0 || _comparer.Compare(keyword, "Auth Scheme") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "AutoCache") == 0 || _comparer.Compare(keyword, "Auto Cache") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "CacheConnection") == 0 || _comparer.Compare(keyword, "Cache Connection") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "CacheLocation") == 0 || _comparer.Compare(keyword, "Cache Location") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "CacheMetadata") == 0 || _comparer.Compare(keyword, "Cache Metadata") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "CacheProvider") == 0 || _comparer.Compare(keyword, "Cache Provider") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "CacheTolerance") == 0 || _comparer.Compare(keyword, "Cache Tolerance") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "DefaultDomain") == 0 || _comparer.Compare(keyword, "Default Domain") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "EnableForeignKeyDetection") == 0 || _comparer.Compare(keyword, "Enable Foreign Key Detection") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "FirewallPassword") == 0 || _comparer.Compare(keyword, "Firewall Password") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "FirewallPort") == 0 || _comparer.Compare(keyword, "Firewall Port") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "FirewallServer") == 0 || _comparer.Compare(keyword, "Firewall Server") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "FirewallType") == 0 || _comparer.Compare(keyword, "Firewall Type") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "FirewallUser") == 0 || _comparer.Compare(keyword, "Firewall User") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "IncludeDualTable") == 0 || _comparer.Compare(keyword, "Include Dual Table") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "LimitKeySize") == 0 || _comparer.Compare(keyword, "Limit Key Size") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "Location") == 0 || _comparer.Compare(keyword, "Location") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "Logfile") == 0 || _comparer.Compare(keyword, "Logfile") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "LogModules") == 0 || _comparer.Compare(keyword, "Log Modules") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "MapToInt") == 0 || _comparer.Compare(keyword, "Map To Int") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "MapToLongVarchar") == 0 || _comparer.Compare(keyword, "Map To Long Varchar") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "MapToWVarchar") == 0 || _comparer.Compare(keyword, "Map To WVarchar") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "MaximumColumnSize") == 0 || _comparer.Compare(keyword, "Maximum Column Size") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "MaxLogFileCount") == 0 || _comparer.Compare(keyword, "Max Log File Count") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "MaxLogFileSize") == 0 || _comparer.Compare(keyword, "Max Log File Size") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "MaxRows") == 0 || _comparer.Compare(keyword, "Max Rows") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "Offline") == 0 || _comparer.Compare(keyword, "Offline") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "Other") == 0 || _comparer.Compare(keyword, "Other") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "Pagesize") == 0 || _comparer.Compare(keyword, "Pagesize") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "Password") == 0 || _comparer.Compare(keyword, "Password") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "ProxyAuthScheme") == 0 || _comparer.Compare(keyword, "Proxy Auth Scheme") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "ProxyAutoDetect") == 0 || _comparer.Compare(keyword, "Proxy Auto Detect") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "ProxyExceptions") == 0 || _comparer.Compare(keyword, "Proxy Exceptions") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "ProxyPassword") == 0 || _comparer.Compare(keyword, "Proxy Password") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "ProxyPort") == 0 || _comparer.Compare(keyword, "Proxy Port") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "ProxyServer") == 0 || _comparer.Compare(keyword, "Proxy Server") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "ProxySSLType") == 0 || _comparer.Compare(keyword, "Proxy SSL Type") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "ProxyUser") == 0 || _comparer.Compare(keyword, "Proxy User") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "PseudoColumns") == 0 || _comparer.Compare(keyword, "Pseudo Columns") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "Readonly") == 0 || _comparer.Compare(keyword, "Readonly") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "RTK") == 0 || _comparer.Compare(keyword, "RTK") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "SSLServerCert") == 0 || _comparer.Compare(keyword, "SSL Server Cert") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "SupportEnhancedSQL") == 0 || _comparer.Compare(keyword, "Support Enhanced SQL") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "Tables") == 0 || _comparer.Compare(keyword, "Tables") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "Timeout") == 0 || _comparer.Compare(keyword, "Timeout") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "UpperCaseIdentifiers") == 0 || _comparer.Compare(keyword, "Upper Case Identifiers") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "URL") == 0 || _comparer.Compare(keyword, "URL") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "User") == 0 || _comparer.Compare(keyword, "User") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "Verbosity") == 0 || _comparer.Compare(keyword, "Verbosity") == 0) {
					return true;
			}
			if(_comparer.Compare(keyword, "Views") == 0 || _comparer.Compare(keyword, "Views") == 0) {
					return true;
			}
			// Every other name, including those on the provider list, is answered by the base
			// dictionary. Hidden values stored by TrySetValue live in UndocumentedProperties, not
			// there.
			return base.ContainsKey (keyword);
			}

		/// <summary>
		/// Builds the exception without throwing it; the indexer's get and set accessors throw it.
		/// The keyword is passed to ErrorFactory.Format as its only argument.
		/// </summary>
		private ArgumentException InvalidKeyword(string keyword) {
			return new ArgumentException(ErrorFactory.Format("Keyword not supported: '{0}'", new object[] { keyword }));
		}
		
		/// <summary>
		/// Writes through base[key], so the display name lands in the base dictionary, and that
		/// entry is what ShouldSerialize checks. Convert.ToString uses the current culture, but
		/// this class's ConnectionString getter never reads the stored string back; it reformats
		/// the typed field with the invariant culture.
		/// </summary>
		void SetValue(string key, object value) {
			base[key] = value == null?null:Convert.ToString(value);
		}


	/// <summary>
	/// Retrieves a value corresponding to the supplied key from this <see cref="DbConnectionStringBuilder"/>.
	/// </summary>
	/// <param name="key">The key of the item to retrieve.</param>
	/// <param name="value">The value corresponding to the key.</param>
	/// <returns><c>true</c> if keyword is found within the connection string, <c>false</c> otherwise.</returns>
	/// <remarks>
	/// If <paramref name="key"/> is not found, returns <c>null</c>. 
	/// </remarks>
		public override bool TryGetValue(string key, out object value) {
			// Every whitespace run is removed and the result lowercased, so "Max Log File Count"
			// becomes "maxlogfilecount" and spaced, compact and mixed-case spellings all match the
			// same branch.
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			value = null;
			// Each branch boxes the typed property value, so callers receive a bool or int for
			// those settings rather than a string.
			if(_comparer.Compare(key, "authscheme") == 0) {
				value = AuthScheme;
				return true;
			}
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
			if(_comparer.Compare(key, "cachetolerance") == 0) {
				value = CacheTolerance;
				return true;
			}
			if(_comparer.Compare(key, "defaultdomain") == 0) {
				value = DefaultDomain;
				return true;
			}
			if(_comparer.Compare(key, "enableforeignkeydetection") == 0) {
				value = EnableForeignKeyDetection;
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
			if(_comparer.Compare(key, "includedualtable") == 0) {
				value = IncludeDualTable;
				return true;
			}
			if(_comparer.Compare(key, "limitkeysize") == 0) {
				value = LimitKeySize;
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
			if(_comparer.Compare(key, "logmodules") == 0) {
				value = LogModules;
				return true;
			}
			if(_comparer.Compare(key, "maptoint") == 0) {
				value = MapToInt;
				return true;
			}
			if(_comparer.Compare(key, "maptolongvarchar") == 0) {
				value = MapToLongVarchar;
				return true;
			}
			if(_comparer.Compare(key, "maptowvarchar") == 0) {
				value = MapToWVarchar;
				return true;
			}
			if(_comparer.Compare(key, "maximumcolumnsize") == 0) {
				value = MaximumColumnSize;
				return true;
			}
			if(_comparer.Compare(key, "maxlogfilecount") == 0) {
				value = MaxLogFileCount;
				return true;
			}
			if(_comparer.Compare(key, "maxlogfilesize") == 0) {
				value = MaxLogFileSize;
				return true;
			}
			if(_comparer.Compare(key, "maxrows") == 0) {
				value = MaxRows;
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
			if(_comparer.Compare(key, "pagesize") == 0) {
				value = Pagesize;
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
			if(_comparer.Compare(key, "proxyexceptions") == 0) {
				value = ProxyExceptions;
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
			if(_comparer.Compare(key, "pseudocolumns") == 0) {
				value = PseudoColumns;
				return true;
			}
			if(_comparer.Compare(key, "readonly") == 0) {
				value = Readonly;
				return true;
			}
			if(_comparer.Compare(key, "rtk") == 0) {
				value = RTK;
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
			if(_comparer.Compare(key, "uppercaseidentifiers") == 0) {
				value = UpperCaseIdentifiers;
				return true;
			}
			if(_comparer.Compare(key, "url") == 0) {
				value = URL;
				return true;
			}
			if(_comparer.Compare(key, "user") == 0) {
				value = User;
				return true;
			}
			if(_comparer.Compare(key, "verbosity") == 0) {
				value = Verbosity;
				return true;
			}
			if(_comparer.Compare(key, "views") == 0) {
				value = Views;
				return true;
			}
			// A name on the provider list counts as found even if it was never assigned, with
			// value null; this is why the indexer returns null instead of throwing for such names.
			if (ProviderUndocumentedPropertyList.Contains(key))
            {
				if (UndocumentedProperties.ContainsKey(key))
				{
					value = UndocumentedProperties[key];
				} else
				{
					value = null;
				}
                
                return true;
			} else if (key.StartsWith("_persist_")) {
				value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
				return true;
			}
			// Unknown names leave value null and return false, which the indexer turns into an
			// ArgumentException.
			return false;
		}

        /// <summary>
        /// A lazily created store for hidden and "_persist_" settings, keyed by normalized
        /// lowercase names. Clear sets the field to null, and this getter replaces it with an empty
        /// dictionary on next access. The default comparer is case-sensitive, so code in the
        /// assembly must use the normalized form, such as "batchsize".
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
        /// Built once per instance from GetDefaultUndocumentedPropertyList and not changed
        /// afterwards. List.Contains compares exactly, so entries must keep the lowercase,
        /// space-free form that TrySetValue and TryGetValue produce.
        /// </summary>
        private List<string> ProviderUndocumentedPropertyList
		{
			get
			{
                if (_providerUndocumentedPropertyList == null)
                    _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
                return _providerUndocumentedPropertyList;
			}
		}

		/// <summary>
		/// Returns a new list on each call, so instances never share one. An entry written with
		/// capitals or a space could never be matched, because every lookup key is normalized
		/// first.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList()
		{
			var list = new List<string>(new string[] {
				"allowloadlocalinfile",
				"allowlocalinfile",
				"allowreadonlycolumnsinupdate",
				"batchsize",
				"booleanasbit",
				"booleancolumnsize",
				"cachecommandtimeout",
				"cachedriver",
				"cacheoptions",
				"cacheschema",
				"cachestatusconnection",
				"cachestatusprovider",
				"cachetransactionsize",
				"callbackurl",
				"charset",
				"checkpromptmode",
				"class",
				"clientculture",
				"connectionlifetime",
				"connectonopen",
				"connecttimeout",
				"contentbidiformatstr",
				"convertdatetimetogmt",
				"culture",
				"database",
				"datestringformat",
				"datetimestringformat",
				"defaultcolumnsize",
				"defaultdecimalprecision",
				"defaultdecimalscale",
				"defaulttimestampscale",
				"directquerylimit",
				"disabletelemetry",
				"driver",
				"emptydatevalue",
				"enableloosecriteriaevaluation",
				"enablemultipesyncs",
				"enablepowerbicriteriamodifier",
				"encalgo",
				"enciv",
				"enckey",
				"enckeylen",
				"excludeembeddedschemas",
				"executestoredprocforschema",
				"hideconnectionstringinlog",
				"hideproperties",
				"ignoretypeerrors",
				"ignoretypes",
				"includesynonyms",
				"jar",
				"jdbcdriverclassname",
				"jdbcurl",
				"logprefix",
				"maxkeycolumnsize",
				"maxprecision",
				"maxthreads",
				"metadatabidiformatstr",
				"minimumdatetime",
				"oauthencryptkey",
				"oauthtokenleasetime",
				"odadriverclass",
				"odajndiname",
				"odapassword",
				"odapropertyconfigid",
				"odaurl",
				"odauser",
				"oemkey",
				"poolidletimeout",
				"poolmaxsize",
				"poolminsize",
				"poolwaittime",
				"preferreddateformats",
				"preloaddatalocation",
				"prompt",
				"providerpermissions",
				"pwd",
				"querycache",
				"remarksreporting",
				"replaceinvaliddateswithnull",
				"replaceinvalidtypeswithnull",
				"replicateignoredeletederrors",
				"replicateinterval",
				"replicatestartdate",
				"returncatalog",
				"returnschema",
				"returnviewsastables",
				"schemacacheduration",
				"selectmethod",
				"setbigstringtryclob",
				"sslcert",
				"supportaccesslinkedmode",
				"supportscatalogsintabledefinitions",
				"supportsschemasintabledefinitions",
				"throwskeynotfound",
				"timestringformat",
				"transactionasbatch",
				"uid",
				"usecacheinaccesslinkedmode",
				"useconnectionpooling",
				"useinternalsecurityapi",
				"userdefinedviews",
				"username",
				"userviewsschemaname",
				"validatestoredprocedureparameters"
			});

			return list;
		}

		/// <summary>
		/// Normalizes the keyword exactly as TryGetValue does, then assigns through the public
		/// property so SetValue also marks the key in the base dictionary. Conversions use Convert:
		/// a null value becomes "" for strings, false for bools and 0 for ints. Convert.ToBoolean
		/// accepts only "true"/"false" text, and Convert.ToInt32 throws FormatException or
		/// OverflowException on bad text; these exceptions propagate to the caller.
		/// </summary>
		bool TrySetValue(string key, object value) {
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			if(_comparer.Compare(key, "authscheme") == 0) {
				AuthScheme = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "autocache") == 0) {
				AutoCache = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "cacheconnection") == 0) {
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
			if(_comparer.Compare(key, "cachetolerance") == 0) {
				// For example, "600" and 600 both give 600, "10.5" throws FormatException, and a
				// double 10.5 is rounded to 10.
				CacheTolerance = Convert.ToInt32(value);
				return true;
			}
			if(_comparer.Compare(key, "defaultdomain") == 0) {
				DefaultDomain = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "enableforeignkeydetection") == 0) {
				EnableForeignKeyDetection = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "firewallpassword") == 0) {
				FirewallPassword = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "firewallport") == 0) {
				FirewallPort = Convert.ToInt32(value);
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
			if(_comparer.Compare(key, "includedualtable") == 0) {
				IncludeDualTable = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "limitkeysize") == 0) {
				LimitKeySize = Convert.ToInt32(value);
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
			if(_comparer.Compare(key, "logmodules") == 0) {
				LogModules = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "maptoint") == 0) {
				MapToInt = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "maptolongvarchar") == 0) {
				MapToLongVarchar = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "maptowvarchar") == 0) {
				MapToWVarchar = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "maximumcolumnsize") == 0) {
				MaximumColumnSize = Convert.ToInt32(value);
				return true;
			}
			if(_comparer.Compare(key, "maxlogfilecount") == 0) {
				MaxLogFileCount = Convert.ToInt32(value);
				return true;
			}
			if(_comparer.Compare(key, "maxlogfilesize") == 0) {
				MaxLogFileSize = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "maxrows") == 0) {
				MaxRows = Convert.ToInt32(value);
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
			if(_comparer.Compare(key, "pagesize") == 0) {
				Pagesize = Convert.ToInt32(value);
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
			if(_comparer.Compare(key, "proxyexceptions") == 0) {
				ProxyExceptions = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "proxypassword") == 0) {
				ProxyPassword = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "proxyport") == 0) {
				ProxyPort = Convert.ToInt32(value);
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
			if(_comparer.Compare(key, "pseudocolumns") == 0) {
				PseudoColumns = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "readonly") == 0) {
				Readonly = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "rtk") == 0) {
				RTK = Convert.ToString(value);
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
				Timeout = Convert.ToInt32(value);
				return true;
			}
			if(_comparer.Compare(key, "uppercaseidentifiers") == 0) {
				UpperCaseIdentifiers = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "url") == 0) {
				URL = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "user") == 0) {
				User = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "verbosity") == 0) {
				Verbosity = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "views") == 0) {
				Views = Convert.ToString(value);
				return true;
			}
			// Hidden names and "_persist_" keys bypass the typed properties, so nothing reaches
			// the base dictionary for them. The value is kept as a string, added on first use and
			// overwritten afterwards.
			if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
			{
				if (UndocumentedProperties.ContainsKey(key))
				{
					UndocumentedProperties[key] = Convert.ToString(value);
				}
				else
				{
					UndocumentedProperties.Add(key, Convert.ToString(value));
				}

				return true;
			}
			// Returning false lets the indexer throw its ArgumentException.
			return false;
		}

		/// <summary>
		/// Null until first use and again after Clear; it is reached only through
		/// UndocumentedProperties.
		/// </summary>
		Dictionary<string, string> _undocumentedProperties;
		/// <summary>
		/// Filled on first access to ProviderUndocumentedPropertyList and kept across Clear.
		/// </summary>
		List<string> _providerUndocumentedPropertyList;
		/// <summary>
		/// The cache behind Keys; it is built lazily and kept across Clear.
		/// </summary>
		System.Collections.ObjectModel.ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// A case-insensitive ordinal comparison, used by every keyword test in Remove,
		/// ContainsKey, TryGetValue and TrySetValue.
		/// </summary>
		IComparer _comparer = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// Static and shared by all instances. It matches each run of whitespace, including tabs
        /// and line breaks, which TryGetValue, TrySetValue and Remove delete from keywords.
        /// </summary>
        static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\s+");
	}
}
