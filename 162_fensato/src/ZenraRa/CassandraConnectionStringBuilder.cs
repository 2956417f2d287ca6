/*
 * Builds and reads connection strings for a Cassandra provider and exposes each setting as a typed
 * property for designers and property grids. Each typed setting keeps its value on a property
 * manager and, through SetValue, copies it into the base dictionary under its display name and
 * into a user-input store. Keyword access through the indexer, TryGetValue and Remove first strips
 * whitespace from the key and lowercases it. It then asks the manager, and falls back to a
 * separate string store that serves a fixed list of hidden keys and any key starting with
 * "_persist_". Assigning ConnectionString first replaces the manager with one obtained for the
 * platform named in the string, then hands a recomposed copy of the text to the base class.
 * Reading it writes the known keywords first, then the hidden ones.
 */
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
using System.Management;
using System.Text.RegularExpressions;

namespace ZenraRa {
  /// <summary>
  /// The DefaultProperty attribute makes AuthScheme the property a property grid selects first.
  /// Both constructors go through this class's ConnectionString setter. The parameterless one
  /// passes an empty string, which leaves the manager to be created lazily with no platform.
  /// </summary>
  [TypeConverterAttribute(typeof(CassandraConnectionStringBuilderPropertySorter))]
  [DefaultPropertyAttribute("AuthScheme")]
  public class CassandraConnectionStringBuilder : DbConnectionStringBuilder {

    //
    // Sets all connection properties to their defaults.
    //
    public CassandraConnectionStringBuilder() : this("") {}
    //
    // Sets the connection properties based on the input connection string.
    //
    public CassandraConnectionStringBuilder(string connString) {
      // This binds to the ConnectionString declared below, which hides the base one, not to the
      // base setter. An empty string takes that setter's early return, so no manager is created at
      // construction time.
      ConnectionString = connString;
    }

    /// <summary>
    /// Set lazily by PropertyManagerInternal with a null platform, or replaced each time a
    /// non-empty connection string is assigned. Every typed property reads and writes through the
    /// current instance, so values set before a new connection string is assigned stay on the old
    /// manager.
    /// </summary>
    rcp240Y.PropertyManager _platPropertyManager;
    /// <summary>
    /// Holds values for hidden and "_persist_" keys under their normalized spelling, which is
    /// lowercase with no whitespace. The dictionary uses the default case-sensitive comparer, so
    /// every caller must normalize a key before looking it up here.
    /// </summary>
    Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Receives each value written through SetValue, keyed by its normalized name. Clear sets this
    /// field to null, and the lazy getter further down creates a new store on the next write.
    /// </summary>
    rcp240Y.Cba _userInputProperties;

    /// <summary>
    /// Hidden from property grids. Every reader, the Clear override included, goes through this
    /// getter. A manager therefore exists even before any connection string has been assigned, and
    /// the typed properties never read the raw field.
    /// </summary>
    [Browsable(false)]
    internal rcp240Y.PropertyManager PropertyManagerInternal {
      get
      {
        if (_platPropertyManager == null) {
          _platPropertyManager = rcp240Y.PropertyManager.g(null);
        }
        return _platPropertyManager;
      }
    }
    /// <summary>
    /// Declared without override, so this property hides the base ConnectionString. Code that holds
    /// the builder as a DbConnectionStringBuilder calls the base getter and setter and skips the
    /// composition and platform handling done here.
    /// </summary>
    public string ConnectionString
    {
      get
      {
        XmlDataProvider.ConnectionStringComposer connStringBuilder = new XmlDataProvider.ConnectionStringComposer();
        // Keys comes from the cached keyword list. Each keyword is lowercased, and it is written
        // out only when the base builder says it should be serialized and the lookup succeeds.
        // Values are formatted with the invariant culture, so true becomes "True" and a tolerance
        // of 600 becomes "600". A null value is passed on as null rather than as an empty string.
        foreach(string userKey in Keys)
        {
          string key = userKey.ToLowerInvariant();
          if (ShouldSerialize(key) && TryGetValue(key, out object value))
            connStringBuilder.Append(key, (this[key] == null ? null : Convert.ToString(this[key], CultureInfo.InvariantCulture)));
        }

        // Hidden keys are appended after the documented ones, in the list's order, and only when a
        // value has been stored for them. Keys starting with "_persist_" are not on that list, so
        // they never appear in the composed string, even when they hold a value.
        foreach (var keyName in ProviderUndocumentedPropertyList)
        {
          var key = keyName.ToLowerInvariant();
          if (UndocumentedProperties.ContainsKey(key))
            connStringBuilder.Append(key, UndocumentedProperties[key]);
        }
        return connStringBuilder.GetConnectionString();
      }
      set {
        // A null or empty string goes straight to the base class and returns early. The current
        // manager, and the platform it was obtained for, stay as they were.
        if (string.IsNullOrEmpty(value)) {
          base.ConnectionString = value;
          return;
        }

        // The manager is swapped before any parsing starts. Everything that runs while the new
        // text is applied therefore reads the manager obtained for the platform that GetPlatform
        // extracts from this same string.
        _platPropertyManager = rcp240Y.PropertyManager.g(GetPlatform(value));

        XmlDataProvider.ConnectionStringReader connectionStringBuilder = new XmlDataProvider.ConnectionStringReader(value);
        XmlDataProvider.ConnectionStringComposer toUpd = new XmlDataProvider.ConnectionStringComposer();

        // Pairs are copied one at a time until the reader returns null. It is the recomposed text,
        // not the raw input, that the base setter parses. Any normalization the reader and
        // composer apply is therefore already in place when the base class stores the pairs.
        while (true) {
          XmlDataProvider.ConnectionStringPair nextKeyValuePair = connectionStringBuilder.GetNextPair();
          if (nextKeyValuePair == null)
            break;
          toUpd.Append(nextKeyValuePair.Left, nextKeyValuePair.Right);
        }
        base.ConnectionString = toUpd.GetConnectionString();
      }
    }

