using System;
using EvdeFen.ODBCm.SQL;
using System.Data.Common;
using System.Collections;

namespace ruo240C {
	/// <summary>
	///The ODBCSqlConnectionStringBuilder assists in generating valid connection strings and manipulating existing strings. You can 
	///create a ODBCSqlConnectionStringBuilder, populate it with keyword-value pairs, and retrieve the formed string using the ConnectionString property. 
	///You can override whitelist values (thee standard connection string properties supported) after runtime using the AddKeyword method. To look up values, 
	///use the Item property.
	/// </summary>
	/// <example>
	/// <code> 
	///			using (DbConnection connection = new ODBCSqlConnection())
	///			{
	///				ODBCSqlConnectionStringBuilder builder = new ODBCSqlConnectionStringBuilder();
	///				builder.AuthScheme = "client";
	///				builder.SSLClientCert = "mycert.crt";
	///				builder.SSLClientCertPassword = "certpassword";
	///				builder.SSLClientCertSubject = "*";
	///				builder.SSLClientCertType = "PEMKEY_FILE";
	///				builder.Server = "https://[yourdomain].my.[salesforce/sandbox].com";
	///				
	///				connection.ConnectionString = builder.ConnectionString;
	///				connection.Open();
	/// 
	///				DbCommand command = connection.CreateCommand();
	///				command.CommandText = "SELECT Name, BillingCity FROM Account";
	/// 
	///				using (DbDataReader reader = command.ExecuteReader())
	/// 			{
	///						while (reader.Read())
	///							Console.WriteLine("\t{0}\t{1}", reader["Name"], reader["BillingCity"]);
	///				}
	/// 		}
	///		</code>
	/// </example>
	public partial class ODBCSqlConnectionStringBuilder : DbConnectionStringBuilder
	{
		
		/// <summary>
		/// Maps the spaced spelling of each keyword to its property name. A property setter adds
		/// its entry on every assignment, and Clear leaves this table unchanged.
		/// </summary>
		Hashtable _keywords = new Hashtable();
		
		/// <summary>
		/// 	<para>The connection string property of the ODBCSqlConnectionStringBuilder.</para>
		/// </summary>
		/// <returns> 
		/// The current connection string as built by the ODBCSqlConnectionStringBuilder.</returns>
		/// <remarks> 
		///  
		///    The connection string property will return a string with the currently defined connection properties for the ODBCSqlConnectionString builder instance. 
		///    The whitelist is defined in the documentation of ODBCSqlConnection under "Overview."
		/// </remarks>
		public string ConnectionString
		{
			// Builds "key=value" pairs from the entries in the base builder, in the order Keys
			// yields them, joined by semicolons. Values are written as stored, with no quoting or
			// escaping.
			get
			{
				// Starting from an empty string means a builder with no entries returns "", not
				// null.
				string connectionString = "";
				foreach (string key in Keys)
				{
					// Every pair gets a trailing ';', and the last one is trimmed below. For
					// example, entries Server=a and Port=1 become "Server=a;Port=1;" here and
					// "Server=a;Port=1" once trimmed.
					connectionString = connectionString + key + "=" + base[key] + ";";
				}
				// With no entries the string is empty, and Substring(0, -1) would throw, so the
				// empty string is returned as is.
				if (connectionString.Length == 0)
				{
					return connectionString;
				}
				return connectionString.Substring (0, connectionString.Length-1);
			}
			// Merges the parsed pairs into the current entries. Keys already present are
			// overwritten, and keys absent from the new string are kept.
			set
			{
				// Splitting on ';' means a value can't contain a semicolon. Empty pieces, such as
				// the one after a trailing ';', have no '=' and are dropped by the catch below.
				string[] newConnectionItems = value.Split(';');
				foreach (string newConnectionItem in newConnectionItems)
				{
					// A piece without '=' gives IndexOf -1, so Substring(0, -1) throws. The outer
					// catch then skips that piece silently, and the remaining pieces are still
					// applied.
					try 
					{ 
						// Only the first '=' splits key from value, so "a=b=c" gives key "a" and
						// value "b=c". The key is not trimmed and is not passed through
						// GetKeyword, so spaces around it stay part of the key.
						string keyword = newConnectionItem.Substring (0, newConnectionItem.IndexOf("="));
						string keywordValue = newConnectionItem.Substring (newConnectionItem.IndexOf("=") + 1);
						// The base indexer adds or replaces the entry, and Add is tried only if
						// the indexer throws. If both throw, for example on an empty key from
						// "=x", the outer catch drops the pair.
						try { base[keyword] = keywordValue; }
						catch { base.Add(keyword, keywordValue); }
					}
					catch {}
				}
			}
		}
		
		/// <summary>
		/// Converts keywords to their standard values. Handles special characters introduced by EvdeFen.
		/// </summary>
		/// <param name="keyword"> 
		///   The item to standardize.
		/// </param> 
		/// <returns> 
		///   The standardized keyword.
		/// </returns>
		public string GetKeyword (string keyword)
		{
			// A new mapper is created on every call, so no state carries over between lookups.
			ConnectionStringKeywordMapper connectionStringKeywordMapper = new ConnectionStringKeywordMapper();
			string standardizedKeyword;
			// The mapper returns one standard spelling for a known keyword and "" for an unknown
			// one. For example, "AuthScheme" and "Auth Scheme" both give "Auth Scheme".
			standardizedKeyword = connectionStringKeywordMapper.w(keyword);
			// An unknown keyword falls back to the input unchanged, so "Foo" returns "Foo" and the
			// caller never gets "" for a non-empty name.
			if (standardizedKeyword=="")
			{
				return keyword;
			}
			else
			{
				return standardizedKeyword;
			}
		}
		
		/// <summary>
		/// Provides the list of keywords that have been set.
		/// </summary>
		protected ICollection GetPropertiesCollection()
		{
			// Returns the property names recorded by the setters, such as "AuthScheme", not the
			// spaced keys. It holds only properties that have been assigned since the builder was
			// created.
			return _keywords.Values;
		}
		
