using ZenraRa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Globalization;
using System.Resources;
using System.Text.RegularExpressions;

namespace ZenraRa
{
	/// <summary>
	/// A connection string builder conforming to standards in System.Data. Represents a connection to SAP HANA.
	/// </summary>
	[DefaultProperty("AuthScheme")]
    [TypeConverter(typeof(SAPHANAConnectionStringBuilderPropertySorter))]
	public class SAPHANAConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Matches any run of whitespace. Replacing it with nothing turns display names like "Auth
		/// Scheme" into the compact form used as lookup keys.
		/// </summary>
		static Regex regex = new Regex(@"\s+");
		ReadOnlyCollection<string> _validKeyWords = null;
		StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
		SapHanaConnector.PropertyManager _platPropertyManager;
		Dictionary<string, string> _undocumentedProperties;
		SapHanaConnector.UserInputPropertyCollection _userInputProperties;
		List<string> _providerUndocumentedPropertyList;


		/// <summary>
		/// Initializes a new instance of the SAPHANAConnectionStringBuilder class.
		/// </summary>
		public SAPHANAConnectionStringBuilder() : this("") {
		}

		/// <summary>
		/// Initializes a new instance of the SAPHANAConnectionStringBuilder class.
		/// </summary>
		/// <param name="connString">The connection string.</param>
		public SAPHANAConnectionStringBuilder(string connString) {
			// Runs the parsing setter. An empty string leaves the builder empty and defers
			// creating the property manager.
			ConnectionString = connString;
		}

		/// <summary>
		/// Hidden from the designer's property grid. The manager is created lazily with a null
		/// platform when no non-empty connection string has been parsed yet, for example right
		/// after the default constructor.
		/// </summary>
		[Browsable(false)]
		internal SapHanaConnector.PropertyManager PropertyManagerInternal { get {
				if(_platPropertyManager == null) {
					_platPropertyManager = SapHanaConnector.PropertyManager.Create(null);
				}

				return _platPropertyManager; } }
		
		/// <summary>
		/// Gets or sets the connection string.
		/// </summary>
		public new string ConnectionString {
			// Emits only the documented keywords that pass ShouldSerialize and resolve to a value,
			// then the hidden pass-through settings. Keys are lowercased, so the output never
			// preserves the caller's casing.
			get {
				XmlDataProvider.ConnectionStringComposer stringBuilder = new XmlDataProvider.ConnectionStringComposer();

				foreach(var originalKeyWord in Keys) {
					// Keys is built from PropertyManagerInternal.GetKeywords, so every entry here
					// is a string and the cast cannot yield null.
					string keyWord = (originalKeyWord as string).ToLowerInvariant();
					object value;
					if(ShouldSerialize(keyWord) && TryGetValue(keyWord, out value)) {
						// The value is read again through the indexer so it goes through the same
						// key normalization as TryGetValue. It is formatted with the invariant
						// culture so numbers and booleans do not depend on the machine's locale. A
						// null value is passed on as null rather than as an empty string.
						stringBuilder.Append(keyWord, this[keyWord] == null ? null : Convert.ToString(this[keyWord], CultureInfo.InvariantCulture));
					}
				}

				// Hidden settings are written in the fixed order of the default list, not in the
				// order the caller set them. Only the ones actually set are written.
				foreach(string keyWord in ProviderUndocumentedPropertyList) {
					string lowerKeyWord = keyWord.ToLowerInvariant();

					if(UndocumentedProperties.ContainsKey(lowerKeyWord)) {
						stringBuilder.Append(lowerKeyWord, UndocumentedProperties[lowerKeyWord]);
					}
				}

				return stringBuilder.GetConnectionString();
			}
			set {
				// A null or empty string skips platform detection and parsing. The property
				// manager is then left as it was, or created later on demand with a null platform.
				if(string.IsNullOrEmpty(value)) {
					base.ConnectionString = value;
					return;
				}

				// The manager is replaced before the base setter runs, because the base setter
				// feeds each pair back through this class's indexer. Those pairs must land in the
				// manager for the platform named in the new string. All values held by the
				// previous manager are dropped here.
				_platPropertyManager = SapHanaConnector.PropertyManager.Create(GetPlatform(value));
				// The string is read pair by pair and rewritten by ConnectionStringWriter. What
				// reaches the base class is therefore the writer's normalized form, not the raw
				// input text.
				XmlDataProvider.ConnectionStringReader regularStringBuilder = new XmlDataProvider.ConnectionStringReader(value);
				XmlDataProvider.ConnectionStringPair keyValuePair;
				XmlDataProvider.ConnectionStringComposer csStringBuilder = new XmlDataProvider.ConnectionStringComposer();

				// ReadPair returns null once the input is exhausted. A string with no readable
				// pairs produces an empty rebuilt string.
				while((keyValuePair = regularStringBuilder.GetNextPair()) != null) {
					csStringBuilder.Append(keyValuePair.Left, keyValuePair.Right);
				}

				base.ConnectionString = csStringBuilder.GetConnectionString();
			}
		}

		#region CommonProperties

