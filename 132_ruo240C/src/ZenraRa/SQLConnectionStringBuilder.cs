/*
 * Builds and parses provider connection strings on top of DbConnectionStringBuilder, with one
 * typed, designer-attributed property per documented setting. Each property setter first writes to
 * the object from PropertyManagerInternal. It then calls SetValue, which writes to the base
 * builder under the display name and to UserInputProperties under a whitespace-free lowercase key.
 * The indexer goes through TryGetValue or TrySetValue, which try PropertyManagerInternal first,
 * then a fixed list of hidden names and any "_persist_" key, kept as strings in
 * UndocumentedProperties. Assigning ConnectionString swaps in a new PropertyManagerInternal object
 * chosen by GetPlatform before the base builder reparses the text.
 */
namespace ZenraRa {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Data.Common;
	using System.Drawing.Design;
	using System.Globalization;
	using System.Linq;
	using System.Text.RegularExpressions;

	/// <summary>
	/// DefaultProperty makes a PropertyGrid select AuthScheme first when this builder is shown, and
	/// the class-level TypeConverter is the converter a designer asks for when it lists this
	/// builder's properties.
	/// </summary>
	[DefaultProperty("AuthScheme")]
	[TypeConverter(typeof(SQLConnectionStringBuilderPropertySorter))]
	public class SQLConnectionStringBuilder: DbConnectionStringBuilder {
		/// <summary>
		/// Holds the object returned by ruo240C.vi.H. PropertyManagerInternal creates it lazily
		/// with a null argument, and the ConnectionString setter replaces it using the platform
		/// name from GetPlatform. Every typed property reads and writes through it.
		/// </summary>
		private ruo240C.vi _platPropertyManager;
		/// <summary>
		/// Filled by the first Keys read from whichever PropertyManagerInternal object is current
		/// at that moment. Neither Clear nor a later ConnectionString assignment resets it, so the
		/// keyword list is built at most once per instance.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// Values of hidden keywords as strings, keyed by the whitespace-stripped lowercase
		/// keyword, for example "charset" or "_persist_x". It is null until the
		/// UndocumentedProperties accessor first runs, and Clear sets it back to null.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
		/// <summary>
		/// Receives every key and raw value passed to SetValue; null until UserInputProperties
		/// first runs and set to null again by Clear.
		/// </summary>
		private ruo240C.KtB _userInputProperties;
		/// <summary>
		/// Filled on first use from GetDefaultUndocumentedPropertyList and left alone by Clear. Its
		/// entries are already in the stripped lowercase form that the key lookups compare against.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;

		/// <summary>
		/// Chains with an empty string, so the setter takes its empty branch: no platform is looked
		/// up and PropertyManagerInternal creates its object only when first used.
		/// </summary>
		public SQLConnectionStringBuilder() : this("") {}
		public SQLConnectionStringBuilder(string connString) {
			// The assignment reaches this class's own ConnectionString setter, not the base one,
			// because the static type here is SQLConnectionStringBuilder. A non-empty string
			// therefore selects a platform before it is parsed.
			this.ConnectionString = connString;
		}

		/// <summary>
		/// Browsable(false) keeps this accessor out of a PropertyGrid, so only the typed connection
		/// properties are shown there.
		/// </summary>
		[Browsable(false)]
		internal ruo240C.vi PropertyManagerInternal {
			get {
				// Lazy creation passes null to H, while the ConnectionString setter passes a
				// platform name. An instance built with "" or never given a non-empty string ends
				// up with the object created from null.
				if (this._platPropertyManager == null) {
					this._platPropertyManager = ruo240C.vi.H(null);
				}

				return this._platPropertyManager;
			}
		}

		/// <summary>
		/// Hides rather than overrides the base property. Code that holds this object as a
		/// DbConnectionStringBuilder calls the base getter and setter, which skip the platform
		/// selection and rebuilding done here.
		/// </summary>
		public new string ConnectionString {
			get {
				ruo240C.ConnectionStringWriter tempConnectionStringBuilder = new ruo240C.ConnectionStringWriter();

				// Walks the cached keyword list from Keys rather than the base builder's own
				// entries. The output order follows that list, and only keywords in it can appear
				// in this first part.
				foreach (var temp in this.Keys) {
					string key = (string)temp;
					string keyLower = key.ToLowerInvariant();
					object value;
					// A keyword is written only when the base ShouldSerialize accepts its
					// lowercase form and TryGetValue finds it.
					if (ShouldSerialize(keyLower) && this.TryGetValue(keyLower, out value)) {
						// The value is read again through the indexer and turned into text with
						// the invariant culture. A bool true becomes "True", an int 600 becomes
						// "600", and null is passed on as null.
						tempConnectionStringBuilder.t(keyLower, (this[keyLower] == null ? null : Convert.ToString(this[keyLower], CultureInfo.InvariantCulture)));
					}
				}

				// Hidden keywords are appended after the documented ones, in the order of the
				// fixed list, and only those with a stored value. Keys kept in
				// UndocumentedProperties only because of the "_persist_" prefix are not written
				// out by this loop.
				foreach (var temp in ProviderUndocumentedPropertyList) {
					string key = temp;
					string keyLower = key.ToLowerInvariant();

					if (this.UndocumentedProperties.ContainsKey(keyLower)) {
						tempConnectionStringBuilder.t(keyLower, this.UndocumentedProperties[keyLower]);
					}
				}
				return tempConnectionStringBuilder.G();
			}

			set {
				// A null or empty string skips platform detection and keeps the current
				// PropertyManagerInternal object; the base setter still runs in the else branch.
				if(!string.IsNullOrEmpty(value)) {
					// The new object is installed before the text reaches the base builder. The
					// base setter clears the builder and assigns each pair through this class's
					// indexer, so TrySetValue and Clear must already see the platform-specific
					// object.
					_platPropertyManager = ruo240C.vi.H(GetPlatform(value));
					ruo240C.ConnectionStringReader tempConnectionStrBuilder = new ruo240C.ConnectionStringReader(value);
					ruo240C.ConnectionStringWriter tempBuilder = new ruo240C.ConnectionStringWriter();
					ruo240C.ConnectionStringPair item;

					while ((item = tempConnectionStrBuilder.I()) != null) {
						tempBuilder.t(item.s, item.P);
					}
					// A keyword that no lookup recognizes raises the ArgumentException from
					// InvalidKeyword here, because each parsed pair goes through the indexer and
					// TrySetValue.
					base.ConnectionString = tempBuilder.G();
				}
				else {
					// The value is null or "" here, so the base builder is left without entries
					// after its own clearing step.
					base.ConnectionString = value;
				}
			}
		}

