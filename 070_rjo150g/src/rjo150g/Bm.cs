/*
 * Holds the settings for a directory-server data connection as a DbConnectionStringBuilder in
 * which every keyword has a typed property backed by a private field. Each property setter updates
 * its field and then writes the value's string form into the inherited dictionary under the
 * property's display-name keyword, which keeps the fields and the connection string in step. Clear
 * and Remove put fields back to the same defaults the DefaultValue attributes declare. The indexer
 * and Keys give generic callers a dictionary view of the same settings. The constructors run Clear
 * before applying a connection string, and two lazily built lists (extra properties and
 * undocumented property names) sit beside the fixed keyword set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace rjo150g
{
	[DefaultProperty("User")]
	[TypeConverter(typeof(BD))]
	internal partial class Bm : DbConnectionStringBuilder
	{
		
		/// <summary>
		/// Passes an empty string on, which SetConnectionString sends to the I() branch instead of
		/// assigning an empty connection string.
		/// </summary>
		public Bm()
			: this("")
		{
		}
		
		/// <summary>
		/// Cache for Keys. It is built on the first read of Keys and reused afterwards, because the
		/// keyword set never changes.
		/// </summary>
		private ReadOnlyCollection<string> keyList = null;
		
		/// <summary>
		/// Ordinal, case-insensitive comparer used by Remove to match a keyword against each known
		/// name, so "port", "PORT" and "Port" all pick the same branch.
		/// </summary>
		private StringComparer keyComparer = StringComparer.OrdinalIgnoreCase;
		
		public Bm(string connectionString)
		{
			// This override empties the base dictionary, resets the typed fields and drops the
			// additional-properties dictionary.
			Clear();
			// Runs after Clear, so any keyword the text leaves out keeps the default Clear
			// assigned to its field.
			this.SetConnectionString(connectionString);
		}
		
		public void SetConnectionString(string connectionString)
		{
			// Null and "" are treated alike. Both take the first branch, which assigns the result
			// of I() rather than the given text. Any other text goes unchanged to the inherited
			// ConnectionString property.
			bool hasValue = !string.IsNullOrEmpty(connectionString);
			if (!hasValue)
			{
				this.ConnectionString = this.I();
			}
			else
			{
				this.ConnectionString = connectionString;
			}
		}
		
		/// <summary>
		/// Every typed property below follows the same pattern. The getter returns the private
		/// field. The setter updates the field, then calls StoreValue with the DisplayName text as
		/// the keyword, so that text must match the Keys list and the Remove branch. The default
		/// "SIMPLE" must also agree with the values Clear and Remove assign directly to the field.
		/// </summary>
		[DisplayName("Auth Mechanism")]
		[Bn]
		[Description("The authentication mechanism to be used when connecting to the LDAP server.")]
		[TypeConverter(typeof(Br))]
		[DefaultValue("SIMPLE")]
		[Category("Authentication")]
		[BC("SIMPLE,DIGESTMD5,NEGOTIATE")]
		[RefreshProperties(RefreshProperties.All)]
		public string AuthMechanism
		{
			// Reads the field, not the dictionary entry, so after Clear this returns "SIMPLE" even
			// though the dictionary no longer holds the keyword.
			get
			{
				string value = authMechanism;
				return value;
			}
			set
			{
				authMechanism = value;
				// The field is set first and the dictionary second. A null value leaves the field
				// null but is stored as "", because Convert.ToString on a null object yields an
				// empty string.
				this.StoreValue("Auth Mechanism", value);
			}
		}
		
		[DisplayName("Auto Cache")]
		[Description("The AutoCache property controls automatic caching of data.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue(false)]
		public bool AutoCache
		{
			get
			{
				bool value = autoCache;
				return value;
			}
			set
			{
				autoCache = value;
				// A bool reaches the dictionary as its Convert.ToString text, so true is stored as
				// "True" and false as "False", while the field keeps the bool.
				this.StoreValue("Auto Cache", value);
			}
		}
		
		[DisplayName("Base DN")]
		[Category("Authentication")]
		[DefaultValue("")]
		[Bn]
		[Description("The base portion of the distinguished name, used for limiting results to specific subtrees.")]
		[RefreshProperties(RefreshProperties.All)]
		public string BaseDN
		{
			get
			{
				string value = baseDN;
				return value;
			}
			set
			{
				baseDN = value;
				// The setter stores the text unchecked. Any string, including "", is accepted and
				// written into the dictionary.
				this.StoreValue("Base DN", value);
			}
		}
		
		[Description("The connection string for the cache database.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Caching")]
		[DisplayName("Cache Connection")]
		public string CacheConnection
		{
			get
			{
				string value = cacheConnection;
				return value;
			}
			set
			{
				cacheConnection = value;
				this.StoreValue("Cache Connection", value);
			}
		}
		
		[DisplayName("Cache Location")]
		[Description("Specifies the path to the cache when caching to a file.")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string CacheLocation
		{
			get
			{
				string value = cacheLocation;
				return value;
			}
			set
			{
				cacheLocation = value;
				this.StoreValue("Cache Location", value);
			}
		}
		
		[Category("Caching")]
		[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Cache Metadata")]
		[DefaultValue(false)]
		public bool CacheMetadata
		{
			get
			{
				bool value = cacheMetadata;
				return value;
			}
			set
			{
				cacheMetadata = value;
				// Same bool handling as Auto Cache: the default false is restored by Clear and
				// Remove, not read from the attribute.
				this.StoreValue("Cache Metadata", value);
			}
		}
		
		/// <summary>
		/// PasswordPropertyText only masks the value in a property grid. The setter still stores it
		/// in the dictionary, and so in the connection string, like any other keyword.
		/// </summary>
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("A password, if authentication is required to connect through a firewall.")]
		[Category("Firewall")]
		[DisplayName("Firewall Password")]
		public string FirewallPassword
		{
			get
			{
				string value = firewallPassword;
				return value;
			}
			set
			{
				firewallPassword = value;
				this.StoreValue("Firewall Password", value);
			}
		}
		
		/// <summary>
		/// Held as text with default "", so an unset port is the empty string rather than zero.
		/// Nothing here parses the value or checks its range.
		/// </summary>
		[DefaultValue("")]
		[Category("Firewall")]
		[DisplayName("Firewall Port")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		public string FirewallPort
		{
			get
			{
				string value = firewallPort;
				return value;
			}
			set
			{
				firewallPort = value;
				this.StoreValue("Firewall Port", value);
			}
		}
		
		[DisplayName("Firewall Server")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		[DefaultValue("")]
		public string FirewallServer
		{
			get
			{
				string value = firewallServer;
				return value;
			}
			set
			{
				firewallServer = value;
				this.StoreValue("Firewall Server", value);
			}
		}
		
		/// <summary>
		/// The default "NONE" is one of the listed names and must match the value Clear and Remove
		/// restore.
		/// </summary>
		[Description("The type of firewall to connect through.")]
		[BC("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[TypeConverter(typeof(Br))]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Firewall Type")]
		[Category("Firewall")]
		[DefaultValue("NONE")]
		public string FirewallType
		{
			get
			{
				string value = firewallType;
				return value;
			}
			set
			{
				firewallType = value;
				this.StoreValue("Firewall Type", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[Description("The user name to authenticate with the firewall.")]
		[DisplayName("Firewall User")]
		[Category("Firewall")]
		[DefaultValue("")]
		public string FirewallUser
		{
			get
			{
				string value = firewallUser;
				return value;
			}
			set
			{
				firewallUser = value;
				this.StoreValue("Firewall User", value);
			}
		}
		
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description("Whether or not to follow LDAP referrals returned by the LDAP server.")]
		[DisplayName("Follow Referrals")]
		public bool FollowReferrals
		{
			get
			{
				bool value = followReferrals;
				return value;
			}
			set
			{
				followReferrals = value;
				this.StoreValue("Follow Referrals", value);
			}
		}
		
		[DisplayName("Include Dual Table")]
		[Category("")]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool IncludeDualTable
		{
			get
			{
				bool value = includeDualTable;
				return value;
			}
			set
			{
				includeDualTable = value;
				this.StoreValue("Include Dual Table", value);
			}
		}
		
		/// <summary>
		/// Numeric in meaning but held as text with default "255". Non-numeric input is accepted
		/// and stored unchanged.
		/// </summary>
		[Category("")]
		[DefaultValue("255")]
		[Description("The maximum length of a primary key column.")]
		[DisplayName("Limit Key Size")]
		[RefreshProperties(RefreshProperties.All)]
		public string LimitKeySize
		{
			get
			{
				string value = limitKeySize;
				return value;
			}
			set
			{
				limitKeySize = value;
				this.StoreValue("Limit Key Size", value);
			}
		}
		
		/// <summary>
		/// Plain text property whose setter, like the others, writes the path into the dictionary
		/// without checking whether it exists.
		/// </summary>
		[DisplayName("Location")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[Editor(typeof(Bo), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Schema")]
		public string Location
		{
			get
			{
				string value = location;
				return value;
			}
			set
			{
				location = value;
				this.StoreValue("Location", value);
			}
		}
		
		/// <summary>
		/// Stored as given. Nothing in this class opens or checks the path.
		/// </summary>
		[Description("A path to the log file.")]
		[DefaultValue("")]
		[Category("Logging")]
		[DisplayName("Logfile")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(BF), typeof(System.Drawing.Design.UITypeEditor))]
		public string Logfile
		{
			get
			{
				string value = logfile;
				return value;
			}
			set
			{
				logfile = value;
				this.StoreValue("Logfile", value);
			}
		}
		
		[DisplayName("Map To Int")]
		[Category("")]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool MapToInt
		{
			get
			{
				bool value = mapToInt;
				return value;
			}
			set
			{
				mapToInt = value;
				this.StoreValue("Map To Int", value);
			}
		}
		
		/// <summary>
		/// The default "-1" is text, so Clear and Remove restore the string "-1", not a number.
		/// </summary>
		[DefaultValue("-1")]
		[Category("")]
		[DisplayName("Map To Long Varchar")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		public string MapToLongVarchar
		{
			get
			{
				string value = mapToLongVarchar;
				return value;
			}
			set
			{
				mapToLongVarchar = value;
				this.StoreValue("Map To Long Varchar", value);
			}
		}
		
		/// <summary>
		/// One of the two bool properties whose default is true (Proxy Auto Detect is the other),
		/// so Clear and Remove set its field to true rather than false.
		/// </summary>
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		[Category("")]
		[DisplayName("Map To WVarchar")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		public bool MapToWVarchar
		{
			get
			{
				bool value = mapToWVarchar;
				return value;
			}
			set
			{
				mapToWVarchar = value;
				this.StoreValue("Map To WVarchar", value);
			}
		}
		
		[DefaultValue("16000")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The maximum column size.")]
		[Category("")]
		[DisplayName("Maximum Column Size")]
		public string MaximumColumnSize
		{
			get
			{
				string value = maximumColumnSize;
				return value;
			}
			set
			{
				maximumColumnSize = value;
				this.StoreValue("Maximum Column Size", value);
			}
		}
		
		/// <summary>
		/// A size such as "10MB" is kept as raw text and is not converted to a byte count here.
		/// </summary>
		[Category("Logging")]
		[DefaultValue("")]
		[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[DisplayName("Max Log File Size")]
		[RefreshProperties(RefreshProperties.All)]
		public string MaxLogFileSize
		{
			get
			{
				string value = maxLogFileSize;
				return value;
			}
			set
			{
				maxLogFileSize = value;
				this.StoreValue("Max Log File Size", value);
			}
		}
		
		/// <summary>
		/// Bool keyword stored as "True" or "False". Its default false comes from Clear and Remove.
		/// </summary>
		[DisplayName("Offline")]
		[DefaultValue(false)]
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		public bool Offline
		{
			get
			{
				bool value = offline;
				return value;
			}
			set
			{
				offline = value;
				this.StoreValue("Offline", value);
			}
		}
		
		[DisplayName("Other")]
		[DefaultValue("")]
		[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		public string Other
		{
			get
			{
				string value = other;
				return value;
			}
			set
			{
				other = value;
				this.StoreValue("Other", value);
			}
		}
		
		/// <summary>
		/// Same masking-only behaviour as Firewall Password: the text is still written into the
		/// dictionary by StoreValue.
		/// </summary>
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DisplayName("Password")]
		[PasswordPropertyText(true)]
		[Description("The password for the distinguished name of the specified user.")]
		[Bn]
		public string Password
		{
			get
			{
				string value = password;
				return value;
			}
			set
			{
				password = value;
				this.StoreValue("Password", value);
			}
		}
		
		/// <summary>
		/// The default "389" is held as text, so comparisons against it are string comparisons.
		/// </summary>
		[DefaultValue("389")]
		[Bn]
		[Description("The port the LDAP server is running on.")]
		[Category("Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Port")]
		public string Port
		{
			get
			{
				string value = port;
				return value;
			}
			set
			{
				port = value;
				this.StoreValue("Port", value);
			}
		}
		
		/// <summary>
		/// The DefaultValue is "" even though the attribute lists named schemes, and Clear and
		/// Remove also restore "". A name is only present when a caller sets one.
		/// </summary>
		[DisplayName("Proxy Auth Scheme")]
		[DefaultValue("")]
		[Category("Proxy")]
		[Description("The proxy server authorization scheme (default: BASIC).")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(Br))]
		[BC("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		public string ProxyAuthScheme
		{
			get
			{
				string value = proxyAuthScheme;
				return value;
			}
			set
			{
				proxyAuthScheme = value;
				this.StoreValue("Proxy Auth Scheme", value);
			}
		}
		
		/// <summary>
		/// Defaults to true, which Clear and Remove both restore directly on the field.
		/// </summary>
		[DisplayName("Proxy Auto Detect")]
		[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		[Category("Proxy")]
		public bool ProxyAutoDetect
		{
			get
			{
				bool value = proxyAutoDetect;
				return value;
			}
			set
			{
				proxyAutoDetect = value;
				this.StoreValue("Proxy Auto Detect", value);
			}
		}
		
		/// <summary>
		/// Written into the dictionary in the same way as the other password keywords.
		/// </summary>
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("A password, if authenticating with a proxy server.")]
		[Category("Proxy")]
		[DisplayName("Proxy Password")]
		public string ProxyPassword
		{
			get
			{
				string value = proxyPassword;
				return value;
			}
			set
			{
				proxyPassword = value;
				this.StoreValue("Proxy Password", value);
			}
		}
		
		[Category("Proxy")]
		[DefaultValue("")]
		[Description("The TCP port for the proxy ProxyServer (default: 80).")]
		[DisplayName("Proxy Port")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyPort
		{
			get
			{
				string value = proxyPort;
				return value;
			}
			set
			{
				proxyPort = value;
				this.StoreValue("Proxy Port", value);
			}
		}
		
		[DefaultValue("")]
		[Category("Proxy")]
		[DisplayName("Proxy Server")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		public string ProxyServer
		{
			get
			{
				string value = proxyServer;
				return value;
			}
			set
			{
				proxyServer = value;
				this.StoreValue("Proxy Server", value);
			}
		}
		
		/// <summary>
		/// Like Proxy Auth Scheme, it defaults to "" rather than to one of the listed names.
		/// </summary>
		[TypeConverter(typeof(Br))]
		[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Proxy SSL Type")]
		[DefaultValue("")]
		[Category("Proxy")]
		[BC("AUTO,ALWAYS,NEVER,TUNNEL")]
		public string ProxySSLType
		{
			get
			{
				string value = proxySSLType;
				return value;
			}
			set
			{
				proxySSLType = value;
				this.StoreValue("Proxy SSL Type", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Proxy User")]
		[Category("Proxy")]
		[DefaultValue("")]
		[Description("A user name, if authentication is to be used for the proxy.")]
		public string ProxyUser
		{
			get
			{
				string value = proxyUser;
				return value;
			}
			set
			{
				proxyUser = value;
				this.StoreValue("Proxy User", value);
			}
		}
		
		[DisplayName("Pseudo Columns")]
		[DefaultValue("")]
		[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		public string PseudoColumns
		{
			get
			{
				string value = pseudoColumns;
				return value;
			}
			set
			{
				pseudoColumns = value;
				this.StoreValue("Pseudo Columns", value);
			}
		}
		
		[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		[DisplayName("Query Cache")]
		[DefaultValue("")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		public string QueryCache
		{
			get
			{
				string value = queryCache;
				return value;
			}
			set
			{
				queryCache = value;
				this.StoreValue("Query Cache", value);
			}
		}
		
		/// <summary>
		/// The keyword is "Readonly" while the backing field is readOnlyAccess. Clear and Remove
		/// reset that field to false.
		/// </summary>
		[DisplayName("Readonly")]
		[DefaultValue(false)]
		[Category("")]
		[Description("You can use this property to enforce read-only access to LDAP from the provider.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Readonly
		{
			get
			{
				bool value = readOnlyAccess;
				return value;
			}
			set
			{
				readOnlyAccess = value;
				this.StoreValue("Readonly", value);
			}
		}
		
		/// <summary>
		/// The keyword "RTK" is backed by the runtimeKey field.
		/// </summary>
		[Description("The runtime key used for licensing.")]
		[DisplayName("RTK")]
		[Category("")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string RTK
		{
			get
			{
				string value = runtimeKey;
				return value;
			}
			set
			{
				runtimeKey = value;
				this.StoreValue("RTK", value);
			}
		}
		
		/// <summary>
		/// The default "WHOLESUBTREE" is one of the three listed names. Clear and Remove restore
		/// the same text.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[BC("WHOLESUBTREE,SINGLELEVEL,BASEOBJECT")]
		[Bn]
		[Description("Whether to limit the scope of the search to the whole subtree (BaseDN and all of its descendants), a single level (BaseDN and its direct descendants), or the base object (BaseDN only).")]
		[DisplayName("Scope")]
		[DefaultValue("WHOLESUBTREE")]
		[Category("Authentication")]
		[TypeConverter(typeof(Br))]
		public string Scope
		{
			get
			{
				string value = scope;
				return value;
			}
			set
			{
				scope = value;
				this.StoreValue("Scope", value);
			}
		}
		
		[Bn]
		[DefaultValue("")]
		[DisplayName("Server")]
		[Category("Authentication")]
		[Description("The domain name or IP of the LDAP server.")]
		[RefreshProperties(RefreshProperties.All)]
		public string Server
		{
			get
			{
				string value = server;
				return value;
			}
			set
			{
				server = value;
				this.StoreValue("Server", value);
			}
		}
		
		/// <summary>
		/// Held as a single string that may span several lines. It is stored whole under "SSL
		/// Cert".
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DisplayName("SSL Cert")]
		[DefaultValue("")]
		[Category("")]
		[Description("The certificate to be accepted from the server when connecting using SSL.")]
		public string SSLCert
		{
			get
			{
				string value = sslCert;
				return value;
			}
			set
			{
				sslCert = value;
				this.StoreValue("SSL Cert", value);
			}
		}
		
		/// <summary>
		/// The comma-separated list is kept as one string. Nothing here splits it into table names.
		/// </summary>
		[Category("Schema")]
		[DefaultValue("")]
		[DisplayName("Tables")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		public string Tables
		{
			get
			{
				string value = tables;
				return value;
			}
			set
			{
				tables = value;
				this.StoreValue("Tables", value);
			}
		}
		
		/// <summary>
		/// Defaults to "60" as text. The lowercase "timeout" also appears in the built-in
		/// undocumented-name list.
		/// </summary>
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		[DisplayName("Timeout")]
		[DefaultValue("60")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		public string Timeout
		{
			get
			{
				string value = timeout;
				return value;
			}
			set
			{
				timeout = value;
				this.StoreValue("Timeout", value);
			}
		}
		
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DisplayName("Upper Case Identifiers")]
		[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		public bool UpperCaseIdentifiers
		{
			get
			{
				bool value = upperCaseIdentifiers;
				return value;
			}
			set
			{
				upperCaseIdentifiers = value;
				this.StoreValue("Upper Case Identifiers", value);
			}
		}
		
		/// <summary>
		/// The class-level DefaultProperty names this property, so designers that honour that
		/// attribute select User first.
		/// </summary>
		[DefaultValue("")]
		[Bn]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("User")]
		[Description("The distinguished name of a user.")]
		[Category("Authentication")]
		public string User
		{
			get
			{
				string value = user;
				return value;
			}
			set
			{
				user = value;
				this.StoreValue("User", value);
			}
		}
		
		/// <summary>
		/// The default "1" is text, restored by Clear and Remove.
		/// </summary>
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Verbosity")]
		[Category("Logging")]
		[DefaultValue("1")]
		public string Verbosity
		{
			get
			{
				string value = verbosity;
				return value;
			}
			set
			{
				verbosity = value;
				this.StoreValue("Verbosity", value);
			}
		}
		
		/// <summary>
		/// The default "2" is text, restored by Clear and Remove.
		/// </summary>
		[DefaultValue("2")]
		[Description("The LDAP version used to connect to and communicate with the server.")]
		[Category("Authentication")]
		[DisplayName("Version")]
		[RefreshProperties(RefreshProperties.All)]
		[Bn]
		public string Version
		{
			get
			{
				string value = version;
				return value;
			}
			set
			{
				version = value;
				this.StoreValue("Version", value);
			}
		}
		
		public override object this[string keyword]
		{
			get
			{
				object value = null;
				object result;
				// The lookup goes through TryGetValue. When it reports no value, the getter throws
				// the ArgumentException from KeywordNotSupported instead of returning null.
				bool notFound = !TryGetValue(keyword, out value);
				if (!notFound)
				{
					result = value;
				}
				else
				{
					throw this.KeywordNotSupported(keyword);
				}
				return result;
			}
			set
			{
				// Assignment is handed to m. A false result means the keyword was not accepted,
				// and an ArgumentException naming it is thrown. This setter writes nothing itself.
				bool stored = this.m(keyword, value);
				if (!stored)
				{
					throw this.KeywordNotSupported(keyword);
				}
			}
		}
		
		/// <summary>
		/// Empties the inherited dictionary first, then assigns each setting field directly instead
		/// of going through the setters. Because of that, no defaults are written back and
		/// ConnectionString is empty afterwards. The values here must match the DefaultValue
		/// attributes and the Remove branches. The undocumented-name list and the Keys cache are
		/// left as they are.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			authMechanism = "SIMPLE";
			autoCache = false;
			baseDN = "";
			cacheConnection = "";
			cacheLocation = "";
			cacheMetadata = false;
			firewallPassword = "";
			firewallPort = "";
			firewallServer = "";
			firewallType = "NONE";
			firewallUser = "";
			followReferrals = false;
			includeDualTable = false;
			limitKeySize = "255";
			location = "";
			logfile = "";
			mapToInt = false;
			mapToLongVarchar = "-1";
			mapToWVarchar = true;
			maximumColumnSize = "16000";
			maxLogFileSize = "";
			offline = false;
			other = "";
			password = "";
			port = "389";
			proxyAuthScheme = "";
			proxyAutoDetect = true;
			proxyPassword = "";
			proxyPort = "";
			proxyServer = "";
			proxySSLType = "";
			proxyUser = "";
			pseudoColumns = "";
			queryCache = "";
			readOnlyAccess = false;
			runtimeKey = "";
			scope = "WHOLESUBTREE";
			server = "";
			sslCert = "";
			tables = "";
			timeout = "60";
			upperCaseIdentifiers = false;
			user = "";
			verbosity = "1";
			version = "2";
			// Discards extra properties. The next GetAdditionalProperties call creates a new empty
			// dictionary, so references handed out earlier no longer belong to this builder.
			additionalProperties = null;
		}
		
		public override ICollection Keys
		{
			get
			{
				// The lazy build runs once per instance.
				if (keyList == null)
				{
					// Uses the same keyword texts the setters pass to StoreValue. The list is
					// fixed, so it names each keyword whether or not the dictionary currently
					// holds it, and it never includes additionalProperties entries.
					keyList = new ReadOnlyCollection<string>(new string[]
					{
						"Auth Mechanism",
						"Auto Cache",
						"Base DN",
						"Cache Connection",
						"Cache Location",
						"Cache Metadata",
						"Firewall Password",
						"Firewall Port",
						"Firewall Server",
						"Firewall Type",
						"Firewall User",
						"Follow Referrals",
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
						"Port",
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
						"Scope",
						"Server",
						"SSL Cert",
						"Tables",
						"Timeout",
						"Upper Case Identifiers",
						"User",
						"Verbosity",
						"Version"
					});
				}
				return keyList;
			}
		}
		
		public override bool Remove(string keyword)
		{
			// Starts true and becomes false only in the final else. That branch is reached when no
			// name matched or when the matching keyword was not in the dictionary.
			bool removed = true;
			// Each branch pairs a case-insensitive name match with base.Remove, and the field is
			// reset only when both succeed. Because of short-circuiting, base.Remove runs only for
			// the matching name, and a failed removal falls through to the final else. For
			// example, Remove("PORT") with Port stored deletes the entry, sets port to "389" and
			// returns true. If Port was never set, it returns false and leaves the field alone.
			// Names outside this list always return false.
			if (keyComparer.Compare(keyword, "Auth Mechanism") == 0 && base.Remove(keyword))
				authMechanism = "SIMPLE";
			else if (keyComparer.Compare(keyword, "Auto Cache") == 0 && base.Remove(keyword))
				autoCache = false;
			else if (keyComparer.Compare(keyword, "Base DN") == 0 && base.Remove(keyword))
				baseDN = "";
			else if (keyComparer.Compare(keyword, "Cache Connection") == 0 && base.Remove(keyword))
				cacheConnection = "";
			else if (keyComparer.Compare(keyword, "Cache Location") == 0 && base.Remove(keyword))
				cacheLocation = "";
			else if (keyComparer.Compare(keyword, "Cache Metadata") == 0 && base.Remove(keyword))
				cacheMetadata = false;
			else if (keyComparer.Compare(keyword, "Firewall Password") == 0 && base.Remove(keyword))
				firewallPassword = "";
			else if (keyComparer.Compare(keyword, "Firewall Port") == 0 && base.Remove(keyword))
				firewallPort = "";
			else if (keyComparer.Compare(keyword, "Firewall Server") == 0 && base.Remove(keyword))
				firewallServer = "";
			else if (keyComparer.Compare(keyword, "Firewall Type") == 0 && base.Remove(keyword))
				firewallType = "NONE";
			else if (keyComparer.Compare(keyword, "Firewall User") == 0 && base.Remove(keyword))
				firewallUser = "";
			else if (keyComparer.Compare(keyword, "Follow Referrals") == 0 && base.Remove(keyword))
				followReferrals = false;
			else if (keyComparer.Compare(keyword, "Include Dual Table") == 0 && base.Remove(keyword))
				includeDualTable = false;
			else if (keyComparer.Compare(keyword, "Limit Key Size") == 0 && base.Remove(keyword))
				limitKeySize = "255";
			else if (keyComparer.Compare(keyword, "Location") == 0 && base.Remove(keyword))
				location = "";
			else if (keyComparer.Compare(keyword, "Logfile") == 0 && base.Remove(keyword))
				logfile = "";
			else if (keyComparer.Compare(keyword, "Map To Int") == 0 && base.Remove(keyword))
				mapToInt = false;
			else if (keyComparer.Compare(keyword, "Map To Long Varchar") == 0 && base.Remove(keyword))
				mapToLongVarchar = "-1";
			else if (keyComparer.Compare(keyword, "Map To WVarchar") == 0 && base.Remove(keyword))
				mapToWVarchar = true;
			else if (keyComparer.Compare(keyword, "Maximum Column Size") == 0 && base.Remove(keyword))
				maximumColumnSize = "16000";
			else if (keyComparer.Compare(keyword, "Max Log File Size") == 0 && base.Remove(keyword))
				maxLogFileSize = "";
			else if (keyComparer.Compare(keyword, "Offline") == 0 && base.Remove(keyword))
				offline = false;
			else if (keyComparer.Compare(keyword, "Other") == 0 && base.Remove(keyword))
				other = "";
			else if (keyComparer.Compare(keyword, "Password") == 0 && base.Remove(keyword))
				password = "";
			else if (keyComparer.Compare(keyword, "Port") == 0 && base.Remove(keyword))
				port = "389";
			else if (keyComparer.Compare(keyword, "Proxy Auth Scheme") == 0 && base.Remove(keyword))
				proxyAuthScheme = "";
			else if (keyComparer.Compare(keyword, "Proxy Auto Detect") == 0 && base.Remove(keyword))
				proxyAutoDetect = true;
			else if (keyComparer.Compare(keyword, "Proxy Password") == 0 && base.Remove(keyword))
				proxyPassword = "";
			else if (keyComparer.Compare(keyword, "Proxy Port") == 0 && base.Remove(keyword))
				proxyPort = "";
			else if (keyComparer.Compare(keyword, "Proxy Server") == 0 && base.Remove(keyword))
				proxyServer = "";
			else if (keyComparer.Compare(keyword, "Proxy SSL Type") == 0 && base.Remove(keyword))
				proxySSLType = "";
			else if (keyComparer.Compare(keyword, "Proxy User") == 0 && base.Remove(keyword))
				proxyUser = "";
			else if (keyComparer.Compare(keyword, "Pseudo Columns") == 0 && base.Remove(keyword))
				pseudoColumns = "";
			else if (keyComparer.Compare(keyword, "Query Cache") == 0 && base.Remove(keyword))
				queryCache = "";
			else if (keyComparer.Compare(keyword, "Readonly") == 0 && base.Remove(keyword))
				readOnlyAccess = false;
			else if (keyComparer.Compare(keyword, "RTK") == 0 && base.Remove(keyword))
				runtimeKey = "";
			else if (keyComparer.Compare(keyword, "Scope") == 0 && base.Remove(keyword))
				scope = "WHOLESUBTREE";
			else if (keyComparer.Compare(keyword, "Server") == 0 && base.Remove(keyword))
				server = "";
			else if (keyComparer.Compare(keyword, "SSL Cert") == 0 && base.Remove(keyword))
				sslCert = "";
			else if (keyComparer.Compare(keyword, "Tables") == 0 && base.Remove(keyword))
				tables = "";
			else if (keyComparer.Compare(keyword, "Timeout") == 0 && base.Remove(keyword))
				timeout = "60";
			else if (keyComparer.Compare(keyword, "Upper Case Identifiers") == 0 && base.Remove(keyword))
				upperCaseIdentifiers = false;
			else if (keyComparer.Compare(keyword, "User") == 0 && base.Remove(keyword))
				user = "";
			else if (keyComparer.Compare(keyword, "Verbosity") == 0 && base.Remove(keyword))
				verbosity = "1";
			else if (keyComparer.Compare(keyword, "Version") == 0 && base.Remove(keyword))
				version = "2";
			else
				removed = false;
			return removed;
		}
		
		private Exception KeywordNotSupported(string keyword)
		{
			// The keyword is the only argument placed in args for this format text.
			string format = "Keyword not supported: \'{0}\'";
			Exception error;
			object[] args = new object[1];
			args[0] = keyword;
			// The exception is built and returned, not thrown here. Both indexer accessors throw
			// the returned value.
			error = new ArgumentException(WX.O(format, args));
			return error;
		}
		
		private void StoreValue(string keyword, object value)
		{
			// Writes through the base indexer, not this class's override, so the value goes
			// straight into the inherited dictionary without passing through m and without
			// re-entering the setter above. Bools become "True"/"False" and null becomes "".
			base[keyword] = Convert.ToString(value);
		}
		
		internal Dictionary<string, string> GetAdditionalProperties()
		{
			Dictionary<string, string> result;
			// Creation is lazy. The first call makes an empty dictionary, and later calls return
			// that same instance, so callers add entries by changing the returned object.
			bool missing = additionalProperties == null;
			if (missing)
			{
				additionalProperties = new Dictionary<string, string>();
			}
			result = additionalProperties;
			return result;
		}
		
		private List<string> GetUndocumentedProperties()
		{
			// The null check is the only guard, so the list is built once per instance and reused.
			// Clear does not rebuild it.
			if (undocumentedProperties == null)
			{
				undocumentedProperties = CreateUndocumentedProperties();
				// XWi.l.f is queried with the name UndocumentedProperties. A null or empty result
				// leaves only the built-in names.
				string configured = XWi.l.f("UndocumentedProperties");
				if (!string.IsNullOrEmpty(configured))
				{
					// Xor.n receives the configured text, true and "," as arguments. Each
					// resulting entry is normalised below.
					string[] names = Xor.n(configured, true, ",");
					for (int index = 0; index < names.Length; index++)
					{
						// Lowercases each entry and removes every run of whitespace anywhere in
						// it, so " Max Rows " becomes "maxrows", matching the lowercase no-space
						// form of the built-in names. Entries are appended without a duplicate
						// check, so a configured "Timeout" adds a second "timeout".
						string name = Regex.Replace(names[index].ToLower(), "\\s+", string.Empty);
						undocumentedProperties.Add(name);
					}
				}
			}
			return undocumentedProperties;
		}
		
		private static List<string> CreateUndocumentedProperties()
		{
			// Returns a new list on each call, so names appended by GetUndocumentedProperties
			// never reach a shared instance. Entries are lowercase with no spaces.
			List<string> names = new List<string>(new string[]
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
			return names;
		}
		
		/// <summary>
		/// Backing fields for the typed properties. Each one starts at the value Clear assigns and
		/// is kept in step with the dictionary by its setter, by Clear and by the matching Remove
		/// branch.
		/// </summary>
		private string authMechanism;
		
		private bool autoCache;
		
		private string baseDN;
		
		private string cacheConnection;
		
		private string cacheLocation;
		
		private bool cacheMetadata;
		
		private string firewallPassword;
		
		private string firewallPort;
		
		private string firewallServer;
		
		private string firewallType;
		
		private string firewallUser;
		
		private bool followReferrals;
		
		private bool includeDualTable;
		
		private string limitKeySize;
		
		private string location;
		
		private string logfile;
		
		private bool mapToInt;
		
		private string mapToLongVarchar;
		
		private bool mapToWVarchar;
		
		private string maximumColumnSize;
		
		private string maxLogFileSize;
		
		private bool offline;
		
		private string other;
		
		private string password;
		
		private string port;
		
		private string proxyAuthScheme;
		
		private bool proxyAutoDetect;
		
		private string proxyPassword;
		
		private string proxyPort;
		
		private string proxyServer;
		
		private string proxySSLType;
		
		private string proxyUser;
		
		private string pseudoColumns;
		
		private string queryCache;
		
		/// <summary>
		/// Backs the Readonly keyword despite the different name.
		/// </summary>
		private bool readOnlyAccess;
		
		/// <summary>
		/// Backs the RTK keyword.
		/// </summary>
		private string runtimeKey;
		
		private string scope;
		
		private string server;
		
		private string sslCert;
		
		private string tables;
		
		private string timeout;
		
		private bool upperCaseIdentifiers;
		
		private string user;
		
		private string verbosity;
		
		private string version;
		
		/// <summary>
		/// Null until GetAdditionalProperties first runs, and null again after Clear. It is not
		/// listed in Keys and not touched by Remove.
		/// </summary>
		private Dictionary<string, string> additionalProperties;
		
		/// <summary>
		/// Null until the first GetUndocumentedProperties call. After that it holds the built-in
		/// and configured names for the life of the instance.
		/// </summary>
		private List<string> undocumentedProperties;
	}
}
