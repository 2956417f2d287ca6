/*
 * Holds the settings for a Bing search connection as typed properties and keeps them in step with
 * the key/value dictionary inherited from DbConnectionStringBuilder. Each property setter writes
 * its backing field and then, through SetValue, stores the value's string form under the spaced
 * display name, so the base dictionary records which options were assigned. Reads and writes by
 * keyword go through TryGetValue and TrySetValue, which strip whitespace and ignore case before
 * matching, while Remove matches only the spaced names. The ConnectionString getter walks Keys and
 * emits only the options present in the base dictionary. Keywords outside the documented set are
 * accepted only if they are on a per-instance list of extra names, and their values are kept in a
 * separate dictionary.
 */
namespace SelneVio.Bing
{
	#region "Imports"

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Drawing;
using QueryEngine;

	#endregion

	#region "ConnectionStringBuilder"

	/// <summary>
	/// Properties are read from their backing fields, not from the base dictionary, so a property
	/// returns its default even when the base holds no entry for it. The base dictionary only
	/// tracks which keys have been assigned, and that decides what the ConnectionString getter
	/// writes out.
	/// </summary>
	[
	TypeConverter(typeof(BingConnectionStringBuilderPropertySorter)),
	DefaultProperty("ApiKey")
	]
	public class BingConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Each default here must match the DefaultValue attribute of its property, the reset in
		/// Clear and the reset in Remove; if one of the four changes alone, a new instance, a
		/// cleared one and one with a removed key stop agreeing.
		/// </summary>
		private string _ApiKey = "";
		private bool _AutoCache = false;
		private string _CacheConnection = "";
		private string _CacheLocation = "";
		private bool _CacheMetadata = false;
		private string _CacheProvider = "";
		private string _FirewallPassword = "";
		private string _FirewallPort = "";
		private string _FirewallServer = "";
		private string _FirewallType = "NONE";
		private string _FirewallUser = "";
		private string _Location = "";
		private string _Logfile = "";
		private string _MaxLogFileSize = "";
		private bool _Offline = false;
		private string _Other = "";
		private string _ProxyAuthScheme = "BASIC";
		private bool _ProxyAutoDetect = true;
		private string _ProxyPassword = "";
		private string _ProxyPort = "80";
		private string _ProxyServer = "";
		private string _ProxySSLType = "AUTO";
		private string _ProxyUser = "";
		private string _QueryCache = "";
		private string _SSLServerCert = "";
		private bool _SupportEnhancedSQL = true;
		private string _Tables = "";
		private string _Timeout = "60";
		private string _Verbosity = "1";

		/// <summary>
		/// Values for extra keywords accepted by TrySetValue, keyed by the lowercased,
		/// whitespace-free keyword. It is created on first use through UndocumentedProperties and
		/// set back to null by Clear.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;
		/// <summary>
		/// Cached list of extra keywords this instance accepts, in lowercase without whitespace;
		/// built on first use and not reset by Clear.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;

		#region "Constructors"

		/// <summary>
		/// Chains with an empty string, so construction runs Clear and then the empty-string branch
		/// of the ConnectionString setter, which skips parsing.
		/// </summary>
		public BingConnectionStringBuilder() : this("")
		{
		}

		/// <summary>
		/// Filled once by the Keys getter and reused on every later call.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// Ordinal, case-insensitive comparison used for every keyword match in Remove, TryGetValue
		/// and TrySetValue.
		/// </summary>
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
		public BingConnectionStringBuilder(string connString)
		{
			// Clear runs first so that every backing field, the extra-keyword values and the base
			// dictionary start at their defaults before the string is applied.
			this.Clear();
			this.ConnectionString = connString;
		}

		/// <summary>
		/// Declared without override, so it hides the base ConnectionString; code that holds the
		/// object as a DbConnectionStringBuilder reaches the base property instead of this one.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				// Output follows the fixed order of Keys, with each key lowercased, and includes
				// only keys the base dictionary holds. Example: after ApiKey = "k" and Offline =
				// true, pairs for "api key" with "k" and "offline" with "True" are appended in
				// that order, while Timeout is left out even though its field holds "60". Extra
				// keywords in UndocumentedProperties never appear, since Keys lists only
				// documented names.
				ConnectionStringBuilder builderCTR = new ConnectionStringBuilder();
				foreach (string key in this.Keys) {
					// A lowercased display name such as "proxy ssl type" still resolves:
					// ShouldSerialize asks the base dictionary, which matches keys without regard
					// to case, and TryGetValue strips the spaces before comparing.
					string lkey = key.ToLowerInvariant();
				object value;
				if (this.ShouldSerialize(lkey) && this.TryGetValue(lkey, out value)) {
				// Values are converted with the invariant culture, so booleans come out as "True"
				// or "False" and strings pass through unchanged.
				builderCTR.AppendPair(lkey, this[lkey] == null ? null : Convert.ToString(this[lkey], CultureInfo.InvariantCulture));
					}
				}