		/// <summary>
		/// Initializes a new instance of the ODBCSqlConnectionStringBuilder class.
		/// </summary>
		public ODBCSqlConnectionStringBuilder()
		{
			// Registers every supported property name, in alphabetical order. Each name matches a
			// property of this class and a branch in ConnectionStringKeywordMapper.w, so a new
			// setting needs an entry in all three places.
			AddKeyword ("ApplicationIntent");
			AddKeyword ("ApplicationName");
			AddKeyword ("AuthScheme");
			AddKeyword ("AutoCache");
			AddKeyword ("AzureEnvironment");
			AddKeyword ("AzureTenant");
			AddKeyword ("BatchMode");
			AddKeyword ("BatchSize");
			AddKeyword ("BrowsableSchemas");
			AddKeyword ("CacheConnection");
			AddKeyword ("CacheDriver");
			AddKeyword ("CacheLocation");
			AddKeyword ("CacheMetadata");
			AddKeyword ("CacheProvider");
			AddKeyword ("CacheTolerance");
			AddKeyword ("CallbackURL");
			AddKeyword ("Database");
			AddKeyword ("DefaultDomain");
			AddKeyword ("Domain");
			AddKeyword ("EnableForeignKeyDetection");
			AddKeyword ("Encrypt");
			AddKeyword ("FirewallPassword");
			AddKeyword ("FirewallPort");
			AddKeyword ("FirewallServer");
			AddKeyword ("FirewallType");
			AddKeyword ("FirewallUser");
			AddKeyword ("IncludeDualTable");
			AddKeyword ("IncludeSystemSchemas");
			AddKeyword ("IncludeTableTypes");
			AddKeyword ("InitiateOAuth");
			AddKeyword ("IntegratedSecurity");
			AddKeyword ("KerberosKDC");
			AddKeyword ("KerberosKeytabFile");
			AddKeyword ("KerberosRealm");
			AddKeyword ("KerberosServiceKDC");
			AddKeyword ("KerberosServiceRealm");
			AddKeyword ("KerberosSPN");
			AddKeyword ("KerberosTicketCache");
			AddKeyword ("KerberosUser");
			AddKeyword ("LimitKeySize");
			AddKeyword ("Location");
			AddKeyword ("Logfile");
			AddKeyword ("LogModules");
			AddKeyword ("MapBigintToVarchar");
			AddKeyword ("MapToInt");
			AddKeyword ("MapToLongVarchar");
			AddKeyword ("MapToWVarchar");
			AddKeyword ("MaximumColumnSize");
			AddKeyword ("MaxLogFileCount");
			AddKeyword ("MaxLogFileSize");
			AddKeyword ("MaxRows");
			AddKeyword ("NTLMVersion");
			AddKeyword ("OAuthAccessToken");
			AddKeyword ("OAuthClientId");
			AddKeyword ("OAuthClientSecret");
			AddKeyword ("OAuthExpiresIn");
			AddKeyword ("OAuthGrantType");
			AddKeyword ("OAuthJWTCert");
			AddKeyword ("OAuthJWTCertPassword");
			AddKeyword ("OAuthJWTCertSubject");
			AddKeyword ("OAuthJWTCertType");
			AddKeyword ("OAuthRefreshToken");
			AddKeyword ("OAuthSettingsLocation");
			AddKeyword ("OAuthTokenTimestamp");
			AddKeyword ("OAuthVerifier");
			AddKeyword ("Offline");
			AddKeyword ("Other");
			AddKeyword ("Password");
			AddKeyword ("Port");
			AddKeyword ("ProxyAuthScheme");
			AddKeyword ("ProxyAutoDetect");
			AddKeyword ("ProxyExceptions");
			AddKeyword ("ProxyPassword");
			AddKeyword ("ProxyPort");
			AddKeyword ("ProxyServer");
			AddKeyword ("ProxySSLType");
			AddKeyword ("ProxyUser");
			AddKeyword ("QueryPassthrough");
			AddKeyword ("Readonly");
			// The name is kept exactly as written, as it is everywhere in this list.
			AddKeyword ("RTK");
			AddKeyword ("Server");
			AddKeyword ("SSHAuthMode");
			AddKeyword ("SSHClientCert");
			AddKeyword ("SSHClientCertPassword");
			AddKeyword ("SSHClientCertSubject");
			AddKeyword ("SSHClientCertType");
			AddKeyword ("SSHPassword");
			AddKeyword ("SSHPort");
			AddKeyword ("SSHServer");
			AddKeyword ("SSHServerFingerprint");
			AddKeyword ("SSHUser");
			AddKeyword ("SSLClientCert");
			AddKeyword ("SSLClientCertPassword");
			AddKeyword ("SSLClientCertSubject");
			AddKeyword ("SSLClientCertType");
			AddKeyword ("SSLServerCert");
			AddKeyword ("Tables");
			AddKeyword ("Timeout");
			AddKeyword ("UpperCaseIdentifiers");
			AddKeyword ("User");
			AddKeyword ("UseSSH");
			AddKeyword ("Verbosity");
			AddKeyword ("Views");
		}
		/// <summary>
		/// Clears the contents of the ODBCSqlConnectionStringBuilder.
		/// </summary>
		public new void Clear()
		{
			// Removes only the entries of the base builder. The _keywords table keeps the names
			// added by earlier setter calls.
			base.Clear();
		}
		
		/// <summary>
		/// Gets the Application Intent property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// AzureDatabase - when connecting to Azure Database, SQLDataWarehouse - when connecting to Azure SQL Data Warehouse
		/// </remarks>
		public string ApplicationIntent
		{
			// The cast returns null when the stored value is null. A value set through the
			// ConnectionString setter is always a string, because the parser stores substrings.
			get { return (string)base["ApplicationIntent"];}
			// The base entry is written before the _keywords entry, so the new value is already
			// stored by the time the table is updated. The key is the spaced spelling and the
			// value is the property name; every setter below follows this pattern.
			set { base["ApplicationIntent"] = value; this._keywords["Application Intent"] = "ApplicationIntent"; }
		}	
		
		/// <summary>
		/// Gets the Application Name property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The name of the application using EvdeFen ADO.NET Provider for SFDC.
		/// </remarks>
		public string ApplicationName
		{
			get { return (string)base["ApplicationName"];}
			set { base["ApplicationName"] = value; this._keywords["Application Name"] = "ApplicationName"; }
		}	
		
		/// <summary>
		/// Gets the Auth Scheme property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The scheme used for authentication.
		/// </remarks>
		public string AuthScheme
		{
			get { return (string)base["AuthScheme"];}
			set { base["AuthScheme"] = value; this._keywords["Auth Scheme"] = "AuthScheme"; }
		}	
		
		/// <summary>
		/// Gets the Auto Cache property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// Boolean setting that allows disabling or enabling automatic caching for all applicable queries.
		/// </remarks>
		public string AutoCache
		{
			get { return (string)base["AutoCache"];}
			set { base["AutoCache"] = value; this._keywords["Auto Cache"] = "AutoCache"; }
		}	
		
		/// <summary>
		/// Gets the Azure Environment property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// WORLD_WIDE | GERMAN | CHINA | US_GOVERNMENT
		/// </remarks>
		public string AzureEnvironment
		{
			get { return (string)base["AzureEnvironment"];}
			set { base["AzureEnvironment"] = value; this._keywords["Azure Environment"] = "AzureEnvironment"; }
		}	
		
