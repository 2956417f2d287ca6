using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Drawing.Design;
using System.ComponentModel.Design;
using JiraConnector;
namespace ZenraRa{
/// <summary>
///Builder class for the <see cref="JIRAConnection"/>.
/// </summary>
[DefaultProperty("AuthScheme")]
[TypeConverter(typeof(JIRAConnectionStringBuilderPropertySorter))]
public class JIRAConnectionStringBuilder : DbConnectionStringBuilder {

/// <summary>
/// Created lazily by PropertyManagerInternal and replaced whenever a non-empty ConnectionString is
/// assigned. Every typed property reads and writes its field through this manager.
/// </summary>
private PlatformPropertyManager _platPropertyManager = null;

[Browsable(false)]
internal PlatformPropertyManager PropertyManagerInternal {
	get {
		if(_platPropertyManager == null){
			_platPropertyManager = PlatformPropertyManager.New(null);
		}
		return _platPropertyManager;
	}
}

	/// <summary>
	/// Values for hidden keywords, keyed by their normalised lower-case name without spaces. It is
	/// created on first use and dropped by Clear.
	/// </summary>
	Dictionary<string, string> _undocumentedProperties = null;

	/// <summary>
	/// Records each value assigned through SetValue under its normalised key. It is created on
	/// first use and dropped by Clear.
	/// </summary>
	UserInputStore _userInputProperties = null;

	/// <summary>
	/// The hidden keywords this builder accepts. It is filled lazily from
	/// GetDefaultUndocumentedPropertyList and is not reset by Clear.
	/// </summary>
	private List<string> _providerUndocumentedPropertyList = null;

	/// <summary>
	/// Initializes a new instance of the <see cref="JIRAConnectionStringBuilder"/> class.
	/// </summary>
	public JIRAConnectionStringBuilder() : this("") {}
	/// <summary>
	/// Cache for Keys. It is filled on the first read from the manager that is current at that
	/// moment.
	/// </summary>
	private ReadOnlyCollection<string> _validKeyWords = null;

	/// <summary>
	/// Case-insensitive ordinal comparison. No case-sensitive match is needed for keyword names.
	/// </summary>
	private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

	/// <summary>
	/// Initializes a new instance of the <see cref="JIRAConnectionStringBuilder"/> class.
	/// The provided connection string provides the data source for the returned builder.
	/// </summary>
	/// <param name = "connString">The basis for the object's internal connection string.</param>
	public JIRAConnectionStringBuilder(string connString) {
		// Routes through the overridden ConnectionString setter, so platform detection and parsing
		// run even for the parameterless constructor. That constructor passes an empty string,
		// which takes the early-return path.
		ConnectionString = connString;
	}

	/// <summary>
	///  The Connection string for the provider in the form of key and value pairs. This may be used after establishing a connection to retrieve all connection properties, including any updated values.  Opening a connection to the data source frequently updates these values with information such as a server version.
	/// </summary>
	public string ConnectionString {
		get {
			// Serialisation has two passes. The first covers documented keywords that were set,
			// taken in the order that Keys reports them. The second appends hidden keywords, in
			// the fixed order of the default hidden list.
			ConnectionStringWriter connStringBuilder = new ConnectionStringWriter();
			foreach (string key in Keys) {
			// Keys are emitted in lower case, so "Auth Scheme" is written as "auth scheme". Spaces
			// are kept here, and TryGetValue removes them again when the value is read back.
			string lowKey = key.ToLowerInvariant();
				// ShouldSerialize skips keywords that were never set, so defaults do not show up
				// in the output.
				if (ShouldSerialize(lowKey)) {
					object value;
					if (TryGetValue(lowKey, out value)) {
						// The value is formatted with the invariant culture, so numbers and
						// booleans serialise the same way whatever the thread culture is. A null
						// value is written through as null rather than as an empty string.
						connStringBuilder.Append(lowKey, (this[lowKey] == null) ? null : Convert.ToString(this[lowKey], CultureInfo.InvariantCulture));
					}
				}
			}
			// Hidden keywords are stored only in UndocumentedProperties, never in the base store,
			// so they must be appended here or they would be lost on a round trip.
			foreach (string key in ProviderUndocumentedPropertyList) {
			string lowKey = key.ToLowerInvariant();
				// A hidden keyword is written only when it has actually been set. A listed name
				// that was never assigned produces no pair.
				if (UndocumentedProperties.ContainsKey(lowKey)) {
					connStringBuilder.Append(lowKey, UndocumentedProperties[lowKey]);
				}
			}
			return connStringBuilder.ToString();
		}
		set {
			// An empty or null string goes straight to the base class. GetPlatform would otherwise
			// be called on it, and a null would fail in IndexOf.
			if(string.IsNullOrEmpty(value)){
				base.ConnectionString = value;
				return;
			}
			// The platform manager is replaced before any pair is read, so every keyword in the
			// new string is resolved against the settings set that its own tag selects. Null or
			// empty input returns early and keeps the current manager.
			_platPropertyManager = PlatformPropertyManager.New(GetPlatform(value));
			// Each pair is read and written back through ConnectionStringReader and
			// ConnectionStringWriter. The base class then receives the rewritten text rather than
			// the caller's raw string.
			ConnectionStringReader connStringParser = new ConnectionStringReader(value);
			ConnectionStringWriter connStringBuilder = new ConnectionStringWriter();
			ConnectionStringPair pair;
			while((pair = connStringParser.Next()) != null){ //ReadPair
				connStringBuilder.Append(pair.Key, pair.Value);
			}
			// Handing the rebuilt string to the base setter is what fills the keyword store. Typed
			// values then come back through the overridden indexer and TryGetValue.
			base.ConnectionString = connStringBuilder.ToString();
			}
	}

	/// <summary>
	/// Set this Property to send the Accept-Language request header. The accepted values follow the IETF BCP 47 standard for language tags and if is set to a unknown locale it will be ignored.
	/// </summary>
	[Category("")]
	[DefaultValue("")]
	[Description("Set this Property to send the Accept-Language request header. The accepted values follow the IETF BCP 47 standard for language tags and if is set to a unknown locale it will be ignored.")]
	[DisplayName("Accept Language")]
	[RefreshProperties(RefreshProperties.All)]
	public string AcceptLanguage {
		// Every typed property follows one pattern. The getter reads the manager field, so an
		// unset property returns whatever the manager holds as its default. The setter writes the
		// field and then calls SetValue with the display name, so the base store, the input store
		// and the manager stay in step.
		get { return this.PropertyManagerInternal._acceptLanguage;  }
		set {
			this.PropertyManagerInternal._acceptLanguage = value;
			// The key passed here is the display name with spaces. SetValue stores it in the base
			// class as is and normalises it only for UserInputProperties.
			SetValue("Accept Language", value);
		}
	}

	/// <summary>
	/// APIToken of the currently authenticated user.
	/// </summary>
	[MyBrowsable]
	[Category("Authentication")]
	[DefaultValue("")]
	[Description("APIToken of the currently authenticated user.")]
	[DisplayName("API Token")]
	[RefreshProperties(RefreshProperties.All)]
	public string APIToken {
		// MyBrowsable is applied to the credential and URL properties. Its effect on the property
		// grid depends on that attribute's own code.
		get { return this.PropertyManagerInternal._APIToken;  }
		set {
			this.PropertyManagerInternal._APIToken = value;
			SetValue("API Token", value);
		}
	}

	/// <summary>
	/// The authentication secret used to request and obtain the OAuth Access Token.
	/// </summary>
	[Category("OAuth")]
	[DefaultValue("")]
	[Description("The authentication secret used to request and obtain the OAuth Access Token.")]
	[DisplayName("Auth Key")]
	[RefreshProperties(RefreshProperties.All)]
	public string AuthKey {
		get { return this.PropertyManagerInternal._authKey;  }
		set {
			this.PropertyManagerInternal._authKey = value;
			SetValue("Auth Key", value);
		}
	}

	/// <summary>
	/// The type of authentication to use when connecting to Jira.
	/// </summary>
	[Category("Authentication")]
	[CandidateValue("Anonymous,OAuth,PAT,APIToken,Basic,Crowd,OKTA,LDAP")]
	[DefaultValue("OAuth")]
	[Description("The type of authentication to use when connecting to Jira.")]
	[DisplayName("Auth Scheme")]
	[RefreshProperties(RefreshProperties.All)]
	[TypeConverter(typeof(JIRAConnectionStringBuilderConverter))]
	public string AuthScheme {
		// AuthScheme is the DefaultProperty of the class, so a property grid selects it first. Its
		// candidate list comes from the CandidateValue attribute and is read by
		// JIRAConnectionStringBuilderConverter.
		get { return this.PropertyManagerInternal._authScheme;  }
		set {
			this.PropertyManagerInternal._authScheme = value;
			SetValue("Auth Scheme", value);
		}
	}