				return builderCTR.ToConnectionString();
			}
			set
			{
				// A null or empty string is handed straight to the base setter with no parsing
				// step.
				if (string.IsNullOrEmpty(value)) {
				base.ConnectionString = value;
				} else {
					// Pairs are read one by one until ReadNextPair returns null and re-appended to
					// a fresh builder, whose string is what reaches the base setter. AppendPair
					// gets the pair's Value in the first position, where the getter passes the
					// key, and its Description in the second.
					ConnectionStringParser builder = new ConnectionStringParser(value);
					ConnectionStringBuilder builderTMP = new ConnectionStringBuilder();
					ConnectionSettings pair;
					while ((pair = builder.ReadNextPair()) != null) {
						builderTMP.AppendPair(pair.Value, pair.Description);
					}
					base.ConnectionString = builderTMP.ToConnectionString();
				}
			}
		}

		#endregion
		#region "Properties"

		#region "api key"

		/// <summary>
		/// Every property below follows this pattern: the getter returns the backing field, and the
		/// setter writes the field and then stores the string form in the base dictionary under the
		/// spaced display name. That spaced name is the key ShouldSerialize and Remove look for.
		/// </summary>
		[
		DefaultValue(""),
		Description("The Bing Search API key."),
		DisplayName("Api Key"),
		Category("Authentication"),
		RefreshProperties(RefreshProperties.All),
		MyBrowsable()
		]
		public string ApiKey
		{
			get
			{
				return this._ApiKey;
			}
			set
			{
				this._ApiKey = value;
				this.SetValue("Api Key", value);
			}
		}

		#endregion

		#region "autocache"

		[
		DefaultValue(false),
		Description("The AutoCache property controls the automatic caching of data."),
		DisplayName("Auto Cache"),
		Category("Caching"),
		RefreshProperties(RefreshProperties.All)
		]
		public bool AutoCache
		{
			get
			{
				return this._AutoCache;
			}
			set
			{
				this._AutoCache = value;
				// A bool reaches the base dictionary as "True" or "False"; TrySetValue turns such
				// text back into a bool with Convert.ToBoolean.
				this.SetValue("Auto Cache", value);
			}
		}

		#endregion

		#region "cache connection"

		[
		DefaultValue(""),
		Description("The connection string for the cache database."),
		DisplayName("Cache Connection"),
		Category("Caching"),
		RefreshProperties(RefreshProperties.All)
		]
		public string CacheConnection
		{
			get
			{
				return this._CacheConnection;
			}
			set
			{
				this._CacheConnection = value;
				this.SetValue("Cache Connection", value);
			}
		}

		#endregion

		#region "cache location"

		[
		DefaultValue(""),
		Description("Specifies the path to the cache when caching to a file."),
		DisplayName("Cache Location"),
		Category("Caching"),
		RefreshProperties(RefreshProperties.All)
		]
		public string CacheLocation
		{
			get
			{
				return this._CacheLocation;
			}
			set
			{
				this._CacheLocation = value;
				this.SetValue("Cache Location", value);
			}
		}

		#endregion

		#region "cachemetadata"

		[
		DefaultValue(false),
		Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set."),
		DisplayName("Cache Metadata"),
		Category("Caching"),
		RefreshProperties(RefreshProperties.All)
		]
		public bool CacheMetadata
		{
			get
			{
				return this._CacheMetadata;
			}
			set
			{
				this._CacheMetadata = value;
				this.SetValue("Cache Metadata", value);
			}
		}

		#endregion

		#region "cacheprovider"

		[
		DefaultValue(""),
		Description("The name of the provider to be used to cache data."),
		DisplayName("Cache Provider"),
		Category("Caching"),
		RefreshProperties(RefreshProperties.All)
		]
		public string CacheProvider
		{
			get
			{
				return this._CacheProvider;
			}
			set
			{
				this._CacheProvider = value;
				this.SetValue("Cache Provider", value);
			}
		}
		#endregion

		#region "firewallpassword"

		/// <summary>
		/// PasswordPropertyText only affects how the value is shown in a property grid; the value
		/// still goes into the base dictionary and the ConnectionString output like any other
		/// string.
		/// </summary>
		[
		DefaultValue(""),
		Description("A password, if authentication is required to connect through a firewall."),
		DisplayName("Firewall Password"),
		Category("Firewall"),
		RefreshProperties(RefreshProperties.All),
		PasswordPropertyText(true)
		]
		public string FirewallPassword
		{
			get
			{
				return this._FirewallPassword;
			}
			set
			{
				this._FirewallPassword = value;
				this.SetValue("Firewall Password", value);
			}
		}

		#endregion

		#region "firewallport"

		[
		DefaultValue(""),
		Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details."),
		DisplayName("Firewall Port"),
		Category("Firewall"),
		RefreshProperties(RefreshProperties.All)
		]
		public string FirewallPort
		{
			get
			{
				return this._FirewallPort;
			}
			set
			{
				this._FirewallPort = value;
				this.SetValue("Firewall Port", value);
			}
		}

		#endregion

		#region "firewallserver"

		[
		DefaultValue(""),
		Description("Specify a firewall name or IP address to authenticate requested connections, if necessary."),
		DisplayName("Firewall Server"),
		Category("Firewall"),
		RefreshProperties(RefreshProperties.All)
		]
		public string FirewallServer
		{
			get
			{
				return this._FirewallServer;
			}
			set
			{
				this._FirewallServer = value;
				this.SetValue("Firewall Server", value);
			}
		}

		#endregion

		#region "firewalltype"

		/// <summary>
		/// The setter does not check the value against the CandidateValue list; any string,
		/// including one outside NONE, TUNNEL, SOCKS4 and SOCKS5, is stored as given.
		/// </summary>
		[
		TypeConverter(typeof(BingConnectionStringBuilderConverter)),
		DefaultValue("NONE"),
		Description("The type of firewall to connect through."),
		DisplayName("Firewall Type"),
		Category("Firewall"),
		CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5"),
		RefreshProperties(RefreshProperties.All)
		]
		public string FirewallType
		{
			get
			{
				return this._FirewallType;
			}
			set
			{
				this._FirewallType = value;
				this.SetValue("Firewall Type", value);
			}
		}

		#endregion

		#region "firewalluser"

		[
		DefaultValue(""),
		Description("The user name to authenticate with the firewall."),
		DisplayName("Firewall User"),
		Category("Firewall"),
		RefreshProperties(RefreshProperties.All)
		]
		public string FirewallUser
		{
			get
			{
				return this._FirewallUser;
			}
			set
			{
				this._FirewallUser = value;
				this.SetValue("Firewall User", value);
			}
		}

		#endregion

		#region "location"

		[
		Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor)),
		DefaultValue(""),
		Description("A path to the directory that contains the schema files defining tables, views, and stored procedures."),
		DisplayName("Location"),
		Category("Schema"),
		RefreshProperties(RefreshProperties.All)
		]
		public string Location
		{
			get
			{
				return this._Location;
			}
			set
			{
				this._Location = value;
				this.SetValue("Location", value);
			}
		}

		#endregion

		#region "logfile"

		[
		Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor)),
		DefaultValue(""),
		Description("A path to the log file."),
		DisplayName("Logfile"),
		Category("Logging"),
		RefreshProperties(RefreshProperties.All)
		]
		public string Logfile
		{
			get
			{
				return this._Logfile;
			}
			set
			{
				this._Logfile = value;
				this.SetValue("Logfile", value);
			}
		}

		#endregion

		#region "max log file size"

		/// <summary>
		/// Kept as text, for example "10MB"; nothing in this class parses or checks the size.
		/// </summary>
		[
		DefaultValue(""),
		Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end."),
		DisplayName("Max Log File Size"),
		Category("Logging"),
		RefreshProperties(RefreshProperties.All)
		]
		public string MaxLogFileSize
		{
			get
			{
				return this._MaxLogFileSize;
			}
			set
			{
				this._MaxLogFileSize = value;
				this.SetValue("Max Log File Size", value);
			}
		}

		#endregion

		#region "offline"

		[
		DefaultValue(false),
		Description("Use offline mode to get the data from the cache instead of the live source."),
		DisplayName("Offline"),
		Category("Caching"),
		RefreshProperties(RefreshProperties.All)
		]
		public bool Offline
		{
			get
			{
				return this._Offline;
			}
			set
			{
				this._Offline = value;
				this.SetValue("Offline", value);
			}
		}

		#endregion

		#region "other"

		[
		DefaultValue(""),
		Description("The other parameters necessary to connect to a data source, such as username and password, when applicable."),
		DisplayName("Other"),
		Category(""),
		RefreshProperties(RefreshProperties.All)
		]
		public string Other
		{
			get
			{
				return this._Other;
			}
			set
			{
				this._Other = value;
				this.SetValue("Other", value);
			}
		}

		#endregion

		#region "proxyauthscheme"

		[
		TypeConverter(typeof(BingConnectionStringBuilderConverter)),
		DefaultValue("BASIC"),
		Description("The proxy server authorization scheme (default: BASIC)."),
		DisplayName("Proxy Auth Scheme"),
		Category("Proxy"),
		CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY"),
		RefreshProperties(RefreshProperties.All)
		]
		public string ProxyAuthScheme
		{
			get
			{
				return this._ProxyAuthScheme;
			}
			set
			{
				this._ProxyAuthScheme = value;
				this.SetValue("Proxy Auth Scheme", value);
			}
		}

		#endregion

		#region "proxyautodetect"

		/// <summary>
		/// Unlike most bool options this one defaults to true, and Clear and Remove both restore
		/// true rather than false.
		/// </summary>
		[
		DefaultValue(true),
		Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This " + " takes precedence over other proxy settings."),
		DisplayName("Proxy Auto Detect"),
		Category("Proxy"),
		RefreshProperties(RefreshProperties.All)
		]
		public bool ProxyAutoDetect
		{
			get
			{
				return this._ProxyAutoDetect;
			}
			set
			{
				this._ProxyAutoDetect = value;
				this.SetValue("Proxy Auto Detect", value);
			}
		}

		#endregion

		#region "proxypassword"

		[
		DefaultValue(""),
		Description("A password, if authenticating with a proxy server."),
		DisplayName("Proxy Password"),
		Category("Proxy"),
		RefreshProperties(RefreshProperties.All),
		PasswordPropertyText(true)
		]
		public string ProxyPassword
		{
			get
			{
				return this._ProxyPassword;
			}
			set
			{
				this._ProxyPassword = value;
				this.SetValue("Proxy Password", value);
			}
		}

		#endregion

		#region "proxyport"

		/// <summary>
		/// The port is held as a string with default "80"; nothing here checks that it is numeric,
		/// so any text is stored.
		/// </summary>
		[
		DefaultValue("80"),
		Description("The TCP port for the proxy ProxyServer (default: 80)."),
		DisplayName("Proxy Port"),
		Category("Proxy"),
		RefreshProperties(RefreshProperties.All)
		]
		public string ProxyPort
		{
			get
			{
				return this._ProxyPort;
			}
			set
			{
				this._ProxyPort = value;
				this.SetValue("Proxy Port", value);
			}
		}

		#endregion

		#region "proxyserver"

		[
		DefaultValue(""),
		Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server."),
		DisplayName("Proxy Server"),
		Category("Proxy"),
		RefreshProperties(RefreshProperties.All)
		]
		public string ProxyServer
		{
			get
			{
				return this._ProxyServer;
			}
			set
			{
				this._ProxyServer = value;
				this.SetValue("Proxy Server", value);
			}
		}

		#endregion

		#region "proxyssltype"

		[
		TypeConverter(typeof(BingConnectionStringBuilderConverter)),
		DefaultValue("AUTO"),
		Description("The SSL type to use when connecting to the proxy server (default: AUTO)."),
		DisplayName("Proxy SSL Type"),
		Category("Proxy"),
		CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL"),
		RefreshProperties(RefreshProperties.All)
		]
		public string ProxySSLType
		{
			get
			{
				return this._ProxySSLType;
			}
			set
			{
				this._ProxySSLType = value;
				this.SetValue("Proxy SSL Type", value);
			}
		}

		#endregion

		#region "proxyuser"

		[
		DefaultValue(""),
		Description("A user name, if authentication is to be used for the proxy."),
		DisplayName("Proxy User"),
		Category("Proxy"),
		RefreshProperties(RefreshProperties.All)
		]
		public string ProxyUser
		{
			get
			{
				return this._ProxyUser;
			}
			set
			{
				this._ProxyUser = value;
				this.SetValue("Proxy User", value);
			}
		}

		#endregion

		#region "querycache"

		[
		DefaultValue(""),
		Description("The time duration, in seconds, for which the in-memory cached data is reused."),
		DisplayName("Query Cache"),
		Category("Caching"),
		RefreshProperties(RefreshProperties.All)
		]
		public string QueryCache
		{
			get
			{
				return this._QueryCache;
			}
			set
			{
				this._QueryCache = value;
				this.SetValue("Query Cache", value);
			}
		}

		#endregion

		#region "sslservercert"

		[
		Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor)),
		DefaultValue(""),
		Description("The certificate to be accepted from the server when connecting using TLS/SSL."),
		DisplayName("SSL Server Cert"),
		Category(""),
		RefreshProperties(RefreshProperties.All)
		]
		public string SSLServerCert
		{
			get
			{
				return this._SSLServerCert;
			}
			set
			{
				this._SSLServerCert = value;
				this.SetValue("SSL Server Cert", value);
			}
		}

		#endregion

		#region "supportEnhancedSQL"

		/// <summary>
		/// Defaults to true like ProxyAutoDetect; Clear and Remove restore true.
		/// </summary>
		[
		DefaultValue(true),
		Description("If set to true, the provider will cache the entire table in memory and issue the current query against the memory cache. Allows queries with aggregate functions that are otherwise unsupported. The entire memory cache is discarded after the query is executed, unlike QueryCache."),
		DisplayName("Support Enhanced SQL"),
		Category(""),
		RefreshProperties(RefreshProperties.All)
		]
		public bool SupportEnhancedSQL
		{
			get
			{
				return this._SupportEnhancedSQL;
			}
			set
			{
				this._SupportEnhancedSQL = value;
				this.SetValue("Support Enhanced SQL", value);
			}
		}

		#endregion

		#region "tables"

		[
		DefaultValue(""),
		Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC."),
		DisplayName("Tables"),
		Category("Schema"),
		RefreshProperties(RefreshProperties.All)
		]
		public string Tables
		{
			get
			{
				return this._Tables;
			}
			set
			{
				this._Tables = value;
				this.SetValue("Tables", value);
			}
		}

		#endregion

		#region "timeout"

		/// <summary>
		/// Held as a string; TrySetValue converts any incoming value with Convert.ToString, so an
		/// integer 30 is stored as "30".
		/// </summary>
		[
		DefaultValue("60"),
		Description("The value in seconds until the timeout error is thrown, canceling the operation."),
		DisplayName("Timeout"),
		Category(""),
		RefreshProperties(RefreshProperties.All)
		]
		public string Timeout
		{
			get
			{
				return this._Timeout;
			}
			set
			{
				this._Timeout = value;
				this.SetValue("Timeout", value);
			}
		}

		#endregion

		#region "verbosity"

		[
		DefaultValue("1"),
		Description("The verbosity level that determines the amount of detail included in the log file."),
		DisplayName("Verbosity"),
		Category("Logging"),
		RefreshProperties(RefreshProperties.All)
		]
		public string Verbosity
		{
			get
			{
				return this._Verbosity;
			}
			set
			{
				this._Verbosity = value;
				this.SetValue("Verbosity", value);
			}
		}

		#endregion

		#endregion

		#region "Indexer Implementation"

		/// <summary>
		/// Only documented keywords can be read here; a keyword stored in UndocumentedProperties
		/// still throws on read, because TryGetValue does not look in that dictionary.
		/// </summary>
		public override object this[string key]
		{
			get
			{
				object value = null;

				if (this.TryGetValue(key, out value)) {
					return value;
				} else {
					// InvalidKeyword only builds the exception; it is thrown at this point.
					throw InvalidKeyword(key);
				}
			}
			set
			{
				// Writes go through TrySetValue, so the keyword may carry spaces and any casing,
				// and a name from the extra-keyword list is also accepted here.
				if (!this.TrySetValue(key, value)) {
					throw InvalidKeyword(key);
				}
			}
		}

		#endregion

		/// <summary>
		/// Resets each backing field to the same default as its initializer and drops the
		/// extra-keyword values. The cached Keys collection and the extra-name list are kept.
		/// </summary>
		public override void Clear()
		{
			this._ApiKey = "";
			this._AutoCache = false;
			this._CacheConnection = "";
			this._CacheLocation = "";
			this._CacheMetadata = false;
			this._CacheProvider = "";
			this._FirewallPassword = "";
			this._FirewallPort = "";
			this._FirewallServer = "";
			this._FirewallType = "NONE";
			this._FirewallUser = "";
			this._Location = "";
			this._Logfile = "";
			this._MaxLogFileSize = "";
			this._Offline = false;
			this._Other = "";
			this._ProxyAuthScheme = "BASIC";
			this._ProxyAutoDetect = true;
			this._ProxyPassword = "";
			this._ProxyPort = "80";
			this._ProxyServer = "";
			this._ProxySSLType = "AUTO";
			this._ProxyUser = "";
			this._QueryCache = "";
			this._SSLServerCert = "";
			this._SupportEnhancedSQL = true;
			this._Tables = "";
			this._Timeout = "60";
			this._Verbosity = "1";
			// Setting null rather than emptying lets UndocumentedProperties create a fresh
			// dictionary on its next access.
			this._undocumentedProperties = null;
			// Clearing the base dictionary removes the record of assigned keys, so the
			// ConnectionString getter emits nothing until properties are set again.
			base.Clear();
		}

		/// <summary>
		/// Returns the spaced display names in the fixed order the ConnectionString getter uses for
		/// output. All documented options are listed whether set or not; extra keywords are not
		/// listed.
		/// </summary>
		public override ICollection Keys
		{
			get
			{
				if (this._validKeyWords == null) {
				List<string> collection = new List<string>();
				collection.Add("Api Key");
				collection.Add("Auto Cache");
				collection.Add("Cache Connection");
				collection.Add("Cache Location");
				collection.Add("Cache Metadata");
				collection.Add("Cache Provider");
				collection.Add("Firewall Password");
				collection.Add("Firewall Port");
				collection.Add("Firewall Server");
				collection.Add("Firewall Type");
				collection.Add("Firewall User");
				collection.Add("Location");
				collection.Add("Logfile");
				collection.Add("Max Log File Size");
				collection.Add("Offline");
				collection.Add("Other");
				collection.Add("Proxy Auth Scheme");
				collection.Add("Proxy Auto Detect");
				collection.Add("Proxy Password");
				collection.Add("Proxy Port");
				collection.Add("Proxy Server");
				collection.Add("Proxy SSL Type");
				collection.Add("Proxy User");
				collection.Add("Query Cache");
				collection.Add("SSL Server Cert");
				collection.Add("Support Enhanced SQL");
				collection.Add("Tables");
				collection.Add("Timeout");
				collection.Add("Verbosity");
					// The read-only wrapper keeps callers from changing the cached list that later
					// calls return.
					_validKeyWords = new ReadOnlyCollection<string>(collection.ToArray());
				}

				return _validKeyWords;
			}
		}

		/// <summary>
		/// Matches only the spaced display names, ignoring case, so "API KEY" is found but "ApiKey"
		/// is not. A match succeeds only when the base dictionary held the key; the field is then
		/// reset to its default. Any other name, extra keywords included, returns false.
		/// </summary>
		public override bool Remove(string key)
		{
			// Because of the &&, a matching name whose key is absent from the base falls through
			// the remaining branches, none of which can match, and ends at false. Example: after
			// ProxyPort = "8080", Remove("proxy port") returns true and ProxyPort reads "80"; a
			// second call returns false.
			if (_comparer.Compare(key, "Api Key") == 0 && base.Remove(key)) {
				_ApiKey = "";
				return true;
			} else if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
				_AutoCache = false;
				return true;
			} else if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
				_CacheConnection = "";
				return true;
			} else if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
				_CacheLocation = "";
				return true;
			} else if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) {
				_CacheMetadata = false;
				return true;
			} else if (_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key)) {
				_CacheProvider = "";
				return true;
			} else if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) {
				_FirewallPassword = "";
				return true;
			} else if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) {
				_FirewallPort = "";
				return true;
			} else if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) {
				_FirewallServer = "";
				return true;
			} else if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) {
				_FirewallType = "NONE";
				return true;
			} else if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) {
				_FirewallUser = "";
				return true;
			} else if (_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
				_Location = "";
				return true;
			} else if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
				_Logfile = "";
				return true;
			} else if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
				_MaxLogFileSize = "";
				return true;
			} else if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) {
				_Offline = false;
				return true;
			} else if (_comparer.Compare(key, "Other") == 0 && base.Remove(key)) {
				_Other = "";
				return true;
			} else if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) {
				_ProxyAuthScheme = "BASIC";
				return true;
			} else if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) {
				_ProxyAutoDetect = true;
				return true;
			} else if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) {
				_ProxyPassword = "";
				return true;
			} else if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) {
				_ProxyPort = "80";
				return true;
			} else if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) {
				_ProxyServer = "";
				return true;
			} else if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) {
				_ProxySSLType = "AUTO";
				return true;
			} else if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) {
				_ProxyUser = "";
				return true;
			} else if (_comparer.Compare(key, "Query Cache") == 0 && base.Remove(key)) {
				_QueryCache = "";
				return true;
			} else if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key)) {
				_SSLServerCert = "";
				return true;
			} else if (_comparer.Compare(key, "Support Enhanced SQL") == 0 && base.Remove(key)) {
				_SupportEnhancedSQL = true;
				return true;
			} else if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
				_Tables = "";
				return true;
			} else if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
				_Timeout = "60";
				return true;
			} else if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
				_Verbosity = "1";
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Returns the exception instead of throwing it, so the indexer throws at the point of
		/// failure; the message is built by ErrorFactory.Format with the keyword.
		/// </summary>
		private Exception InvalidKeyword(string keyword)
		{
			return new System.ArgumentException(ErrorFactory.Format("Keyword not supported: '{0}'", new object[] { keyword }));
		}

		/// <summary>
		/// This base entry is what makes ShouldSerialize report the key as set. A null value is
		/// passed on as null; any other value is stored in its Convert.ToString form.
		/// </summary>
		private void SetValue(string key, object value)
		{
			base[key] = value == null ? null : Convert.ToString(value);
		}


		/// <summary>
		/// Strips all whitespace and compares ignoring case, so "Proxy SSL Type", "proxyssltype"
		/// and "PROXY SSL TYPE" all reach ProxySSLType. It returns true for every documented
		/// keyword even if never assigned, giving the field's default, and bool options come back
		/// boxed.
		/// </summary>
		public override bool TryGetValue(string key, out object value)
		{
			// A null key makes Regex.Replace throw before any comparison is made.
			key = Regex.Replace(key, @"\s+", string.Empty);
			value = null;

			if (_comparer.Compare(key, "apikey") == 0) {
				value = ApiKey;
				return true;
			} else if (_comparer.Compare(key, "autocache") == 0) {
				value = AutoCache;
				return true;
			} else if (_comparer.Compare(key, "cacheconnection") == 0) {
				value = CacheConnection;
				return true;
			} else if (_comparer.Compare(key, "cachelocation") == 0) {
				value = CacheLocation;
				return true;
			} else if (_comparer.Compare(key, "cachemetadata") == 0) {
				value = CacheMetadata;
				return true;
			} else if (_comparer.Compare(key, "cacheprovider") == 0) {
				value = CacheProvider;
				return true;
			} else if (_comparer.Compare(key, "firewallpassword") == 0) {
				value = FirewallPassword;
				return true;
			} else if (_comparer.Compare(key, "firewallport") == 0) {
				value = FirewallPort;
				return true;
			} else if (_comparer.Compare(key, "firewallserver") == 0) {
				value = FirewallServer;
				return true;
			} else if (_comparer.Compare(key, "firewalltype") == 0) {
				value = FirewallType;
				return true;
			} else if (_comparer.Compare(key, "firewalluser") == 0) {
				value = FirewallUser;
				return true;
			} else if (_comparer.Compare(key, "location") == 0) {
				value = Location;
				return true;
			} else if (_comparer.Compare(key, "logfile") == 0) {
				value = Logfile;
				return true;
			} else if (_comparer.Compare(key, "maxlogfilesize") == 0) {
				value = MaxLogFileSize;
				return true;
			} else if (_comparer.Compare(key, "offline") == 0) {
				value = Offline;
				return true;
			} else if (_comparer.Compare(key, "other") == 0) {
				value = Other;
				return true;
			} else if (_comparer.Compare(key, "proxyauthscheme") == 0) {
				value = ProxyAuthScheme;
				return true;
			} else if (_comparer.Compare(key, "proxyautodetect") == 0) {
				value = ProxyAutoDetect;
				return true;
			} else if (_comparer.Compare(key, "proxypassword") == 0) {
				value = ProxyPassword;
				return true;
			} else if (_comparer.Compare(key, "proxyport") == 0) {
				value = ProxyPort;
				return true;
			} else if (_comparer.Compare(key, "proxyserver") == 0) {
				value = ProxyServer;
				return true;
			} else if (_comparer.Compare(key, "proxyssltype") == 0) {
				value = ProxySSLType;
				return true;
			} else if (_comparer.Compare(key, "proxyuser") == 0) {
				value = ProxyUser;
				return true;
			} else if (_comparer.Compare(key, "querycache") == 0) {
				value = QueryCache;
				return true;
			} else if (_comparer.Compare(key, "sslservercert") == 0) {
				value = SSLServerCert;
				return true;
			} else if (_comparer.Compare(key, "supportenhancedsql") == 0) {
				value = SupportEnhancedSQL;
				return true;
			} else if (_comparer.Compare(key, "tables") == 0) {
				value = Tables;
				return true;
			} else if (_comparer.Compare(key, "timeout") == 0) {
				value = Timeout;
				return true;
			} else if (_comparer.Compare(key, "verbosity") == 0) {
				value = Verbosity;
				return true;
			} else {
				// Extra keywords end here too, even when they hold a value in
				// UndocumentedProperties.
				return false;
			}
		}

		/// <summary>
		/// Creates the dictionary on demand, so callers in the assembly get a usable dictionary
		/// even after Clear has set the field to null.
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties
		{
			get
			{
				if (_undocumentedProperties == null) {
					_undocumentedProperties = new Dictionary<string, string>();
				}
				return _undocumentedProperties;
			}
		}

		/// <summary>
		/// Built on first access from the default names plus comma-separated names from the
		/// connector settings. Each extra name is lowercased and stripped of whitespace to match
		/// the normalized keyword that TrySetValue passes to List.Contains, which compares
		/// case-sensitively.
		/// </summary>
		private List<string> ProviderUndocumentedPropertyList
		{
			get
			{
				if (_providerUndocumentedPropertyList == null) {
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
					// The setting is read only once per instance; later changes to it are not seen
					// by an instance that has already built its list.
					string extraUndocumentedProperties = ConnectorRegistry.Settings.GetSetting(SettingKey.ConnectionStringBuilderExtraUndocumentedProperties);
					if (!string.IsNullOrEmpty(extraUndocumentedProperties)) {
					foreach (string property in MetadataHelper.SplitAndRemoveWhiteSpaces(extraUndocumentedProperties, true, ","))
					{
							string extraProperty = Regex.Replace(property.ToLower(), @"\s+", string.Empty);
							_providerUndocumentedPropertyList.Add(extraProperty);
						}
					}
				}
				return _providerUndocumentedPropertyList;
			}
		}

		/// <summary>
		/// Returns a new list on each call, so each instance can append its extra names without
		/// affecting others. The names are already lowercase and free of spaces. Entries such as
		/// logfile, timeout and verbosity also match documented keywords, and since TrySetValue
		/// tests those first, values for them never land in UndocumentedProperties.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList()
		{
			List<string> defaultList = new List<string>(new[] {
				"allowreadonlycolumnsinupdate",
				"cachecommandtimeout",
				"cachetransactionsize",
				"cacheoptions",
				"checkpromptmode",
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
				"oauthsettingslocation",
				"preloaddatalocation",
				"replaceinvaliddateswithnull",
				"replicateignoredeletederrors",
				"replicateinterval",
				"replicatestartdate",
				"schemacacheduration",
				"supportaccesslinkedmode",
				"timeout",
				"verbosity"
			});

			return defaultList;
		}

		/// <summary>
		/// Normalizes the keyword, sets the matching property, which also updates the base
		/// dictionary, and returns true; otherwise it tries the extra-keyword list. Example: ("Auto
		/// Cache", "true") becomes "autocache", sets AutoCache to true and stores "True" under
		/// "Auto Cache". Convert.ToString(null) gives "" and Convert.ToBoolean(null) gives false,
		/// while text such as "yes" makes Convert.ToBoolean throw a FormatException.
		/// </summary>
		private bool TrySetValue(string keyword, object value)
		{
			// Lowercasing is what lets the fallback's case-sensitive Contains match; the
			// documented-name comparisons ignore case anyway.
			keyword = Regex.Replace(keyword, @"\s+", string.Empty).ToLowerInvariant();

			if (_comparer.Compare(keyword, "apikey") == 0) {
				ApiKey = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "autocache") == 0) {
				AutoCache = Convert.ToBoolean(value);
				return true;
			} else if (_comparer.Compare(keyword, "cacheconnection") == 0) {
				CacheConnection = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "cachelocation") == 0) {
				CacheLocation = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "cachemetadata") == 0) {
				CacheMetadata = Convert.ToBoolean(value);
				return true;
			} else if (_comparer.Compare(keyword, "cacheprovider") == 0) {
				CacheProvider = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "firewallpassword") == 0) {
				FirewallPassword = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "firewallport") == 0) {
				FirewallPort = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "firewallserver") == 0) {
				FirewallServer = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "firewalltype") == 0) {
				FirewallType = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "firewalluser") == 0) {
				FirewallUser = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "location") == 0) {
				Location = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "logfile") == 0) {
				Logfile = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "maxlogfilesize") == 0) {
				MaxLogFileSize = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "offline") == 0) {
				Offline = Convert.ToBoolean(value);
				return true;
			} else if (_comparer.Compare(keyword, "other") == 0) {
				Other = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "proxyauthscheme") == 0) {
				ProxyAuthScheme = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "proxyautodetect") == 0) {
				ProxyAutoDetect = Convert.ToBoolean(value);
				return true;
			} else if (_comparer.Compare(keyword, "proxypassword") == 0) {
				ProxyPassword = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "proxyport") == 0) {
				ProxyPort = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "proxyserver") == 0) {
				ProxyServer = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "proxyssltype") == 0) {
				ProxySSLType = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "proxyuser") == 0) {
				ProxyUser = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "querycache") == 0) {
				QueryCache = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "sslservercert") == 0) {
				SSLServerCert = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "supportenhancedsql") == 0) {
				SupportEnhancedSQL = Convert.ToBoolean(value);
				return true;
			} else if (_comparer.Compare(keyword, "tables") == 0) {
				Tables = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "timeout") == 0) {
				Timeout = Convert.ToString(value);
				return true;
			} else if (_comparer.Compare(keyword, "verbosity") == 0) {
				Verbosity = Convert.ToString(value);
				return true;
			}

			// This fallback runs only when no documented keyword matched. The keyword is already
			// free of whitespace and lowercased, like the names in the list, so "CacheOptions" and
			// "cacheoptions" are both found. Setting the same extra
			// keyword again before Clear replaces its earlier value.
			if (ProviderUndocumentedPropertyList.Contains(keyword)) {
				UndocumentedProperties[keyword] = Convert.ToString(value);
				return true;
			}

			// False makes the indexer throw an ArgumentException naming the keyword.
			return false;
		}
	}

	#endregion
}
