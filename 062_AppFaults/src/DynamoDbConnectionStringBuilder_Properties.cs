/*
 * Keeps a DynamoDB connection configuration twice: as typed backing fields and as string entries
 * in the base DbConnectionStringBuilder dictionary. Each property setter updates its field and
 * then writes the value's string form into the base under the property's display-name keyword, so
 * both views agree after every assignment. Clear and Remove restore the same defaults that the
 * DefaultValue attributes declare, and Keys lists the same keyword spellings that the setters and
 * Remove use. The constructors run Clear before applying a connection string, and an empty string
 * is replaced by an Offline setting built from the freshly reset field. The attributes drive how a
 * property grid groups, labels, masks and edits each setting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing.Design;
using System.Text.RegularExpressions;

namespace App.Faults
{
	[DefaultProperty("AccessKey")]
	[TypeConverter(typeof(ConnectionStringBuilderConverter))]
	partial class DynamoDbConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Each backing field holds the typed value of one keyword. Its setter also writes the
		/// string form into the base dictionary, and Clear and Remove reset it to the value named
		/// in the property's DefaultValue attribute, so those three places must stay in step when a
		/// default changes.
		/// </summary>
		private string accessKey;

		private bool autoCache;

		private string cacheConnection;

		private string cacheLocation;

		private bool cacheMetadata;

		private bool disableTypeDetection;

		private string domain;

		private string firewallPassword;

		private string firewallPort;

		private string firewallServer;

		private string firewallType;

		private string firewallUser;

		private bool includeDualTable;

		private string insertMode;

		/// <summary>
		/// Numeric settings such as this key size are held as strings and stored exactly as given,
		/// so the setter accepts "255" and "abc" alike; nothing in this class parses them.
		/// </summary>
		private string limitKeySize;

		private string location;

		private string logfile;

		private bool mapToInt;

		private string mapToLongVarchar;

		private bool mapToWVarchar;

		private string maximumColumnSize;

		private string maxLogFileSize;

		private string numberColumnMode;

		private bool offline;

		private string other;

		private string proxyAuthScheme;

		private bool proxyAutoDetect;

		private string proxyPassword;

		private string proxyPort;

		private string proxyServer;

		private string proxySslType;

		private string proxyUser;

		private string pseudoColumns;

		private string queryCache;

		private bool readOnly;

		private string region;

		private string rowScanDepth;

		private string rtk;

		private string secretKey;

		private string sslCert;

		private string tables;

		private string timeout;

		private bool upperCaseIdentifiers;

		private string url;

		private bool useSimpleNames;

		private string verbosity;

		/// <summary>
		/// Created on first use by GetCustomProperties and set back to null by Clear, so a cleared
		/// builder hands out a new empty dictionary on the next request.
		/// </summary>
		private Dictionary<string, string> customProperties;

		/// <summary>
		/// Filled once by GetUndocumentedProperties and then reused for the life of the instance;
		/// Clear does not reset it.
		/// </summary>
		private List<string> undocumentedProperties;

		/// <summary>
		/// Cache for the Keys property: null until the first read, after which the same read-only
		/// collection is returned on every call.
		/// </summary>
		private ReadOnlyCollection<string> keys = null;

		/// <summary>
		/// Used by IsRemoved to compare keywords ordinally without regard to case, so "ACCESS KEY"
		/// matches "Access Key" but "AccessKey" does not, because spaces still count.
		/// </summary>
		private StringComparer keywordComparer = StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Chains to the string constructor with an empty string, which ApplyConnectionString turns
		/// into "Offline=False".
		/// </summary>
		public DynamoDbConnectionStringBuilder() : this("")
		{
		}

		/// <summary>
		/// Builds the instance in two steps whose order matters: defaults first, then the supplied
		/// string on top of them.
		/// </summary>
		public DynamoDbConnectionStringBuilder(string connectionString)
		{
			// Clear runs first so every string field holds its default rather than null, and so
			// Offline is at its reset value before ApplyConnectionString may read it.
			Clear();
			ApplyConnectionString(connectionString);
		}

		/// <summary>
		/// Hands the string to the base ConnectionString property; a null or empty string is not
		/// passed through but replaced by an Offline setting, so the resulting connection string
		/// always has content.
		/// </summary>
		public void ApplyConnectionString(string connectionString)
		{
			// With Offline still at its reset value of false, an empty or null argument yields
			// ConnectionString = "Offline=False".
			if (string.IsNullOrEmpty(connectionString))
				this.ConnectionString = BuildOfflineSetting();
			else
				this.ConnectionString = connectionString;
		}

		/// <summary>
		/// Formats the current Offline value as a single keyword pair; string.Format renders the
		/// boolean as "True" or "False".
		/// </summary>
		public string BuildOfflineSetting()
		{
			return string.Format("Offline={0}", Offline);
		}

		[Category("Authentication")]
		[DisplayName("Access Key")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Your AWS account access key. This value is accessible from your AWS security credentials page.")]
		[RequiredSetting]
		[DefaultValue("")]
		public string AccessKey
		{
			get { return accessKey; }
			set
			{
				// The field is written before the base entry, so the getter and the base
				// dictionary agree once the setter returns. SetBaseValue turns a null into an
				// empty string in the base while the field itself keeps the null.
				accessKey = value;
				// This keyword must match the entry in Keys and the name tested in Remove, apart
				// from case, or Remove will never reset this field.
				SetBaseValue("Access Key", value);
			}
		}

		[DisplayName("Auto Cache")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description("The AutoCache property controls automatic caching of data.")]
		public bool AutoCache
		{
			get { return autoCache; }
			set
			{
				// A bool reaches the base dictionary as the text Convert.ToString produces, so
				// setting true stores "True" under "Auto Cache".
				autoCache = value;
				SetBaseValue("Auto Cache", value);
			}
		}

		[DisplayName("Cache Connection")]
		[DefaultValue("")]
		[Description("The connection string for the cache database.")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheConnection
		{
			get { return cacheConnection; }
			set
			{
				cacheConnection = value;
				SetBaseValue("Cache Connection", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("Specifies the path to the cache when caching to a file.")]
		[DisplayName("Cache Location")]
		[Category("Caching")]
		public string CacheLocation
		{
			get { return cacheLocation; }
			set
			{
				cacheLocation = value;
				SetBaseValue("Cache Location", value);
			}
		}

		[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Cache Metadata")]
		[Category("Caching")]
		[DefaultValue(false)]
		public bool CacheMetadata
		{
			get { return cacheMetadata; }
			set
			{
				cacheMetadata = value;
				SetBaseValue("Cache Metadata", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Description("Boolean determining if type detection should be disabled. If set to true, all columns are reported as string.")]
		[DefaultValue(false)]
		[Category("")]
		[DisplayName("Disable Type Detection")]
		public bool DisableTypeDetection
		{
			get { return disableTypeDetection; }
			set
			{
				disableTypeDetection = value;
				SetBaseValue("Disable Type Detection", value);
			}
		}

		/// <summary>
		/// Unlike most string settings, Domain resets to a non-empty value, "amazonaws.com", in
		/// both Clear and Remove.
		/// </summary>
		[DefaultValue("amazonaws.com")]
		[Category("Authentication")]
		[DisplayName("Domain")]
		[RequiredSetting]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Your AWS domain name. You can optionally choose to associate your domain name with AWS.")]
		public string Domain
		{
			get { return domain; }
			set
			{
				domain = value;
				SetBaseValue("Domain", value);
			}
		}

		/// <summary>
		/// PasswordPropertyText only masks the value in a property grid; the setter writes it to
		/// the base dictionary in the same way as any other setting.
		/// </summary>
		[DisplayName("Firewall Password")]
		[Description("A password, if authentication is required to connect through a firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		[Category("Firewall")]
		public string FirewallPassword
		{
			get { return firewallPassword; }
			set
			{
				firewallPassword = value;
				SetBaseValue("Firewall Password", value);
			}
		}

		[DisplayName("Firewall Port")]
		[Category("Firewall")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		public string FirewallPort
		{
			get { return firewallPort; }
			set
			{
				firewallPort = value;
				SetBaseValue("Firewall Port", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Firewall Server")]
		[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		[DefaultValue("")]
		[Category("Firewall")]
		public string FirewallServer
		{
			get { return firewallServer; }
			set
			{
				firewallServer = value;
				SetBaseValue("Firewall Server", value);
			}
		}

		[Description("The type of firewall to connect through.")]
		[AllowedValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[DefaultValue("NONE")]
		[Category("Firewall")]
		[DisplayName("Firewall Type")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(StringListConverter))]
		public string FirewallType
		{
			get { return firewallType; }
			set
			{
				// The setter stores whatever string it receives, including values outside the
				// AllowedValues list; this class itself checks no membership.
				firewallType = value;
				SetBaseValue("Firewall Type", value);
			}
		}

		[DisplayName("Firewall User")]
		[Category("Firewall")]
		[Description("The user name to authenticate with the firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string FirewallUser
		{
			get { return firewallUser; }
			set
			{
				firewallUser = value;
				SetBaseValue("Firewall User", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Include Dual Table")]
		[Category("")]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[DefaultValue(false)]
		public bool IncludeDualTable
		{
			get { return includeDualTable; }
			set
			{
				includeDualTable = value;
				SetBaseValue("Include Dual Table", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(StringListConverter))]
		[Description("How to handle values when inserting if the same primary key combination already exists in DynamoDB.")]
		[Category("")]
		[DisplayName("Insert Mode")]
		[DefaultValue("REPLACE")]
		[AllowedValues("REPLACE,DONTREPLACE")]
		public string InsertMode
		{
			get { return insertMode; }
			set
			{
				insertMode = value;
				SetBaseValue("Insert Mode", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[Description("The maximum length of a primary key column.")]
		[DisplayName("Limit Key Size")]
		[DefaultValue("255")]
		public string LimitKeySize
		{
			get { return limitKeySize; }
			set
			{
				limitKeySize = value;
				SetBaseValue("Limit Key Size", value);
			}
		}

		[Category("Schema")]
		[Editor(typeof(FolderPathEditor), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[DefaultValue("")]
		[DisplayName("Location")]
		public string Location
		{
			get { return location; }
			set
			{
				location = value;
				SetBaseValue("Location", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Logging")]
		[Description("A path to the log file.")]
		[DisplayName("Logfile")]
		[Editor(typeof(FilePathEditor), typeof(UITypeEditor))]
		public string Logfile
		{
			get { return logfile; }
			set
			{
				logfile = value;
				SetBaseValue("Logfile", value);
			}
		}

		[DefaultValue(false)]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Map To Int")]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		public bool MapToInt
		{
			get { return mapToInt; }
			set
			{
				mapToInt = value;
				SetBaseValue("Map To Int", value);
			}
		}

		[Category("")]
		[DefaultValue("-1")]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Map To Long Varchar")]
		public string MapToLongVarchar
		{
			get { return mapToLongVarchar; }
			set
			{
				mapToLongVarchar = value;
				SetBaseValue("Map To Long Varchar", value);
			}
		}

		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		[DefaultValue(true)]
		[Category("")]
		[DisplayName("Map To WVarchar")]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToWVarchar
		{
			get { return mapToWVarchar; }
			set
			{
				// MapToWVarchar is one of the two booleans, with ProxyAutoDetect, whose default
				// and reset value is true rather than false.
				mapToWVarchar = value;
				SetBaseValue("Map To WVarchar", value);
			}
		}

		[DefaultValue("16000")]
		[DisplayName("Maximum Column Size")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The maximum column size.")]
		[Category("")]
		public string MaximumColumnSize
		{
			get { return maximumColumnSize; }
			set
			{
				maximumColumnSize = value;
				SetBaseValue("Maximum Column Size", value);
			}
		}

		[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[DisplayName("Max Log File Size")]
		[Category("Logging")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string MaxLogFileSize
		{
			get { return maxLogFileSize; }
			set
			{
				maxLogFileSize = value;
				SetBaseValue("Max Log File Size", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("DOUBLE")]
		[DisplayName("Number Column Mode")]
		[Category("")]
		[Description("Specifies how to handle detected number columns. DynamoDB returns number values with a total precision of 38.")]
		[RequiredSetting]
		[TypeConverter(typeof(StringListConverter))]
		[AllowedValues("DOUBLE,DECIMAL,STRING")]
		public string NumberColumnMode
		{
			get { return numberColumnMode; }
			set
			{
				numberColumnMode = value;
				SetBaseValue("Number Column Mode", value);
			}
		}

		[DisplayName("Offline")]
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		public bool Offline
		{
			get { return offline; }
			set
			{
				// BuildOfflineSetting reads this property, so its value at that moment decides the
				// text of the replacement connection string.
				offline = value;
				SetBaseValue("Offline", value);
			}
		}

		[Category("")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		[DisplayName("Other")]
		public string Other
		{
			get { return other; }
			set
			{
				other = value;
				SetBaseValue("Other", value);
			}
		}

		[TypeConverter(typeof(StringListConverter))]
		[AllowedValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[DisplayName("Proxy Auth Scheme")]
		[DefaultValue("")]
		[Category("Proxy")]
		[Description("The proxy server authorization scheme (default: BASIC).")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyAuthScheme
		{
			get { return proxyAuthScheme; }
			set
			{
				proxyAuthScheme = value;
				SetBaseValue("Proxy Auth Scheme", value);
			}
		}

		[DisplayName("Proxy Auto Detect")]
		[DefaultValue(true)]
		[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		public bool ProxyAutoDetect
		{
			get { return proxyAutoDetect; }
			set
			{
				// Resets to true in Clear and Remove, matching the DefaultValue attribute above.
				proxyAutoDetect = value;
				SetBaseValue("Proxy Auto Detect", value);
			}
		}

		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A password, if authenticating with a proxy server.")]
		[DisplayName("Proxy Password")]
		[DefaultValue("")]
		[PasswordPropertyText(true)]
		public string ProxyPassword
		{
			get { return proxyPassword; }
			set
			{
				proxyPassword = value;
				SetBaseValue("Proxy Password", value);
			}
		}

		[Description("The TCP port for the proxy ProxyServer (default: 80).")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Proxy")]
		[DisplayName("Proxy Port")]
		public string ProxyPort
		{
			get { return proxyPort; }
			set
			{
				proxyPort = value;
				SetBaseValue("Proxy Port", value);
			}
		}

		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		[DisplayName("Proxy Server")]
		[Category("Proxy")]
		public string ProxyServer
		{
			get { return proxyServer; }
			set
			{
				proxyServer = value;
				SetBaseValue("Proxy Server", value);
			}
		}

		[AllowedValues("AUTO,ALWAYS,NEVER,TUNNEL")]
		[DisplayName("Proxy SSL Type")]
		[TypeConverter(typeof(StringListConverter))]
		[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Proxy")]
		public string ProxySslType
		{
			get { return proxySslType; }
			set
			{
				proxySslType = value;
				SetBaseValue("Proxy SSL Type", value);
			}
		}

		[Description("A user name, if authentication is to be used for the proxy.")]
		[DisplayName("Proxy User")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("")]
		public string ProxyUser
		{
			get { return proxyUser; }
			set
			{
				proxyUser = value;
				SetBaseValue("Proxy User", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		[DefaultValue("")]
		[DisplayName("Pseudo Columns")]
		[Category("")]
		public string PseudoColumns
		{
			get { return pseudoColumns; }
			set
			{
				pseudoColumns = value;
				SetBaseValue("Pseudo Columns", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		[Category("Caching")]
		[DisplayName("Query Cache")]
		public string QueryCache
		{
			get { return queryCache; }
			set
			{
				queryCache = value;
				SetBaseValue("Query Cache", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Description("You can use this property to enforce read-only access to DynamoDB from the provider.")]
		[DefaultValue(false)]
		[Category("")]
		[DisplayName("Readonly")]
		public bool Readonly
		{
			get { return readOnly; }
			set
			{
				// The backing field is spelled readOnly, but the keyword written to the base
				// dictionary, listed in Keys and matched in Remove is "Readonly".
				readOnly = value;
				SetBaseValue("Readonly", value);
			}
		}

		[Description("The hosting region for your Amazon Web Services.")]
		[DisplayName("Region")]
		[TypeConverter(typeof(StringListConverter))]
		[RefreshProperties(RefreshProperties.All)]
		[RequiredSetting]
		[DefaultValue("NORTHERNVIRGINIA")]
		[AllowedValues("NORTHERNVIRGINIA,OREGON,NORTHERNCALIFORNIA,IRELAND,FRANKFURT,SINGAPORE,SYDNEY,TOKYO,SAOPAULO,BEIJING")]
		[Category("Authentication")]
		public string Region
		{
			get { return region; }
			set
			{
				region = value;
				SetBaseValue("Region", value);
			}
		}

		[DefaultValue("50")]
		[Category("")]
		[DisplayName("Row Scan Depth")]
		[Description("The maximum number of rows to scan to look for the columns available in a table.")]
		[RefreshProperties(RefreshProperties.All)]
		public string RowScanDepth
		{
			get { return rowScanDepth; }
			set
			{
				rowScanDepth = value;
				SetBaseValue("Row Scan Depth", value);
			}
		}

		[Description("The runtime key used for licensing.")]
		[DefaultValue("")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("RTK")]
		public string Rtk
		{
			get { return rtk; }
			set
			{
				rtk = value;
				// The keyword is the all-capital "RTK", the spelling that Keys and Remove also
				// use.
				SetBaseValue("RTK", value);
			}
		}

		[Category("Authentication")]
		[RequiredSetting]
		[DisplayName("Secret Key")]
		[Description("Your AWS account secret key. This value is accessible from your AWS security credentials page.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string SecretKey
		{
			get { return secretKey; }
			set
			{
				secretKey = value;
				SetBaseValue("Secret Key", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[Description("The certificate to be accepted from the server when connecting using SSL.")]
		[Category("")]
		[DisplayName("SSL Cert")]
		[DefaultValue("")]
		public string SslCert
		{
			get { return sslCert; }
			set
			{
				sslCert = value;
				SetBaseValue("SSL Cert", value);
			}
		}

		[DisplayName("Tables")]
		[DefaultValue("")]
		[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Schema")]
		public string Tables
		{
			get { return tables; }
			set
			{
				tables = value;
				SetBaseValue("Tables", value);
			}
		}

		[Category("")]
		[DisplayName("Timeout")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("60")]
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		public string Timeout
		{
			get { return timeout; }
			set
			{
				// Stored as the string "60" by default; the lowercase name "timeout" also appears
				// in GetKnownUndocumentedProperties.
				timeout = value;
				SetBaseValue("Timeout", value);
			}
		}

		[Category("")]
		[DisplayName("Upper Case Identifiers")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		public bool UpperCaseIdentifiers
		{
			get { return upperCaseIdentifiers; }
			set
			{
				upperCaseIdentifiers = value;
				SetBaseValue("Upper Case Identifiers", value);
			}
		}

		[Category("Authentication")]
		[DisplayName("Url")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The url to use when submitting requests. This should not normally need to be set.")]
		public string Url
		{
			get { return url; }
			set
			{
				url = value;
				SetBaseValue("Url", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Category("")]
		[DisplayName("Use Simple Names")]
		[Description("Boolean determining if simple names should be used for tables and columns.")]
		public bool UseSimpleNames
		{
			get { return useSimpleNames; }
			set
			{
				useSimpleNames = value;
				SetBaseValue("Use Simple Names", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Verbosity")]
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[Category("Logging")]
		[DefaultValue("1")]
		public string Verbosity
		{
			get { return verbosity; }
			set
			{
				verbosity = value;
				// The last keyword in the list; Keys ends with the same entry, and Remove tests it
				// last.
				SetBaseValue("Verbosity", value);
			}
		}

		/// <summary>
		/// Routes both reading and writing through TryGetValue and TrySetValue, and turns a false
		/// result into the ArgumentException built by CreateKeywordException.
		/// </summary>
		public override object this[string keyword]
		{
			get
			{
				object value;
				// A keyword that TryGetValue does not report as found throws instead of returning
				// null.
				if (!TryGetValue(keyword, out value))
					throw CreateKeywordException(keyword);
				return value;
			}
			set
			{
				// An assignment that TrySetValue rejects throws, and the base dictionary receives
				// no entry from this indexer.
				if (!TrySetValue(keyword, value))
					throw CreateKeywordException(keyword);
			}
		}

		/// <summary>
		/// Empties the base dictionary and then puts every backing field back to its default, so
		/// after this call the fields hold defaults while the base holds no entries until a setter
		/// writes one.
		/// </summary>
		public override void Clear()
		{
			// The base is cleared first; the field assignments below do not go through the
			// setters, so they add nothing to the base dictionary.
			base.Clear();
			accessKey = "";
			autoCache = false;
			cacheConnection = "";
			cacheLocation = "";
			cacheMetadata = false;
			disableTypeDetection = false;
			domain = "amazonaws.com";
			firewallPassword = "";
			firewallPort = "";
			firewallServer = "";
			firewallType = "NONE";
			firewallUser = "";
			includeDualTable = false;
			insertMode = "REPLACE";
			limitKeySize = "255";
			location = "";
			logfile = "";
			mapToInt = false;
			mapToLongVarchar = "-1";
			mapToWVarchar = true;
			maximumColumnSize = "16000";
			maxLogFileSize = "";
			numberColumnMode = "DOUBLE";
			offline = false;
			other = "";
			proxyAuthScheme = "";
			proxyAutoDetect = true;
			proxyPassword = "";
			proxyPort = "";
			proxyServer = "";
			proxySslType = "";
			proxyUser = "";
			pseudoColumns = "";
			queryCache = "";
			readOnly = false;
			region = "NORTHERNVIRGINIA";
			rowScanDepth = "50";
			rtk = "";
			secretKey = "";
			sslCert = "";
			tables = "";
			timeout = "60";
			upperCaseIdentifiers = false;
			url = "";
			useSimpleNames = false;
			verbosity = "1";
			// Dropping the dictionary makes the next GetCustomProperties call start from an empty
			// one.
			customProperties = null;
		}

		/// <summary>
		/// Returns the supported keyword names in display-name form, built lazily and cached; the
		/// list is the same for every instance and does not reflect which values are set.
		/// </summary>
		public override ICollection Keys
		{
			get
			{
				// Only the first read builds the list; later reads skip straight to the cached
				// collection.
				if (keys == null)
				{
					var list = new List<string>
					{
						"Access Key",
						"Auto Cache",
						"Cache Connection",
						"Cache Location",
						"Cache Metadata",
						"Disable Type Detection",
						"Domain",
						"Firewall Password",
						"Firewall Port",
						"Firewall Server",
						"Firewall Type",
						"Firewall User",
						"Include Dual Table",
						"Insert Mode",
						"Limit Key Size",
						"Location",
						"Logfile",
						"Map To Int",
						"Map To Long Varchar",
						"Map To WVarchar",
						"Maximum Column Size",
						"Max Log File Size",
						"Number Column Mode",
						"Offline",
						"Other",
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
						"Region",
						"Row Scan Depth",
						"RTK",
						"Secret Key",
						"SSL Cert",
						"Tables",
						"Timeout",
						"Upper Case Identifiers",
						"Url",
						"Use Simple Names",
						"Verbosity"
					};
					// The list is copied to an array and wrapped read-only, so callers cannot add
					// or remove keywords through the returned collection.
					keys = new ReadOnlyCollection<string>(list.ToArray());
				}
				return keys;
			}
		}

		/// <summary>
		/// Tests the keyword against each known name in turn; on the first match that the base
		/// dictionary also removes, it resets that field to its default and returns true.
		/// </summary>
		public override bool Remove(string keyword)
		{
			// For example, Remove("access key") matches "Access Key" case-insensitively, deletes
			// the base entry and sets accessKey back to "".
			if (IsRemoved(keyword, "Access Key")) { accessKey = ""; return true; }
			if (IsRemoved(keyword, "Auto Cache")) { autoCache = false; return true; }
			if (IsRemoved(keyword, "Cache Connection")) { cacheConnection = ""; return true; }
			if (IsRemoved(keyword, "Cache Location")) { cacheLocation = ""; return true; }
			if (IsRemoved(keyword, "Cache Metadata")) { cacheMetadata = false; return true; }
			if (IsRemoved(keyword, "Disable Type Detection")) { disableTypeDetection = false; return true; }
			if (IsRemoved(keyword, "Domain")) { domain = "amazonaws.com"; return true; }
			if (IsRemoved(keyword, "Firewall Password")) { firewallPassword = ""; return true; }
			if (IsRemoved(keyword, "Firewall Port")) { firewallPort = ""; return true; }
			if (IsRemoved(keyword, "Firewall Server")) { firewallServer = ""; return true; }
			if (IsRemoved(keyword, "Firewall Type")) { firewallType = "NONE"; return true; }
			if (IsRemoved(keyword, "Firewall User")) { firewallUser = ""; return true; }
			if (IsRemoved(keyword, "Include Dual Table")) { includeDualTable = false; return true; }
			if (IsRemoved(keyword, "Insert Mode")) { insertMode = "REPLACE"; return true; }
			if (IsRemoved(keyword, "Limit Key Size")) { limitKeySize = "255"; return true; }
			if (IsRemoved(keyword, "Location")) { location = ""; return true; }
			if (IsRemoved(keyword, "Logfile")) { logfile = ""; return true; }
			if (IsRemoved(keyword, "Map To Int")) { mapToInt = false; return true; }
			if (IsRemoved(keyword, "Map To Long Varchar")) { mapToLongVarchar = "-1"; return true; }
			if (IsRemoved(keyword, "Map To WVarchar")) { mapToWVarchar = true; return true; }
			if (IsRemoved(keyword, "Maximum Column Size")) { maximumColumnSize = "16000"; return true; }
			if (IsRemoved(keyword, "Max Log File Size")) { maxLogFileSize = ""; return true; }
			if (IsRemoved(keyword, "Number Column Mode")) { numberColumnMode = "DOUBLE"; return true; }
			if (IsRemoved(keyword, "Offline")) { offline = false; return true; }
			if (IsRemoved(keyword, "Other")) { other = ""; return true; }
			if (IsRemoved(keyword, "Proxy Auth Scheme")) { proxyAuthScheme = ""; return true; }
			if (IsRemoved(keyword, "Proxy Auto Detect")) { proxyAutoDetect = true; return true; }
			if (IsRemoved(keyword, "Proxy Password")) { proxyPassword = ""; return true; }
			if (IsRemoved(keyword, "Proxy Port")) { proxyPort = ""; return true; }
			if (IsRemoved(keyword, "Proxy Server")) { proxyServer = ""; return true; }
			if (IsRemoved(keyword, "Proxy SSL Type")) { proxySslType = ""; return true; }
			if (IsRemoved(keyword, "Proxy User")) { proxyUser = ""; return true; }
			if (IsRemoved(keyword, "Pseudo Columns")) { pseudoColumns = ""; return true; }
			if (IsRemoved(keyword, "Query Cache")) { queryCache = ""; return true; }
			if (IsRemoved(keyword, "Readonly")) { readOnly = false; return true; }
			if (IsRemoved(keyword, "Region")) { region = "NORTHERNVIRGINIA"; return true; }
			if (IsRemoved(keyword, "Row Scan Depth")) { rowScanDepth = "50"; return true; }
			if (IsRemoved(keyword, "RTK")) { rtk = ""; return true; }
			if (IsRemoved(keyword, "Secret Key")) { secretKey = ""; return true; }
			if (IsRemoved(keyword, "SSL Cert")) { sslCert = ""; return true; }
			if (IsRemoved(keyword, "Tables")) { tables = ""; return true; }
			if (IsRemoved(keyword, "Timeout")) { timeout = "60"; return true; }
			if (IsRemoved(keyword, "Upper Case Identifiers")) { upperCaseIdentifiers = false; return true; }
			if (IsRemoved(keyword, "Url")) { url = ""; return true; }
			if (IsRemoved(keyword, "Use Simple Names")) { useSimpleNames = false; return true; }
			if (IsRemoved(keyword, "Verbosity")) { verbosity = "1"; return true; }
			// Reached for a keyword that names no known setting, or whose base entry was not
			// present to remove.
			return false;
		}

		/// <summary>
		/// Combines the name test with removal from the base dictionary; true only when both
		/// succeed.
		/// </summary>
		private bool IsRemoved(string keyword, string name)
		{
			// The && short-circuits, so base.Remove runs only for the matching name; if that name
			// matches but the base holds no entry, the result is false and the field is left
			// unchanged.
			return keywordComparer.Compare(keyword, name) == 0 && base.Remove(keyword);
		}

		/// <summary>
		/// Builds, but does not throw, the ArgumentException that the indexer throws; the keyword
		/// is passed along with the message format.
		/// </summary>
		private Exception CreateKeywordException(string keyword)
		{
			return new ArgumentException(ResourceFormatter.o("Keyword not supported: '{0}'", new object[] { keyword }));
		}

		/// <summary>
		/// Every setter funnels through here, so the base dictionary only ever receives strings.
		/// </summary>
		private void SetBaseValue(string keyword, object value)
		{
			// Convert.ToString yields "" for null and "True" or "False" for a boolean, so a null
			// string property becomes an empty entry under its keyword.
			base[keyword] = Convert.ToString(value);
		}

		/// <summary>
		/// Lazily creates the dictionary and returns the same instance on later calls until Clear
		/// sets it back to null.
		/// </summary>
		internal Dictionary<string, string> GetCustomProperties()
		{
			// The ??= style assignment both stores the new dictionary and returns it, so callers
			// that add entries are changing the builder's own state.
			return customProperties ?? (customProperties = new Dictionary<string, string>());
		}

		/// <summary>
		/// Builds the set of names on first call from a fixed list plus any names supplied under
		/// "UndocumentedProperties", and returns the cached list afterwards.
		/// </summary>
		private List<string> GetUndocumentedProperties()
		{
			if (undocumentedProperties == null)
			{
				// A fresh list from the static helper, so adding configured names below never
				// changes the built-in entries seen by another instance.
				undocumentedProperties = GetKnownUndocumentedProperties();
				var setting = AppConfiguration.f.j("UndocumentedProperties");
				// A null or empty setting adds nothing, leaving only the built-in names.
				if (!string.IsNullOrEmpty(setting))
				{
					foreach (var name in StringSplitter.r(setting, true, ","))
					{
						// Lowercases each name and removes every run of whitespace, so " Query
						// Cache " becomes "querycache", the same form as the built-in entries.
						var normalized = Regex.Replace(name.ToLower(), "\\s+", string.Empty);
						// No duplicate check is made; a configured name already in the built-in
						// list, such as "timeout", appears twice.
						undocumentedProperties.Add(normalized);
					}
				}
			}
			return undocumentedProperties;
		}

		/// <summary>
		/// Returns a new list on each call, holding the built-in names already lowercased and
		/// without spaces.
		/// </summary>
		private static List<string> GetKnownUndocumentedProperties()
		{
			return new List<string>(new[]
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
		}
	}
}