	/// <summary>
	/// The authentication token used to request and obtain the OAuth Access Token.
	/// </summary>
	[Category("OAuth")]
	[DefaultValue("")]
	[Description("The authentication token used to request and obtain the OAuth Access Token.")]
	[DisplayName("Auth Token")]
	[RefreshProperties(RefreshProperties.All)]
	public string AuthToken {
		get { return this.PropertyManagerInternal._authToken;  }
		set {
			this.PropertyManagerInternal._authToken = value;
			SetValue("Auth Token", value);
		}
	}

	/// <summary>
	/// Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.
	/// </summary>
	[Category("Caching")]
	[DefaultValue(false)]
	[Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
	[DisplayName("Auto Cache")]
	[RefreshProperties(RefreshProperties.All)]
	public bool AutoCache {
		get { return this.PropertyManagerInternal._autoCache;  }
		set {
			this.PropertyManagerInternal._autoCache = value;
			SetValue("Auto Cache", value);
		}
	}

	/// <summary>
	/// Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.
	/// </summary>
	[Category("")]
	[DefaultValue(0)]
	[Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
	[DisplayName("Batch Size")]
	[RefreshProperties(RefreshProperties.All)]
	public int BatchSize {
		// A batch size of 0 means no splitting, as the description states.
		get { return this.PropertyManagerInternal._batchSize;  }
		set {
			this.PropertyManagerInternal._batchSize = value;
			SetValue("Batch Size", value);
		}
	}

	/// <summary>
	/// Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .
	/// </summary>
	[Category("Schema")]
	[DefaultValue("")]
	[Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
	[DisplayName("Browsable Schemas")]
	[RefreshProperties(RefreshProperties.All)]
	public string BrowsableSchemas {
		get { return this.PropertyManagerInternal._browsableSchemas;  }
		set {
			this.PropertyManagerInternal._browsableSchemas= value;
			SetValue("Browsable Schemas", value);
		}
	}

	/// <summary>
	/// The connection string for the specified cache database.
	/// </summary>
	[Category("Caching")]
	[DefaultValue("")]
	[Description("The connection string for the specified cache database.")]
	[DisplayName("Cache Connection")]
	[RefreshProperties(RefreshProperties.All)]
	public string CacheConnection {
		get { return this.PropertyManagerInternal._cacheConnection;  }
		set {
			this.PropertyManagerInternal._cacheConnection = value;
			SetValue("Cache Connection", value);
		}
	}

	/// <summary>
	/// The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.
	/// </summary>
	[Category("Caching")]
	[DefaultValue("")]
	[Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
	[DisplayName("Cache Driver")]
	[RefreshProperties(RefreshProperties.All)]
	public string CacheDriver {
		get { return this.PropertyManagerInternal._cacheDriver;  }
		set {
			this.PropertyManagerInternal._cacheDriver = value;
			SetValue("Cache Driver", value);
		}
	}

	/// <summary>
	/// Specifies the path to the cache when caching to a file.
	/// </summary>
	[Category("Caching")]
	[DefaultValue("%APPDATA%\\EvdeFen\\JIRA Data Provider")]
	[Description("Specifies the path to the cache when caching to a file.")]
	[DisplayName("Cache Location")]
	[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
	[RefreshProperties(RefreshProperties.All)]
	public string CacheLocation {
		get { return this.PropertyManagerInternal._cacheLocation;  }
		set {
			this.PropertyManagerInternal._cacheLocation = value;
			SetValue("Cache Location", value);
		}
	}

	/// <summary>
	/// Determines whether the provider caches table metadata to a file-based cache database.
	/// </summary>
	[Category("Caching")]
	[DefaultValue(false)]
	[Description("Determines whether the provider caches table metadata to a file-based cache database.")]
	[DisplayName("Cache Metadata")]
	[RefreshProperties(RefreshProperties.All)]
	public bool CacheMetadata {
		get { return this.PropertyManagerInternal._cacheMetadata;  }
		set {
			this.PropertyManagerInternal._cacheMetadata = value;
			SetValue("Cache Metadata", value);
		}
	}

	/// <summary>
	/// The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.
	/// </summary>
	[Category("Caching")]
	[DefaultValue("")]
	[Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
	[DisplayName("Cache Provider")]
	[RefreshProperties(RefreshProperties.All)]
	public string CacheProvider {
		get { return this.PropertyManagerInternal._cacheProvider;  }
		set {
			this.PropertyManagerInternal._cacheProvider = value;
			SetValue("Cache Provider", value);
		}
	}

	/// <summary>
	/// The tolerance, in seconds, for stale data in the specified cache database.
	/// </summary>
	[Category("Caching")]
	[DefaultValue(600)]
	[Description("The tolerance, in seconds, for stale data in the specified cache database.")]
	[DisplayName("Cache Tolerance")]
	[RefreshProperties(RefreshProperties.All)]
	public int CacheTolerance {
		// The value is in seconds. The default of 600 equals ten minutes.
		get { return this.PropertyManagerInternal._cacheTolerance;  }
		set {
			this.PropertyManagerInternal._cacheTolerance = value;
			SetValue("Cache Tolerance", value);
		}
	}


	/// <summary>
	/// The URL users return to after authenticating to Jira via OAuth.
	/// </summary>
	[Category("OAuth")]
	[DefaultValue("")]
	[Description("The URL users return to after authenticating to Jira via OAuth.")]
	[DisplayName("Callback URL")]
	[RefreshProperties(RefreshProperties.All)]
	public string CallbackURL {
		get { return this.PropertyManagerInternal._callbackURL;  }
		set {
			this.PropertyManagerInternal._callbackURL = value;
			SetValue("Callback URL", value);
		}
	}

	/// <summary>
	/// The certificate store used for Jira authentication.
	/// </summary>
	[Category("OAuth")]
	[DefaultValue("")]
	[Description("The certificate store used for Jira authentication.")]
	[DisplayName("Certificate Store")]
	[Editor(typeof(FileSelector), typeof(UITypeEditor))]
	[RefreshProperties(RefreshProperties.All)]
	public string CertificateStore {
		get { return this.PropertyManagerInternal._certificateStore;  }
		set {
			this.PropertyManagerInternal._certificateStore = value;
			SetValue("Certificate Store", value);
		}
	}


	/// <summary>
	/// The password of the certificate store used with Jira authentication.
	/// </summary>
	[Category("OAuth")]
	[DefaultValue("")]
	[Description("The password of the certificate store used with Jira authentication.")]
	[DisplayName("Certificate Store Password")]
	[PasswordPropertyText(true)]
	[RefreshProperties(RefreshProperties.All)]
	public string CertificateStorePassword {
		get { return this.PropertyManagerInternal._certificateStorePassword;  }
		set {
			this.PropertyManagerInternal._certificateStorePassword = value;
			SetValue("Certificate Store Password", value);
		}
	}

	/// <summary>
	/// The type of certificate store used with Jira Private Application authentication.
	/// </summary>
	[Category("OAuth")]
	[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_BLOB,P10BFILE,SSHPUBLIC_KEY_FILE,PPKFILE,XMLFILE,XMLBLOB")]
	[DefaultValue("USER")]
	[Description("The type of certificate store used with Jira Private Application authentication.")]
	[DisplayName("Certificate Store Type")]
	[RefreshProperties(RefreshProperties.All)]
	[TypeConverter(typeof(JIRAConnectionStringBuilderConverter))]
	public string CertificateStoreType {
		// The candidate list here differs from SSLClientCertType's list, so the two are not
		// interchangeable.
		get { return this.PropertyManagerInternal._certificateStoreType;  }
		set {
			this.PropertyManagerInternal._certificateStoreType = value;
			SetValue("Certificate Store Type", value);
		}
	}

	/// <summary>
	/// The subject of the certificate used with Jira Private Application authentication.
	/// </summary>
	[Category("OAuth")]
	[DefaultValue("")]
	[Description("The subject of the certificate used with Jira Private Application authentication.")]
	[DisplayName("Certificate Subject")]
	[RefreshProperties(RefreshProperties.All)]
	public string CertificateSubject {
		get { return this.PropertyManagerInternal._certificateSubject;  }
		set {
			this.PropertyManagerInternal._certificateSubject = value;
			SetValue("Certificate Subject", value);
		}
	}

	/// <summary>
	/// The Cloud Id for the Atlassian site that was authorized.
	/// </summary>
	[Category("OAuth")]
	[DefaultValue("")]
	[Description("The Cloud Id for the Atlassian site that was authorized.")]
	[DisplayName("Cloud Id")]
	[RefreshProperties(RefreshProperties.All)]
	public string CloudId {
		get { return this.PropertyManagerInternal._cloudId;  }
		set {
			this.PropertyManagerInternal._cloudId = value;
			SetValue("Cloud Id", value);
		}
	}

	/// <summary>
	/// This property is used for the Oracle Database Gateway for ODBC.
	/// </summary>
	[Category("")]
	[DefaultValue("")]
	[Description("This property is used for the Oracle Database Gateway for ODBC.")]
	[DisplayName("Default Domain")]
	[RefreshProperties(RefreshProperties.All)]
	public string DefaultDomain {
		get { return this.PropertyManagerInternal._defaultDomain;  }
		set {
			this.PropertyManagerInternal._defaultDomain = value;
			SetValue("Default Domain", value);
		}
	}

	/// <summary>
	/// Whether to detect the foreign keys in ODBC.
	/// </summary>
	[Category("")]
	[DefaultValue(false)]
	[Description("Whether to detect the foreign keys in ODBC.")]
	[DisplayName("Enable Foreign Key Detection")]
	[RefreshProperties(RefreshProperties.All)]
	public bool EnableForeignKeyDetection {
		get { return this.PropertyManagerInternal._enableForeignKeyDetection;  }
		set {
			this.PropertyManagerInternal._enableForeignKeyDetection = value;
			SetValue("Enable Foreign Key Detection", value);
		}
	}

	/// <summary>
	/// Specifies the password of the user account authenticating to a proxy-based firewall.
	/// </summary>
	[Category("Firewall")]
	[DefaultValue("")]
	[Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
	[DisplayName("Firewall Password")]
	[PasswordPropertyText(true)]
	[RefreshProperties(RefreshProperties.All)]
	public string FirewallPassword {
		get { return this.PropertyManagerInternal._firewallPassword;  }
		set {
			this.PropertyManagerInternal._firewallPassword = value;
			SetValue("Firewall Password", value);
		}
	}

	/// <summary>
	/// Specifies the TCP port to be used for a proxy-based firewall.
	/// </summary>
	[Category("Firewall")]
	[DefaultValue(0)]
	[Description("Specifies the TCP port to be used for a proxy-based firewall.")]
	[DisplayName("Firewall Port")]
	[RefreshProperties(RefreshProperties.All)]
	public int FirewallPort {
		// The default of 0 is the integer default. FirewallType defaults to "NONE", so no port is
		// in use by default.
		get { return this.PropertyManagerInternal._firewallPort;  }
		set {
			this.PropertyManagerInternal._firewallPort = value;
			SetValue("Firewall Port", value);
		}
	}

	/// <summary>
	/// Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.
	/// </summary>
	[Category("Firewall")]
	[DefaultValue("")]
	[Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
	[DisplayName("Firewall Server")]
	[RefreshProperties(RefreshProperties.All)]
	public string FirewallServer {
		get { return this.PropertyManagerInternal._firewallServer;  }
		set {
			this.PropertyManagerInternal._firewallServer = value;
			SetValue("Firewall Server", value);
		}
	}

	/// <summary>
	/// Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.
	/// </summary>
	[Category("Firewall")]
	[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
	[DefaultValue("NONE")]
	[Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
	[DisplayName("Firewall Type")]
	[RefreshProperties(RefreshProperties.All)]
	[TypeConverter(typeof(JIRAConnectionStringBuilderConverter))]
	public string FirewallType {
		get { return this.PropertyManagerInternal._firewallType;  }
		set {
			this.PropertyManagerInternal._firewallType = value;
			SetValue("Firewall Type", value);
		}
	}

	/// <summary>
	/// Identifies the user ID of the account authenticating to a proxy-based firewall.
	/// </summary>
	[Category("Firewall")]
	[DefaultValue("")]
	[Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
	[DisplayName("Firewall User")]
	[RefreshProperties(RefreshProperties.All)]
	public string FirewallUser {
		get { return this.PropertyManagerInternal._firewallUser;  }
		set {
			this.PropertyManagerInternal._firewallUser = value;
			SetValue("Firewall User", value);
		}
	}

	/// <summary>
	/// A boolean indicating whether custom fields should be included in the column listing of the Issues table.
	/// </summary>
	[Category("")]
	[DefaultValue(false)]
	[Description("A boolean indicating whether custom fields should be included in the column listing of the Issues table.")]
	[DisplayName("Include Custom Fields")]
	[RefreshProperties(RefreshProperties.All)]
	public bool IncludeCustomFields {
		get { return this.PropertyManagerInternal._includeCustomFields;  }
		set {
			this.PropertyManagerInternal._includeCustomFields = value;
			SetValue("Include Custom Fields", value);
		}
	}

	/// <summary>
	/// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
	/// </summary>
	[Category("")]
	[DefaultValue(false)]
	[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
	[DisplayName("Include Dual Table")]
	[RefreshProperties(RefreshProperties.All)]
	public bool IncludeDualTable {
		get { return this.PropertyManagerInternal._includeDualTable;  }
		set {
			this.PropertyManagerInternal._includeDualTable = value;
			SetValue("Include Dual Table", value);
		}
	}

	/// <summary>
	/// Set this property to Columns to retrieve descriptions for custom fields. If retrieval of descriptions for custom fields fails (e.g., due to permission restrictions), the driver will revert to the default behavior (Descriptions will be null) and log the reason for failure.
	/// </summary>
	[Category("")]
	[CandidateValue("NONE,Columns")]
	[DefaultValue("NONE")]
	[Description("Set this property to Columns to retrieve descriptions for custom fields. If retrieval of descriptions for custom fields fails (e.g., due to permission restrictions), the driver will revert to the default behavior (Descriptions will be null) and log the reason for failure.")]
	[DisplayName("Include Metadata Description")]
	[RefreshProperties(RefreshProperties.All)]
	[TypeConverter(typeof(JIRAConnectionStringBuilderConverter))]
	public string IncludeMetadataDescription {
		get { return this.PropertyManagerInternal._includeMetadataDescription;  }
		set {
			this.PropertyManagerInternal._includeMetadataDescription = value;
			SetValue("Include Metadata Description", value);
		}
	}

	/// <summary>
	/// Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.
	/// </summary>
	[Category("OAuth")]
	[CandidateValue("OFF,REFRESH,GETANDREFRESH")]
	[DefaultValue("GETANDREFRESH")]
	[Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
	[DisplayName("Initiate OAuth")]
	[RefreshProperties(RefreshProperties.All)]
	[TypeConverter(typeof(JIRAConnectionStringBuilderConverter))]
	public string InitiateOAuth {
		get { return this.PropertyManagerInternal._initiateOAuth;  }
		set {
			this.PropertyManagerInternal._initiateOAuth = value;
			SetValue("Initiate OAuth", value);
		}
	}

	/// <summary>
	/// Specifies how to handle logical and comparison operators applied to Id and Key columns when constructing JQL filters. This property helps manage cases where invalid Id or Key values in JQL filters might otherwise lead to errors or unexpected results, particularly when paired with the UseJqlSearchEndpoint connection property on Jira Cloud.
	/// </summary>
	[Category("")]
	[DefaultValue("Server-Side")]
	[Description("Specifies how to handle logical and comparison operators applied to Id and Key columns when constructing JQL filters. This property helps manage cases where invalid Id or Key values in JQL filters might otherwise lead to errors or unexpected results, particularly when paired with the UseJqlSearchEndpoint connection property on Jira Cloud.")]
	[DisplayName("Key Column Operators")]
	[RefreshProperties(RefreshProperties.All)]
	public string KeyColumnOperators {
		get { return this.PropertyManagerInternal._keyColumnOperators;  }
		set {
			this.PropertyManagerInternal._keyColumnOperators = value;
			SetValue("Key Column Operators", value);
		}
	}

	/// <summary>
	/// The maximum length of a primary key column.
	/// </summary>
	[Category("")]
	[DefaultValue(255)]
	[Description("The maximum length of a primary key column.")]
	[DisplayName("Limit Key Size")]
	[RefreshProperties(RefreshProperties.All)]
	public int LimitKeySize {
		// The value is an integer length. The default of 255 caps key columns independently of
		// MaximumColumnSize, which defaults to 16000.
		get { return this.PropertyManagerInternal._limitKeySize;  }
		set {
			this.PropertyManagerInternal._limitKeySize = value;
			SetValue("Limit Key Size", value);
		}
	}

	/// <summary>
	/// Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.
	/// </summary>
	[Category("Schema")]
	[DefaultValue("%APPDATA%\\EvdeFen\\JIRA Data Provider\\Schema")]
	[Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
	[DisplayName("Location")]
	[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
	[RefreshProperties(RefreshProperties.All)]
	public string Location {
		get { return this.PropertyManagerInternal._location;  }
		set {
			this.PropertyManagerInternal._location = value;
			SetValue("Location", value);
		}
	}

	/// <summary>
	/// Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.
	/// </summary>
	[Category("Logging")]
	[DefaultValue("")]
	[Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
	[DisplayName("Logfile")]
	[Editor(typeof(FileSelector), typeof(UITypeEditor))]
	[RefreshProperties(RefreshProperties.All)]
	public string Logfile {
		get { return this.PropertyManagerInternal._logfile;  }
		set {
			this.PropertyManagerInternal._logfile = value;
			SetValue("Logfile", value);
		}
	}

	/// <summary>
	/// Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.
	/// </summary>
	[Category("Logging")]
	[DefaultValue("")]
	[Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
	[DisplayName("Log Modules")]
	[RefreshProperties(RefreshProperties.All)]
	public string LogModules {
		get { return this.PropertyManagerInternal._logmodules;  }
		set {
			this.PropertyManagerInternal._logmodules = value;
			SetValue("Log Modules", value);
		}
	}

	/// <summary>
	/// This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.
	/// </summary>
	[Category("")]
	[DefaultValue(false)]
	[Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
	[DisplayName("Map Bigint To Varchar")]
	[RefreshProperties(RefreshProperties.All)]
	public bool MapBigintToVarchar {
		get { return this.PropertyManagerInternal._mapBigintToVarchar;  }
		set {
			this.PropertyManagerInternal._mapBigintToVarchar = value;
			SetValue("Map Bigint To Varchar", value);
		}
	}

	/// <summary>
	/// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
	/// </summary>
	[Category("")]
	[DefaultValue(false)]
	[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
	[DisplayName("Map To Int")]
	[RefreshProperties(RefreshProperties.All)]
	public bool MapToInt {
		get { return this.PropertyManagerInternal._mapToInt;  }
		set {
			this.PropertyManagerInternal._mapToInt = value;
			SetValue("Map To Int", value);
		}
	}

	/// <summary>
	/// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
	/// </summary>
	[Category("")]
	[DefaultValue("-1")]
	[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
	[DisplayName("Map To Long Varchar")]
	[RefreshProperties(RefreshProperties.All)]
	public string MapToLongVarchar {
		// Stored as a string even though the default "-1" is numeric. Callers must pass the text
		// form.
		get { return this.PropertyManagerInternal._mapToLongVarchar;  }
		set {
			this.PropertyManagerInternal._mapToLongVarchar = value;
			SetValue("Map To Long Varchar", value);
		}
	}

	/// <summary>
	/// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
	/// </summary>
	[Category("")]
	[DefaultValue(true)]
	[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
	[DisplayName("Map To WVarchar")]
	[RefreshProperties(RefreshProperties.All)]
	public bool MapToWVarchar {
		get { return this.PropertyManagerInternal._mapToWVarchar;  }
		set {
			this.PropertyManagerInternal._mapToWVarchar = value;
			SetValue("Map To WVarchar", value);
		}
	}

	/// <summary>
	/// The maximum column size.
	/// </summary>
	[Category("")]
	[DefaultValue(16000)]
	[Description("The maximum column size.")]
	[DisplayName("Maximum Column Size")]
	[RefreshProperties(RefreshProperties.All)]
	public int MaximumColumnSize {
		get { return this.PropertyManagerInternal._maximumColumnSize;  }
		set {
			this.PropertyManagerInternal._maximumColumnSize = value;
			SetValue("Maximum Column Size", value);
		}
	}

	/// <summary>
	/// Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.
	/// </summary>
	[Category("Logging")]
	[DefaultValue(-1)]
	[Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
	[DisplayName("Max Log File Count")]
	[RefreshProperties(RefreshProperties.All)]
	public int MaxLogFileCount {
		// The default of -1 is a sentinel value, not a count.
		get { return this.PropertyManagerInternal._maxLogFileCount;  }
		set {
			this.PropertyManagerInternal._maxLogFileCount = value;
			SetValue("Max Log File Count", value);
		}
	}

	/// <summary>
	/// Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.
	/// </summary>
	[Category("Logging")]
	[DefaultValue("100MB")]
	[Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
	[DisplayName("Max Log File Size")]
	[RefreshProperties(RefreshProperties.All)]
	public string MaxLogFileSize {
		// A text size such as "100MB" or "10 MB", kept as a string rather than a byte count.
		get { return this.PropertyManagerInternal._maxLogfileSize;  }
		set {
			this.PropertyManagerInternal._maxLogfileSize = value;
			SetValue("Max Log File Size", value);
		}
	}

	/// <summary>
	/// Specifies the maximum rows returned for queries without aggregation or GROUP BY.
	/// </summary>
	[Category("")]
	[DefaultValue(-1)]
	[Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
	[DisplayName("Max Rows")]
	[RefreshProperties(RefreshProperties.All)]
	public int MaxRows {
		// The default of -1 is a sentinel value, not a row limit.
		get { return this.PropertyManagerInternal._maxRows;  }
		set {
			this.PropertyManagerInternal._maxRows = value;
			SetValue("Max Rows", value);
		}
	}

	/// <summary>
	/// Specifies the number of concurrent requests.
	/// </summary>
	[Category("")]
	[DefaultValue("20")]
	[Description("Specifies the number of concurrent requests.")]
	[DisplayName("Max Threads")]
	[RefreshProperties(RefreshProperties.All)]
	public string MaxThreads {
		// Held as text, with a default of "20". Numeric validation, if any, happens outside this
		// builder.
		get { return this.PropertyManagerInternal._maxThreads;  }
		set {
			this.PropertyManagerInternal._maxThreads = value;
			SetValue("Max Threads", value);
		}
	}

	/// <summary>
	/// A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.
	/// </summary>
	[MyBrowsable]
	[Category("OAuth")]
	[DefaultValue("")]
	[Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
	[DisplayName("OAuth Access Token")]
	[RefreshProperties(RefreshProperties.All)]
	public string OAuthAccessToken {
		get { return this.PropertyManagerInternal._oauthAccessToken;  }
		set {
			this.PropertyManagerInternal._oauthAccessToken = value;
			SetValue("OAuth Access Token", value);
		}
	}

	/// <summary>
	/// The OAuth access token secret for connecting using OAuth.
	/// </summary>
	[MyBrowsable]
	[Category("OAuth")]
	[DefaultValue("")]
	[Description("The OAuth access token secret for connecting using OAuth.")]
	[DisplayName("OAuth Access Token Secret")]
	[RefreshProperties(RefreshProperties.All)]
	public string OAuthAccessTokenSecret {
		get { return this.PropertyManagerInternal._oauthAccessTokenSecret;  }
		set {
			this.PropertyManagerInternal._oauthAccessTokenSecret = value;
			SetValue("OAuth Access Token Secret", value);
		}
	}

	/// <summary>
	/// Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.
	/// </summary>
	[Category("OAuth")]
	[DefaultValue("")]
	[Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
	[DisplayName("OAuth Client Id")]
	[RefreshProperties(RefreshProperties.All)]
	public string OAuthClientId {
		get { return this.PropertyManagerInternal._oauthClientId;  }
		set {
			this.PropertyManagerInternal._oauthClientId = value;
			SetValue("OAuth Client Id", value);
		}
	}

	/// <summary>
	/// Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.
	/// </summary>
	[Category("OAuth")]
	[DefaultValue("")]
	[Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
	[DisplayName("OAuth Client Secret")]
	[RefreshProperties(RefreshProperties.All)]
	public string OAuthClientSecret {
		get { return this.PropertyManagerInternal._oauthClientSecret;  }
		set {
			this.PropertyManagerInternal._oauthClientSecret = value;
			SetValue("OAuth Client Secret", value);
		}
	}

	/// <summary>
	/// Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.
	/// </summary>
	[Category("OAuth")]
	[DefaultValue("")]
	[Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
	[DisplayName("OAuth Expires In")]
	[RefreshProperties(RefreshProperties.All)]
	public string OAuthExpiresIn {
		// An empty string by default. The lifetime is in seconds, written as text.
		get { string retVal = this.PropertyManagerInternal._oauthExpiresIn; return retVal;  }
		set {
			this.PropertyManagerInternal._oauthExpiresIn = value;
			SetValue("OAuth Expires In", value);
		}
	}

	/// <summary>
	/// Gets and refreshes the currently-active OAuth Access Token.
	/// </summary>
	[Category("OAuth")]
	[DefaultValue("")]
	[Description("Gets and refreshes the currently-active OAuth Access Token.")]
	[DisplayName("OAuth Refresh Token")]
	[RefreshProperties(RefreshProperties.All)]
	public string OAuthRefreshToken {
		get { return this.PropertyManagerInternal._oauthRefreshToken;  }
		set {
			this.PropertyManagerInternal._oauthRefreshToken = value;
			SetValue("OAuth Refresh Token", value);
		}
	}

	/// <summary>
	/// Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.
	/// </summary>
	[Category("OAuth")]
	[DefaultValue("registry://%DSN%")]
	[Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
	[DisplayName("OAuth Settings Location")]
	[Editor(typeof(FileSelector), typeof(UITypeEditor))]
	[RefreshProperties(RefreshProperties.All)]
	public string OAuthSettingsLocation {
		get { return this.PropertyManagerInternal._oAuthSettingsLocation;  }
		set {
			this.PropertyManagerInternal._oAuthSettingsLocation = value;
			SetValue("OAuth Settings Location", value);
		}
	}

	/// <summary>
	/// Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.
	/// </summary>
	[Category("OAuth")]
	[DefaultValue("")]
	[Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
	[DisplayName("OAuth Token Timestamp")]
	[RefreshProperties(RefreshProperties.All)]
	public string OAuthTokenTimestamp {
		// Milliseconds since the Unix epoch, held as text.
		get { return this.PropertyManagerInternal._oauthTokenTimestamp;  }
		set {
			this.PropertyManagerInternal._oauthTokenTimestamp = value;
			SetValue("OAuth Token Timestamp", value);
		}
	}

	/// <summary>
	/// Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.
	/// </summary>
	[Category("OAuth")]
	[DefaultValue("")]
	[Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
	[DisplayName("OAuth Verifier")]
	[RefreshProperties(RefreshProperties.All)]
	public string OAuthVerifier {
		get { return this.PropertyManagerInternal._oauthVerifier;  }
		set {
			this.PropertyManagerInternal._oauthVerifier = value;
			SetValue("OAuth Verifier", value);
		}
	}

	/// <summary>
	/// The version of OAuth being used.
	/// </summary>
	[Category("OAuth")]
	[CandidateValue("1.0,2.0")]
	[DefaultValue("2.0")]
	[Description("The version of OAuth being used.")]
	[DisplayName("OAuth Version")]
	[RefreshProperties(RefreshProperties.All)]
	[TypeConverter(typeof(JIRAConnectionStringBuilderConverter))]
	public string OAuthVersion {
		get { return this.PropertyManagerInternal._oauthVersion;  }
		set {
			this.PropertyManagerInternal._oauthVersion = value;
			SetValue("OAuth Version", value);
		}
	}

	/// <summary>
	/// Get the data from the specified cache database instead of live Jira data.
	/// </summary>
	[Category("Caching")]
	[DefaultValue(false)]
	[Description("Get the data from the specified cache database instead of live Jira data.")]
	[DisplayName("Offline")]
	[RefreshProperties(RefreshProperties.All)]
	public bool Offline {
		get { return this.PropertyManagerInternal._offline;  }
		set {
			this.PropertyManagerInternal._offline = value;
			SetValue("Offline", value);
		}
	}

	/// <summary>
	/// Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.
	/// </summary>
	[Category("")]
	[DefaultValue("")]
	[Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
	[DisplayName("Other")]
	[RefreshProperties(RefreshProperties.All)]
	public string Other {
		get { return this.PropertyManagerInternal._other;  }
		set {
			this.PropertyManagerInternal._other = value;
			SetValue("Other", value);
		}
	}

	/// <summary>
	/// Specifies the maximum number of results to return from Jira, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.
	/// </summary>
	[Category("")]
	[DefaultValue(5000)]
	[Description("Specifies the maximum number of results to return from Jira, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
	[DisplayName("Pagesize")]
	[RefreshProperties(RefreshProperties.All)]
	public int Pagesize {
		// The default is 5000 results per page.
		get { return this.PropertyManagerInternal._pagesize;  }
		set {
			this.PropertyManagerInternal._pagesize = value;
			SetValue("Pagesize", value);
		}
	}

	/// <summary>
	/// Specifies the password of the authenticating user account.
	/// </summary>
	[MyBrowsable]
	[Category("Authentication")]
	[DefaultValue("")]
	[Description("Specifies the password of the authenticating user account.")]
	[DisplayName("Password")]
	[PasswordPropertyText(true)]
	[RefreshProperties(RefreshProperties.All)]
	public string Password {
		// PasswordPropertyText only masks the value in the property grid. The value is still
		// written into the connection string as plain text.
		get { return this.PropertyManagerInternal._password;  }
		set {
			this.PropertyManagerInternal._password = value;
			SetValue("Password", value);
		}
	}

	/// <summary>
	/// Personal Access Token of the currently authenticated user.
	/// </summary>
	[MyBrowsable]
	[Category("Authentication")]
	[DefaultValue("")]
	[Description("Personal Access Token of the currently authenticated user.")]
	[DisplayName("PAT")]
	[RefreshProperties(RefreshProperties.All)]
	public string PAT {
		get { return this.PropertyManagerInternal._PAT;  }
		set {
			this.PropertyManagerInternal._PAT = value;
			SetValue("PAT", value);
		}
	}

	/// <summary>
	/// Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.
	/// </summary>
	[Category("Proxy")]
	[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
	[DefaultValue("BASIC")]
	[Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
	[DisplayName("Proxy Auth Scheme")]
	[RefreshProperties(RefreshProperties.All)]
	[TypeConverter(typeof(JIRAConnectionStringBuilderConverter))]
	public string ProxyAuthScheme {
		// The manager field is named _proxyAuthenticationMethod while the keyword is "Proxy Auth
		// Scheme". Both names refer to this one setting.
		get { return this.PropertyManagerInternal._proxyAuthenticationMethod;  }
		set {
			this.PropertyManagerInternal._proxyAuthenticationMethod = value;
			SetValue("Proxy Auth Scheme", value);
		}
	}

	/// <summary>
	/// Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.
	/// </summary>
	[Category("Proxy")]
	[DefaultValue(true)]
	[Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
	[DisplayName("Proxy Auto Detect")]
	[RefreshProperties(RefreshProperties.All)]
	public bool ProxyAutoDetect {
		get { return this.PropertyManagerInternal._proxyAutoDetect;  }
		set {
			this.PropertyManagerInternal._proxyAutoDetect = value;
			SetValue("Proxy Auto Detect", value);
		}
	}

	/// <summary>
	/// A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.
	/// </summary>
	[Category("Proxy")]
	[DefaultValue("")]
	[Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
	[DisplayName("Proxy Exceptions")]
	[RefreshProperties(RefreshProperties.All)]
	public string ProxyExceptions {
		// Backed by _proxyBypassList. The list is separated by semicolons, so values containing
		// ';' must be quoted inside a connection string.
		get { return this.PropertyManagerInternal._proxyBypassList;  }
		set {
			this.PropertyManagerInternal._proxyBypassList = value;
			SetValue("Proxy Exceptions", value);
		}
	}

	/// <summary>
	/// The password associated with the user specified in the ProxyUser connection property.
	/// </summary>
	[Category("Proxy")]
	[DefaultValue("")]
	[Description("The password associated with the user specified in the ProxyUser connection property.")]
	[DisplayName("Proxy Password")]
	[PasswordPropertyText(true)]
	[RefreshProperties(RefreshProperties.All)]
	public string ProxyPassword {
		get { return this.PropertyManagerInternal._proxyPassword;  }
		set {
			this.PropertyManagerInternal._proxyPassword = value;
			SetValue("Proxy Password", value);
		}
	}

	/// <summary>
	/// The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.
	/// </summary>
	[Category("Proxy")]
	[DefaultValue(80)]
	[Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
	[DisplayName("Proxy Port")]
	[RefreshProperties(RefreshProperties.All)]
	public int ProxyPort {
		// The default port is 80.
		get { return this.PropertyManagerInternal._proxyPort;  }
		set {
			this.PropertyManagerInternal._proxyPort = value;
			SetValue("Proxy Port", value);
		}
	}

	/// <summary>
	/// The hostname or IP address of the proxy server that you want to route HTTP traffic through.
	/// </summary>
	[Category("Proxy")]
	[DefaultValue("")]
	[Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
	[DisplayName("Proxy Server")]
	[RefreshProperties(RefreshProperties.All)]
	public string ProxyServer {
		get { return this.PropertyManagerInternal._proxyServer;  }
		set {
			this.PropertyManagerInternal._proxyServer = value;
			SetValue("Proxy Server", value);
		}
	}

	/// <summary>
	/// The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.
	/// </summary>
	[Category("Proxy")]
	[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
	[DefaultValue("AUTO")]
	[Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
	[DisplayName("Proxy SSL Type")]
	[RefreshProperties(RefreshProperties.All)]
	[TypeConverter(typeof(JIRAConnectionStringBuilderConverter))]
	public string ProxySSLType {
		get { return this.PropertyManagerInternal._proxySSLType;  }
		set {
			this.PropertyManagerInternal._proxySSLType = value;
			SetValue("Proxy SSL Type", value);
		}
	}

	/// <summary>
	/// The username of a user account registered with the proxy server specified in the ProxyServer connection property.
	/// </summary>
	[Category("Proxy")]
	[DefaultValue("")]
	[Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
	[DisplayName("Proxy User")]
	[RefreshProperties(RefreshProperties.All)]
	public string ProxyUser {
		get { return this.PropertyManagerInternal._proxyUser;  }
		set {
			this.PropertyManagerInternal._proxyUser = value;
			SetValue("Proxy User", value);
		}
	}

	/// <summary>
	/// Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.
	/// </summary>
	[Category("")]
	[DefaultValue("")]
	[Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
	[DisplayName("Pseudo Columns")]
	[RefreshProperties(RefreshProperties.All)]
	public string PseudoColumns {
		get { return this.PropertyManagerInternal._pseudoColumns;  }
		set {
			this.PropertyManagerInternal._pseudoColumns = value;
			SetValue("Pseudo Columns", value);
		}
	}

	/// <summary>
	/// Toggles read-only access to Jira from the provider.
	/// </summary>
	[Category("")]
	[DefaultValue(false)]
	[Description("Toggles read-only access to Jira from the provider.")]
	[DisplayName("Readonly")]
	[RefreshProperties(RefreshProperties.All)]
	public bool Readonly {
		get { return this.PropertyManagerInternal._readOnly;  }
		set {
			this.PropertyManagerInternal._readOnly = value;
			SetValue("Readonly", value);
		}
	}

	/// <summary>
	/// Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.
	/// </summary>
	[Category("")]
	[DefaultValue("")]
	[Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
	[DisplayName("RTK")]
	[RefreshProperties(RefreshProperties.All)]
	public string RTK {
		get { string retVal = this.PropertyManagerInternal._rtk; return retVal;  }
		set {
			this.PropertyManagerInternal._rtk = value;
			SetValue("RTK", value);
		}
	}

	/// <summary>
	/// This determines the scopes that the OAuth application requests from Jira. The default scopes are: read:jira-work manage:jira-project manage:jira-configuration read:jira-user write:jira-work manage:jira-data-provider read:board-scope:jira-software write:board-scope:jira-software read:board-scope.admin:jira-software read:epic:jira-software read:sprint:jira-software write:sprint:jira-software delete:sprint:jira-software read:project:jira read:issue-details:jira read:jql:jira offline_access.
	/// </summary>
	[Category("OAuth")]
	[DefaultValue("")]
	[Description("This determines the scopes that the OAuth application requests from Jira. The default scopes are: read:jira-work manage:jira-project manage:jira-configuration read:jira-user write:jira-work manage:jira-data-provider read:board-scope:jira-software write:board-scope:jira-software read:board-scope.admin:jira-software read:epic:jira-software read:sprint:jira-software write:sprint:jira-software delete:sprint:jira-software read:project:jira read:issue-details:jira read:jql:jira offline_access.")]
	[DisplayName("Scope")]
	[RefreshProperties(RefreshProperties.All)]
	public string Scope {
		get { return this.PropertyManagerInternal._scope;  }
		set {
			this.PropertyManagerInternal._scope = value;
			SetValue("Scope", value);
		}
	}

	/// <summary>
	/// Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.
	/// </summary>
	[Category("SSL")]
	[DefaultValue("")]
	[Description("Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.")]
	[DisplayName("SSL Client Cert")]
	[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
	[RefreshProperties(RefreshProperties.All)]
	public string SSLClientCert {
		get { return this.PropertyManagerInternal._sSLClientCert;  }
		set {
			this.PropertyManagerInternal._sSLClientCert = value;
			SetValue("SSL Client Cert", value);
		}
	}

	/// <summary>
	/// Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.
	/// </summary>
	[Category("SSL")]
	[DefaultValue("")]
	[Description("Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.")]
	[DisplayName("SSL Client Cert Password")]
	[PasswordPropertyText(true)]
	[RefreshProperties(RefreshProperties.All)]
	public string SSLClientCertPassword {
		get { return this.PropertyManagerInternal._sSLClientCertPassword;  }
		set {
			this.PropertyManagerInternal._sSLClientCertPassword = value;
			SetValue("SSL Client Cert Password", value);
		}
	}

	/// <summary>
	/// Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.
	/// </summary>
	[Category("SSL")]
	[DefaultValue("*")]
	[Description("Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.")]
	[DisplayName("SSL Client Cert Subject")]
	[RefreshProperties(RefreshProperties.All)]
	public string SSLClientCertSubject {
		get { return this.PropertyManagerInternal._sSLClientCertSubject;  }
		set {
			this.PropertyManagerInternal._sSLClientCertSubject = value;
			SetValue("SSL Client Cert Subject", value);
		}
	}

	/// <summary>
	/// Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.
	/// </summary>
	[Category("SSL")]
	[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
	[DefaultValue("USER")]
	[Description("Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.")]
	[DisplayName("SSL Client Cert Type")]
	[RefreshProperties(RefreshProperties.All)]
	[TypeConverter(typeof(JIRAConnectionStringBuilderConverter))]
	public string SSLClientCertType {
		get { return this.PropertyManagerInternal._sSLClientCertType;  }
		set {
			this.PropertyManagerInternal._sSLClientCertType = value;
			SetValue("SSL Client Cert Type", value);
		}
	}

	/// <summary>
	/// Specifies the certificate to be accepted from the server when connecting using TLS/SSL.
	/// </summary>
	[Category("SSL")]
	[DefaultValue("")]
	[Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
	[DisplayName("SSL Server Cert")]
	[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
	[RefreshProperties(RefreshProperties.All)]
	public string SSLServerCert {
		get { return this.PropertyManagerInternal._sSLServerCert;  }
		set {
			this.PropertyManagerInternal._sSLServerCert = value;
			SetValue("SSL Server Cert", value);
		}
	}

	/// <summary>
	/// App Name used with SSO for IdPs that require it.
	/// </summary>
	[Category("SSO")]
	[DefaultValue("")]
	[Description("App Name used with SSO for IdPs that require it.")]
	[DisplayName("SSO App Name")]
	[RefreshProperties(RefreshProperties.All)]
	public string SSOAppName {
		get { return this.PropertyManagerInternal._sSOAppName;  }
		set {
			this.PropertyManagerInternal._sSOAppName = value;
			SetValue("SSO App Name", value);
		}
	}

	/// <summary>
	/// App Password used with SSO for IdPs that require it.
	/// </summary>
	[Category("SSO")]
	[DefaultValue("")]
	[Description("App Password used with SSO for IdPs that require it.")]
	[DisplayName("SSO App Password")]
	[RefreshProperties(RefreshProperties.All)]
	public string SSOAppPassword {
		get { return this.PropertyManagerInternal._sSOAppPassword;  }
		set {
			this.PropertyManagerInternal._sSOAppPassword = value;
			SetValue("SSO App Password", value);
		}
	}

	/// <summary>
	/// The URL used for consuming the SAML response and exchanging it for service specific credentials.
	/// </summary>
	[Category("SSO")]
	[DefaultValue("")]
	[Description("The URL used for consuming the SAML response and exchanging it for service specific credentials.")]
	[DisplayName("SSO Exchange Url")]
	[RefreshProperties(RefreshProperties.All)]
	public string SSOExchangeUrl {
		get { return this.PropertyManagerInternal._sSOExchangeUrl;  }
		set {
			this.PropertyManagerInternal._sSOExchangeUrl = value;
			SetValue("SSO Exchange Url", value);
		}
	}

	/// <summary>
	/// The identity provider's login URL.
	/// </summary>
	[Category("SSO")]
	[DefaultValue("")]
	[Description("The identity provider's login URL.")]
	[DisplayName("SSO Login URL")]
	[RefreshProperties(RefreshProperties.All)]
	public string SSOLoginURL {
		get { return this.PropertyManagerInternal._sSOLoginURL;  }
		set {
			this.PropertyManagerInternal._sSOLoginURL = value;
			SetValue("SSO Login URL", value);
		}
	}

	/// <summary>
	/// Additional properties required to connect to the identity provider, formatted as a semicolon-separated list.
	/// </summary>
	[Category("SSO")]
	[DefaultValue("")]
	[Description("Additional properties required to connect to the identity provider, formatted as a semicolon-separated list.")]
	[DisplayName("SSO Properties")]
	[RefreshProperties(RefreshProperties.All)]
	public string SSOProperties {
		get { return this.PropertyManagerInternal._sSOProperties;  }
		set {
			this.PropertyManagerInternal._sSOProperties = value;
			SetValue("SSO Properties", value);
		}
	}

	/// <summary>
	/// Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .
	/// </summary>
	[Category("Schema")]
	[DefaultValue("")]
	[Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
	[DisplayName("Tables")]
	[RefreshProperties(RefreshProperties.All)]
	public string Tables {
		get { return this.PropertyManagerInternal._tables;  }
		set {
			this.PropertyManagerInternal._tables = value;
			SetValue("Tables", value);
		}
	}

	/// <summary>
	/// Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.
	/// </summary>
	[Category("")]
	[DefaultValue(60)]
	[Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
	[DisplayName("Timeout")]
	[RefreshProperties(RefreshProperties.All)]
	public int Timeout {
		// Measured in seconds. The default of 60 applies when the property is not set, and 0
		// disables the timeout.
		get { return this.PropertyManagerInternal._timeout;  }
		set {
			this.PropertyManagerInternal._timeout = value;
			SetValue("Timeout", value);
		}
	}

	/// <summary>
	/// Specify the timezone of the Jira instance in order to use the datetime filters accordingly and retrieve the results according to your timezone. An example of a timezone would be America/New_York.
	/// </summary>
	[Category("")]
	[DefaultValue("")]
	[Description("Specify the timezone of the Jira instance in order to use the datetime filters accordingly and retrieve the results according to your timezone. An example of a timezone would be America/New_York.")]
	[DisplayName("Timezone")]
	[RefreshProperties(RefreshProperties.All)]
	public string Timezone {
		get { return this.PropertyManagerInternal._timezone;  }
		set {
			this.PropertyManagerInternal._timezone = value;
			SetValue("Timezone", value);
		}
	}

	/// <summary>
	/// This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
	/// </summary>
	[Category("")]
	[DefaultValue(false)]
	[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
	[DisplayName("Upper Case Identifiers")]
	[RefreshProperties(RefreshProperties.All)]
	public bool UpperCaseIdentifiers {
		get { return this.PropertyManagerInternal._upperCaseIdentifiers;  }
		set {
			this.PropertyManagerInternal._upperCaseIdentifiers = value;
			SetValue("Upper Case Identifiers", value);
		}
	}

	/// <summary>
	/// The URL to your Jira endpoint.
	/// </summary>
	[MyBrowsable]
	[Category("Authentication")]
	[DefaultValue("")]
	[Description("The URL to your Jira endpoint.")]
	[DisplayName("URL")]
	[RefreshProperties(RefreshProperties.All)]
	public string URL {
		get { return this.PropertyManagerInternal._url;  }
		set {
			this.PropertyManagerInternal._url = value;
			SetValue("URL", value);
		}
	}

	/// <summary>
	/// Indicates if a default order by should be applied if none is specified in the query.
	/// </summary>
	[Category("")]
	[DefaultValue(true)]
	[Description("Indicates if a default order by should be applied if none is specified in the query.")]
	[DisplayName("Use Default Order By")]
	[RefreshProperties(RefreshProperties.All)]
	public bool UseDefaultOrderBy {
		get { return this.PropertyManagerInternal._useDefaultOrderBy;  }
		set {
			this.PropertyManagerInternal._useDefaultOrderBy = value;
			SetValue("Use Default Order By", value);
		}
	}

	/// <summary>
	/// Boolean determining if the display names for custom fields should be used instead of the API names.
	/// </summary>
	[Category("")]
	[DefaultValue(true)]
	[Description("Boolean determining if the display names for custom fields should be used instead of the API names.")]
	[DisplayName("Use Display Names")]
	[RefreshProperties(RefreshProperties.All)]
	public bool UseDisplayNames {
		get { return this.PropertyManagerInternal._useDisplayNames;  }
		set {
			this.PropertyManagerInternal._useDisplayNames = value;
			SetValue("Use Display Names", value);
		}
	}

	/// <summary>
	/// Enables the use of the new /rest/api/2/search/jql endpoint for querying issues and related entities in Jira Cloud.
	/// </summary>
	[Category("")]
	[DefaultValue(true)]
	[Description("Enables the use of the new /rest/api/2/search/jql endpoint for querying issues and related entities in Jira Cloud.")]
	[DisplayName("Use Jql Search Endpoint")]
	[RefreshProperties(RefreshProperties.All)]
	public bool UseJqlSearchEndpoint {
		get { return this.PropertyManagerInternal._useJqlSearchEndpoint;  }
		set {
			this.PropertyManagerInternal._useJqlSearchEndpoint = value;
			SetValue("Use Jql Search Endpoint", value);
		}
	}

	/// <summary>
	/// Specifies the user ID of the authenticating Jira user account.
	/// </summary>
	[MyBrowsable]
	[Category("Authentication")]
	[DefaultValue("")]
	[Description("Specifies the user ID of the authenticating Jira user account.")]
	[DisplayName("User")]
	[RefreshProperties(RefreshProperties.All)]
	public string User {
		get { return this.PropertyManagerInternal._user;  }
		set {
			this.PropertyManagerInternal._user = value;
			SetValue("User", value);
		}
	}

	/// <summary>
	/// Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.
	/// </summary>
	[Category("")]
	[DefaultValue("")]
	[Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
	[DisplayName("User Defined Views")]
	[RefreshProperties(RefreshProperties.All)]
	public string UserDefinedViews {
		get { return this.PropertyManagerInternal._userDefinedViews;  }
		set {
			this.PropertyManagerInternal._userDefinedViews = value;
			SetValue("User Defined Views", value);
		}
	}

	/// <summary>
	/// Boolean determining if simple names should be used for tables and columns.
	/// </summary>
	[Category("")]
	[DefaultValue(false)]
	[Description("Boolean determining if simple names should be used for tables and columns.")]
	[DisplayName("Use Simple Names")]
	[RefreshProperties(RefreshProperties.All)]
	public bool UseSimpleNames {
		get { return this.PropertyManagerInternal._useSimpleNames;  }
		set {
			this.PropertyManagerInternal._useSimpleNames = value;
			SetValue("Use Simple Names", value);
		}
	}

	/// <summary>
	/// Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.
	/// </summary>
	[Category("Logging")]
	[DefaultValue("1")]
	[Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
	[DisplayName("Verbosity")]
	[RefreshProperties(RefreshProperties.All)]
	public string Verbosity {
		// Held as text, with a default of "1". The description gives the supported range as 1 to
		// 5.
		get { return this.PropertyManagerInternal._verbosity;  }
		set {
			this.PropertyManagerInternal._verbosity = value;
			SetValue("Verbosity", value);
		}
	}

	/// <summary>
	/// Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .
	/// </summary>
	[Category("Schema")]
	[DefaultValue("")]
	[Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
	[DisplayName("Views")]
	[RefreshProperties(RefreshProperties.All)]
	public string Views {
		get { return this.PropertyManagerInternal._views;  }
		set {
			this.PropertyManagerInternal._views= value;
			// Setting an empty string stores an empty value rather than removing the keyword, so
			// it is still serialised.
			SetValue("Views", value);
		}
	}

		/// <summary>
		/// Reading an unknown keyword throws ArgumentException instead of returning null. This
		/// matches DbConnectionStringBuilder, so callers should use TryGetValue when a keyword may
		/// be absent.
		/// </summary>
		public override object this[string key] {
			get {
				object value = null;
				if(TryGetValue(key, out value)){
					return value;
				}
				throw InvalidKeyword(key);
			}
			// Writing goes through TrySetValue. Any keyword that is neither a platform keyword, a
			// listed hidden keyword nor a "_persist_" key is rejected with ArgumentException.
			set {
				if(!TrySetValue(key, value)){
					throw InvalidKeyword(key);
				}
			}
		}

		/// <summary>
		/// Resets the manager's values and drops the two lazy stores, so they are recreated empty
		/// on next access. The hidden keyword list and the Keys cache are left as they are.
		/// </summary>
		public override void Clear() {
			base.Clear();
			this.PropertyManagerInternal.Clear();
			_undocumentedProperties = null;
			_userInputProperties = null;
		}

		/// <summary>
		/// The keyword list is built once and then returned unchanged, wrapped read-only, so
		/// callers cannot add to it.
		/// </summary>
		public override ICollection Keys {
			get {
				if(_validKeyWords == null){
					List<string> validKeyWords = this.PropertyManagerInternal.GetValidKeyWords();
					// ToArray takes a copy, so later changes to the manager's list do not reach
					// the cached collection.
					_validKeyWords = new ReadOnlyCollection<string>(validKeyWords.ToArray());
				}
				return _validKeyWords;
			}
		}

		/// <summary>
		/// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
		/// The manager's Remove runs only if the base store removed the key, because of
		/// short-circuit evaluation. The method reports true only when both removals succeed. A key
		/// held by the manager but missing from the base store is left in the manager.
		/// </summary>
		public override bool Remove(string key) {
			if(UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
				return true;
			}
			string displayName = PropertyManagerInternal.GetPrimaryKeyword(regex.Replace(key, string.Empty).ToLowerInvariant());
			key = string.IsNullOrEmpty(displayName) ? key : displayName;
			if(base.Remove(key) && this.PropertyManagerInternal.Remove(key)){
				return true;
			}
			return false;
		}

		/// <summary>
		/// The manager is asked first, so any platform keyword counts as present. The base store is
		/// then checked for anything else it holds.
		/// </summary>
		public override bool ContainsKey(string keyword) {
			if(this.PropertyManagerInternal.ContainsKey(keyword)){
				return true;
			}
			return base.ContainsKey(keyword);
		}

	/// <summary>
	/// Matches runs of whitespace. Keys are normalised by removing them and lower-casing, so "Auth
	/// Scheme", "authscheme" and "AUTH SCHEME" all resolve to "authscheme".
	/// </summary>
	static Regex regex = new Regex(@"\s+");

	/// <summary>
	/// Reads the platform tag out of a raw connection string before it is parsed, so that
	/// PlatformPropertyManager can be built for the right platform. It returns "odbc" when there is
	/// no usable tag. The search finds only the first occurrence of "EvdeFenApp", and it is
	/// case-sensitive. The character right after the prefix must be a space or '=', so a longer
	/// keyword that merely starts with the prefix is not taken as the tag. For example,
	/// "URL=x;EvdeFenApp=excel;User=u" yields "excel".
	/// </summary>
	private static string GetPlatform(string connString){
		const string prefix = "EvdeFenApp";
		string platform = "odbc";
		var cdatappIdx = connString.IndexOf(prefix);
		// The length check keeps the indexer from reading past the end when the string ends
		// exactly at the prefix. In that case the default "odbc" is kept.
		if(cdatappIdx > -1 && cdatappIdx + prefix.Length < connString.Length && (connString[cdatappIdx+prefix.Length] == ' ' || connString[cdatappIdx+prefix.Length] == '=')){
			// The pair runs up to the next ';' after the prefix, or to the end of the string when
			// the tag is the last pair. A quoted value that contains ';' would therefore be cut at
			// that ';'.
			int semiIdx = connString.IndexOf(";", cdatappIdx);
			string EvdeFenAppPair = string.Empty;
			if(semiIdx > -1){
				EvdeFenAppPair = connString.Substring(cdatappIdx, semiIdx - cdatappIdx);
			}else{
				EvdeFenAppPair = connString.Substring(cdatappIdx);
			}
			// Everything after the first '=' is returned as it stands, without trimming. For
			// example, "EvdeFenApp = excel" gives " excel" with a leading space. An '=' at the
			// very end of the pair leaves the platform at "odbc".
			var equalsIdx = EvdeFenAppPair.IndexOf("=");
			if(equalsIdx > -1 && equalsIdx + 1 < EvdeFenAppPair.Length){
				platform = EvdeFenAppPair.Substring(equalsIdx + 1);
			}
		}
		return platform;
	}

	/// <summary>
	/// Returned rather than thrown, so each caller writes the throw itself. The message uses the
	/// same wording as the standard builder for an unsupported keyword.
	/// </summary>
	Exception InvalidKeyword(string keyword) {
		string msg = string.Format("Keyword not supported: '{0}'", keyword);
		return new ArgumentException(msg);
	}

	/// <summary>
	/// Single write path for typed properties and accepted keywords. The value goes into the base
	/// store as text, and the original object is recorded in UserInputProperties.
	/// </summary>
	void SetValue(string key, object value) {
		// Convert.ToString without a culture uses the current culture here. The getter of
		// ConnectionString formats again with the invariant culture when the string is produced.
		base[key] = (value == null) ? null : Convert.ToString(value);
		// The input store is keyed by the normalised name, for example "Max Log File Size" becomes
		// "maxlogfilesize". This is the same form TryGetValue and TrySetValue use.
		string keyNormalized = regex.Replace(key, string.Empty).ToLowerInvariant();
		UserInputProperties.Add(keyNormalized, value);
	}

	/// <summary>
	/// Tries the get value.
	/// </summary>
	/// <param name="key">The key.</param>
	/// <param name="value">The value.</param>
	/// <returns>Returns true if a value can be retrieved for the specified key.</returns>
	public override bool TryGetValue(string key, out object value) {
		// The key is normalised before any lookup, so display names with spaces and compact names
		// reach the same entry.
		key = regex.Replace(key, string.Empty).ToLowerInvariant();
		value = null;
		// Platform keywords take precedence. A hidden keyword with the same normalised name as a
		// platform keyword is never consulted.
		if(this.PropertyManagerInternal.TryGetValue(key, out value)){
			return true;
		} else {
			// A listed hidden keyword always reports success. Its value is null while it is unset,
			// so reading it never throws.
			if(ProviderUndocumentedPropertyList.Contains(key)){
				if(UndocumentedProperties.ContainsKey(key)){
					value = UndocumentedProperties[key];
				}else{
					value = null;
				}
				return true;

			}
			// Any key that starts with "_persist_" after normalisation is accepted. Such keys are not
			// in the hidden list, so the ConnectionString getter does not emit them.
			if(key.StartsWith("_persist_")){
				value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Created on first access. Clear sets the backing field to null, which forces a fresh empty
	/// dictionary.
	/// </summary>
	internal Dictionary<string,string> UndocumentedProperties{
		get{
			if(_undocumentedProperties == null){
				_undocumentedProperties = new Dictionary<string, string>();
			}
			return _undocumentedProperties;
		}
	}

	/// <summary>
	/// Created on first access, in the same way as UndocumentedProperties.
	/// </summary>
	internal UserInputStore UserInputProperties{
		get{
			if(_userInputProperties == null){
				_userInputProperties = new UserInputStore();
			}
			return _userInputProperties;
		}
	}

	/// <summary>
	/// The list is built once per builder and kept across Clear and across new connection strings.
	/// </summary>
	private List<string> ProviderUndocumentedPropertyList{
		get{
			if(_providerUndocumentedPropertyList == null){
				_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
			}
			return _providerUndocumentedPropertyList;
		}
	}

	/// <summary>
	/// Names are already lower-case and contain no spaces, which is the form that TryGetValue and
	/// TrySetValue compare against. Any name added here must be in that form or it will never
	/// match. "serialization.format" keeps its dot, because normalisation removes only whitespace.
	/// </summary>
	private static List<string> GetDefaultUndocumentedPropertyList(){
		var undoc = new List<string>(){
				"allownormalizebitasbool","allowreadonlycolumnsinupdate","appendzerosuffixtodecimal","booleanasbit","booleancolumnsize","cachecommandtimeout","cachedbhaspoolingenabled","cacheoptions","cacheschema","cachestatusconnection","cachestatusprovider","cachetransactionsize","charset","checkpromptmode","class","clientculture","connecttimeout","contentbidiformatstr","convertdatetimetogmt","culture","customizeddefaultcatalogname","customizeddefaultschemaname","customizedlog","database","datestringformat","datetimestringformat","dbtable","defaultbinarysize","defaultcolumnsize","defaultdecimalprecision","defaultdecimalscale","defaultlongvarcharcolumnsize","defaulttimestampscale","disabletelemetry","driver","driverconfigonly","emptydatevalue","enabledscripttypes","enableexecspschemaonlyquery","enableloosecriteriaevaluation","enablemultipesyncs","enablepowerbicriteriamodifier","encalgo","enciv","enckey","enckeylen","excludeembeddedschemas","executestoredprocforschema","fetchsize","hideconnectionstringinlog","hidecustomerdatainexceptions","hideproperties","identifierquotestring","ignorepermissionserrors","ignoretypeerrors","ignoretypes","includesynonyms","invariantdecimalstring","jar","javatruststorepassword","javatruststorepath","javatruststoreprovider","javatruststoretype","jdbcdriverclassname","jdbcurl","logprefix","maxbinarysize","maxkeycolumnsize","maxprecision","metadatabidiformatstr","metadatasources","minimumdatetime","notifyusers","oauthencryptkey","oauthrefreshcontext","odadriverclass","odajndiname","odapassword","odapropertyconfigid","odaurl","odauser","oemkey","pli","preferreddateformats","preferredtimeformats","preloaddatalocation","prompt","providerpermissions","pwd","query","querycache","remarksreporting","replaceinvaliddateswithnull","replaceinvalidtypeswithnull","replaceinvalidvalueswithnull","replicateignoredeletederrors","replicateinterval","replicatestartdate","reportmetadataexceptions","returncatalog","returnschema","returnviewsastables","schemacacheduration","selectmethod","serialization.format","setbigstringtryclob","sqldbmsname","sslcert","ssopassword","ssoprovider","ssouser","supportaccesslinkedmode","supportenhancedsql","supportnativedatatype","supportscatalogsintabledefinitions","supportsschemasintabledefinitions","testpooledconnection","throwskeynotfound","timestringformat","tokenstorecontext","transactionasbatch","uid","usecacheinaccesslinkedmode","usecolumnlabelascolumnname","useinternalsecurityapi","useplatformsslvalidator","useragent","username","userviewsschemaname","usesso","validatestoredprocedureparameters","webservertimeout"};
		return undoc;
	}

	/// <summary>
	/// Accepts a keyword in two stages. Platform keywords go to the manager and are stored under
	/// their primary name. Listed hidden keywords go only to UndocumentedProperties.
	/// </summary>
	private bool TrySetValue(string key, object value) {
		key = regex.Replace(key, string.Empty).ToLowerInvariant();
		if(this.PropertyManagerInternal.TrySetValue(key, value)){
			// Aliases map to one primary keyword, so the base store and the serialised string
			// always use a single name for each setting.
			string primaryKey = this.PropertyManagerInternal.GetPrimaryKeyword(key);
			// When ConnectionStringParser.Kp returns true for the primary keyword, the assignment
			// is refused. The manager has already taken the value at that point, but the base
			// store has not.
			if(ConnectionStringParser.Kp(primaryKey)){
				return false;
			}
			SetValue(primaryKey, value);
			return true;
		}
		// Hidden values are kept as strings. A null value becomes an empty string through
		// Convert.ToString. Re-assigning the same key overwrites it instead of adding a duplicate.
		if(ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
			if (UndocumentedProperties.ContainsKey(key)) {
				UndocumentedProperties[key] = Convert.ToString(value);
			}else{
				UndocumentedProperties.Add(key, Convert.ToString(value));
			}
			return true;
		}
		return false;
	}
}
}