		/// <summary>
		/// Gets the Azure Tenant property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The static tenant ID for authenticating with Azure Active Directory. The format resembles f4b3dec1-5527-4a4b-8addf21c76d54386.
		/// </remarks>
		public string AzureTenant
		{
			get { return (string)base["AzureTenant"];}
			set { base["AzureTenant"] = value; this._keywords["Azure Tenant"] = "AzureTenant"; }
		}	
		
		/// <summary>
		/// Gets the Batch Mode property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The Batch Modes used for bulk actions.
		/// </remarks>
		public string BatchMode
		{
			get { return (string)base["BatchMode"];}
			set { base["BatchMode"] = value; this._keywords["Batch Mode"] = "BatchMode"; }
		}	
		
		/// <summary>
		/// Gets the Batch Size property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The number of rows to send per batch when performing bulk operation.
		/// </remarks>
		public string BatchSize
		{
			get { return (string)base["BatchSize"];}
			set { base["BatchSize"] = value; this._keywords["Batch Size"] = "BatchSize"; }
		}	
		
		/// <summary>
		/// Gets the Browsable Schemas property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The SalesForce Object/View that will be available to query when connecting.
		/// </remarks>
		public string BrowsableSchemas
		{
			get { return (string)base["BrowsableSchemas"];}
			set { base["BrowsableSchemas"] = value; this._keywords["Browsable Schemas"] = "BrowsableSchemas"; }
		}	
		
		/// <summary>
		/// Gets the Cache Connection property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The connection string or parameters used for connecting to the remote database .
		/// </remarks>
		public string CacheConnection
		{
			get { return (string)base["CacheConnection"];}
			set { base["CacheConnection"] = value; this._keywords["Cache Connection"] = "CacheConnection"; }
		}	
		
		/// <summary>
		/// Gets the Cache Driver property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The name of the JDBC driver used for connecting to the remote database.
		/// </remarks>
		public string CacheDriver
		{
			get { return (string)base["CacheDriver"];}
			set { base["CacheDriver"] = value; this._keywords["Cache Driver"] = "CacheDriver"; }
		}	
		
		/// <summary>
		/// Gets the Cache Location property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The path to the metadata cache. If not specified, the cache is stored in the startup directory.
		/// </remarks>
		public string CacheLocation
		{
			get { return (string)base["CacheLocation"];}
			set { base["CacheLocation"] = value; this._keywords["Cache Location"] = "CacheLocation"; }
		}	
		
		/// <summary>
		/// Gets the Cache Metadata property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// Indicates whether to cache table metadata for faster subsequent access.
		/// </remarks>
		public string CacheMetadata
		{
			get { return (string)base["CacheMetadata"];}
			set { base["CacheMetadata"] = value; this._keywords["Cache Metadata"] = "CacheMetadata"; }
		}	
		
		/// <summary>
		/// Gets the Cache Provider property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The provider used to cache data locally.
		/// </remarks>
		public string CacheProvider
		{
			get { return (string)base["CacheProvider"];}
			set { base["CacheProvider"] = value; this._keywords["Cache Provider"] = "CacheProvider"; }
		}	
		
		/// <summary>
		/// Gets the Cache Tolerance property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// Configures the maximum age that query data can have when cache data is served and used in SELECT queries. 
		///</remarks>
		public string CacheTolerance
		{
			get { return (string)base["CacheTolerance"];}
			set { base["CacheTolerance"] = value; this._keywords["Cache Tolerance"] = "CacheTolerance"; }
		}	
		
		/// <summary>
		/// Gets the Callback URL property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The URL that will be redirected to after OAuth processing. This must match the callback URL registered with the connected app. This connection property does not apply to and should not be explicitly set for implementations of the OAuth 2.0 Client Credentials Grant.
		/// </remarks>
		public string CallbackURL
		{
			get { return (string)base["CallbackURL"];}
			set { base["CallbackURL"] = value; this._keywords["Callback URL"] = "CallbackURL"; }
		}	
		
		/// <summary>
		/// Gets the Database property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The name of the database to connect to when executing stored procedures. This must be set when creating connections via ODBC. SQL Server does not provide a method for retrieving database names from enterprise connections, so the value must be set here.
		/// </remarks>
		public string Database
		{
			get { return (string)base["Database"];}
			// The spaced and compact spellings are the same for single-word names, so the key and
			// value here are identical.
			set { base["Database"] = value; this._keywords["Database"] = "Database"; }
		}	
		
		/// <summary>
		/// Gets the Default Domain property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The domain of the user logging in, this needs if mapping between a Windows NT domain and a SQL Server login. If this attribute remains unset, it will be figured out based on the current user.
		/// </remarks>
		public string DefaultDomain
		{
			get { return (string)base["DefaultDomain"];}
			set { base["DefaultDomain"] = value; this._keywords["Default Domain"] = "DefaultDomain"; }
		}	
		
		/// <summary>
		/// Gets the Domain property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The domain, if using NTLM authentication scheme server.
		/// </remarks>
		public string Domain
		{
			get { return (string)base["Domain"];}
			set { base["Domain"] = value; this._keywords["Domain"] = "Domain"; }
		}	
		
		/// <summary>
		/// Gets the Enable Foreign Key Detection property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// When set to true, the driver will determine foreign key relationships within the same table for the same schema based on naming convention, PRIMARY KEY, and UNIQUE constraints.
		/// </remarks>
		public string EnableForeignKeyDetection
		{
			get { return (string)base["EnableForeignKeyDetection"];}
			set { base["EnableForeignKeyDetection"] = value; this._keywords["Enable Foreign Key Detection"] = "EnableForeignKeyDetection"; }
		}	
		
		/// <summary>
		/// Gets the Encrypt property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The type of encryption to use with the driver. Set this to TDS to use encryption over TDS, the data transport that is standard for the SQL Server back end. Choose SSL simply to use SSL.  When using TDS, there are several caveats that should be abided by. Perhaps the biggest one is that it is not possible to parse DNS names to determine the validity of the certificate. As a result, the PC and server certificates must have the same name. In these cases, the certificate name should be changed or 127.0.0.1 should be used as an identifier.
		/// </remarks>
		public string Encrypt
		{
			get { return (string)base["Encrypt"];}
			set { base["Encrypt"] = value; this._keywords["Encrypt"] = "Encrypt"; }
		}	
		
		/// <summary>
		/// Gets the Firewall Password property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// A password used to authenticate to a SOCKS 5 proxy or a tunneling proxy.
		/// </remarks>
		public string FirewallPassword
		{
			get { return (string)base["FirewallPassword"];}
			set { base["FirewallPassword"] = value; this._keywords["Firewall Password"] = "FirewallPassword"; }
		}	
		
