using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Text.RegularExpressions;

namespace ZenraRa
{
	/// <summary>
	/// DBProvider specific connection string builder that provides properties supported by AzureTablesConnection.
	/// </summary>
	[TypeConverter(typeof(AzureTablesConnectionStringBuilderPropertySorter))]
	[DefaultProperty("Account")]
	public class AzureTablesConnectionStringBuilder : DbConnectionStringBuilder
	{
		// Storage Variables
		private string _AccessKey;
		/// <summary>
		/// Each storage field backs one public property and always holds its typed value, defaults
		/// included. The base dictionary gets a string copy only when a setter runs. So right after
		/// Clear the fields hold defaults while the dictionary is empty, and the ConnectionString
		/// getter writes nothing for them. Reads through TryGetValue come from these fields, not
		/// from the dictionary.
		/// </summary>
		private string _Account;
		private string _AuthScheme;
		private bool _AutoCache;
		private string _Backend;
		private string _BrowsableSchemas;
		private string _CacheConnection;
		private string _CacheLocation;
		private bool _CacheMetadata;
		private string _CacheProvider;
		private int _CacheTolerance;
		private string _FirewallPassword;
		private int _FirewallPort;
		private string _FirewallServer;
		private string _FirewallType;
		private string _FirewallUser;
		private string _GenerateSchemaFiles;
		private string _Location;
		private string _Logfile;
		private string _LogModules;
		private int _MaximumColumnSize;
		private int _MaxLogFileCount;
		private string _MaxLogFileSize;
		private int _MaxRows;
		private bool _Offline;
		private string _Other;
		private string _ProxyAuthScheme;
		private bool _ProxyAutoDetect;
		private string _ProxyExceptions;
		private string _ProxyPassword;
		private int _ProxyPort;
		private string _ProxyServer;
		private string _ProxySSLType;
		private string _ProxyUser;
		private string _PseudoColumns;
		private bool _Readonly;
		private int _RowScanDepth;
		private string _RTK;
		private string _SharedAccessSignature;
		private string _SSLServerCert;
		private string _Tables;
		private int _Timeout;
		private string _TypeDetectionScheme;
		private string _UserDefinedViews;
		private bool _UseSSL;
		private string _Verbosity;
		private string _Views;
		
		/// <summary>
		/// Holds values for keys that TrySetValue accepts but that have no dedicated property:
		/// whitelisted names and names with the "_persist_" prefix. UndocumentedProperties creates
		/// it lazily, and Clear drops it. Its comparer is the default ordinal one, so lookups only
		/// hit because every writer strips whitespace from the key and lowercases it first.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties = null;
		/// <summary>
		/// Per-instance copy of the whitelist from GetDefaultUndocumentedPropertyList, built on
		/// first use. Clear does not reset it, so it lasts for the life of the builder. Its order
		/// also sets the order in which undocumented pairs appear in ConnectionString.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList = null;

        /// <summary>
        /// Chains to the string constructor with an empty string. That takes the empty-text branch
        /// of the ConnectionString setter, so the fields keep the defaults that Clear has just
        /// assigned.
        /// </summary>
        public AzureTablesConnectionStringBuilder() : this("")
        { 
        }


		/// <summary>
		/// Cache for the Keys property. It is filled once per instance on first access and never
		/// rebuilt, because the list of display names is fixed.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// OrdinalIgnoreCase comparer used by every keyword match in Remove, ContainsKey,
		/// TryGetValue and TrySetValue. In TryGetValue and TrySetValue the key is already
		/// lowercased, so ignoring case adds nothing there. In Remove and ContainsKey it is what
		/// lets "access key" match "Access Key".
		/// </summary>
		StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Field initializers, including the comparer, run before this body, so Clear and the
		/// ConnectionString setter can already use them. Passing null or an empty string yields a
		/// builder with every field at its default and nothing in the base dictionary.
		/// </summary>
		public AzureTablesConnectionStringBuilder(string connString)
		{
			// Puts every storage field at its default before any text is parsed. The empty-text
			// path in the ConnectionString setter assigns no field itself, so the default
			// constructor depends on this call.
			Clear();

			// Goes through this class's setter, not the base one, so the text is first rebuilt by
			// the Util reader and writer before the base class parses it.
			ConnectionString = connString;
		}

		/// <summary>
		/// Standard connection string.
		/// </summary>
		/// <value>Connection string representing all the options specified.</value>
		public string ConnectionString
		{
			// Builds the text from current state rather than returning what was last assigned, so
			// a property set after construction shows up here. Documented keys come out in Keys
			// order, lowercased with their spaces kept, followed by undocumented keys in whitelist
			// order. Example: after CacheTolerance = 300 on a fresh builder, the only pair added
			// is "cache tolerance" with "300".
			get
			{
				Util.ConnectionStringWriter builder = new Util.ConnectionStringWriter();
				String key;
				object value;
				
				// Keys yields the spaced display names such as "Max Log File Size", not the
				// compact property names.
				foreach(string tempLoopVar_Key in Keys)
				{
					key=tempLoopVar_Key;
					// Lowercasing only changes the emitted name. ShouldSerialize and the indexer
					// both ignore case, and TryGetValue also drops the spaces, so "max log file
					// size" still resolves to MaxLogFileSize.
					string lowerCaseKey = key.ToLowerInvariant();
					
					// ShouldSerialize is true only when the base dictionary holds the key, which
					// happens once a property setter has run through SetValue since the last
					// Clear. This skips properties that were never set. The out value from
					// TryGetValue is discarded; the call only confirms that the name resolves.
					if(ShouldSerialize(lowerCaseKey) && TryGetValue(lowerCaseKey, out value))
					{
						// Reads the value again through the indexer and formats it with the
						// invariant culture. An int such as 16000 becomes "16000" and a bool
						// becomes "True" or "False". A null property value is passed on as null
						// rather than as an empty string.
						builder.Add(lowerCaseKey, (this[lowerCaseKey] == null) ? null : Convert.ToString(this[lowerCaseKey], CultureInfo.InvariantCulture));
					}
				}
				
				// Only whitelisted names are emitted here. Entries stored under a "_persist_"
				// prefix sit in UndocumentedProperties but are not on this list, so this getter
				// does not write them out.
				foreach(string tempLoopVar_Key in ProviderUndocumentedPropertyList)
				{
					key=tempLoopVar_Key;
					string lowerCaseKey = key.ToLowerInvariant();
					
					// A whitelisted name with no stored value is skipped rather than written as
					// empty.
					if(UndocumentedProperties.ContainsKey(lowerCaseKey))
					{
						builder.Add(lowerCaseKey, UndocumentedProperties[lowerCaseKey]);
					}
				}


				
				// The quoting and separators of the result are whatever the Util writer produces
				// from the pairs added above.
				return builder.Build();
			}
			// Rewrites incoming text before storing it: each pair the Util reader returns is added
			// to a fresh writer, and the rebuilt text goes to the base property. The base setter
			// then parses that text and stores each pair through the overridden indexer. So every
			// key passes through TrySetValue, and an unknown key ends in the ArgumentException
			// from InvalidKeyword.
			set
			{
				{
					// Null and empty text skip the reader entirely, since there are no pairs to
					// rebuild.
					if(String.IsNullOrEmpty(value))
					{
						// Leaves clearing to the base class; no storage field is assigned on this
						// path.
						base.ConnectionString = value;
						return;
					}
				}
				
				// The reader yields one key/value pair per ReadPair call from the raw text.
				Util.ConnectionStringReader builder = new Util.ConnectionStringReader(value);
				
				
				Util.ConnectionStringWriter newbuilder = new Util.ConnectionStringWriter();
				Util.ConnectionStringPair kvPair;
				// A null pair marks the end of the input and ends the loop.
				while ((kvPair=builder.ReadPair()) != null)
				{
					// Keys and values are copied exactly as read. Whitespace removal, lowercasing
					// and type conversion happen later, inside TrySetValue, when the base class
					// stores each pair.
					newbuilder.Add(kvPair.Key, kvPair.Value);
				}
				// Assigning the rebuilt text starts the base parse. A FormatException from bad
				// number or bool text, or an ArgumentException for an unknown key, surfaces from
				// this assignment to the caller of the setter.
				base.ConnectionString = newbuilder.Build();
			}
		}



