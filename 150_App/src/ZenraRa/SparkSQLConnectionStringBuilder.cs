using System;
using System.Globalization;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;

using System.Collections.ObjectModel;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using App.Events;

namespace ZenraRa
{
	/// <summary>
	/// The connection string builder for the SparkSQL provider.
	/// </summary>
	/// <remarks>
	/// <para type="Note">Members of this class are not thread-safe. Any instance members are not guaranteed to be thread safe.</para>
	/// </remarks>
	[TypeConverter(typeof(SparkSQLConnectionStringBuilderPropertySorter))]
	[DefaultProperty("AuthScheme")]
	public class SparkSQLConnectionStringBuilder : DbConnectionStringBuilder
	{
        /// <summary>
        /// Replaced on every non-empty connection string assignment.
        /// </summary>
        PropertyManager _platPropertyManager = null;
        [Browsable(false)]
        internal PropertyManager PropertyManagerInternal
        {
            // Creates a default property manager on first use when the connection string setter
            // has not yet created one, so the property accessors never see null.
            get
            {
				// fail-safe in case something goes wrong initializing in the constructor
                return _platPropertyManager ?? (_platPropertyManager = PropertyManager.Create(null));
            }
        }

		ReadOnlyCollection<string> _validKeyWords = null;
        StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

        private Dictionary<string, string> _undocumentedProperties = null;
        private UserInputStore _userInputProperties = null;
        private List<string> _providerUndocumentedPropertyList = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="SparkSQLConnectionStringBuilder"/> class.
		/// </summary>
		public SparkSQLConnectionStringBuilder() : this("")
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SparkSQLConnectionStringBuilder"/> class.
		/// The provided <paramref name="connString"/> is parsed. If an invalid keyword is found, then an exception will be thrown.
		/// </summary>
		/// <param name="connString"></param>
		public SparkSQLConnectionStringBuilder(string connString)
		{
			ConnectionString = connString;
		}

		/// <summary>Gets or sets the information used to connect to a data source.</summary>
		/// <returns>The information used to connect to a data source.</returns>
		public string ConnectionString
		{
			// Builds the string from the typed keywords first, then from the hidden keys that have
			// stored values, so hidden keys always come after the typed ones.
			get
			{
				ConnectionStringAccumulator coll = new ConnectionStringAccumulator();
				foreach (string key in this.Keys)
				{
					// Keys are lowercased so the emitted string uses one casing for each keyword.
					string lKey = key.ToLowerInvariant();

                            // A keyword is written only when the property manager marks it for
                            // serialization and it can still be read back.
                            if (ShouldSerialize(lKey) && TryGetValue(lKey, out _))
					{
						// Values are converted with the invariant culture, so numbers and booleans
						// do not change with the machine locale.
						coll.Add(lKey, this[lKey] == null ? null : Convert.ToString(this[lKey], CultureInfo.InvariantCulture));
					}
				}

                // Walks the fixed list rather than the dictionary, so the order of the hidden keys
                // follows that list and entries outside it are never emitted.
                foreach (string keyword in ProviderUndocumentedPropertyList)
                {
                    string lKey = keyword.ToLowerInvariant();
                    if (UndocumentedProperties.ContainsKey(lKey))
                    {
                        coll.Add(lKey, UndocumentedProperties[lKey]);
                    }
                }

				// return the resulting Connection String
				return coll.ToConnectionString();
			}
			set
			{
				// A null or empty string clears the base store only. The property manager and the
				// stored hidden values are left as they were.
				if (string.IsNullOrEmpty(value))
				{
					base.ConnectionString = value;
				}
				else
				{
					// The property manager is rebuilt for the platform named in the new string
					// before any pair is parsed, so the typed settings that follow are read
					// against that platform.
					_platPropertyManager = PropertyManager.Create(GetPlatform(value));
					ConnectionStringParser parser = new ConnectionStringParser(value);
					ConnectionStringPair pair;
                    ConnectionStringAccumulator finalValues = new ConnectionStringAccumulator();
					// Every pair goes through the accumulator and is written back as one
					// normalized string, rather than each key being set in turn.
					while ((pair = parser.Next()) != null)
					{
						finalValues.Add(pair.Key, pair.Value);
					}

					// Assigning the base connection string fills the base key/value store.
					base.ConnectionString = finalValues.ToConnectionString();
				}
			}
		}

		/// <summary>The timeout for asynchronous requests issued by the provider to download large result sets.</summary>
		/// <returns>The timeout for asynchronous requests issued by the provider to download large result sets.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(300)]
		[DisplayName("Async Query Timeout")]
		[Description("The timeout for asynchronous requests issued by the provider to download large result sets.")]
		public int AsyncQueryTimeout
		{
			get
			{
				return PropertyManagerInternal.AsyncQueryTimeout;
			}
			set
			{
				// Updates the property manager first, then mirrors the value into the base store
				// and the user-input store. Every property setter below follows this same order.
				PropertyManagerInternal.AsyncQueryTimeout = value;
				SetValue("Async Query Timeout", value);
			}
		}

		/// <summary>The authentication scheme used. Accepted entries are Plain, LDAP, NOSASL, and Kerberos.</summary>
		/// <returns>The authentication scheme used. Accepted entries are Plain, LDAP, NOSASL, and Kerberos.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DefaultValue("Plain")]
		[DisplayName("Auth Scheme")]
		[Description("The authentication scheme used. Accepted entries are Plain, LDAP, NOSASL, and Kerberos.")]
		[TypeConverter(typeof(SparkSQLConnectionStringBuilderConverter))]
		[CandidateValue("Plain,NOSASL,LDAP,Kerberos")]
		[MyBrowsable]
		public string AuthScheme
		{
			get
			{
				return PropertyManagerInternal.AuthScheme;
			}
			set
			{
				PropertyManagerInternal.AuthScheme = value;
				SetValue("Auth Scheme", value);
			}
		}