		/// <summary>
		/// Gets the Firewall Port property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The transmission control protocol (TCP) port the firewall uses.
		/// </remarks>
		public string FirewallPort
		{
			get { return (string)base["FirewallPort"];}
			set { base["FirewallPort"] = value; this._keywords["Firewall Port"] = "FirewallPort"; }
		}	
		
		/// <summary>
		/// Gets the Firewall Server property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The name or IP address of a proxy-based firewall. If using a port other than 1080 for SOCKS 5, append the port number to the address, separated by a colon. For example: FirewallServer=socks5server.example.com:1082.
		/// </remarks>
		public string FirewallServer
		{
			get { return (string)base["FirewallServer"];}
			set { base["FirewallServer"] = value; this._keywords["Firewall Server"] = "FirewallServer"; }
		}	
		
		/// <summary>
		/// Gets the Firewall Type property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The protocol that the provider will use to tunnel traffic through the firewall.
		/// </remarks>
		public string FirewallType
		{
			get { return (string)base["FirewallType"];}
			set { base["FirewallType"] = value; this._keywords["Firewall Type"] = "FirewallType"; }
		}	
		
		/// <summary>
		/// Gets the Firewall User property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// A username used to authenticate to a SOCKS 5 proxy or a tunneling proxy.
		/// </remarks>
		public string FirewallUser
		{
			get { return (string)base["FirewallUser"];}
			set { base["FirewallUser"] = value; this._keywords["Firewall User"] = "FirewallUser"; }
		}	
		
		/// <summary>
		/// Gets the Include Dual Table property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// When set to true, the driver will return a fake 'dual' table. This is typically only needed when using Crystal Reports.
		/// </remarks>
		public string IncludeDualTable
		{
			get { return (string)base["IncludeDualTable"];}
			set { base["IncludeDualTable"] = value; this._keywords["Include Dual Table"] = "IncludeDualTable"; }
		}	
		
		/// <summary>
		/// Gets the Include System Schemas property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// A boolean indicating whether or not to include system schemas.
		/// </remarks>
		public string IncludeSystemSchemas
		{
			get { return (string)base["IncludeSystemSchemas"];}
			set { base["IncludeSystemSchemas"] = value; this._keywords["Include System Schemas"] = "IncludeSystemSchemas"; }
		}	
		
		/// <summary>
		/// Gets the Include Table Types property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// Specify here a comma separated objects (\'Sheets, Tables\'). SFDC objects such as Cases and Contacts are represented as 'Tables'. Information objects such as user names and passwords are represented as 'Views'.
		/// </remarks>
		public string IncludeTableTypes
		{
			get { return (string)base["IncludeTableTypes"];}
			set { base["IncludeTableTypes"] = value; this._keywords["Include Table Types"] = "IncludeTableTypes"; }
		}	
		
		/// <summary>
		/// Gets the Initiate OAuth property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// This property is used to perform the OAuth flow in a step by step manner. The following options are available: 
		///   *   GETANDREFRESH: Perform all actions. Gets a new token and refreshes it when needed.
		///   *   REFRESH: Uses the OAuthRefreshToken to get a new OAuthAccessToken.
		/// </remarks>
		public string InitiateOAuth
		{
			get { return (string)base["InitiateOAuth"];}
			set { base["InitiateOAuth"] = value; this._keywords["Initiate OAuth"] = "InitiateOAuth"; }
		}	
		
		/// <summary>
		/// Gets the Integrated Security property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// This property indicates whether User ID and Password are used to authenticate with the server. When TRUE, the current Windows account credentials are used for authentication. Accepted values are TRUE, T, YES, Y, 1, FALSE, F, NO, N, and 0.
		/// </remarks>
		public string IntegratedSecurity
		{
			get { return (string)base["IntegratedSecurity"];}
			set { base["IntegratedSecurity"] = value; this._keywords["Integrated Security"] = "IntegratedSecurity"; }
		}	
		
		/// <summary>
		/// Gets the Kerberos KDC property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The name and path of the service used to issue Kerberos tickets.
		/// </remarks>
		public string KerberosKDC
		{
			get { return (string)base["KerberosKDC"];}
			set { base["KerberosKDC"] = value; this._keywords["Kerberos KDC"] = "KerberosKDC"; }
		}	
		
		/// <summary>
		/// Gets the Kerberos Keytab File property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The Kerberos Keytab file. The Keytab file contains pairs of Kerberos principals and encrypted keys.
		/// </remarks>
		public string KerberosKeytabFile
		{
			get { return (string)base["KerberosKeytabFile"];}
			set { base["KerberosKeytabFile"] = value; this._keywords["Kerberos Keytab File"] = "KerberosKeytabFile"; }
		}	
		
		/// <summary>
		/// Gets the Kerberos Realm property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The Kerberos realm in which the authenticating account is a member. This should be set to enable Kerberos authentication using an account different than the one running the service. This property applies to clients authenticating to Kerberos.
		/// </remarks>
		public string KerberosRealm
		{
			get { return (string)base["KerberosRealm"];}
			set { base["KerberosRealm"] = value; this._keywords["Kerberos Realm"] = "KerberosRealm"; }
		}	
		
		/// <summary>
		/// Gets the Kerberos Service KDC property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The name and path of the service used to issue Kerberos tickets.
		/// </remarks>
		public string KerberosServiceKDC
		{
			get { return (string)base["KerberosServiceKDC"];}
			set { base["KerberosServiceKDC"] = value; this._keywords["Kerberos Service KDC"] = "KerberosServiceKDC"; }
		}	
		
		/// <summary>
		/// Gets the Kerberos Service Realm property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The Kerberos realm in which the instance is a member.
		/// </remarks>
		public string KerberosServiceRealm
		{
			get { return (string)base["KerberosServiceRealm"];}
			set { base["KerberosServiceRealm"] = value; this._keywords["Kerberos Service Realm"] = "KerberosServiceRealm"; }
		}	
		
		/// <summary>
		/// Gets the Kerberos SPN property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The service principal name (SPN) for the Kerberos Domain Controller.
		/// </remarks>
		public string KerberosSPN
		{
			get { return (string)base["KerberosSPN"];}
			set { base["KerberosSPN"] = value; this._keywords["Kerberos SPN"] = "KerberosSPN"; }
		}	
		
		/// <summary>
		/// Gets the Kerberos Ticket Cache property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The kerberos ticket cache file used to extract cached credentials. 
		/// The Ticket Cache file can be generated by using the KRB5CCNAME environment variable 
		/// or by using the 'kinit' utility included with the Kerberos reference implementation.
		/// 
		/// </remarks>
		public string KerberosTicketCache
		{
			get { return (string)base["KerberosTicketCache"];}
			set { base["KerberosTicketCache"] = value; this._keywords["Kerberos Ticket Cache"] = "KerberosTicketCache"; }
		}	
		