		/// <summary>
		/// The scheme used for authentication. Accepted entries are Password.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "Password".
		///
		/// A list of valid values is available:
		/// 
		/// - "Password" 
		/// - "OKTA" 
		/// - "Kerberos" 
		/// </remarks>
		[Category("Authentication")]
		[TypeConverter(typeof(SAPHANAConnectionStringBuilderConverter))]
		[DisplayName("Auth Scheme")]
		[DefaultValue("Password")]
		[Description(@"The scheme used for authentication. Accepted entries are Password.")]
		[CandidateValue("Password,OKTA,Kerberos")]
		[RefreshProperties(RefreshProperties.All)]
		public string AuthScheme {
			get { 
				return PropertyManagerInternal.AuthScheme;
			}
			set {
				// Every property setter follows this order. The typed value goes to the property
				// manager first, which is what the getter reads back. Then SetValue mirrors it
				// into the base dictionary under the display name, with spaces, and records it as
				// user input. Skipping the second step would leave the manager and the base
				// dictionary out of sync.
				PropertyManagerInternal.AuthScheme = value;
				SetValue("Auth Scheme", value);
			}
					}
		/// <summary>
		/// Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is False.
		///</remarks>
		[Category("Caching")]
		[DisplayName("Auto Cache")]
		[DefaultValue(false)]
		[Description(@"Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool AutoCache {
			get { 
				return PropertyManagerInternal.AutoCache;
			}
			set {
				PropertyManagerInternal.AutoCache = value;
				SetValue("Auto Cache", value);
			}
					}
		/// <summary>
		/// Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is 0.
		///</remarks>
		[DisplayName("Batch Size")]
		[DefaultValue(0)]
		[Description(@"Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		public int BatchSize {
			get { 
				return PropertyManagerInternal.BatchSize;
			}
			set {
				PropertyManagerInternal.BatchSize = value;
				SetValue("Batch Size", value);
			}
					}
		/// <summary>
		/// Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Schema")]
		[DisplayName("Browsable Schemas")]
		[DefaultValue("")]
		[Description(@"Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
		[RefreshProperties(RefreshProperties.All)]
		public string BrowsableSchemas {
			get { 
				return PropertyManagerInternal.BrowsableSchemas;
			}
			set {
				PropertyManagerInternal.BrowsableSchemas = value;
				SetValue("Browsable Schemas", value);
			}
					}
		/// <summary>
		/// The connection string for the specified cache database.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Caching")]
		[DisplayName("Cache Connection")]
		[DefaultValue("")]
		[Description(@"The connection string for the specified cache database.")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheConnection {
			get { 
				return PropertyManagerInternal.CacheConnection;
			}
			set {
				PropertyManagerInternal.CacheConnection = value;
				SetValue("Cache Connection", value);
			}
					}
		/// <summary>
		/// The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Caching")]
		[DisplayName("Cache Driver")]
		[DefaultValue("")]
		[Description(@"The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheDriver {
			get { 
				return PropertyManagerInternal.CacheDriver;
			}
			set {
				PropertyManagerInternal.CacheDriver = value;
				SetValue("Cache Driver", value);
			}
					}
		/// <summary>
		/// Specifies the path to the cache when caching to a file.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "%APPDATA%\CData\SAPHANA Data Provider".
		///</remarks>
		[Category("Caching")]
		[DisplayName("Cache Location")]
		[DefaultValue("%APPDATA%\\EvdeFen\\SAPHANA Data Provider")]
		[Description(@"Specifies the path to the cache when caching to a file.")]
		[EditorAttribute(typeof(FolderSelector), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheLocation {
			get { 
				return PropertyManagerInternal.CacheLocation;
			}
			set {
				PropertyManagerInternal.CacheLocation = value;
				SetValue("Cache Location", value);
			}
					}
		/// <summary>
		/// Determines whether the provider caches table metadata to a file-based cache database.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is False.
		///</remarks>
		[Category("Caching")]
		[DisplayName("Cache Metadata")]
		[DefaultValue(false)]
		[Description(@"Determines whether the provider caches table metadata to a file-based cache database.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool CacheMetadata {
			get { 
				return PropertyManagerInternal.CacheMetadata;
			}
			set {
				PropertyManagerInternal.CacheMetadata = value;
				SetValue("Cache Metadata", value);
			}
					}
		/// <summary>
		/// The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Caching")]
		[DisplayName("Cache Provider")]
		[DefaultValue("")]
		[Description(@"The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheProvider {
			get { 
				return PropertyManagerInternal.CacheProvider;
			}
			set {
				PropertyManagerInternal.CacheProvider = value;
				SetValue("Cache Provider", value);
			}
					}
		/// <summary>
		/// The tolerance, in seconds, for stale data in the specified cache database.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is 600.
		///</remarks>
		[Category("Caching")]
		[DisplayName("Cache Tolerance")]
		[DefaultValue(600)]
		[Description(@"The tolerance, in seconds, for stale data in the specified cache database.")]
		[RefreshProperties(RefreshProperties.All)]
		public int CacheTolerance {
			get { 
				return PropertyManagerInternal.CacheTolerance;
			}
			set {
				PropertyManagerInternal.CacheTolerance = value;
				SetValue("Cache Tolerance", value);
			}
					}
		/// <summary>
		/// The name of the SAP HANA database.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Authentication")]
		[DisplayName("Database")]
		[DefaultValue("")]
		[Description(@"The name of the SAP HANA database.")]
		[RefreshProperties(RefreshProperties.All)]
		public string Database {
			get { 
				return PropertyManagerInternal.Database;
			}
			set {
				PropertyManagerInternal.Database = value;
				SetValue("Database", value);
			}
					}
		/// <summary>
		/// This property is used for the Oracle Database Gateway for ODBC.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("")]
		[DisplayName("Default Domain")]
		[DefaultValue("")]
		[Description(@"This property is used for the Oracle Database Gateway for ODBC.")]
		[RefreshProperties(RefreshProperties.All)]
		public string DefaultDomain {
			get { 
				return PropertyManagerInternal.DefaultDomain;
			}
			set {
				PropertyManagerInternal.DefaultDomain = value;
				SetValue("Default Domain", value);
			}
					}
		/// <summary>
		/// When enabled, inserts DATE, TIME, SECONDDATE, and TIMESTAMP values as empty strings that are returned as NULLs.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is True.
		///</remarks>
		[Category("")]
		[DisplayName("Empty Timestamp Is Null")]
		[DefaultValue(true)]
		[Description(@"When enabled, inserts DATE, TIME, SECONDDATE, and TIMESTAMP values as empty strings that are returned as NULLs.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool EmptyTimestampIsNull {
			get { 
				return PropertyManagerInternal.EmptyTimestampIsNull;
			}
			set {
				PropertyManagerInternal.EmptyTimestampIsNull = value;
				SetValue("Empty Timestamp Is Null", value);
			}
					}
		/// <summary>
		/// Whether to detect the foreign keys in ODBC.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is False.
		///</remarks>
		[Category("")]
		[DisplayName("Enable Foreign Key Detection")]
		[DefaultValue(false)]
		[Description(@"Whether to detect the foreign keys in ODBC.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool EnableForeignKeyDetection {
			get { 
				return PropertyManagerInternal.EnableForeignKeyDetection;
			}
			set {
				PropertyManagerInternal.EnableForeignKeyDetection = value;
				SetValue("Enable Foreign Key Detection", value);
			}
					}
		/// <summary>
		/// Specifies the password of the user account authenticating to a proxy-based firewall.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Firewall")]
		[DisplayName("Firewall Password")]
		[DefaultValue("")]
		[Description(@"Specifies the password of the user account authenticating to a proxy-based firewall.")]
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallPassword {
			get { 
				return PropertyManagerInternal.FirewallPassword;
			}
			set {
				PropertyManagerInternal.FirewallPassword = value;
				SetValue("Firewall Password", value);
			}
					}
		/// <summary>
		/// Specifies the TCP port to be used for a proxy-based firewall.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is 0.
		///</remarks>
		[DisplayName("Firewall Port")]
		[DefaultValue(0)]
		[Description(@"Specifies the TCP port to be used for a proxy-based firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		public int FirewallPort {
			get { 
				return PropertyManagerInternal.FirewallPort;
			}
			set {
				PropertyManagerInternal.FirewallPort = value;
				SetValue("Firewall Port", value);
			}
					}
		/// <summary>
		/// Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Firewall")]
		[DisplayName("Firewall Server")]
		[DefaultValue("")]
		[Description(@"Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallServer {
			get { 
				return PropertyManagerInternal.FirewallServer;
			}
			set {
				PropertyManagerInternal.FirewallServer = value;
				SetValue("Firewall Server", value);
			}
					}
		/// <summary>
		/// Specifies the type of firewall.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "NONE".
		///
		/// A list of valid values is available:
		/// 
		/// - "NONE" 
		/// - "TUNNEL" 
		/// - "SOCKS4" 
		/// - "SOCKS5" 
		///</remarks>
		[Category("Firewall")]
		[TypeConverter(typeof(SAPHANAConnectionStringBuilderConverter))]
		[DisplayName("Firewall Type")]
		[DefaultValue("NONE")]
		[Description(@"Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallType {
			get { 
				return PropertyManagerInternal.FirewallType;
			}
			set {
				PropertyManagerInternal.FirewallType = value;
				SetValue("Firewall Type", value);
			}
					}
		/// <summary>
		/// Identifies the user ID of the account authenticating to a proxy-based firewall.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Firewall")]
		[DisplayName("Firewall User")]
		[DefaultValue("")]
		[Description(@"Identifies the user ID of the account authenticating to a proxy-based firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallUser {
			get { 
				return PropertyManagerInternal.FirewallUser;
			}
			set {
				PropertyManagerInternal.FirewallUser = value;
				SetValue("Firewall User", value);
			}
					}
		/// <summary>
		/// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is False.
		///</remarks>
		[Category("")]
		[DisplayName("Include Dual Table")]
		[DefaultValue(false)]
		[Description(@"Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeDualTable {
			get { 
				return PropertyManagerInternal.IncludeDualTable;
			}
			set {
				PropertyManagerInternal.IncludeDualTable = value;
				SetValue("Include Dual Table", value);
			}
					}
		/// <summary>
		/// Set IncludeSystemObjects to True to fetch Hana System schema and tables.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is False.
		///</remarks>
		[Category("Authentication")]
		[DisplayName("Include System Objects")]
		[DefaultValue(false)]
		[Description(@"Set IncludeSystemObjects to True to fetch Hana System schema and tables.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeSystemObjects {
			get { 
				return PropertyManagerInternal.IncludeSystemObjects;
			}
			set {
				PropertyManagerInternal.IncludeSystemObjects = value;
				SetValue("Include System Objects", value);
			}
					}
		/// <summary>
		/// If set to true, the provider will report the types of individual tables and views.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is False.
		///</remarks>
		[Category("")]
		[DisplayName("Include Table Types")]
		[DefaultValue(false)]
		[Description(@"If set to true, the provider will report the types of individual tables and views.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeTableTypes {
			get { 
				return PropertyManagerInternal.IncludeTableTypes;
			}
			set {
				PropertyManagerInternal.IncludeTableTypes = value;
				SetValue("Include Table Types", value);
			}
					}
		/// <summary>
		/// Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "GETANDREFRESH".
		///
		/// A list of valid values is available:
		/// 
		/// - "OFF" 
		/// - "REFRESH" 
		/// - "GETANDREFRESH" 
		///</remarks>
		[Category("OAuth")]
		[TypeConverter(typeof(SAPHANAConnectionStringBuilderConverter))]
		[DisplayName("Initiate OAuth")]
		[DefaultValue("GETANDREFRESH")]
		[Description(@"Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
		[CandidateValue("OFF,REFRESH,GETANDREFRESH")]
		[RefreshProperties(RefreshProperties.All)]
		public string InitiateOAuth {
			get { 
				return PropertyManagerInternal.InitiateOAuth;
			}
			set {
				PropertyManagerInternal.InitiateOAuth = value;
				SetValue("Initiate OAuth", value);
			}
					}
		/// <summary>
		/// The Kerberos Key Distribution Center (KDC) service used to authenticate the user.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Kerberos")]
		[DisplayName("Kerberos KDC")]
		[DefaultValue("")]
		[Description(@"The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
		[RefreshProperties(RefreshProperties.All)]
		public string KerberosKDC {
			get { 
				return PropertyManagerInternal.KerberosKDC;
			}
			set {
				PropertyManagerInternal.KerberosKDC = value;
				SetValue("Kerberos KDC", value);
			}
					}
		/// <summary>
		/// The Keytab file containing your pairs of Kerberos principals and encrypted keys.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Kerberos")]
		[DisplayName("Kerberos Keytab File")]
		[DefaultValue("")]
		[Description(@"The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
		[RefreshProperties(RefreshProperties.All)]
		public string KerberosKeytabFile {
			get { 
				return PropertyManagerInternal.KerberosKeytabFile;
			}
			set {
				PropertyManagerInternal.KerberosKeytabFile = value;
				SetValue("Kerberos Keytab File", value);
			}
					}
		/// <summary>
		/// The Kerberos Realm used to authenticate the user.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Kerberos")]
		[DisplayName("Kerberos Realm")]
		[DefaultValue("")]
		[Description(@"The Kerberos Realm used to authenticate the user.")]
		[RefreshProperties(RefreshProperties.All)]
		public string KerberosRealm {
			get { 
				return PropertyManagerInternal.KerberosRealm;
			}
			set {
				PropertyManagerInternal.KerberosRealm = value;
				SetValue("Kerberos Realm", value);
			}
					}
		/// <summary>
		/// The Kerberos KDC of the service.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Kerberos")]
		[DisplayName("Kerberos Service KDC")]
		[DefaultValue("")]
		[Description(@"The Kerberos KDC of the service.")]
		[RefreshProperties(RefreshProperties.All)]
		public string KerberosServiceKDC {
			get { 
				return PropertyManagerInternal.KerberosServiceKDC;
			}
			set {
				PropertyManagerInternal.KerberosServiceKDC = value;
				SetValue("Kerberos Service KDC", value);
			}
					}
		/// <summary>
		/// The Kerberos realm of the service.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Kerberos")]
		[DisplayName("Kerberos Service Realm")]
		[DefaultValue("")]
		[Description(@"The Kerberos realm of the service.")]
		[RefreshProperties(RefreshProperties.All)]
		public string KerberosServiceRealm {
			get { 
				return PropertyManagerInternal.KerberosServiceRealm;
			}
			set {
				PropertyManagerInternal.KerberosServiceRealm = value;
				SetValue("Kerberos Service Realm", value);
			}
					}
		/// <summary>
		/// The service principal name (SPN) for the Kerberos Domain Controller.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Kerberos")]
		[DisplayName("Kerberos SPN")]
		[DefaultValue("")]
		[Description(@"The service principal name (SPN) for the Kerberos Domain Controller.")]
		[RefreshProperties(RefreshProperties.All)]
		public string KerberosSPN {
			get { 
				return PropertyManagerInternal.KerberosSPN;
			}
			set {
				PropertyManagerInternal.KerberosSPN = value;
				SetValue("Kerberos SPN", value);
			}
					}
		/// <summary>
		/// The full file path to an MIT Kerberos credential cache file.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Kerberos")]
		[DisplayName("Kerberos Ticket Cache")]
		[DefaultValue("")]
		[Description(@"The full file path to an MIT Kerberos credential cache file.")]
		[RefreshProperties(RefreshProperties.All)]
		public string KerberosTicketCache {
			get { 
				return PropertyManagerInternal.KerberosTicketCache;
			}
			set {
				PropertyManagerInternal.KerberosTicketCache = value;
				SetValue("Kerberos Ticket Cache", value);
			}
					}
		/// <summary>
		/// The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Kerberos")]
		[DisplayName("Kerberos User")]
		[DefaultValue("")]
		[Description(@"The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.")]
		[RefreshProperties(RefreshProperties.All)]
		public string KerberosUser {
			get { 
				return PropertyManagerInternal.KerberosUser;
			}
			set {
				PropertyManagerInternal.KerberosUser = value;
				SetValue("Kerberos User", value);
			}
					}
		/// <summary>
		/// The maximum length of a primary key column.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is 255.
		///</remarks>
		[Category("")]
		[DisplayName("Limit Key Size")]
		[DefaultValue(255)]
		[Description(@"The maximum length of a primary key column.")]
		[RefreshProperties(RefreshProperties.All)]
		public int LimitKeySize {
			get { 
				return PropertyManagerInternal.LimitKeySize;
			}
			set {
				PropertyManagerInternal.LimitKeySize = value;
				SetValue("Limit Key Size", value);
			}
					}
		/// <summary>
		/// Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "%APPDATA%\CData\SAPHANA Data Provider\Schema".
		///</remarks>
		[Category("Schema")]
		[DisplayName("Location")]
		[DefaultValue("%APPDATA%\\EvdeFen\\SAPHANA Data Provider\\Schema")]
		[Description(@"Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
		[EditorAttribute(typeof(FolderSelector), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		public string Location {
			get { 
				return PropertyManagerInternal.Location;
			}
			set {
				PropertyManagerInternal.Location = value;
				SetValue("Location", value);
			}
					}
		/// <summary>
		/// Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Logging")]
		[DisplayName("Logfile")]
		[DefaultValue("")]
		[Description(@"Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
		[EditorAttribute(typeof(FileSelector), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		public string Logfile {
			get { 
				return PropertyManagerInternal.Logfile;
			}
			set {
				PropertyManagerInternal.Logfile = value;
				SetValue("Logfile", value);
			}
					}
		/// <summary>
		/// Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Logging")]
		[DisplayName("Log Modules")]
		[DefaultValue("")]
		[Description(@"Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
		[RefreshProperties(RefreshProperties.All)]
		public string LogModules {
			get { 
				return PropertyManagerInternal.LogModules;
			}
			set {
				PropertyManagerInternal.LogModules = value;
				SetValue("Log Modules", value);
			}
					}
		/// <summary>
		/// This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is False.
		///</remarks>
		[Category("")]
		[DisplayName("Map Bigint To Varchar")]
		[DefaultValue(false)]
		[Description(@"This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapBigintToVarchar {
			get { 
				return PropertyManagerInternal.MapBigintToVarchar;
			}
			set {
				PropertyManagerInternal.MapBigintToVarchar = value;
				SetValue("Map Bigint To Varchar", value);
			}
					}
		/// <summary>
		/// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is False.
		///</remarks>
		[Category("")]
		[DisplayName("Map To Int")]
		[DefaultValue(false)]
		[Description(@"This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToInt {
			get { 
				return PropertyManagerInternal.MapToInt;
			}
			set {
				PropertyManagerInternal.MapToInt = value;
				SetValue("Map To Int", value);
			}
					}
		/// <summary>
		/// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "-1".
		///</remarks>
		[Category("")]
		[DisplayName("Map To Long Varchar")]
		[DefaultValue("-1")]
		[Description(@"This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[RefreshProperties(RefreshProperties.All)]
		public string MapToLongVarchar {
			get { 
				return PropertyManagerInternal.MapToLongVarchar;
			}
			set {
				PropertyManagerInternal.MapToLongVarchar = value;
				SetValue("Map To Long Varchar", value);
			}
					}
		/// <summary>
		/// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is True.
		///</remarks>
		[Category("")]
		[DisplayName("Map To WVarchar")]
		[DefaultValue(true)]
		[Description(@"This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToWVarchar {
			get { 
				return PropertyManagerInternal.MapToWVarchar;
			}
			set {
				PropertyManagerInternal.MapToWVarchar = value;
				SetValue("Map To WVarchar", value);
			}
					}
		/// <summary>
		/// The maximum column size.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is 16000.
		///</remarks>
		[Category("")]
		[DisplayName("Maximum Column Size")]
		[DefaultValue(16000)]
		[Description(@"The maximum column size.")]
		[RefreshProperties(RefreshProperties.All)]
		public int MaximumColumnSize {
			get { 
				return PropertyManagerInternal.MaximumColumnSize;
			}
			set {
				PropertyManagerInternal.MaximumColumnSize = value;
				SetValue("Maximum Column Size", value);
			}
					}
		/// <summary>
		/// Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is -1.
		///</remarks>
		[Category("Logging")]
		[DisplayName("Max Log File Count")]
		[DefaultValue(-1)]
		[Description(@"Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
		[RefreshProperties(RefreshProperties.All)]
		public int MaxLogFileCount {
			get { 
				return PropertyManagerInternal.MaxLogFileCount;
			}
			set {
				PropertyManagerInternal.MaxLogFileCount = value;
				SetValue("Max Log File Count", value);
			}
					}
		/// <summary>
		/// Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "100MB".
		///</remarks>
		[Category("Logging")]
		[DisplayName("Max Log File Size")]
		[DefaultValue("100MB")]
		[Description(@"Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
		[RefreshProperties(RefreshProperties.All)]
		public string MaxLogFileSize {
			get { 
				return PropertyManagerInternal.MaxLogFileSize;
			}
			set {
				PropertyManagerInternal.MaxLogFileSize = value;
				SetValue("Max Log File Size", value);
			}
					}
		/// <summary>
		/// Specifies the maximum rows returned for queries without aggregation or GROUP BY.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is -1.
		///</remarks>
		[DisplayName("Max Rows")]
		[DefaultValue(-1)]
		[Description(@"Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		public int MaxRows {
			get { 
				return PropertyManagerInternal.MaxRows;
			}
			set {
				PropertyManagerInternal.MaxRows = value;
				SetValue("Max Rows", value);
			}
					}
		/// <summary>
		/// A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("OAuth")]
		[DisplayName("OAuth Access Token")]
		[DefaultValue("")]
		[Description(@"A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthAccessToken {
			get { 
				return PropertyManagerInternal.OAuthAccessToken;
			}
			set {
				PropertyManagerInternal.OAuthAccessToken = value;
				SetValue("OAuth Access Token", value);
			}
					}
		/// <summary>
		/// Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("OAuth")]
		[DisplayName("OAuth Client Id")]
		[DefaultValue("")]
		[Description(@"Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthClientId {
			get { 
				return PropertyManagerInternal.OAuthClientId;
			}
			set {
				PropertyManagerInternal.OAuthClientId = value;
				SetValue("OAuth Client Id", value);
			}
					}
		/// <summary>
		/// Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("OAuth")]
		[DisplayName("OAuth Client Secret")]
		[DefaultValue("")]
		[Description(@"Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthClientSecret {
			get { 
				return PropertyManagerInternal.OAuthClientSecret;
			}
			set {
				PropertyManagerInternal.OAuthClientSecret = value;
				SetValue("OAuth Client Secret", value);
			}
					}
		/// <summary>
		/// Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("OAuth")]
		[DisplayName("OAuth Expires In")]
		[DefaultValue("")]
		[Description(@"Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthExpiresIn {
			get { 
				return PropertyManagerInternal.OAuthExpiresIn;
			}
			set {
				PropertyManagerInternal.OAuthExpiresIn = value;
				SetValue("OAuth Expires In", value);
			}
					}
		/// <summary>
		/// Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "registry://%DSN%".
		///</remarks>
		[Category("OAuth")]
		[DisplayName("OAuth Settings Location")]
		[DefaultValue("registry://%DSN%")]
		[Description(@"Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
		[EditorAttribute(typeof(FileSelector), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthSettingsLocation {
			get { 
				return PropertyManagerInternal.OAuthSettingsLocation;
			}
			set {
				PropertyManagerInternal.OAuthSettingsLocation = value;
				SetValue("OAuth Settings Location", value);
			}
					}
		/// <summary>
		/// Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("OAuth")]
		[DisplayName("OAuth Token Timestamp")]
		[DefaultValue("")]
		[Description(@"Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthTokenTimestamp {
			get { 
				return PropertyManagerInternal.OAuthTokenTimestamp;
			}
			set {
				PropertyManagerInternal.OAuthTokenTimestamp = value;
				SetValue("OAuth Token Timestamp", value);
			}
					}
		/// <summary>
		/// Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("OAuth")]
		[DisplayName("OAuth Verifier")]
		[DefaultValue("")]
		[Description(@"Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthVerifier {
			get { 
				return PropertyManagerInternal.OAuthVerifier;
			}
			set {
				PropertyManagerInternal.OAuthVerifier = value;
				SetValue("OAuth Verifier", value);
			}
					}
		/// <summary>
		/// Get the data from the specified cache database instead of live SAP HANA data.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is False.
		///</remarks>
		[Category("Caching")]
		[DisplayName("Offline")]
		[DefaultValue(false)]
		[Description(@"Get the data from the specified cache database instead of live SAP HANA data.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Offline {
			get { 
				return PropertyManagerInternal.Offline;
			}
			set {
				PropertyManagerInternal.Offline = value;
				SetValue("Offline", value);
			}
					}
		/// <summary>
		/// Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("")]
		[DisplayName("Other")]
		[DefaultValue("")]
		[Description(@"Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
		[RefreshProperties(RefreshProperties.All)]
		public string Other {
			get { 
				return PropertyManagerInternal.Other;
			}
			set {
				PropertyManagerInternal.Other = value;
				SetValue("Other", value);
			}
					}
		/// <summary>
		/// Specifies the password of the authenticating user account.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Authentication")]
		[DisplayName("Password")]
		[DefaultValue("")]
		[Description(@"Specifies the password of the authenticating user account.")]
		[PasswordPropertyText(true)]
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		public string Password {
			get { 
				return PropertyManagerInternal.Password;
			}
			set {
				PropertyManagerInternal.Password = value;
				SetValue("Password", value);
			}
					}
		/// <summary>
		/// The port of the SAP HANA database.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "39013".
		///</remarks>
		[Category("Authentication")]
		[DisplayName("Port")]
		[DefaultValue("39013")]
		[Description(@"The port of the SAP HANA database.")]
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		public string Port {
			get { 
				return PropertyManagerInternal.Port;
			}
			set {
				PropertyManagerInternal.Port = value;
				SetValue("Port", value);
			}
					}
		/// <summary>
		/// This option passes the query to the SAP HANA server as is.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is True.
		///</remarks>
		[Category("")]
		[DisplayName("Query Passthrough")]
		[DefaultValue(true)]
		[Description(@"This option passes the query to the SAP HANA server as is.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool QueryPassthrough {
			get { 
				return PropertyManagerInternal.QueryPassthrough;
			}
			set {
				PropertyManagerInternal.QueryPassthrough = value;
				SetValue("Query Passthrough", value);
			}
					}
		/// <summary>
		/// Toggles read-only access to SAP HANA from the provider.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is False.
		///</remarks>
		[Category("")]
		[DisplayName("Readonly")]
		[DefaultValue(false)]
		[Description(@"Toggles read-only access to SAP HANA from the provider.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Readonly {
			get { 
				return PropertyManagerInternal.Readonly;
			}
			set {
				PropertyManagerInternal.Readonly = value;
				SetValue("Readonly", value);
			}
					}
		/// <summary>
		/// Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("")]
		[DisplayName("RTK")]
		[DefaultValue("")]
		[Description(@"Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
		[RefreshProperties(RefreshProperties.All)]
		public string RTK {
			get { 
				return PropertyManagerInternal.RTK;
			}
			set {
				PropertyManagerInternal.RTK = value;
				SetValue("RTK", value);
			}
					}
		/// <summary>
		/// The schema of the SAP Hana database.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Schema")]
		[DisplayName("Schema")]
		[DefaultValue("")]
		[Description(@"The schema of the SAP Hana database.")]
		[RefreshProperties(RefreshProperties.All)]
		public string Schema {
			get { 
				return PropertyManagerInternal.Schema;
			}
			set {
				PropertyManagerInternal.Schema = value;
				SetValue("Schema", value);
			}
					}
		/// <summary>
		/// The name of the server running SAP HANA database.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Authentication")]
		[DisplayName("Server")]
		[DefaultValue("")]
		[Description(@"The name of the server running SAP HANA database.")]
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		public string Server {
			get { 
				return PropertyManagerInternal.Server;
			}
			set {
				PropertyManagerInternal.Server = value;
				SetValue("Server", value);
			}
					}
		/// <summary>
		/// A comma-separated list of session variables to set on the current connection.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("")]
		[DisplayName("Session Variables")]
		[DefaultValue("")]
		[Description(@"A comma-separated list of session variables to set on the current connection.")]
		[RefreshProperties(RefreshProperties.All)]
		public string SessionVariables {
			get { 
				return PropertyManagerInternal.SessionVariables;
			}
			set {
				PropertyManagerInternal.SessionVariables = value;
				SetValue("Session Variables", value);
			}
					}
		/// <summary>
		/// The authentication method used when establishing an SSH Tunnel to the service.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "Password".
		///
		/// A list of valid values is available:
		/// 
		/// - "None" 
		/// - "Password" 
		/// - "Public_Key" 
		///</remarks>
		[Category("SSH")]
		[DisplayName("SSH Auth Mode")]
		[TypeConverter(typeof(SAPHANAConnectionStringBuilderConverter))]
		[DefaultValue("Password")]
		[Description(@"The authentication method used when establishing an SSH Tunnel to the service.")]
		[CandidateValue("None,Password,Public_Key")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSHAuthMode {
			get { 
				return PropertyManagerInternal.SSHAuthMode;
			}
			set {
				PropertyManagerInternal.SSHAuthMode = value;
				SetValue("SSH Auth Mode", value);
			}
					}
		/// <summary>
		/// A certificate to be used for authenticating the SSHUser.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("SSH")]
		[DisplayName("SSH Client Cert")]
		[DefaultValue("")]
		[Description(@"A certificate to be used for authenticating the SSHUser.")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		public string SSHClientCert {
			get { 
				return PropertyManagerInternal.SSHClientCert;
			}
			set {
				PropertyManagerInternal.SSHClientCert = value;
				SetValue("SSH Client Cert", value);
			}
					}
		/// <summary>
		/// The password of the SSHClientCert key if it has one.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("SSH")]
		[DisplayName("SSH Client Cert Password")]
		[DefaultValue("")]
		[Description(@"The password of the SSHClientCert key if it has one.")]
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		public string SSHClientCertPassword {
			get { 
				return PropertyManagerInternal.SSHClientCertPassword;
			}
			set {
				PropertyManagerInternal.SSHClientCertPassword = value;
				SetValue("SSH Client Cert Password", value);
			}
					}
		/// <summary>
		/// The subject of the SSH client certificate.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "*".
		///</remarks>
		[Category("SSH")]
		[DisplayName("SSH Client Cert Subject")]
		[DefaultValue("*")]
		[Description(@"The subject of the SSH client certificate.")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSHClientCertSubject {
			get { 
				return PropertyManagerInternal.SSHClientCertSubject;
			}
			set {
				PropertyManagerInternal.SSHClientCertSubject = value;
				SetValue("SSH Client Cert Subject", value);
			}
					}
		/// <summary>
		/// The type of SSHClientCert private key.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "PEMKEY_FILE".
		///
		/// A list of valid values is available:
		/// 
		/// - "USER" 
		/// - "MACHINE" 
		/// - "PFXFILE" 
		/// - "PFXBLOB" 
		/// - "JKSFILE" 
		/// - "JKSBLOB" 
		/// - "PEMKEY_FILE" 
		/// - "PEMKEY_BLOB" 
		/// - "PPKFILE" 
		/// - "PPKBLOB" 
		/// - "XMLFILE" 
		/// - "XMLBLOB" 
		///</remarks>
		[Category("SSH")]
		[DisplayName("SSH Client Cert Type")]
		[TypeConverter(typeof(SAPHANAConnectionStringBuilderConverter))]
		[DefaultValue("PEMKEY_FILE")]
		[Description(@"The type of SSHClientCert private key.")]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSHClientCertType {
			get { 
				return PropertyManagerInternal.SSHClientCertType;
			}
			set {
				PropertyManagerInternal.SSHClientCertType = value;
				SetValue("SSH Client Cert Type", value);
			}
					}
		/// <summary>
		/// The SSH password.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("SSH")]
		[DisplayName("SSH Password")]
		[DefaultValue("")]
		[Description(@"The SSH password.")]
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		public string SSHPassword {
			get { 
				return PropertyManagerInternal.SSHPassword;
			}
			set {
				PropertyManagerInternal.SSHPassword = value;
				SetValue("SSH Password", value);
			}
					}
		/// <summary>
		/// The SSH port.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "22".
		///</remarks>
		[Category("SSH")]
		[DisplayName("SSH Port")]
		[DefaultValue("22")]
		[Description(@"The SSH port.")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSHPort {
			get { 
				return PropertyManagerInternal.SSHPort;
			}
			set {
				PropertyManagerInternal.SSHPort = value;
				SetValue("SSH Port", value);
			}
					}
		/// <summary>
		/// The SSH server.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("SSH")]
		[DisplayName("SSH Server")]
		[DefaultValue("")]
		[Description(@"The SSH server.")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSHServer {
			get { 
				return PropertyManagerInternal.SSHServer;
			}
			set {
				PropertyManagerInternal.SSHServer = value;
				SetValue("SSH Server", value);
			}
					}
		/// <summary>
		/// The SSH server fingerprint.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("SSH")]
		[DisplayName("SSH Server Fingerprint")]
		[DefaultValue("")]
		[Description(@"The SSH server fingerprint.")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSHServerFingerprint {
			get { 
				return PropertyManagerInternal.SSHServerFingerprint;
			}
			set {
				PropertyManagerInternal.SSHServerFingerprint = value;
				SetValue("SSH Server Fingerprint", value);
			}
					}
		/// <summary>
		/// The SSH user.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("SSH")]
		[DisplayName("SSH User")]
		[DefaultValue("")]
		[Description(@"The SSH user.")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSHUser {
			get { 
				return PropertyManagerInternal.SSHUser;
			}
			set {
				PropertyManagerInternal.SSHUser = value;
				SetValue("SSH User", value);
			}
					}
		/// <summary>
		/// Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("SSL")]
		[DisplayName("SSL Client Cert")]
		[DefaultValue("")]
		[Description(@"Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string SSLClientCert {
			get { 
				return PropertyManagerInternal.SSLClientCert;
			}
			set {
				PropertyManagerInternal.SSLClientCert = value;
				SetValue("SSL Client Cert", value);
			}
					}
		/// <summary>
		/// Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("SSL")]
		[DisplayName("SSL Client Cert Password")]
		[DefaultValue("")]
		[Description(@"Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.")]
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		public string SSLClientCertPassword {
			get { 
				return PropertyManagerInternal.SSLClientCertPassword;
			}
			set {
				PropertyManagerInternal.SSLClientCertPassword = value;
				SetValue("SSL Client Cert Password", value);
			}
					}
		/// <summary>
		/// Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "*".
		///</remarks>
		[Category("SSL")]
		[DisplayName("SSL Client Cert Subject")]
		[DefaultValue("*")]
		[Description(@"Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSLClientCertSubject {
			get { 
				return PropertyManagerInternal.SSLClientCertSubject;
			}
			set {
				PropertyManagerInternal.SSLClientCertSubject = value;
				SetValue("SSL Client Cert Subject", value);
			}
					}
		/// <summary>
		/// Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "USER".
		///
		/// A list of valid values is available:
		/// 
		/// - "USER" 
		/// - "MACHINE" 
		/// - "PFXFILE" 
		/// - "PFXBLOB" 
		/// - "JKSFILE" 
		/// - "JKSBLOB" 
		/// - "PEMKEY_FILE" 
		/// - "PEMKEY_BLOB" 
		/// - "PUBLIC_KEY_FILE" 
		/// - "PUBLIC_KEY_BLOB" 
		/// - "SSHPUBLIC_KEY_FILE" 
		/// - "SSHPUBLIC_KEY_BLOB" 
		/// - "P7BFILE" 
		/// - "PPKFILE" 
		/// - "XMLFILE" 
		/// - "XMLBLOB" 
		/// - "BCFKSFILE" 
		/// - "BCFKSBLOB" 
		///</remarks>
		[Category("SSL")]
		[DisplayName("SSL Client Cert Type")]
		[DefaultValue("USER")]
		[Description(@"Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.")]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(SAPHANAConnectionStringBuilderConverter))]
		public string SSLClientCertType {
			get { 
				return PropertyManagerInternal.SSLClientCertType;
			}
			set {
				PropertyManagerInternal.SSLClientCertType = value;
				SetValue("SSL Client Cert Type", value);
			}
					}
		/// <summary>
		/// Specifies the certificate to be accepted from the server when connecting using TLS/SSL.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("SSL")]
		[DisplayName("SSL Server Cert")]
		[DefaultValue("")]
		[Description(@"Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		public string SSLServerCert {
			get { 
				return PropertyManagerInternal.SSLServerCert;
			}
			set {
				PropertyManagerInternal.SSLServerCert = value;
				SetValue("SSL Server Cert", value);
			}
					}
		/// <summary>
		/// Additional properties required to connect to the identity provider in a semicolon-separated list.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("SSO")]
		[DisplayName("SSO Properties")]
		[DefaultValue("")]
		[Description(@"Additional properties required to connect to the identity provider in a semicolon-separated list.")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSOProperties {
			get { 
				return PropertyManagerInternal.SSOProperties;
			}
			set {
				PropertyManagerInternal.SSOProperties = value;
				SetValue("SSO Properties", value);
			}
					}
		/// <summary>
		/// Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Schema")]
		[DisplayName("Tables")]
		[DefaultValue("")]
		[Description(@"Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
		[RefreshProperties(RefreshProperties.All)]
		public string Tables {
			get { 
				return PropertyManagerInternal.Tables;
			}
			set {
				PropertyManagerInternal.Tables = value;
				SetValue("Tables", value);
			}
					}
		/// <summary>
		/// A timeout for the provider.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is 30.
		///</remarks>
		[Category("")]
		[DisplayName("Timeout")]
		[DefaultValue(30)]
		[Description(@"A timeout for the provider.")]
		[RefreshProperties(RefreshProperties.All)]
		public int Timeout {
			get { 
				return PropertyManagerInternal.Timeout;
			}
			set {
				PropertyManagerInternal.Timeout = value;
				SetValue("Timeout", value);
			}
					}
		/// <summary>
		/// This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is False.
		///</remarks>
		[Category("")]
		[DisplayName("Upper Case Identifiers")]
		[DefaultValue(false)]
		[Description(@"This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UpperCaseIdentifiers {
			get { 
				return PropertyManagerInternal.UpperCaseIdentifiers;
			}
			set {
				PropertyManagerInternal.UpperCaseIdentifiers = value;
				SetValue("Upper Case Identifiers", value);
			}
					}
		/// <summary>
		/// Specifies the user ID of the authenticating SAP HANA user account.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Authentication")]
		[DisplayName("User")]
		[DefaultValue("")]
		[Description(@"Specifies the user ID of the authenticating SAP HANA user account.")]
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		public string User {
			get { 
				return PropertyManagerInternal.User;
			}
			set {
				PropertyManagerInternal.User = value;
				SetValue("User", value);
			}
					}
		/// <summary>
		/// Whether to tunnel the SAP HANA connection over SSH. Use SSH.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is False.
		///</remarks>
		[Category("SSH")]
		[DisplayName("Use SSH")]
		[DefaultValue(false)]
		[Description(@"Whether to tunnel the SAP HANA connection over SSH. Use SSH.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseSSH {
			get { 
				return PropertyManagerInternal.UseSSH;
			}
			set {
				PropertyManagerInternal.UseSSH = value;
				SetValue("Use SSH", value);
			}
					}
		/// <summary>
		/// This field sets whether SSL is enabled.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is False.
		///</remarks>
		[Category("Authentication")]
		[DisplayName("Use SSL")]
		[DefaultValue(false)]
		[Description(@"This field sets whether SSL is enabled.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseSSL {
			get { 
				return PropertyManagerInternal.UseSSL;
			}
			set {
				PropertyManagerInternal.UseSSL = value;
				SetValue("Use SSL", value);
			}
					}
		/// <summary>
		/// Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "1".
		///</remarks>
		[Category("Logging")]
		[DisplayName("Verbosity")]
		[DefaultValue("1")]
		[Description(@"Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
		[RefreshProperties(RefreshProperties.All)]
		public string Verbosity {
			get { 
				return PropertyManagerInternal.Verbosity;
			}
			set {
				PropertyManagerInternal.Verbosity = value;
				SetValue("Verbosity", value);
			}
					}
		/// <summary>
		/// Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .
		/// </summary>	
		/// <remarks>
		/// The default value for this property is "".
		///</remarks>
		[Category("Schema")]
		[DisplayName("Views")]
		[DefaultValue("")]
		[Description(@"Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
		[RefreshProperties(RefreshProperties.All)]
		public string Views {
			get { 
				return PropertyManagerInternal.Views;
			}
			set {
				PropertyManagerInternal.Views = value;
				SetValue("Views", value);
			}
					}
#endregion
		/// <summary>
		/// Gets or sets the connection string value associated with the specified key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <value>The connection string value associated with the specified key.</value>
		public override object this[string key] {
			get {
				object value = null;

				// Unknown keys raise an ArgumentException instead of returning null. Callers that
				// only need to probe should call TryGetValue.
				if(TryGetValue(key, out value))
					return value;
				else throw InvalidKeyword(key);
			}
			set {
				// TrySetValue accepts documented properties, names on the hidden list and "_persist_"
				// keys. Any other key throws here.
				if(!TrySetValue(key, value))
					throw InvalidKeyword(key);
			}
		}

		///<summary>
		///Clears the entire contents of the connection string builder.
		///</summary>
		public override void Clear() {
			base.Clear();
			// The manager is cleared in place rather than recreated, so the platform chosen by the
			// last parsed string is kept. The two side collections are dropped and rebuilt empty
			// on their next use.
			PropertyManagerInternal.Clear();
			_undocumentedProperties = null;
			_userInputProperties = null;
		}

		/// <summary>
		/// Returns a <see cref="T:System.Collections.ICollection"/> that contains the keys in the <see cref="T:ZenraRa.SAPHANAConnectionStringBuilder"/>.
		///</summary>
		/// <value></value>
		/// <returns>A <see cref="T:System.Collections.ICollection"/> that contains the keys in the <see cref="T:ZenraRa.SAPHANAConnectionStringBuilder"/>.</returns>
		public override ICollection Keys {
			get {
				// The keyword list is taken from the manager once and cached for the life of this
				// instance.
				if(_validKeyWords == null) {
					List<string> list = PropertyManagerInternal.GetKeywords();
					_validKeyWords = new ReadOnlyCollection<string>(list.ToArray());
				}
				return _validKeyWords;
			}
		}
		
		///<summary>
		///Removes the entry with the specified key from the internal list of the options.
		///</summary>
		///<param name="key">The key</param>		
		public override bool Remove(string key) {
			if(UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
				return true;
			}
			// base.Remove runs first. Because of short-circuiting, the manager is asked to drop
			// the property only when the base dictionary had the key. The result is true only when
			// both removals succeed.
			string displayName = PropertyManagerInternal.GetPropertyName(regex.Replace(key, string.Empty).ToLowerInvariant());
			key = string.IsNullOrEmpty(displayName) ? key : displayName;
			if(base.Remove(key) && PropertyManagerInternal.RemoveProperty(key))
				return true;
			else return false;
		}

		/// <summary>
		/// Determines whether the connection string builder contains a specific key.
		/// </summary>
		/// <value><c>true</c> if the key is valid, otherwise <c>false</c>.</value>
		public override bool ContainsKey(string keyword) {
			// Documented properties known to the manager count as present even if they are absent
			// from the base dictionary. Only otherwise does the base dictionary decide.
			if(PropertyManagerInternal.ContainsProperty(keyword)) {
				return true;
			}

			return base.ContainsKey(keyword);
		}
		#region PrivateMethods

		/// <summary>
		/// Picks the platform name passed to PropertyManager.Create from a "EvdeFenApp" pair, and
		/// falls back to "odbc". For example, "Server=h;EvdeFenApp=foo;User=u" yields "foo", and
		/// "EvdeFenApp =bar" yields "bar". The search is case-sensitive and takes the first
		/// occurrence anywhere in the string, including inside another key or a value.
		/// </summary>
		static string GetPlatform(string connString) {
			const string platform = "odbc";
			const string evdefenApp = "EvdeFenApp";

			int index = connString.IndexOf(evdefenApp);
			int len = evdefenApp.Length;

			// The character right after the name must be a space or '=', so "EvdeFenAppX=1" is
			// not taken. A name at the very end of the string falls through to the default.
			if(index > -1 && index + len < connString.Length && (connString[index + len] == ' ' || connString[index + len] == '=')) {
				// The pair ends at the next ';' after the name, or at the end of the string when
				// there is no further ';'.
				int endIndex = connString.IndexOf(";", index);

				string pair = string.Empty;

				if(endIndex > -1) {
					pair = connString.Substring(index, endIndex - index);
				} else {
					pair = connString.Substring(index);
				}

				int ind = pair.IndexOf("=");

				// An empty value such as "EvdeFenApp=;" or a pair without '=' keeps the "odbc"
				// default. The value is returned untrimmed.
				if(ind > -1 && ind + 1 < pair.Length) {
					return pair.Substring(ind + 1);
				}
			}

			return platform;
		}

		/// <summary>
		/// Returned rather than thrown so that callers write "throw InvalidKeyword(key)", which
		/// keeps the throw visible at the call site.
		/// </summary>
		private Exception InvalidKeyword(string keyword) {
			return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", keyword));
		}

		/// <summary>
		/// The base dictionary always holds the string form. Convert.ToString without a culture
		/// uses the current culture, unlike the getter's invariant formatting.
		/// </summary>
		void SetValue(string key, object value) {
			base[key] = value == null ? null : Convert.ToString(value);

			// Keeping track of properties set by the user, so they can still be passed on
			string lowerKeyword = regex.Replace(key, string.Empty).ToLowerInvariant();
			// User input is keyed by the name with all whitespace removed and lowercased, for
			// example "Auth Scheme" becomes "authscheme". This matches the form that TryGetValue
			// and TrySetValue normalize to.
			UserInputProperties.Set(lowerKeyword, value);
		}

		/// <summary>
		/// Keys are compared after stripping all whitespace and lowercasing, so "Auth Scheme",
		/// "authscheme" and "AUTH  SCHEME" are the same key. The lookup order is the documented
		/// properties in the manager, then the fixed hidden list, then "_persist_" keys. Anything
		/// else returns false, and the indexer turns that into an ArgumentException.
		/// </summary>
		public override bool TryGetValue(string key, out object value) {
			key = regex.Replace(key, string.Empty).ToLowerInvariant();

			value = null;

			if(PropertyManagerInternal.TryGetProperty(key, out value)) return true;
			//Should not exist as a value in SAPHANAProperties, so check undocumented properties
			if(ProviderUndocumentedPropertyList.Contains(key))
			{
				if(UndocumentedProperties.ContainsKey(key))
				{
					value = UndocumentedProperties[key];
				}
				else
				{
					value = null;
				}

				// Any name on the hidden list counts as present even when it was never set. In
				// that case the value is null.
				return true;
			}

			// A "_persist_" key is accepted under any suffix.
			if(key.StartsWith("_persist_")) {
				value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Created on first use and holds hidden and "_persist_" settings keyed in lowercase with
		/// no whitespace. Values are stored as strings.
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties {
			get {
				if(_undocumentedProperties == null) {
					_undocumentedProperties = new Dictionary<string, string>();
				}

				return _undocumentedProperties;
			}
		}

		/// <summary>
		/// Created on first use. Clear resets it, so user input recorded before a Clear is not
		/// kept.
		/// </summary>
		internal SapHanaConnector.UserInputPropertyCollection UserInputProperties {
			get {
				if(_userInputProperties == null) {
					_userInputProperties = new SapHanaConnector.UserInputPropertyCollection();
				}

				return _userInputProperties;
			}
		}

		/// <summary>
		/// The fixed list is built once per instance. Entries are already lowercase with no
		/// whitespace, matching the normalized keys used in lookups. Contains is a linear, ordinal
		/// search.
		/// </summary>
		List<string> ProviderUndocumentedPropertyList {
			get {
				if(_providerUndocumentedPropertyList == null) {
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				}
				return _providerUndocumentedPropertyList;
			}
		}

		static List<string> GetDefaultUndocumentedPropertyList() {
			return new List<string>(new [] {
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
				"fetchsize",
				"hideconnectionstringinlog",
				"hidecustomerdatainexceptions",
				"hideproperties",
				"identifierquotestring",
				"ignorealiasinmerge",
				"ignoredatabase",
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
				"kerberosusetcp",
				"logprefix",
				"maxbinarysize",
				"maxkeycolumnsize",
				"maxpacketsize",
				"maxprecision",
				"maxthreads",
				"metadatabidiformatstr",
				"metadatasources",
				"minimumdatetime",
				"oauthencryptkey",
				"oauthrefreshcontext",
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
				"returncatalog",
				"returnschema",
				"returnviewsastables",
				"schemacacheduration",
				"scope",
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
				"tokenstorecontext",
				"transactionasbatch",
				"uid",
				"url",
				"usecacheinaccesslinkedmode",
				"usecolumnlabelascolumnname",
				"useinternalsecurityapi",
				"useplatformsslvalidator",
				"username",
				"validatestoredprocedureparameters",
				"webservertimeout"
			});
		}
		/// <summary>
		/// The key is normalized the same way as in TryGetValue. For example, " Cache Location "
		/// becomes "cachelocation".
		/// </summary>
		private bool TrySetValue(string key, object value) {
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			if (PropertyManagerInternal.TrySetProperty(key, value))
			{
				// The manager maps the normalized key back to its display name, for example
				// "cachelocation" to "Cache Location". That display name becomes the key in the
				// base dictionary, matching what the typed property setters write.
				string providerKey = PropertyManagerInternal.GetPropertyName(key);

				if (string.IsNullOrEmpty(providerKey))
				{
					// When no display name is found the call reports failure, and the indexer
					// throws. The value has already been handed to the manager at this point.
					return false;
				}

				SetValue(providerKey, value);
				return true;
			}
			// Should not exist as value in SAPHANAProperties, so check undocumented properties
			if(ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
			{
				if(UndocumentedProperties.ContainsKey(key))
				{
					// Hidden settings are stored as strings. A null value is stored as an empty
					// string, because Convert.ToString maps a null object to string.Empty. A later
					// set overwrites the earlier one.
					UndocumentedProperties[key] = Convert.ToString(value);
				}
				else
				{
					UndocumentedProperties.Add(key, Convert.ToString(value));
				}

				return true;
			}



			// Any other key is rejected, which the indexer reports
			// as an unsupported keyword.
			return false;
		}
		#endregion
	}
}
