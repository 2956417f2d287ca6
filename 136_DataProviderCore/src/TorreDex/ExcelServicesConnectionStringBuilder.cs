/*
 * Builds and parses connection strings for an Excel Services data provider by keeping each known
 * setting in two places: a typed field and a string entry in the DbConnectionStringBuilder
 * dictionary. Keyword access through the indexer goes to TryGetValue and TrySetValue, which strip
 * whitespace, compare case-insensitively and route to the typed properties. Each property setter
 * writes its field and then calls SetValue. Clear and Remove restore the field defaults. A list of
 * extra lower-case names, built once from a fixed set plus provider settings, lets other keys be
 * kept in a side dictionary apart from the base dictionary. The constructor runs Clear before
 * assigning ConnectionString, because the default string is built from the Offline field.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
namespace TorreDex
{
	/// <summary>
	/// The class-level TypeConverter attaches ExcelServicesConnectionStringBuilderPropertySorter to
	/// the whole builder, and DefaultProperty marks URL as the property a property grid selects
	/// first.
	/// </summary>
	[TypeConverter(typeof(TorreDex.ExcelServicesConnectionStringBuilderPropertySorter))]
	[DefaultProperty("URL")]
    public class ExcelServicesConnectionStringBuilder : DbConnectionStringBuilder
    {
		/// <summary>
		/// Each setting is held twice: in a typed field here and as a string in the base dictionary
		/// under its spaced display name. Every property setter writes both. Clear and Remove reset
		/// the fields, so a new setting must be added to the field list, TryGetValue,
		/// TrySetValue, Clear, Keys and Remove.
		/// </summary>
		string _AuthScheme;
		/// <summary>
		/// Bool settings such as this one reach the base dictionary through SetValue as "True" or
		/// "False". When parsed from a connection string they are turned back into bool by
		/// Convert.ToBoolean in TrySetValue.
		/// </summary>
		bool _AutoCache;
		string _CacheConnection;
		string _CacheLocation;
		bool _CacheMetadata;
		string _File;
		string _FirewallPassword;
		string _FirewallPort;
		string _FirewallServer;
		string _FirewallType;
		string _FirewallUser;
		string _Folder;
		bool _IncludeDualTable;
		string _Library;
		string _LimitKeySize;
		string _Location;
		string _Logfile;
		bool _MapToInt;
		string _MapToLongVarchar;
		bool _MapToWVarchar;
		string _MaximumColumnSize;
		string _MaxLogFileSize;
		bool _Offline;
		string _Other;
		string _Password;
		string _ProxyAuthScheme;
		bool _ProxyAutoDetect;
		string _ProxyPassword;
		string _ProxyPort;
		string _ProxyServer;
		string _ProxySSLType;
		string _ProxyUser;
		string _PseudoColumns;
		string _QueryCache;
		bool _Readonly;
		string _RTK;
		string _SharePointEdition;
		string _SSLCert;
		string _Tables;
		string _Timeout;
		bool _UpperCaseIdentifiers;
		string _URL;
		string _User;
		string _Verbosity;

		/// <summary>
		/// Resolves a keyword to the current typed value of a named setting. The result comes from
		/// the backing property, not from the string in the base dictionary, so a bool setting
		/// comes back as a boxed bool. Keys are matched after whitespace is removed,
		/// case-insensitively through _comparer, so "Auth Scheme", "authscheme" and "AUTH  SCHEME"
		/// all land on AuthScheme. Keys held only in UndocumentedProperties are not looked up here.
		/// </summary>
		public override bool TryGetValue(string key, out Object value) 
		{
			// Removing all whitespace lets both the spaced display names used in the base
			// dictionary and run-together names reach the same branch. For example, "Proxy SSL
			// Type" becomes "ProxySSLType" and matches "proxyssltype".
			key = Regex.Replace(key, @"\s+", string.Empty);
			// Callers see null and a false result for any keyword not in the list below.
			value = null;
			if (_comparer.Compare(key, "authscheme") == 0)
            {
				// For a string setting this is the field itself, which can be null where the base
				// dictionary holds an empty string (see SetValue).
				value = this.AuthScheme;
				return true;
			}
			if (_comparer.Compare(key, "autocache") == 0)
            {
				value = this.AutoCache;
				return true;
			}
			if (_comparer.Compare(key, "cacheconnection") == 0)
            {
				value = this.CacheConnection;
				return true;
			}
			if (_comparer.Compare(key, "cachelocation") == 0)
            {
				value = this.CacheLocation;
				return true;
			}
			if (_comparer.Compare(key, "cachemetadata") == 0)
            {
				value = this.CacheMetadata;
				return true;
			}
			if (_comparer.Compare(key, "file") == 0)
            {
				value = this.File;
				return true;
			}
			if (_comparer.Compare(key, "firewallpassword") == 0)
            {
				value = this.FirewallPassword;
				return true;
			}
			if (_comparer.Compare(key, "firewallport") == 0)
            {
				value = this.FirewallPort;
				return true;
			}
			if (_comparer.Compare(key, "firewallserver") == 0)
            {
				value = this.FirewallServer;
				return true;
			}
			if (_comparer.Compare(key, "firewalltype") == 0)
            {
				value = this.FirewallType;
				return true;
			}
			if (_comparer.Compare(key, "firewalluser") == 0)
            {
				value = this.FirewallUser;
				return true;
			}
			if (_comparer.Compare(key, "folder") == 0)
            {
				value = this.Folder;
				return true;
			}
			if (_comparer.Compare(key, "includedualtable") == 0)
            {
				value = this.IncludeDualTable;
				return true;
			}
			if (_comparer.Compare(key, "library") == 0)
            {
				value = this.Library;
				return true;
			}
			if (_comparer.Compare(key, "limitkeysize") == 0)
            {
				value = this.LimitKeySize;
				return true;
			}
			if (_comparer.Compare(key, "location") == 0)
            {
				value = this.Location;
				return true;
			}
			if (_comparer.Compare(key, "logfile") == 0)
            {
				value = this.Logfile;
				return true;
			}
			if (_comparer.Compare(key, "maptoint") == 0)
            {
				value = this.MapToInt;
				return true;
			}
			if (_comparer.Compare(key, "maptolongvarchar") == 0)
            {
				value = this.MapToLongVarchar;
				return true;
			}
			if (_comparer.Compare(key, "maptowvarchar") == 0)
            {
				value = this.MapToWVarchar;
				return true;
			}
			if (_comparer.Compare(key, "maximumcolumnsize") == 0)
            {
				value = this.MaximumColumnSize;
				return true;
			}
			if (_comparer.Compare(key, "maxlogfilesize") == 0)
            {
				value = this.MaxLogFileSize;
				return true;
			}
			if (_comparer.Compare(key, "offline") == 0)
            {
				value = this.Offline;
				return true;
			}
			if (_comparer.Compare(key, "other") == 0)
            {
				value = this.Other;
				return true;
			}
			if (_comparer.Compare(key, "password") == 0)
            {
				value = this.Password;
				return true;
			}
			if (_comparer.Compare(key, "proxyauthscheme") == 0)
            {
				value = this.ProxyAuthScheme;
				return true;
			}
			if (_comparer.Compare(key, "proxyautodetect") == 0)
            {
				value = this.ProxyAutoDetect;
				return true;
			}
			if (_comparer.Compare(key, "proxypassword") == 0)
            {
				value = this.ProxyPassword;
				return true;
			}
			if (_comparer.Compare(key, "proxyport") == 0)
            {
				value = this.ProxyPort;
				return true;
			}
			if (_comparer.Compare(key, "proxyserver") == 0)
            {
				value = this.ProxyServer;
				return true;
			}
			if (_comparer.Compare(key, "proxyssltype") == 0)
            {
				value = this.ProxySSLType;
				return true;
			}
			if (_comparer.Compare(key, "proxyuser") == 0)
            {
				value = this.ProxyUser;
				return true;
			}
			if (_comparer.Compare(key, "pseudocolumns") == 0)
            {
				value = this.PseudoColumns;
				return true;
			}
			if (_comparer.Compare(key, "querycache") == 0)
            {
				value = this.QueryCache;
				return true;
			}
			if (_comparer.Compare(key, "readonly") == 0)
            {
				value = this.Readonly;
				return true;
			}
			if (_comparer.Compare(key, "rtk") == 0)
            {
				value = this.RTK;
				return true;
			}
			if (_comparer.Compare(key, "sharepointedition") == 0)
            {
				value = this.SharePointEdition;
				return true;
			}
			if (_comparer.Compare(key, "sslcert") == 0)
            {
				value = this.SSLCert;
				return true;
			}
			if (_comparer.Compare(key, "tables") == 0)
            {
				value = this.Tables;
				return true;
			}
			if (_comparer.Compare(key, "timeout") == 0)
            {
				value = this.Timeout;
				return true;
			}
			if (_comparer.Compare(key, "uppercaseidentifiers") == 0)
            {
				value = this.UpperCaseIdentifiers;
				return true;
			}
			if (_comparer.Compare(key, "url") == 0)
            {
				value = this.URL;
				return true;
			}
			if (_comparer.Compare(key, "user") == 0)
            {
				value = this.User;
				return true;
			}
			if (_comparer.Compare(key, "verbosity") == 0)
            {
				value = this.Verbosity;
				return true;
			}
			// Reached both for unknown keys and for names stored in UndocumentedProperties, so the
			// indexer getter throws for both.
			return false;
    	}

        /// <summary>
        /// Delegates with a null string, which the ConnectionString setter replaces with the
        /// default text. A new builder therefore starts with a single entry, "Offline=False".
        /// </summary>
        public ExcelServicesConnectionStringBuilder() : this(null) { }

        /// <summary>
        /// Filled on the first read of Keys and kept for the builder's lifetime; Clear does not
        /// reset it.
        /// </summary>
        private ReadOnlyCollection<string> _validKeyWords = null;
        /// <summary>
        /// Ordinal, case-insensitive comparison shared by TryGetValue, TrySetValue and Remove, so
        /// "URL" and "url" are the same keyword.
        /// </summary>
        private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Initializes a new instance of the ExcelServicesConnectionStringBuilder class.
        /// </summary>
        /// <param name="connString">The basis for the object's internal connection string.</param>
        public ExcelServicesConnectionStringBuilder(string connString)
        {
			// Clear runs first so that every field holds its default before ConnectionString is
			// assigned. GetDefaultConnectionString reads Offline when connString is null or empty,
			// so the field must already hold a value.
			Clear();
            // Goes through this class's own ConnectionString rather than the base member, so the
            // null and empty handling below applies.
            ConnectionString = connString;
        }

		/// <summary>
		/// Declared without override, this property hides the base ConnectionString. Code holding
		/// the builder as a DbConnectionStringBuilder calls the base member directly and skips the
		/// empty-string substitution below.
		/// </summary>
		public string ConnectionString
        {
            get
            {
				// The base class renders this text from its dictionary, so only settings written
				// through SetValue appear. Fields left at their Clear defaults and entries in
				// UndocumentedProperties are not included.
				return base.ConnectionString;
            }

			set
			{
				// A null or empty string does not leave the builder empty; it is replaced with the
				// default text.
				if (string.IsNullOrEmpty(value))
				{
					// The default is built from the current Offline field before the base setter
					// clears anything. So with Offline true, assigning "" yields "Offline=True",
					// and every other setting returns to its default.
					base.ConnectionString = this.GetDefaultConnectionString();
					return;
				}

				// The base setter parses the text, calls the overridden Clear, and assigns each
				// pair through the overridden indexer, so every keyword reaches TrySetValue and
				// its property setter. An unknown keyword throws ArgumentException from the
				// indexer. A bool setting given text other than true or false throws
				// FormatException from Convert.ToBoolean.
				base.ConnectionString = value;
			}
        }

		/// <summary>
		/// Formats Offline with bool.ToString, giving "Offline=False" or "Offline=True". Because it
		/// is public and reads the field at call time, its result follows the current Offline
		/// value.
		/// </summary>
		public string GetDefaultConnectionString()
        {
			return String.Format("Offline={0}", this.Offline);
		}

		/// <summary>
		/// Auth Scheme shows the pattern the settings follow: the DisplayName here is also the key
		/// SetValue writes, and Clear and Remove reset the field to the DefaultValue given here.
		/// The CandidateValue list sits alongside ExcelServicesConnectionStringBuilderConverter.
		/// RefreshProperties.All asks a property grid to requery every property after a change.
		/// </summary>
		[TypeConverter(typeof(TorreDex.ExcelServicesConnectionStringBuilderConverter))]
		[CandidateValue("NTLM,BASIC,DIGEST,FORMS,NONE,NEGOTIATE,KERBEROSDELEGATION")]
		[Category("Authentication")]
		[Description("The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, FORMS, NONE, NEGOTIATE, and KERBEROSDELEGATION.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Auth Scheme")]
		[DefaultValue("NTLM")]
		public string AuthScheme
		{
			get 
			{
				return _AuthScheme;
			}
			set 
			{
				// The field is set before the dictionary, so TryGetValue and the ConnectionString
				// text agree once the setter returns. No value is checked against the candidate
				// list here, so "ntlm" or any other text is stored as given.
				_AuthScheme = value;
				// The dictionary key is the spaced display name, which is also the form Remove
				// expects.
				SetValue("Auth Scheme", value);
			}
		}
		
		/// <summary>
		/// Bool settings default to false in Clear and Remove, except MapToWVarchar and
		/// ProxyAutoDetect, which default to true.
		/// </summary>
		[DisplayName("Auto Cache")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The AutoCache property controls automatic caching of data.")]
		[DefaultValue(false)]
		public bool AutoCache
		{
			get 
			{
				return _AutoCache;
			}
			set 
			{
				_AutoCache = value;
				// Stored as "True" or "False". Assigning false still writes an entry, so the key
				// then appears in ConnectionString even though false is the default.
				SetValue("Auto Cache", value);
			}
		}
		
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The connection string for the cache database.")]
		[DisplayName("Cache Connection")]
		[Category("Caching")]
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
		
		[DefaultValue("")]
		[Description("Specifies the path to the cache when caching to a file.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DisplayName("Cache Location")]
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
		[Category("Caching")]
		[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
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
		
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Connection")]
		[Description("The name of the Excel file to which to connect.")]
		[DisplayName("File")]
		[DefaultValue("")]
		public string File
		{
			get 
			{
				return _File;
			}
			set 
			{
				_File = value;
				SetValue("File", value);
			}
		}
		
		/// <summary>
		/// PasswordPropertyText masks the value in a property grid only. The stored string itself
		/// is unchanged and appears in ConnectionString like any other setting.
		/// </summary>
		[Description("A password, if authentication is required to connect through a firewall.")]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		[Category("Firewall")]
		[DisplayName("Firewall Password")]
		[RefreshProperties(RefreshProperties.All)]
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
		/// Port numbers are held as text and not parsed, so "8080" and any other string are
		/// accepted here and passed on unchanged.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		[DefaultValue("")]
		[Category("Firewall")]
		[DisplayName("Firewall Port")]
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
		
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Firewall Server")]
		[Category("Firewall")]
		[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		[DefaultValue("")]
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
		/// Clear and Remove reset this to "NONE", the same text as its DefaultValue.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Firewall Type")]
		[Category("Firewall")]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[TypeConverter(typeof(TorreDex.ExcelServicesConnectionStringBuilderConverter))]
		[DefaultValue("NONE")]
		[Description("The type of firewall to connect through.")]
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
		
		[DefaultValue("")]
		[Description("The user name to authenticate with the firewall.")]
		[Category("Firewall")]
		[DisplayName("Firewall User")]
		[RefreshProperties(RefreshProperties.All)]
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
		
		[DisplayName("Folder")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The folder containing the File .")]
		[Category("Connection")]
		[DefaultValue("")]
		public string Folder
		{
			get 
			{
				return _Folder;
			}
			set 
			{
				_Folder = value;
				SetValue("Folder", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[Category("")]
		[DisplayName("Include Dual Table")]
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
		
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Library")]
		[DefaultValue("")]
		[Category("Connection")]
		[Description("The Document Library to which to connect.")]
		public string Library
		{
			get 
			{
				return _Library;
			}
			set 
			{
				_Library = value;
				SetValue("Library", value);
			}
		}
		
		/// <summary>
		/// Numeric settings such as this one are strings. Clear and Remove restore the text "255",
		/// and TrySetValue passes incoming values through Convert.ToString, so an int 300 is stored
		/// as "300".
		/// </summary>
		[Description("The maximum length of a primary key column.")]
		[DefaultValue("255")]
		[Category("")]
		[DisplayName("Limit Key Size")]
		[RefreshProperties(RefreshProperties.All)]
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
		/// The Editor attribute attaches FolderSelector as the designer's editor for this path; the
		/// value itself stays a plain string.
		/// </summary>
		[DefaultValue("")]
		[Category("Schema")]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[DisplayName("Location")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(TorreDex.FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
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
		
		/// <summary>
		/// FileSelector is attached as the designer's editor for this path in the same way as
		/// Location.
		/// </summary>
		[DefaultValue("")]
		[Category("Logging")]
		[Editor(typeof(TorreDex.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Logfile")]
		[Description("A path to the log file.")]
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
		
        [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[DisplayName("Map To Int")]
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
        /// Defaults to the text "-1" in both Clear and Remove, matching its DefaultValue.
        /// </summary>
        [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[Category("")]
		[DisplayName("Map To Long Varchar")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("-1")]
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
		/// One of two bool settings whose default is true, so Clear and Remove set it back to true
		/// rather than false.
		/// </summary>
		[DefaultValue(true)]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		[Category("")]
		[DisplayName("Map To WVarchar")]
		[RefreshProperties(RefreshProperties.All)]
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
		[Description("The maximum column size.")]
		[DefaultValue("16000")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Maximum Column Size")]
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
		
		[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[DefaultValue("")]
		[Category("Logging")]
		[DisplayName("Max Log File Size")]
		[RefreshProperties(RefreshProperties.All)]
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
		/// Besides being an ordinary setting, Offline feeds GetDefaultConnectionString. It is
		/// therefore the only setting kept when ConnectionString is assigned null or empty.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Offline")]
		[DefaultValue(false)]
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[Category("Caching")]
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
		
		[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DisplayName("Other")]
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
		
		[Description("The password of the SharePoint Online account used to authenticate to the SharePoint Online server.")]
		[Category("Authentication")]
		[DisplayName("Password")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[PasswordPropertyText(true)]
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
		
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(TorreDex.ExcelServicesConnectionStringBuilderConverter))]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[DisplayName("Proxy Auth Scheme")]
		[Description("The proxy server authorization scheme (default: BASIC).")]
		[DefaultValue("")]
		[Category("Proxy")]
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
		/// Like MapToWVarchar, this bool defaults to true in Clear and Remove.
		/// </summary>
		[Category("Proxy")]
		[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[DisplayName("Proxy Auto Detect")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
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
		
		[Description("A password, if authenticating with a proxy server.")]
		[DisplayName("Proxy Password")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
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
		
		[DisplayName("Proxy Port")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("")]
		[Description("The TCP port for the proxy ProxyServer (default: 80).")]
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
		
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DisplayName("Proxy Server")]
		[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		[DefaultValue("")]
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
		
		[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[Category("Proxy")]
		[DisplayName("Proxy SSL Type")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(TorreDex.ExcelServicesConnectionStringBuilderConverter))]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[DefaultValue("")]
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
		
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("A user name, if authentication is to be used for the proxy.")]
		[DisplayName("Proxy User")]
		[Category("Proxy")]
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
		
		[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		[Category("")]
		[DisplayName("Pseudo Columns")]
		[RefreshProperties(RefreshProperties.All)]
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
		
		[DisplayName("Query Cache")]
		[Category("Caching")]
		[DefaultValue("")]
		[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		[RefreshProperties(RefreshProperties.All)]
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
		
		[DefaultValue(false)]
		[DisplayName("Readonly")]
		[Category("")]
		[Description("You can use this property to enforce read-only access to Excel Services from the provider.")]
		[RefreshProperties(RefreshProperties.All)]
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
		
		[Category("")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The runtime key used for licensing.")]
		[DisplayName("RTK")]
		public string RTK
		{
			get 
			{
				return _RTK;
			}
			set 
			{
				_RTK = value;
				SetValue("RTK", value);
			}
		}
		
		/// <summary>
		/// Candidate values here contain spaces. TrySetValue strips whitespace only from the
		/// keyword, never from the value, so "SharePoint OnPremise" is stored intact under "Share
		/// Point Edition".
		/// </summary>
		[DefaultValue("SharePoint Online")]
		[CandidateValue("SharePoint Online,SharePoint OnPremise")]
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(TorreDex.ExcelServicesConnectionStringBuilderConverter))]
		[DisplayName("Share Point Edition")]
		[Category("Authentication")]
		[Description("The edition of SharePoint being used. Set either SharePoint Online or SharePoint On-Premise.")]
		public string SharePointEdition
		{
			get 
			{
				return _SharePointEdition;
			}
			set 
			{
				_SharePointEdition = value;
				SetValue("Share Point Edition", value);
			}
		}
		
		/// <summary>
		/// MultilineStringEditor lets a designer edit a value spanning several lines.
		/// </summary>
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("SSL Cert")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("")]
		[Description("The certificate to be accepted from the server when connecting using SSL.")]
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
		
		[RefreshProperties(RefreshProperties.All)]
		[Category("Schema")]
		[DefaultValue("")]
		[DisplayName("Tables")]
		[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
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
		/// Held as the text "60" by default, the same value Clear and Remove restore.
		/// </summary>
		[DisplayName("Timeout")]
		[DefaultValue("60")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		[Category("")]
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
		
		[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[DefaultValue(false)]
		[Category("")]
		[DisplayName("Upper Case Identifiers")]
		[RefreshProperties(RefreshProperties.All)]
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
		
		/// <summary>
		/// URL is also the class's DefaultProperty, so a property grid selects it first.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[MyBrowsable]
		[Description("URL to the Organization root or the SharePoint online services file. For example, https://yourorg.sharepoint.example.")]
		[Category("Authentication")]
		[DisplayName("URL")]
		public string URL
		{
			get 
			{
				return _URL;
			}
			set 
			{
				_URL = value;
				SetValue("URL", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("User")]
		[DefaultValue("")]
		[Description("The username of the SharePoint Online account used to authenticate to the server.")]
		[Category("Authentication")]
		[MyBrowsable]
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
		
		/// <summary>
		/// The default level is the text "1", restored by both Clear and Remove.
		/// </summary>
		[DefaultValue("1")]
		[Category("Logging")]
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[DisplayName("Verbosity")]
		[RefreshProperties(RefreshProperties.All)]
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
        /// Routes all keyword access through TryGetValue and TrySetValue instead of the base
        /// dictionary, so every write goes through a typed property. For example, this["Auto
        /// Cache"] = "true" runs Convert.ToBoolean, sets _AutoCache and stores "True" under "Auto
        /// Cache", while this["Nope"] throws ArgumentException.
        /// </summary>
        public override object this[string keyword]
        {
            get
			{
				Object value = null;
				if (this.TryGetValue(keyword, out value))
					return value;
				// InvalidKeyword only builds the exception; it is thrown here. A name that the
				// setter accepted as undocumented still ends up here on read.
				throw InvalidKeyword (keyword);
			}

            set
            {
                // A false result means the keyword is neither a named setting nor a name in
                // ProviderUndocumentedPropertyList.
                if (!this.TrySetValue(keyword, value))
                {
                    throw InvalidKeyword(keyword);
                }
            }
        }
		
		/// <summary>
		/// Resets every field to its default and drops all undocumented properties. Entries in the
		/// base dictionary are removed too.
		/// </summary>
		public override void Clear() 
		{
			// base.Clear empties the dictionary first. The fields are then reset without calling
			// SetValue, so after Clear the connection string is empty while the properties report
			// their defaults.
			base.Clear();
			// Each value below matches the DefaultValue attribute of its property, and Remove uses
			// the same values. A changed default must be updated in all three places.
			_AuthScheme = "NTLM";
			_AutoCache = false;
			_CacheConnection = "";
			_CacheLocation = "";
			_CacheMetadata = false;
			_File = "";
			_FirewallPassword = "";
			_FirewallPort = "";
			_FirewallServer = "";
			_FirewallType = "NONE";
			_FirewallUser = "";
			_Folder = "";
			_IncludeDualTable = false;
			_Library = "";
			_LimitKeySize = "255";
			_Location = "";
			_Logfile = "";
			_MapToInt = false;
			_MapToLongVarchar = "-1";
			_MapToWVarchar = true;
			_MaximumColumnSize = "16000";
			_MaxLogFileSize = "";
			_Offline = false;
			_Other = "";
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
			_RTK = "";
			_SharePointEdition = "SharePoint Online";
			_SSLCert = "";
			_Tables = "";
			_Timeout = "60";
			_UpperCaseIdentifiers = false;
			_URL = "";
			_User = "";
			_Verbosity = "1";
			// The next read of UndocumentedProperties then creates a fresh empty dictionary. The
			// cached ProviderUndocumentedPropertyList is left as built.
			_undocumentedProperties = null;
		} 
		
		/// <summary>
		/// Returns the fixed list of display names for every named setting, whether or not each one
		/// is set, rather than the keys present in the base dictionary. Undocumented names are
		/// never listed.
		/// </summary>
		public override ICollection Keys
		{
			get
			{
                // Built once and cached. The names must match the DisplayName and SetValue keys so
                // that Keys, the property setters and Remove all use the same spelling.
                if (_validKeyWords == null)
                {
                    List<string> paramlist = new List<string>();
                    paramlist.Add("Auth Scheme");
                    paramlist.Add("Auto Cache");
                    paramlist.Add("Cache Connection");
                    paramlist.Add("Cache Location");
                    paramlist.Add("Cache Metadata");
                    paramlist.Add("File");
                    paramlist.Add("Firewall Password");
                    paramlist.Add("Firewall Port");
                    paramlist.Add("Firewall Server");
                    paramlist.Add("Firewall Type");
                    paramlist.Add("Firewall User");
                    paramlist.Add("Folder");
                    paramlist.Add("Include Dual Table");
                    paramlist.Add("Library");
                    paramlist.Add("Limit Key Size");
                    paramlist.Add("Location");
                    paramlist.Add("Logfile");
                    paramlist.Add("Map To Int");
                    paramlist.Add("Map To Long Varchar");
                    paramlist.Add("Map To WVarchar");
                    paramlist.Add("Maximum Column Size");
                    paramlist.Add("Max Log File Size");
                    paramlist.Add("Offline");
                    paramlist.Add("Other");
                    paramlist.Add("Password");
                    paramlist.Add("Proxy Auth Scheme");
                    paramlist.Add("Proxy Auto Detect");
                    paramlist.Add("Proxy Password");
                    paramlist.Add("Proxy Port");
                    paramlist.Add("Proxy Server");
                    paramlist.Add("Proxy SSL Type");
                    paramlist.Add("Proxy User");
                    paramlist.Add("Pseudo Columns");
                    paramlist.Add("Query Cache");
                    paramlist.Add("Readonly");
                    paramlist.Add("RTK");
                    paramlist.Add("Share Point Edition");
                    paramlist.Add("SSL Cert");
                    paramlist.Add("Tables");
                    paramlist.Add("Timeout");
                    paramlist.Add("Upper Case Identifiers");
                    paramlist.Add("URL");
                    paramlist.Add("User");
                    paramlist.Add("Verbosity");
                    // ReadOnlyCollection keeps callers from changing the cached list that later
                    // reads of Keys share.
                    _validKeyWords = new ReadOnlyCollection<string>(paramlist.ToArray());
                }

                return _validKeyWords;
            }
        } 

        /// <summary>
        /// Unlike TryGetValue and TrySetValue, Remove does not strip whitespace. It needs the
        /// spaced display name, compared case-insensitively, so Remove("auth scheme") succeeds
        /// while Remove("AuthScheme") returns false. On success the field returns to the same
        /// default that Clear uses.
        /// </summary>
        public override bool Remove(string keyword)
        {
            // Because of the &&, a matching keyword that is absent from the base dictionary makes
            // base.Remove return false. The chain then finds no other match, and the method
            // returns false with the field untouched.
            if (0 == _comparer.Compare(keyword, "Auth Scheme") && base.Remove(keyword))
            {
                // The field is reset only after the dictionary entry is gone, so field and
                // dictionary stay in step.
                _AuthScheme = "NTLM";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Auto Cache") && base.Remove(keyword))
            {
                _AutoCache = false;
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Cache Connection") && base.Remove(keyword))
            {
                _CacheConnection = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Cache Location") && base.Remove(keyword))
            {
                _CacheLocation = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Cache Metadata") && base.Remove(keyword))
            {
                _CacheMetadata = false;
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "File") && base.Remove(keyword))
            {
                _File = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Firewall Password") && base.Remove(keyword))
            {
                _FirewallPassword = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Firewall Port") && base.Remove(keyword))
            {
                _FirewallPort = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Firewall Server") && base.Remove(keyword))
            {
                _FirewallServer = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Firewall Type") && base.Remove(keyword))
            {
                _FirewallType = "NONE";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Firewall User") && base.Remove(keyword))
            {
                _FirewallUser = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Folder") && base.Remove(keyword))
            {
                _Folder = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Include Dual Table") && base.Remove(keyword))
            {
                _IncludeDualTable = false;
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Library") && base.Remove(keyword))
            {
                _Library = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Limit Key Size") && base.Remove(keyword))
            {
                _LimitKeySize = "255";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Location") && base.Remove(keyword))
            {
                _Location = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Logfile") && base.Remove(keyword))
            {
                _Logfile = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Map To Int") && base.Remove(keyword))
            {
                _MapToInt = false;
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Map To Long Varchar") && base.Remove(keyword))
            {
                _MapToLongVarchar = "-1";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Map To WVarchar") && base.Remove(keyword))
            {
                _MapToWVarchar = true;
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Maximum Column Size") && base.Remove(keyword))
            {
                _MaximumColumnSize = "16000";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Max Log File Size") && base.Remove(keyword))
            {
                _MaxLogFileSize = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Offline") && base.Remove(keyword))
            {
                _Offline = false;
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Other") && base.Remove(keyword))
            {
                _Other = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Password") && base.Remove(keyword))
            {
                _Password = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Proxy Auth Scheme") && base.Remove(keyword))
            {
                _ProxyAuthScheme = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Proxy Auto Detect") && base.Remove(keyword))
            {
                _ProxyAutoDetect = true;
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Proxy Password") && base.Remove(keyword))
            {
                _ProxyPassword = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Proxy Port") && base.Remove(keyword))
            {
                _ProxyPort = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Proxy Server") && base.Remove(keyword))
            {
                _ProxyServer = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Proxy SSL Type") && base.Remove(keyword))
            {
                _ProxySSLType = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Proxy User") && base.Remove(keyword))
            {
                _ProxyUser = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Pseudo Columns") && base.Remove(keyword))
            {
                _PseudoColumns = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Query Cache") && base.Remove(keyword))
            {
                _QueryCache = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Readonly") && base.Remove(keyword))
            {
                _Readonly = false;
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "RTK") && base.Remove(keyword))
            {
                _RTK = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Share Point Edition") && base.Remove(keyword))
            {
                _SharePointEdition = "SharePoint Online";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "SSL Cert") && base.Remove(keyword))
            {
                _SSLCert = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Tables") && base.Remove(keyword))
            {
                _Tables = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Timeout") && base.Remove(keyword))
            {
                _Timeout = "60";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Upper Case Identifiers") && base.Remove(keyword))
            {
                _UpperCaseIdentifiers = false;
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "URL") && base.Remove(keyword))
            {
                _URL = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "User") && base.Remove(keyword))
            {
                _User = "";
                return true;
            }
            else if (0 == _comparer.Compare(keyword, "Verbosity") && base.Remove(keyword))
            {
                _Verbosity = "1";
                return true;
            }
            else
            {
                // Entries in UndocumentedProperties are not removed here; only Clear drops them.
                return false;
            }
        } 

        /// <summary>
        /// Returns the exception rather than throwing it, so callers write throw
        /// InvalidKeyword(keyword). The message comes from ExcelServicesMessages.Format, with the
        /// keyword as its only argument.
        /// </summary>
        private Exception InvalidKeyword(string keyword)
        {
            return new ArgumentException( ExcelServicesMessages.Format("Keyword not supported: '{0}'", new object[] { keyword }));
        }

        /// <summary>
        /// The single path from the property setters into the base dictionary; every value, bool or
        /// string, is stored as text.
        /// </summary>
        private void SetValue(string key, object value)
        {
            // Convert.ToString turns true into "True" and a null object into an empty string. So a
            // string setting assigned null stores "" here while its field stays null.
            base[key] = Convert.ToString(value);
        }
		
		#region Undocumented Properties
		/// <summary>
		/// Created lazily and dropped by Clear. It holds values for keys found in
		/// ProviderUndocumentedPropertyList, keyed by the lower-cased, whitespace-free keyword.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;
		/// <summary>
		/// Never returns null: the first read after construction or after Clear creates an empty
		/// dictionary.
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties {
			get {
				if (_undocumentedProperties == null) {
					_undocumentedProperties = new Dictionary<string, string>();
				}
				return _undocumentedProperties;
			}
		}
		
		/// <summary>
		/// Built on first use from GetDefaultUndocumentedPropertyList plus the names from provider
		/// settings, then cached for this builder. Clear does not rebuild it.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;
		private List<string> ProviderUndocumentedPropertyList {
            get {
                if (_providerUndocumentedPropertyList == null) {
                    // Starts from a new list returned by GetDefaultUndocumentedPropertyList, so
                    // adding provider names here leaves every other builder's list unchanged.
                    _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
                    // Read through App.Items.ProviderSettings under the name
                    // "UndocumentedProperties". A null or empty result leaves only the default
                    // names.
                    string providerProperties = App.Items.ProviderSettings.p.U("UndocumentedProperties");
                    if (!String.IsNullOrEmpty(providerProperties)) {
                        foreach (string prop in StringUtilities.SplitQualified(providerProperties, true, ",")) {
                            // Entries are stored lower-case with all whitespace removed because
                            // TrySetValue compares key.ToLower() using List.Contains, which is
                            // case-sensitive. A name given as " Client Culture " becomes
                            // "clientculture". Duplicates are kept, which does not affect
                            // Contains.
                            string prpLower = Regex.Replace(prop.ToLower(), @"\s+", string.Empty);
                            _providerUndocumentedPropertyList.Add(prpLower);                
                        }
                    }
                }
                return _providerUndocumentedPropertyList;
            }
        }
		
        /// <summary>
        /// Returns a new list on every call. Each entry is already lower-case and free of spaces,
        /// the form TrySetValue searches for.
        /// </summary>
        private static List<string> GetDefaultUndocumentedPropertyList() {
            return new List<string>(new string[]{"allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "supportaccesslinkedmode", "timeout"});
		}

		
		/// <summary>
		/// Handles writes the way TryGetValue handles reads: it strips whitespace, matches named
		/// settings first and sets them through their properties so field and dictionary stay in
		/// step, then falls back to undocumented names. Because named settings are checked first, a
		/// keyword that also appears in the undocumented list is always handled by its property.
		/// </summary>
		private bool TrySetValue(string key, object value) 
		{
			// Only the keyword is stripped; values keep their spaces.
			key = Regex.Replace(key, @"\s+", string.Empty);
			if (_comparer.Compare(key, "authscheme") == 0)
            {
				// Convert.ToString accepts any object, so an int 5 becomes "5" and null becomes an
				// empty string.
				this.AuthScheme = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "autocache") == 0)
            {
				// Convert.ToBoolean accepts bools, numbers (0 is false, anything else true) and
				// the strings "True" or "False" in any case. Other text, such as "yes" or "1",
				// throws FormatException, and null gives false.
				this.AutoCache = Convert.ToBoolean( value );
				return true;
			}
			if (_comparer.Compare(key, "cacheconnection") == 0)
            {
				this.CacheConnection = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "cachelocation") == 0)
            {
				this.CacheLocation = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "cachemetadata") == 0)
            {
				this.CacheMetadata = Convert.ToBoolean( value );
				return true;
			}
			if (_comparer.Compare(key, "file") == 0)
            {
				this.File = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "firewallpassword") == 0)
            {
				this.FirewallPassword = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "firewallport") == 0)
            {
				this.FirewallPort = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "firewallserver") == 0)
            {
				this.FirewallServer = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "firewalltype") == 0)
            {
				this.FirewallType = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "firewalluser") == 0)
            {
				this.FirewallUser = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "folder") == 0)
            {
				this.Folder = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "includedualtable") == 0)
            {
				this.IncludeDualTable = Convert.ToBoolean( value );
				return true;
			}
			if (_comparer.Compare(key, "library") == 0)
            {
				this.Library = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "limitkeysize") == 0)
            {
				this.LimitKeySize = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "location") == 0)
            {
				this.Location = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "logfile") == 0)
            {
				this.Logfile = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "maptoint") == 0)
            {
				this.MapToInt = Convert.ToBoolean( value );
				return true;
			}
			if (_comparer.Compare(key, "maptolongvarchar") == 0)
            {
				this.MapToLongVarchar = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "maptowvarchar") == 0)
            {
				this.MapToWVarchar = Convert.ToBoolean( value );
				return true;
			}
			if (_comparer.Compare(key, "maximumcolumnsize") == 0)
            {
				this.MaximumColumnSize = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "maxlogfilesize") == 0)
            {
				this.MaxLogFileSize = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "offline") == 0)
            {
				this.Offline = Convert.ToBoolean( value );
				return true;
			}
			if (_comparer.Compare(key, "other") == 0)
            {
				this.Other = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "password") == 0)
            {
				this.Password = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "proxyauthscheme") == 0)
            {
				this.ProxyAuthScheme = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "proxyautodetect") == 0)
            {
				this.ProxyAutoDetect = Convert.ToBoolean( value );
				return true;
			}
			if (_comparer.Compare(key, "proxypassword") == 0)
            {
				this.ProxyPassword = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "proxyport") == 0)
            {
				this.ProxyPort = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "proxyserver") == 0)
            {
				this.ProxyServer = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "proxyssltype") == 0)
            {
				this.ProxySSLType = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "proxyuser") == 0)
            {
				this.ProxyUser = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "pseudocolumns") == 0)
            {
				this.PseudoColumns = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "querycache") == 0)
            {
				this.QueryCache = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "readonly") == 0)
            {
				this.Readonly = Convert.ToBoolean( value );
				return true;
			}
			if (_comparer.Compare(key, "rtk") == 0)
            {
				this.RTK = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "sharepointedition") == 0)
            {
				this.SharePointEdition = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "sslcert") == 0)
            {
				this.SSLCert = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "tables") == 0)
            {
				this.Tables = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "timeout") == 0)
            {
				this.Timeout = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "uppercaseidentifiers") == 0)
            {
				this.UpperCaseIdentifiers = Convert.ToBoolean( value );
				return true;
			}
			if (_comparer.Compare(key, "url") == 0)
            {
				this.URL = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "user") == 0)
            {
				this.User = Convert.ToString( value );
				return true;
			}
			if (_comparer.Compare(key, "verbosity") == 0)
            {
				this.Verbosity = Convert.ToString( value );
				return true;
			}
            // Reached only when no named setting matched. The key has no whitespace at this point
            // and is lower-cased to match the normalised list.
            if (ProviderUndocumentedPropertyList.Contains(key.ToLower())) {
                // The key is kept in the lower case used for the lookup above, and a key given
                // twice keeps the later value.
                this.UndocumentedProperties[key.ToLower()] = Convert.ToString( value );
            	return true;
            }
			// A false result makes the indexer setter throw ArgumentException through
			// InvalidKeyword.
			return false;
    	}
		#endregion
    }
}
