/*
 * Keeps a set of connection settings both as typed properties and as a connection string, so a
 * property grid and string-based code edit the same values. Each typed property reads its value
 * from a lazily built PropertyManager. When set, it writes that manager first and then records the
 * text in the base DbConnectionStringBuilder dictionary and in UserInputProperties through
 * SetValue. The indexer, TryGetValue and TrySetValue strip whitespace from a key and lowercase it,
 * then try the property manager, then a fixed list of hidden names and the _persist_ prefix, which
 * are held in UndocumentedProperties. Setting ConnectionString first builds the manager for the
 * platform named in the text, then hands a recomposed string to the base parser; reading it
 * rebuilds the text from the manager and the hidden store.
 */
using ZenraRa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ApiScript.Translation;

namespace ZenraRa
{
    /// <summary>
    /// DefaultProperty makes a property grid select AuthScheme first when it shows this builder,
    /// and the class-level TypeConverter is the converter such a grid can ask for this object's
    /// property list.
    /// </summary>
    [DefaultProperty("AuthScheme")]
    [TypeConverter(typeof(MongoDBConnectionStringBuilderPropertySorter))]
    public class MongoDBConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// Holds the typed values behind every public property. It is created with a null platform
        /// on first use and replaced outright by the ConnectionString setter whenever a non-empty
        /// string is assigned, so values held by the earlier instance are no longer reachable.
        /// </summary>
        private PropertyManager _platPropertyManager = null;
        /// <summary>
        /// Values for keys that are not typed properties, keyed by their whitespace-free lowercase
        /// names, such as "connecttimeout" or "_persist_a". They are stored as strings because
        /// TrySetValue converts every value with Convert.ToString before adding it.
        /// </summary>
        private Dictionary<string, string> _undocumentedProperties = null;
        /// <summary>
        /// Receives the original value object that SetValue also writes as text into the base
        /// dictionary. Its key is the same whitespace-free lowercase name that TryGetValue builds
        /// from the display name.
        /// </summary>
        private DocumentBuilder _userInputProperties = null;
        /// <summary>
        /// Cache for the fixed hidden-name list. It is filled from
        /// GetDefaultUndocumentedPropertyList on first use and kept for the life of the builder;
        /// Clear does not reset it.
        /// </summary>
        private List<string> _providerUndocumentedPropertyList = null;

        /// <summary>
        /// Chains with an empty string, so construction runs the empty branch of this class's
        /// ConnectionString setter. The base setter then clears the builder, and this class's Clear
        /// touches PropertyManagerInternal, which builds the manager with a null platform.
        /// </summary>
        public MongoDBConnectionStringBuilder()
            : this("")
        {
        }

        /// <summary>
        /// Filled once by the Keys getter and never reset, so it holds the keyword list of
        /// whichever property manager was current at the first read.
        /// </summary>
        private ReadOnlyCollection<string> _validKeyWords = null;
        private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;


        /// <summary>
        /// Assigns through this class's ConnectionString, not the base one, so the platform lookup
        /// and recomposition also run for the initial string. A null argument takes the same empty
        /// branch as "".
        /// </summary>
        public MongoDBConnectionStringBuilder(string connString)
        {
            ConnectionString = connString;
        }

        /// <summary>
        /// Browsable(false) keeps this accessor out of a property grid, so only the settings
        /// themselves are listed there.
        /// </summary>
        [Browsable(false)]
        internal PropertyManager PropertyManagerInternal
        {
            get
            {
                // Apart from the ConnectionString setter, this null check is the only place the
                // manager is created. K is called with null here, so a builder that never received
                // a non-empty string works with the manager built for a null platform.
                if (_platPropertyManager == null)
                {
                    _platPropertyManager = PropertyManager.K(null);
                }
                return _platPropertyManager;
            }
        }

        public string ConnectionString
        {
            get
            {
                // The composer collects name/value pairs in the order they are appended:
                // documented keys first, then hidden ones.
                XmlDataProvider.ConnectionStringComposer ocsc = new XmlDataProvider.ConnectionStringComposer();

                // Keys comes from the property manager's keyword list, so only documented keywords
                // are visited in this loop, in the order that list gives.
                foreach(string k in Keys)
                {
                    string pn = k.ToLowerInvariant();
                    object _v;
                    // ShouldSerialize asks the base dictionary whether the key is present, so
                    // settings that were never stored are left out of the string. TryGetValue then
                    // removes any spaces from the lowercased name before its own lookup, whatever
                    // form the keyword list uses.
                    if(ShouldSerialize(pn) && TryGetValue(pn, out _v))
                    {
                        // The value is fetched through the indexer, which runs the same lookup as
                        // TryGetValue. Non-null values are formatted with the invariant culture,
                        // so numbers and booleans do not depend on the machine's locale; a null is
                        // passed on as null.
                        ocsc.Append(pn, (this[pn] == null) ? null : Convert.ToString(this[pn], CultureInfo.InvariantCulture));
                    }
                }
                
                // Hidden settings follow in the fixed list's order, and only when a value was
                // stored for them. Keys with the _persist_ prefix are not in that list, so
                // UndocumentedProperties holds them but they are not written into the string.
                foreach(string key in ProviderUndocumentedPropertyList)
                {
                    string pn = key.ToLowerInvariant();
                    if (UndocumentedProperties.ContainsKey(pn))
                    {
                        ocsc.Append(pn, UndocumentedProperties[pn]);
                    }
                }

                return ocsc.GetConnectionString();
            }

            set
            {
                // Null and empty go straight to the base, which clears the builder. The property
                // manager is not replaced on this branch, so it keeps the platform chosen by the
                // last non-empty string.
                if (string.IsNullOrEmpty(value))
                {
                    base.ConnectionString = value;
                    return;
                }

                // The platform manager must be in place before the base parser runs below, because
                // the pairs that parser stores go through the indexer and TrySetValue into
                // PropertyManagerInternal. GetPlatform reads the raw value, before the reader
                // processes it.
                _platPropertyManager = PropertyManager.K(GetPlatform(value));
                // The loop re-emits every pair the reader yields, with Left as the name and Right
                // as the value, until GetNextPair returns null. The base parser then sees the
                // composer's form of the string instead of the caller's raw text.
                XmlDataProvider.ConnectionStringReader cso = new XmlDataProvider.ConnectionStringReader(value);

                XmlDataProvider.ConnectionStringComposer ocsc = new XmlDataProvider.ConnectionStringComposer();
                while (true)
                {
                    XmlDataProvider.ConnectionStringPair k = cso.GetNextPair();
                    if(k == null)
                    {
                        break;
                    }
                    ocsc.Append(k.Left, k.Right);
                }
                
                // The base setter clears the builder and stores each parsed pair through the
                // overridden indexer. A keyword that no lookup matches therefore throws the
                // ArgumentException built by InvalidKeyword, and that exception reaches the
                // caller.
                base.ConnectionString = ocsc.GetConnectionString();
            }
        }

		
				/// <summary>
				/// The getter returns the manager's field, not the base dictionary entry, so
				/// callers see the typed value. The setter writes that field and then calls
				/// SetValue with the display name: setting "admin" stores base["Auth Database"] =
				/// "admin" and records the object under "authdatabase", the same name TryGetValue
				/// builds from "Auth Database".
				/// </summary>
				[Description("The name of the MongoDB database for authentication.")]
			[DefaultValue("")]
			[RefreshProperties(RefreshProperties.All)]
			[Category("Authentication")]
			[DisplayName("Auth Database")] public string AuthDatabase
			{
				get {
					return PropertyManagerInternal.aad;
				}
				
				set {
					PropertyManagerInternal.aad = value;
					SetValue("Auth Database", value);
				}
			}
				