		[DisplayName("Application Intent")]
		[Description("The application intent connection string property expresses the client application's request to be directed either to a read-write or read-only version of an availability group database. To use read-only routing, a client must use an application intent of read-only in the connection string when connecting to the availability group listener. Without the read-only application intent, connections to the availability group listener are directed to the database on the primary replica.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("ReadWrite")]
		public string ApplicationIntent {
			// The getter reads only from PropertyManagerInternal. Before any assignment it returns
			// whatever that object starts with; DefaultValue only tells designers what counts as
			// the default.
			get { return this.PropertyManagerInternal.zp; }
			set { 
				// The manager is updated first and the base builder second, and every typed setter
				// below keeps this order. If SetValue throws, the manager already holds the new
				// value.
				this.PropertyManagerInternal.zp = value; 
				// SetValue receives the display name with its space. It stores the text form in
				// the base builder under "Application Intent" and records the raw value under
				// "applicationintent".
				this.SetValue("Application Intent", value);
			}
		}

		[DisplayName("Application Name")]
		[Description("The application name connection string property expresses the HTTP User-Agent.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		public string ApplicationName {
			get { return this.PropertyManagerInternal.v; }
			set { 
				// For example, setting "MyApp" stores "MyApp" under "Application Name" in the base
				// builder and under "applicationname" in UserInputProperties.
				this.PropertyManagerInternal.v = value; 
				this.SetValue("Application Name", value);
			}
		}

		[DisplayName("Auth Scheme")]
		[Description("The scheme used for authentication. Accepted entries are Password, NTLM, Kerberos, AzurePassword, AzureAD, AzureMSI, AzureServicePrincipal, AzureServicePrincipalCert.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[CandidateValue("Password,NTLM,Kerberos,AzurePassword,AzureAD,AzureMSI,AzureServicePrincipal,AzureServicePrincipalCert")]
		[TypeConverter(typeof(SQLConnectionStringBuilderConverter))]
		[DefaultValue("Password")]
		public string AuthScheme {
			// This is the property named by DefaultProperty on the class, so a PropertyGrid
			// focuses it first.
			get { return this.PropertyManagerInternal.G; }
			set { 
				// The setter makes no check of its own against the CandidateValue list. Any
				// string, including null, goes straight to the manager and then to SetValue.
				this.PropertyManagerInternal.G = value; 
				this.SetValue("Auth Scheme", value);
			}
		}

		[DisplayName("Auto Cache")]
		[Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue(false)]
		public bool AutoCache {
			// Bool properties pass a boxed bool to SetValue, which stores "True" or "False" in the
			// base builder through Convert.ToString.
			get { return this.PropertyManagerInternal.E; }
			set { 
				this.PropertyManagerInternal.E = value; 
				this.SetValue("Auto Cache", value);
			}
		}

		[DisplayName("Azure Environment")]
		[Description("Specifies the Azure network environment to which you will connect. Must be the same network to which your Azure account was added.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Azure Authentication")]
		[CandidateValue("GLOBAL,CHINA,USGOVT,USGOVTDOD")]
		[TypeConverter(typeof(SQLConnectionStringBuilderConverter))]
		[DefaultValue("GLOBAL")]
		public string AzureEnvironment {
			// The candidate values are upper-case words such as "GLOBAL". This setter does not
			// change the case of what it is given, so "global" is stored as typed.
			get { return this.PropertyManagerInternal.zr; }
			set { 
				this.PropertyManagerInternal.zr = value; 
				this.SetValue("Azure Environment", value);
			}
		}

		[DisplayName("Azure Tenant")]
		[Description("Identifies the SQL Server tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Azure Authentication")]
		[MyBrowsable]
		[DefaultValue("")]
		public string AzureTenant {
			get { return this.PropertyManagerInternal.R; }
			set { 
				this.PropertyManagerInternal.R = value; 
				this.SetValue("Azure Tenant", value);
			}
		}

		[DisplayName("Batch Mode")]
		[Description("The Batch Mode of SQL Server bulkInsert.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Bulk")]
		[TypeConverter(typeof(SQLConnectionStringBuilderConverter))]
		[CandidateValue("BCP,STANDARD")]
		[DefaultValue("STANDARD")]
		public string BatchMode {
			get { return this.PropertyManagerInternal.zu; }
			set { 
				this.PropertyManagerInternal.zu = value; 
				this.SetValue("Batch Mode", value);
			}
		}

		[DisplayName("Batch Size")]
		[Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(0)]
		public int BatchSize {
			// Int properties read back a number from the manager, while the base builder only ever
			// holds the decimal text of it.
			get { return this.PropertyManagerInternal.B; }
			set { 
				this.PropertyManagerInternal.B = value; 
				// For example, BatchSize = 500 puts "500" under "Batch Size", and 0 is stored as
				// "0" rather than removed.
				this.SetValue("Batch Size", value);
			}
		}

		[DisplayName("Browsable Schemas")]
		[Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Schema")]
		[DefaultValue("")]
		public string BrowsableSchemas {
			// The comma-separated list is kept as one string; nothing in this class splits it or
			// checks the schema names.
			get { return this.PropertyManagerInternal.zw; }
			set { 
				this.PropertyManagerInternal.zw = value; 
				this.SetValue("Browsable Schemas", value);
			}
		}

		[DisplayName("Cache Connection")]
		[Description("The connection string for the specified cache database.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue("")]
		public string CacheConnection {
			get { return this.PropertyManagerInternal.t; }
			set { 
				this.PropertyManagerInternal.t = value; 
				this.SetValue("Cache Connection", value);
			}
		}

		[DisplayName("Cache Driver")]
		[Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue("")]
		public string CacheDriver {
			get { return this.PropertyManagerInternal.O; }
			set { 
				this.PropertyManagerInternal.O = value; 
				this.SetValue("Cache Driver", value);
			}
		}

		[DisplayName("Cache Location")]
		[Description("Specifies the path to the cache when caching to a file.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		[DefaultValue("%APPDATA%\\EvdeFen\\SQL Data Provider")]
		public string CacheLocation {
			// The Editor attribute only sets which editor a PropertyGrid opens for this value. The
			// stored value is the plain path string, and the environment variable in the
			// DefaultValue is not expanded by this class.
			get { return this.PropertyManagerInternal.a; }
			set { 
				this.PropertyManagerInternal.a = value; 
				this.SetValue("Cache Location", value);
			}
		}

		[DisplayName("Cache Metadata")]
		[Description("Determines whether the provider caches table metadata to a file-based cache database.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue(false)]
		public bool CacheMetadata {
			get { return this.PropertyManagerInternal.d; }
			set { 
				this.PropertyManagerInternal.d = value; 
				this.SetValue("Cache Metadata", value);
			}
		}

		[DisplayName("Cache Provider")]
		[Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue("")]
		public string CacheProvider {
			get { return this.PropertyManagerInternal.U; }
			set { 
				this.PropertyManagerInternal.U = value; 
				this.SetValue("Cache Provider", value);
			}
		}

		[DisplayName("Cache Tolerance")]
		[Description("The tolerance, in seconds, for stale data in the specified cache database.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue(600)]
		public int CacheTolerance {
			get { return this.PropertyManagerInternal.zy; }
			set { 
				this.PropertyManagerInternal.zy = value; 
				this.SetValue("Cache Tolerance", value);
			}
		}

		[DisplayName("Callback URL")]
		[Description("The URL users return to after authenticating to SQL Server via OAuth.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		public string CallbackURL {
			get { return this.PropertyManagerInternal.m; }
			set { 
				this.PropertyManagerInternal.m = value; 
				this.SetValue("Callback URL", value);
			}
		}

		[DisplayName("Database")]
		[Description("The name of the SQL Server database.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DefaultValue("")]
		public string Database {
			get { return this.PropertyManagerInternal.J; }
			set { 
				this.PropertyManagerInternal.J = value; 
				this.SetValue("Database", value);
			}
		}

		[DisplayName("Default Domain")]
		[Description("This property is used for the Oracle Database Gateway for ODBC.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		public string DefaultDomain {
			get { return this.PropertyManagerInternal.aaa; }
			set { 
				this.PropertyManagerInternal.aaa = value; 
				this.SetValue("Default Domain", value);
			}
		}

		[DisplayName("Domain")]
		[Description("The name of the domain for a Windows (NTLM) security login.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DefaultValue("")]
		public string Domain {
			get { return this.PropertyManagerInternal.aab; }
			set { 
				this.PropertyManagerInternal.aab = value; 
				this.SetValue("Domain", value);
			}
		}

		[DisplayName("Enable Foreign Key Detection")]
		[Description("Whether to detect the foreign keys in ODBC.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		public bool EnableForeignKeyDetection {
			get { return this.PropertyManagerInternal.aac; }
			set { 
				this.PropertyManagerInternal.aac = value; 
				this.SetValue("Enable Foreign Key Detection", value);
			}
		}

		[DisplayName("Encrypt")]
		[Description("This field sets whether SSL is enabled and whether the 'Strict' encryption type is used.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[TypeConverter(typeof(SQLConnectionStringBuilderConverter))]
		[CandidateValue("True,False,Strict")]
		[DefaultValue("False")]
		public string Encrypt {
			// Typed as a string so that "Strict" can be held alongside "True" and "False". The
			// setter stores the text unchanged, without converting it to a bool.
			get { return this.PropertyManagerInternal.aad; }
			set { 
				this.PropertyManagerInternal.aad = value; 
				this.SetValue("Encrypt", value);
			}
		}

		[DisplayName("Firewall Password")]
		[Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		public string FirewallPassword {
			// PasswordPropertyText masks the text only in a designer. SetValue still stores the
			// string in the base builder like any other property, and the ConnectionString getter
			// can emit it.
			get { return this.PropertyManagerInternal.i; }
			set { 
				this.PropertyManagerInternal.i = value; 
				this.SetValue("Firewall Password", value);
			}
		}

		[DisplayName("Firewall Port")]
		[Description("Specifies the TCP port to be used for a proxy-based firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DefaultValue(0)]
		public int FirewallPort {
			// FirewallPort is an int while Port and SSHPort are strings. This value reaches the
			// base builder as decimal text converted from a number; the other two are stored
			// exactly as given.
			get { return this.PropertyManagerInternal.aae; }
			set { 
				this.PropertyManagerInternal.aae = value; 
				this.SetValue("Firewall Port", value);
			}
		}

		[DisplayName("Firewall Server")]
		[Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DefaultValue("")]
		public string FirewallServer {
			get { return this.PropertyManagerInternal.Y; }
			set { 
				this.PropertyManagerInternal.Y = value; 
				this.SetValue("Firewall Server", value);
			}
		}

		[DisplayName("Firewall Type")]
		[Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[TypeConverter(typeof(SQLConnectionStringBuilderConverter))]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[DefaultValue("NONE")]
		public string FirewallType {
			get { return this.PropertyManagerInternal.W; }
			set { 
				this.PropertyManagerInternal.W = value; 
				this.SetValue("Firewall Type", value);
			}
		}

		[DisplayName("Firewall User")]
		[Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Firewall")]
		[DefaultValue("")]
		public string FirewallUser {
			get { return this.PropertyManagerInternal.x; }
			set { 
				this.PropertyManagerInternal.x = value; 
				this.SetValue("Firewall User", value);
			}
		}

		[DisplayName("Include Dual Table")]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		public bool IncludeDualTable {
			get { return this.PropertyManagerInternal.aaf; }
			set { 
				this.PropertyManagerInternal.aaf = value; 
				this.SetValue("Include Dual Table", value);
			}
		}

		[DisplayName("Include System Schemas")]
		[Description("This property specifies whether to query the system schemas, including 'guest', 'sys', 'INFORMATION_SCHEMA' and those whose names start with 'db_'.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(true)]
		public bool IncludeSystemSchemas {
			get { return this.PropertyManagerInternal.aag; }
			set { 
				this.PropertyManagerInternal.aag = value; 
				this.SetValue("Include System Schemas", value);
			}
		}

		[DisplayName("Include Table Types")]
		[Description("If set to true, the provider will query for the types of individual tables and views.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(true)]
		public bool IncludeTableTypes {
			get { return this.PropertyManagerInternal.q; }
			set { 
				this.PropertyManagerInternal.q = value; 
				this.SetValue("Include Table Types", value);
			}
		}

		[DisplayName("Initiate OAuth")]
		[Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[TypeConverter(typeof(SQLConnectionStringBuilderConverter))]
		[CandidateValue("OFF,REFRESH,GETANDREFRESH")]
		[DefaultValue("GETANDREFRESH")]
		public string InitiateOAuth {
			// Stored under "Initiate OAuth" in the base builder and under "initiateoauth" in
			// UserInputProperties. The string is not matched against OFF, REFRESH or GETANDREFRESH
			// here.
			get { return this.PropertyManagerInternal.C; }
			set { 
				this.PropertyManagerInternal.C = value; 
				this.SetValue("Initiate OAuth", value);
			}
		}

		[DisplayName("Integrated Security")]
		[Description("Whether or not to authenticate with Windows Integrated Security.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DefaultValue(false)]
		public bool IntegratedSecurity {
			// A bool stored as "True" or "False". AuthScheme is kept separately, and nothing in
			// this class ties the two together when either one is set.
			get { return this.PropertyManagerInternal.j; }
			set { 
				this.PropertyManagerInternal.j = value; 
				this.SetValue("Integrated Security", value);
			}
		}

		[DisplayName("Kerberos KDC")]
		[Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		public string KerberosKDC {
			get { return this.PropertyManagerInternal.aah; }
			set { 
				this.PropertyManagerInternal.aah = value; 
				this.SetValue("Kerberos KDC", value);
			}
		}

		[DisplayName("Kerberos Keytab File")]
		[Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		public string KerberosKeytabFile {
			get { return this.PropertyManagerInternal.aai; }
			set { 
				this.PropertyManagerInternal.aai = value; 
				this.SetValue("Kerberos Keytab File", value);
			}
		}

		[DisplayName("Kerberos Realm")]
		[Description("The Kerberos Realm used to authenticate the user.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		public string KerberosRealm {
			get { return this.PropertyManagerInternal.s; }
			set { 
				this.PropertyManagerInternal.s = value; 
				this.SetValue("Kerberos Realm", value);
			}
		}

		[DisplayName("Kerberos Service KDC")]
		[Description("The Kerberos KDC of the service.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		public string KerberosServiceKDC {
			get { return this.PropertyManagerInternal.aaj; }
			set { 
				this.PropertyManagerInternal.aaj = value; 
				this.SetValue("Kerberos Service KDC", value);
			}
		}

		[DisplayName("Kerberos Service Realm")]
		[Description("The Kerberos realm of the service.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		public string KerberosServiceRealm {
			get { return this.PropertyManagerInternal.z; }
			set { 
				this.PropertyManagerInternal.z = value; 
				this.SetValue("Kerberos Service Realm", value);
			}
		}

		[DisplayName("Kerberos SPN")]
		[Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		public string KerberosSPN {
			get { return this.PropertyManagerInternal.vH; }
			set { 
				this.PropertyManagerInternal.vH = value; 
				this.SetValue("Kerberos SPN", value);
			}
		}

		[DisplayName("Kerberos Ticket Cache")]
		[Description("The full file path to an MIT Kerberos credential cache file.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		public string KerberosTicketCache {
			get { return this.PropertyManagerInternal.vv; }
			set { 
				this.PropertyManagerInternal.vv = value; 
				this.SetValue("Kerberos Ticket Cache", value);
			}
		}

		[DisplayName("Kerberos User")]
		[Description("The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Kerberos")]
		[DefaultValue("")]
		public string KerberosUser {
			get { return this.PropertyManagerInternal.vG; }
			set { 
				this.PropertyManagerInternal.vG = value; 
				this.SetValue("Kerberos User", value);
			}
		}

		[DisplayName("Limit Key Size")]
		[Description("The maximum length of a primary key column.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(255)]
		public int LimitKeySize {
			get { return this.PropertyManagerInternal.A; }
			set { 
				this.PropertyManagerInternal.A = value; 
				this.SetValue("Limit Key Size", value);
			}
		}

		[DisplayName("Location")]
		[Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Schema")]
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		[DefaultValue("%APPDATA%\\EvdeFen\\SQL Data Provider\\Schema")]
		public string Location {
			get { return this.PropertyManagerInternal.vK; }
			set { 
				this.PropertyManagerInternal.vK = value; 
				this.SetValue("Location", value);
			}
		}

		[DisplayName("Logfile")]
		[Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		[DefaultValue("")]
		public string Logfile {
			get { return this.PropertyManagerInternal.vR; }
			set { 
				this.PropertyManagerInternal.vR = value; 
				this.SetValue("Logfile", value);
			}
		}

		[DisplayName("Log Modules")]
		[Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue("")]
		public string LogModules {
			get { return this.PropertyManagerInternal.vl; }
			set { 
				this.PropertyManagerInternal.vl = value; 
				this.SetValue("Log Modules", value);
			}
		}

		[DisplayName("Map Bigint To Varchar")]
		[Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		public bool MapBigintToVarchar {
			get { return this.PropertyManagerInternal.V; }
			set { 
				this.PropertyManagerInternal.V = value; 
				this.SetValue("Map Bigint To Varchar", value);
			}
		}

		[DisplayName("Map To Int")]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		public bool MapToInt {
			get { return this.PropertyManagerInternal.T; }
			set { 
				this.PropertyManagerInternal.T = value; 
				this.SetValue("Map To Int", value);
			}
		}

		[DisplayName("Map To Long Varchar")]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("-1")]
		public string MapToLongVarchar {
			// Typed as a string whose DefaultValue is the text "-1", not an int, so designers
			// compare it as text.
			get { return this.PropertyManagerInternal.vN; }
			set { 
				this.PropertyManagerInternal.vN = value; 
				this.SetValue("Map To Long Varchar", value);
			}
		}

		[DisplayName("Map To WVarchar")]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(true)]
		public bool MapToWVarchar {
			get { return this.PropertyManagerInternal.h; }
			set { 
				this.PropertyManagerInternal.h = value; 
				this.SetValue("Map To WVarchar", value);
			}
		}

		[DisplayName("Maximum Column Size")]
		[Description("The maximum column size.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(16000)]
		public int MaximumColumnSize {
			get { return this.PropertyManagerInternal.aak; }
			set { 
				this.PropertyManagerInternal.aak = value; 
				this.SetValue("Maximum Column Size", value);
			}
		}

		[DisplayName("Max Log File Count")]
		[Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue(-1)]
		public int MaxLogFileCount {
			get { return this.PropertyManagerInternal.aal; }
			set { 
				this.PropertyManagerInternal.aal = value; 
				this.SetValue("Max Log File Count", value);
			}
		}

		[DisplayName("Max Log File Size")]
		[Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue("100MB")]
		public string MaxLogFileSize {
			// The size is free text such as "100MB"; no parsing into bytes happens in this class.
			get { return this.PropertyManagerInternal.vt; }
			set { 
				this.PropertyManagerInternal.vt = value; 
				this.SetValue("Max Log File Size", value);
			}
		}

		[DisplayName("Max Rows")]
		[Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(-1)]
		public int MaxRows {
			get { return this.PropertyManagerInternal.aam; }
			set { 
				this.PropertyManagerInternal.aam = value; 
				this.SetValue("Max Rows", value);
			}
		}

		[DisplayName("NTLM Version")]
		[Description("The NTLM version.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[TypeConverter(typeof(SQLConnectionStringBuilderConverter))]
		[CandidateValue("1,2")]
		[DefaultValue("1")]
		public string NTLMVersion {
			get { return this.PropertyManagerInternal.vO; }
			set { 
				this.PropertyManagerInternal.vO = value; 
				this.SetValue("NTLM Version", value);
			}
		}

		[DisplayName("OAuth Access Token")]
		[Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		public string OAuthAccessToken {
			get { return this.PropertyManagerInternal.va; }
			set { 
				this.PropertyManagerInternal.va = value; 
				this.SetValue("OAuth Access Token", value);
			}
		}

		[DisplayName("OAuth Client Id")]
		[Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		public string OAuthClientId {
			get { return this.PropertyManagerInternal.vU; }
			set { 
				this.PropertyManagerInternal.vU = value; 
				this.SetValue("OAuth Client Id", value);
			}
		}

		[DisplayName("OAuth Client Secret")]
		[Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		public string OAuthClientSecret {
			get { return this.PropertyManagerInternal.vm; }
			set { 
				this.PropertyManagerInternal.vm = value; 
				this.SetValue("OAuth Client Secret", value);
			}
		}

		[DisplayName("OAuth Expires In")]
		[Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		public string OAuthExpiresIn {
			// Although the description speaks of seconds, the value is a string with an empty
			// default, so an empty value stays distinct from "0" here.
			get { return this.PropertyManagerInternal.vJ; }
			set { 
				this.PropertyManagerInternal.vJ = value; 
				this.SetValue("OAuth Expires In", value);
			}
		}

		[DisplayName("OAuth Grant Type")]
		[Description("Specifies the grant type for the chosen OAuth flow.  This value should be the same as the grant_type that was set during OAuth custom application creation.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[TypeConverter(typeof(SQLConnectionStringBuilderConverter))]
		[CandidateValue("CODE,CLIENT")]
		[DefaultValue("CODE")]
		public string OAuthGrantType {
			get { return this.PropertyManagerInternal.vF; }
			set { 
				this.PropertyManagerInternal.vF = value; 
				this.SetValue("OAuth Grant Type", value);
			}
		}

		[DisplayName("OAuth JWT Cert")]
		[Description("The JWT Certificate store.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("JWT OAuth")]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[DefaultValue("")]
		public string OAuthJWTCert {
			// MultilineStringEditor lets a PropertyGrid edit the certificate text over several
			// lines; whatever it holds, the value is stored as one string.
			get { return this.PropertyManagerInternal.vE; }
			set { 
				this.PropertyManagerInternal.vE = value; 
				this.SetValue("OAuth JWT Cert", value);
			}
		}

		[DisplayName("OAuth JWT Cert Password")]
		[Description("The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("JWT OAuth")]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		public string OAuthJWTCertPassword {
			get { return this.PropertyManagerInternal.vP; }
			set { 
				this.PropertyManagerInternal.vP = value; 
				this.SetValue("OAuth JWT Cert Password", value);
			}
		}

		[DisplayName("OAuth JWT Cert Subject")]
		[Description("The subject of the OAuth JWT certificate used to locate a matching certificate in the store. Supports partial matches and the wildcard '*' to select the first certificate.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("JWT OAuth")]
		[DefaultValue("*")]
		public string OAuthJWTCertSubject {
			get { return this.PropertyManagerInternal.aan; }
			set { 
				this.PropertyManagerInternal.aan = value; 
				this.SetValue("OAuth JWT Cert Subject", value);
			}
		}

		[DisplayName("OAuth JWT Cert Type")]
		[Description("The type of key store containing the JWT Certificate.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("JWT OAuth")]
		[TypeConverter(typeof(SQLConnectionStringBuilderConverter))]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
		[DefaultValue("USER")]
		public string OAuthJWTCertType {
			get { return this.PropertyManagerInternal.vY; }
			set { 
				this.PropertyManagerInternal.vY = value; 
				this.SetValue("OAuth JWT Cert Type", value);
			}
		}

		[DisplayName("OAuth Refresh Token")]
		[Description("Gets and refreshes the currently-active OAuth Access Token.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		public string OAuthRefreshToken {
			get { return this.PropertyManagerInternal.vW; }
			set { 
				this.PropertyManagerInternal.vW = value; 
				this.SetValue("OAuth Refresh Token", value);
			}
		}

		[DisplayName("OAuth Settings Location")]
		[Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		[DefaultValue("registry://%DSN%")]
		public string OAuthSettingsLocation {
			get { return this.PropertyManagerInternal.vx; }
			set { 
				this.PropertyManagerInternal.vx = value; 
				this.SetValue("OAuth Settings Location", value);
			}
		}

		[DisplayName("OAuth Token Timestamp")]
		[Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		public string OAuthTokenTimestamp {
			// Kept as text; no conversion to a number or a date happens in this class.
			get { return this.PropertyManagerInternal.vC; }
			set { 
				this.PropertyManagerInternal.vC = value; 
				this.SetValue("OAuth Token Timestamp", value);
			}
		}

		[DisplayName("OAuth Verifier")]
		[Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DefaultValue("")]
		public string OAuthVerifier {
			get { return this.PropertyManagerInternal.vB; }
			set { 
				this.PropertyManagerInternal.vB = value; 
				this.SetValue("OAuth Verifier", value);
			}
		}

		[DisplayName("Offline")]
		[Description("Get the data from the specified cache database instead of live SQL Server data.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue(false)]
		public bool Offline {
			get { return this.PropertyManagerInternal.aao; }
			set { 
				this.PropertyManagerInternal.aao = value; 
				this.SetValue("Offline", value);
			}
		}

		[DisplayName("Other")]
		[Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		public string Other {
			// Stored as one string. The semicolon-separated pairs inside it are not split into
			// separate keywords here, so they never reach UndocumentedProperties through this
			// property.
			get { return this.PropertyManagerInternal.vd; }
			set { 
				this.PropertyManagerInternal.vd = value; 
				this.SetValue("Other", value);
			}
		}

		[DisplayName("Password")]
		[Description("Specifies the password of the authenticating user account.")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[Category("Authentication")]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		public string Password {
			// Marked MyBrowsable like Port, Server, User and AzureTenant; otherwise its getter and
			// setter follow the same path as every other string property.
			get { return this.PropertyManagerInternal.vs; }
			set { 
				this.PropertyManagerInternal.vs = value; 
				this.SetValue("Password", value);
			}
		}

		[DisplayName("Port")]
		[Description("The port of the MS SQL Server.")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[Category("Authentication")]
		[DefaultValue("1433")]
		public string Port {
			// Port is a string, so "1433" or any other text goes to the base builder as given,
			// with no numeric check here.
			get { return this.PropertyManagerInternal.vq; }
			set { 
				this.PropertyManagerInternal.vq = value; 
				this.SetValue("Port", value);
			}
		}

		[DisplayName("Proxy Auth Scheme")]
		[Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[TypeConverter(typeof(SQLConnectionStringBuilderConverter))]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[DefaultValue("BASIC")]
		public string ProxyAuthScheme {
			get { return this.PropertyManagerInternal.vz; }
			set { 
				this.PropertyManagerInternal.vz = value; 
				this.SetValue("Proxy Auth Scheme", value);
			}
		}

		[DisplayName("Proxy Auto Detect")]
		[Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue(true)]
		public bool ProxyAutoDetect {
			get { return this.PropertyManagerInternal.aap; }
			set { 
				this.PropertyManagerInternal.aap = value; 
				this.SetValue("Proxy Auto Detect", value);
			}
		}

		[DisplayName("Proxy Exceptions")]
		[Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("")]
		public string ProxyExceptions {
			get { return this.PropertyManagerInternal.GH; }
			set { 
				this.PropertyManagerInternal.GH = value; 
				this.SetValue("Proxy Exceptions", value);
			}
		}

		[DisplayName("Proxy Password")]
		[Description("The password associated with the user specified in the ProxyUser connection property.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		public string ProxyPassword {
			get { return this.PropertyManagerInternal.Gv; }
			set { 
				this.PropertyManagerInternal.Gv = value; 
				this.SetValue("Proxy Password", value);
			}
		}

		[DisplayName("Proxy Port")]
		[Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue(80)]
		public int ProxyPort {
			get { return this.PropertyManagerInternal.o; }
			set { 
				this.PropertyManagerInternal.o = value; 
				this.SetValue("Proxy Port", value);
			}
		}

		[DisplayName("Proxy Server")]
		[Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("")]
		public string ProxyServer {
			get { return this.PropertyManagerInternal.GG; }
			set { 
				this.PropertyManagerInternal.GG = value; 
				this.SetValue("Proxy Server", value);
			}
		}

		[DisplayName("Proxy SSL Type")]
		[Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[TypeConverter(typeof(SQLConnectionStringBuilderConverter))]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[DefaultValue("AUTO")]
		public string ProxySSLType {
			get { return this.PropertyManagerInternal.GK; }
			set { 
				this.PropertyManagerInternal.GK = value; 
				this.SetValue("Proxy SSL Type", value);
			}
		}

		[DisplayName("Proxy User")]
		[Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue("")]
		public string ProxyUser {
			get { return this.PropertyManagerInternal.GR; }
			set { 
				this.PropertyManagerInternal.GR = value; 
				this.SetValue("Proxy User", value);
			}
		}

		[DisplayName("Query Passthrough")]
		[Description("This option passes the query to the SQL Server server as is.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(true)]
		public bool QueryPassthrough {
			get { return this.PropertyManagerInternal.u; }
			set { 
				this.PropertyManagerInternal.u = value; 
				this.SetValue("Query Passthrough", value);
			}
		}

		[DisplayName("Readonly")]
		[Description("Toggles read-only access to SQL Server from the provider.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		public bool Readonly {
			get { return this.PropertyManagerInternal.aaq; }
			set { 
				this.PropertyManagerInternal.aaq = value; 
				this.SetValue("Readonly", value);
			}
		}

		[DisplayName("RTK")]
		[Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue("")]
		public string RTK {
			get { return this.PropertyManagerInternal.Gl; }
			set { 
				this.PropertyManagerInternal.Gl = value; 
				this.SetValue("RTK", value);
			}
		}

		[DisplayName("Server")]
		[Description("The name of the server running SQL Server.")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[Category("Authentication")]
		[DefaultValue("")]
		public string Server {
			get { return this.PropertyManagerInternal.GN; }
			set { 
				this.PropertyManagerInternal.GN = value; 
				this.SetValue("Server", value);
			}
		}

		[DisplayName("SSH Auth Mode")]
		[Description("The authentication method used when establishing an SSH Tunnel to the service.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSH")]
		[TypeConverter(typeof(SQLConnectionStringBuilderConverter))]
		[CandidateValue("None,Password,Public_Key")]
		[DefaultValue("Password")]
		public string SSHAuthMode {
			get { return this.PropertyManagerInternal.Gt; }
			set { 
				this.PropertyManagerInternal.Gt = value; 
				this.SetValue("SSH Auth Mode", value);
			}
		}

		[DisplayName("SSH Client Cert")]
		[Description("A certificate to be used for authenticating the SSHUser.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSH")]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[DefaultValue("")]
		public string SSHClientCert {
			get { return this.PropertyManagerInternal.GO; }
			set { 
				this.PropertyManagerInternal.GO = value; 
				this.SetValue("SSH Client Cert", value);
			}
		}

		[DisplayName("SSH Client Cert Password")]
		[Description("The password of the SSHClientCert key if it has one.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSH")]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		public string SSHClientCertPassword {
			get { return this.PropertyManagerInternal.Ga; }
			set { 
				this.PropertyManagerInternal.Ga = value; 
				this.SetValue("SSH Client Cert Password", value);
			}
		}

		[DisplayName("SSH Client Cert Subject")]
		[Description("The subject of the SSH client certificate.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSH")]
		[DefaultValue("*")]
		public string SSHClientCertSubject {
			get { return this.PropertyManagerInternal.GU; }
			set { 
				this.PropertyManagerInternal.GU = value; 
				this.SetValue("SSH Client Cert Subject", value);
			}
		}

		[DisplayName("SSH Client Cert Type")]
		[Description("The type of SSHClientCert private key.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSH")]
		[TypeConverter(typeof(SQLConnectionStringBuilderConverter))]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB")]
		[DefaultValue("PEMKEY_FILE")]
		public string SSHClientCertType {
			get { return this.PropertyManagerInternal.Gm; }
			set { 
				this.PropertyManagerInternal.Gm = value; 
				this.SetValue("SSH Client Cert Type", value);
			}
		}

		[DisplayName("SSH Password")]
		[Description("The SSH password.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSH")]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		public string SSHPassword {
			get { return this.PropertyManagerInternal.GJ; }
			set { 
				this.PropertyManagerInternal.GJ = value; 
				this.SetValue("SSH Password", value);
			}
		}

		[DisplayName("SSH Port")]
		[Description("The SSH port.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSH")]
		[DefaultValue("22")]
		public string SSHPort {
			// SSHPort is a string like Port, while ProxyPort and FirewallPort are ints converted
			// to text by SetValue.
			get { return this.PropertyManagerInternal.GF; }
			set { 
				this.PropertyManagerInternal.GF = value; 
				this.SetValue("SSH Port", value);
			}
		}

		[DisplayName("SSH Server")]
		[Description("The SSH server.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSH")]
		[DefaultValue("")]
		public string SSHServer {
			get { return this.PropertyManagerInternal.GE; }
			set { 
				this.PropertyManagerInternal.GE = value; 
				this.SetValue("SSH Server", value);
			}
		}

		[DisplayName("SSH Server Fingerprint")]
		[Description("The SSH server fingerprint.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSH")]
		[DefaultValue("")]
		public string SSHServerFingerprint {
			get { return this.PropertyManagerInternal.GP; }
			set { 
				this.PropertyManagerInternal.GP = value; 
				this.SetValue("SSH Server Fingerprint", value);
			}
		}

		[DisplayName("SSH User")]
		[Description("The SSH user.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSH")]
		[DefaultValue("")]
		public string SSHUser {
			get { return this.PropertyManagerInternal.Gi; }
			set { 
				this.PropertyManagerInternal.Gi = value; 
				this.SetValue("SSH User", value);
			}
		}

		[DisplayName("SSL Client Cert")]
		[Description("Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSL")]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[DefaultValue("")]
		public string SSLClientCert {
			get { return this.PropertyManagerInternal.GY; }
			set { 
				this.PropertyManagerInternal.GY = value; 
				this.SetValue("SSL Client Cert", value);
			}
		}

		[DisplayName("SSL Client Cert Password")]
		[Description("Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSL")]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		public string SSLClientCertPassword {
			get { return this.PropertyManagerInternal.GW; }
			set { 
				this.PropertyManagerInternal.GW = value; 
				this.SetValue("SSL Client Cert Password", value);
			}
		}

		[DisplayName("SSL Client Cert Subject")]
		[Description("Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSL")]
		[DefaultValue("*")]
		public string SSLClientCertSubject {
			get { return this.PropertyManagerInternal.Gx; }
			set { 
				this.PropertyManagerInternal.Gx = value; 
				this.SetValue("SSL Client Cert Subject", value);
			}
		}

		[DisplayName("SSL Client Cert Type")]
		[Description("Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSL")]
		[TypeConverter(typeof(SQLConnectionStringBuilderConverter))]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
		[DefaultValue("USER")]
		public string SSLClientCertType {
			get { return this.PropertyManagerInternal.GC; }
			set { 
				this.PropertyManagerInternal.GC = value; 
				this.SetValue("SSL Client Cert Type", value);
			}
		}

		[DisplayName("SSL Server Cert")]
		[Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSL")]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[DefaultValue("")]
		public string SSLServerCert {
			get { return this.PropertyManagerInternal.GB; }
			set { 
				this.PropertyManagerInternal.GB = value; 
				this.SetValue("SSL Server Cert", value);
			}
		}

		[DisplayName("Tables")]
		[Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Schema")]
		[DefaultValue("")]
		public string Tables {
			// Like BrowsableSchemas and Views, the table list is a single string that nothing here
			// splits or validates.
			get { return this.PropertyManagerInternal.Gd; }
			set { 
				this.PropertyManagerInternal.Gd = value; 
				this.SetValue("Tables", value);
			}
		}

		[DisplayName("Timeout")]
		[Description("A timeout for the provider.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(30)]
		public int Timeout {
			get { return this.PropertyManagerInternal.S; }
			set { 
				this.PropertyManagerInternal.S = value; 
				this.SetValue("Timeout", value);
			}
		}

		[DisplayName("Upper Case Identifiers")]
		[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		public bool UpperCaseIdentifiers {
			get { return this.PropertyManagerInternal.L; }
			set { 
				this.PropertyManagerInternal.L = value; 
				this.SetValue("Upper Case Identifiers", value);
			}
		}

		[DisplayName("User")]
		[Description("Specifies the user ID of the authenticating SQL Server user account.")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[Category("Authentication")]
		[DefaultValue("")]
		public string User {
			get { return this.PropertyManagerInternal.Gs; }
			set { 
				this.PropertyManagerInternal.Gs = value; 
				this.SetValue("User", value);
			}
		}

		[DisplayName("Use SSH")]
		[Description("Whether to tunnel the SQL Server connection over SSH. Use SSH.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("SSH")]
		[DefaultValue(false)]
		public bool UseSSH {
			// A bool switch only; the SSH server, port and credentials are separate properties,
			// and this setter changes none of them.
			get { return this.PropertyManagerInternal.I; }
			set { 
				this.PropertyManagerInternal.I = value; 
				this.SetValue("Use SSH", value);
			}
		}

		[DisplayName("Verbosity")]
		[Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DefaultValue("1")]
		public string Verbosity {
			// Typed as a string even though its description names levels 1 to 5; no range check is
			// made in this class.
			get { return this.PropertyManagerInternal.Gq; }
			set { 
				this.PropertyManagerInternal.Gq = value; 
				this.SetValue("Verbosity", value);
			}
		}

		[DisplayName("Views")]
		[Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Schema")]
		[DefaultValue("")]
		public string Views {
			get { return this.PropertyManagerInternal.Gz; }
			set { 
				this.PropertyManagerInternal.Gz = value; 
				this.SetValue("Views", value);
			}
		}

		public override System.Object this[string key] {
			get { 
				object value = null;
				// TryGetValue strips whitespace and lowercases, so "Batch Size", "batchsize" and
				// "BATCH SIZE" all read the same setting. A hidden keyword that was never set
				// returns null instead of throwing.
				if (this.TryGetValue(key, out value)) {
					return value;
				}
				// Only keys that none of the three lookups (manager, hidden list, "_persist_"
				// prefix) recognizes reach this throw.
				throw this.InvalidKeyword(key);
			}
			set { 
				// TrySetValue returns false for unknown keys, and also when the manager accepts a
				// key but the display-name test rejects it. Both cases throw the same
				// ArgumentException.
				bool setStatus = this.TrySetValue(key, value);
				if (!setStatus) {
					throw this.InvalidKeyword(key);
				}
			}
		}

		/// <summary>
		/// Resets the property manager and discards the undocumented and user-input values, which
		/// are recreated empty on next use. The base builder's own entries are cleared too; the
		/// cached keyword list is kept.
		/// </summary>
		public override void Clear() {
			base.Clear();
			// PropertyManagerInternal recreates its object when the field is null, so N always has
			// a target even on a fresh instance.
			PropertyManagerInternal.N();
			this._undocumentedProperties = null;
			this._userInputProperties = null;
		}

		public override ICollection Keys {
			get { 
				if (_validKeyWords == null) {
					// F is asked only on the first read. Copying its list into an array means
					// later changes to that List do not show through the returned collection.
					List<string> allKeys = PropertyManagerInternal.F();
					this._validKeyWords = new ReadOnlyCollection<string>(allKeys.ToArray());
				}
				return this._validKeyWords;
			}
		}
		/// <summary>
		/// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
		/// Returns true only if both the base builder and the property manager removed the key. The
		/// base is tried first, and because of short-circuit evaluation the manager is not asked
		/// when the base had no such key.
		/// </summary>
		public override bool Remove(string key) {
			// The key is reduced the same way as in TryGetValue; for example, " Proxy User "
			// becomes "proxyuser". A hit in UndocumentedProperties ends the call without touching
			// the base builder or the manager.
			if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
				return true;
			}
			// If w gives null or empty for the reduced key, the caller's original spelling is used
			// for both removals that follow.
			string displayName = PropertyManagerInternal.w(regex.Replace(key, string.Empty).ToLowerInvariant());
			key = string.IsNullOrEmpty(displayName) ? key : displayName;
			// The base builder holds typed properties under display names with spaces, so the same
			// display-name string is passed to base.Remove and then to X.
			if (base.Remove(key) && PropertyManagerInternal.X(key)) {
				return true;
			}
			return false;
		}

		public override bool ContainsKey(string keyword) {
			// The keyword reaches K exactly as given, without the whitespace stripping and
			// lowercasing that TryGetValue applies. Hidden keywords held in UndocumentedProperties
			// are not looked up here at all.
			if (PropertyManagerInternal.K(keyword)) {
				return true;
			}
			// The base dictionary compares keys ignoring case, so "SERVER" matches an entry stored
			// as "Server", but "Proxy  User" with two spaces does not match "Proxy User".
			return base.ContainsKey(keyword);
		}

		/// <summary>
		/// Reads the platform name from a "EvdeFenApp" entry in a raw connection string, falling
		/// back to "odbc" when the entry is absent or has no value. The match is case-sensitive and
		/// needs a space or '=' right after the keyword, so "EvdeFenAppX=..." is ignored. Example:
		/// "Server=a;EvdeFenApp=jdbc;User=b" yields "jdbc"; "EvdeFenApp=" yields "odbc".
		/// </summary>
		private static string GetPlatform(string connString) {
			string defaultPlat = "odbc";
			// Only the first occurrence of the keyword is found, so any later repeat of it in the
			// string is never examined.
			int evdefenAppIndex = connString.IndexOf("EvdeFenApp");
			int cdApplenth = "EvdeFenApp".Length;
			// The length check keeps the character test inside the string. A connection string
			// that ends exactly with the keyword falls back to "odbc".
			if (evdefenAppIndex > -1 && evdefenAppIndex + cdApplenth < connString.Length && (connString[evdefenAppIndex + cdApplenth] == ' ' || connString[evdefenAppIndex + cdApplenth] == '=')) {
				// The slice runs from the keyword up to, but not including, the next ';' after it,
				// or to the end of the string when none follows.
				int nextStartIndex = connString.IndexOf(";", evdefenAppIndex);
				string evdefenAppStr = string.Empty;
				if (nextStartIndex > -1) {
					evdefenAppStr = connString.Substring(evdefenAppIndex, nextStartIndex - evdefenAppIndex);
				}
				else {
					evdefenAppStr = connString.Substring(evdefenAppIndex);
				}
				int equalIndex = evdefenAppStr.IndexOf("=");
				// A space after the keyword with no '=' anywhere in the slice leaves the fallback
				// "odbc", and so does a slice that ends right at its '='.
				if (equalIndex > -1 && equalIndex + 1 < evdefenAppStr.Length) {
					// Everything after the first '=' is kept as is, including any spaces around
					// the value, so "EvdeFenApp = jdbc" yields " jdbc".
					defaultPlat = evdefenAppStr.Substring(equalIndex + 1);
				}
			}
			return defaultPlat;
		}

		/// <summary>
		/// Builds but does not throw the exception, so callers write throw this.InvalidKeyword(key)
		/// and the stack trace starts at the caller. The message text comes from ruo240C.qa.t with
		/// the keyword as its only argument.
		/// </summary>
		private Exception InvalidKeyword(string keyword) {
			return new ArgumentException(ruo240C.qa.t("Keyword not supported: '{0}'", new object[] {
					keyword
				}));
		}

		private void SetValue(string key, Object value) {
			// Null is passed on as null, which the base indexer treats as removing that entry. Any
			// other value becomes text through Convert.ToString with the current culture.
			base[key] = (value == null ? null : Convert.ToString(value));
			// The same whitespace-stripping regex used by the lookups is applied here. "Cache
			// Tolerance" is recorded as "cachetolerance" in UserInputProperties, while the base
			// builder keeps "Cache Tolerance".
			string filteredKey = SQLConnectionStringBuilder.regex.Replace(key, String.Empty).ToLowerInvariant();
			// UserInputProperties receives the raw object, not the string, so an int set through
			// BatchSize stays an int there.
			this.UserInputProperties.O(filteredKey, value);
		}

		public override bool TryGetValue(string key, out object value) {
			// Every run of whitespace is removed, not just the ends, before lowercasing; "Kerberos
			// SPN" becomes "kerberosspn".
			key = SQLConnectionStringBuilder.regex.Replace(key, String.Empty).ToLowerInvariant();
			value = null;
			// The manager is tried first, so a name that both it and the hidden list know is
			// answered by the manager.
			if (this.PropertyManagerInternal.P(key, out value)) {
				return true;
			}
			else if (ProviderUndocumentedPropertyList.Contains(key)) {
				if (this.UndocumentedProperties.ContainsKey(key)) {
					value = this.UndocumentedProperties[key];
				}
				else {
					value = null;
				}
				return true;
			}
			else if (key.StartsWith("_persist_")) {
				value = this.UndocumentedProperties.ContainsKey(key) ? this.UndocumentedProperties[key] : null;
				return true;
			}

			return false;
		}

		internal Dictionary<string, string> UndocumentedProperties {
			get {
				// The dictionary uses the default ordinal, case-sensitive comparer. Every caller
				// in this class lowercases and strips the key first, which keeps stores and
				// lookups on the same spelling.
				if (_undocumentedProperties == null) {
					this._undocumentedProperties = new Dictionary<string, string>();
				}
				return this._undocumentedProperties;
			}
		}

		internal ruo240C.KtB UserInputProperties {
			get {
				// Created empty on first use, including the first use after Clear has set the
				// field back to null.
				if (this._userInputProperties == null) {
					this._userInputProperties = new ruo240C.KtB();
				}
				return this._userInputProperties;
			}
		}
		
		private List<string> ProviderUndocumentedPropertyList {
			get {
				if (_providerUndocumentedPropertyList == null) {
					this._providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				}
				return this._providerUndocumentedPropertyList;
			}
		}

		private static List<string> GetDefaultUndocumentedPropertyList() {
			// Each entry is lowercase with no whitespace, matching the form that the regex and
			// ToLowerInvariant produce, because List.Contains compares exactly. This order is also
			// the order in which ConnectionString appends hidden values.
			return new List<string>(new string[] {
				"allownormalizebitasbool","allowreadonlycolumnsinupdate","appendzerosuffixtodecimal","booleanasbit","booleancolumnsize",
				"cachecommandtimeout","cachedbhaspoolingenabled","cacheoptions","cacheschema","cachestatusconnection","cachestatusprovider",
				"cachetransactionsize","charset","checkpromptmode","class","clientculture","columnextendedproperty","connecttimeout",
				"contentbidiformatstr","convertdatetimetogmt","culture","customizeddefaultcatalogname","customizeddefaultschemaname","customizedlog",
				"datestringformat","datetimeoffsettypescheme","datetimestringformat","dbtable","defaultbinarysize","defaultcolumnsize",
				"defaultdecimalprecision","defaultdecimalscale","defaultlongvarcharcolumnsize","defaulttimestampscale","disabletelemetry",
				"driver","driverconfigonly","emptydatevalue","enablealwaysencrypted","enabledscripttypes","enableexecspschemaonlyquery",
				"enableloosecriteriaevaluation","enablemultipesyncs","enablepowerbicriteriamodifier","encalgo","enciv","enckey","enckeylen",
				"excludeembeddedschemas","executestoredprocforschema","fetchsize","hideconnectionstringinlog","hidecustomerdatainexceptions",
				"hideproperties","identifierquotestring","ignoretypeerrors","ignoretypes","includesynonyms","invariantdecimalstring","jar",
				"javatruststorepassword","javatruststorepath","javatruststoreprovider","javatruststoretype","jdbcdriverclassname","jdbcurl",
				"kerberosusetcp","logprefix","maxbinarysize","maxkeycolumnsize","maxpacketstobuffer","maxprecision","maxtdspacketsize",
				"maxthreads","metadatabidiformatstr","metadatasources","minimumdatetime","oauthencryptkey","oauthrefreshcontext",
				"odadriverclass","odajndiname","odapassword","odapropertyconfigid","odaurl","odauser","oemkey","parameterizedtypescheme",
				"pli","preferreddateformats","preferredtimeformats","preloaddatalocation","prompt","providerpermissions","pwd","query",
				"querycache","remarksreporting","replaceinvaliddateswithnull","replaceinvalidtypeswithnull","replaceinvalidvalueswithnull",
				"replicateignoredeletederrors","replicateinterval","replicatestartdate","reportmetadataexceptions","returncatalog",
				"returnschema","returnviewsastables","schemacacheduration","scope","selectmethod","serialization.format","setbigstringtryclob",
				"sqldbmsname","sslcert","supportaccesslinkedmode","supportenhancedsql","supportnativedatatype","supportscatalogsintabledefinitions",
				"supportsschemasintabledefinitions","tableextendedproperty","testpooledconnection","throwskeynotfound","timestringformat",
				"tokenstorecontext","transactionasbatch","uid","url","usecacheinaccesslinkedmode","usecolumnlabelascolumnname",
				"useinternalsecurityapi","useplatformsslvalidator","useragent","username","validatestoredprocedureparameters","webservertimeout"
			});
		}

		private bool TrySetValue(string key, object value) {
			// Keys are reduced as in TryGetValue; for example, "Max Rows" becomes "maxrows" before
			// any lookup.
			key = SQLConnectionStringBuilder.regex.Replace(key, String.Empty).ToLowerInvariant();
			// When X returns true for the reduced key and value, the value is passed again through
			// SetValue under the display name from w. This way the base builder and
			// UserInputProperties follow the manager.
			if(PropertyManagerInternal.X(key, value)) {
				string displayName = this.PropertyManagerInternal.w(key);
				// A display name for which UK.Eq returns true makes the whole set fail, even
				// though X has already returned true, and the indexer then throws.
				if (ruo240C.UK.Eq(displayName)) {
					return false;
				}
				SetValue(displayName,value);
				return true;
			}
			else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
				// Assigning to an existing key overwrites it, so a keyword repeated in a
				// connection string keeps its last value.
				if (this.UndocumentedProperties.ContainsKey(key)) {
					this.UndocumentedProperties[key] = Convert.ToString(value);
				}
				else {
					this.UndocumentedProperties.Add(key, Convert.ToString(value));
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Shared by all instances. The pattern "\s+" matches spaces, tabs and line breaks alike,
		/// so every key lookup ignores whitespace anywhere in the name, for example "Use  SSH" and
		/// "UseSSH" reduce to "usessh".
		/// </summary>
		private static Regex regex = new Regex("\\s+");
	}
}