		#region Properties
		/// <summary>
		/// The key for the storage account.
		/// </summary>
		[Category("Authentication")]
		[MyBrowsable]
		[DefaultValue("")]
		[DisplayName("Access Key")]
		[Description("The key for the storage account.")]
		[RefreshProperties(RefreshProperties.All)]
		public string AccessKey
		{
			get
			{
				// Reads come from the field, so a value never set still returns its default here
				// even though the ConnectionString getter omits it.
				return _AccessKey;
			}
			// Keeps the typed field and the base dictionary in step. The field serves reads, while
			// the entry under "Access Key" is what ShouldSerialize and Remove see. Both
			// assignments are needed: without SetValue the ConnectionString getter would not write
			// the value.
			set
			{
				_AccessKey = value;
				SetValue("Access Key", value);
			}
		}

		/// <summary>
		/// The Windows Azure Storage account name.
		/// </summary>
		[Category("Authentication")]
		[MyBrowsable]
		[DefaultValue("")]
		[DisplayName("Account")]
		[Description("The Windows Azure Storage account name.")]
		[RefreshProperties(RefreshProperties.All)]
		public string Account
		{
			get
			{
				return _Account;
			}
			// Same two-step pattern. For one-word names like "Account" the spaced display key and
			// the compact key are the same text, so ContainsKey and Remove both accept "account".
			set
			{
				_Account = value;
				SetValue("Account", value);
			}
		}

		/// <summary>
		/// The scheme used for authentication. Accepted entries are AccessToken and SharedAccessSignature.
		/// </summary>
		[Category("Authentication")]
		[DefaultValue("SharedAccessSignature")]
		[DisplayName("Auth Scheme")]
		[Description("The scheme used for authentication. Accepted entries are AccessToken and SharedAccessSignature.")]
		[TypeConverter(typeof(AzureTablesConnectionStringBuilderConverter))]
		[CandidateValue("AccessToken,SharedAccessSignature")]
		[RefreshProperties(RefreshProperties.All)]
		public string AuthScheme
		{
			get
			{
				return _AuthScheme;
			}
			// Any string is stored. The values listed by the CandidateValue attribute are not
			// checked here, so an unlisted scheme reaches the field and the dictionary unchanged.
			set
			{
				_AuthScheme = value;
				SetValue("Auth Scheme", value);
			}
		}