		/// <summary>
		/// Gets the Kerberos User property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The Kerberos account to be authenticated. This property applies to clients authenticating to Kerberos.
		/// </remarks>
		public string KerberosUser
		{
			get { return (string)base["KerberosUser"];}
			set { base["KerberosUser"] = value; this._keywords["Kerberos User"] = "KerberosUser"; }
		}	
		
		/// <summary>
		/// Gets the Limit Key Size property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// This property indicates whether the HTTP handler should limit the key size to 1024.  If this feature is disabled, the HTTP handler will allow key sizes of 2048 or greater.
		/// </remarks>
		public string LimitKeySize
		{
			get { return (string)base["LimitKeySize"];}
			set { base["LimitKeySize"] = value; this._keywords["Limit Key Size"] = "LimitKeySize"; }
		}	
		
		/// <summary>
		/// Gets the Location property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The  location of the trust store for client certificates.
		/// </remarks>
		public string Location
		{
			get { return (string)base["Location"];}
			set { base["Location"] = value; this._keywords["Location"] = "Location"; }
		}	
		
		/// <summary>
		/// Gets the Logfile property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The path of the log file.
		/// </remarks>
		public string Logfile
		{
			get { return (string)base["Logfile"];}
			set { base["Logfile"] = value; this._keywords["Logfile"] = "Logfile"; }
		}	
		
		/// <summary>
		/// Gets the Log Modules property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The modules that will be included in the log, separated by a semicolon. When this is blank, all modules will be included in the message log.
		/// </remarks>
		public string LogModules
		{
			get { return (string)base["LogModules"];}
			set { base["LogModules"] = value; this._keywords["Log Modules"] = "LogModules"; }
		}	
		
		/// <summary>
		/// Gets the Map Bigint To Varchar property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// When set to Y, the driver will map bigint data types to varchar in prepared statements.
		/// </remarks>
		public string MapBigintToVarchar
		{
			get { return (string)base["MapBigintToVarchar"];}
			set { base["MapBigintToVarchar"] = value; this._keywords["Map Bigint To Varchar"] = "MapBigintToVarchar"; }
		}	
		
		/// <summary>
		/// Gets the Map To Int property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// When set to Y, the driver will map long data types to int in prepared statements.
		/// </remarks>
		public string MapToInt
		{
			get { return (string)base["MapToInt"];}
			set { base["MapToInt"] = value; this._keywords["Map To Int"] = "MapToInt"; }
		}	
		
		/// <summary>
		/// Gets the Map To Long Varchar property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// When set to Y, the driver will map double data types to long varchar in prepared statements. 
		/// To be used only when working with Crystal Reports.
		/// </remarks>
		public string MapToLongVarchar
		{
			get { return (string)base["MapToLongVarchar"];}
			set { base["MapToLongVarchar"] = value; this._keywords["Map To Long Varchar"] = "MapToLongVarchar"; }
		}	
		
		/// <summary>
		/// Gets the Map To WVarchar property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// When set to Y, the driver will map SFDC string types to wvarchar instead of varchar in prepared statements.
		/// </remarks>
		public string MapToWVarchar
		{
			get { return (string)base["MapToWVarchar"];}
			set { base["MapToWVarchar"] = value; this._keywords["Map To WVarchar"] = "MapToWVarchar"; }
		}	
		
		/// <summary>
		/// Gets the Maximum Column Size property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// Use this connection property to set the default maximum size of all SFDC varying-length columns and parameters. In SFDC, maximum lengths can be set at the column-level. In the absence of column metadata, ODBC clients will not be able to retrieve this value. Setting this value will override all varying-length columns and parameters to have this size.
		/// </remarks>
		public string MaximumColumnSize
		{
			get { return (string)base["MaximumColumnSize"];}
			set { base["MaximumColumnSize"] = value; this._keywords["Maximum Column Size"] = "MaximumColumnSize"; }
		}	
		
		/// <summary>
		/// Gets the Max Log File Count property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The maximum number of log files to keep.
		/// </remarks>
		public string MaxLogFileCount
		{
			get { return (string)base["MaxLogFileCount"];}
			set { base["MaxLogFileCount"] = value; this._keywords["Max Log File Count"] = "MaxLogFileCount"; }
		}	
		
		/// <summary>
		/// Gets the Max Log File Size property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The maximum size in bytes of a log.
		/// </remarks>
		public string MaxLogFileSize
		{
			get { return (string)base["MaxLogFileSize"];}
			set { base["MaxLogFileSize"] = value; this._keywords["Max Log File Size"] = "MaxLogFileSize"; }
		}	
		
		/// <summary>
		/// Gets the Max Rows property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// A limit on the total rows returned in the result-set of SQL queries. This can be overridden using the LimitClause property.
		/// </remarks>
		public string MaxRows
		{
			get { return (string)base["MaxRows"];}
			set { base["MaxRows"] = value; this._keywords["Max Rows"] = "MaxRows"; }
		}	
		
		/// <summary>
		/// Gets the NTLM Version property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The version of NTLM the connections should use when authenticating.
		/// </remarks>
		public string NTLMVersion
		{
			get { return (string)base["NTLMVersion"];}
			set { base["NTLMVersion"] = value; this._keywords["NTLM Version"] = "NTLMVersion"; }
		}	
		
		/// <summary>
		/// Gets the OAuth Access Token property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The access token for connecting using OAuth. This is saved automatically by the provider.
		/// </remarks>
		public string OAuthAccessToken
		{
			get { return (string)base["OAuthAccessToken"];}
			set { base["OAuthAccessToken"] = value; this._keywords["OAuth Access Token"] = "OAuthAccessToken"; }
		}	
		
		/// <summary>
		/// Gets the OAuth Client Id property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The client id assigned when you register your application with an OAuth authorization server.
		/// </remarks>
		public string OAuthClientId
		{
			get { return (string)base["OAuthClientId"];}
			set { base["OAuthClientId"] = value; this._keywords["OAuth Client Id"] = "OAuthClientId"; }
		}	
		
		/// <summary>
		/// Gets the OAuth Client Secret property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The client secret assigned when you register your application with an OAuth authorization server.
		/// </remarks>
		public string OAuthClientSecret
		{
			get { return (string)base["OAuthClientSecret"];}
			set { base["OAuthClientSecret"] = value; this._keywords["OAuth Client Secret"] = "OAuthClientSecret"; }
		}	
		
