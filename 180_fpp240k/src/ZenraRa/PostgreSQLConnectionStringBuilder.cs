/*
 * Exposes connection settings as typed, designer-annotated properties on top of
 * DbConnectionStringBuilder, and also accepts a fixed list of hidden keys plus any "_persist_"
 * key. Each typed property reads and writes a field on an fpp240k.PropertyManager that is created
 * lazily. Its setter then calls SetValue, which copies the value into base under the property's
 * display name and passes it to UserInputProperties. Indexer access goes through TryGetValue and
 * TrySetValue. These strip all whitespace from the key and lowercase it, then try the property
 * manager first, the hidden-key list second and the "_persist_" prefix last; hidden values live
 * only in UndocumentedProperties. Assigning a non-empty ConnectionString swaps in a property
 * manager chosen from the EvdeFenApp value before base parses the recomposed text. Reading
 * ConnectionString rebuilds the text from Keys and from the hidden keys that have a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Web.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;

namespace ZenraRa
{
	/// <summary>
	/// DefaultProperty makes AuthScheme the property that a designer or property grid selects first
	/// for this type.
	/// </summary>
	[System.ComponentModel.DefaultProperty("AuthScheme")]
	[System.ComponentModel.TypeConverter(typeof(PostgreSQLConnectionStringBuilderPropertySorter))]
	public class PostgreSQLConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Backing object for every typed property below. It is created on first read of
		/// PropertyManagerInternal with P(null), and the field is reassigned with
		/// P(GetPlatform(value)) each time a non-empty ConnectionString is assigned, before base
		/// re-applies the parsed pairs.
		/// </summary>
		private fpp240k.PropertyManager _platPropertyManager;
		/// <summary>
		/// Holds values for hidden-list keys and "_persist_" keys, keyed by their whitespace-free
		/// lowercase form, for example "cacheoptions". Values are kept as strings and are never
		/// written to base. Clear drops the whole dictionary by nulling the field, and the next
		/// access creates an empty one.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;
		/// <summary>
		/// Target that SetValue feeds with each typed or manager-routed value, keyed by the
		/// normalized name such as "authscheme". Clear nulls it, and it is recreated empty on next
		/// access.
		/// </summary>
		private fpp240k.UserInputStore _userInputProperties;
		/// <summary>
		/// Filled lazily from GetDefaultUndocumentedPropertyList. It decides which non-manager keys
		/// TryGetValue and TrySetValue accept, and which hidden values the ConnectionString getter
		/// writes out.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;

		/// <summary>
		/// Chains to the string constructor with "", which takes the empty branch of the
		/// ConnectionString setter. No platform is read, so the property manager is created later
		/// with P(null) on first use.
		/// </summary>
		public PostgreSQLConnectionStringBuilder() : this("")
		{
		}

		/// <summary>
		/// Cache for Keys, filled from PropertyManagerInternal.w() on the first read. No code in
		/// this class sets it back to null, so it keeps that first list even after Clear or after a
		/// new ConnectionString swaps the manager.
		/// </summary>
		ReadOnlyCollection<string> _validKeyWords = null;


		readonly StringComparer _comparer = StringComparer.OrdinalIgnoreCase;


		/// <summary>
		/// The text goes through this class's ConnectionString setter, so a non-empty string picks
		/// the property manager from its EvdeFenApp value before any pair is stored. A null
		/// argument takes the same empty branch as "".
		/// </summary>
		public PostgreSQLConnectionStringBuilder(string connString)
		{
			this.ConnectionString = connString;
		}

		/// <summary>
		/// Browsable(false) keeps this member out of the property grid. Every typed getter and
		/// setter, Clear, Keys, Remove, ContainsKey, TryGetValue and TrySetValue reach the manager
		/// through this property, so the first of them to run creates it if needed.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		internal fpp240k.PropertyManager PropertyManagerInternal
		{
			get
			{
				fpp240k.PropertyManager _returnValue;
				if (_platPropertyManager == null)
				{
					// Reached only while no non-empty connection string has been assigned on this
					// instance, because the ConnectionString setter writes the field directly.
					_platPropertyManager = fpp240k.PropertyManager.P(null);
				}
				
				_returnValue = _platPropertyManager;
				

				return _returnValue;
			}
		}

		/// <summary>
		/// Declared without override, this hides DbConnectionStringBuilder.ConnectionString. Code
		/// that holds the object as a DbConnectionStringBuilder reads and writes the base version,
		/// which skips both the platform selection and the two-pass rebuild done here.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				// The text is built in two passes. First comes every entry of Keys that
				// ShouldSerialize accepts and TryGetValue resolves, then every hidden-list key
				// that has a stored value. "_persist_" keys are stored but never emitted, because
				// the second loop walks only the fixed list.
				var builder = new XmlDataProvider.ConnectionStringComposer();

				object value;
				string txtKey, key;
				foreach (var item in Keys)
				{
					txtKey = (string)item;
					// Lowercased so that ShouldSerialize, TryGetValue and the indexer all receive
					// the same key. TryGetValue and the indexer also strip whitespace, so "Auth
					// Scheme" is looked up as "authscheme".
					key = txtKey.ToLowerInvariant();
					if (ShouldSerialize(key) && TryGetValue(key, out value))
					{
						// The value is read again through the indexer rather than taken from the
						// TryGetValue out parameter, and it is formatted with the invariant
						// culture. A null value is passed to Append as null, and for example a
						// stored bool true is written as "True".
						builder.Append(key, this[key] == null ? null : Convert.ToString(this[key], CultureInfo.InvariantCulture));
					}
				}
				
				// Walks the fixed list in its own order, so hidden keys always come after the
				// typed ones and appear in list order, not in the order they were set. Each list
				// entry is already lowercase, so ToLowerInvariant leaves it unchanged.
				foreach (string i in ProviderUndocumentedPropertyList)
				{
					key = i.ToLowerInvariant();
					if (this.UndocumentedProperties.ContainsKey(key))
					{
						builder.Append(key, this.UndocumentedProperties[key]);
					}
				}

				return builder.GetConnectionString();
			}
			set
			{
				// Null or "" goes straight to base and leaves the current property manager in
				// place. Only a non-empty string re-selects the platform and rebuilds the text.
				if (string.IsNullOrEmpty(value))
				{
					base.ConnectionString = value;
				}
				else
				{
					// GetPlatform returns "odbc" unless the text carries an EvdeFenApp value;
					// "Server=h;EvdeFenApp=excel" gives P("excel"). This runs before base parses
					// the text, so the pairs applied afterwards go through the newly assigned
					// manager.
					_platPropertyManager = fpp240k.PropertyManager.P(GetPlatform(value));

					// The reader yields pairs until GetNextPair returns null. A string that yields
					// no pair leaves the composer empty, and base then receives whatever
					// GetConnectionString returns for an empty composer.
					var item = new XmlDataProvider.ConnectionStringReader(value);
					XmlDataProvider.ConnectionStringPair pair;

					var builder = new XmlDataProvider.ConnectionStringComposer();

					// Each pair from the reader is copied into a fresh composer. base then receives the text that builder produces, not the raw
					// input.
					while ((pair = item.GetNextPair()) != null)
					{
						builder.Append(pair.Left, pair.Right);
					}
					
					// DbConnectionStringBuilder's setter clears the builder, which runs the Clear
					// override, and applies each parsed pair through the overridable indexer, so
					// every key in this text reaches TrySetValue. A key that TrySetValue refuses
					// raises the ArgumentException from InvalidKeyword out of this assignment.
					base.ConnectionString = builder.GetConnectionString();
				}
				
			}
		}

		/// <summary>
		/// Every typed property has the same shape. The getter returns one field of
		/// PropertyManagerInternal; the setter writes that field and then calls SetValue with the
		/// DisplayName text, so base holds the value under a spaced name such as "Allow Prepared
		/// Statement". DefaultValue and the other attributes only describe the property to a
		/// designer; the getter returns whatever the manager field currently holds.
		/// </summary>
		[Description("Prepare a query statement before its execution.")]
    	[DefaultValue(true)]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("")]
    	[DisplayName("Allow Prepared Statement")]
    	public bool AllowPreparedStatement
		{
		  get
		  {
		    return this.PropertyManagerInternal.zx;

		  }
		  set
		  {
		    // The manager field is written first, then SetValue stores the base copy as a string
		    // and passes the raw value to UserInputProperties, so true is kept in base as "True".
		    this.PropertyManagerInternal.zx = value;
		    SetValue("Allow Prepared Statement", value);
		  }
		}
    	/// <summary>
    	/// The setter stores any string it is given. Nothing in this class checks the value against
    	/// the CandidateValue list, so a value outside that list is kept in the manager and in base
    	/// unchanged.
    	/// </summary>
    	[DisplayName("Auth Scheme")]
    	[Category("Authentication")]
    	[TypeConverter(typeof(PostgreSQLConnectionStringBuilderConverter))]
    	[RefreshProperties(RefreshProperties.All)]
    	[CandidateValue("Password,AzureAD,AzurePassword,AzureMSI,AwsIAMRoles,AwsEC2Roles,GCPServiceAccount")]
    	[DefaultValue("Password")]
    	[Description("The scheme used for authentication. Accepted entries are Password, AzureAD, AzurePassword, AzureMSI, AwsIAMRoles, AwsEC2Roles, GCPServiceAccount.")]
    	public string AuthScheme
		{
		  get
		  {
		    return this.PropertyManagerInternal.t;

		  }
		  set
		  {
		    this.PropertyManagerInternal.t = value;
		    SetValue("Auth Scheme", value);
		  }
		}
    	[DisplayName("Auto Cache")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("Caching")]
    	[DefaultValue(false)]
    	[Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
    	public bool AutoCache
		{
		  get
		  {
		    return this.PropertyManagerInternal.zy;

		  }
		  set
		  {
		    this.PropertyManagerInternal.zy = value;
		    SetValue("Auto Cache", value);
		  }
		}
    	/// <summary>
    	/// String credentials follow the same path as every other property: manager field, then
    	/// base under "AWS Access Key", then UserInputProperties. An empty or null value is stored
    	/// the same way as any other value.
    	/// </summary>
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	[Description("Specifies your AWS account access key. This value is accessible from your AWS security credentials page.")]
    	[DisplayName("AWS Access Key")]
    	[Category("AWS Authentication")]
    	public string AWSAccessKey
		{
		  get
		  {
		    return this.PropertyManagerInternal.A;

		  }
		  set
		  {
		    this.PropertyManagerInternal.A = value;
		    SetValue("AWS Access Key", value);
		  }
		}
    	[MyBrowsable]
    	[DefaultValue("")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("AWS Authentication")]
    	[Description("A unique identifier that might be required when you assume a role in another account.")]
    	[DisplayName("AWS External Id")]
    	public string AWSExternalId
		{
		  get
		  {
		    return this.PropertyManagerInternal.g;

		  }
		  set
		  {
		    this.PropertyManagerInternal.g = value;
		    SetValue("AWS External Id", value);
		  }
		}
    	/// <summary>
    	/// Marked MyBrowsable, like AWSExternalId, AzureTenant, Database, Password, Port, Server
    	/// and User. The getter and setter work exactly like those of the unmarked properties.
    	/// </summary>
    	[DisplayName("AWS Role ARN")]
    	[Category("AWS Authentication")]
    	[MyBrowsable]
    	[Description("The Amazon Resource Name of the role to use when authenticating.")]
    	[DefaultValue("")]
    	[RefreshProperties(RefreshProperties.All)]
    	public string AWSRoleARN
		{
		  get
		  {
		    return this.PropertyManagerInternal.zz;

		  }
		  set
		  {
		    this.PropertyManagerInternal.zz = value;
		    SetValue("AWS Role ARN", value);
		  }
		}
    	[Category("AWS Authentication")]
    	[DisplayName("AWS Secret Key")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	[Description("Your AWS account secret key. This value is accessible from your AWS security credentials page.")]
    	public string AWSSecretKey
		{
		  get
		  {
		    return this.PropertyManagerInternal.F;

		  }
		  set
		  {
		    this.PropertyManagerInternal.F = value;
		    SetValue("AWS Secret Key", value);
		  }
		}
    	[MyBrowsable]
    	[Category("Azure Authentication")]
    	[DisplayName("Azure Tenant")]
    	[Description("Identifies the PostgreSQL tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	public string AzureTenant
		{
		  get
		  {
		    return this.PropertyManagerInternal.i;

		  }
		  set
		  {
		    this.PropertyManagerInternal.i = value;
		    SetValue("Azure Tenant", value);
		  }
		}
    	/// <summary>
    	/// Int properties reach base through Convert.ToString(object), which formats with the
    	/// current culture. The ConnectionString getter re-reads the value through the indexer and
    	/// formats it with the invariant culture, so the two string forms need not be produced the
    	/// same way.
    	/// </summary>
    	[DisplayName("Batch Size")]
    	[Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
    	[Category("")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue(0)]
    	public int BatchSize
		{
		  get
		  {
		    return this.PropertyManagerInternal.X;

		  }
		  set
		  {
		    this.PropertyManagerInternal.X = value;
		    SetValue("Batch Size", value);
		  }
		}
    	/// <summary>
    	/// The comma-separated text is stored as one string; this class neither splits nor
    	/// validates it.
    	/// </summary>
    	[Category("Schema")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
    	[DefaultValue("")]
    	[DisplayName("Browsable Schemas")]
    	public string BrowsableSchemas
		{
		  get
		  {
		    return this.PropertyManagerInternal.J;

		  }
		  set
		  {
		    this.PropertyManagerInternal.J = value;
		    SetValue("Browsable Schemas", value);
		  }
		}
    	/// <summary>
    	/// Bool properties reach base as "True" or "False". The indexer path may hand the manager a
    	/// string or a bool, depending on the caller.
    	/// </summary>
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("")]
    	[DisplayName("Browse Partitions")]
    	[Description("By default the provider exposes the super table and its partitions by metadata. You may hide sub partitions by setting this property to false.")]
    	[DefaultValue(true)]
    	public bool BrowsePartitions
		{
		  get
		  {
		    return this.PropertyManagerInternal.b;

		  }
		  set
		  {
		    this.PropertyManagerInternal.b = value;
		    SetValue("Browse Partitions", value);
		  }
		}
    	[Category("Caching")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	[DisplayName("Cache Connection")]
    	[Description("The connection string for the specified cache database.")]
    	public string CacheConnection
		{
		  get
		  {
		    return this.PropertyManagerInternal.x;

		  }
		  set
		  {
		    this.PropertyManagerInternal.x = value;
		    SetValue("Cache Connection", value);
		  }
		}
    	[DefaultValue("")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("Cache Driver")]
    	[Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
    	[Category("Caching")]
    	public string CacheDriver
		{
		  get
		  {
		    return this.PropertyManagerInternal.V;

		  }
		  set
		  {
		    this.PropertyManagerInternal.V = value;
		    SetValue("Cache Driver", value);
		  }
		}
    	/// <summary>
    	/// DefaultValue is the unexpanded text containing "%APPDATA%". No code in this class
    	/// expands environment tokens, and the getter returns the manager field as it stands.
    	/// </summary>
    	[Description("Specifies the path to the cache when caching to a file.")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("Cache Location")]
    	[Category("Caching")]
    	[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    	[DefaultValue("%APPDATA%\\EvdeFen\\PostgreSQL Data Provider")]
    	public string CacheLocation
		{
		  get
		  {
		    return this.PropertyManagerInternal.aaa;

		  }
		  set
		  {
		    this.PropertyManagerInternal.aaa = value;
		    SetValue("Cache Location", value);
		  }
		}
    	[Description("Determines whether the provider caches table metadata to a file-based cache database.")]
    	[Category("Caching")]
    	[DisplayName("Cache Metadata")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue(false)]
    	public bool CacheMetadata
		{
		  get
		  {
		    return this.PropertyManagerInternal.aab;

		  }
		  set
		  {
		    this.PropertyManagerInternal.aab = value;
		    SetValue("Cache Metadata", value);
		  }
		}
    	[DisplayName("Cache Provider")]
    	[DefaultValue("")]
    	[Category("Caching")]
    	[Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
    	[RefreshProperties(RefreshProperties.All)]
    	public string CacheProvider
		{
		  get
		  {
		    return this.PropertyManagerInternal.Q;

		  }
		  set
		  {
		    this.PropertyManagerInternal.Q = value;
		    SetValue("Cache Provider", value);
		  }
		}
    	/// <summary>
    	/// Int property with DefaultValue 600. Like the other ints, base receives its
    	/// current-culture string, for example "600".
    	/// </summary>
    	[RefreshProperties(RefreshProperties.All)]
    	[Description("The tolerance, in seconds, for stale data in the specified cache database.")]
    	[DisplayName("Cache Tolerance")]
    	[DefaultValue(600)]
    	[Category("Caching")]
    	public int CacheTolerance
		{
		  get
		  {
		    return this.PropertyManagerInternal.I;

		  }
		  set
		  {
		    this.PropertyManagerInternal.I = value;
		    SetValue("Cache Tolerance", value);
		  }
		}
    	[DisplayName("Callback URL")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Description("The URL users return to after authenticating to PostgreSQL via OAuth.")]
    	[Category("OAuth")]
    	[DefaultValue("https://localhost/")]
    	public string CallbackURL
		{
		  get
		  {
		    return this.PropertyManagerInternal.n;

		  }
		  set
		  {
		    this.PropertyManagerInternal.n = value;
		    SetValue("Callback URL", value);
		  }
		}
    	/// <summary>
    	/// Database, Server, Port, User and Password sit in the "Authentication" category. Each of
    	/// them writes its manager field and then its base entry through SetValue, like every other
    	/// property here.
    	/// </summary>
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("Database")]
    	[MyBrowsable]
    	[Category("Authentication")]
    	[DefaultValue("")]
    	[Description("The name of the PostgreSQL database.")]
    	public string Database
		{
		  get
		  {
		    return this.PropertyManagerInternal.aac;

		  }
		  set
		  {
		    this.PropertyManagerInternal.aac = value;
		    SetValue("Database", value);
		  }
		}
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("Default Domain")]
    	[DefaultValue("")]
    	[Category("")]
    	[Description("This property is used for the Oracle Database Gateway for ODBC.")]
    	public string DefaultDomain
		{
		  get
		  {
		    return this.PropertyManagerInternal.K;

		  }
		  set
		  {
		    this.PropertyManagerInternal.K = value;
		    SetValue("Default Domain", value);
		  }
		}
    	[Category("")]
    	[DisplayName("Enable Foreign Key Detection")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Description("Whether to detect the foreign keys in ODBC.")]
    	[DefaultValue(false)]
    	public bool EnableForeignKeyDetection
		{
		  get
		  {
		    return this.PropertyManagerInternal.a;

		  }
		  set
		  {
		    this.PropertyManagerInternal.a = value;
		    SetValue("Enable Foreign Key Detection", value);
		  }
		}
    	[DisplayName("Fetch Result Set Metadata")]
    	[Category("")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Description("This field sets whether the provider retrieves metadata pertaining to the schema and table name for resultset columns returned by the server.")]
    	[DefaultValue(false)]
    	public bool FetchResultSetMetadata
		{
		  get
		  {
		    return this.PropertyManagerInternal.aad;

		  }
		  set
		  {
		    this.PropertyManagerInternal.aad = value;
		    SetValue("Fetch Result Set Metadata", value);
		  }
		}
    	/// <summary>
    	/// PasswordPropertyText only masks the value when a property grid shows it. SetValue still
    	/// writes the text to base and to UserInputProperties, and the ConnectionString getter
    	/// writes it out like any other value that base holds.
    	/// </summary>
    	[Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
    	[RefreshProperties(RefreshProperties.All)]
    	[PasswordPropertyText(true)]
    	[DefaultValue("")]
    	[Category("Firewall")]
    	[DisplayName("Firewall Password")]
    	public string FirewallPassword
		{
		  get
		  {
		    return this.PropertyManagerInternal.o;

		  }
		  set
		  {
		    this.PropertyManagerInternal.o = value;
		    SetValue("Firewall Password", value);
		  }
		}
    	/// <summary>
    	/// FirewallPort is an int, whereas Port and SSHPort are strings, so those two accept any
    	/// text and are stored unparsed.
    	/// </summary>
    	[Description("Specifies the TCP port to be used for a proxy-based firewall.")]
    	[Category("Firewall")]
    	[DefaultValue(0)]
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("Firewall Port")]
    	public int FirewallPort
		{
		  get
		  {
		    return this.PropertyManagerInternal.O;

		  }
		  set
		  {
		    this.PropertyManagerInternal.O = value;
		    SetValue("Firewall Port", value);
		  }
		}
    	[Category("Firewall")]
    	[Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
    	[DisplayName("Firewall Server")]
    	[DefaultValue("")]
    	[RefreshProperties(RefreshProperties.All)]
    	public string FirewallServer
		{
		  get
		  {
		    return this.PropertyManagerInternal.e;

		  }
		  set
		  {
		    this.PropertyManagerInternal.e = value;
		    SetValue("Firewall Server", value);
		  }
		}
    	/// <summary>
    	/// The value is not compared with "NONE,TUNNEL,SOCKS4,SOCKS5" in this setter; whatever
    	/// string is given goes to the manager field and to base.
    	/// </summary>
    	[Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
    	[DefaultValue("NONE")]
    	[Category("Firewall")]
    	[TypeConverter(typeof(PostgreSQLConnectionStringBuilderConverter))]
    	[DisplayName("Firewall Type")]
    	[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    	[RefreshProperties(RefreshProperties.All)]
    	public string FirewallType
		{
		  get
		  {
		    return this.PropertyManagerInternal.C;

		  }
		  set
		  {
		    this.PropertyManagerInternal.C = value;
		    SetValue("Firewall Type", value);
		  }
		}
    	[DisplayName("Firewall User")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	[Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
    	[Category("Firewall")]
    	public string FirewallUser
		{
		  get
		  {
		    return this.PropertyManagerInternal.W;

		  }
		  set
		  {
		    this.PropertyManagerInternal.W = value;
		    SetValue("Firewall User", value);
		  }
		}
    	[DefaultValue("")]
    	[Description("Visibility restriction filter which is used to hide schemas from the list of schemas obtained by querying metadata. For example, 'information_schema, pg_catalog'. Schema names are case sensitive.")]
    	[DisplayName("Ignored Schemas")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("Schema")]
    	public string IgnoredSchemas
		{
		  get
		  {
		    return this.PropertyManagerInternal.aae;

		  }
		  set
		  {
		    this.PropertyManagerInternal.aae = value;
		    SetValue("Ignored Schemas", value);
		  }
		}
    	[Category("")]
    	[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    	[DisplayName("Include Dual Table")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue(false)]
    	public bool IncludeDualTable
		{
		  get
		  {
		    return this.PropertyManagerInternal.D;

		  }
		  set
		  {
		    this.PropertyManagerInternal.D = value;
		    SetValue("Include Dual Table", value);
		  }
		}
    	[Description("If set to true, the provider will query for the types of individual tables and views.")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("")]
    	[DefaultValue(false)]
    	[DisplayName("Include Table Types")]
    	public bool IncludeTableTypes
		{
		  get
		  {
		    return this.PropertyManagerInternal.aaf;

		  }
		  set
		  {
		    this.PropertyManagerInternal.aaf = value;
		    SetValue("Include Table Types", value);
		  }
		}
    	/// <summary>
    	/// The default "GETANDREFRESH" is designer metadata only; the getter returns the manager
    	/// field, which this class never fills with a default.
    	/// </summary>
    	[Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
    	[Category("OAuth")]
    	[CandidateValue("OFF,REFRESH,GETANDREFRESH")]
    	[TypeConverter(typeof(PostgreSQLConnectionStringBuilderConverter))]
    	[DisplayName("Initiate OAuth")]
    	[DefaultValue("GETANDREFRESH")]
    	[RefreshProperties(RefreshProperties.All)]
    	public string InitiateOAuth
		{
		  get
		  {
		    return this.PropertyManagerInternal.r;

		  }
		  set
		  {
		    this.PropertyManagerInternal.r = value;
		    SetValue("Initiate OAuth", value);
		  }
		}
    	/// <summary>
    	/// Another candidate-list string. Any text is stored, and base keeps it under "Insert
    	/// Mode".
    	/// </summary>
    	[Description("Specifies what method to use when inserting bulk data. By default DML mode is used.")]
    	[Category("")]
    	[TypeConverter(typeof(PostgreSQLConnectionStringBuilderConverter))]
    	[DefaultValue("DML")]
    	[RefreshProperties(RefreshProperties.All)]
    	[CandidateValue("DML,CSVStream")]
    	[DisplayName("Insert Mode")]
    	public string InsertMode
		{
		  get
		  {
		    return this.PropertyManagerInternal.aag;

		  }
		  set
		  {
		    this.PropertyManagerInternal.aag = value;
		    SetValue("Insert Mode", value);
		  }
		}
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("Kerberos KDC")]
    	[DefaultValue("")]
    	[Category("Kerberos")]
    	[Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
    	public string KerberosKDC
		{
		  get
		  {
		    return this.PropertyManagerInternal.U;

		  }
		  set
		  {
		    this.PropertyManagerInternal.U = value;
		    SetValue("Kerberos KDC", value);
		  }
		}
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	[Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
    	[Category("Kerberos")]
    	[DisplayName("Kerberos Keytab File")]
    	public string KerberosKeytabFile
		{
		  get
		  {
		    return this.PropertyManagerInternal.aah;

		  }
		  set
		  {
		    this.PropertyManagerInternal.aah = value;
		    SetValue("Kerberos Keytab File", value);
		  }
		}
    	[Description("The Kerberos Realm used to authenticate the user.")]
    	[Category("Kerberos")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	[DisplayName("Kerberos Realm")]
    	public string KerberosRealm
		{
		  get
		  {
		    return this.PropertyManagerInternal.d;

		  }
		  set
		  {
		    this.PropertyManagerInternal.d = value;
		    SetValue("Kerberos Realm", value);
		  }
		}
    	[Description("The Kerberos KDC of the service.")]
    	[DefaultValue("")]
    	[Category("Kerberos")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("Kerberos Service KDC")]
    	public string KerberosServiceKDC
		{
		  get
		  {
		    return this.PropertyManagerInternal.y;

		  }
		  set
		  {
		    this.PropertyManagerInternal.y = value;
		    SetValue("Kerberos Service KDC", value);
		  }
		}
    	[DisplayName("Kerberos Service Realm")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	[Category("Kerberos")]
    	[Description("The Kerberos realm of the service.")]
    	public string KerberosServiceRealm
		{
		  get
		  {
		    return this.PropertyManagerInternal.Z;

		  }
		  set
		  {
		    this.PropertyManagerInternal.Z = value;
		    SetValue("Kerberos Service Realm", value);
		  }
		}
    	[DisplayName("Kerberos SPN")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("Kerberos")]
    	[Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
    	[DefaultValue("")]
    	public string KerberosSPN
		{
		  get
		  {
		    return this.PropertyManagerInternal.At;

		  }
		  set
		  {
		    this.PropertyManagerInternal.At = value;
		    SetValue("Kerberos SPN", value);
		  }
		}
    	[DefaultValue("")]
    	[Category("Kerberos")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("Kerberos Ticket Cache")]
    	[Description("The full file path to an MIT Kerberos credential cache file.")]
    	public string KerberosTicketCache
		{
		  get
		  {
		    return this.PropertyManagerInternal.AA;

		  }
		  set
		  {
		    this.PropertyManagerInternal.AA = value;
		    SetValue("Kerberos Ticket Cache", value);
		  }
		}
    	[Category("Kerberos")]
    	[DisplayName("Kerberos User")]
    	[Description("The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.")]
    	[DefaultValue("")]
    	[RefreshProperties(RefreshProperties.All)]
    	public string KerberosUser
		{
		  get
		  {
		    return this.PropertyManagerInternal.Ag;

		  }
		  set
		  {
		    this.PropertyManagerInternal.Ag = value;
		    SetValue("Kerberos User", value);
		  }
		}
    	/// <summary>
    	/// Int with DefaultValue 255. The setter accepts any int, including zero and negatives,
    	/// because no range is checked here.
    	/// </summary>
    	[Description("The maximum length of a primary key column.")]
    	[Category("")]
    	[DisplayName("Limit Key Size")]
    	[DefaultValue(255)]
    	[RefreshProperties(RefreshProperties.All)]
    	public int LimitKeySize
		{
		  get
		  {
		    return this.PropertyManagerInternal.aai;

		  }
		  set
		  {
		    this.PropertyManagerInternal.aai = value;
		    SetValue("Limit Key Size", value);
		  }
		}
    	[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    	[Category("Schema")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("Location")]
    	[Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
    	[DefaultValue("%APPDATA%\\EvdeFen\\PostgreSQL Data Provider\\Schema")]
    	public string Location
		{
		  get
		  {
		    return this.PropertyManagerInternal.Ah;

		  }
		  set
		  {
		    this.PropertyManagerInternal.Ah = value;
		    SetValue("Location", value);
		  }
		}
    	[Editor(typeof(FileSelector), typeof(UITypeEditor))]
    	[Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("Logfile")]
    	[Category("Logging")]
    	[DefaultValue("")]
    	public string Logfile
		{
		  get
		  {
		    return this.PropertyManagerInternal.AF;

		  }
		  set
		  {
		    this.PropertyManagerInternal.AF = value;
		    SetValue("Logfile", value);
		  }
		}
    	[DisplayName("Log Modules")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	[Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
    	[Category("Logging")]
    	public string LogModules
		{
		  get
		  {
		    return this.PropertyManagerInternal.Ai;

		  }
		  set
		  {
		    this.PropertyManagerInternal.Ai = value;
		    SetValue("Log Modules", value);
		  }
		}
    	[DefaultValue(false)]
    	[Category("")]
    	[Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
    	[DisplayName("Map Bigint To Varchar")]
    	[RefreshProperties(RefreshProperties.All)]
    	public bool MapBigintToVarchar
		{
		  get
		  {
		    return this.PropertyManagerInternal.aaj;

		  }
		  set
		  {
		    this.PropertyManagerInternal.aaj = value;
		    SetValue("Map Bigint To Varchar", value);
		  }
		}
    	[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("")]
    	[DisplayName("Map To Int")]
    	[DefaultValue(false)]
    	public bool MapToInt
		{
		  get
		  {
		    return this.PropertyManagerInternal.G;

		  }
		  set
		  {
		    this.PropertyManagerInternal.G = value;
		    SetValue("Map To Int", value);
		  }
		}
    	/// <summary>
    	/// The property type is string and DefaultValue is the string "-1", not an int. The value
    	/// is stored as given and never parsed in this class.
    	/// </summary>
    	[DisplayName("Map To Long Varchar")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("")]
    	[DefaultValue("-1")]
    	[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    	public string MapToLongVarchar
		{
		  get
		  {
		    return this.PropertyManagerInternal.AJ;

		  }
		  set
		  {
		    this.PropertyManagerInternal.AJ = value;
		    SetValue("Map To Long Varchar", value);
		  }
		}
    	[Category("")]
    	[DefaultValue(true)]
    	[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("Map To WVarchar")]
    	public bool MapToWVarchar
		{
		  get
		  {
		    return this.PropertyManagerInternal.Y;

		  }
		  set
		  {
		    this.PropertyManagerInternal.Y = value;
		    SetValue("Map To WVarchar", value);
		  }
		}
    	[DefaultValue(16000)]
    	[Category("")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("Maximum Column Size")]
    	[Description("The maximum column size.")]
    	public int MaximumColumnSize
		{
		  get
		  {
		    return this.PropertyManagerInternal.aak;

		  }
		  set
		  {
		    this.PropertyManagerInternal.aak = value;
		    SetValue("Maximum Column Size", value);
		  }
		}
    	/// <summary>
    	/// Int with DefaultValue -1. The setter accepts any value, because this class checks no
    	/// range.
    	/// </summary>
    	[Category("Logging")]
    	[DisplayName("Max Log File Count")]
    	[Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
    	[DefaultValue(-1)]
    	[RefreshProperties(RefreshProperties.All)]
    	public int MaxLogFileCount
		{
		  get
		  {
		    return this.PropertyManagerInternal.q;

		  }
		  set
		  {
		    this.PropertyManagerInternal.q = value;
		    SetValue("Max Log File Count", value);
		  }
		}
    	[Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
    	[DefaultValue("100MB")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("Max Log File Size")]
    	[Category("Logging")]
    	public string MaxLogFileSize
		{
		  get
		  {
		    return this.PropertyManagerInternal.Ax;

		  }
		  set
		  {
		    this.PropertyManagerInternal.Ax = value;
		    SetValue("Max Log File Size", value);
		  }
		}
    	[DisplayName("Max Rows")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue(-1)]
    	[Category("")]
    	[Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
    	public int MaxRows
		{
		  get
		  {
		    return this.PropertyManagerInternal.B;

		  }
		  set
		  {
		    this.PropertyManagerInternal.B = value;
		    SetValue("Max Rows", value);
		  }
		}
    	[DisplayName("OAuth Access Token")]
    	[Category("OAuth")]
    	[Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
    	[DefaultValue("")]
    	[RefreshProperties(RefreshProperties.All)]
    	public string OAuthAccessToken
		{
		  get
		  {
		    return this.PropertyManagerInternal.AV;

		  }
		  set
		  {
		    this.PropertyManagerInternal.AV = value;
		    SetValue("OAuth Access Token", value);
		  }
		}
    	[DefaultValue("")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("OAuth Client Id")]
    	[Category("OAuth")]
    	[Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
    	public string OAuthClientId
		{
		  get
		  {
		    return this.PropertyManagerInternal.As;

		  }
		  set
		  {
		    this.PropertyManagerInternal.As = value;
		    SetValue("OAuth Client Id", value);
		  }
		}
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("OAuth")]
    	[DisplayName("OAuth Client Secret")]
    	[DefaultValue("")]
    	[Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
    	public string OAuthClientSecret
		{
		  get
		  {
		    return this.PropertyManagerInternal.AQ;

		  }
		  set
		  {
		    this.PropertyManagerInternal.AQ = value;
		    SetValue("OAuth Client Secret", value);
		  }
		}
    	/// <summary>
    	/// The getter copies the field into a local before returning it, which behaves exactly like
    	/// the direct-return getters.
    	/// </summary>
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("OAuth Expires In")]
    	[DefaultValue("")]
    	[Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
    	[Category("OAuth")]
    	public string OAuthExpiresIn
		{
		  get
		  {
		    string _returnValue = this.PropertyManagerInternal.An;
		    return _returnValue;

		  }
		  set
		  {
		    this.PropertyManagerInternal.An = value;
		    SetValue("OAuth Expires In", value);
		  }
		}
    	[Description("Specifies the grant type for the chosen OAuth flow.  This value should be the same as the grant_type that was set during OAuth custom application creation.")]
    	[CandidateValue("CODE,CLIENT")]
    	[DefaultValue("CODE")]
    	[DisplayName("OAuth Grant Type")]
    	[RefreshProperties(RefreshProperties.All)]
    	[TypeConverter(typeof(PostgreSQLConnectionStringBuilderConverter))]
    	[Category("OAuth")]
    	public string OAuthGrantType
		{
		  get
		  {
		    return this.PropertyManagerInternal.Al;

		  }
		  set
		  {
		    this.PropertyManagerInternal.Al = value;
		    SetValue("OAuth Grant Type", value);
		  }
		}
    	/// <summary>
    	/// MultilineStringEditor lets a property grid edit the value as several lines. The result
    	/// is still one string, and it is stored with its line breaks in the manager and in base.
    	/// </summary>
    	[Category("JWT OAuth")]
    	[Description("The JWT Certificate store.")]
    	[DefaultValue("")]
    	[DisplayName("OAuth JWT Cert")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    	public string OAuthJWTCert
		{
		  get
		  {
		    return this.PropertyManagerInternal.AK;

		  }
		  set
		  {
		    this.PropertyManagerInternal.AK = value;
		    SetValue("OAuth JWT Cert", value);
		  }
		}
    	/// <summary>
    	/// Masked in a property grid only; SetValue copies it into base and UserInputProperties
    	/// like the other values.
    	/// </summary>
    	[DefaultValue("")]
    	[Category("JWT OAuth")]
    	[Description("The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.")]
    	[DisplayName("OAuth JWT Cert Password")]
    	[PasswordPropertyText(true)]
    	[RefreshProperties(RefreshProperties.All)]
    	public string OAuthJWTCertPassword
		{
		  get
		  {
		    return this.PropertyManagerInternal.Ao;

		  }
		  set
		  {
		    this.PropertyManagerInternal.Ao = value;
		    SetValue("OAuth JWT Cert Password", value);
		  }
		}
    	/// <summary>
    	/// DefaultValue is "*". Like every default here, it is not written into the manager or into
    	/// base by this class.
    	/// </summary>
    	[Category("JWT OAuth")]
    	[Description("The subject of the OAuth JWT certificate used to locate a matching certificate in the store. Supports partial matches and the wildcard '*' to select the first certificate.")]
    	[DefaultValue("*")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("OAuth JWT Cert Subject")]
    	public string OAuthJWTCertSubject
		{
		  get
		  {
		    return this.PropertyManagerInternal.Ae;

		  }
		  set
		  {
		    this.PropertyManagerInternal.Ae = value;
		    SetValue("OAuth JWT Cert Subject", value);
		  }
		}
    	[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB,GOOGLEJSON,GOOGLEJSONBLOB")]
    	[DefaultValue("USER")]
    	[Description("The type of key store containing the JWT Certificate.")]
    	[DisplayName("OAuth JWT Cert Type")]
    	[TypeConverter(typeof(PostgreSQLConnectionStringBuilderConverter))]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("JWT OAuth")]
    	public string OAuthJWTCertType
		{
		  get
		  {
		    return this.PropertyManagerInternal.AC;

		  }
		  set
		  {
		    this.PropertyManagerInternal.AC = value;
		    SetValue("OAuth JWT Cert Type", value);
		  }
		}
    	[DefaultValue("")]
    	[Description("Gets and refreshes the currently-active OAuth Access Token.")]
    	[DisplayName("OAuth Refresh Token")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("OAuth")]
    	public string OAuthRefreshToken
		{
		  get
		  {
		    return this.PropertyManagerInternal.AW;

		  }
		  set
		  {
		    this.PropertyManagerInternal.AW = value;
		    SetValue("OAuth Refresh Token", value);
		  }
		}
    	[Category("OAuth")]
    	[Editor(typeof(FileSelector), typeof(UITypeEditor))]
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("OAuth Settings Location")]
    	[Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
    	[DefaultValue("registry://%DSN%")]
    	public string OAuthSettingsLocation
		{
		  get
		  {
		    return this.PropertyManagerInternal.AM;

		  }
		  set
		  {
		    this.PropertyManagerInternal.AM = value;
		    SetValue("OAuth Settings Location", value);
		  }
		}
    	[Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("OAuth Token Timestamp")]
    	[DefaultValue("")]
    	[Category("OAuth")]
    	public string OAuthTokenTimestamp
		{
		  get
		  {
		    return this.PropertyManagerInternal.Ar;

		  }
		  set
		  {
		    this.PropertyManagerInternal.Ar = value;
		    SetValue("OAuth Token Timestamp", value);
		  }
		}
    	[Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
    	[Category("OAuth")]
    	[DisplayName("OAuth Verifier")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	public string OAuthVerifier
		{
		  get
		  {
		    return this.PropertyManagerInternal.Ab;

		  }
		  set
		  {
		    this.PropertyManagerInternal.Ab = value;
		    SetValue("OAuth Verifier", value);
		  }
		}
    	[DefaultValue(false)]
    	[Category("Caching")]
    	[DisplayName("Offline")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Description("Get the data from the specified cache database instead of live PostgreSQL data.")]
    	public bool Offline
		{
		  get
		  {
		    return this.PropertyManagerInternal.aal;

		  }
		  set
		  {
		    this.PropertyManagerInternal.aal = value;
		    SetValue("Offline", value);
		  }
		}
    	/// <summary>
    	/// The value is kept as one string under "Other". Nothing here splits it into separate
    	/// keys, so the names inside it never reach UndocumentedProperties or the hidden-key list.
    	/// </summary>
    	[Category("")]
    	[Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
    	[DefaultValue("")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("Other")]
    	public string Other
		{
		  get
		  {
		    return this.PropertyManagerInternal.AU;

		  }
		  set
		  {
		    this.PropertyManagerInternal.AU = value;
		    SetValue("Other", value);
		  }
		}
    	[DisplayName("Password")]
    	[RefreshProperties(RefreshProperties.All)]
    	[PasswordPropertyText(true)]
    	[Category("Authentication")]
    	[MyBrowsable]
    	[DefaultValue("")]
    	[Description("Specifies the password of the authenticating user account.")]
    	public string Password
		{
		  get
		  {
		    return this.PropertyManagerInternal.AP;

		  }
		  set
		  {
		    this.PropertyManagerInternal.AP = value;
		    SetValue("Password", value);
		  }
		}
    	/// <summary>
    	/// Port is typed as string with DefaultValue "5432", so non-numeric text is accepted and
    	/// stored.
    	/// </summary>
    	[DisplayName("Port")]
    	[RefreshProperties(RefreshProperties.All)]
    	[MyBrowsable]
    	[Category("Authentication")]
    	[Description("The port number of the PostgreSQL server.")]
    	[DefaultValue("5432")]
    	public string Port
		{
		  get
		  {
		    return this.PropertyManagerInternal.Ad;

		  }
		  set
		  {
		    this.PropertyManagerInternal.Ad = value;
		    SetValue("Port", value);
		  }
		}
    	[DisplayName("Query Passthrough")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("")]
    	[DefaultValue(true)]
    	[Description("This option passes the query to the PostgreSQL server as is.")]
    	public bool QueryPassthrough
		{
		  get
		  {
		    return this.PropertyManagerInternal.N;

		  }
		  set
		  {
		    this.PropertyManagerInternal.N = value;
		    SetValue("Query Passthrough", value);
		  }
		}
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue(false)]
    	[DisplayName("Readonly")]
    	[Category("")]
    	[Description("Toggles read-only access to PostgreSQL from the provider.")]
    	public bool Readonly
		{
		  get
		  {
		    return this.PropertyManagerInternal.E;

		  }
		  set
		  {
		    this.PropertyManagerInternal.E = value;
		    SetValue("Readonly", value);
		  }
		}
    	/// <summary>
    	/// Same local-copy getter as OAuthExpiresIn; the value comes from the manager field
    	/// unchanged.
    	/// </summary>
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	[DisplayName("RTK")]
    	[Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
    	[Category("")]
    	public string RTK
		{
		  get
		  {
		    string _returnValue = this.PropertyManagerInternal.Ay;
		    return _returnValue;

		  }
		  set
		  {
		    this.PropertyManagerInternal.Ay = value;
		    SetValue("RTK", value);
		  }
		}
    	[Description("The host name or IP address of the server.")]
    	[MyBrowsable]
    	[DisplayName("Server")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("Authentication")]
    	[DefaultValue("")]
    	public string Server
		{
		  get
		  {
		    return this.PropertyManagerInternal.AZ;

		  }
		  set
		  {
		    this.PropertyManagerInternal.AZ = value;
		    SetValue("Server", value);
		  }
		}
    	/// <summary>
    	/// The setter accepts any string, not just the three candidates, and stores it under "SSH
    	/// Auth Mode".
    	/// </summary>
    	[TypeConverter(typeof(PostgreSQLConnectionStringBuilderConverter))]
    	[CandidateValue("None,Password,Public_Key")]
    	[Description("The authentication method used when establishing an SSH Tunnel to the service.")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("Password")]
    	[Category("SSH")]
    	[DisplayName("SSH Auth Mode")]
    	public string SSHAuthMode
		{
		  get
		  {
		    return this.PropertyManagerInternal.gt;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gt = value;
		    SetValue("SSH Auth Mode", value);
		  }
		}
    	[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    	[Description("A certificate to be used for authenticating the SSHUser.")]
    	[DisplayName("SSH Client Cert")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("SSH")]
    	[DefaultValue("")]
    	public string SSHClientCert
		{
		  get
		  {
		    return this.PropertyManagerInternal.gA;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gA = value;
		    SetValue("SSH Client Cert", value);
		  }
		}
    	/// <summary>
    	/// Masked in a property grid only; the value still goes through SetValue into base and
    	/// UserInputProperties.
    	/// </summary>
    	[RefreshProperties(RefreshProperties.All)]
    	[PasswordPropertyText(true)]
    	[DefaultValue("")]
    	[Description("The password of the SSHClientCert key if it has one.")]
    	[Category("SSH")]
    	[DisplayName("SSH Client Cert Password")]
    	public string SSHClientCertPassword
		{
		  get
		  {
		    return this.PropertyManagerInternal.gg;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gg = value;
		    SetValue("SSH Client Cert Password", value);
		  }
		}
    	[DefaultValue("*")]
    	[Description("The subject of the SSH client certificate.")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("SSH")]
    	[DisplayName("SSH Client Cert Subject")]
    	public string SSHClientCertSubject
		{
		  get
		  {
		    return this.PropertyManagerInternal.gh;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gh = value;
		    SetValue("SSH Client Cert Subject", value);
		  }
		}
    	/// <summary>
    	/// The candidate list differs from those of OAuthJWTCertType and SSLClientCertType, but
    	/// none of the three setters checks its value against its list.
    	/// </summary>
    	[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB")]
    	[DisplayName("SSH Client Cert Type")]
    	[DefaultValue("PEMKEY_FILE")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("SSH")]
    	[TypeConverter(typeof(PostgreSQLConnectionStringBuilderConverter))]
    	[Description("The type of SSHClientCert private key.")]
    	public string SSHClientCertType
		{
		  get
		  {
		    return this.PropertyManagerInternal.gF;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gF = value;
		    SetValue("SSH Client Cert Type", value);
		  }
		}
    	[DisplayName("SSH Password")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	[Category("SSH")]
    	[Description("The SSH password.")]
    	[PasswordPropertyText(true)]
    	public string SSHPassword
		{
		  get
		  {
		    return this.PropertyManagerInternal.gi;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gi = value;
		    SetValue("SSH Password", value);
		  }
		}
    	/// <summary>
    	/// String port with DefaultValue "22"; this class stores it without any numeric check.
    	/// </summary>
    	[DisplayName("SSH Port")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("SSH")]
    	[Description("The SSH port.")]
    	[DefaultValue("22")]
    	public string SSHPort
		{
		  get
		  {
		    return this.PropertyManagerInternal.gJ;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gJ = value;
		    SetValue("SSH Port", value);
		  }
		}
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	[DisplayName("SSH Server")]
    	[Category("SSH")]
    	[Description("The SSH server.")]
    	public string SSHServer
		{
		  get
		  {
		    return this.PropertyManagerInternal.gx;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gx = value;
		    SetValue("SSH Server", value);
		  }
		}
    	[DefaultValue("")]
    	[DisplayName("SSH Server Fingerprint")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("SSH")]
    	[Description("The SSH server fingerprint.")]
    	public string SSHServerFingerprint
		{
		  get
		  {
		    return this.PropertyManagerInternal.gV;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gV = value;
		    SetValue("SSH Server Fingerprint", value);
		  }
		}
    	[Category("SSH")]
    	[DisplayName("SSH User")]
    	[DefaultValue("")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Description("The SSH user.")]
    	public string SSHUser
		{
		  get
		  {
		    return this.PropertyManagerInternal.gs;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gs = value;
		    SetValue("SSH User", value);
		  }
		}
    	[RefreshProperties(RefreshProperties.All)]
    	[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    	[DefaultValue("")]
    	[Category("SSL")]
    	[DisplayName("SSL Client Cert")]
    	[Description("Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.")]
    	public string SSLClientCert
		{
		  get
		  {
		    return this.PropertyManagerInternal.gQ;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gQ = value;
		    SetValue("SSL Client Cert", value);
		  }
		}
    	/// <summary>
    	/// Masked in a property grid only. SetValue writes the text to base and
    	/// UserInputProperties, and the ConnectionString getter can emit it.
    	/// </summary>
    	[Category("SSL")]
    	[DisplayName("SSL Client Cert Password")]
    	[Description("Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.")]
    	[PasswordPropertyText(true)]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	public string SSLClientCertPassword
		{
		  get
		  {
		    return this.PropertyManagerInternal.gn;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gn = value;
		    SetValue("SSL Client Cert Password", value);
		  }
		}
    	[DisplayName("SSL Client Cert Subject")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("*")]
    	[Description("Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.")]
    	[Category("SSL")]
    	public string SSLClientCertSubject
		{
		  get
		  {
		    return this.PropertyManagerInternal.gl;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gl = value;
		    SetValue("SSL Client Cert Subject", value);
		  }
		}
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("USER")]
    	[Description("Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.")]
    	[TypeConverter(typeof(PostgreSQLConnectionStringBuilderConverter))]
    	[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
    	[Category("SSL")]
    	[DisplayName("SSL Client Cert Type")]
    	public string SSLClientCertType
		{
		  get
		  {
		    return this.PropertyManagerInternal.gK;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gK = value;
		    SetValue("SSL Client Cert Type", value);
		  }
		}
    	[RefreshProperties(RefreshProperties.All)]
    	[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    	[DefaultValue("")]
    	[Category("SSL")]
    	[Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
    	[DisplayName("SSL Server Cert")]
    	public string SSLServerCert
		{
		  get
		  {
		    return this.PropertyManagerInternal.go;

		  }
		  set
		  {
		    this.PropertyManagerInternal.go = value;
		    SetValue("SSL Server Cert", value);
		  }
		}
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	[DisplayName("Tables")]
    	[Category("Schema")]
    	[Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
    	public string Tables
		{
		  get
		  {
		    return this.PropertyManagerInternal.ge;

		  }
		  set
		  {
		    this.PropertyManagerInternal.ge = value;
		    SetValue("Tables", value);
		  }
		}
    	/// <summary>
    	/// Int property. Zero and negative values are stored as given, because no range is enforced
    	/// in this setter.
    	/// </summary>
    	[Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue(30)]
    	[DisplayName("Timeout")]
    	[Category("")]
    	public int Timeout
		{
		  get
		  {
		    return this.PropertyManagerInternal.aam;

		  }
		  set
		  {
		    this.PropertyManagerInternal.aam = value;
		    SetValue("Timeout", value);
		  }
		}
    	[Category("")]
    	[Description("Sets the time zone the server will use to return datetime/timestamp columns.")]
    	[DisplayName("Time Zone")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	public string TimeZone
		{
		  get
		  {
		    return this.PropertyManagerInternal.gC;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gC = value;
		    SetValue("Time Zone", value);
		  }
		}
    	[DefaultValue(false)]
    	[RefreshProperties(RefreshProperties.All)]
    	[Category("")]
    	[DisplayName("Upper Case Identifiers")]
    	[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    	public bool UpperCaseIdentifiers
		{
		  get
		  {
		    return this.PropertyManagerInternal.aan;

		  }
		  set
		  {
		    this.PropertyManagerInternal.aan = value;
		    SetValue("Upper Case Identifiers", value);
		  }
		}
    	[DefaultValue("")]
    	[DisplayName("User")]
    	[Category("Authentication")]
    	[MyBrowsable]
    	[RefreshProperties(RefreshProperties.All)]
    	[Description("Specifies the user ID of the authenticating PostgreSQL user account.")]
    	public string User
		{
		  get
		  {
		    return this.PropertyManagerInternal.gW;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gW = value;
		    SetValue("User", value);
		  }
		}
    	[DefaultValue(false)]
    	[DisplayName("Use SSH")]
    	[Category("SSH")]
    	[Description("Whether to tunnel the PostgreSQL connection over SSH. Use SSH.")]
    	[RefreshProperties(RefreshProperties.All)]
    	public bool UseSSH
		{
		  get
		  {
		    return this.PropertyManagerInternal.aao;

		  }
		  set
		  {
		    this.PropertyManagerInternal.aao = value;
		    SetValue("Use SSH", value);
		  }
		}
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue(false)]
    	[DisplayName("Use SSL")]
    	[Description("This field sets whether SSL is enabled.")]
    	[Category("Authentication")]
    	public bool UseSSL
		{
		  get
		  {
		    return this.PropertyManagerInternal.S;

		  }
		  set
		  {
		    this.PropertyManagerInternal.S = value;
		    SetValue("Use SSL", value);
		  }
		}
    	/// <summary>
    	/// Verbosity is a string with DefaultValue "1". The setter stores any text, including
    	/// values outside the range stated in the description.
    	/// </summary>
    	[Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
    	[DefaultValue("1")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DisplayName("Verbosity")]
    	[Category("Logging")]
    	public string Verbosity
		{
		  get
		  {
		    return this.PropertyManagerInternal.gM;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gM = value;
		    SetValue("Verbosity", value);
		  }
		}
    	[DefaultValue("")]
    	[Category("Schema")]
    	[DisplayName("Views")]
    	[RefreshProperties(RefreshProperties.All)]
    	[Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
    	public string Views
		{
		  get
		  {
		    return this.PropertyManagerInternal.gr;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gr = value;
		    SetValue("Views", value);
		  }
		}
    	/// <summary>
    	/// The comma-separated list is stored whole; this class does not compare its parts with
    	/// SELECT, INSERT, UPDATE or DELETE.
    	/// </summary>
    	[Category("Authentication")]
    	[DisplayName("Visibility")]
    	[RefreshProperties(RefreshProperties.All)]
    	[DefaultValue("")]
    	[Description("Filters metadata for the user's permitted tables as a comma-separated list of queries. For example, to restrict visibility for SELECT and INSERT queries, specify 'SELECT,INSERT'. Permitted values: SELECT, INSERT, UPDATE, DELETE.")]
    	public string Visibility
		{
		  get
		  {
		    return this.PropertyManagerInternal.gb;

		  }
		  set
		  {
		    this.PropertyManagerInternal.gb = value;
		    SetValue("Visibility", value);
		  }
		}

		/// <summary>
		/// An unknown key throws ArgumentException on both get and set. A hidden-list or
		/// "_persist_" key that was never set returns null instead, because TryGetValue reports
		/// success for those keys.
		/// </summary>
		public override object this[string key]
		{
			get
			{
				object value = null;
				if (this.TryGetValue(key, out value))
				{
					return value;
				}
				else
				{
					// InvalidKeyword only builds the exception, so this throw is what raises it.
					// The message uses the key as the caller passed it, spacing and case intact.
					throw InvalidKeyword(key);
				}
			}
			set
			{
				// TrySetValue normalizes the key before any lookup. Because base's
				// ConnectionString setter also writes through here, an unknown key inside an
				// assigned string raises this same exception.
				if (!TrySetValue(key, value))
				{
					throw InvalidKeyword(key);
				}
			}
		}

		/// <summary>
		/// Resets base, then calls k() on the current manager, creating one with P(null) if none
		/// exists yet. It then drops both lazy maps so their next access starts empty. The manager
		/// instance, the hidden-key list and the Keys cache are all kept.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			// Runs after base.Clear, so base is already empty whatever happens in k().
			PropertyManagerInternal.k();
			_undocumentedProperties = null;
			_userInputProperties = null;
		}


		#pragma warning disable 1591
		/// <summary>
		/// The keyword list is taken from PropertyManagerInternal.w() once and wrapped read-only.
		/// This getter adds neither hidden-list keys nor "_persist_" keys, and the ConnectionString
		/// getter emits hidden keys in a separate loop.
		/// </summary>
		public override ICollection Keys
		{
			get
			{
				if (_validKeyWords == null)
				{
					var keys = PropertyManagerInternal.w();
					_validKeyWords = new ReadOnlyCollection<string>(keys.ToArray());
				}
				return _validKeyWords;
			}
		}

        /// <summary>
        /// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
        /// The key is removed from base first. True comes back only when base and the property
        /// manager both report a removal.
        /// </summary>
        public override bool Remove(string key)
        {
            // Normalized the same way as in TryGetValue, so "Cache Options" and "cacheoptions"
            // both remove the hidden entry "cacheoptions".
            if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
            {
                return true;
            }
            // M receives the normalized key. When it returns null or empty, the caller's original
            // key is used as given, spaces and case included.
            string displayName = PropertyManagerInternal.M(regex.Replace(key, string.Empty).ToLowerInvariant());
            key = string.IsNullOrEmpty(displayName) ? key : displayName;
            // The && short-circuits, so when base.Remove returns false, l(key) is never called and
            // the manager side is left alone.
            if (base.Remove(key) && this.PropertyManagerInternal.l(key))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
		#pragma warning restore 1591

		/// <summary>
		/// The raw keyword goes to v without whitespace stripping or lowercasing, unlike the
		/// indexer. UndocumentedProperties is never consulted here, so a set hidden key can report
		/// false unless v or base knows it, while the indexer still returns its value.
		/// </summary>
		public override bool ContainsKey(string keyword)
		{
			if (this.PropertyManagerInternal.v(keyword))
			{
				return true;
			}
			else
			{
				return base.ContainsKey(keyword);
			}
		}

        /// <summary>
        /// Reads the value of the EvdeFenApp key, or returns "odbc". For
        /// "Foo=1;EvdeFenApp=excel;Bar=2" the key is found, the next character is '=', the slice
        /// up to the next ';' is "EvdeFenApp=excel", and the text after the first '=' gives
        /// "excel". The match is case-sensitive. The key must be followed directly by a space or
        /// '=', so "EvdeFenAppX=1" still yields "odbc". A key at the very end of the string, or a
        /// bare "EvdeFenApp=" with nothing after it, also yields "odbc". Nothing after the '=' is
        /// trimmed.
        /// </summary>
        private static string GetPlatform(string connString)
        {
            string platform = "odbc";
            // IndexOf(string) without a StringComparison compares with the current culture. Only
            // the first occurrence is checked: in "Foo=EvdeFenApp;EvdeFenApp=x" the first match is
            // followed by ';', so "odbc" is returned and the later key is never examined.
            int index = connString.IndexOf("EvdeFenApp");
            int platformLength = "EvdeFenApp".Length;

            // The length test guards the character read that follows: "Server=h;EvdeFenApp" ends
            // at the key, so the read never happens.
            if (index > -1 && index + platformLength < connString.Length && (connString[index + platformLength] == ' ' || connString[index + platformLength] == '='))
            {
                // The search starts at the key, so semicolons earlier in the string are skipped.
                // The slice stops at the first ';' after the key, even if that ';' sits inside a
                // quoted value.
                int endIndex = connString.IndexOf(";", index);
                string platStr = string.Empty;

                if (endIndex > -1)
                {
                    platStr = connString.Substring(index, endIndex - index);
                }
                else
                {
                    platStr = connString.Substring(index);
                }

                // Splits on the first '=' in the slice, so "EvdeFenApp = excel" yields " excel"
                // with its leading space, and "EvdeFenApp=a=b" yields "a=b".
                int pivotIndex = platStr.IndexOf("=");

                if (pivotIndex > -1 && pivotIndex + 1 < platStr.Length)
                {
                    platform = platStr.Substring(pivotIndex + 1);
                }
            }

            return platform;
        }

		/// <summary>
		/// Returns the ArgumentException rather than throwing it; the indexer's get and set throw
		/// what this returns.
		/// </summary>
		private Exception InvalidKeyword(string keyword)
		{
          return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", keyword));
		}

		/// <summary>
		/// key is a display name such as "Auth Scheme". Base keeps that spaced form, while
		/// UserInputProperties.p receives the normalized "authscheme". A null value goes to base as
		/// null, and anything else goes in as its current-culture string.
		/// </summary>
		private void SetValue(string key, object value)
		{
			base[key] = (value == null ? null : Convert.ToString(value));
			string propertyName = regex.Replace(key, string.Empty).ToLowerInvariant();
			UserInputProperties.p(propertyName, value);
		}

		/// <summary>
		/// One shared static instance. "\s+" matches runs of any whitespace, including tabs and
		/// line breaks, and replacing them with "" deletes them, so "Cache\tLocation" and "cache
		/// location" normalize to the same key.
		/// </summary>
		static Regex regex = new Regex("\\s+");

		/// <summary>
		/// Lookup order is manager, then hidden list, then the "_persist_" prefix. A null key makes
		/// regex.Replace throw ArgumentNullException before any lookup.
		/// </summary>
		public override bool TryGetValue(string key, out object value)
		{
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			value = null;

			// s receives the normalized key. When it reports true, its out value is returned as
			// is, and the hidden-key checks are skipped even if the same name is also in the list.
			if (PropertyManagerInternal.s(key, out value))
			{
				return true;
			}
			
			// Membership in the list is enough for success: an unset hidden key returns true with
			// a null value.
			if (ProviderUndocumentedPropertyList.Contains(key))
			{
				if (this.UndocumentedProperties.ContainsKey(key))
				{
					value = this.UndocumentedProperties[key];
				}
				else
				{
					value = null;
				}
				return true;
			}

			// The key is already lowercase, so "_Persist_ Token" matches as "_persist_token". Any
			// name with this prefix is accepted, whether or not it was ever set.
			if (key.StartsWith("_persist_"))
            {
				value = this.UndocumentedProperties.ContainsKey(key) ? this.UndocumentedProperties[key] : null;
				return true;
            }

			return false;
		}

		/// <summary>
		/// Created lazily with the default string comparer, which is ordinal and case-sensitive.
		/// Lookups therefore match only when callers pass the normalized lowercase form, which
		/// TryGetValue, TrySetValue and Remove all do.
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

		/// <summary>
		/// Created lazily. Clear nulls the field, so values recorded before a Clear are not seen by
		/// the next SetValue call.
		/// </summary>
		internal fpp240k.UserInputStore UserInputProperties
		{
			get 
			{
				if (this._userInputProperties == null)
                {
					this._userInputProperties = new fpp240k.UserInputStore();
				}
				return this._userInputProperties;
			}
		}

		/// <summary>
		/// Built on first use and never rebuilt, so all lookups on one instance share the same list
		/// object.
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
		/// Entries are lowercase with no spaces, matching what normalization produces, so
		/// List.Contains, a linear ordinal scan, finds them exactly. "serialization.format" keeps
		/// its dot because only whitespace is stripped. A new entry must be written in this
		/// normalized form or no key will ever match it.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList()
		{
			return new List<string>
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
				"cancelpendingstatement",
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
				"logprefix",
				"maxbinarysize",
				"maxkeycolumnsize",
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
				"supportunboundedcolumns",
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
			};
		}

		/// <summary>
		/// Returns false for any key that is not a manager property, an undocumented-list key or a
		/// "_persist_" key. The indexer turns that false into an ArgumentException. Keys are
		/// normalized the same way as in TryGetValue, so a name can be set and read back in any
		/// spacing or case.
		/// </summary>
		private bool TrySetValue(string key, object value)
		{
			// For example, "Auth Scheme" and "AUTH SCHEME" both become "authscheme" here.
			key = regex.Replace(key, string.Empty).ToLowerInvariant();

			// When l accepts the normalized key and value, the manager branch is taken and the
			// hidden-key branch is never tried.
			if (this.PropertyManagerInternal.l(key, value))
			{
				var propertyName = this.PropertyManagerInternal.M(key);

				// The key is refused if the resolved name is empty. In that case base
				// and the user-input record are both left untouched.
				if (string.IsNullOrEmpty(propertyName))
				{
					return false;
				}

				// SetValue stores the value under the name M returned, not under the normalized
				// key, so base keeps the resolved name even when the caller passed the lowercase
				// form.
				SetValue(propertyName, value);
				return true;
			}
			else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
			{
				// An existing entry is overwritten and a new one is added, so each normalized key
				// holds at most one value.
				if (UndocumentedProperties.ContainsKey(key))
				{
					// Convert.ToString(object) turns null into "". Setting a hidden key to null
					// therefore stores an empty string instead of removing the entry, and a later
					// read returns "" rather than null.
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
	}
}
