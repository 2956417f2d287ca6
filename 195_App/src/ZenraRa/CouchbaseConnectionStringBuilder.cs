/*
 * Extends DbConnectionStringBuilder so that a Couchbase provider's settings can be built from a
 * connection string or turned back into one. Each typed property keeps its value in one lazily
 * created PropertyManager. Each setter writes there first, and SetValue then copies the value into
 * the base dictionary under its display name and into a UserInputStore. Keys set through the
 * indexer go to TrySetValue and TryGetValue, which strip whitespace, lowercase the key and try the
 * manager first. If the manager does not take the key, they fall back to a side dictionary for
 * names on a fixed list or starting with "_persist_". Assigning ConnectionString first swaps in a
 * manager for the platform named by the "EvdeFenApp" value and then loads the pairs; reading it
 * builds the text afresh from the manager's keys and the side dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design;
using ZenraRa;
using App.Counters;

namespace ZenraRa {
	/// <summary>
	/// This class is designed to assist in creating valid connection strings.
	/// It can be used to create a connnection string through the
	/// ConnectionString property, or it can parse an existing connection
	/// string given a valid string as input to the constructor.
	/// </summary>
	[DefaultProperty("AuthScheme")]
	[TypeConverter(typeof(CouchbaseConnectionStringBuilderPropertySorter))]
	public class CouchbaseConnectionStringBuilder: System.Data.Common.DbConnectionStringBuilder {
		/// <summary>
		/// Constructs an empty CouchbaseConnectionStringBuilder
		/// </summary>
		public CouchbaseConnectionStringBuilder():this(""){}
		/// <summary>
		/// Constructs a CouchbaseConnectionStringBuilder with the given string
		/// </summary>
		/// <param name="connString">The connection string</param>
        public CouchbaseConnectionStringBuilder(string connString) {
			// The assignment goes through this class's own ConnectionString setter, not the base
			// one. A non-empty string therefore picks a platform, rebuilds the text and loads
			// every pair. The parameterless constructor passes "", which takes the setter's empty
			// branch and skips platform detection, so the manager is created lazily on first use.
			ConnectionString = connString;
		}

		/// <summary>
		/// Every typed property shares this instance: getters read from it and setters write to it
		/// before SetValue copies the value into the base dictionary. It stays null until the first
		/// read of PropertyManagerInternal or until a non-empty ConnectionString assignment sets it
		/// directly.
		/// </summary>
		private PropertyManager _platPropertyManager;
		/// <summary>
		/// Hidden from property grids, so designers that list this builder's properties show only
		/// the typed settings.
		/// </summary>
		[Browsable(false)]
		internal PropertyManager PropertyManagerInternal {
			get {
				if (_platPropertyManager == null) {
					// This is reached only when no non-empty connection string has set the field
					// yet. The ConnectionString setter assigns the field itself with the detected
					// platform, while this fallback passes null.
					_platPropertyManager = PropertyManager.y(null);
				}
				return _platPropertyManager;
			}
		}

		/// <summary>
		/// Keys are stored in the form TrySetValue produces: whitespace removed and lowercased, for
		/// example "charset". Values are always strings, because TrySetValue converts them before
		/// storing. Entries come from names on ProviderUndocumentedPropertyList or from names with
		/// the "_persist_" prefix.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;
		// Note: Tracks undocumented values set through the "this[key] = value" indexer,
		// so that .ConnectionString includes them.
		internal Dictionary<string, string> UndocumentedProperties {
			get {
				// Created on first access. Clear sets the field back to null, so the store starts
				// empty again after a reset.
				if (_undocumentedProperties == null) {
					_undocumentedProperties = new Dictionary<string, string>();
				}
				return _undocumentedProperties;
			}
		}

		/// <summary>
		/// SetValue hands every typed-property write to this store. It passes the normalized name
		/// and the raw value, not the string that goes into the base dictionary. Clear sets it to
		/// null so that later writes start in a new store.
		/// </summary>
		private UserInputStore _userInputProperties;
		internal UserInputStore UserInputProperties {
			get {
				if(_userInputProperties == null) {
					_userInputProperties = new UserInputStore();
				}
				return _userInputProperties;
			}
		}

		/// <summary>
		/// Built once per instance on first use. TrySetValue, TryGetValue and the ConnectionString
		/// getter check it to decide which keys the manager rejects but the builder still accepts.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;
		private List<string> ProviderUndocumentedPropertyList {
			get {
				if(_providerUndocumentedPropertyList == null) {
					// Clear does not reset this field, so the list survives a reset. It is never
					// changed after creation.
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				}
				return _providerUndocumentedPropertyList;
			}
		}

		static private List<string> GetDefaultUndocumentedPropertyList() {
			// Every entry is lowercase with no whitespace, because callers normalize the key
			// before calling List.Contains, and that compares exact strings. An entry written with
			// capitals or spaces would never match. Punctuation such as the dot in
			// "serialization.format" is kept, since the normalizing regex removes only whitespace.
			return new List<string>(new string[] { "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class", "clientculture", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "database", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "deletecollectionswithbucket", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "ignoretypes", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "logprefix", "maxbinarysize", "maxcolumnnamesize", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions", "pwd", "query", "querycache", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "schemacacheduration", "selectarrayindexes", "selectmethod", "serialization.format", "setbigstringtryclob", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "testpooledconnection", "throwskeynotfound", "timestringformat", "transactionasbatch", "uid", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useinfer", "useinternalsecurityapi", "useplatformsslvalidator", "useragent", "username", "userviewsschemaname", "validatestoredprocedureparameters", "webservertimeout" });
		}

        /// <summary>
        /// Indicates the value of all properties as a connection string
        /// </summary>
        public string ConnectionString {
			get {
				// The text is built from scratch on every read instead of returning the string the
				// base class holds. That way, values held only by the manager or by the
				// undocumented store still appear in the result.
				XmlDataProvider.ConnectionStringComposer writer = new XmlDataProvider.ConnectionStringComposer();
				// Keys comes from the overridden property below, so the documented part of the
				// output follows the order of the manager's cached keyword list.
				foreach(string key in Keys) {
					// A key such as "Auth Scheme" becomes "auth scheme" here. TryGetValue then
					// strips the space to get "authscheme" before asking the manager, but the
					// composer receives the spaced lowercase form as the key name.
					var valueKey = key.ToLowerInvariant();
					object value;
					// A key is written only when the base class reports it should be serialized
					// and TryGetValue resolves it. A keyword never set is skipped rather than
					// written with an empty value.
					if (ShouldSerialize(valueKey) && TryGetValue(valueKey, out value)) {
						// The value is read again through the indexer and formatted with the
						// invariant culture, so numbers come out the same whatever the machine's
						// regional settings. A null value goes to the composer as null, not as an
						// empty string.
						writer.Append(valueKey, this[valueKey] == null? null: Convert.ToString(this[valueKey], CultureInfo.InvariantCulture));
					}
                }
                // Undocumented values are appended after all documented keys, in the order of the
                // fixed list, not the order they were set. Names that start with "_persist_" are
                // not on this list, so the builder keeps and returns them but does not write them
                // here.
                foreach(string i in this.ProviderUndocumentedPropertyList) {
                    string valueKey = i.ToLowerInvariant();
                    // The list is lowercase and the dictionary keys are normalized the same way.
                    // Lowercasing again here only matters for entries added to the list in another
                    // form.
                    if (UndocumentedProperties.ContainsKey(valueKey)) {
                        writer.Append(valueKey, UndocumentedProperties[valueKey]);
					}
				}
				// The composer decides quoting and separators, so the result may differ in spacing
				// or quoting from the string that was assigned.
				return writer.GetConnectionString();
			}
			set {
				// Null or empty input goes straight to the base class without platform detection,
				// so the current manager instance and its platform are kept.
				if (string.IsNullOrEmpty(value)) {
					base.ConnectionString = value;
				}
				else {
					// The manager is replaced before any pair is parsed, so every value loaded
					// afterwards goes into an instance made for the detected platform. GetPlatform
					// returns "odbc" when it finds no usable value.
					_platPropertyManager = PropertyManager.y(GetPlatform(value));

					// Each pair is read and appended again through the composer to produce a
					// normalized string. Handing that string to base.ConnectionString lets the
					// base class parse it and apply each pair through this class's overridden
					// indexer, which sends it to the manager or to the undocumented store.
					var reader = new XmlDataProvider.ConnectionStringReader(value);
					var builder = new XmlDataProvider.ConnectionStringComposer();
					XmlDataProvider.ConnectionStringPair pair;
					// The reader returns null once the input is used up, which ends the loop; an
					// input with no pairs produces an empty normalized string.
					while ((pair = reader.GetNextPair()) != null) {
						builder.Append(pair.Left, pair.Right);
					}

					// If a pair names a key that neither the manager nor the undocumented rules
					// accept, the indexer throws ArgumentException from inside this assignment.
					base.ConnectionString = builder.GetConnectionString();
				}
			}
		}

		/// <summary>
		/// IndexOf here is case-sensitive and finds only the first match. In
		/// "EvdeFenAppX=1;EvdeFenApp=jdbc" the first match is followed by 'X', so the result stays
		/// "odbc" even though a later match would qualify.
		/// </summary>
		private static String GetPlatform(string connString) {
			var platform = "odbc";
			// The match is not tied to the start of a key, so "MyEvdeFenApp=x" also matches. start
			// then points inside that key, and configPart becomes "EvdeFenApp=x".
			var start = connString.IndexOf("EvdeFenApp");
			var length = "EvdeFenApp".Length;
			// The length check keeps the index lookup in range. A string ending exactly in
			// "EvdeFenApp" falls back to "odbc".
			if (start > -1 && start + length < connString.Length && (connString[start + length] == ' ' || connString[start + length] == '=')) {
				// The value runs to the first ';' after the key, or to the end of the string. For
				// example, "A=1;EvdeFenApp=jdbc;B=2" gives start 4 and end 20, so configPart is
				// "EvdeFenApp=jdbc".
				var end = connString.IndexOf(";", start);
				var configPart = string.Empty;
				if (end > -1) {
					configPart = connString.Substring(start, end - start);
				} else {
					configPart = connString.Substring(start);
				}
				// Nothing is trimmed, so spaces around the value survive. For "EvdeFenApp = jdbc"
				// with no ';', end is -1 and configPart is the whole string. valueStart is 11, so
				// the platform becomes " jdbc" with a leading space.
				var valueStart = configPart.IndexOf("=");
				// An empty value such as "EvdeFenApp=" leaves "odbc". In the example above,
				// valueStart is 11 and the platform becomes "jdbc".
				if (valueStart > -1 && valueStart + 1 < configPart.Length) {
					// Everything after the first '=' is kept, so a value that itself contains '='
					// stays whole; the value ends at the first ';', even one inside quotes.
					platform = configPart.Substring(valueStart + 1);
				}
			}

			return platform;
		}

		/// <summary>
		/// A list of keywords in the ConnectionString object
		/// </summary>
		override public ICollection Keys {
			get {
				// The keyword list is built only once, from the manager in use at the first call.
				// Later manager swaps made by the ConnectionString setter, and resets by Clear,
				// reuse that same list.
				if (this._validKeyWords == null) {
					List<string> list = this.PropertyManagerInternal.Q();
					// The list is copied into an array wrapped by ReadOnlyCollection, so callers
					// of Keys cannot add or remove keywords.
					this._validKeyWords = new ReadOnlyCollection<string>(list.ToArray());
				}
				return this._validKeyWords;
			}
		}

		private ReadOnlyCollection<string> _validKeyWords = null;
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Sets or returns the Allow JSON Parameters
		/// </summary>
		[DisplayName("Allow JSON Parameters")]
		[Category("")]
		[Description("Allows raw JSON to be used in parameters when QueryPassthrough is enabled.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool AllowJSONParameters
		{
			// Like the other typed properties, the getter reads straight from the manager. The
			// value therefore reflects whichever came last: this setter, the indexer, or a parsed
			// connection string.
			get
			{
				return PropertyManagerInternal.K;
			}
			set
			{
				// The manager is updated first, then SetValue copies the value into the base
				// dictionary under "Allow JSON Parameters" and into the user-input store. The
				// properties below repeat these two steps, and the text passed to SetValue matches
				// the DisplayName text here.
				PropertyManagerInternal.K = value;
				SetValue("Allow JSON Parameters", value);
			}
		}


		/// <summary>
		/// Sets or returns the Analytics Endpoint Port
		/// </summary>
		[DisplayName("Analytics Port")]
		[Category("Authentication")]
		[Description("The port or URL for connecting to the Couchbase Analytics Endpoint.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string AnalyticsPort
		{
			get
			{
				return PropertyManagerInternal.S;
			}
			set
			{
				// Any text is accepted, whether a bare port number or a full URL; nothing here
				// parses or checks it.
				PropertyManagerInternal.S = value;
				SetValue("Analytics Port", value);
			}
		}
		/// <summary>
		/// Sets or returns the Auth Scheme
		/// </summary>
		[MyBrowsable]
		[DisplayName("Auth Scheme")]
		[Category("Authentication")]
		[Description("The type of authentication to use when connecting to Couchbase.")]
		[DefaultValue("Basic")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CouchbaseConnectionStringBuilderConverter))]
                [CandidateValue("Basic,CredentialsFile,SSLCertificate")]
        public string AuthScheme
		{
			get
			{
				return PropertyManagerInternal.j;
			}
			set
			{
				// The candidate list only feeds the type converter's drop-down. This setter stores
				// any string, including one outside "Basic,CredentialsFile,SSLCertificate", unless
				// the manager rejects it.
				PropertyManagerInternal.j = value;
				SetValue("Auth Scheme", value);
			}
		}
		/// <summary>
		/// Sets or returns the Auto Cache
		/// </summary>
		[DisplayName("Auto Cache")]
		[Category("Caching")]
		[Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool AutoCache
		{
			get
			{
				return PropertyManagerInternal.W;
			}
			set
			{
				// SetValue turns the bool with Convert.ToString, so the base dictionary holds
				// "True" or "False" for this and the other bool properties.
				PropertyManagerInternal.W = value;
				SetValue("Auto Cache", value);
			}
		}
		/// <summary>
		/// Sets or returns the Batch Size
		/// </summary>
		[DisplayName("Batch Size")]
		[Category("")]
		[Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
		[DefaultValue(0)]
		[RefreshProperties(RefreshProperties.All)]
		public int BatchSize
		{
			get
			{
				return PropertyManagerInternal.n;
			}
			set
			{
				// An int such as 500 reaches the base dictionary as "500". The manager keeps the
				// int itself, so the getter returns a number, not the stored text.
				PropertyManagerInternal.n = value;
				SetValue("Batch Size", value);
			}
		}
		/// <summary>
		/// Sets or returns the Browsable Schemas
		/// </summary>
		[DisplayName("Browsable Schemas")]
		[Category("Schema")]
		[Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string BrowsableSchemas
		{
			get
			{
				return PropertyManagerInternal.Y;
			}
			set
			{
				// The comma-separated list is stored as one string; this class does not split it
				// into separate schema names.
				PropertyManagerInternal.Y = value;
				SetValue("Browsable Schemas", value);
			}
		}
		/// <summary>
		/// Sets or returns the Cache Connection
		/// </summary>
		[DisplayName("Cache Connection")]
		[Category("Caching")]
		[Description("The connection string for the specified cache database.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheConnection
		{
			get
			{
				return PropertyManagerInternal.abc;
			}
			set
			{
				// The value is itself a connection string but is stored as one value here. Nothing
				// in this class splits its own pairs apart; quoting it inside the outer string is
				// left to the composer.
				PropertyManagerInternal.abc = value;
				SetValue("Cache Connection", value);
			}
		}
		/// <summary>
		/// Sets or returns the Cache Driver
		/// </summary>
		[DisplayName("Cache Driver")]
		[Category("Caching")]
		[Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheDriver
		{
			get
			{
				return PropertyManagerInternal.abd;
			}
			set
			{
				PropertyManagerInternal.abd = value;
				SetValue("Cache Driver", value);
			}
		}
		/// <summary>
		/// Sets or returns the Cache Location
		/// </summary>
		[DisplayName("Cache Location")]
		[Category("Caching")]
		[Description("Specifies the path to the cache when caching to a file.")]
		[DefaultValue("%APPDATA%\\EvdeFen\\Couchbase Data Provider")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		public string CacheLocation
		{
			get
			{
				return PropertyManagerInternal.A;
			}
			set
			{
				// The "%APPDATA%" text in the default is stored as is; this class does not expand
				// environment variables.
				PropertyManagerInternal.A = value;
				SetValue("Cache Location", value);
			}
		}
		/// <summary>
		/// Sets or returns the Cache Metadata
		/// </summary>
		[DisplayName("Cache Metadata")]
		[Category("Caching")]
		[Description("Determines whether the provider caches table metadata to a file-based cache database.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool CacheMetadata
		{
			get
			{
				return PropertyManagerInternal.v;
			}
			set
			{
				PropertyManagerInternal.v = value;
				SetValue("Cache Metadata", value);
			}
		}
		/// <summary>
		/// Sets or returns the Cache Provider
		/// </summary>
		[DisplayName("Cache Provider")]
		[Category("Caching")]
		[Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheProvider
		{
			get
			{
				return PropertyManagerInternal.g;
			}
			set
			{
				PropertyManagerInternal.g = value;
				SetValue("Cache Provider", value);
			}
		}
		/// <summary>
		/// Sets or returns the Cache Tolerance
		/// </summary>
		[DisplayName("Cache Tolerance")]
		[Category("Caching")]
		[Description("The tolerance, in seconds, for stale data in the specified cache database.")]
		[DefaultValue(600)]
		[RefreshProperties(RefreshProperties.All)]
		public int CacheTolerance
		{
			get
			{
				return PropertyManagerInternal.abe;
			}
			set
			{
				// The number goes into the manager unchanged, including zero or a negative value;
				// no range is enforced in this setter.
				PropertyManagerInternal.abe = value;
				SetValue("Cache Tolerance", value);
			}
		}
		/// <summary>
		/// Sets or returns the Child Separator
		/// </summary>
		[DisplayName("Child Separator")]
		[Category("")]
		[Description("The character or characters used to denote child tables.")]
		[DefaultValue("_")]
		[RefreshProperties(RefreshProperties.All)]
		public string ChildSeparator
		{
			get
			{
				return PropertyManagerInternal.T;
			}
			set
			{
				PropertyManagerInternal.T = value;
				SetValue("Child Separator", value);
			}
		}
		/// <summary>
		/// Sets or returns the Connection Mode
		/// </summary>
		[DisplayName("Connection Mode")]
		[Category("Authentication")]
		[Description("Determines how to connect to the Couchbase server. Must be either Direct or Cloud.")]
		[DefaultValue("Direct")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CouchbaseConnectionStringBuilderConverter))]
                [CandidateValue("Direct,Cloud")]
        [MyBrowsable]
        public string ConnectionMode
		{
			get
			{
				return PropertyManagerInternal.abf;
			}
			set
			{
				// As with AuthScheme, "Direct,Cloud" limits only the designer's choices, not what
				// the setter stores.
				PropertyManagerInternal.abf = value;
				SetValue("Connection Mode", value);
			}
		}
		/// <summary>
		/// Sets or returns the Couchbase Service
		/// </summary>
		[DisplayName("Couchbase Service")]
		[Category("Authentication")]
		[Description("Determines the Couchbase service to connect to. Default is N1QL. Available options are N1QL and Analytics.")]
		[DefaultValue("N1QL")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CouchbaseConnectionStringBuilderConverter))]
                [CandidateValue("N1QL,Analytics")]
        [MyBrowsable]
        public string CouchbaseService
		{
			get
			{
				return PropertyManagerInternal.R;
			}
			set
			{
				PropertyManagerInternal.R = value;
				SetValue("Couchbase Service", value);
			}
		}
		/// <summary>
		/// Sets or returns the Create Table Ram Quota
		/// </summary>
		[DisplayName("Create Table Ram Quota")]
		[Category("")]
		[Description("The default RAM quota, in megabytes, to use when inserting buckets via the CREATE TABLE syntax.")]
		[DefaultValue("250")]
		[RefreshProperties(RefreshProperties.All)]
		public string CreateTableRamQuota
		{
			get
			{
				return PropertyManagerInternal.e;
			}
			set
			{
				// The default is the string "250", not a number, so any text can be stored here,
				// such as "abc". No numeric parsing takes place in this setter.
				PropertyManagerInternal.e = value;
				SetValue("Create Table Ram Quota", value);
			}
		}
		/// <summary>
		/// Sets or returns the Credentials File
		/// </summary>
		[DisplayName("Credentials File")]
		[Category("Authentication")]
		[Description("Use this property if you need to provide credentials for multiple users or buckets. This file takes priority over other forms of authentication.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string CredentialsFile
		{
			get
			{
				return PropertyManagerInternal.U;
			}
			set
			{
				// The path is kept as text; this setter does not check whether the file exists or
				// open it.
				PropertyManagerInternal.U = value;
				SetValue("Credentials File", value);
			}
		}
		/// <summary>
		/// Sets or returns the Dataverse
		/// </summary>
		[DisplayName("Dataverse")]
		[Category("Schema")]
		[Description("Which Analytics dataverse to scan when discovering tables.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string Dataverse
		{
			get
			{
				return PropertyManagerInternal.C;
			}
			set
			{
				PropertyManagerInternal.C = value;
				SetValue("Dataverse", value);
			}
		}
		/// <summary>
		/// Sets or returns the Dataverse Separator
		/// </summary>
		[DisplayName("Dataverse Separator")]
		[Category("")]
		[Description("The character or characters used to denote Analytics dataverses and scopes/collections.")]
		[DefaultValue(".")]
		[RefreshProperties(RefreshProperties.All)]
		public string DataverseSeparator
		{
			get
			{
				return PropertyManagerInternal.x;
			}
			set
			{
				PropertyManagerInternal.x = value;
				SetValue("Dataverse Separator", value);
			}
		}
		/// <summary>
		/// Sets or returns the Default Domain
		/// </summary>
		[DisplayName("Default Domain")]
		[Category("")]
		[Description("This property is used for the Oracle Database Gateway for ODBC.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string DefaultDomain
		{
			get
			{
				return PropertyManagerInternal.B;
			}
			set
			{
				PropertyManagerInternal.B = value;
				SetValue("Default Domain", value);
			}
		}
		/// <summary>
		/// Sets or returns the DNS Server
		/// </summary>
		[DisplayName("DNS Server")]
		[Category("Authentication")]
		[Description("Determines what DNS server to use when retrieving Couchbase Capella information.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		public string DNSServer
		{
			get
			{
				return PropertyManagerInternal.abg;
			}
			set
			{
				PropertyManagerInternal.abg = value;
				SetValue("DNS Server", value);
			}
		}
		/// <summary>
		/// Sets or returns the Enable Foreign Key Detection
		/// </summary>
		[DisplayName("Enable Foreign Key Detection")]
		[Category("")]
		[Description("Whether to detect the foreign keys in ODBC.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool EnableForeignKeyDetection
		{
			get
			{
				return PropertyManagerInternal.abh;
			}
			set
			{
				PropertyManagerInternal.abh = value;
				SetValue("Enable Foreign Key Detection", value);
			}
		}
		/// <summary>
		/// Sets or returns the Exposed TTL
		/// </summary>
		[DisplayName("Expose TTL")]
		[Category("Schema")]
		[Description("Specifies whether document TTL information should be exposed.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool ExposeTTL
		{
			get
			{
				return PropertyManagerInternal.abi;
			}
			set
			{
				PropertyManagerInternal.abi = value;
				SetValue("Expose TTL", value);
			}
		}
		/// <summary>
		/// Sets or returns the Firewall Password
		/// </summary>
		[DisplayName("Firewall Password")]
		[Category("Firewall")]
		[PasswordPropertyText(true)]
		[Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallPassword
		{
			get
			{
				return PropertyManagerInternal.abj;
			}
			set
			{
				// PasswordPropertyText masks the value only in property grids. SetValue still
				// stores the plain text in the base dictionary and in the user-input store, like
				// any other setting.
				PropertyManagerInternal.abj = value;
				SetValue("Firewall Password", value);
			}
		}
		/// <summary>
		/// Sets or returns the Firewall Port
		/// </summary>
		[DisplayName("Firewall Port")]
		[Category("Firewall")]
		[Description("Specifies the TCP port to be used for a proxy-based firewall.")]
		[DefaultValue(0)]
		[RefreshProperties(RefreshProperties.All)]
		public int FirewallPort
		{
			get
			{
				return PropertyManagerInternal.abk;
			}
			set
			{
				// The int is stored as given; the default 0 sits outside the normal port range and
				// is passed on unchanged.
				PropertyManagerInternal.abk = value;
				SetValue("Firewall Port", value);
			}
		}
		/// <summary>
		/// Sets or returns the Firewall Server
		/// </summary>
		[DisplayName("Firewall Server")]
		[Category("Firewall")]
		[Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallServer
		{
			get
			{
				return PropertyManagerInternal.abl;
			}
			set
			{
				PropertyManagerInternal.abl = value;
				SetValue("Firewall Server", value);
			}
		}
		/// <summary>
		/// Sets or returns the Firewall Type
		/// </summary>
		[DisplayName("Firewall Type")]
		[Category("Firewall")]
		[Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
		[DefaultValue("NONE")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CouchbaseConnectionStringBuilderConverter))]
                [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
        public string FirewallType
		{
			get
			{
				return PropertyManagerInternal.f;
			}
			set
			{
				// The candidate list "NONE,TUNNEL,SOCKS4,SOCKS5" is not enforced here, and the
				// text is stored with its case unchanged.
				PropertyManagerInternal.f = value;
				SetValue("Firewall Type", value);
			}
		}
		/// <summary>
		/// Sets or returns the Firewall User
		/// </summary>
		[DisplayName("Firewall User")]
		[Category("Firewall")]
		[Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallUser
		{
			get
			{
				return PropertyManagerInternal.q;
			}
			set
			{
				PropertyManagerInternal.q = value;
				SetValue("Firewall User", value);
			}
		}
		/// <summary>
		/// Sets or returns the Flatten Arrays
		/// </summary>
		[DisplayName("Flatten Arrays")]
		[Category("")]
		[Description("The number of elements to expose as columns from nested arrays. Ignored if IgnoreChildAggregates is enabled.")]
		[DefaultValue("0")]
		[RefreshProperties(RefreshProperties.All)]
		public string FlattenArrays
		{
			get
			{
				return PropertyManagerInternal.O;
			}
			set
			{
				// Although the value counts array elements, it is typed as a string with default
				// "0", so a non-numeric value is not rejected here.
				PropertyManagerInternal.O = value;
				SetValue("Flatten Arrays", value);
			}
		}
		/// <summary>
		/// Sets or returns the Flatten Objects
		/// </summary>
		[DisplayName("Flatten Objects")]
		[Category("")]
		[Description("Set FlattenObjects to true to flatten object properties into columns of their own. Otherwise, objects nested in arrays are returned as strings of JSON.")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		public bool FlattenObjects
		{
			get
			{
				return PropertyManagerInternal.a;
			}
			set
			{
				PropertyManagerInternal.a = value;
				SetValue("Flatten Objects", value);
			}
		}
		/// <summary>
		/// Sets or returns the Flavor Separator
		/// </summary>
		[DisplayName("Flavor Separator")]
		[Category("")]
		[Description("The character or characters used to denote flavors.")]
		[DefaultValue(".")]
		[RefreshProperties(RefreshProperties.All)]
		public string FlavorSeparator
		{
			get
			{
				return PropertyManagerInternal.m;
			}
			set
			{
				PropertyManagerInternal.m = value;
				SetValue("Flavor Separator", value);
			}
		}
		/// <summary>
		/// Sets or returns the Flexible Schemas
		/// </summary>
		[DisplayName("Flexible Schemas")]
		[Category("Schema")]
		[Description("Whether the provider allows queries to use columns that it has not discovered.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool FlexibleSchemas
		{
			get
			{
				return PropertyManagerInternal.abm;
			}
			set
			{
				PropertyManagerInternal.abm = value;
				SetValue("Flexible Schemas", value);
			}
		}
		/// <summary>
		/// Sets or returns the Generate Schema Files
		/// </summary>
		[DisplayName("Generate Schema Files")]
		[Category("")]
		[Description("Indicates the user preference as to when schemas should be generated and saved.")]
		[DefaultValue("Never")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CouchbaseConnectionStringBuilderConverter))]
                [CandidateValue("Never,OnUse,OnStart,OnCreate")]
        public string GenerateSchemaFiles
		{
			get
			{
				return PropertyManagerInternal.l;
			}
			set
			{
				// The four candidate values only feed the converter; a mistyped value still
				// reaches the manager and the base dictionary.
				PropertyManagerInternal.l = value;
				SetValue("Generate Schema Files", value);
			}
		}
		/// <summary>
		/// Sets or returns the Ignore Child Aggregates
		/// </summary>
		[DisplayName("Ignore Child Aggregates")]
		[Category("Schema")]
		[Description("Whether the provider exposes aggregate columns that are also available as child tables. Ignored if TableSupport is not set to Full.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool IgnoreChildAggregates
		{
			get
			{
				return PropertyManagerInternal.abn;
			}
			set
			{
				PropertyManagerInternal.abn = value;
				SetValue("Ignore Child Aggregates", value);
			}
		}
		/// <summary>
		/// Sets or returns the Include Dual Table
		/// </summary>
		[DisplayName("Include Dual Table")]
		[Category("")]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeDualTable
		{
			get
			{
				return PropertyManagerInternal.abo;
			}
			set
			{
				PropertyManagerInternal.abo = value;
				SetValue("Include Dual Table", value);
			}
		}
		/// <summary>
		/// Sets or returns the Infer Num Sample Values
		/// </summary>
		[DisplayName("Infer Num Sample Values")]
		[Category("Schema")]
		[Description("The maximum number of values for every field to scan before determining its data type. Applies to Automatic Schema Discovery when TypeDetectionScheme is set to INFER.")]
		[DefaultValue("10")]
		[RefreshProperties(RefreshProperties.All)]
		public string InferNumSampleValues
		{
			get
			{
				return PropertyManagerInternal.N;
			}
			set
			{
				PropertyManagerInternal.N = value;
				SetValue("Infer Num Sample Values", value);
			}
		}
		/// <summary>
		/// Sets or returns the Infer Sample Size
		/// </summary>
		[DisplayName("Infer Sample Size")]
		[Category("Schema")]
		[Description("The maximum number of documents to scan for the columns available in the bucket. Applies to Automatic Schema Discovery when TypeDetectionScheme is set to INFER.")]
		[DefaultValue("100")]
		[RefreshProperties(RefreshProperties.All)]
		public string InferSampleSize
		{
			get
			{
				return PropertyManagerInternal.I;
			}
			set
			{
				// Like the other Infer settings, this is a string-typed number with no conversion
				// in the setter.
				PropertyManagerInternal.I = value;
				SetValue("Infer Sample Size", value);
			}
		}
		/// <summary>
		/// Sets or returns the Infer Similarity Metric
		/// </summary>
		[DisplayName("Infer Similarity Metric")]
		[Category("Schema")]
		[Description("Specifies the similarity degree where different schemas will be considered to be the same flavor. Applies to Automatic Schema Discovery when TypeDetectionScheme is set to INFER.")]
		[DefaultValue("0.7")]
		[RefreshProperties(RefreshProperties.All)]
		public string InferSimilarityMetric
		{
			get
			{
				return PropertyManagerInternal.Z;
			}
			set
			{
				// The default "0.7" is a string, so its decimal point is not affected by culture
				// when stored, but it is also not checked as a number here.
				PropertyManagerInternal.Z = value;
				SetValue("Infer Similarity Metric", value);
			}
		}
		/// <summary>
		/// Sets or returns the Insert Null Values
		/// </summary>
		[DisplayName("Insert Null Values")]
		[Category("")]
		[Description("Determines whether an INSERT should include fields that have NULL values.")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		public bool InsertNullValues
		{
			get
			{
				return PropertyManagerInternal.abp;
			}
			set
			{
				PropertyManagerInternal.abp = value;
				SetValue("Insert Null Values", value);
			}
		}
		/// <summary>
		/// Sets or returns the Limit Key Size
		/// </summary>
		[DisplayName("Limit Key Size")]
		[Category("")]
		[Description("The maximum length of a primary key column.")]
		[DefaultValue(255)]
		[RefreshProperties(RefreshProperties.All)]
		public int LimitKeySize
		{
			get
			{
				return PropertyManagerInternal.abq;
			}
			set
			{
				PropertyManagerInternal.abq = value;
				SetValue("Limit Key Size", value);
			}
		}
		/// <summary>
		/// Sets or returns the Location
		/// </summary>
		[DisplayName("Location")]
		[Category("Schema")]
		[Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
		[DefaultValue("%APPDATA%\\EvdeFen\\Couchbase Data Provider\\Schema")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		public string Location
		{
			get
			{
				return PropertyManagerInternal.jS;
			}
			set
			{
				// The default folder keeps its "%APPDATA%" text; whether it is an absolute or
				// relative path, this class stores it without resolving it.
				PropertyManagerInternal.jS = value;
				SetValue("Location", value);
			}
		}
		/// <summary>
		/// Sets or returns the Logfile
		/// </summary>
		[DisplayName("Logfile")]
		[Category("Logging")]
		[Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		public string Logfile
		{
			get
			{
				return PropertyManagerInternal.jj;
			}
			set
			{
				// The log file path is stored as text; this setter neither creates the file nor
				// checks that it exists.
				PropertyManagerInternal.jj = value;
				SetValue("Logfile", value);
			}
		}
		/// <summary>
		/// Sets or returns the Log Modules
		/// </summary>
		[DisplayName("Log Modules")]
		[Category("Logging")]
		[Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string LogModules
		{
			get
			{
				return PropertyManagerInternal.jY;
			}
			set
			{
				PropertyManagerInternal.jY = value;
				SetValue("Log Modules", value);
			}
		}
		/// <summary>
		/// Sets or returns the Map Bigint To Varchar
		/// </summary>
		[DisplayName("Map Bigint To Varchar")]
		[Category("")]
		[Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapBigintToVarchar
		{
			get
			{
				return PropertyManagerInternal.r;
			}
			set
			{
				PropertyManagerInternal.r = value;
				SetValue("Map Bigint To Varchar", value);
			}
		}
		/// <summary>
		/// Sets or returns the Map To Int
		/// </summary>
		[DisplayName("Map To Int")]
		[Category("")]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToInt
		{
			get
			{
				return PropertyManagerInternal.p;
			}
			set
			{
				PropertyManagerInternal.p = value;
				SetValue("Map To Int", value);
			}
		}
		/// <summary>
		/// Sets or returns the Map To Long Varchar
		/// </summary>
		[DisplayName("Map To Long Varchar")]
		[Category("")]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[DefaultValue("-1")]
		[RefreshProperties(RefreshProperties.All)]
		public string MapToLongVarchar
		{
			get
			{
				return PropertyManagerInternal.jd;
			}
			set
			{
				// The string default "-1" is kept as text; no numeric check is done here.
				PropertyManagerInternal.jd = value;
				SetValue("Map To Long Varchar", value);
			}
		}
		/// <summary>
		/// Sets or returns the Map To WVarchar
		/// </summary>
		[DisplayName("Map To WVarchar")]
		[Category("")]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToWVarchar
		{
			get
			{
				return PropertyManagerInternal.abr;
			}
			set
			{
				PropertyManagerInternal.abr = value;
				SetValue("Map To WVarchar", value);
			}
		}
		/// <summary>
		/// Sets or returns the Maximum Column Size
		/// </summary>
		[DisplayName("Maximum Column Size")]
		[Category("")]
		[Description("The maximum column size.")]
		[DefaultValue(16000)]
		[RefreshProperties(RefreshProperties.All)]
		public int MaximumColumnSize
		{
			get
			{
				return PropertyManagerInternal.V;
			}
			set
			{
				// Values above or below the default 16000 are passed on as given; no limit is
				// applied here.
				PropertyManagerInternal.V = value;
				SetValue("Maximum Column Size", value);
			}
		}
		/// <summary>
		/// Sets or returns the Max Log File Count
		/// </summary>
		[DisplayName("Max Log File Count")]
		[Category("Logging")]
		[Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
		[DefaultValue(-1)]
		[RefreshProperties(RefreshProperties.All)]
		public int MaxLogFileCount
		{
			get
			{
				return PropertyManagerInternal.abs;
			}
			set
			{
				// The default -1 is stored in the base dictionary as "-1".
				PropertyManagerInternal.abs = value;
				SetValue("Max Log File Count", value);
			}
		}
		/// <summary>
		/// Sets or returns the Max Log File Size
		/// </summary>
		[DisplayName("Max Log File Size")]
		[Category("Logging")]
		[Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
		[DefaultValue("100MB")]
		[RefreshProperties(RefreshProperties.All)]
		public string MaxLogFileSize
		{
			get
			{
				return PropertyManagerInternal.jK;
			}
			set
			{
				// A value such as "100MB" or "10 MB" is kept exactly as written; this class does
				// not parse the unit or the spacing.
				PropertyManagerInternal.jK = value;
				SetValue("Max Log File Size", value);
			}
		}
		/// <summary>
		/// Sets or returns the Max Rows
		/// </summary>
		[DisplayName("Max Rows")]
		[Category("")]
		[Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
		[DefaultValue(-1)]
		[RefreshProperties(RefreshProperties.All)]
		public int MaxRows
		{
			get
			{
				return PropertyManagerInternal.b;
			}
			set
			{
				// The default -1 is kept like any other int; the setter does not treat negative
				// numbers specially.
				PropertyManagerInternal.b = value;
				SetValue("Max Rows", value);
			}
		}
 		/// <summary>
		/// Sets or returns the N1QL Endpoint Port
		/// </summary>
		[DisplayName("N1QL Port")]
		[Category("Authentication")]
		[Description("The port or URL for connecting to the Couchbase N1QL Endpoint.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string N1QLPort
		{
			get
			{
				return PropertyManagerInternal.jA;
			}
			set
			{
				PropertyManagerInternal.jA = value;
				SetValue("N1QL Port", value);
			}
		}
		/// <summary>
		/// Sets or returns the New Child Joins Mode
		/// </summary>
		[DisplayName("New Child Joins Mode")]
		[Category("Schema")]
		[Description("Determines the kind of child table model the provider exposes.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool NewChildJoinsMode
		{
			get
			{
				return PropertyManagerInternal.abt;
			}
			set
			{
				PropertyManagerInternal.abt = value;
				SetValue("New Child Joins Mode", value);
			}
		}
		/// <summary>
		/// Sets or returns the Numeric Strings
		/// </summary>
		[DisplayName("Numeric Strings")]
		[Category("Schema")]
		[Description("Whether to allow string values to be treated as numbers.")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		public bool NumericStrings
		{
			get
			{
				return PropertyManagerInternal.abu;
			}
			set
			{
				PropertyManagerInternal.abu = value;
				SetValue("Numeric Strings", value);
			}
		}
		/// <summary>
		/// Sets or returns the Offline
		/// </summary>
		[DisplayName("Offline")]
		[Category("Caching")]
		[Description("Get the data from the specified cache database instead of live Couchbase data.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool Offline
		{
			get
			{
				return PropertyManagerInternal.abv;
			}
			set
			{
				PropertyManagerInternal.abv = value;
				SetValue("Offline", value);
			}
		}
		/// <summary>
		/// Sets or returns the Other
		/// </summary>
		[DisplayName("Other")]
		[Category("")]
		[Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string Other
		{
			get
			{
				return PropertyManagerInternal.jg;
			}
			set
			{
				// The semicolon-separated list is stored as a single value under "Other". This
				// class does not split it into separate keys, so its entries do not reach
				// UndocumentedProperties.
				PropertyManagerInternal.jg = value;
				SetValue("Other", value);
			}
		}
		/// <summary>
		/// Sets or returns the Page Size
		/// </summary>
		[DisplayName("Pagesize")]
		[Category("")]
		[Description("Specifies the maximum number of results to return from Couchbase, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
		[DefaultValue(1000)]
		[RefreshProperties(RefreshProperties.All)]
		public int Pagesize
		{
			get
			{
				return PropertyManagerInternal.F;
			}
			set
			{
				// The display name and the SetValue key are "Pagesize" as one word. After
				// whitespace is removed and the text lowercased, the normalized key is "pagesize".
				PropertyManagerInternal.F = value;
				SetValue("Pagesize", value);
			}
		}
		/// <summary>
		/// Sets or returns the Password
		/// </summary>
		[DisplayName("Password")]
		[MyBrowsable]
		[Category("Authentication")]
		[Description("Specifies the password of the authenticating user account.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		public string Password
		{
			get
			{
				return PropertyManagerInternal.jT;
			}
			set
			{
				// As with the other masked fields, the value is stored in plain text in the base
				// dictionary and in the user-input store.
				PropertyManagerInternal.jT = value;
				SetValue("Password", value);
			}
		}
		/// <summary>
		/// Sets or returns the Periods Separator
		/// </summary>
		[DisplayName("Periods Separator")]
		[Category("")]
		[Description("The character or characters used to denote hierarchy.")]
		[DefaultValue(".")]
		[RefreshProperties(RefreshProperties.All)]
		public string PeriodsSeparator
		{
			get
			{
				return PropertyManagerInternal.jP;
			}
			set
			{
				PropertyManagerInternal.jP = value;
				SetValue("Periods Separator", value);
			}
		}
		/// <summary>
		/// Sets or returns the Proxy Auth Scheme
		/// </summary>
		[DisplayName("Proxy Auth Scheme")]
		[Category("Proxy")]
		[Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
		[DefaultValue("BASIC")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CouchbaseConnectionStringBuilderConverter))]
                [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        public string ProxyAuthScheme
		{
			get
			{
				return PropertyManagerInternal.jR;
			}
			set
			{
				// The six listed schemes are offered by the converter only; the setter stores any
				// string.
				PropertyManagerInternal.jR = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}
		/// <summary>
		/// Sets or returns the Proxy Auto Detect
		/// </summary>
		[DisplayName("Proxy Auto Detect")]
		[Category("Proxy")]
		[Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		public bool ProxyAutoDetect
		{
			get
			{
				return PropertyManagerInternal.abw;
			}
			set
			{
				PropertyManagerInternal.abw = value;
				SetValue("Proxy Auto Detect", value);
			}
		}
		/// <summary>
		/// Sets or returns the Proxy Exceptions
		/// </summary>
		[DisplayName("Proxy Exceptions")]
		[Category("Proxy")]
		[Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyExceptions
		{
			get
			{
				return PropertyManagerInternal.je;
			}
			set
			{
				PropertyManagerInternal.je = value;
				SetValue("Proxy Exceptions", value);
			}
		}
		/// <summary>
		/// Sets or returns the Proxy Password
		/// </summary>
		[DisplayName("Proxy Password")]
		[Category("Proxy")]
		[PasswordPropertyText(true)]
		[Description("The password associated with the user specified in the ProxyUser connection property.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyPassword
		{
			get
			{
				return PropertyManagerInternal.jU;
			}
			set
			{
				// The password is stored in plain text like any other value; only the designer
				// hides it.
				PropertyManagerInternal.jU = value;
				SetValue("Proxy Password", value);
			}
		}
		/// <summary>
		/// Sets or returns the Proxy Port
		/// </summary>
		[DisplayName("Proxy Port")]
		[Category("Proxy")]
		[Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
		[DefaultValue(80)]
		[RefreshProperties(RefreshProperties.All)]
		public int ProxyPort
		{
			get
			{
				return PropertyManagerInternal.abx;
			}
			set
			{
				// The default 80 is an int; any value, including zero or a negative number, is
				// passed on unchanged.
				PropertyManagerInternal.abx = value;
				SetValue("Proxy Port", value);
			}
		}
		/// <summary>
		/// Sets or returns the Proxy Server
		/// </summary>
		[DisplayName("Proxy Server")]
		[Category("Proxy")]
		[Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyServer
		{
			get
			{
				return PropertyManagerInternal.jC;
			}
			set
			{
				PropertyManagerInternal.jC = value;
				SetValue("Proxy Server", value);
			}
		}
		/// <summary>
		/// Sets or returns the Proxy SSLType
		/// </summary>
		[DisplayName("Proxy SSL Type")]
		[Category("Proxy")]
		[Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
		[DefaultValue("AUTO")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CouchbaseConnectionStringBuilderConverter))]
                [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
        public string ProxySSLType
		{
			get
			{
				return PropertyManagerInternal.jx;
			}
			set
			{
				// "AUTO,ALWAYS,NEVER,TUNNEL" are the converter's choices; this setter does not
				// check against them.
				PropertyManagerInternal.jx = value;
				SetValue("Proxy SSL Type", value);
			}
		}
		/// <summary>
		/// Sets or returns the Proxy User
		/// </summary>
		[DisplayName("Proxy User")]
		[Category("Proxy")]
		[Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyUser
		{
			get
			{
				return PropertyManagerInternal.jB;
			}
			set
			{
				PropertyManagerInternal.jB = value;
				SetValue("Proxy User", value);
			}
		}
		/// <summary>
		/// Sets or returns the Pseudo Columns
		/// </summary>
		[DisplayName("Pseudo Columns")]
		[Category("")]
		[Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string PseudoColumns
		{
			get
			{
				return PropertyManagerInternal.jv;
			}
			set
			{
				PropertyManagerInternal.jv = value;
				// The 'TableName=ColumnName;...' format holds '=' and ';'. It is stored as one
				// value here, and any quoting needed inside the outer connection string is left to
				// the composer.
				SetValue("Pseudo Columns", value);
			}
		}
		/// <summary>
		/// Sets or returns the Query Execution Timeout
		/// </summary>
		[DisplayName("Query Execution Timeout")]
		[Category("")]
		[Description("This sets the server-side timeout for the query, which governs how long Couchbase will execute the query before returning a timeout error.")]
		[DefaultValue("-1")]
		[RefreshProperties(RefreshProperties.All)]
		public string QueryExecutionTimeout
		{
			get
			{
				return PropertyManagerInternal.jh;
			}
			set
			{
				// The default is the string "-1", so no number parsing happens when it is set.
				PropertyManagerInternal.jh = value;
				SetValue("Query Execution Timeout", value);
			}
		}
		/// <summary>
		/// Sets or returns the Query Passthrough
		/// </summary>
		[DisplayName("Query Passthrough")]
		[Category("")]
		[Description("This option passes the query to the Couchbase server as is.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool QueryPassthrough
		{
			get
			{
				return PropertyManagerInternal.aby;
			}
			set
			{
				PropertyManagerInternal.aby = value;
				SetValue("Query Passthrough", value);
			}
		}
		/// <summary>
		/// Sets or returns the Readonly
		/// </summary>
		[DisplayName("Readonly")]
		[Category("")]
		[Description("Toggles read-only access to Couchbase from the provider.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool Readonly
		{
			get
			{
				return PropertyManagerInternal.abz;
			}
			set
			{
				PropertyManagerInternal.abz = value;
				SetValue("Readonly", value);
			}
		}
		/// <summary>
		/// Sets or returns the Row Scan Depth
		/// </summary>
		[DisplayName("Row Scan Depth")]
		[Category("")]
		[Description("The maximum number of rows to scan to look for the columns available in a table.")]
		[DefaultValue(100)]
		[RefreshProperties(RefreshProperties.All)]
		public int RowScanDepth
		{
			get
			{
				return PropertyManagerInternal.aca;
			}
			set
			{
				PropertyManagerInternal.aca = value;
				SetValue("Row Scan Depth", value);
			}
		}
		/// <summary>
		/// Sets or returns the RTK
		/// </summary>
		[DisplayName("RTK")]
		[Category("")]
		[Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string RTK
		{
			get
			{
				return PropertyManagerInternal.jW;
			}
			set
			{
				PropertyManagerInternal.jW = value;
				// The key is stored as text under "RTK"; this class does nothing else with it.
				SetValue("RTK", value);
			}
		}
		/// <summary>
		/// Sets or returns the Search Endpoint Port
		/// </summary>
		[DisplayName("Search Port")]
		[Category("Authentication")]
		[Description("The port or URL for connecting to the Couchbase Search Service Endpoint.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string SearchPort
		{
			get
			{
				return PropertyManagerInternal.jf;
			}
			set
			{
				PropertyManagerInternal.jf = value;
				SetValue("Search Port", value);
			}
		}
		/// <summary>
		/// Sets or returns the Server(s)
		/// </summary>
		[DisplayName("Server")]
		[Category("Authentication")]
		[Description("The address of the Couchbase server or servers to which you are connecting.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
        public string Server
		{
			get
			{
				return PropertyManagerInternal.jq;
			}
			set
			{
				// One string can hold several server addresses; this setter does not split or
				// check them.
				PropertyManagerInternal.jq = value;
				SetValue("Server", value);
			}
		}
		/// <summary>
		/// Sets or returns the SSL Client Cert
		/// </summary>
		[DisplayName("SSL Client Cert")]
		[Category("SSL")]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[Description("Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSLClientCert
		{
			get
			{
				return PropertyManagerInternal.jO;
			}
			set
			{
				PropertyManagerInternal.jO = value;
				// The multiline editor lets a designer enter certificate text across several
				// lines; it is stored as one string.
				SetValue("SSL Client Cert", value);
			}
		}
		/// <summary>
		/// Sets or returns the SSL Client Cert Password
		/// </summary>
		[DisplayName("SSL Client Cert Password")]
		[Category("SSL")]
		[PasswordPropertyText(true)]
		[Description("Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSLClientCertPassword
		{
			get
			{
				return PropertyManagerInternal.jm;
			}
			set
			{
				PropertyManagerInternal.jm = value;
				SetValue("SSL Client Cert Password", value);
			}
		}
		/// <summary>
		/// Sets or returns the SSL Client Cert Subject
		/// </summary>
		[DisplayName("SSL Client Cert Subject")]
		[Category("SSL")]
		[Description("Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.")]
		[DefaultValue("*")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSLClientCertSubject
		{
			get
			{
				return PropertyManagerInternal.jl;
			}
			set
			{
				PropertyManagerInternal.jl = value;
				SetValue("SSL Client Cert Subject", value);
			}
		}
		/// <summary>
		/// Sets or returns the SSL Client Cert Type
		/// </summary>
		[DisplayName("SSL Client Cert Type")]
		[Category("SSL")]
		[Description("Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.")]
		[DefaultValue("USER")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CouchbaseConnectionStringBuilderConverter))]
        [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
        public string SSLClientCertType
		{
			get
			{
				return PropertyManagerInternal.jN;
			}
			set
			{
				// The long candidate list is offered by the converter only; the setter stores the
				// text as given.
				PropertyManagerInternal.jN = value;
				SetValue("SSL Client Cert Type", value);
			}
		}
		/// <summary>
		/// Sets or returns the SSL Server Cert
		/// </summary>
		[DisplayName("SSL Server Cert")]
		[Category("SSL")]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSLServerCert
		{
			get
			{
				return PropertyManagerInternal.jI;
			}
			set
			{
				PropertyManagerInternal.jI = value;
				// The multiline editor can hold a whole certificate as text; it is stored without
				// any checks here.
				SetValue("SSL Server Cert", value);
			}
		}
		/// <summary>
		/// Sets or returns the Strict Comparison
		/// </summary>
		[DisplayName("Strict Comparison")]
		[Category("")]
		[Description("Adjusts how precisely to translate filters on SQL input queries into Couchbase queries. This can be set to a comma-separated list of values, where each value can be one of: date, number, boolean, or string.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string StrictComparison
		{
			get
			{
				return PropertyManagerInternal.jZ;
			}
			set
			{
				PropertyManagerInternal.jZ = value;
				// The comma-separated list of comparison kinds is stored as one string; no parsing
				// happens in the setter.
				SetValue("Strict Comparison", value);
			}
		}
		/// <summary>
		/// Sets or returns the Tables
		/// </summary>
		[DisplayName("Tables")]
		[Category("Schema")]
		[Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string Tables
		{
			get
			{
				return PropertyManagerInternal.YS;
			}
			set
			{
				PropertyManagerInternal.YS = value;
				// Like BrowsableSchemas and Views, the list is kept as one comma-separated string.
				SetValue("Tables", value);
			}
		}
		/// <summary>
		/// Sets or returns the Table Support
		/// </summary>
		[DisplayName("Table Support")]
		[Category("Schema")]
		[Description("How much effort the provider will put into discovering tables on the Couchbase server.")]
		[DefaultValue("Full")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CouchbaseConnectionStringBuilderConverter))]
                [CandidateValue("Full,Basic,None")]
        public string TableSupport
		{
			get
			{
				return PropertyManagerInternal.Yj;
			}
			set
			{
				// "Full,Basic,None" come from the converter only; this setter stores any string.
				PropertyManagerInternal.Yj = value;
				SetValue("Table Support", value);
			}
		}
	   	/// <summary>
		/// Sets or returns the Time-out
		/// </summary>
		[DisplayName("Timeout")]
		[Category("")]
		[Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
		[DefaultValue(60)]
		[RefreshProperties(RefreshProperties.All)]
		public int Timeout
		{
			get
			{
				return PropertyManagerInternal.acb;
			}
			set
			{
				PropertyManagerInternal.acb = value;
				// Zero and negative numbers are passed on as given; the 60 default applies only
				// through the DefaultValue attribute.
				SetValue("Timeout", value);
			}
		}
		/// <summary>
		/// Sets or returns the Transaction Durability
		/// </summary>
		[DisplayName("Transaction Durability")]
		[Category("")]
		[Description("Specifies how a document must be stored for a transaction to succeed. Specifies whether to use N1QL transactions when executing queries.")]
		[DefaultValue("Majority")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CouchbaseConnectionStringBuilderConverter))]
                [CandidateValue("None,Majority,MajorityAndPersistActive,PersistToMajority")]
        public string TransactionDurability
		{
			get
			{
				return PropertyManagerInternal.YY;
			}
			set
			{
				// The four durability choices are converter metadata; the setter does not check
				// them.
				PropertyManagerInternal.YY = value;
				SetValue("Transaction Durability", value);
			}
		}
		/// <summary>
		/// Sets or returns the Transaction Timeout
		/// </summary>
		[DisplayName("Transaction Timeout")]
		[Category("")]
		[Description("This sets the amount of time a transaction may execute before it is timed out by Couchbase.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string TransactionTimeout
		{
			get
			{
				return PropertyManagerInternal.Yd;
			}
			set
			{
				PropertyManagerInternal.Yd = value;
				SetValue("Transaction Timeout", value);
			}
		}
		/// <summary>
		/// Sets or returns the Type Detection Scheme
		/// </summary>
		[DisplayName("Type Detection Scheme")]
		[Category("Schema")]
		[Description("Determines how the provider builds tables and columns from the buckets found in Couchbase.")]
		[DefaultValue("DocType")]
		[RefreshProperties(RefreshProperties.All)]
		public string TypeDetectionScheme
		{
			get
			{
				return PropertyManagerInternal.YK;
			}
			set
			{
				PropertyManagerInternal.YK = value;
				// Unlike the other choice settings, this one has no TypeConverter or candidate
				// list, so designers show a plain text box and any string is stored.
				SetValue("Type Detection Scheme", value);
			}
		}
		/// <summary>
		/// Sets or returns the Update Null Values
		/// </summary>
		[DisplayName("Update Null Values")]
		[Category("")]
		[Description("Determines whether an UPDATE writes NULL values as NULL, or removes them.")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		public bool UpdateNullValues
		{
			get
			{
				return PropertyManagerInternal.u;
			}
			set
			{
				PropertyManagerInternal.u = value;
				SetValue("Update Null Values", value);
			}
		}
		/// <summary>
		/// Sets or returns the Upper Case Identifiers
		/// </summary>
		[DisplayName("Upper Case Identifiers")]
		[Category("")]
		[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool UpperCaseIdentifiers
		{
			get
			{
				return PropertyManagerInternal.acc;
			}
			set
			{
				PropertyManagerInternal.acc = value;
				SetValue("Upper Case Identifiers", value);
			}
		}
		/// <summary>
		/// Sets or returns the Use Collections For DDL
		/// </summary>
		[DisplayName("Use Collections For DDL")]
		[Category("")]
		[Description("Whether to assume that CREATE TABLE statements use collections instead of flavors. Only takes effect when connecting to Couchbase v7+ and GenerateSchemaFiles is set to OnCreate.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseCollectionsForDDL
		{
			get
			{
				return PropertyManagerInternal.M;
			}
			set
			{
				PropertyManagerInternal.M = value;
				SetValue("Use Collections For DDL", value);
			}
		}
		/// <summary>
		/// Sets or returns the User
		/// </summary>
		[DisplayName("User")]
		[MyBrowsable]
		[Category("Authentication")]
		[Description("Specifies the user ID of the authenticating Couchbase user account.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string User
		{
			get
			{
				return PropertyManagerInternal.YA;
			}
			set
			{
				// The user name is stored under "User", which normalizes to the key "user".
				PropertyManagerInternal.YA = value;
				SetValue("User", value);
			}
		}
		/// <summary>
		/// Sets or returns the User Defined Views
		/// </summary>
		[DisplayName("User Defined Views")]
		[Category("")]
		[Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string UserDefinedViews
		{
			get
			{
				return PropertyManagerInternal.Yg;
			}
			set
			{
				PropertyManagerInternal.Yg = value;
				SetValue("User Defined Views", value);
			}
		}
		/// <summary>
		/// Sets or returns the Use SSL
		/// </summary>
		[DisplayName("Use SSL")]
		[Category("SSL")]
		[Description("Whether to negotiate TLS/SSL when connecting to the Couchbase server.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseSSL
		{
			get
			{
				return PropertyManagerInternal.E;
			}
			set
			{
				PropertyManagerInternal.E = value;
				SetValue("Use SSL", value);
			}
		}
		/// <summary>
		/// Sets or returns the Use Transactions
		/// </summary>
		[DisplayName("Use Transactions")]
		[Category("")]
		[Description("Specifies whether to use N1QL transactions when executing queries.")]
		[DefaultValue("Never")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(CouchbaseConnectionStringBuilderConverter))]
                [CandidateValue("Never,Always,Explicit")]
        public string UseTransactions
		{
			get
			{
				return PropertyManagerInternal.YT;
			}
			set
			{
				// "Never,Always,Explicit" are the converter's choices only; the setter stores
				// whatever text it receives.
				PropertyManagerInternal.YT = value;
				SetValue("Use Transactions", value);
			}
		}
		/// <summary>
		/// Sets or returns the Validate JSON Parameters
		/// </summary>
		[DisplayName("Validate JSON Parameters")]
		[Category("")]
		[Description("Allows the provider to validate that string parameters are valid JSON before sending the query to Couchbase.")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		public bool ValidateJSONParameters
		{
			get
			{
				return PropertyManagerInternal.H;
			}
			set
			{
				PropertyManagerInternal.H = value;
				SetValue("Validate JSON Parameters", value);
			}
		}
		/// <summary>
		/// Sets or returns the Verbosity
		/// </summary>
		[DisplayName("Verbosity")]
		[Category("Logging")]
		[Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
		[DefaultValue("1")]
		[RefreshProperties(RefreshProperties.All)]
		public string Verbosity
		{
			get
			{
				return PropertyManagerInternal.YP;
			}
			set
			{
				// The 1 to 5 range in the description is not enforced; the value is a string such
				// as "1" and is stored as given.
				PropertyManagerInternal.YP = value;
				SetValue("Verbosity", value);
			}
		}
		/// <summary>
		/// Sets or returns the Browsable Views
		/// </summary>
		[DisplayName("Views")]
		[Category("Schema")]
		[Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string Views
		{
			get
			{
				return PropertyManagerInternal.YR;
			}
			set
			{
				// The display name is "Views", so SetValue stores the value under "Views" and the
				// normalized key is "views".
				PropertyManagerInternal.YR = value;
				SetValue("Views", value);
			}
		}
		/// <summary>
		/// Sets or returns the Web Console Port
		/// </summary>
		[DisplayName("Web Console Port")]
		[Category("Authentication")]
		[Description("The port or URL for connecting to the Couchbase Web Console.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string WebConsolePort
		{
			get
			{
				return PropertyManagerInternal.Ye;
			}
			set
			{
				// Like the other port properties, this takes either a port number or a URL as
				// plain text, with no parsing.
				PropertyManagerInternal.Ye = value;
				SetValue("Web Console Port", value);
			}
		}
		/// <summary>
		/// Gets or sets the invariant culture version of the connection string
		/// builder
		/// </summary>
		public override object this[string key] {
			get {
				object value = null;
				// TryGetValue strips whitespace and lowercases the key first, so "Auth Scheme",
				// "authscheme" and "AUTH SCHEME" all resolve to the same entry.
				if (TryGetValue(key, out value)) {
					return value;
				} else {
					// A key that neither the manager nor the undocumented rules recognize raises
					// ArgumentException instead of returning null. A listed undocumented key that
					// was never set still returns null.
					throw InvalidKeyword(key);
				}
			}
			set {
				// Both the typed path and the undocumented path go through TrySetValue, so the
				// same normalization and priority apply as for reads.
				bool success = TrySetValue(key, value);
				if (!success) {
					// A rejected key throws, so a connection string containing an unknown keyword
					// fails as a whole when assigned.
					throw InvalidKeyword(key);
				}
			}
		}

		/// <summary>
		/// Resets the ConnectionString object completely.
		/// </summary>
		public override void Clear() {
            // The manager resets its own values, and both side stores are dropped so they are
            // lazily recreated empty. base.Clear empties the base dictionary too.
            base.Clear();
            this.PropertyManagerInternal.c();
            // Only the two side stores are dropped. The cached Keys list and the fixed
            // undocumented list stay, and the manager instance itself is kept.
            _undocumentedProperties = null;
			_userInputProperties = null;
		}

		/// <summary>
		/// Removes the specified key from the ConnectionString object.
		/// </summary>
		/// <param name="key">The key to remove.</param>
		public override bool Remove(string key) {
			// The undocumented store is checked first, using the same normalized form TrySetValue
			// stored under. A hit returns true at once without touching the base dictionary or the
			// manager.
			if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
				return true;
			}
			// When h yields a non-empty name, that name replaces the caller's key for the next
			// steps. Otherwise the original, unnormalized key is used as given.
			string displayName = PropertyManagerInternal.h(regex.Replace(key, string.Empty).ToLowerInvariant());
			key = string.IsNullOrEmpty(displayName) ? key : displayName;
			// True comes back only when both the base dictionary and the manager report a removal.
			// If the base removes the entry but the manager call returns false, the result is
			// false even though the base entry is gone.
			if (base.Remove(key)) {
				 if (this.PropertyManagerInternal.i(key)) {
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Supports indicating whether the keyword exists in the <see cref="CouchbaseConnectionStringBuilder"/>.
        /// </summary>
        /// <param name="keyword">The keyword to check.</param>
        public override bool ContainsKey(string keyword) {

			// The manager is asked first and the base dictionary second. The undocumented store is
			// not consulted, so a key kept only there can be absent here while TryGetValue still
			// resolves it.
			if(PropertyManagerInternal.J(keyword)) {
				return true;
			} else
			 	return base.ContainsKey(keyword);
        }

		/// <summary>
		/// Matches any run of whitespace. Replacing it with nothing turns "Auth Scheme" into
		/// "AuthScheme", which lowercasing then makes "authscheme", the form used for all lookups.
		/// </summary>
		private static Regex regex = new Regex("\\s+");
        /// <summary>
        /// Sets the value associated with the provided key.
        /// </summary>
        /// <param name="key">Input key.</param>
        /// <param name="value">Value to set.</param>
        private void SetValue(string key, Object value) {
			// The base dictionary keeps the display name with its spaces, such as "Auth Scheme".
			// Values are turned to text with the current culture here, unlike the invariant
			// formatting of the ConnectionString getter. A null value is passed to the base as
			// null.
			base[key] = value == null ? null : Convert.ToString(value);

			// The user-input store gets the normalized key, such as "authscheme", matching what
			// TrySetValue and TryGetValue use, and not the display name used for the base
			// dictionary.
			var valueKey = regex.Replace(key, string.Empty).ToLowerInvariant();
			// The raw value is passed, not the converted string, so the store sees the original
			// bool or int.
			UserInputProperties.t(valueKey, value);
		}

		/// <summary>
		/// Exception helper method to throw an argument exception.
		/// </summary>
		/// <param name="keyword">A keyword.</param>
		/// <exception cref="ArgumentException">Keyword is not supported."</exception>
		private Exception InvalidKeyword(string keyword) {
			// The exception is returned, not thrown, so the indexer's throw statement and stack
			// trace point at the caller.
			return new System.ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", keyword));
		}

		/// <summary>
		/// Sets the value for the given key, keeping undocumented properties separately.
		/// </summary>
		/// <param name="key">The input key.</param>
		/// <param name="value">The value to set.</param>
		/// <returns>Whether the key was accepted.</returns>
		private bool TrySetValue(string key, object value) {
			// After this step, a key such as "Cache Location" becomes "cachelocation". The same
			// step in Remove and TryGetValue keeps all three in step.
			key = regex.Replace(key, string.Empty).ToLowerInvariant();

			// The manager gets the first chance at every key. A name the manager accepts is never
			// stored in UndocumentedProperties, even if it is also on the undocumented list.
			if (PropertyManagerInternal.i(key, value)) {
				// The name from h becomes the SetValue key, so a value set through the indexer
				// reaches the base dictionary under the same name a typed setter would use.
				var sanitizedName = PropertyManagerInternal.h(key);

				// An empty name is refused, so the indexer throws for it
				// even though the manager accepted the key.
				if (string.IsNullOrEmpty(sanitizedName)) {
					return false;
				}
				// SetValue stores the value in the base dictionary and the user-input store. The
				// manager already holds it from the call above, so it is not written there twice.
				SetValue(sanitizedName, value);
				return true;
			} else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
				// Setting an existing key overwrites it, so repeated writes to one key keep only
				// the last. Convert.ToString turns a null value into an empty string, so a stored
				// undocumented value is never null.
				if (UndocumentedProperties.ContainsKey(key)) {
					UndocumentedProperties[key] = Convert.ToString(value);
				} else {
					// A new key is added only after the lookup above misses, so Add never meets a
					// duplicate and never throws for one.
					UndocumentedProperties.Add(key, Convert.ToString(value));
				}
				return true;
			}
			// Any other key returns false, and the indexer turns that into ArgumentException.
			return false;
		}

		/// <summary>
		/// Gets the value for the requested key.
		/// Includes handling of undocumented properties used internally by the provider.
		/// </summary>
		/// <param name="key">The input key.</param>
		/// <param name="value">The output value.</param>
		/// <returns>Whether the value was retained.</returns>
		public override bool TryGetValue(string key, out Object value) {
			// Normalization matches TrySetValue, so a key written as "Char Set" or "CHARSET" finds
			// the entry stored as "charset".
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			value = null;
			// The manager is asked first, so for a name it knows, its answer wins over anything in
			// the undocumented store.
			if (PropertyManagerInternal.P(key, out value)) {
				return true;
			} else if (ProviderUndocumentedPropertyList.Contains(key)) {
				// A listed name reports success even when nothing was ever stored, so the value is
				// null but the lookup still succeeds. For example, "charset" on a new builder
				// gives true with a null value.
				if (UndocumentedProperties.ContainsKey(key)) {
					value = UndocumentedProperties[key];
				} else {
					value = null;
				}
				// Listed names always succeed here, so the indexer getter never throws for them.
				return true;
			} else if(key.StartsWith("_persist_")) {
				// A "_persist_" key returns its stored value, or null when none was stored.
				value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
				return true;
			} else {
				// Any name that is neither known to the manager, nor on the fixed list, nor starts
				// with "_persist_" fails, and the indexer turns that into ArgumentException.
				return false;
			}
		}
	}
}