		/// <summary>
		/// Gets the OAuth Expires In property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The lifetime in seconds of the OAuthAccessToken.
		/// </remarks>
		public string OAuthExpiresIn
		{
			get { return (string)base["OAuthExpiresIn"];}
			set { base["OAuthExpiresIn"] = value; this._keywords["OAuth Expires In"] = "OAuthExpiresIn"; }
		}	
		
		/// <summary>
		/// Gets the OAuth Grant Type property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// This specifies the grant type to be used for OAuth authentication. The following options are available: 
		///   *   AUTHORIZATIONCODE: Exchanges authorization codes for an OAuth access token. This grant requires that callers supply a user-agent to interact with SFDC and supply a redirect URI to process a callback with the authorization code. This grant also supports refreshing the OAuth access tokens.
		///   *   PASSWORD: Exchanges a username and password for an OAuth access token. This grant requires a connected app with a configured security policy and uses that policy to bypass any two-factor authentication.
		///   *   CLIENT: Managed through a Salesforce connected app, this grant performs a server-to-server integration without human intervention. This grant type does not require a user-agent to interact with Salesforce. Furthermore, this grant type does not support refreshing OAuth access tokens.
		///   *   JWT: Uses JWT assertions for authentication. Note this authentication method requires that callers set a valid OAuthJWTCert and OAuthJWTCertType.
		/// 
		/// </remarks>
		public string OAuthGrantType
		{
			get { return (string)base["OAuthGrantType"];}
			set { base["OAuthGrantType"] = value; this._keywords["OAuth Grant Type"] = "OAuthGrantType"; }
		}	
		
		/// <summary>
		/// Gets the OAuth JWT Cert property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// JSON Web Tokens (JWT) can be used for server to server authentication with SalesForce. For such authentication, set OAuthGrantType to 'JWT'. Additionally, this property should contain the name (if in the system cert store) or the path (if a file) to the certifcate.
		/// </remarks>
		public string OAuthJWTCert
		{
			get { return (string)base["OAuthJWTCert"];}
			set { base["OAuthJWTCert"] = value; this._keywords["OAuth JWT Cert"] = "OAuthJWTCert"; }
		}	
		
		/// <summary>
		/// Gets the OAuth JWT Cert Password property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The password for any OAuthCertificateFile that <b>Does Not</b> have a defined password setting already (such as a .PFX file).
		/// </remarks>
		public string OAuthJWTCertPassword
		{
			get { return (string)base["OAuthJWTCertPassword"];}
			set { base["OAuthJWTCertPassword"] = value; this._keywords["OAuth JWT Cert Password"] = "OAuthJWTCertPassword"; }
		}	
		
		/// <summary>
		/// Gets the OAuth JWT Cert Subject property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The subject of the OAuth certificate for client authentication.
		/// </remarks>
		public string OAuthJWTCertSubject
		{
			get { return (string)base["OAuthJWTCertSubject"];}
			set { base["OAuthJWTCertSubject"] = value; this._keywords["OAuth JWT Cert Subject"] = "OAuthJWTCertSubject"; }
		}	
		
		/// <summary>
		/// Gets the OAuth JWT Cert Type property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The type of key store containing the TLS/SSL certificate.
		/// </remarks>
		public string OAuthJWTCertType
		{
			get { return (string)base["OAuthJWTCertType"];}
			set { base["OAuthJWTCertType"] = value; this._keywords["OAuth JWT Cert Type"] = "OAuthJWTCertType"; }
		}	
		
		/// <summary>
		/// Gets the OAuth Refresh Token property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The OAuth refresh token is used to request a new OAuthAccessToken when the current access token has expired. This value is ONLY used in JWT, AUTHORIZATIONCODE and PASSWORD flows.
		/// </remarks>
		public string OAuthRefreshToken
		{
			get { return (string)base["OAuthRefreshToken"];}
			set { base["OAuthRefreshToken"] = value; this._keywords["OAuth Refresh Token"] = "OAuthRefreshToken"; }
		}	
		
		/// <summary>
		/// Gets the OAuth Settings Location property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The location where the OAuth values are saved when using the Persisted store.
		/// </remarks>
		public string OAuthSettingsLocation
		{
			get { return (string)base["OAuthSettingsLocation"];}
			set { base["OAuthSettingsLocation"] = value; this._keywords["OAuth Settings Location"] = "OAuthSettingsLocation"; }
		}	
		
		/// <summary>
		/// Gets the OAuth Token Timestamp property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The Unix epoch timestamp in milliseconds when the current OAuth access token was created.
		/// </remarks>
		public string OAuthTokenTimestamp
		{
			get { return (string)base["OAuthTokenTimestamp"];}
			set { base["OAuthTokenTimestamp"] = value; this._keywords["OAuth Token Timestamp"] = "OAuthTokenTimestamp"; }
		}	
		
		/// <summary>
		/// Gets the OAuth Verifier property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// This is a special case property for the SFDC provider as SFDC's session handling requires a verifier for persistence rather than leveraging the callback URL.
		/// </remarks>
		public string OAuthVerifier
		{
			get { return (string)base["OAuthVerifier"];}
			set { base["OAuthVerifier"] = value; this._keywords["OAuth Verifier"] = "OAuthVerifier"; }
		}	
		
		/// <summary>
		/// Gets the Offline property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// If this property is set to 'True,' the driver will not connect to SFDC (this setting is most useful when not connecting to SFDC). The data in the cache can still be queried.
		/// </remarks>
		public string Offline
		{
			get { return (string)base["Offline"];}
			set { base["Offline"] = value; this._keywords["Offline"] = "Offline"; }
		}	
		
		/// <summary>
		/// Gets the Other property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// These hidden properties are used to set special or infrequently used connection properties.
		/// </remarks>
		public string Other
		{
			get { return (string)base["Other"];}
			set { base["Other"] = value; this._keywords["Other"] = "Other"; }
		}	
		
		/// <summary>
		/// Gets the Password property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The SalesForce password.
		/// </remarks>
		public string Password
		{
			get { return (string)base["Password"];}
			set { base["Password"] = value; this._keywords["Password"] = "Password"; }
		}	
		
		/// <summary>
		/// Gets the Port property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The port for the SalesForce API.
		/// </remarks>
		public string Port
		{
			get { return (string)base["Port"];}
			set { base["Port"] = value; this._keywords["Port"] = "Port"; }
		}	
		
		/// <summary>
		/// Gets the Proxy Auth Scheme property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The authentication type used by a proxy server.
		/// </remarks>
		public string ProxyAuthScheme
		{
			get { return (string)base["ProxyAuthScheme"];}
			set { base["ProxyAuthScheme"] = value; this._keywords["Proxy Auth Scheme"] = "ProxyAuthScheme"; }
		}	
		