		/// <summary>
		/// Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .
		/// </summary>
		[Category("Caching")]
		[DefaultValue(false)]
		[DisplayName("Auto Cache")]
		[Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
		[RefreshProperties(RefreshProperties.All)]
		public bool AutoCache
		{
			get
			{
				return _AutoCache;
			}
			// SetValue turns the bool into "True" or "False" for the base dictionary. Reading back
			// through TryGetValue returns the boxed bool field, not that string.
			set
			{
				_AutoCache = value;
				SetValue("Auto Cache", value);
			}
		}

		/// <summary>
		/// The backend where data is stored.
		/// </summary>
		[Category("Authentication")]
		[DefaultValue("Storage")]
		[DisplayName("Backend")]
		[Description("The backend where data is stored.")]
		[TypeConverter(typeof(AzureTablesConnectionStringBuilderConverter))]
		[CandidateValue("AzureStack,CosmosDB,Storage,Emulator")]
		[RefreshProperties(RefreshProperties.All)]
		public string Backend
		{
			get
			{
				return _Backend;
			}
			set
			{
				// The default "Storage" appears in the attribute, in Clear and in Remove. Changing
				// one without the others makes Clear or Remove disagree with the default shown in
				// designers.
				_Backend = value;
				SetValue("Backend", value);
			}
		}

		/// <summary>
		/// This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.
		/// </summary>
		[Category("Schema")]
		[DefaultValue("")]
		[DisplayName("Browsable Schemas")]
		[Description("This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.")]
		[RefreshProperties(RefreshProperties.All)]
		public string BrowsableSchemas
		{
			get
			{
				return _BrowsableSchemas;
			}
			set
			{
				_BrowsableSchemas = value;
				SetValue("Browsable Schemas", value);
			}
		}

		/// <summary>
		/// The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.
		/// </summary>
		[Category("Caching")]
		[DefaultValue("")]
		[DisplayName("Cache Connection")]
		[Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
		[RefreshProperties(RefreshProperties.All)]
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

		/// <summary>
		/// Specifies the path to the cache when caching to a file.
		/// </summary>
		[Category("Caching")]
		[DefaultValue("%APPDATA%\\EvdeFen\\AzureTables Data Provider")]
		[DisplayName("Cache Location")]
		[Description("Specifies the path to the cache when caching to a file.")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		public string CacheLocation
		{
			get
			{
				return _CacheLocation;
			}
			// The default path literal must match the one in Clear and Remove. The %APPDATA% token
			// is kept as plain text; this class does not expand it.
			set
			{
				_CacheLocation = value;
				SetValue("Cache Location", value);
			}
		}

		/// <summary>
		/// This property determines whether or not to cache the table metadata to a file store.
		/// </summary>
		[Category("Caching")]
		[DefaultValue(false)]
		[DisplayName("Cache Metadata")]
		[Description("This property determines whether or not to cache the table metadata to a file store.")]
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

		/// <summary>
		/// The name of the provider to be used to cache data.
		/// </summary>
		[Category("Caching")]
		[DefaultValue("")]
		[DisplayName("Cache Provider")]
		[Description("The name of the provider to be used to cache data.")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheProvider
		{
			get
			{
				return _CacheProvider;
			}
			set
			{
				_CacheProvider = value;
				SetValue("Cache Provider", value);
			}
		}

		/// <summary>
		/// The tolerance for stale data in the cache specified in seconds when using AutoCache .
		/// </summary>
		[Category("Caching")]
		[DefaultValue(600)]
		[DisplayName("Cache Tolerance")]
		[Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
		[RefreshProperties(RefreshProperties.All)]
		public int CacheTolerance
		{
			get
			{
				return _CacheTolerance;
			}
			// SetValue stores the number via Convert.ToString with the current culture. The
			// ConnectionString getter re-reads the int field and formats it with the invariant
			// culture, so the emitted text does not depend on that dictionary copy.
			set
			{
				_CacheTolerance = value;
				SetValue("Cache Tolerance", value);
			}
		}

		/// <summary>
		/// A password used to authenticate to a proxy-based firewall.
		/// </summary>
        [Category("Firewall")]
		[DefaultValue("")]
		[DisplayName("Firewall Password")]
		[Description("A password used to authenticate to a proxy-based firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		public string FirewallPassword
		{
			get
			{
				return _FirewallPassword;
			}
			// Once set, the value is emitted by ConnectionString like any other key. The
			// PasswordPropertyText attribute only changes how property grids display it.
			set
			{
				_FirewallPassword = value;
				SetValue("Firewall Password", value);
			}
		}

		/// <summary>
		/// The TCP port for a proxy-based firewall.
		/// </summary>
        [Category("Firewall")]
		[DefaultValue(0)]
		[DisplayName("Firewall Port")]
		[Description("The TCP port for a proxy-based firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		public int FirewallPort
		{
			get
			{
				return _FirewallPort;
			}
			// No range check is made: 0, the default, and negative numbers are stored as given.
			set
			{
				_FirewallPort = value;
				SetValue("Firewall Port", value);
			}
		}

		/// <summary>
		/// The name or IP address of a proxy-based firewall.
		/// </summary>
        [Category("Firewall")]
		[DefaultValue("")]
		[DisplayName("Firewall Server")]
		[Description("The name or IP address of a proxy-based firewall.")]
		[RefreshProperties(RefreshProperties.All)]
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
		/// The protocol used by a proxy-based firewall.
		/// </summary>
        [Category("Firewall")]
		[DefaultValue("NONE")]
		[DisplayName("Firewall Type")]
		[Description("The protocol used by a proxy-based firewall.")]
		[TypeConverter(typeof(AzureTablesConnectionStringBuilderConverter))]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[RefreshProperties(RefreshProperties.All)]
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

		/// <summary>
		/// The user name to use to authenticate with a proxy-based firewall.
		/// </summary>
        [Category("Firewall")]
		[DefaultValue("")]
		[DisplayName("Firewall User")]
		[Description("The user name to use to authenticate with a proxy-based firewall.")]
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

		/// <summary>
		/// Indicates the user preference as to when schemas should be generated and saved.
		/// </summary>
		[Category("")]
		[DefaultValue("Never")]
		[DisplayName("Generate Schema Files")]
		[Description("Indicates the user preference as to when schemas should be generated and saved.")]
		[TypeConverter(typeof(AzureTablesConnectionStringBuilderConverter))]
		[CandidateValue("Never,OnUse,OnStart,OnCreate")]
		[RefreshProperties(RefreshProperties.All)]
		public string GenerateSchemaFiles
		{
			get
			{
				return _GenerateSchemaFiles;
			}
			set
			{
				_GenerateSchemaFiles = value;
				SetValue("Generate Schema Files", value);
			}
		}

		/// <summary>
		/// A path to the directory that contains the schema files defining tables, views, and stored procedures.
		/// </summary>
		[Category("Schema")]
		[DefaultValue("%APPDATA%\\EvdeFen\\AzureTables Data Provider\\Schema")]
		[DisplayName("Location")]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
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
		/// A filepath which designates the name and location of the log file.
		/// </summary>
		[Category("Logging")]
		[DefaultValue("")]
		[DisplayName("Logfile")]
		[Description("A filepath which designates the name and location of the log file.")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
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
		/// Core modules to be included in the log file.
		/// </summary>
		[Category("Logging")]
		[DefaultValue("")]
		[DisplayName("Log Modules")]
		[Description("Core modules to be included in the log file.")]
		[RefreshProperties(RefreshProperties.All)]
		public string LogModules
		{
			get
			{
				return _LogModules;
			}
			set
			{
				_LogModules = value;
				SetValue("Log Modules", value);
			}
		}

		/// <summary>
		/// The maximum column size.
		/// </summary>
		[Category("")]
		[DefaultValue(16000)]
		[DisplayName("Maximum Column Size")]
		[Description("The maximum column size.")]
		[RefreshProperties(RefreshProperties.All)]
		public int MaximumColumnSize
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
		/// A string specifying the maximum file count of log files.
		/// </summary>
		[Category("Logging")]
		[DefaultValue(-1)]
		[DisplayName("Max Log File Count")]
		[Description("A string specifying the maximum file count of log files.")]
		[RefreshProperties(RefreshProperties.All)]
		public int MaxLogFileCount
		{
			get
			{
				return _MaxLogFileCount;
			}
			// The default of -1 matches MaxRows. Any int is stored as given; what -1 means is left
			// to the code that reads it.
			set
			{
				_MaxLogFileCount = value;
				SetValue("Max Log File Count", value);
			}
		}

		/// <summary>
		/// A string specifying the maximum size in bytes for a log file (for example, 10 MB).
		/// </summary>
		[Category("Logging")]
		[DefaultValue("100MB")]
		[DisplayName("Max Log File Size")]
		[Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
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
		/// Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.
		/// </summary>
		[Category("")]
		[DefaultValue(-1)]
		[DisplayName("Max Rows")]
		[Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
		[RefreshProperties(RefreshProperties.All)]
		public int MaxRows
		{
			get
			{
				return _MaxRows;
			}
			// Like MaxLogFileCount, this resets to -1 in both Clear and Remove. Zero and negative
			// values are accepted without checks.
			set
			{
				_MaxRows = value;
				SetValue("Max Rows", value);
			}
		}

		/// <summary>
		/// Use offline mode to get the data from the cache instead of the live source.
		/// </summary>
		[Category("Caching")]
		[DefaultValue(false)]
		[DisplayName("Offline")]
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[RefreshProperties(RefreshProperties.All)]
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
		/// These hidden properties are used only in specific use cases.
		/// </summary>
		[Category("")]
		[DefaultValue("")]
		[DisplayName("Other")]
		[Description("These hidden properties are used only in specific use cases.")]
		[RefreshProperties(RefreshProperties.All)]
		public string Other
		{
			get
			{
				return _Other;
			}
			// Holds a single free-form string under the key "Other"; this class neither splits nor
			// parses its contents.
			set
			{
				_Other = value;
				SetValue("Other", value);
			}
		}

		/// <summary>
		/// The authentication type to use to authenticate to the ProxyServer proxy.
		/// </summary>
		[Category("Proxy")]
		[DefaultValue("BASIC")]
		[DisplayName("Proxy Auth Scheme")]
		[Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
		[TypeConverter(typeof(AzureTablesConnectionStringBuilderConverter))]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[RefreshProperties(RefreshProperties.All)]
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
		/// This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.
		/// </summary>
		[Category("Proxy")]
		[DefaultValue(true)]
		[DisplayName("Proxy Auto Detect")]
		[Description("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool ProxyAutoDetect
		{
			get
			{
				return _ProxyAutoDetect;
			}
			// One of the two bools that default to true, with UseSSL. Clear and Remove reset it to
			// true, not false.
			set
			{
				_ProxyAutoDetect = value;
				SetValue("Proxy Auto Detect", value);
			}
		}

		/// <summary>
		/// A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .
		/// </summary>
		[Category("Proxy")]
		[DefaultValue("")]
		[DisplayName("Proxy Exceptions")]
		[Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyExceptions
		{
			get
			{
				return _ProxyExceptions;
			}
			set
			{
				_ProxyExceptions = value;
				SetValue("Proxy Exceptions", value);
			}
		}

		/// <summary>
		/// A password to be used to authenticate to the ProxyServer proxy.
		/// </summary>
		[Category("Proxy")]
		[DefaultValue("")]
		[DisplayName("Proxy Password")]
		[Description("A password to be used to authenticate to the ProxyServer proxy.")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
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

		/// <summary>
		/// The TCP port the ProxyServer proxy is running on.
		/// </summary>
		[Category("Proxy")]
		[DefaultValue(80)]
		[DisplayName("Proxy Port")]
		[Description("The TCP port the ProxyServer proxy is running on.")]
		[RefreshProperties(RefreshProperties.All)]
		public int ProxyPort
		{
			get
			{
				return _ProxyPort;
			}
			// The default 80 is restored by both Clear and Remove. TrySetValue fills this property
			// through Convert.ToInt32, so non-numeric text fails with a FormatException before the
			// setter runs.
			set
			{
				_ProxyPort = value;
				SetValue("Proxy Port", value);
			}
		}

		/// <summary>
		/// The hostname or IP address of a proxy to route HTTP traffic through.
		/// </summary>
		[Category("Proxy")]
		[DefaultValue("")]
		[DisplayName("Proxy Server")]
		[Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
		[RefreshProperties(RefreshProperties.All)]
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
		/// The SSL type to use when connecting to the ProxyServer proxy.
		/// </summary>
		[Category("Proxy")]
		[DefaultValue("AUTO")]
		[DisplayName("Proxy SSL Type")]
		[Description("The SSL type to use when connecting to the ProxyServer proxy.")]
		[TypeConverter(typeof(AzureTablesConnectionStringBuilderConverter))]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[RefreshProperties(RefreshProperties.All)]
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

		/// <summary>
		/// A user name to be used to authenticate to the ProxyServer proxy.
		/// </summary>
		[Category("Proxy")]
		[DefaultValue("")]
		[DisplayName("Proxy User")]
		[Description("A user name to be used to authenticate to the ProxyServer proxy.")]
		[RefreshProperties(RefreshProperties.All)]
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

		/// <summary>
		/// This property indicates whether or not to include pseudo columns as columns to the table.
		/// </summary>
		[Category("")]
		[DefaultValue("")]
		[DisplayName("Pseudo Columns")]
		[Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
		[RefreshProperties(RefreshProperties.All)]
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

		/// <summary>
		/// You can use this property to enforce read-only access to Azure Table Storage from the provider.
		/// </summary>
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Readonly")]
		[Description("You can use this property to enforce read-only access to Azure Table Storage from the provider.")]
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

		/// <summary>
		/// The maximum number of rows to scan to look for the columns available in a table.
		/// </summary>
		[Category("")]
		[DefaultValue(50)]
		[DisplayName("Row Scan Depth")]
		[Description("The maximum number of rows to scan to look for the columns available in a table.")]
		[RefreshProperties(RefreshProperties.All)]
		public int RowScanDepth
		{
			get
			{
				return _RowScanDepth;
			}
			set
			{
				_RowScanDepth = value;
				SetValue("Row Scan Depth", value);
			}
		}

		/// <summary>
		/// The runtime key used for licensing.
		/// </summary>
		[Category("")]
		[DefaultValue("")]
		[DisplayName("RTK")]
		[Description("The runtime key used for licensing.")]
		[RefreshProperties(RefreshProperties.All)]
		public string RTK
		{
			// Returns the field unchanged, like the other getters.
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
		/// A shared access key signature that may be used for authentication.
		/// </summary>
		[Category("Authentication")]
		[MyBrowsable]
		[DefaultValue("")]
		[DisplayName("Shared Access Signature")]
		[Description("A shared access key signature that may be used for authentication.")]
		[RefreshProperties(RefreshProperties.All)]
		public string SharedAccessSignature
		{
			get
			{
				return _SharedAccessSignature;
			}
			set
			{
				_SharedAccessSignature = value;
				SetValue("Shared Access Signature", value);
			}
		}

		/// <summary>
		/// The certificate to be accepted from the server when connecting using TLS/SSL.
		/// </summary>
		[Category("SSL")]
		[DefaultValue("")]
		[DisplayName("SSL Server Cert")]
		[Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string SSLServerCert
		{
			get
			{
				return _SSLServerCert;
			}
			set
			{
				_SSLServerCert = value;
				SetValue("SSL Server Cert", value);
			}
		}

		/// <summary>
		/// This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.
		/// </summary>
		[Category("Schema")]
		[DefaultValue("")]
		[DisplayName("Tables")]
		[Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
		[RefreshProperties(RefreshProperties.All)]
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
		/// The value in seconds until the timeout error is thrown, canceling the operation.
		/// </summary>
		[Category("")]
		[DefaultValue(60)]
		[DisplayName("Timeout")]
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		[RefreshProperties(RefreshProperties.All)]
		public int Timeout
		{
			get
			{
				return _Timeout;
			}
			// Any int is stored. Clear and Remove reset it to 60.
			set
			{
				_Timeout = value;
				SetValue("Timeout", value);
			}
		}

		/// <summary>
		/// Determines how to determine the data type of columns.
		/// </summary>
		[Category("")]
		[DefaultValue("RowScan")]
		[DisplayName("Type Detection Scheme")]
		[Description("Determines how to determine the data type of columns.")]
		[TypeConverter(typeof(AzureTablesConnectionStringBuilderConverter))]
		[CandidateValue("None,RowScan")]
		[RefreshProperties(RefreshProperties.All)]
		public string TypeDetectionScheme
		{
			get
			{
				return _TypeDetectionScheme;
			}
			set
			{
				_TypeDetectionScheme = value;
				SetValue("Type Detection Scheme", value);
			}
		}

		/// <summary>
		/// A filepath pointing to the JSON configuration file containing your custom views.
		/// </summary>
		[Category("")]
		[DefaultValue("")]
		[DisplayName("User Defined Views")]
		[Description("A filepath pointing to the JSON configuration file containing your custom views.")]
		[RefreshProperties(RefreshProperties.All)]
		public string UserDefinedViews
		{
			get
			{
				return _UserDefinedViews;
			}
			set
			{
				_UserDefinedViews = value;
				SetValue("User Defined Views", value);
			}
		}

		/// <summary>
		/// This field sets whether SSL is enabled. The default is true.
		/// </summary>
        [Category("Authentication")]
		[DefaultValue(true)]
		[DisplayName("Use SSL")]
		[Description("This field sets whether SSL is enabled. The default is true.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseSSL
		{
			get
			{
				return _UseSSL;
			}
			// Defaults to true like ProxyAutoDetect. TrySetValue passes text through
			// Convert.ToBoolean, so "false" in any case turns it off, while "0" throws.
			set
			{
				_UseSSL = value;
				SetValue("Use SSL", value);
			}
		}

		/// <summary>
		/// The verbosity level that determines the amount of detail included in the log file.
		/// </summary>
		[Category("Logging")]
		[DefaultValue("1")]
		[DisplayName("Verbosity")]
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[RefreshProperties(RefreshProperties.All)]
		public string Verbosity
		{
			get
			{
				return _Verbosity;
			}
			// Verbosity is a string property even though its default "1" looks numeric, so
			// TrySetValue stores any text here without conversion.
			set
			{
				_Verbosity = value;
				SetValue("Verbosity", value);
			}
		}

		/// <summary>
		/// Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.
		/// </summary>
		[Category("Schema")]
		[DefaultValue("")]
		[DisplayName("Views")]
		[Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
		[RefreshProperties(RefreshProperties.All)]
		public string Views
		{
			get
			{
				return _Views;
			}
			// Last property on the list. Adding a new property means adding its field, a default
			// in Clear, a key in Keys, and matching branches in Remove, ContainsKey, TryGetValue
			// and TrySetValue.
			set
			{
				_Views = value;
				SetValue("Views", value);
			}
		}

		/// <summary>
		/// Routes every keyword access through TryGetValue and TrySetValue. Any spacing or case of
		/// a known name works, and an unknown name raises ArgumentException instead of being
		/// stored.
		/// </summary>
		public override object this[string key]
		{
			get
			{
				object value = null;
				// A documented key returns the live property value, so this["Timeout"] gives 60 on
				// a fresh builder. A whitelisted or "_persist_" key with no stored value also
				// succeeds here and yields null.
				if(TryGetValue(key, out value))
				{
					return value;
				}
				else
				{
					throw this.InvalidKeyword(key);
				}
			}
			set
			{
				// TrySetValue can also throw on its own, for example a FormatException when "Max
				// Rows" is given "abc". Only a false return becomes the keyword error.
				if(!TrySetValue(key, value))
				{
					throw this.InvalidKeyword(key);
				}
			}
		}

		#endregion
		/// <summary>
		/// Empties the base dictionary, then assigns the fields directly instead of through the
		/// properties. No key is written back, so ConnectionString is empty afterwards even though
		/// every property reads its default.
		/// </summary>
		public override void Clear()
		{
			// Emptying the base dictionary is what makes ShouldSerialize false for every
			// documented key afterwards.
			base.Clear();
			// Accepted parameters and their default (and initialization) value (and order)

			// Initializing variables

			/* Storage Variables */
			_AccessKey = "";
			// Each literal below must match the DefaultValue attribute of its property and the
			// reset value in Remove.
			_Account = "";
			_AuthScheme = "SharedAccessSignature";
			_AutoCache = false;
			_Backend = "Storage";
			_BrowsableSchemas = "";
			_CacheConnection = "";
			_CacheLocation = "%APPDATA%\\EvdeFen\\AzureTables Data Provider";
			_CacheMetadata = false;
			_CacheProvider = "";
			_CacheTolerance = 600;
			_FirewallPassword = "";
			_FirewallPort = 0;
			_FirewallServer = "";
			_FirewallType = "NONE";
			_FirewallUser = "";
			_GenerateSchemaFiles = "Never";
			_Location = "%APPDATA%\\EvdeFen\\AzureTables Data Provider\\Schema";
			_Logfile = "";
			_LogModules = "";
			_MaximumColumnSize = 16000;
			_MaxLogFileCount = -1;
			_MaxLogFileSize = "100MB";
			_MaxRows = -1;
			_Offline = false;
			_Other = "";
			_ProxyAuthScheme = "BASIC";
			_ProxyAutoDetect = true;
			_ProxyExceptions = "";
			_ProxyPassword = "";
			_ProxyPort = 80;
			_ProxyServer = "";
			_ProxySSLType = "AUTO";
			_ProxyUser = "";
			_PseudoColumns = "";
			_Readonly = false;
			_RowScanDepth = 50;
			_RTK = "";
			_SharedAccessSignature = "";
			_SSLServerCert = "";
			_Tables = "";
			_Timeout = 60;
			_TypeDetectionScheme = "RowScan";
			_UserDefinedViews = "";
			_UseSSL = true;
			_Verbosity = "1";
			_Views = "";

			// Other Initializations
			_undocumentedProperties = null;
		}

		/// <summary>
		/// Returns the spaced display names, one per documented property, in the order the
		/// ConnectionString getter emits them. Undocumented and "_persist_" keys are not included,
		/// so code that enumerates Keys sees only documented settings.
		/// </summary>
		public override System.Collections.ICollection Keys
		{
			get
			{
				// Built on the first call only. Later calls return the same read-only collection.
				if (_validKeyWords == null)
				{
					List<string> keys = new List<string>();
					/* Storage Variables */
					keys.Add("Access Key");
					keys.Add("Account");
					keys.Add("Auth Scheme");
					keys.Add("Auto Cache");
					keys.Add("Backend");
					keys.Add("Browsable Schemas");
					keys.Add("Cache Connection");
					keys.Add("Cache Location");
					keys.Add("Cache Metadata");
					keys.Add("Cache Provider");
					keys.Add("Cache Tolerance");
					keys.Add("Firewall Password");
					keys.Add("Firewall Port");
					keys.Add("Firewall Server");
					keys.Add("Firewall Type");
					keys.Add("Firewall User");
					keys.Add("Generate Schema Files");
					keys.Add("Location");
					keys.Add("Logfile");
					keys.Add("Log Modules");
					keys.Add("Maximum Column Size");
					keys.Add("Max Log File Count");
					keys.Add("Max Log File Size");
					keys.Add("Max Rows");
					keys.Add("Offline");
					keys.Add("Other");
					keys.Add("Proxy Auth Scheme");
					keys.Add("Proxy Auto Detect");
					keys.Add("Proxy Exceptions");
					keys.Add("Proxy Password");
					keys.Add("Proxy Port");
					keys.Add("Proxy Server");
					keys.Add("Proxy SSL Type");
					keys.Add("Proxy User");
					keys.Add("Pseudo Columns");
					keys.Add("Readonly");
					keys.Add("Row Scan Depth");
					keys.Add("RTK");
					keys.Add("Shared Access Signature");
					keys.Add("SSL Server Cert");
					keys.Add("Tables");
					keys.Add("Timeout");
					keys.Add("Type Detection Scheme");
					keys.Add("User Defined Views");
					keys.Add("Use SSL");
					keys.Add("Verbosity");
					keys.Add("Views");

					// Wrapped read-only so callers cannot change the cached list that later calls
					// share.
					_validKeyWords = new ReadOnlyCollection<string>(keys.ToArray());
				}

				return _validKeyWords;
			}
		}

		/// <summary>
		/// Names are matched only against the spaced display form, such as "Access Key", and case
		/// is ignored. A key resets its field to the default only if the base dictionary actually
		/// held it. Otherwise the method falls through and returns false. An undocumented option is
		/// removed from UndocumentedProperties first.
		/// </summary>
		public override bool Remove(string key)
		{
			// Whitespace is stripped and the key lowercased before the undocumented lookup, so
			// Remove("Batch Size") removes a stored "batchsize" entry. The documented checks below
			// use the key exactly as passed.
			if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
			{
				return true;
			}
			// base.Remove receives the caller's spelling. The base dictionary ignores case, so
			// "access key" removes the entry stored as "Access Key".
			if (_comparer.Compare(key, "Access Key") == 0)
			{
				if (base.Remove(key))
				{
					_AccessKey = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Account") == 0)
			{
				if (base.Remove(key))
				{
					_Account = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Auth Scheme") == 0)
			{
				if (base.Remove(key))
				{
					// Reset values repeat the Clear defaults. Auth Scheme goes back to
					// "SharedAccessSignature", not to an empty string.
					_AuthScheme = "SharedAccessSignature";
					return true;
				}
			}
			if (_comparer.Compare(key, "Auto Cache") == 0)
			{
				if (base.Remove(key))
				{
					_AutoCache = false;
					return true;
				}
			}
			if (_comparer.Compare(key, "Backend") == 0)
			{
				if (base.Remove(key))
				{
					_Backend = "Storage";
					return true;
				}
			}
			if (_comparer.Compare(key, "Browsable Schemas") == 0)
			{
				if (base.Remove(key))
				{
					_BrowsableSchemas = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Cache Connection") == 0)
			{
				if (base.Remove(key))
				{
					_CacheConnection = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Cache Location") == 0)
			{
				if (base.Remove(key))
				{
					_CacheLocation = "%APPDATA%\\EvdeFen\\AzureTables Data Provider";
					return true;
				}
			}
			if (_comparer.Compare(key, "Cache Metadata") == 0)
			{
				if (base.Remove(key))
				{
					_CacheMetadata = false;
					return true;
				}
			}
			if (_comparer.Compare(key, "Cache Provider") == 0)
			{
				if (base.Remove(key))
				{
					_CacheProvider = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Cache Tolerance") == 0)
			{
				if (base.Remove(key))
				{
					_CacheTolerance = 600;
					return true;
				}
			}
			if (_comparer.Compare(key, "Firewall Password") == 0)
			{
				if (base.Remove(key))
				{
					_FirewallPassword = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Firewall Port") == 0)
			{
				if (base.Remove(key))
				{
					_FirewallPort = 0;
					return true;
				}
			}
			if (_comparer.Compare(key, "Firewall Server") == 0)
			{
				if (base.Remove(key))
				{
					_FirewallServer = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Firewall Type") == 0)
			{
				if (base.Remove(key))
				{
					_FirewallType = "NONE";
					return true;
				}
			}
			if (_comparer.Compare(key, "Firewall User") == 0)
			{
				if (base.Remove(key))
				{
					_FirewallUser = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Generate Schema Files") == 0)
			{
				if (base.Remove(key))
				{
					_GenerateSchemaFiles = "Never";
					return true;
				}
			}
			if (_comparer.Compare(key, "Location") == 0)
			{
				if (base.Remove(key))
				{
					_Location = "%APPDATA%\\EvdeFen\\AzureTables Data Provider\\Schema";
					return true;
				}
			}
			if (_comparer.Compare(key, "Logfile") == 0)
			{
				if (base.Remove(key))
				{
					_Logfile = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Log Modules") == 0)
			{
				if (base.Remove(key))
				{
					_LogModules = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Maximum Column Size") == 0)
			{
				if (base.Remove(key))
				{
					_MaximumColumnSize = 16000;
					return true;
				}
			}
			if (_comparer.Compare(key, "Max Log File Count") == 0)
			{
				if (base.Remove(key))
				{
					_MaxLogFileCount = -1;
					return true;
				}
			}
			if (_comparer.Compare(key, "Max Log File Size") == 0)
			{
				if (base.Remove(key))
				{
					_MaxLogFileSize = "100MB";
					return true;
				}
			}
			if (_comparer.Compare(key, "Max Rows") == 0)
			{
				if (base.Remove(key))
				{
					_MaxRows = -1;
					return true;
				}
			}
			if (_comparer.Compare(key, "Offline") == 0)
			{
				if (base.Remove(key))
				{
					_Offline = false;
					return true;
				}
			}
			if (_comparer.Compare(key, "Other") == 0)
			{
				if (base.Remove(key))
				{
					_Other = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Proxy Auth Scheme") == 0)
			{
				if (base.Remove(key))
				{
					_ProxyAuthScheme = "BASIC";
					return true;
				}
			}
			if (_comparer.Compare(key, "Proxy Auto Detect") == 0)
			{
				if (base.Remove(key))
				{
					_ProxyAutoDetect = true;
					return true;
				}
			}
			if (_comparer.Compare(key, "Proxy Exceptions") == 0)
			{
				if (base.Remove(key))
				{
					_ProxyExceptions = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Proxy Password") == 0)
			{
				if (base.Remove(key))
				{
					_ProxyPassword = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Proxy Port") == 0)
			{
				if (base.Remove(key))
				{
					_ProxyPort = 80;
					return true;
				}
			}
			if (_comparer.Compare(key, "Proxy Server") == 0)
			{
				if (base.Remove(key))
				{
					_ProxyServer = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Proxy SSL Type") == 0)
			{
				if (base.Remove(key))
				{
					_ProxySSLType = "AUTO";
					return true;
				}
			}
			if (_comparer.Compare(key, "Proxy User") == 0)
			{
				if (base.Remove(key))
				{
					_ProxyUser = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Pseudo Columns") == 0)
			{
				if (base.Remove(key))
				{
					_PseudoColumns = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Readonly") == 0)
			{
				if (base.Remove(key))
				{
					_Readonly = false;
					return true;
				}
			}
			if (_comparer.Compare(key, "Row Scan Depth") == 0)
			{
				if (base.Remove(key))
				{
					_RowScanDepth = 50;
					return true;
				}
			}
			if (_comparer.Compare(key, "RTK") == 0)
			{
				if (base.Remove(key))
				{
					_RTK = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Shared Access Signature") == 0)
			{
				if (base.Remove(key))
				{
					_SharedAccessSignature = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "SSL Server Cert") == 0)
			{
				if (base.Remove(key))
				{
					_SSLServerCert = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Tables") == 0)
			{
				if (base.Remove(key))
				{
					_Tables = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Timeout") == 0)
			{
				if (base.Remove(key))
				{
					_Timeout = 60;
					return true;
				}
			}
			if (_comparer.Compare(key, "Type Detection Scheme") == 0)
			{
				if (base.Remove(key))
				{
					_TypeDetectionScheme = "RowScan";
					return true;
				}
			}
			if (_comparer.Compare(key, "User Defined Views") == 0)
			{
				if (base.Remove(key))
				{
					_UserDefinedViews = "";
					return true;
				}
			}
			if (_comparer.Compare(key, "Use SSL") == 0)
			{
				if (base.Remove(key))
				{
					_UseSSL = true;
					return true;
				}
			}
			if (_comparer.Compare(key, "Verbosity") == 0)
			{
				if (base.Remove(key))
				{
					_Verbosity = "1";
					return true;
				}
			}
			if (_comparer.Compare(key, "Views") == 0)
			{
				if (base.Remove(key))
				{
					_Views = "";
					return true;
				}
			}
			// Reached for unknown names and for known names the base dictionary did not hold. In
			// the second case the field keeps its current value.
			return false;
		}

		/// <summary>
		/// Answers whether a keyword is recognised, not whether it has been set. Each documented
		/// property matches in either its compact form ("CacheTolerance") or its spaced form
		/// ("Cache Tolerance"), whatever the stored state. Unlike TryGetValue, no whitespace is
		/// stripped here, so "Cache  Tolerance" with two spaces fails both tests.
		/// </summary>
		public override bool ContainsKey(string keyword)
		{
			if (_comparer.Compare(keyword, "AccessKey") == 0  || _comparer.Compare(keyword, "Access Key") == 0 )
			{
				return true;
			}
			// For one-word names both comparisons use the same text, so the second test never
			// changes the result.
			if (_comparer.Compare(keyword, "Account") == 0  || _comparer.Compare(keyword, "Account") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "AuthScheme") == 0  || _comparer.Compare(keyword, "Auth Scheme") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "AutoCache") == 0  || _comparer.Compare(keyword, "Auto Cache") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "Backend") == 0  || _comparer.Compare(keyword, "Backend") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "BrowsableSchemas") == 0  || _comparer.Compare(keyword, "Browsable Schemas") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "CacheConnection") == 0  || _comparer.Compare(keyword, "Cache Connection") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "CacheLocation") == 0  || _comparer.Compare(keyword, "Cache Location") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "CacheMetadata") == 0  || _comparer.Compare(keyword, "Cache Metadata") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "CacheProvider") == 0  || _comparer.Compare(keyword, "Cache Provider") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "CacheTolerance") == 0  || _comparer.Compare(keyword, "Cache Tolerance") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "FirewallPassword") == 0  || _comparer.Compare(keyword, "Firewall Password") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "FirewallPort") == 0  || _comparer.Compare(keyword, "Firewall Port") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "FirewallServer") == 0  || _comparer.Compare(keyword, "Firewall Server") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "FirewallType") == 0  || _comparer.Compare(keyword, "Firewall Type") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "FirewallUser") == 0  || _comparer.Compare(keyword, "Firewall User") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "GenerateSchemaFiles") == 0  || _comparer.Compare(keyword, "Generate Schema Files") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "Location") == 0  || _comparer.Compare(keyword, "Location") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "Logfile") == 0  || _comparer.Compare(keyword, "Logfile") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "LogModules") == 0  || _comparer.Compare(keyword, "Log Modules") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "MaximumColumnSize") == 0  || _comparer.Compare(keyword, "Maximum Column Size") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "MaxLogFileCount") == 0  || _comparer.Compare(keyword, "Max Log File Count") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "MaxLogFileSize") == 0  || _comparer.Compare(keyword, "Max Log File Size") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "MaxRows") == 0  || _comparer.Compare(keyword, "Max Rows") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "Offline") == 0  || _comparer.Compare(keyword, "Offline") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "Other") == 0  || _comparer.Compare(keyword, "Other") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "ProxyAuthScheme") == 0  || _comparer.Compare(keyword, "Proxy Auth Scheme") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "ProxyAutoDetect") == 0  || _comparer.Compare(keyword, "Proxy Auto Detect") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "ProxyExceptions") == 0  || _comparer.Compare(keyword, "Proxy Exceptions") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "ProxyPassword") == 0  || _comparer.Compare(keyword, "Proxy Password") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "ProxyPort") == 0  || _comparer.Compare(keyword, "Proxy Port") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "ProxyServer") == 0  || _comparer.Compare(keyword, "Proxy Server") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "ProxySSLType") == 0  || _comparer.Compare(keyword, "Proxy SSL Type") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "ProxyUser") == 0  || _comparer.Compare(keyword, "Proxy User") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "PseudoColumns") == 0  || _comparer.Compare(keyword, "Pseudo Columns") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "Readonly") == 0  || _comparer.Compare(keyword, "Readonly") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "RowScanDepth") == 0  || _comparer.Compare(keyword, "Row Scan Depth") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "RTK") == 0  || _comparer.Compare(keyword, "RTK") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "SharedAccessSignature") == 0  || _comparer.Compare(keyword, "Shared Access Signature") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "SSLServerCert") == 0  || _comparer.Compare(keyword, "SSL Server Cert") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "Tables") == 0  || _comparer.Compare(keyword, "Tables") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "Timeout") == 0  || _comparer.Compare(keyword, "Timeout") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "TypeDetectionScheme") == 0  || _comparer.Compare(keyword, "Type Detection Scheme") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "UserDefinedViews") == 0  || _comparer.Compare(keyword, "User Defined Views") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "UseSSL") == 0  || _comparer.Compare(keyword, "Use SSL") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "Verbosity") == 0  || _comparer.Compare(keyword, "Verbosity") == 0 )
			{
				return true;
			}
			if (_comparer.Compare(keyword, "Views") == 0  || _comparer.Compare(keyword, "Views") == 0 )
			{
				return true;
			}
			// Anything else is looked up in the base dictionary, which SetValue fills only under
			// the spaced names. Whitelisted and "_persist_" keys live in UndocumentedProperties,
			// which this method does not consult.
			return base.ContainsKey(keyword);
		}

		/// <summary>
		/// Builds the exception but does not throw it, so callers write throw InvalidKeyword(key)
		/// and the throw stays at the call site in the indexer.
		/// </summary>
		private Exception InvalidKeyword(string keyword)
		{
			const string error = "Keyword not supported: '{0}'";
			// The message embeds the key exactly as the caller passed it, before any whitespace
			// removal or lowercasing, since TryGetValue and TrySetValue only change their own
			// copy.
			return new ArgumentException(Util.StringUtil.Format(error, new object[] {keyword}));
		}

		/// <summary>
		/// Writes through base[key], the base class indexer, rather than this[key]. Going through
		/// this class's indexer would call TrySetValue, which calls the property setter, which
		/// calls SetValue again without end.
		/// </summary>
		private void SetValue(string key, object value)
		{
			// Values are stored as strings. Convert.ToString uses the current culture here, unlike
			// the invariant formatting in the ConnectionString getter.
			base[key] = value == null ? null : Convert.ToString(value);
		}

		/// <summary>
		/// Normalises the key and matches it against each compact property name, returning the live
		/// property value boxed as its own type: string, bool or int. Example: "Row Scan Depth"
		/// becomes "rowscandepth" and yields the int 50 on a fresh builder. Whitelisted and
		/// "_persist_" keys return true even when unset, with a null value; any other key returns
		/// false. A null key throws from Regex.Replace before any lookup.
		/// </summary>
		public override bool TryGetValue(string key, out object value)
		{
			// Remove all whitespace from the keyword
			key = regex.Replace(key, string.Empty).ToLowerInvariant();

			// Set before the checks so that the false path hands back null.
			value = null;
			if (_comparer.Compare(key, "accesskey") == 0)
			{
				value = AccessKey;
				return true;
			}
			if (_comparer.Compare(key, "account") == 0)
			{
				value = Account;
				return true;
			}
			if (_comparer.Compare(key, "authscheme") == 0)
			{
				value = AuthScheme;
				return true;
			}
			if (_comparer.Compare(key, "autocache") == 0)
			{
				value = AutoCache;
				return true;
			}
			if (_comparer.Compare(key, "backend") == 0)
			{
				value = Backend;
				return true;
			}
			if (_comparer.Compare(key, "browsableschemas") == 0)
			{
				value = BrowsableSchemas;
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
			if (_comparer.Compare(key, "cachetolerance") == 0)
			{
				value = CacheTolerance;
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
			if (_comparer.Compare(key, "generateschemafiles") == 0)
			{
				value = GenerateSchemaFiles;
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
			if (_comparer.Compare(key, "logmodules") == 0)
			{
				value = LogModules;
				return true;
			}
			if (_comparer.Compare(key, "maximumcolumnsize") == 0)
			{
				value = MaximumColumnSize;
				return true;
			}
			if (_comparer.Compare(key, "maxlogfilecount") == 0)
			{
				value = MaxLogFileCount;
				return true;
			}
			if (_comparer.Compare(key, "maxlogfilesize") == 0)
			{
				value = MaxLogFileSize;
				return true;
			}
			if (_comparer.Compare(key, "maxrows") == 0)
			{
				value = MaxRows;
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
			if (_comparer.Compare(key, "proxyexceptions") == 0)
			{
				value = ProxyExceptions;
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
			if (_comparer.Compare(key, "readonly") == 0)
			{
				value = Readonly;
				return true;
			}
			if (_comparer.Compare(key, "rowscandepth") == 0)
			{
				value = RowScanDepth;
				return true;
			}
			if (_comparer.Compare(key, "rtk") == 0)
			{
				value = RTK;
				return true;
			}
			if (_comparer.Compare(key, "sharedaccesssignature") == 0)
			{
				value = SharedAccessSignature;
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
			if (_comparer.Compare(key, "typedetectionscheme") == 0)
			{
				value = TypeDetectionScheme;
				return true;
			}
			if (_comparer.Compare(key, "userdefinedviews") == 0)
			{
				value = UserDefinedViews;
				return true;
			}
			if (_comparer.Compare(key, "usessl") == 0)
			{
				value = UseSSL;
				return true;
			}
			if (_comparer.Compare(key, "verbosity") == 0)
			{
				value = Verbosity;
				return true;
			}
			if (_comparer.Compare(key, "views") == 0)
			{
				value = Views;
				return true;
			}
			// The whitelist holds lowercase names without spaces, and List.Contains compares
			// ordinally, so the normalisation above is what makes a match possible.
			if (ProviderUndocumentedPropertyList.Contains(key))
			{
				if (UndocumentedProperties.ContainsKey(key))
				{
					value = UndocumentedProperties[key];
				}
				else
				{
					// A recognised but unset name still reports success, so the indexer returns
					// null instead of throwing.
					value = null;
				}
				return true;
			}
			else
			{
				// The prefix check runs on the normalised key, so "_Persist_ Foo" becomes
				// "_persist_foo" and matches. Any name with this prefix is accepted, not just
				// names from a fixed list.
				if (key.StartsWith("_persist_"))
				{
					value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
					return true;
				}
				// The indexer turns this false into the keyword ArgumentException.
				return false;
			}
		}

		/// <summary>
		/// Creates the dictionary lazily, so Clear can reset it by nulling the field. It is
		/// internal, so other code in the assembly can read or change entries directly. Such writes
		/// need lowercase, space-free keys to stay visible to TryGetValue and the ConnectionString
		/// getter.
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties
		{
			get
			{
				// Because Clear sets the field to null, a cleared builder gets a new empty
				// dictionary on its next access here.
				if (_undocumentedProperties == null)
				{
					_undocumentedProperties = new Dictionary<string, string>();
				}
				return _undocumentedProperties;
			}
		}

		/// <summary>
		/// Lazy per-instance whitelist: each builder creates its own list on first use and keeps it
		/// through Clear.
		/// </summary>
		private List<string> ProviderUndocumentedPropertyList
		{
			get
			{
				if (_providerUndocumentedPropertyList == null)
				{
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				}
				return _providerUndocumentedPropertyList;
			}
		}

		/// <summary>
		/// Returns a new list on every call, so instances never share one list. Every entry is
		/// lowercase with no whitespace, the same shape TryGetValue and TrySetValue produce, which
		/// the ordinal List.Contains checks require. The order here is the order in which
		/// undocumented pairs appear in ConnectionString.
		/// </summary>
		private static List<String> GetDefaultUndocumentedPropertyList()
		{
			return new List<String>(new string[]{
				"allowloadlocalinfile",
				"allowlocalinfile",
				"allownormalizebitasbool",
				"allowreadonlycolumnsinupdate",
				"appendzerosuffixtodecimal",
				"batchsize",
				"booleanasbit",
				"booleancolumnsize",
				"cachecommandtimeout",
				"cachedbhaspoolingenabled",
				"cachedriver",
				"cacheoptions",
				"cacheschema",
				"cachestatusconnection",
				"cachestatusprovider",
				"cachetransactionsize",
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
				"customizeddefaultschemaname",
				"customizedlog",
				"database",
				"datestringformat",
				"datetimestringformat",
				"dbtable",
				"defaultcolumnsize",
				"defaultdecimalprecision",
				"defaultdecimalscale",
				"defaultdomain",
				"defaultlongvarcharcolumnsize",
				"defaulttimestampscale",
				"directquerylimit",
				"disabletelemetry",
				"driver",
				"driverconfigonly",
				"emptydatevalue",
				"enabledscripttypes",
				"enableforeignkeydetection",
				"enableloosecriteriaevaluation",
				"enablemultipesyncs",
				"enablepowerbicriteriamodifier",
				"encalgo",
				"enciv",
				"enckey",
				"enckeylen",
				"excludeembeddedschemas",
				"executestoredprocforschema",
				"fetchsize",
				"hideconnectionstringinlog",
				"hidecustomerdatainexceptions",
				"hideproperties",
				"identifierquotestring",
				"ignoretypeerrors",
				"ignoretypes",
				"includedualtable",
				"includesynonyms",
				"invariantdecimalstring",
				"jar",
				"jdbcdriverclassname",
				"jdbcurl",
				"limitkeysize",
				"logprefix",
				"mapbiginttovarchar",
				"maptoint",
				"maptolongvarchar",
				"maptowvarchar",
				"maxkeycolumnsize",
				"maxprecision",
				"maxthreads",
				"metadatabidiformatstr",
				"minimumdatetime",
				"oauthencryptkey",
				"odadriverclass",
				"odajndiname",
				"odapassword",
				"odapropertyconfigid",
				"odaurl",
				"odauser",
				"oemkey",
				"password",
				"pli",
				"poolidletimeout",
				"poolmaxsize",
				"poolminsize",
				"poolwaittime",
				"preferreddateformats",
				"preloaddatalocation",
				"prompt",
				"providerpermissions",
				"pwd",
				"query",
				"querycache",
				"remarksreporting",
				"replaceinvaliddateswithnull",
				"replaceinvalidtypeswithnull",
				"replicateignoredeletederrors",
				"replicateinterval",
				"replicatestartdate",
				"reportmetadataexceptions",
				"returncatalog",
				"returnschema",
				"returnviewsastables",
				"schemacacheduration",
				"selectmethod",
				"setbigstringtryclob",
				"sqldbmsname",
				"sslcert",
				"supportaccesslinkedmode",
				"supportenhancedsql",
				"supportnativedatatype",
				"supportscatalogsintabledefinitions",
				"supportsschemasintabledefinitions",
				"testpooledconnection",
				"throwskeynotfound",
				"timestringformat",
				"transactionasbatch",
				"uid",
				"uppercaseidentifiers",
				"url",
				"usecacheinaccesslinkedmode",
				"usecolumnlabelascolumnname",
				"useconnectionpooling",
				"useinternalsecurityapi",
				"user",
				"useragent",
				"username",
				"userviewsschemaname",
				"validatestoredprocedureparameters"});
		}

		/// <summary>
		/// Counterpart of TryGetValue for writes. It normalises the key, converts the value to the
		/// property's type and assigns through the property, so both the field and the base
		/// dictionary update. Conversion errors are not caught: Convert.ToInt32("abc") throws
		/// FormatException and a number beyond Int32 range throws OverflowException, leaving the
		/// target unchanged. Unknown keys return false.
		/// </summary>
		private bool TrySetValue(string key, object value)
		{
			// Example: " Proxy  Port " becomes "proxyport", which matches the ProxyPort branch
			// below.
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			if (_comparer.Compare(key, "accesskey") == 0)
			{
				// Convert.ToString turns a null value into an empty string, so setting a string
				// key to null through the indexer stores "" rather than null.
				AccessKey = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "account") == 0)
			{
				Account = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "authscheme") == 0)
			{
				AuthScheme = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "autocache") == 0)
			{
				// Convert.ToBoolean accepts a bool, or the text "True" or "False" in any case.
				// Text such as "1" or "yes" throws FormatException, and a null value becomes
				// false.
				AutoCache = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "backend") == 0)
			{
				Backend = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "browsableschemas") == 0)
			{
				BrowsableSchemas = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "cacheconnection") == 0)
			{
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
			if (_comparer.Compare(key, "cachetolerance") == 0)
			{
				// Convert.ToInt32 parses text with the current culture and maps null to 0. So a
				// null Cache Tolerance becomes 0, not the default 600.
				CacheTolerance = Convert.ToInt32(value);
				return true;
			}
			if (_comparer.Compare(key, "firewallpassword") == 0)
			{
				FirewallPassword = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "firewallport") == 0)
			{
				FirewallPort = Convert.ToInt32(value);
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
			if (_comparer.Compare(key, "generateschemafiles") == 0)
			{
				GenerateSchemaFiles = Convert.ToString(value);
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
			if (_comparer.Compare(key, "logmodules") == 0)
			{
				LogModules = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "maximumcolumnsize") == 0)
			{
				MaximumColumnSize = Convert.ToInt32(value);
				return true;
			}
			if (_comparer.Compare(key, "maxlogfilecount") == 0)
			{
				MaxLogFileCount = Convert.ToInt32(value);
				return true;
			}
			if (_comparer.Compare(key, "maxlogfilesize") == 0)
			{
				MaxLogFileSize = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "maxrows") == 0)
			{
				MaxRows = Convert.ToInt32(value);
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
			if (_comparer.Compare(key, "proxyexceptions") == 0)
			{
				ProxyExceptions = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "proxypassword") == 0)
			{
				ProxyPassword = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "proxyport") == 0)
			{
				ProxyPort = Convert.ToInt32(value);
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
			if (_comparer.Compare(key, "readonly") == 0)
			{
				Readonly = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "rowscandepth") == 0)
			{
				RowScanDepth = Convert.ToInt32(value);
				return true;
			}
			if (_comparer.Compare(key, "rtk") == 0)
			{
				RTK = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "sharedaccesssignature") == 0)
			{
				SharedAccessSignature = Convert.ToString(value);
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
				Timeout = Convert.ToInt32(value);
				return true;
			}
			if (_comparer.Compare(key, "typedetectionscheme") == 0)
			{
				TypeDetectionScheme = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "userdefinedviews") == 0)
			{
				UserDefinedViews = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "usessl") == 0)
			{
				UseSSL = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "verbosity") == 0)
			{
				Verbosity = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "views") == 0)
			{
				Views = Convert.ToString(value);
				return true;
			}
			// Whitelisted names and any "_persist_" key are stored as strings in
			// UndocumentedProperties and not in the base dictionary. So ContainsKey and Keys do
			// not report them.
			if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
			{
				if (UndocumentedProperties.ContainsKey(key))
				{
					// Overwrites an existing entry. Dictionary.Add in the other branch would throw
					// on a duplicate key, which is why ContainsKey is tested first.
					UndocumentedProperties[key] = Convert.ToString(value);
				}
				else
				{
					UndocumentedProperties.Add(key, Convert.ToString(value));
				}
				return true;
			}
			// Unknown names are rejected rather than stored, so a misspelt option surfaces as an
			// error through the indexer.
			return false;
		}
		/// <summary>
		/// Shared \s+ pattern. Replacing each run of whitespace with nothing removes spaces, tabs
		/// and line breaks anywhere in a key, not just at its ends, so "Max Log File Size" becomes
		/// "MaxLogFileSize" before lowercasing.
		/// </summary>
		private static Regex regex = new Regex("\\s+");
	}
}