					/// <summary>
					/// Like every typed property that follows, the getter reads straight from the
					/// manager, and the setter writes the manager first and then calls SetValue
					/// with the display name. For this property that key is "Aggregations
					/// Supported" in the base dictionary and "aggregationssupported" in
					/// UserInputProperties. DefaultValue only tells designers what counts as
					/// unchanged; the starting value is whatever the manager holds.
					/// RefreshProperties.All makes a property grid re-read every property after
					/// this one changes.
					/// </summary>
					[CategoryAttribute("")]
				[DefaultValueAttribute(true)]
				[DescriptionAttribute(@"Whether or not to support aggregations in the Cassandra server. Note that in queries to the provider, you must use single quotes to define strings.")]
				[DisplayNameAttribute("Aggregations Supported")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool AggregationsSupported
				{
				  get { return PropertyManagerInternal.aao; }
				  set { PropertyManagerInternal.aao = value;SetValue("Aggregations Supported", value); }
				}

								[DescriptionAttribute(@"When true, slow-performing queries are processed on the server.")]
				[CategoryAttribute("")]
				[DefaultValueAttribute(false)]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				[DisplayNameAttribute("Allow Filtering")]
				public bool AllowFiltering
				{
				  get { return PropertyManagerInternal.a; }
				  set { PropertyManagerInternal.a = value;SetValue("Allow Filtering", value); }
				}

								/// <summary>
								/// CandidateValue and the property-level converter only give
								/// designers a list of choices. The setter does not check the value
								/// against that list, so any string, including one outside
								/// "Basic,DSE,Kerberos,LDAP", is passed to the manager and into the
								/// base dictionary unchanged.
								/// </summary>
								[DefaultValueAttribute("Basic")]
				[CandidateValueAttribute("Basic,DSE,Kerberos,LDAP")]
				[CategoryAttribute("Authentication")]
				[DisplayNameAttribute("Auth Scheme")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				[TypeConverterAttribute(typeof(CassandraConnectionStringBuilderConverter))]
				[DescriptionAttribute(@"The scheme used for authentication. Accepted entries are Basic, DSE, Kerberos, and LDAP.")]
				public string AuthScheme
				{
				  get { return PropertyManagerInternal.O; }
				  set { PropertyManagerInternal.O = value;SetValue("Auth Scheme", value); }
				}

								[CategoryAttribute("Caching")]
				[DefaultValueAttribute(false)]
				[DescriptionAttribute(@"Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
				[DisplayNameAttribute("Auto Cache")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool AutoCache
				{
				  get { return PropertyManagerInternal.C; }
				  set { PropertyManagerInternal.C = value;SetValue("Auto Cache", value); }
				}

								/// <summary>
								/// Stored as int. In the composed connection string it is written
								/// with the invariant culture, so a batch size of 500 appears as
								/// "500" whatever the current culture is.
								/// </summary>
								[CategoryAttribute("")]
				[DefaultValueAttribute(0)]
				[DescriptionAttribute(@"Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
				[DisplayNameAttribute("Batch Size")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public int BatchSize
				{
				  get { return PropertyManagerInternal.t; }
				  set { PropertyManagerInternal.t = value;SetValue("Batch Size", value); }
				}

								[CategoryAttribute("Schema")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
				[DisplayNameAttribute("Browsable Schemas")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string BrowsableSchemas
				{
				  get { return PropertyManagerInternal.X; }
				  set { PropertyManagerInternal.X = value;SetValue("Browsable Schemas", value); }
				}

								[CategoryAttribute("Caching")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The connection string for the specified cache database.")]
				[DisplayNameAttribute("Cache Connection")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string CacheConnection
				{
				  get { return PropertyManagerInternal.aap; }
				  set { PropertyManagerInternal.aap = value;SetValue("Cache Connection", value); }
				}

								[CategoryAttribute("Caching")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
				[DisplayNameAttribute("Cache Driver")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string CacheDriver
				{
				  get { return PropertyManagerInternal.aaq; }
				  set { PropertyManagerInternal.aaq = value;SetValue("Cache Driver", value); }
				}

								/// <summary>
								/// The default keeps %APPDATA% as literal text. Nothing in this
								/// class expands environment variables, so the string passes
								/// through the builder and into the connection string exactly as
								/// written.
								/// </summary>
								[CategoryAttribute("Caching")]
				[DefaultValueAttribute(@"%APPDATA%\CData\Cassandra Data Provider")]
				[DescriptionAttribute(@"Specifies the path to the cache when caching to a file.")]
				[DisplayNameAttribute("Cache Location")]
				[EditorAttribute(typeof(FolderSelector), typeof(UITypeEditor))]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string CacheLocation
				{
				  get { return PropertyManagerInternal.A; }
				  set { PropertyManagerInternal.A = value;SetValue("Cache Location", value); }
				}

								[CategoryAttribute("Caching")]
				[DefaultValueAttribute(false)]
				[DescriptionAttribute(@"Determines whether the provider caches table metadata to a file-based cache database.")]
				[DisplayNameAttribute("Cache Metadata")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool CacheMetadata
				{
				  get { return PropertyManagerInternal.aar; }
				  set { PropertyManagerInternal.aar = value;SetValue("Cache Metadata", value); }
				}

								[CategoryAttribute("Caching")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
				[DisplayNameAttribute("Cache Provider")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string CacheProvider
				{
				  get { return PropertyManagerInternal.aas; }
				  set { PropertyManagerInternal.aas = value;SetValue("Cache Provider", value); }
				}

								/// <summary>
								/// The value is in seconds, so the default of 600 is ten minutes.
								/// Because it is an int, the base dictionary holds it as text
								/// produced by Convert.ToString with the current culture.
								/// </summary>
								[CategoryAttribute("Caching")]
				[DefaultValueAttribute(600)]
				[DescriptionAttribute(@"The tolerance, in seconds, for stale data in the specified cache database.")]
				[DisplayNameAttribute("Cache Tolerance")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public int CacheTolerance
				{
				  get { return PropertyManagerInternal.aat; }
				  set { PropertyManagerInternal.aat = value;SetValue("Cache Tolerance", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(true)]
				[DescriptionAttribute(@"Enable case sensitivity to the CQL sending to the server, if set to True, the identifiers in the CQL will be enclosed in double quotation marks.")]
				[DisplayNameAttribute("Case Sensitivity")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool CaseSensitivity
				{
				  get { return PropertyManagerInternal.T; }
				  set { PropertyManagerInternal.T = value;SetValue("Case Sensitivity", value); }
				}

								/// <summary>
								/// Like the other properties that carry candidate lists, the value
								/// is stored as typed. The casing of "ONE" versus "one" is kept
								/// exactly, because no normalization is applied to values, only to
								/// keys.
								/// </summary>
								[CategoryAttribute("")]
				[DefaultValueAttribute("ONE")]
				[DescriptionAttribute(@"The consistency level determines how many of the replicas of the data you are interacting with need to respond for the query to be considered a success.")]
				[DisplayNameAttribute("Consistency Level")]
				[CandidateValueAttribute("ONE,TWO,THREE,QUORUM,ALL,LOCAL_QUORUM,EACH_QUORUM,SERIAL,LOCAL_SERIAL,LOCAL_ONE,ANY")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				[TypeConverterAttribute(typeof(CassandraConnectionStringBuilderConverter))]
				public string ConsistencyLevel
				{
				  get { return PropertyManagerInternal.K; }
				  set { PropertyManagerInternal.K = value;SetValue("Consistency Level", value); }
				}

								[CategoryAttribute("Authentication")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The name of the Cassandra keyspace.")]
				[DisplayNameAttribute("Database")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string Database
				{
				  get { return PropertyManagerInternal.aau; }
				  set { PropertyManagerInternal.aau = value;SetValue("Database", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"This property is used for the Oracle Database Gateway for ODBC.")]
				[DisplayNameAttribute("Default Domain")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string DefaultDomain
				{
				  get { return PropertyManagerInternal.aav; }
				  set { PropertyManagerInternal.aav = value;SetValue("Default Domain", value); }
				}

								[CategoryAttribute("Authentication")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The default LDAP user used to connect to and communicate with the server, it must be set if the LDAP server do not allow anonymous bind.")]
				[DisplayNameAttribute("Default LDAP User")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string DefaultLDAPUser
				{
				  get { return PropertyManagerInternal.U; }
				  set { PropertyManagerInternal.U = value;SetValue("Default LDAP User", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(false)]
				[DescriptionAttribute(@"Whether to detect the foreign keys in ODBC.")]
				[DisplayNameAttribute("Enable Foreign Key Detection")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool EnableForeignKeyDetection
				{
				  get { return PropertyManagerInternal.aaw; }
				  set { PropertyManagerInternal.aaw = value;SetValue("Enable Foreign Key Detection", value); }
				}

								/// <summary>
								/// PasswordPropertyText makes property grids show the value masked.
								/// The setter still routes it through SetValue like any other
								/// string, so the base dictionary and UserInputProperties receive
								/// the same text.
								/// </summary>
								[CategoryAttribute("Firewall")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Specifies the password of the user account authenticating to a proxy-based firewall.")]
				[DisplayNameAttribute("Firewall Password")]
				[PasswordPropertyText(true)]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string FirewallPassword
				{
				  get { return PropertyManagerInternal.Y; }
				  set { PropertyManagerInternal.Y = value;SetValue("Firewall Password", value); }
				}

								/// <summary>
								/// Stored as int, whereas Port, LDAPPort and SSHPort are strings
								/// with numeric defaults. A firewall port of 1080 and a Port of
								/// "1080" therefore come out as the same digits in the composed
								/// string, but only the int form is checked by the compiler.
								/// </summary>
								[CategoryAttribute("Firewall")]
				[DefaultValueAttribute(0)]
				[DescriptionAttribute(@"Specifies the TCP port to be used for a proxy-based firewall.")]
				[DisplayNameAttribute("Firewall Port")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public int FirewallPort
				{
				  get { return PropertyManagerInternal.j; }
				  set { PropertyManagerInternal.j = value;SetValue("Firewall Port", value); }
				}

								[CategoryAttribute("Firewall")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
				[DisplayNameAttribute("Firewall Server")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string FirewallServer
				{
				  get { return PropertyManagerInternal.S; }
				  set { PropertyManagerInternal.S = value;SetValue("Firewall Server", value); }
				}

								/// <summary>
								/// The setter does not check candidate values. "none" in lowercase
								/// is stored as given, and it differs from the default "NONE" for
								/// designers that compare against DefaultValue.
								/// </summary>
								[CandidateValueAttribute("NONE,TUNNEL,SOCKS4,SOCKS5")]
				[CategoryAttribute("Firewall")]
				[DefaultValueAttribute("NONE")]
				[DescriptionAttribute(@"Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
				[DisplayNameAttribute("Firewall Type")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				[TypeConverterAttribute(typeof(CassandraConnectionStringBuilderConverter))]
				public string FirewallType
				{
				  get { return PropertyManagerInternal.c; }
				  set { PropertyManagerInternal.c = value;SetValue("Firewall Type", value); }
				}

								[CategoryAttribute("Firewall")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Identifies the user ID of the account authenticating to a proxy-based firewall.")]
				[DisplayNameAttribute("Firewall User")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string FirewallUser
				{
				  get { return PropertyManagerInternal.J; }
				  set { PropertyManagerInternal.J = value;SetValue("Firewall User", value); }
				}

								/// <summary>
								/// Typed as string even though the value is a count of elements.
								/// Text such as "5" is stored as given, and nothing here parses or
								/// range-checks it before it reaches the manager.
								/// </summary>
								[CategoryAttribute("")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"By default, nested arrays are returned as strings of JSON. The FlattenArrays property can be used to flatten the elements of nested arrays into columns of their own. Set FlattenArrays to the number of elements you want to return from nested arrays.")]
				[DisplayNameAttribute("Flatten Arrays")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string FlattenArrays
				{
				  get { return PropertyManagerInternal.f; }
				  set { PropertyManagerInternal.f = value;SetValue("Flatten Arrays", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(false)]
				[DescriptionAttribute(@"Set FlattenObjects to true to flatten object properties into columns of their own. Otherwise, objects nested in arrays are returned as strings of JSON.")]
				[DisplayNameAttribute("Flatten Objects")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool FlattenObjects
				{
				  get { return PropertyManagerInternal.aax; }
				  set { PropertyManagerInternal.aax = value;SetValue("Flatten Objects", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(false)]
				[DescriptionAttribute(@"Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
				[DisplayNameAttribute("Include Dual Table")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool IncludeDualTable
				{
				  get { return PropertyManagerInternal.n; }
				  set { PropertyManagerInternal.n = value;SetValue("Include Dual Table", value); }
				}

								[CategoryAttribute("Kerberos")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
				[DisplayNameAttribute("Kerberos KDC")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string KerberosKDC
				{
				  get { return PropertyManagerInternal.aay; }
				  set { PropertyManagerInternal.aay = value;SetValue("Kerberos KDC", value); }
				}

								[CategoryAttribute("Kerberos")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
				[DisplayNameAttribute("Kerberos Keytab File")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string KerberosKeytabFile
				{
				  get { return PropertyManagerInternal.G; }
				  set { PropertyManagerInternal.G = value;SetValue("Kerberos Keytab File", value); }
				}

								[CategoryAttribute("Kerberos")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The Kerberos Realm used to authenticate the user.")]
				[DisplayNameAttribute("Kerberos Realm")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string KerberosRealm
				{
				  get { return PropertyManagerInternal.E; }
				  set { PropertyManagerInternal.E = value;SetValue("Kerberos Realm", value); }
				}

								[CategoryAttribute("Kerberos")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The Kerberos KDC of the service.")]
				[DisplayNameAttribute("Kerberos Service KDC")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string KerberosServiceKDC
				{
				  get { return PropertyManagerInternal.aaz; }
				  set { PropertyManagerInternal.aaz = value;SetValue("Kerberos Service KDC", value); }
				}

								[CategoryAttribute("Kerberos")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The Kerberos realm of the service.")]
				[DisplayNameAttribute("Kerberos Service Realm")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string KerberosServiceRealm
				{
				  get { return PropertyManagerInternal.i; }
				  set { PropertyManagerInternal.i = value;SetValue("Kerberos Service Realm", value); }
				}

								[CategoryAttribute("Kerberos")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The service principal name (SPN) for the Kerberos Domain Controller.")]
				[DisplayNameAttribute("Kerberos SPN")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string KerberosSPN
				{
				  get { return PropertyManagerInternal.aba; }
				  set { PropertyManagerInternal.aba = value;SetValue("Kerberos SPN", value); }
				}

								[CategoryAttribute("Kerberos")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The full file path to an MIT Kerberos credential cache file.")]
				[DisplayNameAttribute("Kerberos Ticket Cache")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string KerberosTicketCache
				{
				  get { return PropertyManagerInternal.v; }
				  set { PropertyManagerInternal.v = value;SetValue("Kerberos Ticket Cache", value); }
				}

								[CategoryAttribute("Kerberos")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.")]
				[DisplayNameAttribute("Kerberos User")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string KerberosUser
				{
				  get { return PropertyManagerInternal.d; }
				  set { PropertyManagerInternal.d = value;SetValue("Kerberos User", value); }
				}

								[CategoryAttribute("Authentication")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The password of the default LDAP user. It must be set if the LDAP server do not allow anonymous bind.")]
				[DisplayNameAttribute("LDAP Password")]
				[PasswordPropertyText(true)]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string LDAPPassword
				{
				  get { return PropertyManagerInternal.abb; }
				  set { PropertyManagerInternal.abb = value;SetValue("LDAP Password", value); }
				}

								/// <summary>
								/// The port is kept as a string with the default "389". Any text,
								/// including non-numeric text, is accepted here and passed on
								/// unparsed.
								/// </summary>
								[CategoryAttribute("Authentication")]
				[DefaultValueAttribute("389")]
				[DescriptionAttribute(@"The port for the LDAP server.")]
				[DisplayNameAttribute("LDAP Port")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string LDAPPort
				{
				  get { return PropertyManagerInternal.M; }
				  set { PropertyManagerInternal.M = value;SetValue("LDAP Port", value); }
				}

								[CategoryAttribute("Authentication")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The host name or IP address of the LDAP server.")]
				[DisplayNameAttribute("LDAP Server")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string LDAPServer
				{
				  get { return PropertyManagerInternal.z; }
				  set { PropertyManagerInternal.z = value;SetValue("LDAP Server", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(255)]
				[DescriptionAttribute(@"The maximum length of a primary key column.")]
				[DisplayNameAttribute("Limit Key Size")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public int LimitKeySize
				{
				  get { return PropertyManagerInternal.q; }
				  set { PropertyManagerInternal.q = value;SetValue("Limit Key Size", value); }
				}

								/// <summary>
								/// The SetValue key is the single word "Location", so its
								/// normalized form "location" equals the display name lowercased.
								/// For a display name with spaces, such as "Log Modules", the
								/// normalized key becomes "logmodules".
								/// </summary>
								[CategoryAttribute("Schema")]
				[DefaultValueAttribute(@"%APPDATA%\CData\Cassandra Data Provider\Schema")]
				[DescriptionAttribute(@"Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
				[DisplayNameAttribute("Location")]
				[EditorAttribute(typeof(FolderSelector), typeof(UITypeEditor))]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string Location
				{
				  get { return PropertyManagerInternal.XO; }
				  set { PropertyManagerInternal.XO = value;SetValue("Location", value); }
				}

								[CategoryAttribute("Logging")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
				[DisplayNameAttribute("Logfile")]
				[EditorAttribute(typeof(FileSelector), typeof(UITypeEditor))]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string Logfile
				{
				  get { return PropertyManagerInternal.XX; }
				  set { PropertyManagerInternal.XX = value;SetValue("Logfile", value); }
				}

								[CategoryAttribute("Logging")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
				[DisplayNameAttribute("Log Modules")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string LogModules
				{
				  get { return PropertyManagerInternal.Xl; }
				  set { PropertyManagerInternal.Xl = value;SetValue("Log Modules", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(false)]
				[DescriptionAttribute(@"This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
				[DisplayNameAttribute("Map Bigint To Varchar")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool MapBigintToVarchar
				{
				  get { return PropertyManagerInternal.V; }
				  set { PropertyManagerInternal.V = value;SetValue("Map Bigint To Varchar", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(false)]
				[DescriptionAttribute(@"This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
				[DisplayNameAttribute("Map To Int")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool MapToInt
				{
				  get { return PropertyManagerInternal.abc; }
				  set { PropertyManagerInternal.abc = value;SetValue("Map To Int", value); }
				}

								/// <summary>
								/// The default is the string "-1", not an int. Designers compare
								/// the current value against that exact text.
								/// </summary>
								[CategoryAttribute("")]
				[DefaultValueAttribute("-1")]
				[DescriptionAttribute(@"This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
				[DisplayNameAttribute("Map To Long Varchar")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string MapToLongVarchar
				{
				  get { return PropertyManagerInternal.XB; }
				  set { PropertyManagerInternal.XB = value;SetValue("Map To Long Varchar", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(true)]
				[DescriptionAttribute(@"This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
				[DisplayNameAttribute("Map To WVarchar")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool MapToWVarchar
				{
				  get { return PropertyManagerInternal.abd; }
				  set { PropertyManagerInternal.abd = value;SetValue("Map To WVarchar", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(16000)]
				[DescriptionAttribute(@"The maximum column size.")]
				[DisplayNameAttribute("Maximum Column Size")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public int MaximumColumnSize
				{
				  get { return PropertyManagerInternal.abe; }
				  set { PropertyManagerInternal.abe = value;SetValue("Maximum Column Size", value); }
				}

								/// <summary>
								/// The default of -1 is an int and sits outside any positive count.
								/// What the manager does with it is not decided in this class.
								/// </summary>
								[CategoryAttribute("Logging")]
				[DefaultValueAttribute(-1)]
				[DescriptionAttribute(@"Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
				[DisplayNameAttribute("Max Log File Count")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public int MaxLogFileCount
				{
				  get { return PropertyManagerInternal.m; }
				  set { PropertyManagerInternal.m = value;SetValue("Max Log File Count", value); }
				}

								/// <summary>
								/// The size is stored as free text such as "100MB" and is not
								/// parsed here. Values like "10 MB" and "10MB" are kept exactly as
								/// typed, and differ only in their spacing.
								/// </summary>
								[CategoryAttribute("Logging")]
				[DefaultValueAttribute("100MB")]
				[DescriptionAttribute(@"Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
				[DisplayNameAttribute("Max Log File Size")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string MaxLogFileSize
				{
				  get { return PropertyManagerInternal.XA; }
				  set { PropertyManagerInternal.XA = value;SetValue("Max Log File Size", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(-1)]
				[DescriptionAttribute(@"Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
				[DisplayNameAttribute("Max Rows")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public int MaxRows
				{
				  get { return PropertyManagerInternal.abf; }
				  set { PropertyManagerInternal.abf = value;SetValue("Max Rows", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(false)]
				[DescriptionAttribute(@"Use unset instead of NULL in CQL query when performing INSERT operations.")]
				[DisplayNameAttribute("Null To Unset")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool NullToUnset
				{
				  get { return PropertyManagerInternal.abg; }
				  set { PropertyManagerInternal.abg = value;SetValue("Null To Unset", value); }
				}

								[CategoryAttribute("Caching")]
				[DefaultValueAttribute(false)]
				[DescriptionAttribute(@"Get the data from the specified cache database instead of live Cassandra data.")]
				[DisplayNameAttribute("Offline")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool Offline
				{
				  get { return PropertyManagerInternal.abh; }
				  set { PropertyManagerInternal.abh = value;SetValue("Offline", value); }
				}

								/// <summary>
								/// The whole semicolon-separated list is stored as one string value
								/// under "Other". Its inner pairs are not split into separate keys
								/// by this class, so they do not pass through TryGetValue or the
								/// hidden store.
								/// </summary>
								[CategoryAttribute("")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
				[DisplayNameAttribute("Other")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string Other
				{
				  get { return PropertyManagerInternal.Xr; }
				  set { PropertyManagerInternal.Xr = value;SetValue("Other", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(5000)]
				[DescriptionAttribute(@"Specifies the maximum number of results to return from Cassandra, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
				[DisplayNameAttribute("Pagesize")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public int Pagesize
				{
				  get { return PropertyManagerInternal.I; }
				  set { PropertyManagerInternal.I = value;SetValue("Pagesize", value); }
				}

								/// <summary>
								/// Carries both MyBrowsable and PasswordPropertyText. The second
								/// masks the value in property grids. The SetValue key "Password"
								/// normalizes to "password", which differs from the hidden-list
								/// entry "pwd", so the two keys are stored in different places.
								/// </summary>
								[CategoryAttribute("Authentication")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Specifies the password of the authenticating user account.")]
				[DisplayNameAttribute("Password")]
				[MyBrowsable]
				[PasswordPropertyText(true)]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string Password
				{
				  get { return PropertyManagerInternal.XK; }
				  set { PropertyManagerInternal.XK = value;SetValue("Password", value); }
				}

								/// <summary>
								/// The port is kept as a string with the default "9042". Nothing
								/// here checks it is numeric, and it reaches the connection string
								/// as written.
								/// </summary>
								[CategoryAttribute("Authentication")]
				[DefaultValueAttribute("9042")]
				[DescriptionAttribute(@"The port for the Cassandra database.")]
				[DisplayNameAttribute("Port")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string Port
				{
				  get { return PropertyManagerInternal.XH; }
				  set { PropertyManagerInternal.XH = value;SetValue("Port", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
				[DisplayNameAttribute("Pseudo Columns")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string PseudoColumns
				{
				  get { return PropertyManagerInternal.XQ; }
				  set { PropertyManagerInternal.XQ = value;SetValue("Pseudo Columns", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(false)]
				[DescriptionAttribute(@"This option passes the query to the Cassandra server as is.")]
				[DisplayNameAttribute("Query Passthrough")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool QueryPassthrough
				{
				  get { return PropertyManagerInternal.abi; }
				  set { PropertyManagerInternal.abi = value;SetValue("Query Passthrough", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(false)]
				[DescriptionAttribute(@"Toggles read-only access to Cassandra from the provider.")]
				[DisplayNameAttribute("Readonly")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool Readonly
				{
				  get { return PropertyManagerInternal.abj; }
				  set { PropertyManagerInternal.abj = value;SetValue("Readonly", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(100)]
				[DescriptionAttribute(@"The maximum number of rows to scan to look for the columns available in a table.")]
				[DisplayNameAttribute("Row Scan Depth")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public int RowScanDepth
				{
				  get { return PropertyManagerInternal.abk; }
				  set { PropertyManagerInternal.abk = value;SetValue("Row Scan Depth", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
				[DisplayNameAttribute("RTK")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string RTK
				{
				  get { return PropertyManagerInternal.XU; }
				  set { PropertyManagerInternal.XU = value;SetValue("RTK", value); }
				}

								[CategoryAttribute("Authentication")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The search base for your LDAPServer, used to look up users.")]
				[DisplayNameAttribute("Search Base")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string SearchBase
				{
				  get { return PropertyManagerInternal.XY; }
				  set { PropertyManagerInternal.XY = value;SetValue("Search Base", value); }
				}

								[CategoryAttribute("Authentication")]
				[DefaultValueAttribute("uid=")]
				[DescriptionAttribute(@"The search filter for looking up usernames in LDAP. The default setting is (uid=), When using Active Directory set the filter to (sAMAccountName=).")]
				[DisplayNameAttribute("Search Filter")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string SearchFilter
				{
				  get { return PropertyManagerInternal.XS; }
				  set { PropertyManagerInternal.XS = value;SetValue("Search Filter", value); }
				}

								[CategoryAttribute("Authentication")]
				[DefaultValueAttribute("localhost")]
				[DescriptionAttribute(@"The host name or IP address of the server hosting the Cassandra database.")]
				[DisplayNameAttribute("Server")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string Server
				{
				  get { return PropertyManagerInternal.Xc; }
				  set { PropertyManagerInternal.Xc = value;SetValue("Server", value); }
				}

								/// <summary>
								/// The candidate list uses mixed case, "Public_Key" for example.
								/// Because values are never normalized, a grid that compares the
								/// chosen text against the list sees "public_key" as different.
								/// </summary>
								[CandidateValueAttribute("None,Password,Public_Key")]
				[CategoryAttribute("SSH")]
				[DefaultValueAttribute("Password")]
				[DescriptionAttribute(@"The authentication method used when establishing an SSH Tunnel to the service.")]
				[DisplayNameAttribute("SSH Auth Mode")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				[TypeConverterAttribute(typeof(CassandraConnectionStringBuilderConverter))]
				public string SSHAuthMode
				{
				  get { return PropertyManagerInternal.XJ; }
				  set { PropertyManagerInternal.XJ = value;SetValue("SSH Auth Mode", value); }
				}

								/// <summary>
								/// MultilineStringEditor gives property grids a multi-line text
								/// box, so pasted certificate text with line breaks can be entered.
								/// The text is stored as one string value.
								/// </summary>
								[CategoryAttribute("SSH")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"A certificate to be used for authenticating the SSHUser.")]
				[DisplayNameAttribute("SSH Client Cert")]
				[EditorAttribute(typeof(MultilineStringEditor), typeof(UITypeEditor))]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string SSHClientCert
				{
				  get { return PropertyManagerInternal.Xf; }
				  set { PropertyManagerInternal.Xf = value;SetValue("SSH Client Cert", value); }
				}

								[CategoryAttribute("SSH")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The password of the SSHClientCert key if it has one.")]
				[DisplayNameAttribute("SSH Client Cert Password")]
				[PasswordPropertyText(true)]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string SSHClientCertPassword
				{
				  get { return PropertyManagerInternal.Xn; }
				  set { PropertyManagerInternal.Xn = value;SetValue("SSH Client Cert Password", value); }
				}

								[CategoryAttribute("SSH")]
				[DefaultValueAttribute("*")]
				[DescriptionAttribute(@"The subject of the SSH client certificate.")]
				[DisplayNameAttribute("SSH Client Cert Subject")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string SSHClientCertSubject
				{
				  get { return PropertyManagerInternal.XG; }
				  set { PropertyManagerInternal.XG = value;SetValue("SSH Client Cert Subject", value); }
				}

								/// <summary>
								/// The default "PEMKEY_FILE" is one of the listed candidates. The
								/// setter stores any other text just as readily.
								/// </summary>
								[CandidateValueAttribute("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB")]
				[CategoryAttribute("SSH")]
				[DefaultValueAttribute("PEMKEY_FILE")]
				[DescriptionAttribute(@"The type of SSHClientCert private key.")]
				[DisplayNameAttribute("SSH Client Cert Type")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				[TypeConverterAttribute(typeof(CassandraConnectionStringBuilderConverter))]
				public string SSHClientCertType
				{
				  get { return PropertyManagerInternal.XE; }
				  set { PropertyManagerInternal.XE = value;SetValue("SSH Client Cert Type", value); }
				}

								[CategoryAttribute("SSH")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The SSH password.")]
				[DisplayNameAttribute("SSH Password")]
				[PasswordPropertyText(true)]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string SSHPassword
				{
				  get { return PropertyManagerInternal.Xw; }
				  set { PropertyManagerInternal.Xw = value;SetValue("SSH Password", value); }
				}

								[CategoryAttribute("SSH")]
				[DefaultValueAttribute("22")]
				[DescriptionAttribute(@"The SSH port.")]
				[DisplayNameAttribute("SSH Port")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string SSHPort
				{
				  get { return PropertyManagerInternal.Xi; }
				  set { PropertyManagerInternal.Xi = value;SetValue("SSH Port", value); }
				}

								[CategoryAttribute("SSH")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The SSH server.")]
				[DisplayNameAttribute("SSH Server")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string SSHServer
				{
				  get { return PropertyManagerInternal.Xp; }
				  set { PropertyManagerInternal.Xp = value;SetValue("SSH Server", value); }
				}

								[CategoryAttribute("SSH")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The SSH server fingerprint.")]
				[DisplayNameAttribute("SSH Server Fingerprint")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string SSHServerFingerprint
				{
				  get { return PropertyManagerInternal.Xv; }
				  set { PropertyManagerInternal.Xv = value;SetValue("SSH Server Fingerprint", value); }
				}

								[CategoryAttribute("SSH")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"The SSH user.")]
				[DisplayNameAttribute("SSH User")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string SSHUser
				{
				  get { return PropertyManagerInternal.Xd; }
				  set { PropertyManagerInternal.Xd = value;SetValue("SSH User", value); }
				}

								[CategoryAttribute("SSL")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.")]
				[DisplayNameAttribute("SSL Client Cert")]
				[EditorAttribute(typeof(MultilineStringEditor), typeof(UITypeEditor))]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string SSLClientCert
				{
				  get { return PropertyManagerInternal.XT; }
				  set { PropertyManagerInternal.XT = value;SetValue("SSL Client Cert", value); }
				}

								[CategoryAttribute("SSL")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.")]
				[DisplayNameAttribute("SSL Client Cert Password")]
				[PasswordPropertyText(true)]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string SSLClientCertPassword
				{
				  get { return PropertyManagerInternal.XM; }
				  set { PropertyManagerInternal.XM = value;SetValue("SSL Client Cert Password", value); }
				}

								[CategoryAttribute("SSL")]
				[DefaultValueAttribute("*")]
				[DescriptionAttribute(@"Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.")]
				[DisplayNameAttribute("SSL Client Cert Subject")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string SSLClientCertSubject
				{
				  get { return PropertyManagerInternal.Xz; }
				  set { PropertyManagerInternal.Xz = value;SetValue("SSL Client Cert Subject", value); }
				}

								/// <summary>
								/// The list shares names with SSHClientCertType's list but is
								/// attached to a separate property and a separate manager member,
								/// so changing one never affects the other.
								/// </summary>
								[CandidateValueAttribute("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
				[CategoryAttribute("SSL")]
				[DefaultValueAttribute("USER")]
				[DescriptionAttribute(@"Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.")]
				[DisplayNameAttribute("SSL Client Cert Type")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				[TypeConverterAttribute(typeof(CassandraConnectionStringBuilderConverter))]
				public string SSLClientCertType
				{
				  get { return PropertyManagerInternal.lO; }
				  set { PropertyManagerInternal.lO = value;SetValue("SSL Client Cert Type", value); }
				}

								[CategoryAttribute("SSL")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
				[DisplayNameAttribute("SSL Server Cert")]
				[EditorAttribute(typeof(MultilineStringEditor), typeof(UITypeEditor))]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string SSLServerCert
				{
				  get { return PropertyManagerInternal.lX; }
				  set { PropertyManagerInternal.lX = value;SetValue("SSL Server Cert", value); }
				}

								[CategoryAttribute("Schema")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
				[DisplayNameAttribute("Tables")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string Tables
				{
				  get { return PropertyManagerInternal.ll; }
				  set { PropertyManagerInternal.ll = value;SetValue("Tables", value); }
				}

								/// <summary>
								/// Stored as int seconds, so the default of 60 is one minute. The
								/// value is handed to the manager unchecked, so negative numbers
								/// are stored as well.
								/// </summary>
								[CategoryAttribute("")]
				[DefaultValueAttribute(60)]
				[DescriptionAttribute(@"Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
				[DisplayNameAttribute("Timeout")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public int Timeout
				{
				  get { return PropertyManagerInternal.abl; }
				  set { PropertyManagerInternal.abl = value;SetValue("Timeout", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(false)]
				[DescriptionAttribute(@"This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
				[DisplayNameAttribute("Upper Case Identifiers")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool UpperCaseIdentifiers
				{
				  get { return PropertyManagerInternal.L; }
				  set { PropertyManagerInternal.L = value;SetValue("Upper Case Identifiers", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(true)]
				[DescriptionAttribute(@"Whether to submit and return the JSON encoding for CQL data types.")]
				[DisplayNameAttribute("Use Json Format")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool UseJsonFormat
				{
				  get { return PropertyManagerInternal.y; }
				  set { PropertyManagerInternal.y = value;SetValue("Use Json Format", value); }
				}

								/// <summary>
								/// Its SetValue key "User" normalizes to "user". The hidden list's
								/// "uid" and "username" are different keys, so a connection string
								/// using those spellings goes to the hidden store rather than to
								/// this property.
								/// </summary>
								[CategoryAttribute("Authentication")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Specifies the user ID of the authenticating Cassandra user account.")]
				[DisplayNameAttribute("User")]
				[MyBrowsable]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string User
				{
				  get { return PropertyManagerInternal.lB; }
				  set { PropertyManagerInternal.lB = value;SetValue("User", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
				[DisplayNameAttribute("User Defined Views")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string UserDefinedViews
				{
				  get { return PropertyManagerInternal.lA; }
				  set { PropertyManagerInternal.lA = value;SetValue("User Defined Views", value); }
				}

								[CategoryAttribute("SSH")]
				[DefaultValueAttribute(false)]
				[DescriptionAttribute(@"Whether to tunnel the Cassandra connection over SSH. Use SSH.")]
				[DisplayNameAttribute("Use SSH")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool UseSSH
				{
				  get { return PropertyManagerInternal.abm; }
				  set { PropertyManagerInternal.abm = value;SetValue("Use SSH", value); }
				}

								[CategoryAttribute("Authentication")]
				[DefaultValueAttribute(false)]
				[DescriptionAttribute(@"This field sets whether SSL is enabled.")]
				[DisplayNameAttribute("Use SSL")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool UseSSL
				{
				  get { return PropertyManagerInternal.abn; }
				  set { PropertyManagerInternal.abn = value;SetValue("Use SSL", value); }
				}

								[CategoryAttribute("")]
				[DefaultValueAttribute(true)]
				[DescriptionAttribute(@"Map Cassandra VARINT to String value.")]
				[DisplayNameAttribute("Varint To String")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public bool VarintToString
				{
				  get { return PropertyManagerInternal.u; }
				  set { PropertyManagerInternal.u = value;SetValue("Varint To String", value); }
				}

								/// <summary>
								/// The level is kept as the string "1", not an int. Text outside
								/// the described range of 1 to 5 is still stored without complaint.
								/// </summary>
								[CategoryAttribute("Logging")]
				[DefaultValueAttribute("1")]
				[DescriptionAttribute(@"Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
				[DisplayNameAttribute("Verbosity")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string Verbosity
				{
				  get { return PropertyManagerInternal.lr; }
				  set { PropertyManagerInternal.lr = value;SetValue("Verbosity", value); }
				}

								[CategoryAttribute("Schema")]
				[DefaultValueAttribute("")]
				[DescriptionAttribute(@"Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
				[DisplayNameAttribute("Views")]
				[RefreshPropertiesAttribute(RefreshProperties.All)]
				public string Views
				{
				  get { return PropertyManagerInternal.lK; }
				  set { PropertyManagerInternal.lK = value;SetValue("Views", value); }
				}



    /// <summary>
    /// Matches any run of whitespace. Every key normalization in this class replaces those runs
    /// with nothing and then lowercases, so "SSH  Client Cert" becomes "sshclientcert". A single
    /// shared instance is used by all builders, which works because Regex instances can be used
    /// from several threads at once.
    /// </summary>
    static Regex regex = new Regex("\\s+");

    public override Object this[
      string keyword] {
      // Unlike TryGetValue, a failed lookup here throws. A hidden key that was never set does not
      // count as a failure and returns null. For example, this["Fetch Size"] normalizes to
      // "fetchsize", which is on the hidden list, so it yields null until a value is stored.
      get {
        Object value = null;
        if (TryGetValue(keyword, out value))
        {
          return value;
        }
        else
        {
          throw InvalidKeyword(keyword);
        }
      }
      // TrySetValue decides whether the key is accepted. A false result, whether from an unknown
      // key or from an empty w result for a manager key, becomes the same ArgumentException.
      set {
        if (!TrySetValue(keyword,value))
          throw InvalidKeyword(keyword);
      }
    }

    /// <summary>
    /// Resets the manager and drops both lazily created stores; they are created again, empty, on
    /// their next use. The base dictionary is cleared too; the cached keyword list is kept.
    /// </summary>
    public override void Clear() {
      base.Clear();
      // PropertyManagerInternal creates a manager if none exists yet, so Q is always called on
      // some instance. Which platform that manager was obtained for depends on the last non-empty
      // connection string.
      PropertyManagerInternal.Q();
      _undocumentedProperties = null;
      _userInputProperties = null;
    }

    /// <summary>
    /// Cached keyword list, built once per builder from whichever manager is current on first
    /// access. Neither Clear nor a later change of manager by the ConnectionString setter rebuilds
    /// it.
    /// </summary>
    ReadOnlyCollection<string> _validKeyWords = null;

    public override ICollection Keys {
      get
      {
        // The manager's H list is copied into an array before it is wrapped. Later changes to that
        // list therefore do not show up, and callers cannot modify the collection through Keys.
        if (_validKeyWords == null) {
          List<string> validKeywords = PropertyManagerInternal.H();
          _validKeyWords = new ReadOnlyCollection<string>(validKeywords.ToArray());
        }
        return _validKeyWords;
      }
    }
    /// <summary>
    /// Succeeds only when both the base entry and the manager entry are removed. The base entry is
    /// removed first, so a failure in the manager still leaves it gone. A key in the hidden list is
    /// removed from UndocumentedProperties first.
    /// </summary>
    public override bool Remove(string key) {
      // The key is normalized before the hidden store is checked, so "Fetch Size" removes
      // "fetchsize". A hit returns at once, without touching the base dictionary or the manager.
      if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
      {
        return true;
      }
      // When the manager's w gives a non-empty result, that result replaces the caller's key.
      // Otherwise the caller's original text is kept, spaces and case included, for the base
      // dictionary.
      string displayName = PropertyManagerInternal.w(regex.Replace(key, string.Empty).ToLowerInvariant());
      key = string.IsNullOrEmpty(displayName) ? key : displayName;
      // Because && short-circuits, the manager's r is called only when the base dictionary
      // actually held the key. A key missing from the base dictionary returns false without
      // reaching the manager.
      if (base.Remove(key) && PropertyManagerInternal.r(key))
        return true;

      return false;
    }
    public override bool ContainsKey(string keyword) {
      // The raw keyword goes to the manager without normalization, unlike TryGetValue and Remove.
      // Only if the manager does not find it does the base dictionary answer, and the base lookup
      // ignores case. Hidden and "_persist_" keys are not checked here, so ContainsKey can return
      // false for a key that TryGetValue reports as present.
      if (PropertyManagerInternal.l(keyword))
        return true;

      return base.ContainsKey(keyword);
    }

    /// <summary>
    /// Reads the platform name from the "EvdeFenApp" entry of a raw connection string, falling
    /// back to "odbc" when the entry is absent or has no value. The match is case-sensitive and
    /// takes the first occurrence, so a key spelled in another case is not found. It only counts
    /// when "EvdeFenApp" is followed directly by a space or '='. For example
    /// "Server=x;EvdeFenApp=jdbc;Port=1" yields "jdbc", and "EvdeFenApp=;Port=1" yields "odbc".
    /// </summary>
    static string GetPlatform(string connString) {
      string platform = "odbc";
      // This is a plain substring search, so the name is also found inside a longer key, as in
      // "MyEvdeFenApp=x". Only the first occurrence is examined.
      int EvdeFenApp = connString.IndexOf("EvdeFenApp");
      int length = "EvdeFenApp".Length;

      // The bounds check comes before the character test so that a string ending in exactly
      // "EvdeFenApp" does not index past its end.
      if (EvdeFenApp > -1 && EvdeFenApp + length < connString.Length
        && (connString[EvdeFenApp + length] == ' ' || connString[EvdeFenApp + length] == '=')) {

        // The search for ';' starts at the key itself, so the value ends at the next semicolon. A
        // value such as "EvdeFenApp=a;b" gives "a". Without a semicolon, the rest of the string is
        // taken.
        int index = connString.IndexOf(";", EvdeFenApp);
        string key = "";
        if (index > -1) {
          key = connString.Substring(EvdeFenApp, index - EvdeFenApp);
        } else {
          key = connString.Substring(EvdeFenApp);
        }
        // The value keeps any whitespace around '=' or after it, because nothing here trims it.
        // "EvdeFenApp = x" gives " x".
        int index2 = key.IndexOf("=");
        // This check needs at least one character after '='. Text with no '=' at all, such as
        // "EvdeFenApp ;", falls back to "odbc" as well.
        if (index2 > -1 && index2 + 1 < key.Length ) {
          platform = key.Substring(index2 + 1);
        }
      }
      return platform;
    }

    /// <summary>
    /// Returns the exception rather than throwing it, so callers write "throw InvalidKeyword(k)"
    /// and the stack trace points at the caller. The keyword is passed as the argument for the
    /// '{0}' placeholder.
    /// </summary>
    System.Exception InvalidKeyword(string keyword) {
      return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", keyword));
    }

    void SetValue(string key, object value) {
      // base[key] calls the base class's indexer directly, so the value goes into the base
      // dictionary without re-entering this class's indexer and TrySetValue. Values are formatted
      // by Convert.ToString with the current culture, whereas the ConnectionString getter uses the
      // invariant culture.
      base[key] = (value == null ? null : Convert.ToString(value));
      // The display name is normalized the same way as incoming keys, so "SSH Client Cert" is
      // recorded as "sshclientcert". The original object, not its string form, is what
      // UserInputProperties receives.
      string keyWithoutSpace = regex.Replace(key, string.Empty).ToLowerInvariant();
      UserInputProperties.d(keyWithoutSpace, value);
    }

    public override bool TryGetValue(String key, out Object value) {
      // Whitespace is removed before lowercasing, so "Auth Scheme", "authscheme" and "AUTH
      // SCHEME" all become "authscheme". Every later step compares against that form.
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      value = null;
      // The manager is asked first. A key it accepts never reaches the hidden store, even if the
      // same normalized name also appears in the hidden list.
      if (PropertyManagerInternal.p(key, out value))
        return true;

      //manage the undocumented property
#pragma warning disable 162
      if (ProviderUndocumentedPropertyList.Contains(key)) {
        // A listed key counts as present even when nothing is stored for it, and then yields null.
        // Any "_persist_" key is treated the same way, so TryGetValue succeeds for any key with
        // that prefix.
        if (UndocumentedProperties.ContainsKey(key)) {
          value = UndocumentedProperties[key];
        } else {
          value = null;
        }
        return true;
      } else if (key.StartsWith("_persist_")) {
        value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
        return true;
      }
#pragma warning restore 162
      return false;
    }

    /// <summary>
    /// Created on first access and dropped by Clear. Only TrySetValue adds entries and only Remove
    /// deletes them, both using normalized keys.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties {
      get
      {
        if (_undocumentedProperties == null) {
          _undocumentedProperties = new Dictionary<string, string>();
        }

        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// Created on first access. Because Clear sets the field to null, values written before a Clear
    /// are not carried over into the new store.
    /// </summary>
    internal rcp240Y.Cba UserInputProperties {
      get
      {
        if (_userInputProperties == null) {
          _userInputProperties = new rcp240Y.Cba();
        }

        return _userInputProperties;
      }
    }

    /// <summary>
    /// Per-builder cache of the hidden key list, filled on first use.
    /// </summary>
    List<string> _providerUndocumentedPropertyList = null;

    /// <summary>
    /// Built once and kept for the builder's lifetime. Clear does not reset it. Lookups with
    /// Contains are linear and case-sensitive.
    /// </summary>
    List<string> ProviderUndocumentedPropertyList {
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
    /// Returns a new list on each call, so each builder's cache is its own copy. Every entry is
    /// already lowercase with no whitespace, because lookups compare against normalized keys; an
    /// entry with a capital letter or a space could never match. Normalization keeps dots, so
    /// "serialization.format" matches only when spelled with its dot.
    /// </summary>
    static List<string> GetDefaultUndocumentedPropertyList()
    {
      return new List<string>()
      {
#pragma warning disable 162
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
        "datamodel",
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
        "selectmethod",
        "serialization.format",
        "setbigstringtryclob",
        "sqldbmsname",
        "sslcert",
        "supportaccesslinkedmode",
        "supportcolumnalias",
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
        "username",
        "userviewsschemaname",
        "validatestoredprocedureparameters",
        "version",
        "webservertimeout"
#pragma warning restore 162
      };
    }

    /// <summary>
    /// Setting follows the same order as lookup: the property manager first, then the hidden list
    /// and the "_persist_" prefix. Other keys return false, and the indexer turns that into an
    /// ArgumentException.
    /// </summary>
    bool TrySetValue(string key, object value) {
      // Normalization matches TryGetValue, so setting "Auth Scheme" and "authscheme" through the
      // indexer reach the same entry.
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      // The manager's r is tried first. A key it accepts is then re-spelled through w, so the base
      // dictionary stores it under the same display name the typed property setters use with
      // SetValue.
      if (PropertyManagerInternal.r(key, value)) {
        string formattedKey = PropertyManagerInternal.w(key);
        // An empty w result makes the whole set report false, which the indexer turns into an
        // ArgumentException, even though the manager call before it returned true.
        if (string.IsNullOrEmpty(formattedKey)) {
          return false;
        }
        // Routing through SetValue keeps the base dictionary and UserInputProperties in step with
        // the manager, just as the typed property setters do.
        SetValue(formattedKey, value);
        return true;
      }

      //manage the undocumented property
#pragma warning disable 162
      if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
        // Values are stored as strings. Convert.ToString turns null into an empty string, so
        // clearing a hidden key this way leaves "" rather than removing the entry. These keys are
        // never written to the base dictionary.
        if (UndocumentedProperties.ContainsKey(key)) {
          UndocumentedProperties[key] = Convert.ToString(value);
        } else {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }
        return true;
      }
#pragma warning restore 162

      // A key that is neither accepted by the manager, nor on the hidden list, nor prefixed with
      // "_persist_" is rejected. The indexer then raises ArgumentException for it.
      return false;
    }

  }
}