		/// <summary>
		/// Gets the Proxy Auto Detect property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// This property determines whether the provider should automatically retrieve proxy settings from the environment.
		/// </remarks>
		public string ProxyAutoDetect
		{
			get { return (string)base["ProxyAutoDetect"];}
			set { base["ProxyAutoDetect"] = value; this._keywords["Proxy Auto Detect"] = "ProxyAutoDetect"; }
		}	
		
		/// <summary>
		/// Gets the Proxy Exceptions property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// A semicolon separated list of destination hostnames or IPs that will not use the proxy to be reached. Wildcard characters (*) and Regular Expressions can be used for pattern matching.
		/// </remarks>
		public string ProxyExceptions
		{
			get { return (string)base["ProxyExceptions"];}
			set { base["ProxyExceptions"] = value; this._keywords["Proxy Exceptions"] = "ProxyExceptions"; }
		}	
		
		/// <summary>
		/// Gets the Proxy Password property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// A password if authentication is to be used for the proxy.
		/// </remarks>
		public string ProxyPassword
		{
			get { return (string)base["ProxyPassword"];}
			set { base["ProxyPassword"] = value; this._keywords["Proxy Password"] = "ProxyPassword"; }
		}	
		
		/// <summary>
		/// Gets the Proxy Port property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The TCP port for the proxy Server.
		/// </remarks>
		public string ProxyPort
		{
			get { return (string)base["ProxyPort"];}
			set { base["ProxyPort"] = value; this._keywords["Proxy Port"] = "ProxyPort"; }
		}	
		
		/// <summary>
		/// Gets the Proxy Server property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The hostname or IP address of a proxy to route SalesForce traffic through.
		/// </remarks>
		public string ProxyServer
		{
			get { return (string)base["ProxyServer"];}
			set { base["ProxyServer"] = value; this._keywords["Proxy Server"] = "ProxyServer"; }
		}	
		
		/// <summary>
		/// Gets the Proxy SSL Type property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The SSL type to use when connecting to the proxy server.
		/// </remarks>
		public string ProxySSLType
		{
			get { return (string)base["ProxySSLType"];}
			set { base["ProxySSLType"] = value; this._keywords["Proxy SSL Type"] = "ProxySSLType"; }
		}	
		
		/// <summary>
		/// Gets the Proxy User property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// A username if authentication is to be used for the proxy.
		/// </remarks>
		public string ProxyUser
		{
			get { return (string)base["ProxyUser"];}
			set { base["ProxyUser"] = value; this._keywords["Proxy User"] = "ProxyUser"; }
		}	
		
		/// <summary>
		/// Gets the Query Passthrough property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// If this field is set to 'True,' the driver will pass the query through to the data source unchanged.
		/// </remarks>
		public string QueryPassthrough
		{
			get { return (string)base["QueryPassthrough"];}
			set { base["QueryPassthrough"] = value; this._keywords["Query Passthrough"] = "QueryPassthrough"; }
		}	
		
		/// <summary>
		/// Gets the Readonly property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// When true, this indicates that the provider can't change the underlying data source.
		/// </remarks>
		public string Readonly
		{
			get { return (string)base["Readonly"];}
			set { base["Readonly"] = value; this._keywords["Readonly"] = "Readonly"; }
		}	
		
		/// <summary>
		/// Gets the RTK property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// This value is required when using SFDC for data access. It is generated for you when you download the driver. If you are using any other variation of SFDC, please follow the instructions in the help documentation for obtaining this value.
		/// </remarks>
		public string RTK
		{
			get { return (string)base["RTK"];}
			// The key and value are identical because the name has no spaced form.
			set { base["RTK"] = value; this._keywords["RTK"] = "RTK"; }
		}	
		
		/// <summary>
		/// Gets the Server property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The SalesForce server instance to use. Will be automatically set after a sucessful login.
		/// </remarks>
		public string Server
		{
			get { return (string)base["Server"];}
			// Like the other settings, this is stored as plain text, with no check on the format
			// of the value.
			set { base["Server"] = value; this._keywords["Server"] = "Server"; }
		}	
		
		/// <summary>
		/// Gets the SSH Auth Mode property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The authentication method for connecting to an SSH server.
		/// </remarks>
		public string SSHAuthMode
		{
			get { return (string)base["SSHAuthMode"];}
			set { base["SSHAuthMode"] = value; this._keywords["SSH Auth Mode"] = "SSHAuthMode"; }
		}	
		
		/// <summary>
		/// Gets the SSH Client Cert property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// If using public key or client authentication, this property specifies the name (if in the system cert store) or the path (if a file) to the client certificate.
		/// </remarks>
		public string SSHClientCert
		{
			get { return (string)base["SSHClientCert"];}
			set { base["SSHClientCert"] = value; this._keywords["SSH Client Cert"] = "SSHClientCert"; }
		}	
		
		/// <summary>
		/// Gets the SSH Client Cert Password property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The password for any SSHClientCert that &lt;b&gt;Does Not&lt;/b&gt; have a defined password setting already (such as a .PFX file).
		/// </remarks>
		public string SSHClientCertPassword
		{
			get { return (string)base["SSHClientCertPassword"];}
			set { base["SSHClientCertPassword"] = value; this._keywords["SSH Client Cert Password"] = "SSHClientCertPassword"; }
		}	
		
		/// <summary>
		/// Gets the SSH Client Cert Subject property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// If using public key or client authentication, this property specifies the subject of the client certificate.
		/// </remarks>
		public string SSHClientCertSubject
		{
			get { return (string)base["SSHClientCertSubject"];}
			set { base["SSHClientCertSubject"] = value; this._keywords["SSH Client Cert Subject"] = "SSHClientCertSubject"; }
		}	
		
		/// <summary>
		/// Gets the SSH Client Cert Type property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// If using public key or client authentication, this property specifies the key store type of the client certificate set in SSHClientCert.
		/// </remarks>
		public string SSHClientCertType
		{
			get { return (string)base["SSHClientCertType"];}
			set { base["SSHClientCertType"] = value; this._keywords["SSH Client Cert Type"] = "SSHClientCertType"; }
		}	
		
		/// <summary>
		/// Gets the SSH Password property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The SSH password if password authentication is being used or the passphrase of the private key if public key or client authentication are used.
		/// </remarks>
		public string SSHPassword
		{
			get { return (string)base["SSHPassword"];}
			set { base["SSHPassword"] = value; this._keywords["SSH Password"] = "SSHPassword"; }
		}	
		
		/// <summary>
		/// Gets the SSH Port property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The TCP port the SSH Server is listening on. By default, this value is '22'.
		/// </remarks>
		public string SSHPort
		{
			get { return (string)base["SSHPort"];}
			set { base["SSHPort"] = value; this._keywords["SSH Port"] = "SSHPort"; }
		}	
		