		/// <summary>Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.</summary>
		/// <returns>Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue(false)]
		[DisplayName("Auto Cache")]
		[Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
		public bool AutoCache
		{
			get
			{
				return PropertyManagerInternal.AutoCache;
			}
			set
			{
				PropertyManagerInternal.AutoCache = value;
				SetValue("Auto Cache", value);
			}
		}

		/// <summary>Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.</summary>
		/// <returns>Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(0)]
		[DisplayName("Batch Size")]
		[Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
		public int BatchSize
		{
			get
			{
				return PropertyManagerInternal.BatchSize;
			}
			set
			{
				PropertyManagerInternal.BatchSize = value;
				SetValue("Batch Size", value);
			}
		}

		/// <summary>Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .</summary>
		/// <returns>Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Schema")]
		[DefaultValue("")]
		[DisplayName("Browsable Schemas")]
		[Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
		public string BrowsableSchemas
		{
			get
			{
				return PropertyManagerInternal.BrowsableSchemas;
			}
			set
			{
				PropertyManagerInternal.BrowsableSchemas = value;
				SetValue("Browsable Schemas", value);
			}
		}

		/// <summary>The connection string for the specified cache database.</summary>
		/// <returns>The connection string for the specified cache database.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue("")]
		[DisplayName("Cache Connection")]
		[Description("The connection string for the specified cache database.")]
		public string CacheConnection
		{
			get
			{
				return PropertyManagerInternal.CacheConnection;
			}
			set
			{
				PropertyManagerInternal.CacheConnection = value;
				SetValue("Cache Connection", value);
			}
		}

		/// <summary>The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.</summary>
		/// <returns>The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue("")]
		[DisplayName("Cache Driver")]
		[Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
		public string CacheDriver
		{
			get
			{
				return PropertyManagerInternal.CacheDriver;
			}
			set
			{
				PropertyManagerInternal.CacheDriver = value;
				SetValue("Cache Driver", value);
			}
		}

		/// <summary>Specifies the path to the cache when caching to a file.</summary>
		/// <returns>Specifies the path to the cache when caching to a file.</returns>
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue("%APPDATA%\\EvdeFen\\SparkSQL Data Provider")]
		[DisplayName("Cache Location")]
		[Description("Specifies the path to the cache when caching to a file.")]
		public string CacheLocation
		{
			get
			{
				return PropertyManagerInternal.CacheLocation;
			}
			set
			{
				PropertyManagerInternal.CacheLocation = value;
				SetValue("Cache Location", value);
			}
		}

		/// <summary>Determines whether the provider caches table metadata to a file-based cache database.</summary>
		/// <returns>Determines whether the provider caches table metadata to a file-based cache database.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue(false)]
		[DisplayName("Cache Metadata")]
		[Description("Determines whether the provider caches table metadata to a file-based cache database.")]
		public bool CacheMetadata
		{
			get
			{
				return PropertyManagerInternal.CacheMetadata;
			}
			set
			{
				PropertyManagerInternal.CacheMetadata = value;
				SetValue("Cache Metadata", value);
			}
		}

		/// <summary>The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.</summary>
		/// <returns>The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue("")]
		[DisplayName("Cache Provider")]
		[Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
		public string CacheProvider
		{
			get
			{
				return PropertyManagerInternal.CacheProvider;
			}
			set
			{
				PropertyManagerInternal.CacheProvider = value;
				SetValue("Cache Provider", value);
			}
		}

		/// <summary>The tolerance, in seconds, for stale data in the specified cache database.</summary>
		/// <returns>The tolerance, in seconds, for stale data in the specified cache database.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue(600)]
		[DisplayName("Cache Tolerance")]
		[Description("The tolerance, in seconds, for stale data in the specified cache database.")]
		public int CacheTolerance
		{
			get
			{
				return PropertyManagerInternal.CacheTolerance;
			}
			set
			{
				PropertyManagerInternal.CacheTolerance = value;
				SetValue("Cache Tolerance", value);
			}
		}

		/// <summary>The name of the SparkSQL database.</summary>
		/// <returns>The name of the SparkSQL database.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("Database")]
		[Description("The name of the SparkSQL database.")]
		public string Database
		{
			get
			{
				return PropertyManagerInternal.Database;
			}
			set
			{
				PropertyManagerInternal.Database = value;
				SetValue("Database", value);
			}
		}

		/// <summary>This property is used for the Oracle Database Gateway for ODBC.</summary>
		/// <returns>This property is used for the Oracle Database Gateway for ODBC.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		[DisplayName("Default Domain")]
		[Description("This property is used for the Oracle Database Gateway for ODBC.")]
		public string DefaultDomain
		{
			get
			{
				return PropertyManagerInternal.DefaultDomain;
			}
			set
			{
				PropertyManagerInternal.DefaultDomain = value;
				SetValue("Default Domain", value);
			}
		}

		/// <summary>The describe command used to communicate with the Hive server. Accepted entries are DESCRIBE and DESC.</summary>
		/// <returns>The describe command used to communicate with the Hive server. Accepted entries are DESCRIBE and DESC.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("DESCRIBE")]
		[DisplayName("Describe Command")]
		[Description("The describe command to determine which describe command will use to communicate with the Hive server. Accepted entries are DESCRIBE and DESC.")]
		[TypeConverter(typeof(SparkSQLConnectionStringBuilderConverter))]
		[CandidateValue("DESCRIBE,DESC")]
		public string DescribeCommand
		{
			get
			{
				return PropertyManagerInternal.DescribeCommand;
			}
			set
			{
				PropertyManagerInternal.DescribeCommand = value;
				SetValue("Describe Command", value);
			}
		}

		/// <summary>Specifies whether to use DESCRIBE FORMATTED to detect whether the specified table is a view.</summary>
		/// <returns>Specifies whether to use DESCRIBE FORMATTED to detect whether the specified table is a view.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(true)]
		[DisplayName("Detect View")]
		[Description("Specifies whether to use DECRIBE FORMATTED ... to detect the specified table is view or not.")]
		public bool DetectView
		{
			get
			{
				return PropertyManagerInternal.DetectView;
			}
			set
			{
				PropertyManagerInternal.DetectView = value;
				SetValue("Detect View", value);
			}
		}

		/// <summary>Whether to detect the foreign keys in ODBC.</summary>
		/// <returns>Whether to detect the foreign keys in ODBC.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Enable Foreign Key Detection")]
		[Description("Whether to detect the foreign keys in ODBC.")]
		public bool EnableForeignKeyDetection
		{
			get
			{
				return PropertyManagerInternal.EnableForeignKeyDetection;
			}
			set
			{
				PropertyManagerInternal.EnableForeignKeyDetection = value;
				SetValue("Enable Foreign Key Detection", value);
			}
		}

		/// <summary>Specifies the password of the user account authenticating to a proxy-based firewall.</summary>
		/// <returns>Specifies the password of the user account authenticating to a proxy-based firewall.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DefaultValue("")]
		[DisplayName("Firewall Password")]
		[Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
		[PasswordPropertyText(true)]
		public string FirewallPassword
		{
			get
			{
				return PropertyManagerInternal.FirewallPassword;
			}
			set
			{
				PropertyManagerInternal.FirewallPassword = value;
				SetValue("Firewall Password", value);
			}
		}

		/// <summary>Specifies the TCP port to be used for a proxy-based firewall.</summary>
		/// <returns>Specifies the TCP port to be used for a proxy-based firewall.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DefaultValue(0)]
		[DisplayName("Firewall Port")]
		[Description("Specifies the TCP port to be used for a proxy-based firewall.")]
		public int FirewallPort
		{
			get
			{
				return PropertyManagerInternal.FirewallPort;
			}
			set
			{
				PropertyManagerInternal.FirewallPort = value;
				SetValue("Firewall Port", value);
			}
		}

		/// <summary>Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.</summary>
		/// <returns>Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DefaultValue("")]
		[DisplayName("Firewall Server")]
		[Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
		public string FirewallServer
		{
			get
			{
				return PropertyManagerInternal.FirewallServer;
			}
			set
			{
				PropertyManagerInternal.FirewallServer = value;
				SetValue("Firewall Server", value);
			}
		}

		/// <summary>Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.</summary>
		/// <returns>Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DefaultValue("NONE")]
		[DisplayName("Firewall Type")]
		[Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
		[TypeConverter(typeof(SparkSQLConnectionStringBuilderConverter))]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		public string FirewallType
		{
			get
			{
				return PropertyManagerInternal.FirewallType;
			}
			set
			{
				PropertyManagerInternal.FirewallType = value;
				SetValue("Firewall Type", value);
			}
		}

		/// <summary>Identifies the user ID of the account authenticating to a proxy-based firewall.</summary>
		/// <returns>Identifies the user ID of the account authenticating to a proxy-based firewall.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DefaultValue("")]
		[DisplayName("Firewall User")]
		[Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
		public string FirewallUser
		{
			get
			{
				return PropertyManagerInternal.FirewallUser;
			}
			set
			{
				PropertyManagerInternal.FirewallUser = value;
				SetValue("Firewall User", value);
			}
		}

		/// <summary>The path component of the URL endpoint when using HTTP TransportMode.</summary>
		/// <returns>The path component of the URL endpoint when using HTTP TransportMode.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("cliservice")]
		[DisplayName("HTTP Path")]
		[Description("The path component of the URL endpoint when using HTTP TransportMode.")]
		public string HTTPPath
		{
			get
			{
				return PropertyManagerInternal.HTTPPath;
			}
			set
			{
				PropertyManagerInternal.HTTPPath = value;
				SetValue("HTTP Path", value);
			}
		}

		/// <summary>The proxy user of the Hive user impersonation.</summary>
		/// <returns>The proxy user of the Hive user impersonation.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("Impersonation Proxy User")]
		[Description("The proxy user of the Hive user impersonation.")]
		public string ImpersonationProxyUser
		{
			get
			{
				return PropertyManagerInternal.ImpersonationProxyUser;
			}
			set
			{
				PropertyManagerInternal.ImpersonationProxyUser = value;
				SetValue("Impersonation Proxy User", value);
			}
		}

		/// <summary>Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.</summary>
		/// <returns>Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Include Dual Table")]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		public bool IncludeDualTable
		{
			get
			{
				return PropertyManagerInternal.IncludeDualTable;
			}
			set
			{
				PropertyManagerInternal.IncludeDualTable = value;
				SetValue("Include Dual Table", value);
			}
		}

		/// <summary>The Kerberos Key Distribution Center (KDC) service used to authenticate the user.</summary>
		/// <returns>The Kerberos Key Distribution Center (KDC) service used to authenticate the user.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		[DisplayName("Kerberos KDC")]
		[Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
		public string KerberosKDC
		{
			get
			{
				return PropertyManagerInternal.KerberosKDC;
			}
			set
			{
				PropertyManagerInternal.KerberosKDC = value;
				SetValue("Kerberos KDC", value);
			}
		}

		/// <summary>The Keytab file containing your pairs of Kerberos principals and encrypted keys.</summary>
		/// <returns>The Keytab file containing your pairs of Kerberos principals and encrypted keys.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		[DisplayName("Kerberos Keytab File")]
		[Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
		public string KerberosKeytabFile
		{
			get
			{
				return PropertyManagerInternal.KerberosKeytabFile;
			}
			set
			{
				PropertyManagerInternal.KerberosKeytabFile = value;
				SetValue("Kerberos Keytab File", value);
			}
		}

		/// <summary>The Kerberos Realm used to authenticate the user.</summary>
		/// <returns>The Kerberos Realm used to authenticate the user.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		[DisplayName("Kerberos Realm")]
		[Description("The Kerberos Realm used to authenticate the user.")]
		public string KerberosRealm
		{
			get
			{
				return PropertyManagerInternal.KerberosRealm;
			}
			set
			{
				PropertyManagerInternal.KerberosRealm = value;
				SetValue("Kerberos Realm", value);
			}
		}

		/// <summary>The Kerberos KDC of the service.</summary>
		/// <returns>The Kerberos KDC of the service.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		[DisplayName("Kerberos Service KDC")]
		[Description("The Kerberos KDC of the service.")]
		public string KerberosServiceKDC
		{
			get
			{
				return PropertyManagerInternal.KerberosServiceKDC;
			}
			set
			{
				PropertyManagerInternal.KerberosServiceKDC = value;
				SetValue("Kerberos Service KDC", value);
			}
		}

		/// <summary>The Kerberos realm of the service.</summary>
		/// <returns>The Kerberos realm of the service.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		[DisplayName("Kerberos Service Realm")]
		[Description("The Kerberos realm of the service.")]
		public string KerberosServiceRealm
		{
			get
			{
				return PropertyManagerInternal.KerberosServiceRealm;
			}
			set
			{
				PropertyManagerInternal.KerberosServiceRealm = value;
				SetValue("Kerberos Service Realm", value);
			}
		}

		/// <summary>The service principal name (SPN) for the Kerberos Domain Controller.</summary>
		/// <returns>The service principal name (SPN) for the Kerberos Domain Controller.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		[DisplayName("Kerberos SPN")]
		[Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
		public string KerberosSPN
		{
			get
			{
				return PropertyManagerInternal.KerberosSPN;
			}
			set
			{
				PropertyManagerInternal.KerberosSPN = value;
				SetValue("Kerberos SPN", value);
			}
		}

		/// <summary>The full file path to an MIT Kerberos credential cache file.</summary>
		/// <returns>The full file path to an MIT Kerberos credential cache file.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		[DisplayName("Kerberos Ticket Cache")]
		[Description("The full file path to an MIT Kerberos credential cache file.")]
		public string KerberosTicketCache
		{
			get
			{
				return PropertyManagerInternal.KerberosTicketCache;
			}
			set
			{
				PropertyManagerInternal.KerberosTicketCache = value;
				SetValue("Kerberos Ticket Cache", value);
			}
		}

		/// <summary>The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.</summary>
		/// <returns>The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		[DisplayName("Kerberos User")]
		[Description("The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.")]
		public string KerberosUser
		{
			get
			{
				return PropertyManagerInternal.KerberosUser;
			}
			set
			{
				PropertyManagerInternal.KerberosUser = value;
				SetValue("Kerberos User", value);
			}
		}

		/// <summary>The maximum length of a primary key column.</summary>
		/// <returns>The maximum length of a primary key column.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(255)]
		[DisplayName("Limit Key Size")]
		[Description("The maximum length of a primary key column.")]
		public int LimitKeySize
		{
			get
			{
				return PropertyManagerInternal.LimitKeySize;
			}
			set
			{
				PropertyManagerInternal.LimitKeySize = value;
				SetValue("Limit Key Size", value);
			}
		}

		/// <summary>Specifies the location of a directory containing schema files that define tables, views, and stored procedures.</summary>
		/// <returns>Specifies the location of a directory containing schema files that define tables, views, and stored procedures.</returns>
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Schema")]
		[DefaultValue("%APPDATA%\\EvdeFen\\SparkSQL Data Provider\\Schema")]
		[DisplayName("Location")]
		[Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
		public string Location
		{
			get
			{
				return PropertyManagerInternal.Location;
			}
			set
			{
				PropertyManagerInternal.Location = value;
				SetValue("Location", value);
			}
		}

		/// <summary>Specifies the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.</summary>
		/// <returns>Specifies the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.</returns>
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue("")]
		[DisplayName("Logfile")]
		[Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
		public string Logfile
		{
			get
			{
				return PropertyManagerInternal.Logfile;
			}
			set
			{
				PropertyManagerInternal.Logfile = value;
				SetValue("Logfile", value);
			}
		}

		/// <summary>Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.</summary>
		/// <returns>Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue("")]
		[DisplayName("Log Modules")]
		[Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
		public string LogModules
		{
			get
			{
				return PropertyManagerInternal.LogModules;
			}
			set
			{
				PropertyManagerInternal.LogModules = value;
				SetValue("Log Modules", value);
			}
		}

		/// <summary>This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.</summary>
		/// <returns>This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Map Bigint To Varchar")]
		[Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
		public bool MapBigintToVarchar
		{
			get
			{
				return PropertyManagerInternal.MapBigintToVarchar;
			}
			set
			{
				PropertyManagerInternal.MapBigintToVarchar = value;
				SetValue("Map Bigint To Varchar", value);
			}
		}

		/// <summary>This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.</summary>
		/// <returns>This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Map To Int")]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
		public bool MapToInt
		{
			get
			{
				return PropertyManagerInternal.MapToInt;
			}
			set
			{
				PropertyManagerInternal.MapToInt = value;
				SetValue("Map To Int", value);
			}
		}

		/// <summary>This property controls whether or not a column is returned as SQL_LONGVARCHAR.</summary>
		/// <returns>This property controls whether or not a column is returned as SQL_LONGVARCHAR.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("-1")]
		[DisplayName("Map To Long Varchar")]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		public string MapToLongVarchar
		{
			get
			{
				return PropertyManagerInternal.MapToLongVarchar;
			}
			set
			{
				PropertyManagerInternal.MapToLongVarchar = value;
				// A string property whose default is "-1".
				SetValue("Map To Long Varchar", value);
			}
		}

		/// <summary>This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.</summary>
		/// <returns>This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(true)]
		[DisplayName("Map To WVarchar")]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
		public bool MapToWVarchar
		{
			get
			{
				return PropertyManagerInternal.MapToWVarchar;
			}
			set
			{
				PropertyManagerInternal.MapToWVarchar = value;
				SetValue("Map To WVarchar", value);
			}
		}

		/// <summary>The maximum column size.</summary>
		/// <returns>The maximum column size.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(16000)]
		[DisplayName("Maximum Column Size")]
		[Description("The maximum column size.")]
		public int MaximumColumnSize
		{
			get
			{
				return PropertyManagerInternal.MaximumColumnSize;
			}
			set
			{
				PropertyManagerInternal.MaximumColumnSize = value;
				SetValue("Maximum Column Size", value);
			}
		}

		/// <summary>Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.</summary>
		/// <returns>Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue(-1)]
		[DisplayName("Max Log File Count")]
		[Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
		public int MaxLogFileCount
		{
			get
			{
				return PropertyManagerInternal.MaxLogFileCount;
			}
			set
			{
				PropertyManagerInternal.MaxLogFileCount = value;
				SetValue("Max Log File Count", value);
			}
		}

		/// <summary>Specifies the maximum size of a single log file in bytes. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.</summary>
		/// <returns>Specifies the maximum size of a single log file in bytes. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue("100MB")]
		[DisplayName("Max Log File Size")]
		[Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
		public string MaxLogFileSize
		{
			get
			{
				return PropertyManagerInternal.MaxLogFileSize;
			}
			set
			{
				PropertyManagerInternal.MaxLogFileSize = value;
				// Accepts size text such as "100MB" rather than a plain byte count, which is why
				// this property is a string.
				SetValue("Max Log File Size", value);
			}
		}

		/// <summary>Specifies the maximum rows returned for queries without aggregation or GROUP BY.</summary>
		/// <returns>Specifies the maximum rows returned for queries without aggregation or GROUP BY.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(-1)]
		[DisplayName("Max Rows")]
		[Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
		public int MaxRows
		{
			get
			{
				return PropertyManagerInternal.MaxRows;
			}
			set
			{
				PropertyManagerInternal.MaxRows = value;
				SetValue("Max Rows", value);
			}
		}

		/// <summary>Get the data from the specified cache database instead of live Spark SQL data.</summary>
		/// <returns>Get the data from the specified cache database instead of live Spark SQL data.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue(false)]
		[DisplayName("Offline")]
		[Description("Get the data from the specified cache database instead of live Spark SQL data.")]
		public bool Offline
		{
			get
			{
				return PropertyManagerInternal.Offline;
			}
			set
			{
				PropertyManagerInternal.Offline = value;
				SetValue("Offline", value);
			}
		}

		/// <summary>Specifies additional hidden properties for specific use cases. Use a semicolon-separated list to define multiple properties.</summary>
		/// <returns>Specifies additional hidden properties for specific use cases. Use a semicolon-separated list to define multiple properties.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		[DisplayName("Other")]
		[Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
		public string Other
		{
			get
			{
				return PropertyManagerInternal.Other;
			}
			set
			{
				PropertyManagerInternal.Other = value;
				SetValue("Other", value);
			}
		}

		/// <summary>The password used to authenticate with SparkSQL.</summary>
		/// <returns>The password used to authenticate with SparkSQL.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("Password")]
		[Description("The password used to authenticate with SparkSQL.")]
		[PasswordPropertyText(true)]
		[MyBrowsable]
		public string Password
		{
			get
			{
				return PropertyManagerInternal.Password;
			}
			set
			{
				PropertyManagerInternal.Password = value;
				// Stored in plain form in the base store and in the user-input store, and emitted
				// in the connection string like any other value.
				SetValue("Password", value);
			}
		}

		/// <summary>The port for the SparkSQL database.</summary>
		/// <returns>The port for the SparkSQL database.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DefaultValue("10000")]
		[DisplayName("Port")]
		[Description("The port for the SparkSQL database.")]
		[MyBrowsable]
		public string Port
		{
			get
			{
				return PropertyManagerInternal.Port;
			}
			set
			{
				PropertyManagerInternal.Port = value;
				// Kept as a string, unlike the integer firewall and proxy ports.
				SetValue("Port", value);
			}
		}

		/// <summary>The Protocol Version used to authenticate with SparkSQL.</summary>
		/// <returns>The Protocol Version used to authenticate with SparkSQL.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DefaultValue("8")]
		[DisplayName("Protocol Version")]
		[Description("The Protocol Version used to authenticate with SparkSQL.")]
		[TypeConverter(typeof(SparkSQLConnectionStringBuilderConverter))]
		[CandidateValue("1,2,3,4,5,6,7,8")]
		public string ProtocolVersion
		{
			get
			{
				return PropertyManagerInternal.ProtocolVersion;
			}
			set
			{
				PropertyManagerInternal.ProtocolVersion = value;
				SetValue("Protocol Version", value);
			}
		}

		/// <summary>Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.</summary>
		/// <returns>Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("BASIC")]
		[DisplayName("Proxy Auth Scheme")]
		[Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
		[TypeConverter(typeof(SparkSQLConnectionStringBuilderConverter))]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		public string ProxyAuthScheme
		{
			get
			{
				return PropertyManagerInternal.ProxyAuthScheme;
			}
			set
			{
				PropertyManagerInternal.ProxyAuthScheme = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}

		/// <summary>Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.</summary>
		/// <returns>Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue(true)]
		[DisplayName("Proxy Auto Detect")]
		[Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
		public bool ProxyAutoDetect
		{
			get
			{
				return PropertyManagerInternal.ProxyAutoDetect;
			}
			set
			{
				PropertyManagerInternal.ProxyAutoDetect = value;
				SetValue("Proxy Auto Detect", value);
			}
		}

		/// <summary>A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.</summary>
		/// <returns>A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("")]
		[DisplayName("Proxy Exceptions")]
		[Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
		public string ProxyExceptions
		{
			get
			{
				return PropertyManagerInternal.ProxyExceptions;
			}
			set
			{
				PropertyManagerInternal.ProxyExceptions = value;
				SetValue("Proxy Exceptions", value);
			}
		}

		/// <summary>The password associated with the user specified in the ProxyUser connection property.</summary>
		/// <returns>The password associated with the user specified in the ProxyUser connection property.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("")]
		[DisplayName("Proxy Password")]
		[Description("The password associated with the user specified in the ProxyUser connection property.")]
		[PasswordPropertyText(true)]
		public string ProxyPassword
		{
			get
			{
				return PropertyManagerInternal.ProxyPassword;
			}
			set
			{
				PropertyManagerInternal.ProxyPassword = value;
				SetValue("Proxy Password", value);
			}
		}

		/// <summary>The TCP port on your specified proxy server that has been reserved for routing HTTP traffic to and from the client.</summary>
		/// <returns>The TCP port on your specified proxy server that has been reserved for routing HTTP traffic to and from the client.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue(80)]
		[DisplayName("Proxy Port")]
		[Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
		public int ProxyPort
		{
			get
			{
				return PropertyManagerInternal.ProxyPort;
			}
			set
			{
				PropertyManagerInternal.ProxyPort = value;
				SetValue("Proxy Port", value);
			}
		}

		/// <summary>The hostname or IP address of the proxy server that you want to route HTTP traffic through.</summary>
		/// <returns>The hostname or IP address of the proxy server that you want to route HTTP traffic through.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("")]
		[DisplayName("Proxy Server")]
		[Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
		public string ProxyServer
		{
			get
			{
				return PropertyManagerInternal.ProxyServer;
			}
			set
			{
				PropertyManagerInternal.ProxyServer = value;
				SetValue("Proxy Server", value);
			}
		}

		/// <summary>The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.</summary>
		/// <returns>The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("AUTO")]
		[DisplayName("Proxy SSL Type")]
		[Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
		[TypeConverter(typeof(SparkSQLConnectionStringBuilderConverter))]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		public string ProxySSLType
		{
			get
			{
				return PropertyManagerInternal.ProxySSLType;
			}
			set
			{
				PropertyManagerInternal.ProxySSLType = value;
				SetValue("Proxy SSL Type", value);
			}
		}

		/// <summary>The username of a user account registered with the proxy server specified in the ProxyServer connection property.</summary>
		/// <returns>The username of a user account registered with the proxy server specified in the ProxyServer connection property.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("")]
		[DisplayName("Proxy User")]
		[Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
		public string ProxyUser
		{
			get
			{
				return PropertyManagerInternal.ProxyUser;
			}
			set
			{
				PropertyManagerInternal.ProxyUser = value;
				SetValue("Proxy User", value);
			}
		}

		/// <summary>Specifies the pseudocolumns to expose as table columns, in the format 'TableName=ColumnName;TableName=ColumnName'.</summary>
		/// <returns>Specifies the pseudocolumns to expose as table columns, in the format 'TableName=ColumnName;TableName=ColumnName'.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		[DisplayName("Pseudo Columns")]
		[Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
		public string PseudoColumns
		{
			get
			{
				return PropertyManagerInternal.PseudoColumns;
			}
			set
			{
				PropertyManagerInternal.PseudoColumns = value;
				SetValue("Pseudo Columns", value);
			}
		}

		/// <summary>This option passes the query to the Spark SQL server as is.</summary>
		/// <returns>This option passes the query to the Spark SQL server as is.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Query Passthrough")]
		[Description("This option passes the query to the Spark SQL server as is.")]
		public bool QueryPassthrough
		{
			get
			{
				return PropertyManagerInternal.QueryPassthrough;
			}
			set
			{
				PropertyManagerInternal.QueryPassthrough = value;
				SetValue("Query Passthrough", value);
			}
		}

		/// <summary>Toggles read-only access to Spark SQL from the provider.</summary>
		/// <returns>Toggles read-only access to Spark SQL from the provider.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Readonly")]
		[Description("Toggles read-only access to Spark SQL from the provider.")]
		public bool Readonly
		{
			get
			{
				return PropertyManagerInternal.Readonly;
			}
			set
			{
				PropertyManagerInternal.Readonly = value;
				SetValue("Readonly", value);
			}
		}

		/// <summary>Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method.</summary>
		/// <returns>Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		[DisplayName("RTK")]
		[Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
		public string RTK
		{
			get
			{
				return PropertyManagerInternal.RTK;
			}
			set
			{
				PropertyManagerInternal.RTK = value;
				SetValue("RTK", value);
			}
		}

		/// <summary>Quality of protection for the SASL framework. The level of quality is negotiated between the client and server during authentication. Used by Kerberos authentication with TCP transport.</summary>
		/// <returns>Quality of protection for the SASL framework. The level of quality is negotiated between the client and server during authentication. Used by Kerberos authentication with TCP transport.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DefaultValue("auth")]
		[DisplayName("Sasl Qop")]
		[Description("Quality of protection for the SASL framework. The level of quality is negotiated between the client and server during authentication. Used by Kerberos authentication with TCP transport.")]
		[TypeConverter(typeof(SparkSQLConnectionStringBuilderConverter))]
		[CandidateValue("auth,auth-int,auth-conf")]
		public string SaslQop
		{
			get
			{
				return PropertyManagerInternal.SaslQop;
			}
			set
			{
				PropertyManagerInternal.SaslQop = value;
				SetValue("Sasl Qop", value);
			}
		}

		/// <summary>The host name or IP address of the server hosting the SparkSQL database.</summary>
		/// <returns>The host name or IP address of the server hosting the SparkSQL database.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("Server")]
		[Description("The host name or IP address of the server hosting the SparkSQL database.")]
		[MyBrowsable]
		public string Server
		{
			get
			{
				return PropertyManagerInternal.Server;
			}
			set
			{
				PropertyManagerInternal.Server = value;
				SetValue("Server", value);
			}
		}

		/// <summary>A name-value list of server configuration variables to override the server defaults.</summary>
		/// <returns>A name-value list of server configuration variables to override the server defaults.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		[DisplayName("Server Configurations")]
		[Description("A name-value list of server configuration variables to override the server defaults.")]
		public string ServerConfigurations
		{
			get
			{
				return PropertyManagerInternal.ServerConfigurations;
			}
			set
			{
				PropertyManagerInternal.ServerConfigurations = value;
				SetValue("Server Configurations", value);
			}
		}

		/// <summary>Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).</summary>
		/// <returns>Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).</returns>
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        		[RefreshProperties(RefreshProperties.All)]
		[Category("SSL")]
		[DefaultValue("")]
		[DisplayName("SSL Client Cert")]
		[Description("Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.")]
		public string SSLClientCert
		{
			get
			{
				return PropertyManagerInternal.SSLClientCert;
			}
			set
			{
				PropertyManagerInternal.SSLClientCert = value;
				SetValue("SSL Client Cert", value);
			}
		}

		/// <summary>Specifies the password required to access the TLS/SSL client certificate store.</summary>
		/// <returns>Specifies the password required to access the TLS/SSL client certificate store.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("SSL")]
		[DefaultValue("")]
		[DisplayName("SSL Client Cert Password")]
		[Description("Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.")]
		[PasswordPropertyText(true)]
		public string SSLClientCertPassword
		{
			get
			{
				return PropertyManagerInternal.SSLClientCertPassword;
			}
			set
			{
				PropertyManagerInternal.SSLClientCertPassword = value;
				SetValue("SSL Client Cert Password", value);
			}
		}

		/// <summary>Specifies the subject of the TLS/SSL client certificate to locate it in the certificate store. The wildcard * selects the first certificate in the store.</summary>
		/// <returns>Specifies the subject of the TLS/SSL client certificate to locate it in the certificate store. The wildcard * selects the first certificate in the store.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("SSL")]
		[DefaultValue("*")]
		[DisplayName("SSL Client Cert Subject")]
		[Description("Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.")]
		public string SSLClientCertSubject
		{
			get
			{
				return PropertyManagerInternal.SSLClientCertSubject;
			}
			set
			{
				PropertyManagerInternal.SSLClientCertSubject = value;
				SetValue("SSL Client Cert Subject", value);
			}
		}

		/// <summary>Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication.</summary>
		/// <returns>Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("SSL")]
		[DefaultValue("USER")]
		[DisplayName("SSL Client Cert Type")]
		[Description("Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.")]
		[TypeConverter(typeof(SparkSQLConnectionStringBuilderConverter))]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
		public string SSLClientCertType
		{
			get
			{
				return PropertyManagerInternal.SSLClientCertType;
			}
			set
			{
				PropertyManagerInternal.SSLClientCertType = value;
				SetValue("SSL Client Cert Type", value);
			}
		}

		/// <summary>Specifies the certificate to be accepted from the server when connecting using TLS/SSL.</summary>
		/// <returns>Specifies the certificate to be accepted from the server when connecting using TLS/SSL.</returns>
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        		[RefreshProperties(RefreshProperties.All)]
		[Category("SSL")]
		[DefaultValue("")]
		[DisplayName("SSL Server Cert")]
		[Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
		public string SSLServerCert
		{
			get
			{
				return PropertyManagerInternal.SSLServerCert;
			}
			set
			{
				PropertyManagerInternal.SSLServerCert = value;
				SetValue("SSL Server Cert", value);
			}
		}

		/// <summary>Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .</summary>
		/// <returns>Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Schema")]
		[DefaultValue("")]
		[DisplayName("Tables")]
		[Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
		public string Tables
		{
			get
			{
				return PropertyManagerInternal.Tables;
			}
			set
			{
				PropertyManagerInternal.Tables = value;
				SetValue("Tables", value);
			}
		}

		/// <summary>Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. Set to 0 to disable the timeout.</summary>
		/// <returns>Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. Set to 0 to disable the timeout.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(60)]
		[DisplayName("Timeout")]
		[Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
		public int Timeout
		{
			get
			{
				return PropertyManagerInternal.Timeout;
			}
			set
			{
				PropertyManagerInternal.Timeout = value;
				SetValue("Timeout", value);
			}
		}

		/// <summary>The transport mode to use to communicate with the Hive server. Accepted entries are BINARY and HTTP.</summary>
		/// <returns>The transport mode to use to communicate with the Hive server. Accepted entries are BINARY and HTTP.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DefaultValue("BINARY")]
		[DisplayName("Transport Mode")]
		[Description("The transport mode to use to communicate with the Hive server. Accepted entries are BINARY and HTTP.")]
		[TypeConverter(typeof(SparkSQLConnectionStringBuilderConverter))]
		[CandidateValue("BINARY,HTTP")]
		[MyBrowsable]
		public string TransportMode
		{
			get
			{
				return PropertyManagerInternal.TransportMode;
			}
			set
			{
				PropertyManagerInternal.TransportMode = value;
				SetValue("Transport Mode", value);
			}
		}

		/// <summary>This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.</summary>
		/// <returns>This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Upper Case Identifiers")]
		[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		public bool UpperCaseIdentifiers
		{
			get
			{
				return PropertyManagerInternal.UpperCaseIdentifiers;
			}
			set
			{
				PropertyManagerInternal.UpperCaseIdentifiers = value;
				SetValue("Upper Case Identifiers", value);
			}
		}

		/// <summary>Specifies whether the Databricks Upload API is used when executing batch insert.</summary>
		/// <returns>Specifies whether the Databricks Upload API is used when executing batch insert.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Use Databricks Upload Api")]
		[Description("This option specifies whether the Databricks Upload API will be use when executing batch insert.")]
		public bool UseDatabricksUploadApi
		{
			get
			{
				return PropertyManagerInternal.UseDatabricksUploadApi;
			}
			set
			{
				PropertyManagerInternal.UseDatabricksUploadApi = value;
				SetValue("Use Databricks Upload Api", value);
			}
		}

		/// <summary>Specifies whether the columns will be retrieved using a DESC TABLE query or the GetColumns Thrift API. The GetColumns Thrift API works for SparkSQL 3.0.0 or later.</summary>
		/// <returns>Specifies whether the columns will be retrieved using a DESC TABLE query or the GetColumns Thrift API. The GetColumns Thrift API works for SparkSQL 3.0.0 or later.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(true)]
		[DisplayName("Use Desc Table Query")]
		[Description("This option specifies whether the columns will be retrieved using a DESC TABLE query or the GetColumns Thrift API.The GetColumns Thrift API works for the SparkSQL 3.0.0 or later.")]
		public bool UseDescTableQuery
		{
			get
			{
				return PropertyManagerInternal.UseDescTableQuery;
			}
			set
			{
				PropertyManagerInternal.UseDescTableQuery = value;
				SetValue("Use Desc Table Query", value);
			}
		}

		/// <summary>Specifies whether to use an INSERT INTO SELECT statement.</summary>
		/// <returns>Specifies whether to use an INSERT INTO SELECT statement.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Use Insert Select Syntax")]
		[Description("Specifies whether to use an INSERT INTO SELECT statement.")]
		public bool UseInsertSelectSyntax
		{
			get
			{
				return PropertyManagerInternal.UseInsertSelectSyntax;
			}
			set
			{
				PropertyManagerInternal.UseInsertSelectSyntax = value;
				SetValue("Use Insert Select Syntax", value);
			}
		}

		/// <summary>The username used to authenticate with SparkSQL.</summary>
		/// <returns>The username used to authenticate with SparkSQL.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("User")]
		[Description("The username used to authenticate with SparkSQL.")]
		[MyBrowsable]
		public string User
		{
			get
			{
				return PropertyManagerInternal.User;
			}
			set
			{
				PropertyManagerInternal.User = value;
				SetValue("User", value);
			}
		}

		/// <summary>Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.</summary>
		/// <returns>Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		[DisplayName("User Defined Views")]
		[Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
		public string UserDefinedViews
		{
			get
			{
				return PropertyManagerInternal.UserDefinedViews;
			}
			set
			{
				PropertyManagerInternal.UserDefinedViews = value;
				SetValue("User Defined Views", value);
			}
		}

		/// <summary>Specifies whether to use SSL Encryption when connecting to Hive.</summary>
		/// <returns>Specifies whether to use SSL Encryption when connecting to Hive.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Use SSL")]
		[Description("Specifies whether to use SSL Encryption when connecting to Hive.")]
		public bool UseSSL
		{
			get
			{
				return PropertyManagerInternal.UseSSL;
			}
			set
			{
				PropertyManagerInternal.UseSSL = value;
				SetValue("Use SSL", value);
			}
		}

		/// <summary>Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.</summary>
		/// <returns>Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue("1")]
		[DisplayName("Verbosity")]
		[Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
		public string Verbosity
		{
			get
			{
				return PropertyManagerInternal.Verbosity;
			}
			set
			{
				PropertyManagerInternal.Verbosity = value;
				// A string property, although its documented range is 1 to 5.
				SetValue("Verbosity", value);
			}
		}

		/// <summary>Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .</summary>
		/// <returns>Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .</returns>
        		[RefreshProperties(RefreshProperties.All)]
		[Category("Schema")]
		[DefaultValue("")]
		[DisplayName("Views")]
		[Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
		public string Views
		{
			get
			{
				return PropertyManagerInternal.Views;
			}
			set
			{
				PropertyManagerInternal.Views = value;
				SetValue("Views", value);
			}
		}

		/// <summary>
		/// Gets or sets the value associated with the specified key.
		/// </summary>
		/// <param name="key">The key of the item to get.</param>
		/// <remarks>
		/// An exception is thrown when the key is not a supported keyword.
		/// </remarks>
		/// <returns>The value associated with the specified key.</returns>
		public override object this[string key]
		{
			get
			{
				object value = null;

				// Hidden keys are readable here even when no value was ever set for them, and
				// return null.
				if (TryGetValue(key, out value))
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
				// Rejected keys throw here instead of being stored as unknown values.
				if (!TrySetValue(key, value))
				{
					throw InvalidKeyword(key);
				}
			}
		}

		/// <summary>
		/// Clears the content of the <see cref="SparkSQLConnectionStringBuilder"/> instance and resets all properties to their default values.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			// Clears the property manager and drops both the hidden values and the user-input
			// store; they are recreated empty on next use. The base store is cleared too; the
			// cached keyword list is kept.
			PropertyManagerInternal.Clear();
            _undocumentedProperties = null;
            _userInputProperties = null;
		}

		/// <summary>
		/// Retrieves a collection that contains the keys in the <see cref="SparkSQLConnectionStringBuilder"/>.
		/// </summary>
		/// <returns>
		/// An <see cref="ICollection"/> with the keys in the <see cref="SparkSQLConnectionStringBuilder"/>.
		/// </returns>
		public override ICollection Keys
		{
			get
			{
				// The keyword list is built once and then reused. A later connection string that
				// rebuilds the property manager for another platform does not refresh it.
				if (_validKeyWords == null)
				{
					var lKeys = PropertyManagerInternal.GetSettableKeywords();
					_validKeyWords = new ReadOnlyCollection<string>(lKeys.ToArray());
				}
				return _validKeyWords;
			}
		}

		/// <summary>
		/// Removes the property associated with the specified key.
		/// </summary>
		/// <param name="key">The key of the item to remove.</param>
		/// <returns><b>true</b> if the key is successfully found and removed; otherwise, <b>false</b>.</returns>
		public override bool Remove(string key)
		{
			bool result = false;
			// A hidden value is removed from its own list. Otherwise true is returned only when the
			// key is removed from both the base store and the property manager. Because &&
			// short-circuits, the property manager is left untouched when the base store does not
			// have the key.
			if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
			{
				return true;
			}
			string displayName = PropertyManagerInternal.GetProperKeyword(regex.Replace(key, string.Empty).ToLowerInvariant());
			key = string.IsNullOrEmpty(displayName) ? key : displayName;
			if (base.Remove(key) && PropertyManagerInternal.RemoveValue(key))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Determines whether the <see cref="SparkSQLConnectionStringBuilder"/> contains a specific key.
		/// </summary>
		/// <param name="keyword">The key to locate in the <see cref="SparkSQLConnectionStringBuilder"/>.</param>
		/// <returns>A <see cref="Boolean"/> that returns <b>true</b> if the <see cref="SparkSQLConnectionStringBuilder"/> contains the key;otherwise, <b>false</b>.</returns>
		public override bool ContainsKey(string keyword)
		{
			bool result = false;
			// Any keyword the property manager recognizes counts as present, whether or not a
			// value was ever set for it.
			if (PropertyManagerInternal.IsValidKeyword(keyword))
			{
				result = true;
			}
			else
			{
				result = base.ContainsKey(keyword);
			}
			return result;
		}

		/// <summary>
		/// Picks the platform that the property manager is created for, before the rest of the
		/// connection string is parsed.
		/// </summary>
		private static string GetPlatform(string connString)
		{
			// Used whenever the string has no usable platform entry.
			string platform = "odbc";
			int break_index = connString.IndexOf("EvdeFenApp");
			int app_length = "EvdeFenApp".Length;

			// Reads a platform name only when "EvdeFenApp" is followed directly by a space or
			// '=', so a key that merely starts with that text is not taken as the platform
			// setting. The bounds check keeps the character lookup inside the string when the name
			// ends the input.
			if (break_index > -1 && break_index + app_length < connString.Length && (connString[break_index + app_length] == ' ' || connString[break_index + app_length] == '='))
			{
				// The search starts at the match, so the value runs up to the next ';' after the
				// key, or to the end of the string when there is none.
				int end = connString.IndexOf(";", break_index);
				string value = string.Empty;
				if (end > -1)
				{
					value = connString.Substring(break_index, end - break_index);
				}
				else
				{
					value = connString.Substring(break_index);
				}
				int platform_index = value.IndexOf("=");
				// Requires at least one character after '=', so "EvdeFenApp=" with nothing after
				// it keeps the "odbc" default. Example: "EvdeFenApp=x;Server=h" gives "x".
				if (platform_index > -1 && platform_index + 1 < value.Length)
				{
					// Everything after the first '=' is kept as is, including spaces and any
					// further '=' characters.
					platform = value.Substring(platform_index + 1);
				}
			}
			return platform;
		}

		/// <summary>
		/// Returned rather than thrown, so the callers decide where the throw happens.
		/// </summary>
		private Exception InvalidKeyword(string keyword)
		{
			return new ArgumentException(MessageFormatter.Format("Keyword not supported: '{0}'", new object[] { keyword }));
		}

		/// <summary>
		/// Writes the value to two places. The base store gets the spaced keyword with the value as
		/// a string. The user-input store gets the same keyword without spaces, lowercased, with
		/// the original object.
		/// </summary>
		private void SetValue(string key, object value)
		{
			// Convert.ToString here uses the current culture, unlike the invariant conversion used
			// when the string is built.
			base[key] = value == null ? null : Convert.ToString(value);
			// remove any spaces in the keyword name
			
			string removeKeyWordSpaces = regex.Replace(key, string.Empty);
			
			// change the keyword to lower case for internal stuff
			string lowerKey = removeKeyWordSpaces.ToLowerInvariant();

			// Example: "Max Rows" is stored under "maxrows".
			UserInputProperties.SetValue(lowerKey, value);
		}

		/// <summary>
		/// Retrieves a value corresponding to the supplied key from connection string.
		/// </summary>
		/// <param name="key">The key of the item to retrieve.</param>
		/// <param name="value">The value corresponding to the key.</param>
		/// <returns><b>true</b> if <paramref name="key"/> was found within the connection string, <b>false</b> otherwise.</returns>
		public override bool TryGetValue(string key, out object value)
		{
			// Whitespace is stripped and the key lowercased, so "Auth Scheme", "AUTHSCHEME" and
			// "authscheme" all match the same keyword.
			string removeKeyWordSpaces = regex.Replace(key, string.Empty);
			key = removeKeyWordSpaces.ToLowerInvariant();
			value = null;
			// The typed keywords are checked first, so a name found both there and in the hidden
			// list is answered by the property manager.
			if (PropertyManagerInternal.TryGetValue(key, out value))
			{
				return true;
			}
			else
			{
				// Hidden keys count as present even before they have a value. They report null in
				// that case, so the indexer does not throw for them.
				if (ProviderUndocumentedPropertyList.Contains(key))
				{
					if (UndocumentedProperties.ContainsKey(key))
                    {
                        value = UndocumentedProperties[key];
                    }
                    else
                    {
                        value = null;
                    }
                    return true;
				}
				else
				{
					// Keys with this prefix are accepted on read even though they are not known
					// keywords.
					if (key.StartsWith("_persist_")) // handle provider-specific persisted values
					{
                        value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
						return true;
					}
					else
					{
						return false;
					}
				}
			}
		}

		/// <summary>
		/// Created on first use. Holds only keys from the hidden list or keys with the "_persist_"
		/// prefix.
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

        internal UserInputStore UserInputProperties
        {
			 get
			{
				if (_userInputProperties == null)
				{
					_userInputProperties = new UserInputStore();
				}
				return _userInputProperties;
			}
		}
		/// <summary>
		/// Built on first use. Its entries are already lowercase and have no spaces, matching the
		/// normalized keys used in lookups.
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
        /// Returns a new list on each call, so changes to one instance's list do not carry over to
        /// another.
        /// </summary>
        private static List<string> GetDefaultUndocumentedPropertyList()
        {
            List<string> defaultUndocumentedPropertyList = new List<string>
            {
"allownormalizebitasbool",
"allowreadonlycolumnsinupdate",
"appendzerosuffixtodecimal",
"booleanasbit",
"booleancolumnsize",
"cachecommandtimeout",
"cachedbhaspoolingenabled",
"cacheoptions",
"cacheschema",
"cachestatusconnection",
"cachestatusprovider",
"cachetransactionsize",
"charset",
"checkpromptmode",
"class",
"clientculture",
"connecttimeout",
"contentbidiformatstr",
"convertdatetimetogmt",
"culture",
"customizeddefaultcatalogname",
"customizeddefaultschemaname",
"customizedlog",
"datestringformat",
"datetimestringformat",
"dbtable",
"defaultbinarysize",
"defaultcolumnsize",
"defaultdecimalprecision",
"defaultdecimalscale",
"defaultlongvarcharcolumnsize",
"defaulttimestampscale",
"disabletelemetry",
"driver",
"driverconfigonly",
"emptydatevalue",
"enabledscripttypes",
"enableexecspschemaonlyquery",
"enableloosecriteriaevaluation",
"enablemultipesyncs",
"enablepowerbicriteriamodifier",
"encalgo",
"enciv",
"enckey",
"enckeylen",
"excludeembeddedschemas",
"executestoredprocforschema",
"failoverhosts",
"fetchsize",
"hasdiscoveryfromzookeeper",
"hideconnectionstringinlog",
"hidecustomerdatainexceptions",
"hideproperties",
"identifierquotestring",
"ignoretypeerrors",
"ignoretypes",
"includesynonyms",
"invariantdecimalstring",
"jar",
"javatruststorepassword",
"javatruststorepath",
"javatruststoreprovider",
"javatruststoretype",
"jdbcdriverclassname",
"jdbcurl",
"kerberosintermediatekdchosts",
"kerberosintermediatekdcports",
"kerberosintermediaterealms",
"kerberosusetcp",
"logprefix",
"maxbinarysize",
"maxkeycolumnsize",
"maxprecision",
"maxsqllength",
"maxthreads",
"metadatabidiformatstr",
"metadatasources",
"minimumdatetime",
"oauthencryptkey",
"odadriverclass",
"odajndiname",
"odapassword",
"odapropertyconfigid",
"odaurl",
"odauser",
"oemkey",
"pli",
"preferreddateformats",
"preferredtimeformats",
"preloaddatalocation",
"prompt",
"providerpermissions",
"pwd",
"query",
"querycache",
"remarksreporting",
"replaceinvaliddateswithnull",
"replaceinvalidtypeswithnull",
"replaceinvalidvalueswithnull",
"replicateignoredeletederrors",
"replicateinterval",
"replicatestartdate",
"reportmetadataexceptions",
"resultqueuesize",
"returncatalog",
"returnschema",
"returnviewsastables",
"schemacacheduration",
"selectmethod",
"serialization.format",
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
"url",
"usecacheinaccesslinkedmode",
"usecolumnlabelascolumnname",
"useinternalsecurityapi",
"useplatformsslvalidator",
"useragent",
"username",
"userviewsschemaname",
"useshowdatabasesquery",
"useshowtablesquery",
"usezookeeperdiscovery",
"validatestoredprocedureparameters",
"webservertimeout",
"zookeepernamespace",
"zookeepertimeout",
            };
            return defaultUndocumentedPropertyList;
        }
        
        /// <summary>
        /// Returns false for keys that are neither typed keywords, hidden ones nor "_persist_" keys,
        /// and the indexer then throws.
        /// </summary>
        private bool TrySetValue(string key, object value)
        {
            string removeKeyWordSpaces = regex.Replace(key, string.Empty);
			key = removeKeyWordSpaces.ToLowerInvariant();
            // The typed settings get the value first. The hidden list is used only when the
            // property manager rejects the key.
            if (PropertyManagerInternal.SetValue(key, value))
			{
                // After a successful set, the key is mapped back to its spaced display name so
                // that the base store and the user-input store receive the same key a typed
                // property setter would use.
                string realKey = PropertyManagerInternal.GetProperKeyword(key);
				// An empty display name makes the set report failure even though the property
				// manager has already taken the value.
				if (KeywordValidator.IsEmpty(realKey))
				{
					return false;
				}
				SetValue(realKey, value);
				return true;
            }
            else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
            {
                // Hidden values are stored as strings and overwrite any earlier value. A null
                // value is stored as the empty string, because that is what Convert.ToString
                // returns for null.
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
            else
            {
                return false;
            }
        }

        #region   fields
		/// <summary>
		/// Matches runs of whitespace, which are removed so that keywords with and without spaces
		/// match each other.
		/// </summary>
		private static Regex regex = new Regex("\\s+"); // parses out whitespace
		#endregion
    }
}
