/*
 * Holds 47 named connection settings as typed backing fields and mirrors each one as text into the
 * keyword store that DbConnectionStringBuilder keeps, so the base class can produce the connection
 * string. Every property setter writes its own field first and then calls SetValue, which stores
 * the text form under the spaced display name such as "Proxy Port". The indexer sends string keys
 * to TrySetValue and TryGetValue. These remove whitespace and match the compact name without
 * regard to case. Remove matches only the spaced names, and it restores a field's default only
 * when the base store also held the key. A key outside the 47 names is accepted only if it appears
 * in a provider list of extra names, and its value then goes to a separate dictionary instead of
 * the base store.
 */
namespace TorreDex
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Data.Common;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Text.RegularExpressions;
	using CalendarEvents;

	#region DbConnectionStringBuilder

	/// <summary>
	/// DefaultProperty marks OAuthClientId as the property a designer selects first. Each setting
	/// lives in two places: a typed backing field, and a text entry in the base keyword store. Code
	/// that changes one side must also change the other, or the two drift apart. That is why the
	/// property setters write both, and why Clear and Remove reset fields only together with
	/// base.Clear or base.Remove.
	/// </summary>
	[TypeConverterAttribute(typeof(GoogleAppsConnectionStringBuilderPropertySorter))]
	[DefaultPropertyAttribute("OAuthClientId")]
	public class GoogleAppsConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Chains to the string constructor with an empty string, which the ConnectionString setter
		/// replaces with the default text. Clear has already set Offline to false by then, so a new
		/// builder starts from "Offline=False".
		/// </summary>
		public GoogleAppsConnectionStringBuilder() : this(string.Empty)
		{
		}

		/// <summary>
		/// Filled on the first read of Keys and reused after that. It holds the spaced display
		/// names such as "Auto Cache", not the compact lowercase forms that TrySetValue compares
		/// against.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// Ordinal, case-blind comparison used by every key check in Remove, TryGetValue and
		/// TrySetValue, so "OFFLINE", "Offline" and "offline" all take the same branch. The field
		/// initializer runs before the constructor body, so the comparer exists before Clear or any
		/// setter can use it.
		/// </summary>
		private System.StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
		
		public GoogleAppsConnectionStringBuilder(string connString)
		{
			// Clear runs before the connection string is assigned, so every backing field, Offline
			// included, holds its default. GetDefaultConnectionString reads Offline when the input
			// is empty, so it must already be set.
			Clear();
			// A null or empty connString does not reach the base as is; the setter below swaps in
			// the default text instead.
			ConnectionString = connString;
		}

		/// <summary>
		/// Reads and writes go straight through to base.ConnectionString; the one addition is the
		/// fallback for empty input in the setter.
		/// </summary>
		public string ConnectionString
		{
			get 
			{
				return base.ConnectionString;
			}
			set
			{
				// Both null and "" take this branch, so a builder given no text still carries the
				// Offline keyword instead of an empty string.
				if(string.IsNullOrEmpty(value) )
				{
					base.ConnectionString = GetDefaultConnectionString();
				}
				else
				{
					base.ConnectionString = value;
				}
			}
		}

		/// <summary>
		/// Builds the fallback text from the current Offline value. Bool formatting capitalizes the
		/// word, so the result is "Offline=False" or "Offline=True", never lowercase.
		/// </summary>
		public string GetDefaultConnectionString()
		{
			return string.Format("Offline={0}", Offline);
		}
		
		#region declaration and mapping of members:
		
		//definition of members:
		private bool _AutoCache;
		/// <summary>
		/// Each backing field holds either the value its property last received or the default that
		/// Clear and Remove assign. The base keyword store holds the matching text. Getters read
		/// only these fields, never the base store.
		/// </summary>
		private string _CacheConnection;
		private string _CacheLocation;
		private bool _CacheMetadata;
		private string _Email;
		private string _FirewallPassword;
		private string _FirewallPort;
		private string _FirewallServer;
		private string _FirewallType;
		private string _FirewallUser;
		private bool _IncludeDualTable;
		private bool _KeepAlive;
		private string _LimitKeySize;
		private string _Location;
		private string _Logfile;
		private bool _MapToInt;
		private string _MapToLongVarchar;
		private bool _MapToWVarchar;
		private string _MaximumColumnSize;
		private string _MaxLogFileSize;
		private string _OAuthClientId;
		private string _OAuthClientSecret;
		private string _OAuthJWTCert;
		private string _OAuthJWTCertPassword;
		private string _OAuthJWTCertSubject;
		private string _OAuthJWTCertType;
		private string _OAuthJWTIssuer;
		private string _OAuthJWTSubject;
		/// <summary>
		/// GetDefaultConnectionString reads this field as well as the Offline property, which is
		/// why it needs a value before any empty connection string is applied.
		/// </summary>
		private bool _Offline;
		private string _Other;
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
		private string _RTK;
		private bool _ShowDeleted;
		private string _SSLCert;
		private string _Tables;
		private string _Timeout;
		private bool _UpperCaseIdentifiers;
		private string _Verbosity;
		/// <summary>
		/// Created lazily by UndocumentedProperties and set back to null by Clear. It holds values
		/// for extra keys that TrySetValue accepts from the provider list, keyed by their
		/// lowercase, space-free names.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;
		/// <summary>
		/// Built once, on the first extra-key lookup, and then kept for the life of the object;
		/// Clear leaves it alone.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;

		//mapping between the property and prop name
		public override System.Collections.ICollection Keys
		{
			// Returns only the 47 documented display names, in the same order as the backing
			// fields. Names accepted only through the extra provider list never appear here.
			get
			{
				// The list is built only while _validKeyWords is null, so every later read returns
				// the same collection object.
				if (_validKeyWords == null)
				{
					List<string> keywords = new List<string>();
				
					keywords.Add("Auto Cache");
					keywords.Add("Cache Connection");
					keywords.Add("Cache Location");
					keywords.Add("Cache Metadata");
					keywords.Add("Email");
					keywords.Add("Firewall Password");
					keywords.Add("Firewall Port");
					keywords.Add("Firewall Server");
					keywords.Add("Firewall Type");
					keywords.Add("Firewall User");
					keywords.Add("Include Dual Table");
					keywords.Add("Keep Alive");
					keywords.Add("Limit Key Size");
					keywords.Add("Location");
					keywords.Add("Logfile");
					keywords.Add("Map To Int");
					keywords.Add("Map To Long Varchar");
					keywords.Add("Map To WVarchar");
					keywords.Add("Maximum Column Size");
					keywords.Add("Max Log File Size");
					keywords.Add("OAuth Client Id");
					keywords.Add("OAuth Client Secret");
					keywords.Add("OAuth JWT Cert");
					keywords.Add("OAuth JWT Cert Password");
					keywords.Add("OAuth JWT Cert Subject");
					keywords.Add("OAuth JWT Cert Type");
					keywords.Add("OAuth JWT Issuer");
					keywords.Add("OAuth JWT Subject");
					keywords.Add("Offline");
					keywords.Add("Other");
					keywords.Add("Proxy Auth Scheme");
					keywords.Add("Proxy Auto Detect");
					keywords.Add("Proxy Password");
					keywords.Add("Proxy Port");
					keywords.Add("Proxy Server");
					keywords.Add("Proxy SSL Type");
					keywords.Add("Proxy User");
					keywords.Add("Pseudo Columns");
					keywords.Add("Query Cache");
					keywords.Add("Readonly");
					keywords.Add("RTK");
					keywords.Add("Show Deleted");
					keywords.Add("SSL Cert");
					keywords.Add("Tables");
					keywords.Add("Timeout");
					keywords.Add("Upper Case Identifiers");
					keywords.Add("Verbosity");
					// Wrapping the names in a ReadOnlyCollection keeps callers of Keys from adding
					// or removing names in the cached list.
					_validKeyWords = new ReadOnlyCollection<string>(keywords.ToArray());
				}
				return _validKeyWords;
			}
		}
		
		/// <summary>
		/// Every setting property follows this pattern. The setter stores the typed value, then
		/// SetValue writes its text under the spaced name, so AutoCache = true puts "True" under
		/// "Auto Cache". RefreshProperties.All tells a property grid to re-read all properties
		/// after an edit.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute( false )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[DisplayName("Auto Cache")]
		[Description("The AutoCache property controls automatic caching of data.")]
		[CategoryAttribute("Caching")]
		public bool AutoCache
		{
			get { return _AutoCache; }
			set 
			{ 
				_AutoCache = value; 
				SetValue("Auto Cache", value);
			}
		}
		
		/// <summary>
		/// A null assigned here stays null in the field. SetValue still stores "" in the base
		/// store, because Convert.ToString returns an empty string for a null object.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[Description("The connection string for the cache database.")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[DisplayName("Cache Connection")]
		[CategoryAttribute("Caching")]
		public string CacheConnection
		{
			get { return _CacheConnection; }
			set 
			{ 
				_CacheConnection = value; 
				SetValue("Cache Connection", value);
			}
		}
		
		/// <summary>
		/// Like the other text settings, the value is stored exactly as given; nothing in this
		/// class checks that the path exists or is well formed.
		/// </summary>
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[DisplayName("Cache Location")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[Description("Specifies the path to the cache when caching to a file.")]
		[CategoryAttribute("Caching")]
		public string CacheLocation
		{
			get { return _CacheLocation; }
			set 
			{ 
				_CacheLocation = value; 
				SetValue("Cache Location", value);
			}
		}
		
		/// <summary>
		/// A bool setting whose default is false. SetValue writes it as "True" or "False", and
		/// TryGetValue returns it as a boxed bool, not as text.
		/// </summary>
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[DisplayName("Cache Metadata")]
		[System.ComponentModel.DefaultValueAttribute( false )]
		[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		[CategoryAttribute("Caching")]
		public bool CacheMetadata
		{
			get { return _CacheMetadata; }
			set 
			{ 
				_CacheMetadata = value; 
				SetValue("Cache Metadata", value);
			}
		}
		
		/// <summary>
		/// The getter returns the field, so an Email set through the indexer comes back as the text
		/// Convert.ToString produced from the input value.
		/// </summary>
		[DisplayName("Email")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[Description("The email address of the Google account.")]
		[MyBrowsable()]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[CategoryAttribute("Authentication")]
		public string Email
		{
			get { return _Email; }
			set 
			{ 
				_Email = value; 
				SetValue("Email", value);
			}
		}
		
		/// <summary>
		/// PasswordPropertyText(true) makes a property grid mask the text on screen. The field and
		/// the base store still hold the value unchanged.
		/// </summary>
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[CategoryAttribute("Firewall")]
		[System.ComponentModel.PasswordPropertyTextAttribute(true)]
		[Description("A password, if authentication is required to connect through a firewall.")]
		[DisplayName("Firewall Password")]
		public string FirewallPassword
		{
			get { return _FirewallPassword; }
			set 
			{ 
				_FirewallPassword = value; 
				SetValue("Firewall Password", value);
			}
		}
		
		/// <summary>
		/// The port is kept as text. Nothing here parses it, so "8080" and "abc" are both stored as
		/// given.
		/// </summary>
		[DisplayName("Firewall Port")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[CategoryAttribute("Firewall")]
		public string FirewallPort
		{
			get { return _FirewallPort; }
			set 
			{ 
				_FirewallPort = value; 
				SetValue("Firewall Port", value);
			}
		}
		
		[CategoryAttribute("Firewall")]
		[DisplayName("Firewall Server")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		public string FirewallServer
		{
			get { return _FirewallServer; }
			set 
			{ 
				_FirewallServer = value; 
				SetValue("Firewall Server", value);
			}
		}
		
		/// <summary>
		/// Its default is "NONE", set by Clear and by a successful Remove("Firewall Type"), where
		/// most text settings default to "". The setter itself does not compare the value with the
		/// CandidateValue text.
		/// </summary>
		[CategoryAttribute("Firewall")]
		[DisplayName("Firewall Type")]
		[Description("The type of firewall to connect through.")]
		[System.ComponentModel.DefaultValueAttribute( "NONE" )]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[TypeConverter(typeof(GoogleAppsConnectionStringBuilderConverter))]
		public string FirewallType
		{
			get { return _FirewallType; }
			set 
			{ 
				_FirewallType = value; 
				SetValue("Firewall Type", value);
			}
		}
		
		[CategoryAttribute("Firewall")]
		[DisplayName("Firewall User")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[Description("The user name to authenticate with the firewall.")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public string FirewallUser
		{
			get { return _FirewallUser; }
			set 
			{ 
				_FirewallUser = value; 
				SetValue("Firewall User", value);
			}
		}
		
		/// <summary>
		/// The setter writes the bool to the base store as "True" or "False", so the connection
		/// string text for this key always uses that capitalization.
		/// </summary>
		[DisplayName("Include Dual Table")]
		[CategoryAttribute("")]
		[System.ComponentModel.DefaultValueAttribute( false )]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public bool IncludeDualTable
		{
			get { return _IncludeDualTable; }
			set 
			{ 
				_IncludeDualTable = value; 
				SetValue("Include Dual Table", value);
			}
		}
		
		/// <summary>
		/// One of three bool settings whose default is true, alongside MapToWVarchar and
		/// ProxyAutoDetect. A new builder, Clear and Remove all leave it true.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute( true )]
		[CategoryAttribute("")]
		[Description("The IMAP connection should be kept alive when this value is true.")]
		[DisplayName("Keep Alive")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public bool KeepAlive
		{
			get { return _KeepAlive; }
			set 
			{ 
				_KeepAlive = value; 
				SetValue("Keep Alive", value);
			}
		}
		
		/// <summary>
		/// Its default is the text "255". A value passed through the indexer goes through
		/// Convert.ToString, so an int 100 is stored as "100".
		/// </summary>
		[Description("The maximum length of a primary key column.")]
		[CategoryAttribute("")]
		[DisplayName("Limit Key Size")]
		[System.ComponentModel.DefaultValueAttribute( "255" )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public string LimitKeySize
		{
			get { return _LimitKeySize; }
			set 
			{ 
				_LimitKeySize = value; 
				SetValue("Limit Key Size", value);
			}
		}
		
		/// <summary>
		/// Stored as given. The Editor attribute affects only how a designer edits the value, not
		/// what the setter accepts.
		/// </summary>
		[DisplayName("Location")]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[CategoryAttribute("Schema")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[EditorAttribute(typeof (FolderSelector), typeof (System.Drawing.Design.UITypeEditor))]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public string Location
		{
			get { return _Location; }
			set 
			{ 
				_Location = value; 
				SetValue("Location", value);
			}
		}
		
		[DisplayName("Logfile")]
		[CategoryAttribute("Logging")]
		[EditorAttribute(typeof (FileSelector), typeof (System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[Description("A path to the log file.")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public string Logfile
		{
			get { return _Logfile; }
			set 
			{ 
				_Logfile = value; 
				SetValue("Logfile", value);
			}
		}
		
		/// <summary>
		/// Convert.ToBoolean in TrySetValue decides the field value when this key is set through
		/// the indexer, so "TRUE", "true" and "True" all give true.
		/// </summary>
		[DisplayName("Map To Int")]
		[CategoryAttribute("")]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
		[System.ComponentModel.DefaultValueAttribute( false )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public bool MapToInt
		{
			get { return _MapToInt; }
			set 
			{ 
				_MapToInt = value; 
				SetValue("Map To Int", value);
			}
		}
		
		/// <summary>
		/// Its default is the text "-1", and Clear and Remove assign the same string.
		/// </summary>
		[DisplayName("Map To Long Varchar")]
		[CategoryAttribute("")]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[System.ComponentModel.DefaultValueAttribute( "-1" )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public string MapToLongVarchar
		{
			get { return _MapToLongVarchar; }
			set 
			{ 
				_MapToLongVarchar = value; 
				SetValue("Map To Long Varchar", value);
			}
		}
		
		/// <summary>
		/// Its default is true, matching the DefaultValue attribute and the resets in Clear and
		/// Remove.
		/// </summary>
		[DisplayName("Map To WVarchar")]
		[CategoryAttribute("")]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
		[System.ComponentModel.DefaultValueAttribute( true )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public bool MapToWVarchar
		{
			get { return _MapToWVarchar; }
			set 
			{ 
				_MapToWVarchar = value; 
				SetValue("Map To WVarchar", value);
			}
		}
		
		/// <summary>
		/// Its default is the text "16000". Like LimitKeySize, it is kept as text and not checked
		/// as a number.
		/// </summary>
		[Description("The maximum column size.")]
		[CategoryAttribute("")]
		[DisplayName("Maximum Column Size")]
		[System.ComponentModel.DefaultValueAttribute( "16000" )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public string MaximumColumnSize
		{
			get { return _MaximumColumnSize; }
			set 
			{ 
				_MaximumColumnSize = value; 
				SetValue("Maximum Column Size", value);
			}
		}
		
		/// <summary>
		/// The size text, such as "10MB", is stored unparsed; nothing in this class interprets the
		/// unit.
		/// </summary>
		[DisplayName("Max Log File Size")]
		[CategoryAttribute("Logging")]
		[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public string MaxLogFileSize
		{
			get { return _MaxLogFileSize; }
			set 
			{ 
				_MaxLogFileSize = value; 
				SetValue("Max Log File Size", value);
			}
		}
		
		/// <summary>
		/// Marked by the class attribute as the default property for designers; otherwise it
		/// behaves like any other text setting.
		/// </summary>
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[CategoryAttribute("OAuth")]
		[DisplayName("OAuth Client Id")]
		[Description("The client Id assigned when you register your application with an OAuth authorization server.")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		public string OAuthClientId
		{
			get { return _OAuthClientId; }
			set 
			{ 
				_OAuthClientId = value; 
				SetValue("OAuth Client Id", value);
			}
		}
		
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[CategoryAttribute("OAuth")]
		[DisplayName("OAuth Client Secret")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[Description("The client secret assigned when you register your application with an OAuth authorization server.")]
		public string OAuthClientSecret
		{
			get { return _OAuthClientSecret; }
			set 
			{ 
				_OAuthClientSecret = value; 
				SetValue("OAuth Client Secret", value);
			}
		}
		
		/// <summary>
		/// The multiline editor lets a designer enter text that spans lines. That text goes into
		/// the field and, through SetValue, into the base store unchanged.
		/// </summary>
		[EditorAttribute(typeof (System.ComponentModel.Design.MultilineStringEditor), typeof (System.Drawing.Design.UITypeEditor))]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[Description("The JWT Certificate store.")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[CategoryAttribute("JWT OAuth")]
		[DisplayName("OAuth JWT Cert")]
		public string OAuthJWTCert
		{
			get { return _OAuthJWTCert; }
			set 
			{ 
				_OAuthJWTCert = value; 
				SetValue("OAuth JWT Cert", value);
			}
		}
		
		[CategoryAttribute("JWT OAuth")]
		[Description("The password for the OAuth JWT certificate.")]
		[DisplayName("OAuth JWT Cert Password")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[System.ComponentModel.PasswordPropertyTextAttribute(true)]
		public string OAuthJWTCertPassword
		{
			get { return _OAuthJWTCertPassword; }
			set 
			{ 
				_OAuthJWTCertPassword = value; 
				SetValue("OAuth JWT Cert Password", value);
			}
		}
		
		/// <summary>
		/// Its default is "*" rather than "", restored by Clear and by a successful Remove("OAuth
		/// JWT Cert Subject").
		/// </summary>
		[Description("The subject of the OAuth JWT certificate.")]
		[DisplayName("OAuth JWT Cert Subject")]
		[CategoryAttribute("JWT OAuth")]
		[System.ComponentModel.DefaultValueAttribute( "*" )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public string OAuthJWTCertSubject
		{
			get { return _OAuthJWTCertSubject; }
			set 
			{ 
				_OAuthJWTCertSubject = value; 
				SetValue("OAuth JWT Cert Subject", value);
			}
		}
		
		/// <summary>
		/// Stored as given; the setter does not compare it with the CandidateValue list, and its
		/// default is "".
		/// </summary>
		[DisplayName("OAuth JWT Cert Type")]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
		[Description("The type of key store containing the JWT Certificate.")]
		[CategoryAttribute("JWT OAuth")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[TypeConverter(typeof(GoogleAppsConnectionStringBuilderConverter))]
		public string OAuthJWTCertType
		{
			get { return _OAuthJWTCertType; }
			set 
			{ 
				_OAuthJWTCertType = value; 
				SetValue("OAuth JWT Cert Type", value);
			}
		}
		
		[DisplayName("OAuth JWT Issuer")]
		[Description("The issuer of the Java Web Token.")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[CategoryAttribute("JWT OAuth")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		public string OAuthJWTIssuer
		{
			get { return _OAuthJWTIssuer; }
			set 
			{ 
				_OAuthJWTIssuer = value; 
				SetValue("OAuth JWT Issuer", value);
			}
		}
		
		[Description("The user subject for which the application is requesting delegated access.")]
		[DisplayName("OAuth JWT Subject")]
		[CategoryAttribute("JWT OAuth")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public string OAuthJWTSubject
		{
			get { return _OAuthJWTSubject; }
			set 
			{ 
				_OAuthJWTSubject = value; 
				SetValue("OAuth JWT Subject", value);
			}
		}
		
		/// <summary>
		/// GetDefaultConnectionString reads this value. Setting Offline = true and then assigning
		/// an empty ConnectionString therefore produces "Offline=True" as the fallback text.
		/// </summary>
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[System.ComponentModel.DefaultValueAttribute( false )]
		[CategoryAttribute("Caching")]
		[DisplayName("Offline")]
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		public bool Offline
		{
			get { return _Offline; }
			set 
			{ 
				_Offline = value; 
				SetValue("Offline", value);
			}
		}
		
		/// <summary>
		/// The value is kept as one text entry under "Other"; this class does not split it into
		/// separate keywords.
		/// </summary>
		[DisplayName("Other")]
		[CategoryAttribute("")]
		[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		public string Other
		{
			get { return _Other; }
			set 
			{ 
				_Other = value; 
				SetValue("Other", value);
			}
		}
		
		/// <summary>
		/// Its default in Clear and Remove is "", whatever the Description text says. The setter
		/// stores any value without checking it.
		/// </summary>
		[CategoryAttribute("Proxy")]
		[TypeConverter(typeof(GoogleAppsConnectionStringBuilderConverter))]
		[DisplayName("Proxy Auth Scheme")]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[Description("The proxy server authorization scheme (default: BASIC).")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		public string ProxyAuthScheme
		{
			get { return _ProxyAuthScheme; }
			set 
			{ 
				_ProxyAuthScheme = value; 
				SetValue("Proxy Auth Scheme", value);
			}
		}
		
		/// <summary>
		/// Defaults to true in every reset path, so a builder starts with this switch on until a
		/// false value is set.
		/// </summary>
		[DisplayName("Proxy Auto Detect")]
		[CategoryAttribute("Proxy")]
		[System.ComponentModel.DefaultValueAttribute( true )]
		[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public bool ProxyAutoDetect
		{
			get { return _ProxyAutoDetect; }
			set 
			{ 
				_ProxyAutoDetect = value; 
				SetValue("Proxy Auto Detect", value);
			}
		}
		
		/// <summary>
		/// Masked in a property grid by PasswordPropertyText; stored unchanged in the field and the
		/// base store.
		/// </summary>
		[CategoryAttribute("Proxy")]
		[DisplayName("Proxy Password")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[Description("A password, if authenticating with a proxy server.")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[System.ComponentModel.PasswordPropertyTextAttribute(true)]
		public string ProxyPassword
		{
			get { return _ProxyPassword; }
			set 
			{ 
				_ProxyPassword = value; 
				SetValue("Proxy Password", value);
			}
		}
		
		[Description("The TCP port for the proxy ProxyServer (default: 80).")]
		[DisplayName("Proxy Port")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[CategoryAttribute("Proxy")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public string ProxyPort
		{
			get { return _ProxyPort; }
			set 
			{ 
				_ProxyPort = value; 
				SetValue("Proxy Port", value);
			}
		}
		
		[DisplayName("Proxy Server")]
		[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		[CategoryAttribute("Proxy")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public string ProxyServer
		{
			get { return _ProxyServer; }
			set 
			{ 
				_ProxyServer = value; 
				SetValue("Proxy Server", value);
			}
		}
		
		/// <summary>
		/// Its default is "". The setter does not compare the value with the CandidateValue text.
		/// </summary>
		[TypeConverter(typeof(GoogleAppsConnectionStringBuilderConverter))]
		[CategoryAttribute("Proxy")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[DisplayName("Proxy SSL Type")]
		public string ProxySSLType
		{
			get { return _ProxySSLType; }
			set 
			{ 
				_ProxySSLType = value; 
				SetValue("Proxy SSL Type", value);
			}
		}
		
		[CategoryAttribute("Proxy")]
		[DisplayName("Proxy User")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[Description("A user name, if authentication is to be used for the proxy.")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public string ProxyUser
		{
			get { return _ProxyUser; }
			set 
			{ 
				_ProxyUser = value; 
				SetValue("Proxy User", value);
			}
		}
		
		[DisplayName("Pseudo Columns")]
		[CategoryAttribute("")]
		[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public string PseudoColumns
		{
			get { return _PseudoColumns; }
			set 
			{ 
				_PseudoColumns = value; 
				SetValue("Pseudo Columns", value);
			}
		}
		
		/// <summary>
		/// Kept as text, so a duration such as "30" is stored without being parsed into seconds
		/// here.
		/// </summary>
		[CategoryAttribute("Caching")]
		[DisplayName("Query Cache")]
		[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		public string QueryCache
		{
			get { return _QueryCache; }
			set 
			{ 
				_QueryCache = value; 
				SetValue("Query Cache", value);
			}
		}
		
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[CategoryAttribute("")]
		[DisplayName("Readonly")]
		[Description("You can use this property to enforce read-only access to Google from the provider.")]
		[System.ComponentModel.DefaultValueAttribute( false )]
		public bool Readonly
		{
			get { return _Readonly; }
			set 
			{ 
				_Readonly = value; 
				SetValue("Readonly", value);
			}
		}
		
		[Description("The runtime key used for licensing.")]
		[CategoryAttribute("")]
		[DisplayName("RTK")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public string RTK
		{
			get { return _RTK; }
			set 
			{ 
				_RTK = value; 
				SetValue("RTK", value);
			}
		}
		
		[DisplayName("Show Deleted")]
		[CategoryAttribute("")]
		[System.ComponentModel.DefaultValueAttribute( false )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[Description("Whether or not to show deleted events.")]
		public bool ShowDeleted
		{
			get { return _ShowDeleted; }
			set 
			{ 
				_ShowDeleted = value; 
				SetValue("Show Deleted", value);
			}
		}
		
		[EditorAttribute(typeof (System.ComponentModel.Design.MultilineStringEditor), typeof (System.Drawing.Design.UITypeEditor))]
		[CategoryAttribute("")]
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[DisplayName("SSL Cert")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[Description("The certificate to be accepted from the server when connecting using SSL.")]
		public string SSLCert
		{
			get { return _SSLCert; }
			set 
			{ 
				_SSLCert = value; 
				SetValue("SSL Cert", value);
			}
		}
		
		[System.ComponentModel.DefaultValueAttribute( "" )]
		[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[CategoryAttribute("Schema")]
		[DisplayName("Tables")]
		public string Tables
		{
			get { return _Tables; }
			set 
			{ 
				_Tables = value; 
				SetValue("Tables", value);
			}
		}
		
		/// <summary>
		/// Its default is the text "60". The compact name "timeout" is matched by this property's
		/// branch in TrySetValue before the extra-name list is checked.
		/// </summary>
		[CategoryAttribute("")]
		[DisplayName("Timeout")]
		[System.ComponentModel.DefaultValueAttribute( "60" )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		public string Timeout
		{
			get { return _Timeout; }
			set 
			{ 
				_Timeout = value; 
				SetValue("Timeout", value);
			}
		}
		
		[DisplayName("Upper Case Identifiers")]
		[CategoryAttribute("")]
		[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[System.ComponentModel.DefaultValueAttribute( false )]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public bool UpperCaseIdentifiers
		{
			get { return _UpperCaseIdentifiers; }
			set 
			{ 
				_UpperCaseIdentifiers = value; 
				SetValue("Upper Case Identifiers", value);
			}
		}
		
		/// <summary>
		/// Its default is the text "1". Any text is accepted and stored.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute( "1" )]
		[CategoryAttribute("Logging")]
		[DisplayName("Verbosity")]
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[RefreshPropertiesAttribute( RefreshProperties.All )]
		public string Verbosity
		{
			get { return _Verbosity; }
			set 
			{ 
				_Verbosity = value; 
				SetValue("Verbosity", value);
			}
		}

		/// <summary>
		/// Both directions resolve names with whitespace removed and case ignored, so
		/// builder["proxy port"] and builder["ProxyPort"] reach the same property. A name that is
		/// not known throws the ArgumentException built by InvalidKeyword.
		/// </summary>
		public override object this[string key]
		{
			get
			{
				object value = null;
				// TryGetValue reads the typed property, so a bool setting comes back as a boxed
				// bool, not as the text held in the base store.
				if (this.TryGetValue(key, out value))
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
				// For example, this["Proxy Port"] = 8080 becomes "proxyport" and sets ProxyPort to
				// "8080", and SetValue then stores "8080" under "Proxy Port". Extra provider keys
				// also return true here, so they never throw.
				if (!TrySetValue(key, value))
				{
					throw InvalidKeyword(key);
				}
			}
		}
		
		/// <summary>
		/// This resets the backing fields, the extra-key dictionary and the base keyword store. The
		/// values match the
		/// DefaultValue attributes and the Remove branches. 
		/// </summary>
		public override void Clear()
		{
			// base.Clear empties the keyword store first. The resets below assign fields directly
			// instead of through properties, so nothing is written back, and afterwards the
			// connection string is empty rather than listing defaults.
			base.Clear();
			_AutoCache = false;
			_CacheConnection = "";
			_CacheLocation = "";
			_CacheMetadata = false;
			_Email = "";
			_FirewallPassword = "";
			_FirewallPort = "";
			_FirewallServer = "";
			_FirewallType = "NONE";
			_FirewallUser = "";
			_IncludeDualTable = false;
			_KeepAlive = true;
			_LimitKeySize = "255";
			_Location = "";
			_Logfile = "";
			_MapToInt = false;
			_MapToLongVarchar = "-1";
			_MapToWVarchar = true;
			_MaximumColumnSize = "16000";
			_MaxLogFileSize = "";
			_OAuthClientId = "";
			_OAuthClientSecret = "";
			_OAuthJWTCert = "";
			_OAuthJWTCertPassword = "";
			_OAuthJWTCertSubject = "*";
			_OAuthJWTCertType = "";
			_OAuthJWTIssuer = "";
			_OAuthJWTSubject = "";
			_Offline = false;
			_Other = "";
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
			_ShowDeleted = false;
			_SSLCert = "";
			_Tables = "";
			_Timeout = "60";
			_UpperCaseIdentifiers = false;
			_Verbosity = "1";
			// Drops every extra key value. UndocumentedProperties builds a fresh dictionary on its
			// next access, while the cached provider name list survives.
			_undocumentedProperties = null;
		}

		/// <summary>
		/// Matches the key only against the spaced display names, ignoring case. Remove("keep
		/// alive") works, but Remove("KeepAlive") returns false even though the indexer accepts
		/// that form. Each branch resets the field without calling SetValue, so no default text is
		/// written back into the base store. Extra provider keys are not removed here.
		/// </summary>
		public override bool Remove(string key)
		{
			// The && order means base.Remove runs only after the name matches. If the name matches
			// but the base store lacks the key, this branch is skipped, the field keeps its value,
			// and the checks continue.
			if(_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key))
			{
				_AutoCache = false;
				return true;
			}
			if(_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key))
			{
				_CacheConnection = "";
				return true;
			}
			if(_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key))
			{
				_CacheLocation = "";
				return true;
			}
			if(_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key))
			{
				_CacheMetadata = false;
				return true;
			}
			if(_comparer.Compare(key, "Email") == 0 && base.Remove(key))
			{
				_Email = "";
				return true;
			}
			if(_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key))
			{
				_FirewallPassword = "";
				return true;
			}
			if(_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key))
			{
				_FirewallPort = "";
				return true;
			}
			if(_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key))
			{
				_FirewallServer = "";
				return true;
			}
			if(_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key))
			{
				_FirewallType = "NONE";
				return true;
			}
			if(_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key))
			{
				_FirewallUser = "";
				return true;
			}
			if(_comparer.Compare(key, "Include Dual Table") == 0 && base.Remove(key))
			{
				_IncludeDualTable = false;
				return true;
			}
			if(_comparer.Compare(key, "Keep Alive") == 0 && base.Remove(key))
			{
				_KeepAlive = true;
				return true;
			}
			if(_comparer.Compare(key, "Limit Key Size") == 0 && base.Remove(key))
			{
				_LimitKeySize = "255";
				return true;
			}
			if(_comparer.Compare(key, "Location") == 0 && base.Remove(key))
			{
				_Location = "";
				return true;
			}
			if(_comparer.Compare(key, "Logfile") == 0 && base.Remove(key))
			{
				_Logfile = "";
				return true;
			}
			if(_comparer.Compare(key, "Map To Int") == 0 && base.Remove(key))
			{
				_MapToInt = false;
				return true;
			}
			if(_comparer.Compare(key, "Map To Long Varchar") == 0 && base.Remove(key))
			{
				_MapToLongVarchar = "-1";
				return true;
			}
			if(_comparer.Compare(key, "Map To WVarchar") == 0 && base.Remove(key))
			{
				_MapToWVarchar = true;
				return true;
			}
			if(_comparer.Compare(key, "Maximum Column Size") == 0 && base.Remove(key))
			{
				_MaximumColumnSize = "16000";
				return true;
			}
			if(_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key))
			{
				_MaxLogFileSize = "";
				return true;
			}
			if(_comparer.Compare(key, "OAuth Client Id") == 0 && base.Remove(key))
			{
				_OAuthClientId = "";
				return true;
			}
			if(_comparer.Compare(key, "OAuth Client Secret") == 0 && base.Remove(key))
			{
				_OAuthClientSecret = "";
				return true;
			}
			if(_comparer.Compare(key, "OAuth JWT Cert") == 0 && base.Remove(key))
			{
				_OAuthJWTCert = "";
				return true;
			}
			if(_comparer.Compare(key, "OAuth JWT Cert Password") == 0 && base.Remove(key))
			{
				_OAuthJWTCertPassword = "";
				return true;
			}
			if(_comparer.Compare(key, "OAuth JWT Cert Subject") == 0 && base.Remove(key))
			{
				_OAuthJWTCertSubject = "*";
				return true;
			}
			if(_comparer.Compare(key, "OAuth JWT Cert Type") == 0 && base.Remove(key))
			{
				_OAuthJWTCertType = "";
				return true;
			}
			if(_comparer.Compare(key, "OAuth JWT Issuer") == 0 && base.Remove(key))
			{
				_OAuthJWTIssuer = "";
				return true;
			}
			if(_comparer.Compare(key, "OAuth JWT Subject") == 0 && base.Remove(key))
			{
				_OAuthJWTSubject = "";
				return true;
			}
			if(_comparer.Compare(key, "Offline") == 0 && base.Remove(key))
			{
				_Offline = false;
				return true;
			}
			if(_comparer.Compare(key, "Other") == 0 && base.Remove(key))
			{
				_Other = "";
				return true;
			}
			if(_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key))
			{
				_ProxyAuthScheme = "";
				return true;
			}
			if(_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key))
			{
				_ProxyAutoDetect = true;
				return true;
			}
			if(_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key))
			{
				_ProxyPassword = "";
				return true;
			}
			if(_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key))
			{
				_ProxyPort = "";
				return true;
			}
			if(_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key))
			{
				_ProxyServer = "";
				return true;
			}
			if(_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key))
			{
				_ProxySSLType = "";
				return true;
			}
			if(_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key))
			{
				_ProxyUser = "";
				return true;
			}
			if(_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key))
			{
				_PseudoColumns = "";
				return true;
			}
			if(_comparer.Compare(key, "Query Cache") == 0 && base.Remove(key))
			{
				_QueryCache = "";
				return true;
			}
			if(_comparer.Compare(key, "Readonly") == 0 && base.Remove(key))
			{
				_Readonly = false;
				return true;
			}
			if(_comparer.Compare(key, "RTK") == 0 && base.Remove(key))
			{
				_RTK = "";
				return true;
			}
			if(_comparer.Compare(key, "Show Deleted") == 0 && base.Remove(key))
			{
				_ShowDeleted = false;
				return true;
			}
			if(_comparer.Compare(key, "SSL Cert") == 0 && base.Remove(key))
			{
				_SSLCert = "";
				return true;
			}
			if(_comparer.Compare(key, "Tables") == 0 && base.Remove(key))
			{
				_Tables = "";
				return true;
			}
			if(_comparer.Compare(key, "Timeout") == 0 && base.Remove(key))
			{
				_Timeout = "60";
				return true;
			}
			if(_comparer.Compare(key, "Upper Case Identifiers") == 0 && base.Remove(key))
			{
				_UpperCaseIdentifiers = false;
				return true;
			}
			if(_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key))
			{
				_Verbosity = "1";
				return true;
			}
			// Reached for names outside the 47 spaced forms, for compact or extra keys, and for
			// known names that the base store did not hold.
			return false;
		}

		/// <summary>
		/// The exception is returned rather than thrown, so the caller chooses where to throw it.
		/// The message is passed through Localization.Format.
		/// </summary>
		private Exception InvalidKeyword(string keyword)
		{
			// TryGetValue and TrySetValue reassign only their own copy of the key, so the message
			// shows the caller's original spelling and spacing.
			return new ArgumentException(Localization.Format("Keyword not supported: '{0}'", new object[] { keyword }));
		}

		/// <summary>
		/// Writes through base[key] rather than this[key]. This keeps it from re-entering
		/// TrySetValue, which would call the property setter and recurse. Convert.ToString turns
		/// bools into "True" or "False" and null into "", so the base store receives only text.
		/// </summary>
		private void SetValue(string key, object value)
		{
			base[key] = Convert.ToString(value);
		}

		/// <summary>
		/// Removes all whitespace, then compares the compact name with case ignored. For example,
		/// "Cache  Location" becomes "CacheLocation" and matches "cachelocation". The value comes
		/// from the backing field through the property. Extra keys held in UndocumentedProperties
		/// are not searched, so they report false and the indexer getter throws for them. A null
		/// key makes Regex.Replace throw ArgumentNullException.
		/// </summary>
		public override bool TryGetValue(string key, out object value)
		{
			key = Regex.Replace(key, @"\s+", string.Empty);
			// Cleared first so that a false result always leaves value null.
			value = null;
			if(_comparer.Compare(key, "autocache") == 0)
			{
				value = AutoCache;
				return true;
			}
			if(_comparer.Compare(key, "cacheconnection") == 0)
			{
				value = CacheConnection;
				return true;
			}
			if(_comparer.Compare(key, "cachelocation") == 0)
			{
				value = CacheLocation;
				return true;
			}
			if(_comparer.Compare(key, "cachemetadata") == 0)
			{
				value = CacheMetadata;
				return true;
			}
			if(_comparer.Compare(key, "email") == 0)
			{
				value = Email;
				return true;
			}
			if(_comparer.Compare(key, "firewallpassword") == 0)
			{
				value = FirewallPassword;
				return true;
			}
			if(_comparer.Compare(key, "firewallport") == 0)
			{
				value = FirewallPort;
				return true;
			}
			if(_comparer.Compare(key, "firewallserver") == 0)
			{
				value = FirewallServer;
				return true;
			}
			if(_comparer.Compare(key, "firewalltype") == 0)
			{
				value = FirewallType;
				return true;
			}
			if(_comparer.Compare(key, "firewalluser") == 0)
			{
				value = FirewallUser;
				return true;
			}
			if(_comparer.Compare(key, "includedualtable") == 0)
			{
				value = IncludeDualTable;
				return true;
			}
			if(_comparer.Compare(key, "keepalive") == 0)
			{
				value = KeepAlive;
				return true;
			}
			if(_comparer.Compare(key, "limitkeysize") == 0)
			{
				value = LimitKeySize;
				return true;
			}
			if(_comparer.Compare(key, "location") == 0)
			{
				value = Location;
				return true;
			}
			if(_comparer.Compare(key, "logfile") == 0)
			{
				value = Logfile;
				return true;
			}
			if(_comparer.Compare(key, "maptoint") == 0)
			{
				value = MapToInt;
				return true;
			}
			if(_comparer.Compare(key, "maptolongvarchar") == 0)
			{
				value = MapToLongVarchar;
				return true;
			}
			if(_comparer.Compare(key, "maptowvarchar") == 0)
			{
				value = MapToWVarchar;
				return true;
			}
			if(_comparer.Compare(key, "maximumcolumnsize") == 0)
			{
				value = MaximumColumnSize;
				return true;
			}
			if(_comparer.Compare(key, "maxlogfilesize") == 0)
			{
				value = MaxLogFileSize;
				return true;
			}
			if(_comparer.Compare(key, "oauthclientid") == 0)
			{
				value = OAuthClientId;
				return true;
			}
			if(_comparer.Compare(key, "oauthclientsecret") == 0)
			{
				value = OAuthClientSecret;
				return true;
			}
			if(_comparer.Compare(key, "oauthjwtcert") == 0)
			{
				value = OAuthJWTCert;
				return true;
			}
			if(_comparer.Compare(key, "oauthjwtcertpassword") == 0)
			{
				value = OAuthJWTCertPassword;
				return true;
			}
			if(_comparer.Compare(key, "oauthjwtcertsubject") == 0)
			{
				value = OAuthJWTCertSubject;
				return true;
			}
			if(_comparer.Compare(key, "oauthjwtcerttype") == 0)
			{
				value = OAuthJWTCertType;
				return true;
			}
			if(_comparer.Compare(key, "oauthjwtissuer") == 0)
			{
				value = OAuthJWTIssuer;
				return true;
			}
			if(_comparer.Compare(key, "oauthjwtsubject") == 0)
			{
				value = OAuthJWTSubject;
				return true;
			}
			if(_comparer.Compare(key, "offline") == 0)
			{
				value = Offline;
				return true;
			}
			if(_comparer.Compare(key, "other") == 0)
			{
				value = Other;
				return true;
			}
			if(_comparer.Compare(key, "proxyauthscheme") == 0)
			{
				value = ProxyAuthScheme;
				return true;
			}
			if(_comparer.Compare(key, "proxyautodetect") == 0)
			{
				value = ProxyAutoDetect;
				return true;
			}
			if(_comparer.Compare(key, "proxypassword") == 0)
			{
				value = ProxyPassword;
				return true;
			}
			if(_comparer.Compare(key, "proxyport") == 0)
			{
				value = ProxyPort;
				return true;
			}
			if(_comparer.Compare(key, "proxyserver") == 0)
			{
				value = ProxyServer;
				return true;
			}
			if(_comparer.Compare(key, "proxyssltype") == 0)
			{
				value = ProxySSLType;
				return true;
			}
			if(_comparer.Compare(key, "proxyuser") == 0)
			{
				value = ProxyUser;
				return true;
			}
			if(_comparer.Compare(key, "pseudocolumns") == 0)
			{
				value = PseudoColumns;
				return true;
			}
			if(_comparer.Compare(key, "querycache") == 0)
			{
				value = QueryCache;
				return true;
			}
			if(_comparer.Compare(key, "readonly") == 0)
			{
				value = Readonly;
				return true;
			}
			if(_comparer.Compare(key, "rtk") == 0)
			{
				value = RTK;
				return true;
			}
			if(_comparer.Compare(key, "showdeleted") == 0)
			{
				value = ShowDeleted;
				return true;
			}
			if(_comparer.Compare(key, "sslcert") == 0)
			{
				value = SSLCert;
				return true;
			}
			if(_comparer.Compare(key, "tables") == 0)
			{
				value = Tables;
				return true;
			}
			if(_comparer.Compare(key, "timeout") == 0)
			{
				value = Timeout;
				return true;
			}
			if(_comparer.Compare(key, "uppercaseidentifiers") == 0)
			{
				value = UpperCaseIdentifiers;
				return true;
			}
			if(_comparer.Compare(key, "verbosity") == 0)
			{
				value = Verbosity;
				return true;
			}
			// Only the 47 documented names reach a true result.
			return false;
		}

		/// <summary>
		/// Creates the dictionary on first access, including after Clear has set it to null, so
		/// callers never get null. Values stored here stay out of the base keyword store, so they
		/// do not appear in ConnectionString.
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties
		{
			get
			{
				if(_undocumentedProperties == null)
				{
					_undocumentedProperties = new Dictionary<string, string>();
				}
				return _undocumentedProperties;
			}
		}

		private List<string> ProviderUndocumentedPropertyList
		{
			get
			{
				// Built once. Later calls return the same list, so changes to the provider setting
				// after the first lookup are not seen.
				if (_providerUndocumentedPropertyList == null)
				{
					// The defaults go in first, and the provider's names are appended after them.
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();

					string undocProps = App.Items.ProviderSettings.p.U("UndocumentedProperties");
					// A null or empty setting leaves only the default names.
					if (!string.IsNullOrEmpty(undocProps))
					{
						string[] undocPropsList = StringUtil.Split(undocProps, true, ",");
						foreach(string undocProp in undocPropsList)
						{
							// change to lowercase and remove spaces:
							string clearToken = Regex.Replace(undocProp.ToLower(), @"\s+", string.Empty);
							// Each token is lowercased and stripped of whitespace, so " Max Rows"
							// becomes "maxrows", the same form TrySetValue gives its key.
							// Duplicates are kept, and Contains still returns true for them.
							_providerUndocumentedPropertyList.Add(clearToken);
						}
					}
				}
				
				return _providerUndocumentedPropertyList;
			}
		}

		/// <summary>
		/// Returns a new list on each call, so the caller can append to it without changing what
		/// later calls return. Every entry is already lowercase with no spaces, the form used for
		/// matching.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList()
		{
			// make properties that are already defined into lowercase without space for comparison.
			List<string> definedPropList = new List<string>(new string[] 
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
				"timeout",
			});
			return definedPropList;
		}
		/// <summary>
		/// Normalizes the key by removing whitespace and lowercasing with invariant rules. It then
		/// tries the 47 documented names before the extra-name list. Bool settings use
		/// Convert.ToBoolean, which accepts bools, "true"/"false" in any case and numbers (nonzero
		/// is true); other text such as "yes" throws FormatException out through the indexer
		/// setter. It returns false only for names in neither set.
		/// </summary>
		private bool TrySetValue(string key, object value)
		{
			key = Regex.Replace(key, @"\s+", string.Empty).ToLowerInvariant();
			if(_comparer.Compare(key, "autocache") == 0)
			{
				// A null value gives false here, because Convert.ToBoolean returns false for a
				// null object.
				AutoCache = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "cacheconnection") == 0)
			{
				// A null value becomes "" through Convert.ToString, so the field is never set to
				// null by this path.
				CacheConnection = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "cachelocation") == 0)
			{
				CacheLocation = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "cachemetadata") == 0)
			{
				CacheMetadata = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "email") == 0)
			{
				Email = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "firewallpassword") == 0)
			{
				FirewallPassword = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "firewallport") == 0)
			{
				FirewallPort = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "firewallserver") == 0)
			{
				FirewallServer = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "firewalltype") == 0)
			{
				FirewallType = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "firewalluser") == 0)
			{
				FirewallUser = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "includedualtable") == 0)
			{
				IncludeDualTable = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "keepalive") == 0)
			{
				KeepAlive = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "limitkeysize") == 0)
			{
				LimitKeySize = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "location") == 0)
			{
				Location = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "logfile") == 0)
			{
				Logfile = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "maptoint") == 0)
			{
				MapToInt = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "maptolongvarchar") == 0)
			{
				MapToLongVarchar = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "maptowvarchar") == 0)
			{
				MapToWVarchar = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "maximumcolumnsize") == 0)
			{
				MaximumColumnSize = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "maxlogfilesize") == 0)
			{
				MaxLogFileSize = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "oauthclientid") == 0)
			{
				OAuthClientId = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "oauthclientsecret") == 0)
			{
				OAuthClientSecret = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "oauthjwtcert") == 0)
			{
				OAuthJWTCert = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "oauthjwtcertpassword") == 0)
			{
				OAuthJWTCertPassword = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "oauthjwtcertsubject") == 0)
			{
				OAuthJWTCertSubject = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "oauthjwtcerttype") == 0)
			{
				OAuthJWTCertType = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "oauthjwtissuer") == 0)
			{
				OAuthJWTIssuer = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "oauthjwtsubject") == 0)
			{
				OAuthJWTSubject = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "offline") == 0)
			{
				Offline = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "other") == 0)
			{
				Other = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "proxyauthscheme") == 0)
			{
				ProxyAuthScheme = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "proxyautodetect") == 0)
			{
				ProxyAutoDetect = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "proxypassword") == 0)
			{
				ProxyPassword = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "proxyport") == 0)
			{
				ProxyPort = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "proxyserver") == 0)
			{
				ProxyServer = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "proxyssltype") == 0)
			{
				ProxySSLType = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "proxyuser") == 0)
			{
				ProxyUser = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "pseudocolumns") == 0)
			{
				PseudoColumns = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "querycache") == 0)
			{
				QueryCache = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "readonly") == 0)
			{
				Readonly = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "rtk") == 0)
			{
				RTK = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "showdeleted") == 0)
			{
				ShowDeleted = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "sslcert") == 0)
			{
				SSLCert = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "tables") == 0)
			{
				Tables = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "timeout") == 0)
			{
				Timeout = Convert.ToString(value);
				return true;
			}
			if(_comparer.Compare(key, "uppercaseidentifiers") == 0)
			{
				UpperCaseIdentifiers = Convert.ToBoolean(value);
				return true;
			}
			if(_comparer.Compare(key, "verbosity") == 0)
			{
				Verbosity = Convert.ToString(value);
				return true;
			}
			// The stripped key is lowercased, like the list entries, before it is looked up.
			if(ProviderUndocumentedPropertyList.Contains(key))
			{
				// The dictionary key is the normalized name, so "Max Rows" and "maxrows" write the
				// same entry, and the later write replaces the earlier one. The value is kept as
				// text only.
				UndocumentedProperties[key] = Convert.ToString(value);
				return true;
			}


			// Unknown names end here without changing any field, the base store or the extra
			// dictionary; the indexer turns this result into an ArgumentException.
			return false;
		}
		#endregion	//declaration and mapping of members
		
	}

	#endregion
}
