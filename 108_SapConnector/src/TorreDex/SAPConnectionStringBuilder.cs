/*
 * Holds the settings for an SAP connector as a DbConnectionStringBuilder whose keys are a fixed
 * set of typed properties plus a configurable set of extra names. Each typed property keeps a
 * private field and, on every set, writes the same value as a string under its spaced display name
 * into the base dictionary, which is what ConnectionString serializes. Parsing a connection
 * string, or assigning through the indexer, goes through TrySetValue, which strips whitespace from
 * the key, lowercases it, and then either calls the matching property setter or stores the value
 * in UndocumentedProperties. TryGetValue reads the typed fields, and Clear and Remove reset them
 * to the same defaults that the DefaultValue attributes declare. The ComponentModel attributes
 * describe each setting for a property grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;

using System.ComponentModel;
using System.Data.Common;
using System.Data.Odbc;
using System.Drawing.Design;
using SapConnector;
using UDL;

namespace TorreDex {
	/// <summary>
	/// DefaultProperty makes ConnectionType the property a property grid selects first. The
	/// class-level TypeConverter is a separate type that handles how the grid presents these
	/// properties.
	/// </summary>
	[TypeConverter(typeof(SAPConnectionStringBuilderPropertySorter))]
	[DefaultProperty("ConnectionType")]
	public class SAPConnectionStringBuilder : DbConnectionStringBuilder {
		/// <summary>
		/// Backing fields for the typed properties, with one field for each name returned by Keys.
		/// Each field holds the typed value (bool or string), while the base dictionary holds its
		/// string form under the display name. The setters write both, and Clear and Remove reset
		/// the field to its default. A field with no base entry is therefore reporting its default.
		/// </summary>
		private bool _AutoCache;
		private string _CacheConnection;
		private string _CacheLocation;
		private bool _CacheMetadata;
		private string _Charset;
		private string _Client;
		private string _ConnectionType;
		private string _Destination;
		private string _EndianType;
		private string _FirewallPassword;
		private string _FirewallPort;
		private string _FirewallServer;
		private string _FirewallType;
		private string _FirewallUser;
		private string _GatewayHost;
		private string _GatewayService;
		private string _Group;
		private string _Host;
		private bool _IncludeDualTable;
		private string _InitialValueMode;
		private string _Language;
		private string _LimitKeySize;
		private string _Location;
		private string _Logfile;
		private bool _MapToInt;
		private string _MapToLongVarchar;
		private bool _MapToWVarchar;
		private string _MaximumColumnSize;
		private string _MaxLogFileSize;
		private string _MaxRows;
		private string _MessageServer;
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
		private string _ReadTableFunction;
		private string _RFCUrl;
		private string _RTK;
		private string _SNCLibPath;
		private bool _SNCMode;
		private string _SNCName;
		private string _SNCPartnerName;
		private string _SNCQop;
		private string _SSLCert;
		private string _SystemId;
		private string _SystemNumber;
		private string _Tables;
		private string _Timeout;
		private bool _UpperCaseIdentifiers;
		private string _User;
		private bool _UseUnicodeRFC;
		private string _Verbosity;
		
		
		/// <summary>
		/// Values of extra options that TrySetValue accepts, keyed by the lower-case, space-free
		/// name. UndocumentedProperties creates the dictionary on first use and Clear sets it back
		/// to null. Its values never enter the base dictionary, so ConnectionString leaves them
		/// out.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;
		/// <summary>
		/// Names accepted as extra options. ProviderUndocumentedPropertyList builds this list once
		/// per instance, and Clear leaves it in place because it depends on configuration, not on
		/// the current connection string.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;
		
		
		/// <summary>
		/// Passes an empty string to the other constructor. The ConnectionString setter replaces
		/// that with GetDefaultConnectionString, so a new builder starts with the single entry
		/// Offline=False.
		/// </summary>
		public SAPConnectionStringBuilder() : 
				this("") {
		}
		
		
		/// <summary>
		/// Clear runs first so every field holds its default before parsing. Fields whose keys are
		/// absent from connString keep those defaults, and only the parsed keys get base entries.
		/// </summary>
		public SAPConnectionStringBuilder(string connString) {
			Clear();
			
			// Assigns this class's ConnectionString, not the base one, so null or empty input is
			// replaced by the default string instead of leaving the builder empty.
			ConnectionString = connString;
		}
		
		
		
		
		/// <summary>
		/// Hides the base ConnectionString instead of overriding it, so the empty-input handling
		/// below applies only when the builder is used through this type. Through a
		/// DbConnectionStringBuilder reference, the base setter runs directly.
		/// </summary>
		public string ConnectionString {
			get {
				// The base getter builds the string from the base dictionary, which holds entries
				// only for keys set since the last Clear. Values kept in UndocumentedProperties
				// are not part of it.
				string fullConnectionString = base.ConnectionString;
				return fullConnectionString;
			}
			set {
				// Whitespace-only input is not empty, so it goes to the base parser as given.
				if ((string.IsNullOrEmpty(value) == true)) {
					base.ConnectionString = GetDefaultConnectionString();
				}
				else {
					// The base setter parses the key=value pairs and assigns each one through the
					// overridden indexer, so every key passes through TrySetValue. An unknown key
					// raises the ArgumentException built by InvalidKeyword. A value that
					// Convert.ToBoolean cannot read for a bool option raises its FormatException.
					base.ConnectionString = value;
				}
			}
		}
		
		
		/// <summary>
		/// Formats the current Offline value; after Clear this gives Offline=False. string.Format
		/// renders a bool as True or False, which Convert.ToBoolean reads back when the string is
		/// parsed again.
		/// </summary>
		public string GetDefaultConnectionString() {
			return string.Format("Offline={0}", Offline);
		}
		
		
		
		
		
		
		
		
		/// <summary>
		/// Every property below follows one pattern: the getter returns the field, and the setter
		/// stores the field and then calls SetValue with the spaced display name. Setting AutoCache
		/// = true gives base["Auto Cache"] = "True". The connection string then contains that entry
		/// even when the value equals the default. Keep the DefaultValue attribute equal to what
		/// Clear and Remove assign, because the grid compares against it when it shows or resets a
		/// value.
		/// </summary>
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DisplayName("Auto Cache")]
		[Description("The AutoCache property controls automatic caching of data.")]
		public bool AutoCache {
			get { return _AutoCache; }
			set {
				_AutoCache = value;
				SetValue("Auto Cache", value);
			}
		}
		
		/// <summary>
		/// For string properties, assigning null directly keeps null in the field while SetValue
		/// writes an empty string to the base entry. This happens because Convert.ToString of a
		/// null object returns an empty string.
		/// </summary>
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Cache Connection")]
		[Description("The connection string for the cache database.")]
		[Category("Caching")]
		public string CacheConnection {
			get { return _CacheConnection; }
			set {
				_CacheConnection = value;
				SetValue("Cache Connection", value);
			}
		}
		
		[DefaultValue("")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the path to the cache when caching to a file.")]
		[DisplayName("Cache Location")]
		public string CacheLocation {
			get { return _CacheLocation; }
			set {
				_CacheLocation = value;
				SetValue("Cache Location", value);
			}
		}
		
		/// <summary>
		/// A bool option stored in the base dictionary as "True" or "False", the text form that
		/// TrySetValue's Convert.ToBoolean can read back when the connection string is parsed
		/// again.
		/// </summary>
		[Category("Caching")]
		[DisplayName("Cache Metadata")]
		[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool CacheMetadata {
			get { return _CacheMetadata; }
			set {
				_CacheMetadata = value;
				SetValue("Cache Metadata", value);
			}
		}
		
		/// <summary>
		/// The default "DEFAULT" appears in three places: this attribute, Clear, and the Charset
		/// branch of Remove. Changing the default needs all three.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Charset")]
		[Description("The system code page used for Unicode to Multibyte translations.")]
		[DefaultValue("DEFAULT")]
		[Category("")]
		public string Charset {
			get { return _Charset; }
			set {
				_Charset = value;
				SetValue("Charset", value);
			}
		}
		
		[Description("The client authenticating to the SAP system.")]
		[DefaultValue("")]
		[Category("Authentication")]
		[DisplayName("Client")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		public string Client {
			get { return _Client; }
			set {
				_Client = value;
				SetValue("Client", value);
			}
		}
		
		/// <summary>
		/// The CandidateValue list goes with SAPConnectionStringBuilderConverter here, as on
		/// EndianType, FirewallType, InitialValueMode, ProxyAuthScheme and ProxySSLType. The setter
		/// itself accepts any string, so a value outside the list is stored unchanged. Default
		/// Classic is restored by Clear and Remove.
		/// </summary>
		[Category("Authentication")]
		[TypeConverter(typeof(SAPConnectionStringBuilderConverter))]
		[MyBrowsable]
		[Description("The type of connection you are making.")]
		[DefaultValue("Classic")]
		[CandidateValue("Classic,Classic_Unicode,NetWeaver,JCo,Soap")]
		[DisplayName("Connection Type")]
		[RefreshProperties(RefreshProperties.All)]
		public string ConnectionType {
			get { return _ConnectionType; }
			set {
				_ConnectionType = value;
				SetValue("Connection Type", value);
			}
		}
		
		[Category("")]
		[DisplayName("Destination")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("Reference to an existing destination that is specified in a local saprfc.ini file.")]
		public string Destination {
			get { return _Destination; }
			set {
				_Destination = value;
				SetValue("Destination", value);
			}
		}
		
		/// <summary>
		/// The default is an empty string even though the candidates are Big and Little, so an
		/// unset EndianType reads back as "".
		/// </summary>
		[DisplayName("Endian Type")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		[CandidateValue("Big,Little")]
		[TypeConverter(typeof(SAPConnectionStringBuilderConverter))]
		[Description("The endian type for the SAP server. Enter either Big or Little.")]
		public string EndianType {
			get { return _EndianType; }
			set {
				_EndianType = value;
				SetValue("Endian Type", value);
			}
		}
		
		/// <summary>
		/// PasswordPropertyText affects only how the grid displays the value. The setter writes it
		/// to the base dictionary like any other option, so it is part of ConnectionString.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Firewall")]
		[DisplayName("Firewall Password")]
		[Description("A password, if authentication is required to connect through a firewall.")]
		[PasswordPropertyText(true)]
		public string FirewallPassword {
			get { return _FirewallPassword; }
			set {
				_FirewallPassword = value;
				SetValue("Firewall Password", value);
			}
		}
		
		/// <summary>
		/// Ports here and on ProxyPort are strings, and no numeric check happens in this class, so
		/// any text is stored as given.
		/// </summary>
		[DisplayName("Firewall Port")]
		[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DefaultValue("")]
		public string FirewallPort {
			get { return _FirewallPort; }
			set {
				_FirewallPort = value;
				SetValue("Firewall Port", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DefaultValue("")]
		[DisplayName("Firewall Server")]
		[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		public string FirewallServer {
			get { return _FirewallServer; }
			set {
				_FirewallServer = value;
				SetValue("Firewall Server", value);
			}
		}
		
		/// <summary>
		/// The default NONE is text, not empty, and Clear and the Firewall Type branch of Remove
		/// both assign it.
		/// </summary>
		[DefaultValue("NONE")]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[TypeConverter(typeof(SAPConnectionStringBuilderConverter))]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DisplayName("Firewall Type")]
		[Description("The type of firewall to connect through.")]
		public string FirewallType {
			get { return _FirewallType; }
			set {
				_FirewallType = value;
				SetValue("Firewall Type", value);
			}
		}
		
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Firewall User")]
		[Description("The user name to authenticate with the firewall.")]
		[Category("Firewall")]
		public string FirewallUser {
			get { return _FirewallUser; }
			set {
				_FirewallUser = value;
				SetValue("Firewall User", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DisplayName("Gateway Host")]
		[DefaultValue("")]
		[Description("The gateway host you wish to connect to.")]
		public string GatewayHost {
			get { return _GatewayHost; }
			set {
				_GatewayHost = value;
				SetValue("Gateway Host", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[Description("The gateway service you wish to connect to.")]
		[DefaultValue("")]
		[Category("")]
		[DisplayName("Gateway Service")]
		public string GatewayService {
			get { return _GatewayService; }
			set {
				_GatewayService = value;
				SetValue("Gateway Service", value);
			}
		}
		
		/// <summary>
		/// Like the other Authentication options, this is only stored and serialized here; nothing
		/// in this class reads it to decide how to connect.
		/// </summary>
		[Description("The Logon Group being used. This typically only needs to be specified when connecting to an SAP system that uses load balancing.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Authentication")]
		[DisplayName("Group")]
		public string Group {
			get { return _Group; }
			set {
				_Group = value;
				SetValue("Group", value);
			}
		}
		
		[Description("Host name of the target system.")]
		[DefaultValue("")]
		[DisplayName("Host")]
		[Category("Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		public string Host {
			get { return _Host; }
			set {
				_Host = value;
				SetValue("Host", value);
			}
		}
		
		[Category("")]
		[DisplayName("Include Dual Table")]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeDualTable {
			get { return _IncludeDualTable; }
			set {
				_IncludeDualTable = value;
				SetValue("Include Dual Table", value);
			}
		}
		
		[Description("How to treat initial values in SAP.")]
		[DefaultValue("Null")]
		[Category("")]
		[DisplayName("Initial Value Mode")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(SAPConnectionStringBuilderConverter))]
		[CandidateValue("Null,InitialValue")]
		public string InitialValueMode {
			get { return _InitialValueMode; }
			set {
				_InitialValueMode = value;
				SetValue("Initial Value Mode", value);
			}
		}
		
		[DefaultValue("EN")]
		[Description("The language value to be used when connecting SAP system. This should be set to the ISO 639-1 for the language the SAP system uses.")]
		[Category("")]
		[DisplayName("Language")]
		[RefreshProperties(RefreshProperties.All)]
		public string Language {
			get { return _Language; }
			set {
				_Language = value;
				SetValue("Language", value);
			}
		}
		
		/// <summary>
		/// Numeric settings such as this one, MaximumColumnSize, MaxRows, Timeout and Verbosity are
		/// strings whose defaults (255, 16000, 1000, 60, 1) are text. TrySetValue passes them
		/// through Convert.ToString, so an integer 500 becomes "500".
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("255")]
		[Description("The maximum length of a primary key column.")]
		[Category("")]
		[DisplayName("Limit Key Size")]
		public string LimitKeySize {
			get { return _LimitKeySize; }
			set {
				_LimitKeySize = value;
				SetValue("Limit Key Size", value);
			}
		}
		
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures to work with your chosen data source.  This must be set in order to add new tables to provider.")]
		[DefaultValue("")]
		[Category("Authentication")]
		[DisplayName("Location")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		public string Location {
			get { return _Location; }
			set {
				_Location = value;
				SetValue("Location", value);
			}
		}
		
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A path to the log file.")]
		[DefaultValue("")]
		[DisplayName("Logfile")]
		[Category("Logging")]
		public string Logfile {
			get { return _Logfile; }
			set {
				_Logfile = value;
				SetValue("Logfile", value);
			}
		}
		
		/// <summary>
		/// Bool option with default false. TrySetValue converts with Convert.ToBoolean, so the
		/// value in a parsed string must read as True or False.
		/// </summary>
		[DisplayName("Map To Int")]
		[Category("")]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool MapToInt {
			get { return _MapToInt; }
			set {
				_MapToInt = value;
				SetValue("Map To Int", value);
			}
		}
		
		/// <summary>
		/// The default is the text "-1", which Clear and Remove restore. The string is stored
		/// without checking its format.
		/// </summary>
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[Category("")]
		[DisplayName("Map To Long Varchar")]
		[DefaultValue("-1")]
		[RefreshProperties(RefreshProperties.All)]
		public string MapToLongVarchar {
			get { return _MapToLongVarchar; }
			set {
				_MapToLongVarchar = value;
				SetValue("Map To Long Varchar", value);
			}
		}
		
		/// <summary>
		/// One of three bool options whose default is true. Clear and Remove set it back to true,
		/// not false.
		/// </summary>
		[Category("")]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		[DisplayName("Map To WVarchar")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		public bool MapToWVarchar {
			get { return _MapToWVarchar; }
			set {
				_MapToWVarchar = value;
				SetValue("Map To WVarchar", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("16000")]
		[Description("The maximum column size.")]
		[Category("")]
		[DisplayName("Maximum Column Size")]
		public string MaximumColumnSize {
			get { return _MaximumColumnSize; }
			set {
				_MaximumColumnSize = value;
				SetValue("Maximum Column Size", value);
			}
		}
		
		/// <summary>
		/// Kept as text such as 10MB; this class does not parse or check the size.
		/// </summary>
		[DefaultValue("")]
		[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DisplayName("Max Log File Size")]
		public string MaxLogFileSize {
			get { return _MaxLogFileSize; }
			set {
				_MaxLogFileSize = value;
				SetValue("Max Log File Size", value);
			}
		}
		
		[DefaultValue("1000")]
		[Category("")]
		[DisplayName("Max Rows")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The maximum number of rows to return. Defaults to 1000.")]
		public string MaxRows {
			get { return _MaxRows; }
			set {
				_MaxRows = value;
				SetValue("Max Rows", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("Message Server")]
		[Description("The message server must be specified when connecting to an SAP system that uses load balancing.")]
		public string MessageServer {
			get { return _MessageServer; }
			set {
				_MessageServer = value;
				SetValue("Message Server", value);
			}
		}
		
		/// <summary>
		/// Offline is the one value GetDefaultConnectionString reads, so an empty connection string
		/// produces Offline with whatever this field holds at that moment, which is false right
		/// after Clear.
		/// </summary>
		[DefaultValue(false)]
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[Category("Caching")]
		[DisplayName("Offline")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Offline {
			get { return _Offline; }
			set {
				_Offline = value;
				SetValue("Offline", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		[DisplayName("Other")]
		[Category("")]
		public string Other {
			get { return _Other; }
			set {
				_Other = value;
				SetValue("Other", value);
			}
		}
		
		[DisplayName("Pagesize")]
		[Description("The number of results to return per page from SAP. Only used for SAP tables.")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string Pagesize {
			get { return _Pagesize; }
			set {
				_Pagesize = value;
				SetValue("Pagesize", value);
			}
		}
		
		[Description("The password used to authenticate to the SAP system.")]
		[DefaultValue("")]
		[Category("Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Password")]
		[PasswordPropertyText(true)]
		[MyBrowsable]
		public string Password {
			get { return _Password; }
			set {
				_Password = value;
				SetValue("Password", value);
			}
		}
		
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Proxy Auth Scheme")]
		[Description("The proxy server authorization scheme (default: BASIC).")]
		[DefaultValue("")]
		[Category("Proxy")]
		[TypeConverter(typeof(SAPConnectionStringBuilderConverter))]
		public string ProxyAuthScheme {
			get { return _ProxyAuthScheme; }
			set {
				_ProxyAuthScheme = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}
		
		/// <summary>
		/// One of three bool options whose default is true, along with MapToWVarchar and
		/// UseUnicodeRFC. Clear and Remove restore true here.
		/// </summary>
		[Category("Proxy")]
		[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[DefaultValue(true)]
		[DisplayName("Proxy Auto Detect")]
		[RefreshProperties(RefreshProperties.All)]
		public bool ProxyAutoDetect {
			get { return _ProxyAutoDetect; }
			set {
				_ProxyAutoDetect = value;
				SetValue("Proxy Auto Detect", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[Description("A password, if authenticating with a proxy server.")]
		[DefaultValue("")]
		[DisplayName("Proxy Password")]
		[Category("Proxy")]
		public string ProxyPassword {
			get { return _ProxyPassword; }
			set {
				_ProxyPassword = value;
				SetValue("Proxy Password", value);
			}
		}
		
		[Description("The TCP port for the proxy ProxyServer (default: 80).")]
		[DefaultValue("")]
		[Category("Proxy")]
		[DisplayName("Proxy Port")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyPort {
			get { return _ProxyPort; }
			set {
				_ProxyPort = value;
				SetValue("Proxy Port", value);
			}
		}
		
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		[Category("Proxy")]
		[DisplayName("Proxy Server")]
		public string ProxyServer {
			get { return _ProxyServer; }
			set {
				_ProxyServer = value;
				SetValue("Proxy Server", value);
			}
		}
		
		/// <summary>
		/// Default is an empty string, even though the description names AUTO, so an unset value
		/// reads back as "".
		/// </summary>
		[DefaultValue("")]
		[Category("Proxy")]
		[TypeConverter(typeof(SAPConnectionStringBuilderConverter))]
		[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[DisplayName("Proxy SSL Type")]
		[RefreshProperties(RefreshProperties.All)]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		public string ProxySSLType {
			get { return _ProxySSLType; }
			set {
				_ProxySSLType = value;
				SetValue("Proxy SSL Type", value);
			}
		}
		
		[Description("A user name, if authentication is to be used for the proxy.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Proxy")]
		[DisplayName("Proxy User")]
		public string ProxyUser {
			get { return _ProxyUser; }
			set {
				_ProxyUser = value;
				SetValue("Proxy User", value);
			}
		}
		
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Pseudo Columns")]
		[DefaultValue("")]
		[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		public string PseudoColumns {
			get { return _PseudoColumns; }
			set {
				_PseudoColumns = value;
				SetValue("Pseudo Columns", value);
			}
		}
		
		[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		[DisplayName("Query Cache")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue("")]
		public string QueryCache {
			get { return _QueryCache; }
			set {
				_QueryCache = value;
				SetValue("Query Cache", value);
			}
		}
		
		[Description("You can use this property to enforce read-only access to SAP from the provider.")]
		[DisplayName("Readonly")]
		[DefaultValue(false)]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Readonly {
			get { return _Readonly; }
			set {
				_Readonly = value;
				SetValue("Readonly", value);
			}
		}
		
		/// <summary>
		/// The default RFC_READ_TABLE is written by Clear and by the Read Table Function branch of
		/// Remove, and matches this attribute.
		/// </summary>
		[Description("The function to use for reading table data.")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Read Table Function")]
		[DefaultValue("RFC_READ_TABLE")]
		public string ReadTableFunction {
			get { return _ReadTableFunction; }
			set {
				_ReadTableFunction = value;
				SetValue("Read Table Function", value);
			}
		}
		
		[DefaultValue("")]
		[DisplayName("RFC Url")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The URL of the SOAP interface to connect with SAP.")]
		[MyBrowsable]
		[Category("Authentication")]
		public string RFCUrl {
			get { return _RFCUrl; }
			set {
				_RFCUrl = value;
				SetValue("RFC Url", value);
			}
		}
		
		[Description("The runtime key used for licensing.")]
		[DefaultValue("")]
		[Category("")]
		[DisplayName("RTK")]
		[RefreshProperties(RefreshProperties.All)]
		public string RTK {
			get { return _RTK; }
			set {
				_RTK = value;
				SetValue("RTK", value);
			}
		}
		
		[Description("An optional input detailing the path and file name of the external library.")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		[DefaultValue("")]
		[DisplayName("SNC Lib Path")]
		[Category("Security")]
		public string SNCLibPath {
			get { return _SNCLibPath; }
			set {
				_SNCLibPath = value;
				SetValue("SNC Lib Path", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description("A boolean determining if you are using SNC. Set this to true to use SNC.")]
		[Category("Security")]
		[DisplayName("SNC Mode")]
		public bool SNCMode {
			get { return _SNCMode; }
			set {
				_SNCMode = value;
				SetValue("SNC Mode", value);
			}
		}
		
		[Category("Security")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("SNC Name")]
		[Description("An optional input with the name of your SNC connection.")]
		public string SNCName {
			get { return _SNCName; }
			set {
				_SNCName = value;
				SetValue("SNC Name", value);
			}
		}
		
		[Description("The application server's SNC name. This is a required input when using SNC.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Security")]
		[DisplayName("SNC Partner Name")]
		public string SNCPartnerName {
			get { return _SNCPartnerName; }
			set {
				_SNCPartnerName = value;
				SetValue("SNC Partner Name", value);
			}
		}
		
		[Description("The quality of protection for your SNC connection.")]
		[DisplayName("SNC Qop")]
		[Category("Security")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string SNCQop {
			get { return _SNCQop; }
			set {
				_SNCQop = value;
				SetValue("SNC Qop", value);
			}
		}
		
		/// <summary>
		/// The multi-line editor lets the grid enter text with line breaks. The whole text is
		/// stored as one string value under SSL Cert.
		/// </summary>
		[DisplayName("SSL Cert")]
		[DefaultValue("")]
		[Description("The certificate to be accepted from the server when connecting using SSL.")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
		[Category("")]
		public string SSLCert {
			get { return _SSLCert; }
			set {
				_SSLCert = value;
				SetValue("SSL Cert", value);
			}
		}
		
		[Description("The System Id or R3Name of the SAP System is a string with a maximum of three characters. It is often used in load balancing connections.")]
		[Category("Authentication")]
		[DisplayName("System Id")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string SystemId {
			get { return _SystemId; }
			set {
				_SystemId = value;
				SetValue("System Id", value);
			}
		}
		
		/// <summary>
		/// The default is the text "0", not an empty string, so Clear and Remove give "0".
		/// </summary>
		[Category("")]
		[DisplayName("System Number")]
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("0")]
		[Description("The number by which the target system is defined.")]
		public string SystemNumber {
			get { return _SystemNumber; }
			set {
				_SystemNumber = value;
				SetValue("System Number", value);
			}
		}
		
		/// <summary>
		/// Stored as the single comma-separated string; nothing in this class splits it into table
		/// names.
		/// </summary>
		[DefaultValue("")]
		[Category("Schema")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		[DisplayName("Tables")]
		public string Tables {
			get { return _Tables; }
			set {
				_Tables = value;
				SetValue("Tables", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		[DefaultValue("60")]
		[Category("")]
		[DisplayName("Timeout")]
		public string Timeout {
			get { return _Timeout; }
			set {
				_Timeout = value;
				SetValue("Timeout", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Upper Case Identifiers")]
		[DefaultValue(false)]
		[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[Category("")]
		public bool UpperCaseIdentifiers {
			get { return _UpperCaseIdentifiers; }
			set {
				_UpperCaseIdentifiers = value;
				SetValue("Upper Case Identifiers", value);
			}
		}
		
		[DisplayName("User")]
		[Category("Authentication")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The user that is authenticating to the SAP system.")]
		[MyBrowsable]
		public string User {
			get { return _User; }
			set {
				_User = value;
				SetValue("User", value);
			}
		}
		
		/// <summary>
		/// Default true, restored by Clear and by the Use Unicode RFC branch of Remove.
		/// </summary>
		[DefaultValue(true)]
		[Category("")]
		[Description("A boolean indicating if you want to use RFC_GET_UNICODE_STRUCTURE to get structure information.")]
		[DisplayName("Use Unicode RFC")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseUnicodeRFC {
			get { return _UseUnicodeRFC; }
			set {
				_UseUnicodeRFC = value;
				SetValue("Use Unicode RFC", value);
			}
		}
		
		/// <summary>
		/// The default "1" is text; TrySetValue stores any string, so levels are not range-checked
		/// here.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[DisplayName("Verbosity")]
		[DefaultValue("1")]
		[Category("Logging")]
		public string Verbosity {
			get { return _Verbosity; }
			set {
				_Verbosity = value;
				SetValue("Verbosity", value);
			}
		}
		
		/// <summary>
		/// Overrides the base indexer so that direct callers and the base connection-string parser
		/// both follow the key rules of TryGetValue and TrySetValue. Keys are matched without
		/// regard to spaces or case, so this["max rows"] and this["MaxRows"] reach the same
		/// property.
		/// </summary>
		public override object this[string key] {
			get {
				object value;
				if (TryGetValue(key, out value)) {
					return value;
				}
				// Unknown keys throw instead of returning null, using the exception that
				// InvalidKeyword builds.
				throw InvalidKeyword(key);
			}
			set {
				// TrySetValue returns false only for names that are neither a typed option nor in
				// ProviderUndocumentedPropertyList. Conversion errors are thrown from inside it
				// and pass through unchanged.
				if ((TrySetValue(key, value) == false)) {
					throw InvalidKeyword(key);
				}
			}
		}
		
		/// <summary>
		/// This resets the typed fields and drops the hidden options. It also calls base.Clear, so
		/// no entry stays in the base dictionary.
		/// </summary>
		public override void Clear() {
			// The fields are then reset directly rather than through the setters. The setters
			// would call SetValue and write each default back into the emptied base dictionary.
			base.Clear();
			_AutoCache = false;
			_CacheConnection = "";
			_CacheLocation = "";
			_CacheMetadata = false;
			_Charset = "DEFAULT";
			_Client = "";
			_ConnectionType = "Classic";
			_Destination = "";
			_EndianType = "";
			_FirewallPassword = "";
			_FirewallPort = "";
			_FirewallServer = "";
			_FirewallType = "NONE";
			_FirewallUser = "";
			_GatewayHost = "";
			_GatewayService = "";
			_Group = "";
			_Host = "";
			_IncludeDualTable = false;
			_InitialValueMode = "Null";
			_Language = "EN";
			_LimitKeySize = "255";
			_Location = "";
			_Logfile = "";
			_MapToInt = false;
			_MapToLongVarchar = "-1";
			_MapToWVarchar = true;
			_MaximumColumnSize = "16000";
			_MaxLogFileSize = "";
			_MaxRows = "1000";
			_MessageServer = "";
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
			_ReadTableFunction = "RFC_READ_TABLE";
			_RFCUrl = "";
			_RTK = "";
			_SNCLibPath = "";
			_SNCMode = false;
			_SNCName = "";
			_SNCPartnerName = "";
			_SNCQop = "";
			_SSLCert = "";
			_SystemId = "";
			_SystemNumber = "0";
			_Tables = "";
			_Timeout = "60";
			_UpperCaseIdentifiers = false;
			_User = "";
			_UseUnicodeRFC = true;
			_Verbosity = "1";
			
			
			// Dropping the dictionary is enough, because UndocumentedProperties creates a fresh
			// empty one on its next access.
			_undocumentedProperties = null;
		}
		
		
		/// <summary>
		/// Filled on the first read of Keys and reused afterwards.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// Case-insensitive ordinal comparison used by Remove, TryGetValue and TrySetValue, so
		/// "HOST" and "host" compare equal.
		/// </summary>
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
		/// <summary>
		/// Returns the fixed list of display names whether or not they are set, instead of the keys
		/// present in the base dictionary. Names of extra options are not in it.
		/// </summary>
		public override ICollection Keys {
			get {
				if ((_validKeyWords == null)) {
					List<string> foo = new List<string>();
					// Each name must equal the display key its setter passes to SetValue and the
					// name its Remove branch compares. Otherwise this list and the stored entries
					// disagree.
					foo.Add("Auto Cache");
					foo.Add("Cache Connection");
					foo.Add("Cache Location");
					foo.Add("Cache Metadata");
					foo.Add("Charset");
					foo.Add("Client");
					foo.Add("Connection Type");
					foo.Add("Destination");
					foo.Add("Endian Type");
					foo.Add("Firewall Password");
					foo.Add("Firewall Port");
					foo.Add("Firewall Server");
					foo.Add("Firewall Type");
					foo.Add("Firewall User");
					foo.Add("Gateway Host");
					foo.Add("Gateway Service");
					foo.Add("Group");
					foo.Add("Host");
					foo.Add("Include Dual Table");
					foo.Add("Initial Value Mode");
					foo.Add("Language");
					foo.Add("Limit Key Size");
					foo.Add("Location");
					foo.Add("Logfile");
					foo.Add("Map To Int");
					foo.Add("Map To Long Varchar");
					foo.Add("Map To WVarchar");
					foo.Add("Maximum Column Size");
					foo.Add("Max Log File Size");
					foo.Add("Max Rows");
					foo.Add("Message Server");
					foo.Add("Offline");
					foo.Add("Other");
					foo.Add("Pagesize");
					foo.Add("Password");
					foo.Add("Proxy Auth Scheme");
					foo.Add("Proxy Auto Detect");
					foo.Add("Proxy Password");
					foo.Add("Proxy Port");
					foo.Add("Proxy Server");
					foo.Add("Proxy SSL Type");
					foo.Add("Proxy User");
					foo.Add("Pseudo Columns");
					foo.Add("Query Cache");
					foo.Add("Readonly");
					foo.Add("Read Table Function");
					foo.Add("RFC Url");
					foo.Add("RTK");
					foo.Add("SNC Lib Path");
					foo.Add("SNC Mode");
					foo.Add("SNC Name");
					foo.Add("SNC Partner Name");
					foo.Add("SNC Qop");
					foo.Add("SSL Cert");
					foo.Add("System Id");
					foo.Add("System Number");
					foo.Add("Tables");
					foo.Add("Timeout");
					foo.Add("Upper Case Identifiers");
					foo.Add("User");
					foo.Add("Use Unicode RFC");
					foo.Add("Verbosity");
					// Copied to an array and wrapped read-only, so callers cannot change the
					// cached list.
					_validKeyWords = new ReadOnlyCollection<string>(foo.ToArray());
				}
				return _validKeyWords;
			}
		}
		
		
		/// <summary>
		/// Compares the key against each display name including its spaces, so Remove("host")
		/// matches but Remove("AutoCache") does not match "Auto Cache" and returns false. The field
		/// is reset only when base.Remove reports a removed entry. If the name matches but no entry
		/// exists, &amp;&amp; skips that branch, no later name can match, and the method returns
		/// false. Keys kept in UndocumentedProperties are not handled.
		/// </summary>
		public override bool Remove(string key) {
			if (((_comparer.Compare(key, "Auto Cache") == 0) 
						&& base.Remove(key))) {
				// Each branch restores the same default Clear assigns, so after removal the field
				// reports its default again and ConnectionString no longer carries the key.
				_AutoCache = false;
				return true;
			}
			if (((_comparer.Compare(key, "Cache Connection") == 0) 
						&& base.Remove(key))) {
				_CacheConnection = "";
				return true;
			}
			if (((_comparer.Compare(key, "Cache Location") == 0) 
						&& base.Remove(key))) {
				_CacheLocation = "";
				return true;
			}
			if (((_comparer.Compare(key, "Cache Metadata") == 0) 
						&& base.Remove(key))) {
				_CacheMetadata = false;
				return true;
			}
			if (((_comparer.Compare(key, "Charset") == 0) 
						&& base.Remove(key))) {
				_Charset = "DEFAULT";
				return true;
			}
			if (((_comparer.Compare(key, "Client") == 0) 
						&& base.Remove(key))) {
				_Client = "";
				return true;
			}
			if (((_comparer.Compare(key, "Connection Type") == 0) 
						&& base.Remove(key))) {
				_ConnectionType = "Classic";
				return true;
			}
			if (((_comparer.Compare(key, "Destination") == 0) 
						&& base.Remove(key))) {
				_Destination = "";
				return true;
			}
			if (((_comparer.Compare(key, "Endian Type") == 0) 
						&& base.Remove(key))) {
				_EndianType = "";
				return true;
			}
			if (((_comparer.Compare(key, "Firewall Password") == 0) 
						&& base.Remove(key))) {
				_FirewallPassword = "";
				return true;
			}
			if (((_comparer.Compare(key, "Firewall Port") == 0) 
						&& base.Remove(key))) {
				_FirewallPort = "";
				return true;
			}
			if (((_comparer.Compare(key, "Firewall Server") == 0) 
						&& base.Remove(key))) {
				_FirewallServer = "";
				return true;
			}
			if (((_comparer.Compare(key, "Firewall Type") == 0) 
						&& base.Remove(key))) {
				_FirewallType = "NONE";
				return true;
			}
			if (((_comparer.Compare(key, "Firewall User") == 0) 
						&& base.Remove(key))) {
				_FirewallUser = "";
				return true;
			}
			if (((_comparer.Compare(key, "Gateway Host") == 0) 
						&& base.Remove(key))) {
				_GatewayHost = "";
				return true;
			}
			if (((_comparer.Compare(key, "Gateway Service") == 0) 
						&& base.Remove(key))) {
				_GatewayService = "";
				return true;
			}
			if (((_comparer.Compare(key, "Group") == 0) 
						&& base.Remove(key))) {
				_Group = "";
				return true;
			}
			if (((_comparer.Compare(key, "Host") == 0) 
						&& base.Remove(key))) {
				_Host = "";
				return true;
			}
			if (((_comparer.Compare(key, "Include Dual Table") == 0) 
						&& base.Remove(key))) {
				_IncludeDualTable = false;
				return true;
			}
			if (((_comparer.Compare(key, "Initial Value Mode") == 0) 
						&& base.Remove(key))) {
				_InitialValueMode = "Null";
				return true;
			}
			if (((_comparer.Compare(key, "Language") == 0) 
						&& base.Remove(key))) {
				_Language = "EN";
				return true;
			}
			if (((_comparer.Compare(key, "Limit Key Size") == 0) 
						&& base.Remove(key))) {
				_LimitKeySize = "255";
				return true;
			}
			if (((_comparer.Compare(key, "Location") == 0) 
						&& base.Remove(key))) {
				_Location = "";
				return true;
			}
			if (((_comparer.Compare(key, "Logfile") == 0) 
						&& base.Remove(key))) {
				_Logfile = "";
				return true;
			}
			if (((_comparer.Compare(key, "Map To Int") == 0) 
						&& base.Remove(key))) {
				_MapToInt = false;
				return true;
			}
			if (((_comparer.Compare(key, "Map To Long Varchar") == 0) 
						&& base.Remove(key))) {
				_MapToLongVarchar = "-1";
				return true;
			}
			// The reset value is true here, matching this option's default rather than the false
			// used by most bool options.
			if (((_comparer.Compare(key, "Map To WVarchar") == 0) 
						&& base.Remove(key))) {
				_MapToWVarchar = true;
				return true;
			}
			if (((_comparer.Compare(key, "Maximum Column Size") == 0) 
						&& base.Remove(key))) {
				_MaximumColumnSize = "16000";
				return true;
			}
			if (((_comparer.Compare(key, "Max Log File Size") == 0) 
						&& base.Remove(key))) {
				_MaxLogFileSize = "";
				return true;
			}
			if (((_comparer.Compare(key, "Max Rows") == 0) 
						&& base.Remove(key))) {
				_MaxRows = "1000";
				return true;
			}
			if (((_comparer.Compare(key, "Message Server") == 0) 
						&& base.Remove(key))) {
				_MessageServer = "";
				return true;
			}
			if (((_comparer.Compare(key, "Offline") == 0) 
						&& base.Remove(key))) {
				_Offline = false;
				return true;
			}
			if (((_comparer.Compare(key, "Other") == 0) 
						&& base.Remove(key))) {
				_Other = "";
				return true;
			}
			if (((_comparer.Compare(key, "Pagesize") == 0) 
						&& base.Remove(key))) {
				_Pagesize = "";
				return true;
			}
			if (((_comparer.Compare(key, "Password") == 0) 
						&& base.Remove(key))) {
				_Password = "";
				return true;
			}
			if (((_comparer.Compare(key, "Proxy Auth Scheme") == 0) 
						&& base.Remove(key))) {
				_ProxyAuthScheme = "";
				return true;
			}
			if (((_comparer.Compare(key, "Proxy Auto Detect") == 0) 
						&& base.Remove(key))) {
				_ProxyAutoDetect = true;
				return true;
			}
			if (((_comparer.Compare(key, "Proxy Password") == 0) 
						&& base.Remove(key))) {
				_ProxyPassword = "";
				return true;
			}
			if (((_comparer.Compare(key, "Proxy Port") == 0) 
						&& base.Remove(key))) {
				_ProxyPort = "";
				return true;
			}
			if (((_comparer.Compare(key, "Proxy Server") == 0) 
						&& base.Remove(key))) {
				_ProxyServer = "";
				return true;
			}
			if (((_comparer.Compare(key, "Proxy SSL Type") == 0) 
						&& base.Remove(key))) {
				_ProxySSLType = "";
				return true;
			}
			if (((_comparer.Compare(key, "Proxy User") == 0) 
						&& base.Remove(key))) {
				_ProxyUser = "";
				return true;
			}
			if (((_comparer.Compare(key, "Pseudo Columns") == 0) 
						&& base.Remove(key))) {
				_PseudoColumns = "";
				return true;
			}
			if (((_comparer.Compare(key, "Query Cache") == 0) 
						&& base.Remove(key))) {
				_QueryCache = "";
				return true;
			}
			if (((_comparer.Compare(key, "Readonly") == 0) 
						&& base.Remove(key))) {
				_Readonly = false;
				return true;
			}
			if (((_comparer.Compare(key, "Read Table Function") == 0) 
						&& base.Remove(key))) {
				_ReadTableFunction = "RFC_READ_TABLE";
				return true;
			}
			if (((_comparer.Compare(key, "RFC Url") == 0) 
						&& base.Remove(key))) {
				_RFCUrl = "";
				return true;
			}
			if (((_comparer.Compare(key, "RTK") == 0) 
						&& base.Remove(key))) {
				_RTK = "";
				return true;
			}
			if (((_comparer.Compare(key, "SNC Lib Path") == 0) 
						&& base.Remove(key))) {
				_SNCLibPath = "";
				return true;
			}
			if (((_comparer.Compare(key, "SNC Mode") == 0) 
						&& base.Remove(key))) {
				_SNCMode = false;
				return true;
			}
			if (((_comparer.Compare(key, "SNC Name") == 0) 
						&& base.Remove(key))) {
				_SNCName = "";
				return true;
			}
			if (((_comparer.Compare(key, "SNC Partner Name") == 0) 
						&& base.Remove(key))) {
				_SNCPartnerName = "";
				return true;
			}
			if (((_comparer.Compare(key, "SNC Qop") == 0) 
						&& base.Remove(key))) {
				_SNCQop = "";
				return true;
			}
			if (((_comparer.Compare(key, "SSL Cert") == 0) 
						&& base.Remove(key))) {
				_SSLCert = "";
				return true;
			}
			if (((_comparer.Compare(key, "System Id") == 0) 
						&& base.Remove(key))) {
				_SystemId = "";
				return true;
			}
			if (((_comparer.Compare(key, "System Number") == 0) 
						&& base.Remove(key))) {
				_SystemNumber = "0";
				return true;
			}
			if (((_comparer.Compare(key, "Tables") == 0) 
						&& base.Remove(key))) {
				_Tables = "";
				return true;
			}
			if (((_comparer.Compare(key, "Timeout") == 0) 
						&& base.Remove(key))) {
				_Timeout = "60";
				return true;
			}
			if (((_comparer.Compare(key, "Upper Case Identifiers") == 0) 
						&& base.Remove(key))) {
				_UpperCaseIdentifiers = false;
				return true;
			}
			if (((_comparer.Compare(key, "User") == 0) 
						&& base.Remove(key))) {
				_User = "";
				return true;
			}
			if (((_comparer.Compare(key, "Use Unicode RFC") == 0) 
						&& base.Remove(key))) {
				_UseUnicodeRFC = true;
				return true;
			}
			if (((_comparer.Compare(key, "Verbosity") == 0) 
						&& base.Remove(key))) {
				_Verbosity = "1";
				return true;
			}
			// Reached for names that match no display name and for matching names that had no base
			// entry.
			return false;
		}
		
		
		/// <summary>
		/// Returns the exception instead of throwing it, so the throw statements in the indexer are
		/// where it is raised. The template and keyword go to LocalizationHelper.Translate, and its
		/// result becomes the ArgumentException message.
		/// </summary>
		private Exception InvalidKeyword(string keyword) {
			const string v = "Keyword not supported: \'{0}\'";
			return new ArgumentException(LocalizationHelper.Translate(v, keyword));
		}
		
		
		private void SetValue(string key, object value) {
			// Writes through the base indexer, not the override, so it skips key normalization and
			// TrySetValue. Calling this[key] here would re-enter the setter that called it.
			// Convert.ToString turns true into "True" and a null object into an empty string.
			base[key] = Convert.ToString(value);
		}
		
		
		/// <summary>
		/// Overrides the base lookup so that values come from the typed fields, not the base
		/// dictionary. A key never set still returns its default; for example, "Max Rows" gives
		/// "1000" after Clear. Bool options come back as a boxed bool, not as the stored string.
		/// Names kept only in UndocumentedProperties are not looked up here and return false.
		/// </summary>
		public override bool TryGetValue(string key, out object value) {
			// Remove all whitespace from property names
			key = System.Text.RegularExpressions.Regex.Replace(key, @"\s+", string.Empty);
			// Set before matching so an unknown key returns false with value null. A null key
			// throws ArgumentNullException from Regex.Replace before this point.
			value = null;
			// Matches the space-free name with the case-insensitive comparer, so "Auto Cache",
			// "autocache" and "AUTOCACHE" all land here.
			if ((_comparer.Compare(key, "autocache") == 0)) {
				value = AutoCache;
				return true;
			}
			if ((_comparer.Compare(key, "cacheconnection") == 0)) {
				value = CacheConnection;
				return true;
			}
			if ((_comparer.Compare(key, "cachelocation") == 0)) {
				value = CacheLocation;
				return true;
			}
			if ((_comparer.Compare(key, "cachemetadata") == 0)) {
				value = CacheMetadata;
				return true;
			}
			if ((_comparer.Compare(key, "charset") == 0)) {
				value = Charset;
				return true;
			}
			if ((_comparer.Compare(key, "client") == 0)) {
				value = Client;
				return true;
			}
			if ((_comparer.Compare(key, "connectiontype") == 0)) {
				value = ConnectionType;
				return true;
			}
			if ((_comparer.Compare(key, "destination") == 0)) {
				value = Destination;
				return true;
			}
			if ((_comparer.Compare(key, "endiantype") == 0)) {
				value = EndianType;
				return true;
			}
			if ((_comparer.Compare(key, "firewallpassword") == 0)) {
				value = FirewallPassword;
				return true;
			}
			if ((_comparer.Compare(key, "firewallport") == 0)) {
				value = FirewallPort;
				return true;
			}
			if ((_comparer.Compare(key, "firewallserver") == 0)) {
				value = FirewallServer;
				return true;
			}
			if ((_comparer.Compare(key, "firewalltype") == 0)) {
				value = FirewallType;
				return true;
			}
			if ((_comparer.Compare(key, "firewalluser") == 0)) {
				value = FirewallUser;
				return true;
			}
			if ((_comparer.Compare(key, "gatewayhost") == 0)) {
				value = GatewayHost;
				return true;
			}
			if ((_comparer.Compare(key, "gatewayservice") == 0)) {
				value = GatewayService;
				return true;
			}
			if ((_comparer.Compare(key, "group") == 0)) {
				value = Group;
				return true;
			}
			if ((_comparer.Compare(key, "host") == 0)) {
				value = Host;
				return true;
			}
			if ((_comparer.Compare(key, "includedualtable") == 0)) {
				value = IncludeDualTable;
				return true;
			}
			if ((_comparer.Compare(key, "initialvaluemode") == 0)) {
				value = InitialValueMode;
				return true;
			}
			if ((_comparer.Compare(key, "language") == 0)) {
				value = Language;
				return true;
			}
			if ((_comparer.Compare(key, "limitkeysize") == 0)) {
				value = LimitKeySize;
				return true;
			}
			if ((_comparer.Compare(key, "location") == 0)) {
				value = Location;
				return true;
			}
			if ((_comparer.Compare(key, "logfile") == 0)) {
				value = Logfile;
				return true;
			}
			if ((_comparer.Compare(key, "maptoint") == 0)) {
				value = MapToInt;
				return true;
			}
			if ((_comparer.Compare(key, "maptolongvarchar") == 0)) {
				value = MapToLongVarchar;
				return true;
			}
			if ((_comparer.Compare(key, "maptowvarchar") == 0)) {
				value = MapToWVarchar;
				return true;
			}
			if ((_comparer.Compare(key, "maximumcolumnsize") == 0)) {
				value = MaximumColumnSize;
				return true;
			}
			if ((_comparer.Compare(key, "maxlogfilesize") == 0)) {
				value = MaxLogFileSize;
				return true;
			}
			if ((_comparer.Compare(key, "maxrows") == 0)) {
				value = MaxRows;
				return true;
			}
			if ((_comparer.Compare(key, "messageserver") == 0)) {
				value = MessageServer;
				return true;
			}
			if ((_comparer.Compare(key, "offline") == 0)) {
				value = Offline;
				return true;
			}
			if ((_comparer.Compare(key, "other") == 0)) {
				value = Other;
				return true;
			}
			if ((_comparer.Compare(key, "pagesize") == 0)) {
				value = Pagesize;
				return true;
			}
			if ((_comparer.Compare(key, "password") == 0)) {
				value = Password;
				return true;
			}
			if ((_comparer.Compare(key, "proxyauthscheme") == 0)) {
				value = ProxyAuthScheme;
				return true;
			}
			if ((_comparer.Compare(key, "proxyautodetect") == 0)) {
				value = ProxyAutoDetect;
				return true;
			}
			if ((_comparer.Compare(key, "proxypassword") == 0)) {
				value = ProxyPassword;
				return true;
			}
			if ((_comparer.Compare(key, "proxyport") == 0)) {
				value = ProxyPort;
				return true;
			}
			if ((_comparer.Compare(key, "proxyserver") == 0)) {
				value = ProxyServer;
				return true;
			}
			if ((_comparer.Compare(key, "proxyssltype") == 0)) {
				value = ProxySSLType;
				return true;
			}
			if ((_comparer.Compare(key, "proxyuser") == 0)) {
				value = ProxyUser;
				return true;
			}
			if ((_comparer.Compare(key, "pseudocolumns") == 0)) {
				value = PseudoColumns;
				return true;
			}
			if ((_comparer.Compare(key, "querycache") == 0)) {
				value = QueryCache;
				return true;
			}
			if ((_comparer.Compare(key, "readonly") == 0)) {
				value = Readonly;
				return true;
			}
			if ((_comparer.Compare(key, "readtablefunction") == 0)) {
				value = ReadTableFunction;
				return true;
			}
			if ((_comparer.Compare(key, "rfcurl") == 0)) {
				value = RFCUrl;
				return true;
			}
			if ((_comparer.Compare(key, "rtk") == 0)) {
				value = RTK;
				return true;
			}
			if ((_comparer.Compare(key, "snclibpath") == 0)) {
				value = SNCLibPath;
				return true;
			}
			if ((_comparer.Compare(key, "sncmode") == 0)) {
				value = SNCMode;
				return true;
			}
			if ((_comparer.Compare(key, "sncname") == 0)) {
				value = SNCName;
				return true;
			}
			if ((_comparer.Compare(key, "sncpartnername") == 0)) {
				value = SNCPartnerName;
				return true;
			}
			if ((_comparer.Compare(key, "sncqop") == 0)) {
				value = SNCQop;
				return true;
			}
			if ((_comparer.Compare(key, "sslcert") == 0)) {
				value = SSLCert;
				return true;
			}
			if ((_comparer.Compare(key, "systemid") == 0)) {
				value = SystemId;
				return true;
			}
			if ((_comparer.Compare(key, "systemnumber") == 0)) {
				value = SystemNumber;
				return true;
			}
			if ((_comparer.Compare(key, "tables") == 0)) {
				value = Tables;
				return true;
			}
			if ((_comparer.Compare(key, "timeout") == 0)) {
				value = Timeout;
				return true;
			}
			if ((_comparer.Compare(key, "uppercaseidentifiers") == 0)) {
				value = UpperCaseIdentifiers;
				return true;
			}
			if ((_comparer.Compare(key, "user") == 0)) {
				value = User;
				return true;
			}
			if ((_comparer.Compare(key, "useunicoderfc") == 0)) {
				value = UseUnicodeRFC;
				return true;
			}
			if ((_comparer.Compare(key, "verbosity") == 0)) {
				value = Verbosity;
				return true;
			}
			// Unknown names end here. The indexer getter turns this false into the InvalidKeyword
			// exception.
			return false;
		}
		
		
		/// <summary>
		/// Creates the dictionary on first use, so a builder that never receives an extra option
		/// does not allocate one. After Clear nulls the field, the next access starts an empty
		/// dictionary. Keys are the normalized names TrySetValue produces, such as "maxprecision".
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties {
			get {
				if ((_undocumentedProperties == null)) {
					_undocumentedProperties = new Dictionary<string, string>();
				}
				return _undocumentedProperties;
			}
		}
		
		
		/// <summary>
		/// Built on first use from the built-in names plus any names in the connector setting
		/// UndocumentedProperties, then kept for the life of the instance. A change to that setting
		/// after the first lookup is not seen by this builder. Each configured name is lowercased
		/// and stripped of whitespace to match the key form TrySetValue compares; for example, "Max
		/// Precision" becomes "maxprecision". A name already present is added again, which Contains
		/// tolerates.
		/// </summary>
		private List<string> ProviderUndocumentedPropertyList {
			get {
				if ((_providerUndocumentedPropertyList == null)) {
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
					// A null or empty result leaves only the built-in names.
					string undocumentedPropertyString = OperationRegistry.connectorSettings.Get("UndocumentedProperties");
					if ((string.IsNullOrEmpty(undocumentedPropertyString) == false)) {
						// The setting is split on commas by HttpUtil.Split, and each piece it
						// returns is normalized below before being added.
						string[] undocumentedProperties = HttpUtil.Split(undocumentedPropertyString, true, ",");
						for (var i = 0; (i < undocumentedProperties.Length); i++) {
							string undocumentedProperty = undocumentedProperties[i];
							string undocumentedPropertyKey = System.Text.RegularExpressions.Regex.Replace(undocumentedProperty.ToLower(), @"\s+", string.Empty);
							_providerUndocumentedPropertyList.Add(undocumentedPropertyKey);
						}
					}
				}
				return _providerUndocumentedPropertyList;
			}
		}
		
		
		/// <summary>
		/// Returns a new list on each call, so names appended from configuration for one builder do
		/// not reach another instance's list. Entries are already lower case with no spaces, the
		/// form TrySetValue compares against.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList() {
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
		/// Routes one key/value pair to its typed property setter. It converts with
		/// Convert.ToBoolean for bool options and Convert.ToString for the rest, and the setter
		/// also updates the base dictionary under the display name. For example, ("max rows", 500)
		/// becomes MaxRows = "500" and base["Max Rows"] = "500". Typed names are checked before the
		/// extra list, so a name in both goes to the typed property.
		/// </summary>
		private bool TrySetValue(string key, object value) {
			// Remove all whitespace from property names
			key = System.Text.RegularExpressions.Regex.Replace(key, @"\s+", string.Empty).ToLowerInvariant();
			if ((_comparer.Compare(key, "autocache") == 0)) {
				// Convert.ToBoolean accepts a bool or the strings True and False in any case, and
				// gives false for null. Text such as "1" or "yes" throws FormatException before
				// the setter runs, so the field and base entry stay unchanged and the exception
				// leaves through the indexer.
				AutoCache = Convert.ToBoolean(value);
				return true;
			}
			if ((_comparer.Compare(key, "cacheconnection") == 0)) {
				// Convert.ToString turns a null value into an empty string, so string options set
				// through this path never hold null.
				CacheConnection = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "cachelocation") == 0)) {
				CacheLocation = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "cachemetadata") == 0)) {
				CacheMetadata = Convert.ToBoolean(value);
				return true;
			}
			if ((_comparer.Compare(key, "charset") == 0)) {
				Charset = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "client") == 0)) {
				Client = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "connectiontype") == 0)) {
				ConnectionType = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "destination") == 0)) {
				Destination = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "endiantype") == 0)) {
				EndianType = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "firewallpassword") == 0)) {
				FirewallPassword = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "firewallport") == 0)) {
				FirewallPort = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "firewallserver") == 0)) {
				FirewallServer = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "firewalltype") == 0)) {
				FirewallType = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "firewalluser") == 0)) {
				FirewallUser = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "gatewayhost") == 0)) {
				GatewayHost = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "gatewayservice") == 0)) {
				GatewayService = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "group") == 0)) {
				Group = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "host") == 0)) {
				Host = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "includedualtable") == 0)) {
				IncludeDualTable = Convert.ToBoolean(value);
				return true;
			}
			if ((_comparer.Compare(key, "initialvaluemode") == 0)) {
				InitialValueMode = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "language") == 0)) {
				Language = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "limitkeysize") == 0)) {
				LimitKeySize = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "location") == 0)) {
				Location = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "logfile") == 0)) {
				Logfile = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "maptoint") == 0)) {
				MapToInt = Convert.ToBoolean(value);
				return true;
			}
			if ((_comparer.Compare(key, "maptolongvarchar") == 0)) {
				MapToLongVarchar = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "maptowvarchar") == 0)) {
				MapToWVarchar = Convert.ToBoolean(value);
				return true;
			}
			if ((_comparer.Compare(key, "maximumcolumnsize") == 0)) {
				MaximumColumnSize = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "maxlogfilesize") == 0)) {
				MaxLogFileSize = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "maxrows") == 0)) {
				MaxRows = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "messageserver") == 0)) {
				MessageServer = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "offline") == 0)) {
				Offline = Convert.ToBoolean(value);
				return true;
			}
			if ((_comparer.Compare(key, "other") == 0)) {
				Other = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "pagesize") == 0)) {
				Pagesize = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "password") == 0)) {
				Password = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "proxyauthscheme") == 0)) {
				ProxyAuthScheme = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "proxyautodetect") == 0)) {
				ProxyAutoDetect = Convert.ToBoolean(value);
				return true;
			}
			if ((_comparer.Compare(key, "proxypassword") == 0)) {
				ProxyPassword = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "proxyport") == 0)) {
				ProxyPort = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "proxyserver") == 0)) {
				ProxyServer = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "proxyssltype") == 0)) {
				ProxySSLType = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "proxyuser") == 0)) {
				ProxyUser = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "pseudocolumns") == 0)) {
				PseudoColumns = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "querycache") == 0)) {
				QueryCache = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "readonly") == 0)) {
				Readonly = Convert.ToBoolean(value);
				return true;
			}
			if ((_comparer.Compare(key, "readtablefunction") == 0)) {
				ReadTableFunction = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "rfcurl") == 0)) {
				RFCUrl = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "rtk") == 0)) {
				RTK = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "snclibpath") == 0)) {
				SNCLibPath = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "sncmode") == 0)) {
				SNCMode = Convert.ToBoolean(value);
				return true;
			}
			if ((_comparer.Compare(key, "sncname") == 0)) {
				SNCName = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "sncpartnername") == 0)) {
				SNCPartnerName = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "sncqop") == 0)) {
				SNCQop = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "sslcert") == 0)) {
				SSLCert = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "systemid") == 0)) {
				SystemId = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "systemnumber") == 0)) {
				SystemNumber = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "tables") == 0)) {
				Tables = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "timeout") == 0)) {
				Timeout = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "uppercaseidentifiers") == 0)) {
				UpperCaseIdentifiers = Convert.ToBoolean(value);
				return true;
			}
			if ((_comparer.Compare(key, "user") == 0)) {
				User = Convert.ToString(value);
				return true;
			}
			if ((_comparer.Compare(key, "useunicoderfc") == 0)) {
				UseUnicodeRFC = Convert.ToBoolean(value);
				return true;
			}
			if ((_comparer.Compare(key, "verbosity") == 0)) {
				Verbosity = Convert.ToString(value);
				return true;
			}
			// The list entries are all lower case, like the key, so "cache command timeout" and
			// "CacheCommandTimeout" both match.
			if (ProviderUndocumentedPropertyList.Contains(key)) {
				// Extra options are stored only here, not in the base dictionary, so they are
				// absent from ConnectionString, Keys and TryGetValue. Setting the same name again
				// overwrites the earlier value.
				UndocumentedProperties[key] = Convert.ToString(value);
				return true;
			}
			// False makes the indexer setter throw the ArgumentException from InvalidKeyword.
			return false;
		}
	}
}