									/// <summary>
									/// DefaultValue("NONE") is a string because the property is a
									/// string. A property grid compares the current value with it
									/// to decide whether to show the value as changed and whether
									/// to enable Reset.
									/// </summary>
									[DisplayName("Auth Scheme")]
					[Category("Authentication")]
									[TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]
								[RefreshProperties(RefreshProperties.All)]
													[CandidateValue("MONGODB-CR,SCRAM-SHA-1,SCRAM-SHA-256,PLAIN,GSSAPI,X509,NONE")]
					[DefaultValue("NONE")]
				[Description("The authentication mechanism that MongoDB will use to authenticate the connection.")] public string AuthScheme
			{
				get {
					return PropertyManagerInternal.n;
				}
				
				set {
					PropertyManagerInternal.n = value;
					SetValue("Auth Scheme", value);
				}
			}
				
									/// <summary>
									/// For a bool, Convert.ToString in SetValue gives "True" or
									/// "False" for the base dictionary, while UserInputProperties
									/// receives the boxed bool itself.
									/// </summary>
									[DisplayName("Auto Cache")]
								[RefreshProperties(RefreshProperties.All)]
					[Category("Caching")]
					[DefaultValue(false)]
				[Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")] public bool AutoCache
			{
				get {
					return PropertyManagerInternal.aae;
				}
				
				set {
					PropertyManagerInternal.aae = value;
					SetValue("Auto Cache", value);
				}
			}
				
								/// <summary>
								/// An int enters the base dictionary as its decimal text, so 0
								/// becomes "0". The ConnectionString getter later formats the
								/// manager's value again with the invariant culture rather than
								/// reusing this text.
								/// </summary>
								[RefreshProperties(RefreshProperties.All)]
							[DisplayName("Batch Size")]
					[Category("")]
					[DefaultValue(0)]
				[Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")] public int BatchSize
			{
				get {
					return PropertyManagerInternal.aag;
				}
				
				set {
					PropertyManagerInternal.aag = value;
					SetValue("Batch Size", value);
				}
			}
				
									/// <summary>
									/// The comma-separated list is stored as one string; nothing in
									/// this class splits or checks it.
									/// </summary>
									[Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
								[RefreshProperties(RefreshProperties.All)]
							[DisplayName("Browsable Schemas")]
					[DefaultValue("")]
					[Category("Schema")] public string BrowsableSchemas
			{
				get {
					return PropertyManagerInternal.E;
				}
				
				set {
					PropertyManagerInternal.E = value;
					SetValue("Browsable Schemas", value);
				}
			}
				
						[DefaultValue("")]
							[DisplayName("Built In Column Mapping")]
								[RefreshProperties(RefreshProperties.All)]
									[Description("A list of column name mappings for MongoDB's built-in columns.")]
					[Category("")] public string BuiltInColumnMapping
			{
				get {
					return PropertyManagerInternal.aah;
				}
				
				set {
					PropertyManagerInternal.aah = value;
					SetValue("Built In Column Mapping", value);
				}
			}
				
							[DisplayName("Cache Connection")]
					[Category("Caching")]
					[DefaultValue("")]
									[Description("The connection string for the specified cache database.")]
								[RefreshProperties(RefreshProperties.All)]
				 public string CacheConnection
			{
				get {
					return PropertyManagerInternal.H;
				}
				
				set {
					PropertyManagerInternal.H = value;
					SetValue("Cache Connection", value);
				}
			}
				
								[RefreshProperties(RefreshProperties.All)]
					[DefaultValue("")]
					[Category("Caching")]
				[DisplayName("Cache Driver")]
										[Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")] public string CacheDriver
			{
				get {
					return PropertyManagerInternal.G;
				}
				
				set {
					PropertyManagerInternal.G = value;
					SetValue("Cache Driver", value);
				}
			}
				
								/// <summary>
								/// Once the C# escapes are read, the default has single
								/// backslashes. The %APPDATA% token is literal text: neither this
								/// setter nor SetValue expands it, so a stored value keeps the
								/// token as typed.
								/// </summary>
								[RefreshProperties(RefreshProperties.All)]
									[Description("Specifies the path to the cache when caching to a file.")]
						[DefaultValue("%APPDATA%\\EvdeFen\\MongoDB Data Provider")]
						[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
					[Category("Caching")]
				[DisplayName("Cache Location")] public string CacheLocation
			{
				get {
					return PropertyManagerInternal.aai;
				}
				
				set {
					PropertyManagerInternal.aai = value;
					SetValue("Cache Location", value);
				}
			}
				
					[DefaultValue(false)]
									[Description("Determines whether the provider caches table metadata to a file-based cache database.")]
					[Category("Caching")]
				[DisplayName("Cache Metadata")]
								[RefreshProperties(RefreshProperties.All)]
				 public bool CacheMetadata
			{
				get {
					return PropertyManagerInternal.aaj;
				}
				
				set {
					PropertyManagerInternal.aaj = value;
					SetValue("Cache Metadata", value);
				}
			}
				
							[DisplayName("Cache Provider")]
					[DefaultValue("")]
								[RefreshProperties(RefreshProperties.All)]
									[Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
					[Category("Caching")]		 public string CacheProvider
			{
				get {
					return PropertyManagerInternal.r;
				}
				
				set {
					PropertyManagerInternal.r = value;
					SetValue("Cache Provider", value);
				}
			}
				
								[RefreshProperties(RefreshProperties.All)]
					[DefaultValue(600)]
				[Category("Caching")]
				[DisplayName("Cache Tolerance")]
										[Description("The tolerance, in seconds, for stale data in the specified cache database.")] public int CacheTolerance
			{
				get {
					return PropertyManagerInternal.aal;
				}
				
				set {
					PropertyManagerInternal.aal = value;
					SetValue("Cache Tolerance", value);
				}
			}
				
						[Category("")]
				[DisplayName("Compression")]
									[Description("Specify the compression method. Compression is not enabled when it is None.")]
					[DefaultValue("None")]
															[CandidateValue("None,Snappy,Zlib")]
								[RefreshProperties(RefreshProperties.All)]
									[TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]  public string Compression
			{
				get {
					return PropertyManagerInternal.M;
				}
				
				set {
					PropertyManagerInternal.M = value;
					SetValue("Compression", value);
				}
			}
				
						[DefaultValue("")]
				[Description("The name of the MongoDB database.")]
					[Category("Authentication")]
				[MyBrowsable]
			[DisplayName("Database")]
								[RefreshProperties(RefreshProperties.All)]
				 public string Database
			{
				get {
					return PropertyManagerInternal.j;
				}
				
				set {
					PropertyManagerInternal.j = value;
					SetValue("Database", value);
				}
			}
				
									[CandidateValue("DOCUMENT,RELATIONAL")]
									[Description("By default, the provider will not automatically discover the metadata for a child table as its own distinct table. To enable this functionality, set DataModel to Relational .")]
					[Category("")]
								[RefreshProperties(RefreshProperties.All)]
								[TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]
				[DisplayName("Data Model")]
						[DefaultValue("DOCUMENT")] public string DataModel
			{
				get {
					return PropertyManagerInternal.b;
				}
				
				set {
					PropertyManagerInternal.b = value;
					SetValue("Data Model", value);
				}
			}
				
									[Description("This property is used for the Oracle Database Gateway for ODBC.")]
						[DefaultValue("")]
					[Category("")]
								[RefreshProperties(RefreshProperties.All)]
							[DisplayName("Default Domain")] public string DefaultDomain
			{
				get {
					return PropertyManagerInternal.X;
				}
				
				set {
					PropertyManagerInternal.X = value;
					SetValue("Default Domain", value);
				}
			}
				
									[Description("Specify the DNS server when resolving MongoDB seed list.")]
					[Category("Authentication")]
				[DisplayName("DNS Server")]
						[DefaultValue("")]
								[RefreshProperties(RefreshProperties.All)]
				 public string DNSServer
			{
				get {
					return PropertyManagerInternal.u;
				}
				
				set {
					PropertyManagerInternal.u = value;
					SetValue("DNS Server", value);
				}
			}
				
									[DisplayName("Enable Foreign Key Detection")]
									[Description("Whether to detect the foreign keys in ODBC.")]
								[RefreshProperties(RefreshProperties.All)]
					[DefaultValue(false)]
					[Category("")]
				 public bool EnableForeignKeyDetection
			{
				get {
					return PropertyManagerInternal.aam;
				}
				
				set {
					PropertyManagerInternal.aam = value;
					SetValue("Enable Foreign Key Detection", value);
				}
			}
				
						/// <summary>
						/// PasswordPropertyText only masks the value in a property grid. SetValue
						/// stores the same string in the base dictionary, and the ConnectionString
						/// getter writes it back like any other key.
						/// </summary>
						[DisplayName("Firewall Password")]
					[Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
			[PasswordPropertyText(true)]
					[DefaultValue("")]
								[RefreshProperties(RefreshProperties.All)]
					[Category("Firewall")]  public string FirewallPassword
			{
				get {
					return PropertyManagerInternal.f;
				}
				
				set {
					PropertyManagerInternal.f = value;
					SetValue("Firewall Password", value);
				}
			}
				
								/// <summary>
								/// Declared as int, while Port below is a string. FirewallPort
								/// reaches the base dictionary through Convert.ToString, and Port
								/// is stored unchanged.
								/// </summary>
								[RefreshProperties(RefreshProperties.All)]
							[DisplayName("Firewall Port")]
					[Category("Firewall")]
					[DefaultValue(0)]
				[Description("Specifies the TCP port to be used for a proxy-based firewall.")] public int FirewallPort
			{
				get {
					return PropertyManagerInternal.aan;
				}
				
				set {
					PropertyManagerInternal.aan = value;
					SetValue("Firewall Port", value);
				}
			}
				
								[RefreshProperties(RefreshProperties.All)]
							[DisplayName("Firewall Server")]
					[Category("Firewall")]
					[DefaultValue("")]
				[Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")] public string FirewallServer
			{
				get {
					return PropertyManagerInternal.P;
				}
				
				set {
					PropertyManagerInternal.P = value;
					SetValue("Firewall Server", value);
				}
			}
				
						[Category("Firewall")]
					[TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]
												[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
					[DefaultValue("NONE")]
				[Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
				[DisplayName("Firewall Type")]
								[RefreshProperties(RefreshProperties.All)]
				 public string FirewallType
			{
				get {
					return PropertyManagerInternal.aao;
				}
				
				set {
					PropertyManagerInternal.aao = value;
					SetValue("Firewall Type", value);
				}
			}
				
								[RefreshProperties(RefreshProperties.All)]
						[Category("Firewall")]
				 [Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
			[DisplayName("Firewall User")]
					[DefaultValue("")]
										 public string FirewallUser
			{
				get {
					return PropertyManagerInternal.y;
				}
				
				set {
					PropertyManagerInternal.y = value;
					SetValue("Firewall User", value);
				}
			}
				
						/// <summary>
						/// Typed as string although the description asks for a number of elements.
						/// The value is kept as given, and this class does not parse it.
						/// </summary>
						[DefaultValue("")]
					[Category("")]
				[DisplayName("Flatten Arrays")]
									[Description("By default, nested arrays are returned as strings of JSON. The FlattenArrays property can be used to flatten the elements of nested arrays into columns of their own. Set FlattenArrays to the number of elements you want to return from nested arrays.")]
								[RefreshProperties(RefreshProperties.All)]
				 public string FlattenArrays
			{
				get {
					return PropertyManagerInternal.A;
				}
				
				set {
					PropertyManagerInternal.A = value;
					SetValue("Flatten Arrays", value);
				}
			}
				
									/// <summary>
									/// With DefaultValue(true), a property grid shows the setting
									/// as unchanged until it is set to false.
									/// </summary>
									[DisplayName("Flatten Objects")]
								[RefreshProperties(RefreshProperties.All)]
					[Category("")]
					[DefaultValue(true)]
				[Description("Set FlattenObjects to true to flatten object properties into columns of their own. Otherwise, objects nested in arrays are returned as strings of JSON.")] public bool FlattenObjects
			{
				get {
					return PropertyManagerInternal.aap;
				}
				
				set {
					PropertyManagerInternal.aap = value;
					SetValue("Flatten Objects", value);
				}
			}
				
							[DefaultValue("Never")]
					[Category("")]
				[DisplayName("Generate Schema Files")]
																				[CandidateValue("Never,OnUse,OnStart,OnCreate")]
								[TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]
								[RefreshProperties(RefreshProperties.All)]
									[Description("Indicates the user preference as to when schemas should be generated and saved.")]  public string GenerateSchemaFiles
			{
				get {
					return PropertyManagerInternal.aar;
				}
				
				set {
					PropertyManagerInternal.aar = value;
					SetValue("Generate Schema Files", value);
				}
			}
				
					[DefaultValue(false)]
								[RefreshProperties(RefreshProperties.All)]
							[DisplayName("Include Dual Table")]
									[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
					[Category("")]
				 public bool IncludeDualTable
			{
				get {
					return PropertyManagerInternal.aas;
				}
				
				set {
					PropertyManagerInternal.aas = value;
					SetValue("Include Dual Table", value);
				}
			}
				
									[Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
								[RefreshProperties(RefreshProperties.All)]
					[DefaultValue("")]
				[DisplayName("Kerberos KDC")]
					[Category("Kerberos")]
				 public string KerberosKDC
			{
				get {
					return PropertyManagerInternal.t;
				}
				
				set {
					PropertyManagerInternal.t = value;
					SetValue("Kerberos KDC", value);
				}
			}
				
					[DefaultValue("")]
								[RefreshProperties(RefreshProperties.All)]
								[Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
					[Category("Kerberos")]
				[DisplayName("Kerberos Keytab File")]
				 public string KerberosKeytabFile
			{
				get {
					return PropertyManagerInternal.d;
				}
				
				set {
					PropertyManagerInternal.d = value;
					SetValue("Kerberos Keytab File", value);
				}
			}
				
					[Category("Kerberos")]
				[DisplayName("Kerberos Realm")]
					[DefaultValue("")]
								[RefreshProperties(RefreshProperties.All)]
				[Description("The Kerberos Realm used to authenticate the user.")] public string KerberosRealm
			{
				get {
					return PropertyManagerInternal.q;
				}
				
				set {
					PropertyManagerInternal.q = value;
					SetValue("Kerberos Realm", value);
				}
			}
				
						[DefaultValue("")]
				[DisplayName("Kerberos Service KDC")]
						[Description("The Kerberos KDC of the service.")]
					[RefreshProperties(RefreshProperties.All)]
									[Category("Kerberos")]  public string KerberosServiceKDC
			{
				get {
					return PropertyManagerInternal.W;
				}
				
				set {
					PropertyManagerInternal.W = value;
					SetValue("Kerberos Service KDC", value);
				}
			}
				
						[Category("Kerberos")]
				[DisplayName("Kerberos Service Realm")]
								[RefreshProperties(RefreshProperties.All)]
					[DefaultValue("")]
									[Description("The Kerberos realm of the service.")]  public string KerberosServiceRealm
			{
				get {
					return PropertyManagerInternal.l;
				}
				
				set {
					PropertyManagerInternal.l = value;
					SetValue("Kerberos Service Realm", value);
				}
			}
				
					[DefaultValue("")]
				[DisplayName("Kerberos SPN")]
					[Category("Kerberos")]
								[RefreshProperties(RefreshProperties.All)]
									[Description("The service principal name (SPN) for the Kerberos Domain Controller.")]  public string KerberosSPN
			{
				get {
					return PropertyManagerInternal.v;
				}
				
				set {
					PropertyManagerInternal.v = value;
					SetValue("Kerberos SPN", value);
				}
			}
				
								[DisplayName("Kerberos Ticket Cache")]
								[RefreshProperties(RefreshProperties.All)]
									[Category("Kerberos")]
					[DefaultValue("")]
				[Description("The full file path to an MIT Kerberos credential cache file.")] public string KerberosTicketCache
			{
				get {
					return PropertyManagerInternal.z;
				}
				
				set {
					PropertyManagerInternal.z = value;
					SetValue("Kerberos Ticket Cache", value);
				}
			}
				
								[RefreshProperties(RefreshProperties.All)]
									[Description("The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.")]
					[DefaultValue("")]
							[DisplayName("Kerberos User")]
					[Category("Kerberos")] public string KerberosUser
			{
				get {
					return PropertyManagerInternal.nK;
				}
				
				set {
					PropertyManagerInternal.nK = value;
					SetValue("Kerberos User", value);
				}
			}
				
									[DisplayName("Limit Key Size")]
								[RefreshProperties(RefreshProperties.All)]
						[Description("The maximum length of a primary key column.")]
					[Category("")]
					[DefaultValue(255)]
				 public int LimitKeySize
			{
				get {
					return PropertyManagerInternal.aat;
				}
				
				set {
					PropertyManagerInternal.aat = value;
					SetValue("Limit Key Size", value);
				}
			}
				
									[DefaultValue("%APPDATA%\\EvdeFen\\MongoDB Data Provider\\Schema")]
								[RefreshProperties(RefreshProperties.All)]
						[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
						[DisplayName("Location")]
														[Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
					[Category("Schema")] public string Location
			{
				get {
					return PropertyManagerInternal.nn;
				}
				
				set {
					PropertyManagerInternal.nn = value;
					SetValue("Location", value);
				}
			}
				
								[RefreshProperties(RefreshProperties.All)]
						[Editor(typeof(FileSelector), typeof(UITypeEditor))]
							[Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
					[DefaultValue("")]
				[Category("Logging")]
				[DisplayName("Logfile")]			 public string Logfile
			{
				get {
					return PropertyManagerInternal.nE;
				}
				
				set {
					PropertyManagerInternal.nE = value;
					SetValue("Logfile", value);
				}
			}
				
									[DisplayName("Log Modules")]
								[RefreshProperties(RefreshProperties.All)]
												[Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
					[DefaultValue("")]
					[Category("Logging")] public string LogModules
			{
				get {
					return PropertyManagerInternal.nI;
				}
				
				set {
					PropertyManagerInternal.nI = value;
					SetValue("Log Modules", value);
				}
			}
				
					[DefaultValue(false)]
									[DisplayName("Map Bigint To Varchar")]
								[RefreshProperties(RefreshProperties.All)]
									[Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
					[Category("")]
				 public bool MapBigintToVarchar
			{
				get {
					return PropertyManagerInternal.aau;
				}
				
				set {
					PropertyManagerInternal.aau = value;
					SetValue("Map Bigint To Varchar", value);
				}
			}
				
								[DisplayName("Map To Int")]
								[RefreshProperties(RefreshProperties.All)]
					[DefaultValue(false)]
									[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
					[Category("")]
				 public bool MapToInt
			{
				get {
					return PropertyManagerInternal.aav;
				}
				
				set {
					PropertyManagerInternal.aav = value;
					SetValue("Map To Int", value);
				}
			}
				
					/// <summary>
					/// String-typed with the string default "-1", so a property grid compares
					/// values as text: "-1" matches the default, while "-01" counts as a change.
					/// </summary>
					[Category("")]
				[DisplayName("Map To Long Varchar")]
									[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
								[RefreshProperties(RefreshProperties.All)]
					[DefaultValue("-1")]
				 public string MapToLongVarchar
			{
				get {
					return PropertyManagerInternal.nH;
				}
				
				set {
					PropertyManagerInternal.nH = value;
					SetValue("Map To Long Varchar", value);
				}
			}
				
									[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
								[RefreshProperties(RefreshProperties.All)]
					[Category("")]
					[DefaultValue(true)]
							[DisplayName("Map To WVarchar")]
					 public bool MapToWVarchar
			{
				get {
					return PropertyManagerInternal.abd;
				}
				
				set {
					PropertyManagerInternal.abd = value;
					SetValue("Map To WVarchar", value);
				}
			}
				
					[Category("")]
					[DefaultValue(16000)]
								[RefreshProperties(RefreshProperties.All)]
							[DisplayName("Maximum Column Size")]
						[Description("The maximum column size.")]
					 public int MaximumColumnSize
			{
				get {
					return PropertyManagerInternal.abe;
				}
				
				set {
					PropertyManagerInternal.abe = value;
					SetValue("Maximum Column Size", value);
				}
			}
				
									[Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
					[Category("Logging")]
					[DefaultValue(-1)]
				[DisplayName("Max Log File Count")]
								[RefreshProperties(RefreshProperties.All)]
				 public int MaxLogFileCount
			{
				get {
					return PropertyManagerInternal.abg;
				}
				
				set {
					PropertyManagerInternal.abg = value;
					SetValue("Max Log File Count", value);
				}
			}
				
					/// <summary>
					/// The size is kept as free text with a unit, such as "100MB"; this class
					/// stores it exactly as typed, including any space in a form like "10 MB".
					/// </summary>
					[Category("Logging")]
				[DisplayName("Max Log File Size")]
					[DefaultValue("100MB")]
									[Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
								[RefreshProperties(RefreshProperties.All)]
				 public string MaxLogFileSize
			{
				get {
					return PropertyManagerInternal.nG;
				}
				
				set {
					PropertyManagerInternal.nG = value;
					SetValue("Max Log File Size", value);
				}
			}
				
						[Category("")]
					[DefaultValue(-1)]
				[DisplayName("Max Rows")]
								[RefreshProperties(RefreshProperties.All)]
									[Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
					 public int MaxRows
			{
				get {
					return PropertyManagerInternal.abh;
				}
				
				set {
					PropertyManagerInternal.abh = value;
					SetValue("Max Rows", value);
				}
			}
				
					[DefaultValue(false)]
							[DisplayName("No Cursor Timeout")]
								[RefreshProperties(RefreshProperties.All)]
					[Category("")]
														[Description("The server normally times out idle cursors after an inactivity period (10 minutes) to prevent excess memory use. Set this option to prevent that.")] public bool NoCursorTimeout
			{
				get {
					return PropertyManagerInternal.abi;
				}
				
				set {
					PropertyManagerInternal.abi = value;
					SetValue("No Cursor Timeout", value);
				}
			}
				
									[Description("Get the data from the specified cache database instead of live MongoDB data.")]
					[Category("Caching")]
					[DefaultValue(false)]
				[DisplayName("Offline")]
								[RefreshProperties(RefreshProperties.All)]
				 public bool Offline
			{
				get {
					return PropertyManagerInternal.abj;
				}
				
				set {
					PropertyManagerInternal.abj = value;
					SetValue("Offline", value);
				}
			}
				
						/// <summary>
						/// Holds one string of semicolon-separated settings. It is stored whole as
						/// the value of the "Other" key, and this class does not split it into
						/// separate keys.
						/// </summary>
						[DefaultValue("")]
									[Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
					[RefreshProperties(RefreshProperties.All)]
					[Category("")]
				[DisplayName("Other")]
				 public string Other
			{
				get {
					return PropertyManagerInternal.nO;
				}
				
				set {
					PropertyManagerInternal.nO = value;
					SetValue("Other", value);
				}
			}
				
					[Category("")]
				[DisplayName("Pagesize")]
															[Description("Specifies the maximum number of results to return from MongoDB, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
							[DefaultValue(4096)]
								[RefreshProperties(RefreshProperties.All)]
				 public int Pagesize
			{
				get {
					return PropertyManagerInternal.abl;
				}
				
				set {
					PropertyManagerInternal.abl = value;
					SetValue("Pagesize", value);
				}
			}
				
				[MyBrowsable]
					[DefaultValue("")]
							[Description("Specifies the password of the authenticating user account.")]
						[DisplayName("Password")]
								[RefreshProperties(RefreshProperties.All)]
					[Category("Authentication")]
					[PasswordPropertyText(true)]  public string Password
			{
				get {
					return PropertyManagerInternal.nr;
				}
				
				set {
					PropertyManagerInternal.nr = value;
					SetValue("Password", value);
				}
			}
				
									/// <summary>
									/// Kept as text with the string default "27017", so a property
									/// grid compares it as text rather than as a number.
									/// </summary>
									[Description("The port for the MongoDB database.")]
								[MyBrowsable]
							[DefaultValue("27017")]
					[Category("Authentication")]
					[RefreshProperties(RefreshProperties.All)]
				[DisplayName("Port")]		 public string Port
			{
				get {
					return PropertyManagerInternal.nM;
				}
				
				set {
					PropertyManagerInternal.nM = value;
					SetValue("Port", value);
				}
			}
				
					[Category("")]
				[DisplayName("Pseudo Columns")]
									[Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
					[DefaultValue("")]
								[RefreshProperties(RefreshProperties.All)]
				 public string PseudoColumns
			{
				get {
					return PropertyManagerInternal.nj;
				}
				
				set {
					PropertyManagerInternal.nj = value;
					SetValue("Pseudo Columns", value);
				}
			}
				
									[DisplayName("Query Passthrough")]
									[Description("This option passes the query to MongoDB as-is.")]
					[Category("")]
								[RefreshProperties(RefreshProperties.All)]
					[DefaultValue(false)]
				 public bool QueryPassthrough
			{
				get {
					return PropertyManagerInternal.abm;
				}
				
				set {
					PropertyManagerInternal.abm = value;
					SetValue("Query Passthrough", value);
				}
			}
				
					[DefaultValue(false)]
								[RefreshProperties(RefreshProperties.All)]
					[Category("")]
									[Description("Toggles read-only access to MongoDB from the provider.")]
				[DisplayName("Readonly")]
				 public bool Readonly
			{
				get {
					return PropertyManagerInternal.abn;
				}
				
				set {
					PropertyManagerInternal.abn = value;
					SetValue("Readonly", value);
				}
			}
				
								[RefreshProperties(RefreshProperties.All)]
					[Category("")]
													[CandidateValue("primary,primaryPreferred,secondary,secondaryPreferred,nearest")]
								[TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]
					[DefaultValue("primary")]
							[DisplayName("Read Preference")]
						[Description("Set this to a strategy for reading from a replica set. Accepted values are primary, primaryPreferred, secondary, secondaryPreferred, and nearest.")] public string ReadPreference
			{
				get {
					return PropertyManagerInternal.nb;
				}
				
				set {
					PropertyManagerInternal.nb = value;
					SetValue("Read Preference", value);
				}
			}
				
									[Description("Use this property to target a replica set member or members that are associated with tags.")]
					[Category("")]
								[RefreshProperties(RefreshProperties.All)]
						[DisplayName("Read Preference Tags")]
					[DefaultValue("")]
					 public string ReadPreferenceTags
			{
				get {
					return PropertyManagerInternal.nX;
				}
				
				set {
					PropertyManagerInternal.nX = value;
					SetValue("Read Preference Tags", value);
				}
			}
				
						/// <summary>
						/// The list of extra servers is kept as a single string, and this class
						/// does not split it into host and port parts.
						/// </summary>
						[DefaultValue("")]
					[Category("Authentication")]
				[Description("This property allows you to specify multiple servers in addition to the one configured in Server and Port . Specify both a server name and port; separate servers with a comma.")]
					[DisplayName("Replica Set")]
								[RefreshProperties(RefreshProperties.All)]
				 public string ReplicaSet
			{
				get {
					return PropertyManagerInternal.nu;
				}
				
				set {
					PropertyManagerInternal.nu = value;
					SetValue("Replica Set", value);
				}
			}
				
								[RefreshProperties(RefreshProperties.All)]
									[Description("The maximum number of rows to scan to look for the columns available in a table.")]
					[Category("")]
							[DisplayName("Row Scan Depth")]
						[DefaultValue(100)] public int RowScanDepth
			{
				get {
					return PropertyManagerInternal.abo;
				}
				
				set {
					PropertyManagerInternal.abo = value;
					SetValue("Row Scan Depth", value);
				}
			}
				
						[DefaultValue("")]
								[RefreshProperties(RefreshProperties.All)]
									[Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
					[Category("")]
				 [DisplayName("RTK")]
				 public string RTK
			{
				get {
					string val = PropertyManagerInternal.nf;

					return val;
				}
				
				set {
					PropertyManagerInternal.nf = value;
					SetValue("RTK", value);
				}
			}
				
					[Category("Authentication")]
						[Description("The host name or IP address of the server hosting the MongoDB database.")]
						[RefreshProperties(RefreshProperties.All)]
				[MyBrowsable]
					[DefaultValue("localhost")]
				[DisplayName("Server")]		 public string Server
			{
				get {
					return PropertyManagerInternal.nP;
				}
				
				set {
					PropertyManagerInternal.nP = value;
					SetValue("Server", value);
				}
			}
				
									[Description("Specify the kind of service.")]
					[Category("")]
							[DefaultValue("MongoDB")]
						[DisplayName("Service Kind")]
												[CandidateValue("MongoDB,DocumentDB")]
								[TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]
								[RefreshProperties(RefreshProperties.All)]
				 public string ServiceKind
			{
				get {
					return PropertyManagerInternal.nC;
				}
				
				set {
					PropertyManagerInternal.nC = value;
					SetValue("Service Kind", value);
				}
			}
				
					[Category("")]
								[RefreshProperties(RefreshProperties.All)]
					[DefaultValue(false)]
				[DisplayName("Slave OK")]
										[Description("This property sets whether the provider is allowed to read from secondary (slave) servers.")]  public bool SlaveOK
			{
				get {
					return PropertyManagerInternal.abp;
				}
				
				set {
					PropertyManagerInternal.abp = value;
					SetValue("Slave OK", value);
				}
			}
				
					[Category("SSH")]
				[DisplayName("SSH Auth Mode")]
								[TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]
					[Description("The authentication method used when establishing an SSH Tunnel to the service.")]
															[RefreshProperties(RefreshProperties.All)]
																[CandidateValue("None,Password,Public_Key")]
					[DefaultValue("Password")]   public string SSHAuthMode
			{
				get {
					return PropertyManagerInternal.ny;
				}
				
				set {
					PropertyManagerInternal.ny = value;
					SetValue("SSH Auth Mode", value);
				}
			}
				
									/// <summary>
									/// MultilineStringEditor lets a property grid accept text with
									/// line breaks, such as a pasted key, and SetValue stores that
									/// text as one value.
									/// </summary>
									[Description("A certificate to be used for authenticating the SSHUser.")]
							[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
					[DefaultValue("")]
				[RefreshProperties(RefreshProperties.All)]
					[Category("SSH")]
						[DisplayName("SSH Client Cert")]  public string SSHClientCert
			{
				get {
					return PropertyManagerInternal.nA;
				}
				
				set {
					PropertyManagerInternal.nA = value;
					SetValue("SSH Client Cert", value);
				}
			}
				
								[RefreshProperties(RefreshProperties.All)]
								[PasswordPropertyText(true)]
					[Category("SSH")]
				[DisplayName("SSH Client Cert Password")]
									[Description("The password of the SSHClientCert key if it has one.")]
					[DefaultValue("")]
					 public string SSHClientCertPassword
			{
				get {
					return PropertyManagerInternal.nS;
				}
				
				set {
					PropertyManagerInternal.nS = value;
					SetValue("SSH Client Cert Password", value);
				}
			}
				
						[DefaultValue("*")]
								[RefreshProperties(RefreshProperties.All)]
					[Category("SSH")]
						[Description("The subject of the SSH client certificate.")]
				[DisplayName("SSH Client Cert Subject")] public string SSHClientCertSubject
			{
				get {
					return PropertyManagerInternal.nt;
				}
				
				set {
					PropertyManagerInternal.nt = value;
					SetValue("SSH Client Cert Subject", value);
				}
			}
				
								[RefreshProperties(RefreshProperties.All)]
								[TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]
																[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB")]
								[DisplayName("SSH Client Cert Type")]
										[Description("The type of SSHClientCert private key.")]
					[DefaultValue("PEMKEY_FILE")]
					[Category("SSH")] public string SSHClientCertType
			{
				get {
					return PropertyManagerInternal.nd;
				}
				
				set {
					PropertyManagerInternal.nd = value;
					SetValue("SSH Client Cert Type", value);
				}
			}
				
					[Category("SSH")]
						[Description("The SSH password.")]
								[RefreshProperties(RefreshProperties.All)]
					[DefaultValue("")]
							[DisplayName("SSH Password")]
								[PasswordPropertyText(true)]
				 public string SSHPassword
			{
				get {
					return PropertyManagerInternal.nq;
				}
				
				set {
					PropertyManagerInternal.nq = value;
					SetValue("SSH Password", value);
				}
			}
				
							[DisplayName("SSH Port")]
								[RefreshProperties(RefreshProperties.All)]
					[Category("SSH")]
										[Description("The SSH port.")]
					[DefaultValue("22")]
					 public string SSHPort
			{
				get {
					return PropertyManagerInternal.nW;
				}
				
				set {
					PropertyManagerInternal.nW = value;
					SetValue("SSH Port", value);
				}
			}
				
						[DefaultValue("")]
				[DisplayName("SSH Server")]
									[Description("The SSH server.")]
								[RefreshProperties(RefreshProperties.All)]
					[Category("SSH")] public string SSHServer
			{
				get {
					return PropertyManagerInternal.nl;
				}
				
				set {
					PropertyManagerInternal.nl = value;
					SetValue("SSH Server", value);
				}
			}
				
						[DefaultValue("")]
								[RefreshProperties(RefreshProperties.All)]
					[DisplayName("SSH Server Fingerprint")]
					[Category("SSH")]
				[Description("The SSH server fingerprint.")] public string SSHServerFingerprint
			{
				get {
					return PropertyManagerInternal.nv;
				}
				
				set {
					PropertyManagerInternal.nv = value;
					SetValue("SSH Server Fingerprint", value);
				}
			}
				
									[Description("The SSH user.")]
					[Category("SSH")]
					[DefaultValue("")]
								[RefreshProperties(RefreshProperties.All)]
							[DisplayName("SSH User")]
				 public string SSHUser
			{
				get {
					return PropertyManagerInternal.nz;
				}
				
				set {
					PropertyManagerInternal.nz = value;
					SetValue("SSH User", value);
				}
			}
				
									[RefreshProperties(RefreshProperties.All)]
						[Category("SSL")]
								[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
									[Description("Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.")]
					[DefaultValue("")]
								[DisplayName("SSL Client Cert")]
				 public string SSLClientCert
			{
				get {
					return PropertyManagerInternal.EK;
				}
				
				set {
					PropertyManagerInternal.EK = value;
					SetValue("SSL Client Cert", value);
				}
			}
				
							[DisplayName("SSL Client Cert Password")]
						[DefaultValue("")]
						[Description("Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.")]
							[PasswordPropertyText(true)]
								[RefreshProperties(RefreshProperties.All)]
						[Category("SSL")] public string SSLClientCertPassword
			{
				get {
					return PropertyManagerInternal.En;
				}
				
				set {
					PropertyManagerInternal.En = value;
					SetValue("SSL Client Cert Password", value);
				}
			}
				
									[Description("Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.")]
						[DefaultValue("*")]
								[RefreshProperties(RefreshProperties.All)]
					[DisplayName("SSL Client Cert Subject")]
					[Category("SSL")]
				 public string SSLClientCertSubject
			{
				get {
					return PropertyManagerInternal.EE;
				}
				
				set {
					PropertyManagerInternal.EE = value;
					SetValue("SSL Client Cert Subject", value);
				}
			}
				
						[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
								[RefreshProperties(RefreshProperties.All)]
								[TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]
						[DefaultValue("USER")]
								[Description("Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.")]
					[Category("SSL")]
				[DisplayName("SSL Client Cert Type")]
				 public string SSLClientCertType
			{
				get {
					return PropertyManagerInternal.EI;
				}
				
				set {
					PropertyManagerInternal.EI = value;
					SetValue("SSL Client Cert Type", value);
				}
			}
				
								[RefreshProperties(RefreshProperties.All)]
							[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
					[DefaultValue("")]
									[Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
					[Category("SSL")]
				[DisplayName("SSL Server Cert")]
				 public string SSLServerCert
			{
				get {
					return PropertyManagerInternal.EH;
				}
				
				set {
					PropertyManagerInternal.EH = value;
					SetValue("SSL Server Cert", value);
				}
			}
				
								[RefreshProperties(RefreshProperties.All)]
					[DefaultValue("")]
						[DisplayName("Tables")]
					[Category("Schema")]
								[Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")] public string Tables
			{
				get {
					return PropertyManagerInternal.EG;
				}
				
				set {
					PropertyManagerInternal.EG = value;
					SetValue("Tables", value);
				}
			}
				
					[Category("")]
								[RefreshProperties(RefreshProperties.All)]
						[DefaultValue(60)]
					[DisplayName("Timeout")]
												[Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
				 public int Timeout
			{
				get {
					return PropertyManagerInternal.abr;
				}
				
				set {
					PropertyManagerInternal.abr = value;
					SetValue("Timeout", value);
				}
			}
				
								[RefreshProperties(RefreshProperties.All)]
									[DisplayName("Type Detection Scheme")]
										[CandidateValue("RowScan,None,Recent")]
																[TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]
								[Description("Comma-separated options for how the provider will scan the data to determine the fields and datatypes in each document collection.")]
						[DefaultValue("RowScan")]
					[Category("")]  public string TypeDetectionScheme
			{
				get {
					return PropertyManagerInternal.EO;
				}
				
				set {
					PropertyManagerInternal.EO = value;
					SetValue("Type Detection Scheme", value);
				}
			}
				
								[DisplayName("Update Scheme")]
								[RefreshProperties(RefreshProperties.All)]
								[Description("Sets replacing or merging target document with updating fields is performed by executing update statement.")]
								[TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]
					[Category("")]
					[DefaultValue("Default")]
				[CandidateValue("Default,Merge")] public string UpdateScheme
			{
				get {
					return PropertyManagerInternal.Er;
				}
				
				set {
					PropertyManagerInternal.Er = value;
					SetValue("Update Scheme", value);
				}
			}
				
						[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
					[Category("")]
					[DefaultValue(false)]
				[RefreshProperties(RefreshProperties.All)]
					[DisplayName("Upper Case Identifiers")]
				 public bool UpperCaseIdentifiers
			{
				get {
					return PropertyManagerInternal.abs;
				}
				
				set {
					PropertyManagerInternal.abs = value;
					SetValue("Upper Case Identifiers", value);
				}
			}
				
									[RefreshProperties(RefreshProperties.All)]
					[DefaultValue(true)]
									[Description("Execute MongoDB queries using db.collection.find().")]
					[Category("")]
								[DisplayName("Use Find API")]
				 public bool UseFindAPI
			{
				get {
					return PropertyManagerInternal.abt;
				}
				
				set {
					PropertyManagerInternal.abt = value;
					SetValue("Use Find API", value);
				}
			}
				
					[DefaultValue("")]
				[DisplayName("User")]
								[RefreshProperties(RefreshProperties.All)]
					 [Description("Specifies the user ID of the authenticating MongoDB user account.")]
			[MyBrowsable]
						[Category("Authentication")]
				 public string User
			{
				get {
					return PropertyManagerInternal.EM;
				}
				
				set {
					PropertyManagerInternal.EM = value;
					SetValue("User", value);
				}
			}
				
							[DisplayName("User Defined Views")]
								[RefreshProperties(RefreshProperties.All)]
					[DefaultValue("")]
					[Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
					[Category("")]
				 public string UserDefinedViews
			{
				get {
					return PropertyManagerInternal.Ej;
				}
				
				set {
					PropertyManagerInternal.Ej = value;
					SetValue("User Defined Views", value);
				}
			}
				
							[Description("Whether to tunnel the MongoDB connection over SSH. Use SSH.")]
							[RefreshProperties(RefreshProperties.All)]
						[DefaultValue(false)]
							[DisplayName("Use SSH")]
				[Category("SSH")] public bool UseSSH
			{
				get {
					return PropertyManagerInternal.abu;
				}
				
				set {
					PropertyManagerInternal.abu = value;
					SetValue("Use SSH", value);
				}
			}
				
						[Description("This field sets whether SSL is enabled.")]
						[DefaultValue(false)]
								[RefreshProperties(RefreshProperties.All)]
						[DisplayName("Use SSL")]
					[Category("Authentication")]		 public bool UseSSL
			{
				get {
					return PropertyManagerInternal.abv;
				}
				
				set {
					PropertyManagerInternal.abv = value;
					SetValue("Use SSL", value);
				}
			}
				
									[Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
					[DisplayName("Verbosity")]
								[RefreshProperties(RefreshProperties.All)]
				[DefaultValue("1")]
					[Category("Logging")]
				 public string Verbosity
			{
				get {
					return PropertyManagerInternal.Eb;
				}
				
				set {
					PropertyManagerInternal.Eb = value;
					SetValue("Verbosity", value);
				}
			}
				
					[Category("Schema")]
								[RefreshProperties(RefreshProperties.All)]
					[DisplayName("Views")]
								[Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
						[DefaultValue("")]
				 public string Views
			{
				get {
					return PropertyManagerInternal.EX;
				}
				
				set {
					PropertyManagerInternal.EX = value;
					SetValue("Views", value);
				}
			}
				
							/// <summary>
							/// Both write-concern numbers, this one and WriteConcernTimeout, are
							/// strings with the text default "0", unlike Timeout, which is an int
							/// with the numeric default 60.
							/// </summary>
							[DisplayName("Write Concern")]
					[Category("")]
									[Description("Requests acknowledgment that the write operation has propagated to the specified number of mongod instances.")]
								[RefreshProperties(RefreshProperties.All)]
					[DefaultValue("0")] public string WriteConcern
			{
				get {
					return PropertyManagerInternal.Eu;
				}
				
				set {
					PropertyManagerInternal.Eu = value;
					SetValue("Write Concern", value);
				}
			}
				
									[DefaultValue(true)]
								[RefreshProperties(RefreshProperties.All)]
						[DisplayName("Write Concern Journaled")]
							[Description("Requires acknowledgment that the mongod instances, as specified in the WriteConcern property, have written to the on-disk journal.")]
					[Category("")]
				 public bool WriteConcernJournaled
			{
				get {
					return PropertyManagerInternal.acd;
				}
				
				set {
					PropertyManagerInternal.acd = value;
					SetValue("Write Concern Journaled", value);
				}
			}
				
									[RefreshProperties(RefreshProperties.All)]
					[DefaultValue("0")]
				[DisplayName("Write Concern Timeout")]
											[Description("This option specifies a time limit, in milliseconds, for the write concern.")]
					[Category("")]
				 public string WriteConcernTimeout
			{
				get {
					return PropertyManagerInternal.Ef;
				}
				
				set {
					PropertyManagerInternal.Ef = value;
					SetValue("Write Concern Timeout", value);
				}
			}
				
					[DisplayName("Write Scheme")]
					[Category("")]
								[RefreshProperties(RefreshProperties.All)]
					[DefaultValue("Metadata")]
								[TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]
									[Description("Sets whether the object type for inserted or updated objects is determined from the existing column metadata or the input value type.")]
														[CandidateValue("RawValue,Metadata")]  public string WriteScheme
			{
				get {
					return PropertyManagerInternal.EP;
				}
				
				set {
					PropertyManagerInternal.EP = value;
					SetValue("Write Scheme", value);
				}
			}
				 

        /// <summary>
        /// Both directions use the lenient lookups and turn a false result into an
        /// ArgumentException. Reading a hidden name that was never set returns null instead of
        /// throwing: this["Connect Timeout"] becomes "connecttimeout", is found in the hidden list,
        /// and yields null until a value is stored. A name that nothing matches throws.
        /// </summary>
        public override object this[string key]
        {
            get
            {                
                object ret = null;

                if (TryGetValue(key, out ret))
                {
                    return ret;
                } else
                {
                    throw InvalidKeyword(key);
                }

            }
            set
            {
                // Writes go through TrySetValue, not base[key]. A documented key reaches the
                // property manager, a hidden or _persist_ key reaches UndocumentedProperties, and
                // only a key matched by neither throws.
                if (!TrySetValue(key, value))
                {
                    throw InvalidKeyword(key);
                }
            }
        }

        /// <summary>
        /// The base dictionary is cleared too. The typed values are reset through the property
        /// manager and both lazy stores are dropped, so they are recreated empty on next use.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            // R is called on the current manager, or on a new one built with a null platform if
            // none exists yet. _validKeyWords and the hidden-name list are left untouched, so the
            // keyword list cached by Keys survives a Clear.
            PropertyManagerInternal.R();
            _undocumentedProperties = null;
            _userInputProperties = null;
        }


        public override ICollection Keys
        {
            get
            {
                // The list is built from p on the first read and wrapped read-only over a copied
                // array, so callers cannot change it. Replacing the property manager later through
                // ConnectionString does not rebuild it.
                if (_validKeyWords == null)
                {
                    List<string> keys = PropertyManagerInternal.p();
                    _validKeyWords = new ReadOnlyCollection<string>(keys.ToArray());
                    
                }
                return _validKeyWords;
            }
        }

        /// <summary>
        /// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
        /// Both removals must succeed; the property manager is asked only when the base dictionary
        /// held the key, because &amp;&amp; stops early.
        /// </summary>
        public override bool Remove(string key)
        {
            if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
            {
                return true;
            }
            string displayName = PropertyManagerInternal.I(regex.Replace(key, string.Empty).ToLowerInvariant());
            key = string.IsNullOrEmpty(displayName) ? key : displayName;
            if (base.Remove(key) && PropertyManagerInternal.k(key))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool ContainsKey(string keyword)
        {
            // The keyword is passed to C as given, without the whitespace stripping and
            // lowercasing that TryGetValue applies; when C declines, the base dictionary answers.
            // Values held only in UndocumentedProperties are not consulted here, because
            // TrySetValue does not put them into the base dictionary.
            if (PropertyManagerInternal.C(keyword))
            {
                return true;
            }
            else
            {
                return base.ContainsKey(keyword);
            }

        }

        /// <summary>
        /// Reads the EvdeFenApp value out of a raw connection string so the property manager can
        /// be built for that platform; returns "odbc" when the key is absent, has no value, or is
        /// not followed by a space or '='.
        /// </summary>
        private static string GetPlatform(string connString)
        {
            // This fallback is returned whenever no platform value can be read, and the
            // ConnectionString setter passes it to K.
            string itemValue = "odbc";
            // IndexOf(string) without a StringComparison is case-sensitive and culture-aware, and
            // it finds the first occurrence anywhere in the text. An all-lowercase spelling of the
            // key is therefore not found, while the same text inside another key's value can be
            // matched.
            int itemStart = connString.IndexOf("EvdeFenApp");
            int itemLen = "EvdeFenApp".Length;

            // The check on the character after the key rejects longer keys that merely start with
            // EvdeFenApp, and the length test keeps the index inside the string when the key ends
            // the text.
            if (itemStart > -1 && itemStart + itemLen < connString.Length && (connString[itemStart + itemLen] == ' ' || connString[itemStart + itemLen] == '='))
            {
                // The item runs to the next ';' or to the end of the string, so a value that
                // contains a ';' is cut there. For "EvdeFenApp=ado;User=x" the item is
                // "EvdeFenApp=ado" and the value is "ado".
                int itemEnd = connString.IndexOf(";", itemStart);
                string item = string.Empty;
                if (itemEnd > -1)
                {
                    item = connString.Substring(itemStart, itemEnd - itemStart);
                }
                else
                {
                    item = connString.Substring(itemStart);
                }
                // A form like "EvdeFenApp = ado" keeps the leading space in the value, because
                // nothing is trimmed here.
                int itemSepIdx = item.IndexOf("=");
                if (itemSepIdx > -1 && itemSepIdx + 1 < item.Length)
                {
                    itemValue = item.Substring(itemSepIdx + 1);
                }
            }
            return itemValue;
        }

        /// <summary>
        /// The exception is returned rather than thrown, so each caller writes throw
        /// InvalidKeyword(key) and the compiler sees that branch end. The keyword is passed as the
        /// single format argument of the message.
        /// </summary>
        private Exception InvalidKeyword(string keyword)
        {
            return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[]{
                keyword
            }));
        }

        private void SetValue(string key, object value)
        {
            // This writes base[key] directly instead of this[key]: going through this class's
            // indexer would send the value back into TrySetValue, which calls SetValue again.
            // Non-null values are converted with Convert.ToString, which uses the current culture;
            // a null value is passed on as null.
            base[key] = (value == null ? null : Convert.ToString(value));
            // This is the same normalization TryGetValue applies, so "SSH Client Cert" becomes
            // "sshclientcert". UserInputProperties uses that lookup form of the name, while the
            // base dictionary keeps the display form.
            string pn = regex.Replace(key, string.Empty).ToLowerInvariant();
            // UserInputProperties receives the original object, so a bool or an int keeps its type
            // there, while the base dictionary holds only its text.
            UserInputProperties.c(pn, value);
        }

        public override bool TryGetValue(string key, out object value)
        {
            // Every run of whitespace is removed and the rest lowercased, so "Auth Database",
            // "authDatabase" and "auth  database" all become "authdatabase".
            key = regex.Replace(key, string.Empty).ToLowerInvariant();
            value = null;

            // The property manager is asked first, so a name it knows never reaches the
            // hidden-name checks below, even if the same name is also in the hidden list.
            if (PropertyManagerInternal.S(key, out value))
            {
                return true;
            }
            else if (ProviderUndocumentedPropertyList.Contains(key))
            {
                // A listed hidden name always reports success: an unset one yields null rather
                // than false, so the indexer returns null for it instead of throwing.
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
            else if (key.StartsWith("_persist_"))
            {
                // Any key beginning with _persist_ is accepted the same way, whether or not it was
                // stored. The test runs on the lowercased key, so "_Persist_A" matches as
                // "_persist_a".
                value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
                return true;
            }
            else
            {
                // Only a key that matches none of the three sources gives false, which the indexer
                // turns into an ArgumentException.
                return false;
            }
        }

        /// <summary>
        /// Entries are added only by TrySetValue, which normalizes the key first, so lookups must
        /// use the whitespace-free lowercase form. Remove, TryGetValue and the ConnectionString
        /// getter all use that form.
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
        /// Within this class, only SetValue writes to this store, through c.
        /// </summary>
        internal DocumentBuilder UserInputProperties
        {
            get
            {
                if (_userInputProperties == null)
                {
                    _userInputProperties = new DocumentBuilder();
                }
                return _userInputProperties;
            }
        }

        /// <summary>
        /// Lookups use List.Contains, an ordinal, case-sensitive linear scan, so every caller
        /// lowercases the key and strips its whitespace before asking.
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
        /// Returns a new list on each call. Every entry is already lowercase and free of spaces, so
        /// it matches keys after the regex and ToLowerInvariant step. Dots survive that step, so
        /// "Serialization.Format" normalizes to the listed "serialization.format".
        /// </summary>
        private static List<string> GetDefaultUndocumentedPropertyList()
        {
            return new List<string>(new string[]{
                "allowdiskuse",
                "allownormalizebitasbool",
                "allowreadonlycolumnsinupdate",
                "appendzerosuffixtodecimal",
                "attrnamedelimiter",
                "authmechanism",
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
                "cmklocation",
                "columnsizedetect",
                "connecttimeout",
                "contentbidiformatstr",
                "continueonerror",
                "convertdatetimetogmt",
                "createtableoninsert",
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
                "generateid",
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
                "legacyguidrepresentation",
                "logprefix",
                "maxbinarysize",
                "maxkeycolumnsize",
                "maxprecision",
                "maxthreads",
                "metadatabidiformatstr",
                "metadatasources",
                "minimumdatetime",
                "multiupdate",
                "oauthencryptkey",
                "objectidformat",
                "odadriverclass",
                "odajndiname",
                "odapassword",
                "odapropertyconfigid",
                "odaurl",
                "odauser", 
                "oemkey",
                "periodsseparator",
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
                "selectmethod",
                "serialization.format",
                "setbigstringtryclob",
                "singleremove",
                "sqldbmsname",
                "sqlengine",
                "sslcert",
                "strictmode",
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
                "upsert",
                "url", 
                "usecacheinaccesslinkedmode", 
                "usecolumnlabelascolumnname", 
                "usecount", 
                "useinternalsecurityapi", 
                "useplatformsslvalidator",
                "username",
                "userviewsschemaname", 
                "validatestoredprocedureparameters", 
                "webservertimeout"});
        }

        private bool TrySetValue(string key, object value)
        {
            // The key gets the same whitespace removal and lowercasing as in TryGetValue, so
            // stored hidden values and later lookups agree on the name.
            key = regex.Replace(key, string.Empty).ToLowerInvariant();
            // When k accepts the key and value, the result depends on I: a non-empty name is
            // passed to SetValue and gives true, while an empty one gives false and the indexer
            // throws.
            if (PropertyManagerInternal.k(key, value))
            {
                string tmp = PropertyManagerInternal.I(key);
                if (string.IsNullOrEmpty(tmp) == false)
                {
                    SetValue(tmp, value);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
            {
                // Convert.ToString turns null into an empty string, so a hidden value set to null
                // is kept as "" rather than removed, and the ConnectionString getter still writes
                // that key out.
                if (UndocumentedProperties.ContainsKey(key))
                {
                    // Replacing the value keeps one entry per normalized name, so "Connect
                    // Timeout" and "connecttimeout" overwrite each other.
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
                // Nothing is stored for an unmatched name, neither in the property manager, the
                // base dictionary nor UndocumentedProperties.
                return false;
            }
        }

        /// <summary>
        /// Every instance shares this pattern and applies it to every key. "\s+" matches runs of
        /// whitespace, and replacing them with the empty string removes all spaces, tabs and line
        /// breaks, not only those at the ends.
        /// </summary>
        static Regex regex = new System.Text.RegularExpressions.Regex("\\s+");

    }
}