		/// <summary>
		/// Gets the SSH Server property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The server the driver will authenticate to.
		/// </remarks>
		public string SSHServer
		{
			get { return (string)base["SSHServer"];}
			set { base["SSHServer"] = value; this._keywords["SSH Server"] = "SSHServer"; }
		}	
		
		/// <summary>
		/// Gets the SSH Server Fingerprint property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// When private key authentication is used, this property represents the host key fingerprint of the SSH server. The expected server fingerprint will be used to verify the server's fingerprint. If the fingerprint does not match, the connection will be closed. This can be useful in preventing MITM attacks. This can either be the MD5 hash or SHA-256 where hash segments are delimited by :, or " ". It can also be the base64 encoded SHA-256 hash with or without padding. If the fingerprint is unknown, but the consumer is fairly confident that they accept the remote key, SSHServerFingerprint can be set to * with the fingerprint dumped to the log (Verbosity > 2). Then, this value can be updated with the correct fingerprint.
		/// </remarks>
		public string SSHServerFingerprint
		{
			get { return (string)base["SSHServerFingerprint"];}
			set { base["SSHServerFingerprint"] = value; this._keywords["SSH Server Fingerprint"] = "SSHServerFingerprint"; }
		}	
		
		/// <summary>
		/// Gets the SSH User property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The username to authenticate with the SSH Server with.
		/// </remarks>
		public string SSHUser
		{
			get { return (string)base["SSHUser"];}
			set { base["SSHUser"] = value; this._keywords["SSH User"] = "SSHUser"; }
		}	
		
		/// <summary>
		/// Gets the SSL Client Cert property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// If using client authentication, this property specifies the name (if in the system cert store) or the path (if a file) to the certifcate.
		/// </remarks>
		public string SSLClientCert
		{
			get { return (string)base["SSLClientCert"];}
			set { base["SSLClientCert"] = value; this._keywords["SSL Client Cert"] = "SSLClientCert"; }
		}	
		
		/// <summary>
		/// Gets the SSL Client Cert Password property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The password for any  SSLClientCert that Does Not have a defined password setting already (such as a .PFX file).
		/// </remarks>
		public string SSLClientCertPassword
		{
			get { return (string)base["SSLClientCertPassword"];}
			set { base["SSLClientCertPassword"] = value; this._keywords["SSL Client Cert Password"] = "SSLClientCertPassword"; }
		}	
		
		/// <summary>
		/// Gets the SSL Client Cert Subject property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// If using client authentication, this value will contain the client certificate subject.
		/// </remarks>
		public string SSLClientCertSubject
		{
			get { return (string)base["SSLClientCertSubject"];}
			set { base["SSLClientCertSubject"] = value; this._keywords["SSL Client Cert Subject"] = "SSLClientCertSubject"; }
		}	
		
		/// <summary>
		/// Gets the SSL Client Cert Type property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// If using client authentication, this property specifies the key store type of the client certificate.
		/// </remarks>
		public string SSLClientCertType
		{
			get { return (string)base["SSLClientCertType"];}
			set { base["SSLClientCertType"] = value; this._keywords["SSL Client Cert Type"] = "SSLClientCertType"; }
		}	
		
		/// <summary>
		/// Gets the SSL Server Cert property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// If SSL is being used, this property represents the server SSL certificate. It is used to verify the authentication provider's certificate. This value must be a fingerprint. You can input the hex or base 64 values of a certificate's md5hash, SHA1 hash, or SHA256 hash. Optionally, an entire certificate can be supplied as a PEM file.  This value can also specify the path to a local file or a URL that acts as an allow-list for the fingerprints allowed to be present in the chain of trust. Each fingerprint entry in the file specified must be specified as a string with standard techniques being supported for delimiting hash segments, such as colons or spaces. Multiple fingerprints must each occupy a separate line. Lastly, specifying an * will cause the driver to allow any certificate as if performing an SSL handshake with no TrustManager.
		/// </remarks>
		public string SSLServerCert
		{
			get { return (string)base["SSLServerCert"];}
			set { base["SSLServerCert"] = value; this._keywords["SSL Server Cert"] = "SSLServerCert"; }
		}	
		
		/// <summary>
		/// Gets the Tables property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// A comma separated list of SQL object(s) that will be available to query when connecting or is empty if all are available.
		/// </remarks>
		public string Tables
		{
			get { return (string)base["Tables"];}
			set { base["Tables"] = value; this._keywords["Tables"] = "Tables"; }
		}	
		
		/// <summary>
		/// Gets the Timeout property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The length of time (in seconds) to wait for a connection or a service response.
		/// </remarks>
		public string Timeout
		{
			get { return (string)base["Timeout"];}
			set { base["Timeout"] = value; this._keywords["Timeout"] = "Timeout"; }
		}	
		
		/// <summary>
		/// Gets the Upper Case Identifiers property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// When set to true, the driver will upper case all identifiers.
		/// </remarks>
		public string UpperCaseIdentifiers
		{
			get { return (string)base["UpperCaseIdentifiers"];}
			set { base["UpperCaseIdentifiers"] = value; this._keywords["Upper Case Identifiers"] = "UpperCaseIdentifiers"; }
		}	
		
		/// <summary>
		/// Gets the User property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// The email address of the user logging into your account.
		/// </remarks>
		public string User
		{
			get { return (string)base["User"];}
			set { base["User"] = value; this._keywords["User"] = "User"; }
		}	
		
		/// <summary>
		/// Gets the Use SSH property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// This property enables or disables the tunneling of traffic using SSH.
		/// </remarks>
		public string UseSSH
		{
			get { return (string)base["UseSSH"];}
			set { base["UseSSH"] = value; this._keywords["Use SSH"] = "UseSSH"; }
		}	
		
		/// <summary>
		/// Gets the Verbosity property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// Use this property to set the verbosity level of the log file.
		/// </remarks>
		public string Verbosity
		{
			get { return (string)base["Verbosity"];}
			set { base["Verbosity"] = value; this._keywords["Verbosity"] = "Verbosity"; }
		}	
		
		/// <summary>
		/// Gets the Views property or sets value within the current connection string referred to by ODBCSqlConnectionStringBuilder. 
		///</summary> 
		/// <remarks>
		/// Specify here a comma separated  [name,url] pair. for example \"Contacts,/services/data/v20.0/sobjects/Contact\".
		/// </remarks>
		public string Views
		{
			get { return (string)base["Views"];}
			set { base["Views"] = value; this._keywords["Views"] = "Views"; }
		}	
		
	}
}
