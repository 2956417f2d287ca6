using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace SapConnector {
	/// <summary>
	/// Connection to SAP that resolves schema scripts, executes them and caches
	/// the resulting metadata.
	/// </summary>
	internal partial class CacheConnection : IRowCounter, ITableEditor {
		/// <summary>
		/// The cache database described by the cache connection properties.
		/// </summary>
		internal DatabaseCache PrimaryDatabase = null;
		/// <summary>
		/// A secondary cache database.
		/// </summary>
		internal DatabaseCache SecondaryDatabase = null;
		/// <summary>
		/// The database that holds metadata for design-time integration.
		/// </summary>
		internal DatabaseCache MetadataDatabase = null;
		/// <summary>
		/// The database used for temporary tables.
		/// </summary>
		internal DatabaseCache TempDatabase = null;
		/// <summary>
		/// Loads metadata definitions for this connection.
		/// </summary>
		internal MetadataLoader metadataLoader = null;
		/// <summary>
		/// The writer of the replication change log.
		/// </summary>
		private TextWriter replicationLog = null;

		/// <summary>
		/// The cache of query results.
		/// </summary>
		internal QueryResultCache queryResultCache = null;
		/// <summary>
		/// Name of the cache file. GetCacheConnection appends it to a cache location that is a
		/// directory, and GetCacheDatabasePath appends it to the resolved location.
		/// </summary>
		private string cacheFileName = "cache.db";
		/// <summary>
		/// The state of the next page to retrieve, where applicable.
		/// </summary>
		internal PagingState pagingState = null;
		/// <summary>
		/// Created in Open. CreateResultCallback dereferences it, so metadata readers can only be
		/// made after Open has run.
		/// </summary>
		private SchemaTableProvider schemaProvider = null;

		/// <summary>
		/// Created by InitializeDriver during Open. ExecuteRequest calls Open while this is null,
		/// and every request, page and schema query runs through it.
		/// </summary>
		internal RequestSession requestSession = null;
		/// <summary>
		/// Set as the last step of Open and cleared by ResetState. Close only runs the disconnect
		/// script and the reset while it is true.
		/// </summary>
		private bool isOpen = false;

		/// <summary>
		/// Only returned by IsInitialized.
		/// </summary>
		private bool queryAnalyzerEnabled = false;
		/// <summary>
		/// Becomes true when GetCacheConnection derives the cache path itself because no cache
		/// location was configured.
		/// </summary>
		private bool usesDefaultCacheLocation = false;
		/// <summary>
		/// Replaced at the end of each ExecuteRequest with the result info taken from that
		/// request's sink.
		/// </summary>
		private ColumnInfo2 lastResultInfo = null;
		/// <summary>
		/// Empty until Open builds it from the cache-key properties. SetConnectionProperty rebuilds
		/// it only while it is nonempty, so properties set before Open cause no rebuilds. Changes
		/// made after Open move this connection to another entry of the shared table cache pool.
		/// </summary>
		private string connectionKey = "";
		/// <summary>
		/// Handed in through SetConnectionListener; ReleaseResources releases it and then clears
		/// it.
		/// </summary>
		private RecordBase connectionListener = null;
		/// <summary>
		/// Keys are lowercase with whitespace removed, as SetConnectionProperty stores them.
		/// ResetConnectionState replaces the map with an empty one, so a reset connection must be
		/// configured again before it is reopened.
		/// </summary>
		private TableMap<string, string> properties = new TableMap<string, string>();

		/// <summary>
		/// Set together with lastSql by SetLastResults, and read by LogLastResults and
		/// GetLastResultSet.
		/// </summary>
		private ColumnSet<ColumnInfo2> lastResults = null;
		/// <summary>
		/// Per-instance schema cache, used when the schema cache duration is 0. Its entries are
		/// read with a fixed 7200-second window, and ExpireSchemaCaches passes it 7200 on every
		/// column load.
		/// </summary>
		internal TableCache schemaCache = new TableCache();
		public string lastSql = null;	// the command text related to the last query

		/// <summary>
		/// Gets or sets the handler for query results.
		/// </summary>
		public RequestHandler commandHandler = null;

		/// <summary>
		/// Gets or sets the change tracker for query results.
		/// </summary>
		public ChangeTracker commandExtension = null;

		/// <summary>
		/// Gets or sets the extension handler for query results.
		/// </summary>
		public ExtensionHandler extension = null;

		/// <summary>
		/// -1 means no limit. ExecuteRequest recomputes rowLimitReached after every request and
		/// sets it only for READER commands whose results exceed this value.
		/// </summary>
		public int rowLimit = -1;
		public bool rowLimitReached = false;

		// logging support
		public long startTicks = 0;
		/// <summary>
		/// Taken at the start of each ExecuteRequest. TracePage measures page times from it, while
		/// the final summary measures from startTicks.
		/// </summary>
		public long requestStartTicks = 0;
		/// <summary>
		/// TracePage adds every page of a query to this total and compares it with the current page
		/// size to decide whether to log a page line.
		/// </summary>
		public long totalRowCount = 0;
		public int logLevel = 2;
		/// <summary>
		/// Timestamp with milliseconds, set by EditTable. EditFlag uses it to find the .log.tmp
		/// file and to name the final .log file, so the two must run in that order for each change
		/// set.
		/// </summary>
		private string changeSetName = "";

		/// <summary>
		/// Null until the first MapIgnoredType call, which fills it once from the ignoretypes
		/// property; later changes to that property are not seen.
		/// </summary>
		private ColumnSet<string> ignoredTypes = null;
		/// <summary>
		/// -1 means the maxprecision property has not been read yet. After the first read, 0 means
		/// unset, and a positive value overrides the size of decimal, double and float columns.
		/// </summary>
		private int maxPrecision = -1;

		/// <summary>
		/// Cached copy of the _userconnection property used in log lines. Once read, it keeps its
		/// value even after Open assigns a new id.
		/// </summary>
		private string userConnectionId = null;

		/// <summary>
		/// Optional edition text added to the open and failure messages of OpenWithDiagnostics.
		/// </summary>
		private string edition = null;

		/// <summary>
		/// Filled by GetSysConnectRows from the column references of the current query, keyed by
		/// upper-case name, and read through FindCachedTable.
		/// </summary>
		private TableMap<string, ColumnDefinition> cachedTables = new TableMap<string, ColumnDefinition>();
		/// <summary>
		/// Filled by GetSysConnectRows from the constant columns of the current query, keyed by
		/// upper-case name, and read through FindCachedProcedure.
		/// </summary>
		private TableMap<string, ConstantSpec> cachedProcedures = new TableMap<string, ConstantSpec>();

		/// <summary>
		/// Created lazily by GetSchemaProvider from the schema name and cleared by ResetState, so a
		/// schema changed after a reset is used on the next lookup.
		/// </summary>
		private StringCacheRegistry schemaRegistry = null;

		/// <summary>
		/// Created by InitializeFunctions near the end of Open. GetSysConnectRows and
		/// ExecuteRequest pass it into the query objects.
		/// </summary>
		internal FunctionRegistry functionRegistry = null; // for tracking SCOPE_IDENTITY()
		/// <summary>
		/// Default value; Open replaces it when the emptyvaluemode property is present.
		/// </summary>
		internal ValueModeSetting emptyValueMode = ValueModeSetting.L;	// default
		/// <summary>
		/// Default value; Open replaces it when the nullvaluemode property is present.
		/// </summary>
		internal ValueModeSetting nullValueMode = ValueModeSetting.v; // default
		/// <summary>
		/// Passed to LA.H().c at the end of Open and to LA.H().M in ResetState, so registration and
		/// removal use the same key for this instance.
		/// </summary>
		internal string instanceKey = LH.o();

		/// <summary>
		/// Created in Open; RefreshOAuthIfNeeded skips the refresh while it is null.
		/// </summary>
		internal OAuthHelper oauthHelper = null;
		/// <summary>
		/// Set by SetupLogFile when a log file is configured or a trace listener is present.
		/// CountRows writes to the file only while this is non-null, and Close passes it to
		/// TraceWriter.j and then clears it.
		/// </summary>
		private string logFileKey = null; // the log file for this connection.
		/// <summary>
		/// Set by ExecuteRequest when the handler's query returns a non-null Pq().
		/// </summary>
		private bool hasEmbeddedProcedure = false;
		/// <summary>
		/// -1 while the querycache property is absent. Open parses the property and attaches a
		/// shared query result cache only for positive values.
		/// </summary>
		internal int queryCacheSize = -1;

		// schema cache duration in seconds. defaults to 1 hour
		internal int schemaCacheSeconds = 3600;

		internal bool enhancedSqlFlag = false;
		/// <summary>
		/// When set, CountRows forwards messages to it but drops those above the verbosity level.
		/// </summary>
		private TraceSink traceSink = null;
		/// <summary>
		/// When set, SetupLogFile attaches it to the log writer. If no log file is configured,
		/// SetupLogFile then uses a file named after the catalog and schema.
		/// </summary>
		private TraceListener traceListener = null;

		/// <summary>
		/// Static lock shared by every instance. It guards the table cache pool, the lock objects,
		/// the connection counter and the whole of QuerySchema, so schema listings run one at a
		/// time across all connections.
		/// </summary>
		private static object SyncRoot = new object();
		/// <summary>
		/// One lock object per upper-case table name, shared by all instances. LoadColumns calls
		/// for the same table run one at a time, while different tables load in parallel; "Orders"
		/// and "ORDERS" share a lock.
		/// </summary>
		private static TableMap<string, object> lockObjects = new TableMap<string, object>();
		/// <summary>
		/// Next id handed out by NextConnectionId. It starts at 1 and changes only under SyncRoot.
		/// </summary>
		private static long connectionCounter = 1;

		/// <summary>
		/// Indexed by connection key.
		/// </summary>
		internal static TableMap<string, TableCache> tableCachePool = new TableMap<string, TableCache>();
		/// <summary>
		/// Property key that BuildPropertyString always leaves out of connection strings and cache
		/// keys.
		/// </summary>
		public static string ConnectionObjectKey = "connectionobject";
		public static string ConnectionUidKey = "connectionuid";

		/// <summary>
		/// ToHexLiteral indexes this table with the high four bits and then the low four bits of a
		/// character's byte.
		/// </summary>
		private static char[] HexDigits = new char[] {'0', '1', '2', '3', '4', '5',
						'6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E',
						'F'};

		///<summary>
		///Getter for the Timeout property.
		///</summary>
		public int GetTimeout() {
			// Default returned when the timeout property cannot be parsed; any exception from
			// BoolParser.g is swallowed, so 15 stays.
			int timeout = 15;
			try {
				timeout = BoolParser.g(GetProperty("timeout"));
			} catch (Exception) {
			}
			return timeout;
		}

		/// <summary>
		/// Reads the property once and keeps the value, so later log lines skip the lookup.
		/// </summary>
		private string GetUserConnectionId() {
			if (userConnectionId == null) {
				userConnectionId = GetProperty("_userconnection");
			}
			return userConnectionId;
		}

		/// <summary>
		/// Gets a Boolean value that indicates whether identifiers retrieved from a data source named
		/// with all uppercase letters should be interpreted as case-insensitive for SELECT queries, effectively removing quotations from queried values.
		/// </summary>
		public bool IsUpperCaseIdentifiers() {
			bool upperCase = GetBoolProperty("UpperCaseIdentifiers", false);
			return upperCase;
		}

		/// <summary>
		/// Decides whether a property takes part in the cache key built by BuildPropertyString.
		/// With the provider setting CacheKeyProperties, the key's lowercase form only has to occur
		/// somewhere in that setting: with "url,user", "User" matches, and so would "rl". Without
		/// the setting, every property except schemacacheduration and other counts, so changing
		/// those two does not move the connection to another cache entry.
		/// </summary>
		private bool IsCacheKeyProperty(string key) {
			bool isKeyProperty = false;
			string keyProperties = OperationRegistry.SettingsReader.B("CacheKeyProperties");
			if (!CommonHelpers.IsNullOrEmpty(keyProperties)) {
				if (keyProperties.IndexOf(key.ToLower()) != -1) {
					isKeyProperty = true;
				}
			} else {
				if (!(key.ToLower().Equals("schemacacheduration") || key.ToLower().Equals("other"))) {
					isKeyProperty = true;
				}
			}
			return isKeyProperty;
		}

		/// <summary>
		/// Returns a scale only for decimal, double and float columns that have both a scale and a
		/// size; every other case returns null, so callers drop the scale. A scale above the
		/// precision is clamped to one less than the precision: size "5" with scale "7" gives "4",
		/// while size "10" with scale "2" keeps "2". Non-numeric values raise
		/// InvalidConnectionProperty.
		/// </summary>
		private string AdjustScale(string size, string scale, string dataType) {
			if (scale != null && !scale.Equals("") && size != null && !size.Equals("")) {
				dataType = dataType.ToLower();
				if (dataType.Equals("decimal") || dataType.Equals("double") || dataType.Equals("float")) {
					try {
						int scaleValue = BoolParser.g(scale);
						int precision = BoolParser.g(size);
						if (scaleValue > precision) {
							return string.Concat((precision - 1));
						}
						return scale != null ? scale : "";
					} catch (Exception) {
						throw Localizer.l("InvalidConnectionProperty", "Invalid schema configuration: The scale and size (precision) must be numeric.");
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Works in two passes. First, a missing, zero or negative size becomes
		/// GetDefaultColumnSize when the type passes the StringSlicer.j check against "string"; a
		/// non-numeric size makes int.Parse throw, the exception is swallowed and the size is kept.
		/// Then a positive maxprecision replaces the size of every decimal, double and float
		/// column, so maxprecision 18 turns a decimal of size 38 into "18".
		/// </summary>
		private string AdjustColumnSize(string size, string dataType) {
			string result = size;
			try {
				int sizeValue = 0;
				if (size != null && size.Length > 0) {
					sizeValue = int.Parse(result);
				}
				if (sizeValue <= 0 && StringSlicer.j(dataType, "string")) {
					result = string.Concat(GetDefaultColumnSize());
				}
			} catch (Exception) {
			}

			// maxPrecision is set to 0 before parsing. A rejected value therefore throws only
			// once, and later calls treat the property as unset.
			if (maxPrecision == -1) {
				string value = GetProperty("maxprecision");
				maxPrecision = 0;
				if (value != null && !value.Equals("")) {
					try {
						maxPrecision = BoolParser.g(value);
					} catch (Exception) {
						throw Localizer.l("InvalidConnectionProperty", "Incorrect value for the connection property Max Precision. It requires an integer. The following value was provided: {0}.", value);
					}
				}
			}

			if (maxPrecision > 0) {
				dataType = dataType.ToLower();
				if (dataType.Equals("decimal") || dataType.Equals("double") || dataType.Equals("float")) {
					result = string.Concat(maxPrecision);
				}
			}
			return result;
		}

		// map the types listed in Ignore Types to string
		private string MapIgnoredType(string dataType) {
			// Both sides are compared in lowercase. With ignoretypes "Date,Time", a column typed
			// "DATE" becomes "string", while "datetime" is kept because it is not listed.
			string result = dataType;
			if (ignoredTypes == null) {
				ignoredTypes = new ColumnSet<string>();
				string value = GetProperty("ignoretypes");
				if (value != null && !value.Equals("")) {
					value = value.ToLower();
					try {
						string[] types = CommonHelpers.SplitByChar(value, ',');
						for (int i = 0; i < types.Length; i++) {
							ignoredTypes.Add(types[i]);
						}
					} catch (Exception) {
						throw Localizer.l("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", value);
					}
				}
			}

			if (ignoredTypes.l() > 0) {
				if (ignoredTypes.Contains(dataType.ToLower())) {
					result = "string";
				}
			}
			return result;
		}

		/// <summary>
		/// Pool keys are lowercased, so connection keys that differ only in case share one cache.
		/// The pool is static, so all connections with the same key share cached schema. A missing
		/// entry is created under SyncRoot, so two threads cannot create two caches for the same
		/// key.
		/// </summary>
		private static TableCache GetTableCache(string key) {
			string cacheKey = key.ToLower();
			TableCache cache;
			lock (SyncRoot) {
				cache = tableCachePool.a(cacheKey);
				if (cache == null) {
					cache = new TableCache();
					tableCachePool.w(cacheKey, cache);
				}
			}
			return cache;
		}

		/// <summary>
		/// With a positive seconds value, each pooled cache is passed that value; the instance
		/// cache is always passed 7200. LoadColumns calls this with 7200 before every lookup.
		/// </summary>
		private void ExpireSchemaCaches(int seconds) {
			lock (SyncRoot) {
				if (seconds > 0) {
					foreach (string key in tableCachePool.B()) {
						tableCachePool.a(key).M(seconds);
					}
				}
				schemaCache.M(7200);
			}
		}

		///<summary>
		///Try to retrieve cached column results.
		///</summary>
		private ColumnSet<ColumnInfo2> GetCachedColumns(string cacheKey, string tableName, int duration) {
			// A nonzero duration reads the pooled cache for the connection key with that duration;
			// zero reads the instance cache with a fixed 7200 seconds. Names are upper-cased to
			// match CacheColumns. A hit goes through ColumnFactory.iL before it is returned and is
			// logged at level 5.
			ColumnSet<ColumnInfo2> columns = null;
			if (duration != 0) {
				columns = GetTableCache(cacheKey).B(tableName.ToUpper(), duration);
			} else {
				columns = schemaCache.B(tableName.ToUpper(), 7200);
			}
			if (columns != null) {
				columns = ColumnFactory.iL(columns);
				CountRows("Retrieved " + columns.l() + " cached columns of the table " + tableName + ".", 5);
			}
			return columns;
		}

		///<summary>
		///Try to retrieve a cached table or view entry.
		///</summary>
		private ColumnInfo2 GetCachedSchemaItem(string cacheKey, string name, vv kind, int duration) {
			// Only the TABLE and VIEW kinds are looked up. Other kinds, and a null or empty name,
			// return null, so QuerySchema without a pattern always goes on to the scripts. A hit
			// is rebuilt as a new RecordColumn, so callers get a separate object from the cached
			// one.
			ColumnInfo2 item = null;
			if (name != null && name.Length > 0) {
				if (kind == vv.TABLE) {
					if (duration != 0) {
						item = GetTableCache(cacheKey).Y(name.ToUpper(), duration);
					} else {
						item = schemaCache.Y(name.ToUpper(), 7200);
					}
				} else if (kind == vv.VIEW) {
					if (duration != 0) {
						item = GetTableCache(cacheKey).f(name, duration);
					} else {
						item = schemaCache.f(name.ToUpper(), 7200);
					}
				}
				if (item != null) {
					item = new RecordColumn(ColumnBuilder.H(((RecordColumn)item).t(), false));
				}
			}
			return item;
		}

		/// <summary>
		/// Cache table metadata.
		/// </summary>
		private void CacheColumns(string cacheKey, string tableName, ColumnSet<ColumnInfo2> columns, int duration) {
			// Null or empty column sets and empty table names are ignored, so a failed lookup
			// never caches an empty entry. The pooled cache always receives the columns, and the
			// instance cache receives them only when the duration is 0, which matches where
			// GetCachedColumns reads.
			if (columns != null && columns.l() != 0 && tableName != null && tableName.Length != 0) {
				TableCache cache = GetTableCache(cacheKey);
				cache.s(tableName.ToUpper(), columns);
				if (duration == 0) {
					schemaCache.s(tableName.ToUpper(), columns);
				}
				CountRows("Caching " + columns.l() + " columns of the table " + tableName + ".", 5);
			}
		}

		///<summary>
		///Cache a table or view entry.
		///</summary>
		private void CacheSchemaItem(string cacheKey, string name, ColumnInfo2 item, vv kind, int duration) {
			// Mirrors GetCachedSchemaItem: TABLE items go to the table side and VIEW items to the
			// view side of the pooled cache, plus the instance cache when the duration is 0. Other
			// kinds are not cached.
			if (item != null && name.Length != 0) {
				TableCache cache = GetTableCache(cacheKey);
				if (kind == vv.TABLE) {
					cache.p(name.ToUpper(), item);
					if (duration == 0) {
						schemaCache.p(name.ToUpper(), item);
					}
				} else if (kind == vv.VIEW) {
					cache.d(name.ToUpper(), item);
					if (duration == 0) {
						schemaCache.d(name.ToUpper(), item);
					}
				}
			}
		}

		/// <summary>
		/// Returns the quote style of identifiers, based on the configured open and close quotes.
		/// </summary>
		public QuoteStyle GetQuoteStyle() {
			// QuoteStyle.N is returned only when both provider quote settings are a backtick; any
			// other pair, including unset ones, gives QuoteStyle.x.
			string openQuote = OperationRegistry.SettingsReader.B("IdentifierOpenQuote");
			string closeQuote = OperationRegistry.SettingsReader.B("IdentifierCloseQuote");
			QuoteStyle style;
			if (CommonHelpers.EqualsIgnoreCase("`", openQuote) && CommonHelpers.EqualsIgnoreCase("`", closeQuote)) {
				style = QuoteStyle.N;
			} else {
				style = QuoteStyle.x;
			}
			return style;
		}

		///<summary>
		///Gets the 'Location' connection property, modified if the path begins with '~'.
		///</summary>
		public string GetLocation() {
			// Never returns null; an unset location yields an empty string.
			string location = GetProperty("location");
			location = ResolveHomePath(location);
			return location != null ? location : "";
		}

		///<summary>
		///Returns the location of the schema scripts, appending the schema name
		///unless the schema is SAP itself.
		///</summary>
		public string GetSchemaOrLocation() {
			// With location "C:/scripts" and schema "HR", scripts are looked up in
			// CombinePath("C:/scripts", "HR"); with schema "SAP", the location itself is used.
			string schema = GetSchemaName();
			return (StringSlicer.j(schema, "SAP")) ? GetLocation() : CommonHelpers.CombinePath(GetLocation(), schema);
		}

		///<summary>
		///Gets the location of the Log file.
		///</summary>
		public string GetLogFile() {
			string logFile = GetProperty("logfile");
			logFile = ResolveHomePath(logFile);

			return logFile == null ? "" : logFile;
		}

		/// <summary>
		/// Gets the normalizeschema connection property; false when it is not set.
		/// This property applies to the columns of a query that return "*" within the SELECT statement.
		/// With a normalized schema, columns marked as not normalized are hidden.
		/// </summary>
		public bool IsNormalizeSchema() {
			bool normalize = false;
			if (!CommonHelpers.IsNullOrEmpty(GetProperty("normalizeschema"))) {
				normalize = CommonHelpers.ParseBoolOrDefault(GetProperty("normalizeschema"), false);
			}
			return normalize;
		}

		///<summary>
		///Getter for the PseudoColumns property.
		///It represents a string of pseudocolumn declarations. For example: "MyPseudoColumn1=Value1;MyPseudoColumn2=Value2".
		///</summary>
		public string GetPseudoColumns() {
			return GetProperty("PseudoColumns");
		}

		///<summary>
		///Gets an alternative location for the provided path; none is defined.
		///</summary>
		private string GetAlternativeLocation(string path) {
			// ResolveHomePath and ResolvePath both consult this. Because it returns null, those
			// calls always go on to their other branches.
			return null;
		}

		///<summary>
		///Gets the location, adjusted if it begins with '~'.
		///</summary>
		private string ResolveHomePath(string path) {
			// A path starting with '~' is replaced only when GetAlternativeLocation supplies a
			// value; otherwise it is returned as given.
			if (path != null && path.Length > 0) {
				if (path[0] == '~') {
					string alternative = GetAlternativeLocation(path);
					if (alternative != null) {
						path = alternative;
					}
				}
			}
			return path;
		}

		/// <summary>
		/// Gets the location, falling back on the current directory if it is not set.
		/// </summary>
		internal string GetWorkingDirectory() {
			string location = GetLocation();
			return location != null ? location : System.Environment.CurrentDirectory;
		}

		/// <summary>
		/// Locates the passed-in file name.
		/// </summary>
		/// <param name="fileName">
		/// The file name, which may include its path.
		/// For example, C:\EvdeFen\SAP\SAP.Core.rsd.
		/// </param>
		/// <param name="requireExisting">Whether a file in the current directory must exist to be returned.</param>
		internal string ResolvePath(string fileName, bool requireExisting) {
			// Tries in order: empty or rooted names as given, then an alternative location, then
			// the current directory (only with requireExisting and an existing file), then the
			// current-directory path when it is a directory, and finally the folder of the
			// executing assembly. Any exception gives null. For example, "schema" with
			// requireExisting false and a schema folder in the current directory resolves to that
			// folder.
			try {
				if (CommonHelpers.IsNullOrEmpty(fileName)) {
					return fileName;
				}

				if (CommonHelpers.IsRootedPath(fileName)) {
					return fileName;
				}

				string alternative = GetAlternativeLocation(fileName);
				if (alternative != null) {
					return alternative;
				}

				string currentPath = CommonHelpers.CombinePath(System.Environment.CurrentDirectory, fileName);
				if (requireExisting && CommonHelpers.FileExists(currentPath)) {
					return currentPath;
				}

				if (CommonHelpers.IsDirectoryPath(currentPath)) {
					return currentPath;
				}

				return Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), fileName);
			} catch(Exception) {
				return null;
			}
		}

		/// <summary>
		/// Creates new cache settings, configured with values from the connection.
		/// </summary>
		private CacheSettings CreateCacheSettings() {
			// Explicit properties are applied first and cacheoptions tokens afterwards. Tokens can
			// only switch flags on, so "EnforcePrimaryKeys" in cacheoptions wins over
			// enforceprimarykeys=false. Unparsable Booleans count as false and unparsable numbers
			// as 0.
			CacheSettings settings = new CacheSettings();

			string value = GetStoresUpperCase();
			if (value != null && value.Length > 0) {
				settings.H(ParseBool(value));
			}

			value = GetStoresLowerCase();
			if (value != null && value.Length > 0) {
				settings.R(ParseBool(value));
			}

			value = GetCacheTransactionSize();
			if (value != null && value.Length > 0) {
				settings.Ha(ParseInt(value, 0));
			}

			value = GetCacheCommandTimeout();
			if (value != null && value.Length > 0) {
				settings.HH(ParseInt(value, 0));
			}

			value = GetEnforcePrimaryKeys();
			if (value != null && value.Length > 0) {
				settings.j(ParseBool(value));
			} else {
				// The provider's EnforcePrimaryKeys default applies only when the connection does
				// not set enforceprimarykeys.
				value = OperationRegistry.SettingsReader.B("EnforcePrimaryKeys");
				if (value != null && value.Length > 0) {
					settings.j(ParseBool(value));
				}
			}

			string cacheOptions = properties.a("cacheoptions");
			if (cacheOptions != null && cacheOptions.Length > 0) {
				// Whitespace is removed before splitting on commas, so "AutoCommit, DropExisting"
				// yields the tokens AutoCommit and DropExisting. Tokens that match none of the
				// names below are ignored.
				cacheOptions = CommonHelpers.RegexReplace(cacheOptions, "\\s+", "");
				string[] options = StringSlicer.l(cacheOptions, ",");
				foreach(string option in options) {
					if (StringSlicer.j(option, "AutoCommit")) {
						settings.q(true);
					} else if (StringSlicer.j(option, "AutoTruncateStrings")) {
						settings.B(true);
					} else if (StringSlicer.j(option, "AlterSchema")) {
						settings.k(true);
					} else if (StringSlicer.j(option, "WithTruncate")) {
						settings.o(true);
					} else if (StringSlicer.j(option, "DropExisting")) {
						settings.g(true);
					} else if (StringSlicer.j(option, "EnforcePrimaryKeys")) {
						settings.j(true);
					} else if (StringSlicer.j(option, "ReplaceInvalidDatesWithNull")) {
						settings.l(true);
					} else if (StringSlicer.j(option, "StoresUppercaseIdentifiers")) {
						settings.H(true);
					} else if (StringSlicer.j(option, "StoresLowercaseIdentifiers")) {
						settings.R(true);
					} else if (StringSlicer.j(option, "ContinueOnError")) {
						settings.e(true);
					} else if (StringSlicer.j(option, "TEMP") || StringSlicer.j(option, "TEMPORARY")) {
						settings.M(true);
					}
				}
			}

			return settings;
		}

		/// <summary>
		/// Sets a connection property.
		/// </summary>
		public void SetProperty(string name, string value) {
			// Same as SetConnectionProperty, including the name normalization and the connection
			// key rebuild.
			SetConnectionProperty(name, value);
		}

		/// <summary>
		/// Stores the property under a lowercase key without whitespace.
		/// </summary>
		public void SetConnectionProperty(string name, string value) {
			// "Schema Cache Duration" is stored as "schemacacheduration", which is the form
			// GetProperty and the other getters look up.
			string key = name.ToLower();
			key = CommonHelpers.RegexReplace(key, "\\s+", "");

			if (properties == null) {
				properties = new TableMap<string, string>();
			}

			// A null value stores nothing and leaves any earlier value in place.
			if (value != null) {
				string catalogProperty = OperationRegistry.SettingsReader.B("CatalogProperty");
				string schemaProperty = OperationRegistry.SettingsReader.B("SchemaProperty");
				// When the provider names its own catalog or schema property, a value set under
				// that name is also copied to "catalog" or "schema", so GetProfileSchema and the
				// defaults find it under either name.
				if (!CommonHelpers.IsNullOrEmpty(catalogProperty) && CommonHelpers.EqualsIgnoreCase(key, catalogProperty)) {
					properties.w("catalog", value);
				} else if (!CommonHelpers.IsNullOrEmpty(schemaProperty) && CommonHelpers.EqualsIgnoreCase(key, schemaProperty)) {
					properties.w("schema", value);
				}

				properties.w(key, value);

				// These checks use the original name, so only the exact lowercase "uid" and "pwd"
				// are also copied to user and password; "UID" is stored only under "uid".
				if (name.Equals("uid")) {
					properties.w("user", value);
				}
				if (name.Equals("pwd")) {
					properties.w("password", value);
				}
			}

			// Once Open has built a connection key, every change rebuilds it, so cache lookups
			// follow the current property set.
			if (!CommonHelpers.IsNullOrEmpty(connectionKey)) {
				connectionKey = BuildConnectionString(true);
			}
		}

		///<summary>
		///Gets the value associated with the connection key.
		///</summary>
		public string GetProperty(string name) {
			// Lowercases the name but does not remove whitespace, so callers must pass the compact
			// form, such as "cachelocation" rather than "Cache Location".
			string value = properties.a(name.ToLower());
			return value;
		}

		/// <summary>
		/// Perform additional property initialization.
		/// </summary>
		public void LoadNestedSettings() {
			// Order matters: other is applied first, then applicationsettings, then
			// profilesettings. A key present in more than one of them takes the value from the
			// last.
			if (properties.ContainsKey("other")) {
				LoadSettingsString(properties.a("other"));
			}
			if (properties.ContainsKey("applicationsettings")) {
				LoadSettingsString(properties.a("applicationsettings"));
			}
			if (properties.ContainsKey("profilesettings")) {
				LoadSettingsString(properties.a("profilesettings"));
			}
		}

		/// <summary>
		/// Initializes properties from a string containing key-value pairs.
		/// </summary>
		public void LoadSettingsString(string settingsText) {
			// Each pair goes through SetConnectionProperty, so nested keys are normalized and
			// aliased like top-level ones.
			NameIndex settings = ValueConverter.s(settingsText);
			KeyEnumerator keys = settings.k();
			while (keys.Cr()) {
				string key = (string)keys.CS();
				SetConnectionProperty(key, (string)settings.H(key));
			}
		}

		/// <summary>
		/// Initializes properties from the runtime settings file.
		/// </summary>
		public void LoadRuntimeSettings() {
			// Nothing happens without runtimesettings; a path to a missing file throws a
			// ConnectionException.
			string path = properties.a("runtimesettings");
			if (path == null || path.Length <= 0) {
				return;
			}

			FileHandle file = new FileHandle(path);
			if (!file.j()) {
				throw Localizer.l("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", path);
			}

			string text = CommonHelpers.ReadAllText(path);
			int start = 0;
			// These two loops find the first and last non-whitespace characters. The end loop
			// stops at start, so text made only of whitespace yields an empty range.
			for (start = 0; start < text.Length; start++) {
				char current = text[start];
				if (!(char.IsWhiteSpace(current))) {
					break;
				}
			}

			int end;
			for (end = text.Length - 1; end > start; end--) {
				char current = text[end];
				if (!(char.IsWhiteSpace(current))) {
					break;
				}
			}

			// Each line becomes one pair: "  a=1\r\nb=2\n" gives start 2 and an end at the final
			// "2", and after the replacements the text is "a=1;b=2".
			text = StringSlicer.p(text, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");

			NameIndex settings = ValueConverter.s(text);
			KeyEnumerator keys = settings.k();
			while (keys.Cr()) {
				string key = (string)keys.CS();
				SetProperty(key, (string)settings.H(key));
			}
		}

		/// <summary>
		/// Initializes defaults from the dynamic properties on the connection.
		/// </summary>
		public void LoadDynamicProperties() {
			// Only providers with the HasDynamicProperty setting have their defaults read from the
			// sys_connect inputs.
			if (!OperationRegistry.SettingsReader.f("HasDynamicProperty")) {
				return;
			}

			ColumnSet<ColumnInfo2> inputs = GetSysConnectParams();
			using (IColumnEnumerator<ColumnInfo2> enumerator = inputs.p()) {
				while (enumerator.MoveNext()) {
					ColumnInfo2 input = enumerator.Current;

					string name = input.Vi("info:name");
					if (name != null) {
						name = CommonHelpers.RegexReplace(name.ToLower(), "\\s+", "");
						// Defaults only fill names that are not set yet. They are written straight
						// into the map, so they bypass the catalog and schema aliasing and do not
						// rebuild the connection key. Open runs this after the runtime settings,
						// so user values win.
						if (!properties.ContainsKey(name)) {
							string defaultValue = input.Vi("info:default");
							properties.w(name, defaultValue != null ? defaultValue : "");
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the input parameters of the connect script.
		/// </summary>
		public ColumnSet<ColumnInfo2> GetSysConnectParams() {
			ColumnSet<ColumnInfo2> inputs = new ColumnSet<ColumnInfo2>();
			string scriptName = "sys_connect.rsd";
			// The script counts when it exists on disk under the schema location or when the
			// schema provider's p check accepts its name; otherwise an empty set is returned.
			if (CommonHelpers.FileExists(CommonHelpers.CombinePath(GetSchemaOrLocation(), scriptName)) || (GetSchemaProvider().p(scriptName))) {
				ColumnSet<ColumnInfo2> rows = GetTableInfo("sys_connect", true);
				using (IColumnEnumerator<ColumnInfo2> enumerator = rows.p()) {
					while (enumerator.MoveNext()) {
						ColumnInfo2 row = enumerator.Current;
						string type = row.Vi("info:type");

						// Only rows whose info:type passes the StringSlicer.j check against
						// "input" are kept.
						if (type != null && StringSlicer.j(type, "input")) {
							inputs.Add(row);
						}
					}
				}
			}
			return inputs;
		}

		/// <summary>
		/// The provider of the cache database.
		/// </summary>
		public string GetCacheProvider(){
			string provider = null;

			provider = GetProperty("cacheprovider");
			string result;
			// An empty or unset cacheprovider falls back to the bundled SQLite client class name,
			// which GetCacheConnection and Open compare against.
			if (provider != null && provider.Length > 0) {
				result = provider;
			} else {
				result = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
			}
			return result;
		}

		/// <summary>
		/// The connection string of the cache database; for the default provider it is built from the cache location.
		/// </summary>
		public string GetCacheConnection() {
			string connection = GetProperty("cacheconnection");
			// Only the default SQLite provider gets a derived connection string. Other providers
			// return cacheconnection as configured, and Open throws when it is empty.
			if (CommonHelpers.IsNullOrEmpty(connection) && GetCacheProvider().ToLower().Equals("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToLower())) {
				connection = GetCacheLocation();
				// A derived path is written back as cachelocation, so later calls return the same
				// path instead of probing again.
				if (CommonHelpers.IsNullOrEmpty(connection)) {
					usesDefaultCacheLocation = true;
					connection = GetCacheDatabasePath();
					SetConnectionProperty("cachelocation", connection);
				}
				// A directory gets the cache file name appended, so cachelocation "C:\cache"
				// becomes "data source=file:C:\cache\cache.db"; a file path is only prefixed.
				if (Directory.Exists(connection)) {
					connection = connection + "\\" + cacheFileName;
				}
				connection = "data source=file:" + connection;
			}
			return connection;
		}

		///<summary>
		///Ensures the existence of the location, or throws an exception.
		///</summary>
		private void EnsureLocationExists() {
			// An unset location passes. A set location must pass CommonHelpers.FileExists on its
			// full path, or Open stops here before anything else is created.
			string location = GetLocation();
			if (!CommonHelpers.IsNullOrEmpty(location)) {
				string fullPath = CommonHelpers.GetFullPathSafe(location);
				if (!CommonHelpers.FileExists(fullPath)) {
					throw Localizer.l("ConnectionException", "The file or the folder provided in the connection string does not exist. Location: {0}", location);
				}
			}
		}

		///<summary>
		///Determines the cache database path.
		///Without a location, the file is placed beside the assembly if writable,
		///or else in the application data folder.
		///</summary>
		internal string GetCacheDatabasePath() {
			EnsureLocationExists();

			string path = "";
			string location = GetLocation();
			string fullLocation = CommonHelpers.GetFullPathSafe(location);

			// With a location, the cache file always goes inside it.
			if (!CommonHelpers.IsNullOrEmpty(fullLocation)) {
				return CommonHelpers.CombinePath(fullLocation, cacheFileName);
			}

			string fileName = "cache.db";
			bool writable = false;
			FileStream probe = null;
			bool fileCreated = false;
			// When not installed in the GAC, try to place
			// the cache file together with the assembly.
			try {
				// The probe opens or creates "<assembly name>.db" beside the assembly with read
				// and write access; success shows the folder is writable.
				Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
				fileName = assembly.GetName().Name + ".db";
				// Assemblies in the global assembly cache skip the probe, so writable stays false
				// and the application data folder is used.
				if (!assembly.GlobalAssemblyCache) {
					path = ResolvePath(fileName, true);
					fileCreated = !File.Exists(path);
					probe = System.IO.File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
					writable = true;
				}
			} catch (Exception) {
				// We try with app data folder if writing failed
			} finally {
				if (probe != null) {
					probe.Close();
					try {
						// A file created only for the probe is deleted after closing, so probing
						// leaves nothing behind; an existing file is kept. Delete failures are
						// ignored.
						if (fileCreated) {
							File.Delete(path);
						}
					} catch {
					}
				}
			}

			// Fallback: the same file name inside a fixed folder under the user's application data
			// folder, created when missing. Any failure here returns an empty path.
			if (!writable) {
				try {
					string folder = Path.Combine(
						Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
						"EvdeFen");
					path = Path.Combine(folder, fileName);
					if (!Directory.Exists(folder)) {
						Directory.CreateDirectory(folder);
					}
				} catch (Exception) {
					path = "";
				}
			}

			return path;
		}

		public string GetCacheLocation() {
			string location = GetProperty("cachelocation");
			location = ResolveHomePath(location);
			return location;
		}

		private bool ParseBool(string value) {
			bool result = false;
			try {
				// Any parse failure yields false, so CreateCacheSettings and the Boolean getters
				// treat bad values as off.
				result = BoolParser.o(value);
			} catch (Exception) {
			}
			return result;
		}

		private int ParseInt(string value, int defaultValue) {
			int result = defaultValue;
			try {
				// Returns defaultValue for null or non-numeric text.
				result = int.Parse(value);
			} catch (Exception) {
			}
			return result;
		}

		public bool UseCacheMetadata() {
			bool useCache = GetBoolProperty("cachemetadata", false);
			return useCache;
		}

		public bool ReplaceInvalidDates() {
			try {
				GetBoolProperty("replaceinvaliddateswithnull", false);
			} catch (Exception) {
			}
			bool replace = false;
			return replace;
		}

		public bool AllowMultipleSyncs() {
			string value = GetProperty("enablemultiplesyncs");
			// Multiple syncs are allowed while enablemultiplesyncs is unset. Once it is set, its
			// parsed value decides, and an unparsable value disables them.
			bool allow = true;
			if (value != null && value.Length > 0) {
				allow = ParseBool(value);
			}
			return allow;
		}

		public string GetStoresUpperCase() {
			return GetProperty("storesuppercaseidentifiers");
		}

		public string GetStoresLowerCase() {
			return GetProperty("storeslowercaseidentifiers");
		}

		public string GetEnforcePrimaryKeys() {
			return GetProperty("enforceprimarykeys");
		}

		public string GetCacheTransactionSize() {
			return GetProperty("cachetransactionsize");
		}

		public string GetCacheCommandTimeout() {
			return GetProperty("cachecommandtimeout");
		}

		///<summary>
		///Gets the column size to use by default.
		///</summary>
		public int GetDefaultColumnSize() {
			// An empty or unset defaultcolumnsize falls back to 2000. AdjustColumnSize uses this
			// value for string columns that have no positive size.
			string value = properties.a("defaultcolumnsize");
			if (value == null || value.Length <= 0) {
				value = "2000"; // default
			}
			int size = ValueConverter.j(value);
			return size;
		}

		public bool IsOffline() {
			return ParseBool(GetProperty("offline"));
		}

		///<summary>
		///Returns the column schema of the provided table.
		///</summary>
		internal ColumnSet<ColumnInfo2> GetSchemaRows(string tableName) {
			return GetSchemaRowsForName(tableName);
		}

		public string GetCatalogName() {
			string catalog;

			// The provider setting CatalogProperty can name another property to read the catalog
			// from; when it is unset, "catalog" is read. A missing value becomes "", so the
			// upper-casing below needs no null check.
			string catalogProperty = OperationRegistry.SettingsReader.B("CatalogProperty");
			if (CommonHelpers.IsNullOrEmpty(catalogProperty)) {
				catalog = GetProperty("catalog");
			} else {
				catalog = GetProperty(catalogProperty);
			}

			if (CommonHelpers.IsNullOrEmpty(catalog)) {
				catalog = "";
			}

			if (IsUpperCaseIdentifiers()) {
				catalog = catalog.ToUpper();
			}

			return catalog;
		}

		public string GetSchemaName() {
			// A profile schema, which is read only when AllowMultipleSchemas is on, wins over the
			// schema property.
			string schema = GetProfileSchema();

			if (schema == null || schema.Length <= 0) {
				string schemaProperty = OperationRegistry.SettingsReader.B("SchemaProperty");
				if (CommonHelpers.IsNullOrEmpty(schemaProperty)) {
					schema = GetProperty("schema");
				} else {
					schema = GetProperty(schemaProperty);
				}
			}

			if (CommonHelpers.IsNullOrEmpty(schema)) {
				schema = "";
			}

			if (IsUpperCaseIdentifiers()) {
				schema = schema.ToUpper();
			}

			return schema;
		}

		private string GetProfileSchema() {
			// Returns "" when the provider does not allow multiple schemas. Otherwise it returns
			// schema, then profile, and null when neither is set.
			if (!OperationRegistry.SettingsReader.f("AllowMultipleSchemas")) {
				return "";
			}

			string schema = GetProperty("schema");
			if (schema == null || schema.Length <= 0) {
				schema = GetProperty("profile");
			}
			return schema;
		}

		public StringCacheRegistry GetSchemaProvider() {
			// The registry is built once from the schema name, using "SAP" when none is set, and
			// kept until ResetState clears it.
			if (schemaRegistry == null) {
				string schema = GetSchemaName();
				if (CommonHelpers.IsNullOrEmpty(schema)) {
					schema = "SAP";
				}
				schemaRegistry = StringCacheRegistry.w(schema);
			}
			return schemaRegistry;
		}

		public int GetVerbosity() {
			// Verbosity 1 applies when the property is unset or, through ParseIntOrDefault, not a
			// number.
			int verbosity = 1; // default
			try {
				string value = GetProperty("verbosity");
				if (value != null && !value.Equals("")) {
					verbosity = CommonHelpers.ParseIntOrDefault(GetProperty("verbosity"), 1);
				}
			} catch (RfcException) {
				verbosity = 1; // default
			}
			return verbosity;
		}

		public string GetMaxLogFileSize() {
			return GetProperty("maxlogfilesize");
		}

		public CacheConnection(): this((string)null){
		}

		public CacheConnection(string edition) {
			// Each instance gets a fresh id at construction. ResetConnectionState later drops it
			// with the other properties, and Open assigns a new one.
			SetProperty("_userconnection", NextConnectionId());
			this.edition = edition;
		}

		/// <summary>
		/// Ids are consecutive decimal strings, unique within the process: the first instance gets
		/// "1" and the next "2".
		/// </summary>
		private string NextConnectionId() {
			string id = "";
			lock (SyncRoot) {
				id = connectionCounter + "";
				connectionCounter++;
			}
			return id;
		}

		/// <summary>
		/// Keys are upper-cased, so table names that differ only in case share a lock. An entry is
		/// created on first request under SyncRoot and reused by later calls.
		/// </summary>
		private object GetLockObject(string name) {
			object lockObject;
			lock(SyncRoot) {
				string key = name.ToUpper();
				if (lockObjects.ContainsKey(key)) {
					lockObject = lockObjects.a(key);
				} else {
					lockObject = new object();
					lockObjects.w(key, lockObject);
				}
			}
			return lockObject;
		}

		/// <summary>
		/// Returns the columns of the table, including the configured pseudo columns.
		/// </summary>
		public ColumnSet<ColumnInfo2> GetTables(string tableName) {
			return GetTablesFor(tableName, GetPseudoColumns());
		}

		/// <summary>
		/// Returns the columns of the table.
		/// </summary>
		/// <param name="tableName">
		/// The table name.
		/// </param>
		/// <param name="pseudoColumns">
		/// A semi-colon delimited string of pseudo column declarations.
		/// For example "col1=val1;col2=val2;".
		/// </param>
		public ColumnSet<ColumnInfo2> GetTablesFor(string tableName, string pseudoColumns) {
			ColumnSet<ColumnInfo2> info = GetTableInfo(tableName, true);
			ColumnSet<ColumnInfo2> columns = BuildColumnRows(tableName, info, pseudoColumns);
			return columns;
		}

		/// <summary>
		/// Converts the info rows of a script into column rows.
		/// </summary>
		public ColumnSet<ColumnInfo2> BuildColumnRows(string tableName, ColumnSet<ColumnInfo2> info, string pseudoColumns) {
			// The pseudo column declarations are parsed once and used only to decide which INPUT
			// rows become columns.
			ColumnSet<ColumnDescriptor> pseudo = ColumnFactory.l(pseudoColumns, tableName);
			ColumnSet<ColumnInfo2> columns = new ColumnSet<ColumnInfo2>();
			ColumnSet<ColumnInfo2> keys = new ColumnSet<ColumnInfo2>();

			// ordinal advances only for columns that are kept, so ordinals stay consecutive after
			// hidden or wildcard rows are skipped.
			int ordinal = 0;
			bool normalize = IsNormalizeSchema();
			for (int i = 0; i < info.l(); i++) {
				string isList = "false";
				ColumnInfo2 row = info.j(i);
				string type = row.Vi("info:type").ToUpper();
				// && binds tighter than ||, so OUTPUT and DATA rows are always taken, while INPUT
				// rows are taken only when ColumnFactory.x accepts them against the pseudo
				// columns.
				if (type.Equals("OUTPUT") || type.Equals("DATA") || type.Equals("INPUT") && ColumnFactory.x(pseudo, row)) {
					string name = row.Vi("info:name");
					// Wildcard names containing '*' are skipped unless the caller passed exactly
					// "*=*", which GetInputParameters does to keep them.
					if (name.Contains("*") && !"*=*".Equals(pseudoColumns)) {
						continue;
					}

					// the pound sign indicates a list
					if (name.EndsWith("#")) {
						// "Items#" becomes the column "Items" with islist "true"; other names keep
						// islist "false".
						name = StringSlicer.p(name, 0, name.Length - 1);
						isList = "true";
					}

					string dataType = row.Vi("info:datatype");
					if (dataType == null || dataType.Equals("")) {
						dataType = "string";
					}
					// A missing data type defaults to string before the Ignore Types mapping.
					dataType = MapIgnoredType(dataType);

					bool isKey = CommonHelpers.ParseBoolOrDefault(row.Vi("info:iskey"), false);
					bool isReadOnly = CommonHelpers.ParseBoolOrDefault(row.Vi("info:isreadonly"), false);
					string isNullable = row.Vi("info:isnullable");
					string description = row.Vi("info:description");
					if (description == null || description.Length <= 0) {
						description = name;
					}
					string columnProperties = row.Vi("info:properties");
					string size = row.Vi("info:columnsize");
					// Size is adjusted before scale because AdjustScale compares against the
					// adjusted size: with maxprecision 18, a decimal of size 38 and scale 20 ends
					// with size "18" and scale "17".
					size = AdjustColumnSize(size, dataType);
					string scale = row.Vi("info:scale");
					scale = AdjustScale(size, scale, dataType);
					string ownedByDb = row.Vi("IsOwnedByDB");
					bool hidden = CommonHelpers.ParseBoolOrDefault(row.Vi("IsHidden"), false);
					// With normalizeschema on, a column whose info:normalized is set to anything
					// other than true is hidden as well. Hidden columns never reach the result
					// here.
					if (!hidden && normalize) {
						string normalized = row.Vi("info:normalized");
						if (!(CommonHelpers.IsNullOrEmpty(normalized)) && !CommonHelpers.ParseBoolOrDefault(normalized, true)) {
							hidden = true;
						}
					}
					if (hidden) {
						continue;
					}

					// tableName is reassigned, so once it is upper-cased it stays upper-cased for
					// the remaining rows as well.
					if (IsUpperCaseIdentifiers()) {
						tableName = tableName.ToUpper();
						name = name.ToUpper();
					}

					ColumnInfo2 column = ColumnFactory.U(GetCatalogName(), GetSchemaName(), tableName, name, size, ordinal++, dataType, isKey, isReadOnly, isNullable, description, columnProperties, scale, false, ownedByDb, hidden);
					column.mC("islist", isList);

					column.mC("info:type", type);
					if (isKey) {
						keys.Add(column);
					}

					string other = row.Vi("info:other");
					if (other != null) {
						column.mC("other", other);
					}

					string alias = row.Vi("info:alias");
					if (alias != null) {
						column.mC("alias", alias);
					}

					string required = row.Vi("info:required");
					if (required != null) {
						column.mC("required", required);
					}

					string references = row.Vi("info:references");
					if (references != null) {
						column.mC("references", references);
					}
					// Every attribute under "other:" is copied onto the column under its full
					// name.
					string[] otherNames = row.VX("other:*");
					for(int j = 0; j < otherNames.Length; j++) {
						column.mC(otherNames[j], row.Vi(otherNames[j]));
					}

					columns.Add(column);
				}
			}
			// with a composite key, no single key column is unique.
			if (keys.l() > 1) {
				using (IColumnEnumerator<ColumnInfo2> enumerator = keys.p()) {
					while (enumerator.MoveNext()) {
						ColumnInfo2 key = enumerator.Current;
						key.mC("IsUnique", "false");
					}
				}
			}
			return columns;
		}

		/// <summary>
		/// Returns all tables, views and procedures.
		/// </summary>
		public ColumnSet<ColumnInfo2> GetAllTables() {
			// Goes straight to GetSchemaMatches with the ALL kind, without the caches or the sys_
			// scripts that QuerySchema uses.
			ColumnSet<ColumnInfo2> tables = GetSchemaItemsOfKind(vv.ALL);
			return tables;
		}

		/// <summary>
		/// Returns the info rows of the script for the table.
		/// </summary>
		public ColumnSet<ColumnInfo2> GetTableInfo(string tableName, bool isRsd) {
			NameIndex parameters = new NameIndex();
			// The @info parameter makes ExecuteRequest treat the call as info-only, and INFO
			// commands also skip the OAuth refresh.
			parameters.u("@info", "1");

			string path = GetSchemaFilePath(tableName, isRsd);
			ColumnSet<ColumnInfo2> info = ExecuteQuery(path, parameters, 1, vt.INFO);
			return info;
		}

		/// <summary>
		/// Returns the info rows of the provided script.
		/// </summary>
		public ColumnSet<ColumnInfo2> GetTableMetadata(string script) {
			NameIndex parameters = new NameIndex();
			parameters.u("@info", "1");
			ColumnSet<ColumnInfo2> info = ExecuteQuery(script, parameters, 1, vt.INFO);
			return info;
		}

		/// <summary>
		/// Returns the data script of the SYS schema when the table has no script of its own.
		/// </summary>
		public string ResolveSchemaFile(string tableName, bool useSys, bool[] usedSys) {
			// Falls back to sys_data.rsd only when the table has neither a script file nor an
			// embedded script, useSys is true and ColumnFactory.w accepts the location. usedSys[0]
			// reports which path was chosen, so callers must pass an array with at least one
			// element.
			string fileName = tableName + ".rsd";
			string path = CommonHelpers.CombinePath(GetSchemaOrLocation(), fileName);
			if (!(new FileHandle(path).j() || (GetSchemaProvider().p(fileName)))
				&& useSys
				&& ColumnFactory.w(GetSchemaOrLocation(), GetSchemaProvider())) {
					usedSys[0] = true;
					return CommonHelpers.CombinePath(GetSchemaOrLocation(), "sys_data.rsd");
			} else {
				usedSys[0] = false;
				// useSys doubles as the isRsd flag here, so with useSys false the table's .rsb
				// path is returned.
				return GetSchemaFilePath(tableName, useSys);
			}
		}

		///<summary>
		///Parses the query again where needed, and throws if it cannot be processed.
		///</summary>
		public CacheQuery ValidateQuery(CacheQuery query) {
			if (query.bmg == null && CommonHelpers.IsExecCommand(query.q())) {
				query = CacheQuery.q(query.q());
			}
			// When either condition holds, the query is rebuilt from its text with CacheQuery.q.
			// After the second rebuild, a null bmg throws the query's own H() exception when there
			// is one, and a generic SQLParser error otherwise.
			if (query.u() != null && query.u().y != null) {
				query = CacheQuery.q(query.PH());
				if (query.bmg == null) {
					if (query.H() != null) {
						throw query.H();
					}
					throw new RfcException("SQLParser", "The query could not be processed.");
				}
			}
			return query;
		}

		/// <summary>
		/// Resolves the column references and constants of the query.
		/// </summary>
		public void GetSysConnectRows(CacheQuery query) {
			// Both maps are cleared on every call, so lookups only see names from the latest
			// query.
			this.cachedTables.Clear();
			this.cachedProcedures.Clear();
			ColumnSet<ColumnRule> columns = null;
			string tableName = "";

			if (query.u() != null) {
				columns = query.u().bll;
				tableName = query.u().T;
			} else if (query.Z() != null && query.Z().Q != null) {
				columns = query.Z().Q.bll;
				tableName = query.Z().Q.T;
			}

			if (columns != null) {
				ColumnSet<ColumnInfo2> tableColumns = null;
				using (IColumnEnumerator<ColumnRule> enumerator = columns.p()) {
					while (enumerator.MoveNext()) {
						ColumnRule column = enumerator.Current;
						if (column is ColumnReference) {
							// The table's raw columns are fetched once, on the first column
							// reference, and reused for the rest; with no table name they stay
							// null.
							if (tableColumns == null && !CommonHelpers.IsNullOrEmpty(tableName)) {
								tableColumns = GetColumns(tableName, SchemaTableProvider.No.Raw);
							}
							cachedTables.w(column.r.ToUpper(), ColumnDefinition.d((ColumnReference)column, functionRegistry, tableName, tableColumns));
						} else if (column.Y == ColumnKind.Constant) {
							cachedProcedures.w(column.r.ToUpper(), column.U);
						}
					}
				}
			}

			if (query.u() != null && query.u().bln != null) {
				query.u().bln.CE(functionRegistry);
			}
		}

		/// <summary>
		/// Returns the resolved column reference of the given name, or null.
		/// </summary>
		public ColumnDefinition FindCachedTable(string name){
			string key = name.ToUpper();
			if (cachedTables.ContainsKey(key)) {
				return cachedTables.a(key);
			}
			return null;
		}

		/// <summary>
		/// Returns the resolved constant of the given name, or null.
		/// </summary>
		public ConstantSpec FindCachedProcedure(string name) {
			string key = name.ToUpper();
			if (this.cachedProcedures.ContainsKey(key)) {
				return this.cachedProcedures.a(key);
			}
			return null;
		}

		/// <summary>
		/// Returns the complete path to the script file.
		/// </summary>
		public string GetSchemaFilePath(string name, bool isRsd) {
			// "Orders" becomes "<schema location>/Orders.rsd", or ".rsb" when isRsd is false. A
			// name containing any dot, such as "Orders.rsb", is used as given.
			if (name.IndexOf('.') < 0) {
				return CombinePath(GetSchemaOrLocation(), name) + (isRsd ? ".rsd" : ".rsb");
			}
			return CombinePath(GetSchemaOrLocation(), name);
		}

		///<summary>
		///Constructs a path by appending 'other' to 'self'.
		///</summary>
		public static string CombinePath(string self, string other) {
			// ("a/", "b") gives "a/b", ("a", "/b") gives "a/b", and ("", "b") gives "b". A
			// trailing "db.rsc" is also cut from self before joining.
			if (self.EndsWith("/")) {
				self = StringSlicer.p(self, 0, self.Length - 1);
			}
			if (self.EndsWith("db.rsc")) {
				self = StringSlicer.p(self, 0, self.Length - "db.rsc".Length);
			}
			if (other.StartsWith("/")) {
				return self + other;
			} else if (!CommonHelpers.IsNullOrEmpty(self)) {
				return self + "/" + other;
			}
			return other;
		}

		internal void InitializeDriver() {
			string driverPath = null;
			try {
				// The driver path is the location when it holds any .dll, otherwise its bin folder
				// when that holds one. In any other case, or on an error, the session is created
				// with a null driver path.
				string location = CommonHelpers.GetFullPathSafe(GetLocation());
				if (!CommonHelpers.IsNullOrEmpty(location)) {
					string binPath = CommonHelpers.CombinePath(location, "bin");
					if (CommonHelpers.GetFilesMatching(location, "*.dll").Length != 0) {
						driverPath = location;
					} else if (CommonHelpers.IsDirectoryPath(binPath) && CommonHelpers.GetFilesMatching(binPath, "*.dll").Length != 0) {
						driverPath = binPath;
					}
				}
			} catch (Exception) {
			}
			// ExecuteRequest checks this session to decide whether Open still has to run.
			requestSession = new RequestSession((string)null, driverPath, GetTypeResolver());
		}

		public void EditTable(string tableName, CacheTarget target, bool flag) {
			if (!IsReplicationLogEnabled()) {
				return;
			}

			// Starts a change set: the timestamp names a .log.tmp file in the replication log
			// folder, which is created if missing, and statements are appended to that file until
			// EditFlag. Nothing happens without replicationlogfolder.
			changeSetName = System.DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff");
			string folder = GetStringProperty("replicationlogfolder", "");
			new FileHandle(folder).s();
			string path = CommonHelpers.CombinePath(folder, changeSetName + ".log.tmp");
			try {
				replicationLog = new StreamWriter(path, true);
			} catch (Exception e) {
				throw new RfcException("fireBeginChangeSet", CommonHelpers.GetExceptionMessage(e));
			}
		}

		public void EditFlag(string tableName, bool commit) {
			if (!IsReplicationLogEnabled()) {
				return;
			}

			// On commit, the .log.tmp file is renamed to .log; otherwise it is deleted. Errors are
			// logged at level 0 instead of thrown, and the writer is cleared in finally, so the
			// next EditTable always opens a fresh file.
			if (replicationLog != null) {
				try {
					replicationLog.Close();
					string tempPath = CommonHelpers.CombinePath(GetStringProperty("replicationlogfolder", ""), changeSetName + ".log.tmp");
					string finalPath = CommonHelpers.CombinePath(GetStringProperty("replicationlogfolder", ""), changeSetName + ".log");
					if (commit) {
						System.IO.File.Move(tempPath, finalPath);
					} else {
						CommonHelpers.DeleteFile(tempPath);
					}
				} catch (Exception e) {
					CountRows("FireEndChangeSet: " + CommonHelpers.GetExceptionMessage(e), 0);
				} finally {
					replicationLog = null;
				}
			}
		}

		/// <summary>
		/// Shares WriteInsertOrReplace with InsertTableData, so both write the same INSERT OR
		/// REPLACE statement.
		/// </summary>
		public void ReplaceTableData(string tableName, ITableData data) {
			WriteInsertOrReplace(tableName, data); // Insert
		}

		public void InsertTableData(string tableName, ITableData data) {
			WriteInsertOrReplace(tableName, data); // Update
		}

		/// <summary>
		/// Writes an SQL INSERT OR REPLACE statement for the row that
		/// was affected on the table.
		/// </summary>
		private void WriteInsertOrReplace(string tableName, ITableData data) {
			// Skipped when no folder is set or no change set is open.
			if (!IsReplicationLogEnabled()) {
				return;
			}

			if (replicationLog != null) {
				TextBuilder columns = new TextBuilder();    // column name list
				TextBuilder values = new TextBuilder();     // values list

				// The data table holds one row per column with its ColumnName and SystemDataType,
				// and row i describes value i, so the schema order fixes the column order of the
				// statement.
				System.Data.DataTable schema = data.GetDataTable();
				for (int i = 0; i < schema.Rows.Count; i++) {
					if (i > 0) {
						values.VJ(",");
						columns.VJ(",");
					}

					DataRow row = schema.Rows[i];
					columns.VJ(row["ColumnName"] as string);
					// Columns Id and Name with values 5 and O'Neil give INSERT OR REPLACE INTO [T]
					// (Id,Name) VALUES (5,'O' || x'27' || 'Neil'), provided Id's type maps to none
					// of boolean, datetime and string.
					values.VJ(NormalizeValue(data.GetRowValue(i), ValueConverter.B(row["SystemDataType"] as Type)));
				}

				try {
					replicationLog.Write("INSERT OR REPLACE INTO [" + tableName + "] (" + columns.ToString() + ") VALUES (" + values.ToString() + ");" + CommonHelpers.NewLine);
				} catch (Exception e) {
					throw new RfcException("fireInsertOrUpdate", CommonHelpers.GetExceptionMessage(e));
				}
			}
		}

		public void AppendTableData(string tableName, ITableData data) {
			if (!IsReplicationLogEnabled()) {
				return;
			}

			if (replicationLog != null) {

				string column = null;
				string value = null;

				// Only the first schema row and the first value are used, as the single column of
				// the DELETE's WHERE clause.
				System.Data.DataRow row = data.GetDataTable().Rows[0];
				column = row["ColumnName"] as string;
				value = NormalizeValue(data.GetRowValue(0), ValueConverter.B(row["SystemDataType"] as Type));

				try {
					replicationLog.Write("DELETE FROM [" + tableName + "] WHERE " + column + "=" + value + ";" + CommonHelpers.NewLine);
				} catch (Exception e) {
					throw new RfcException("fireDelete", CommonHelpers.GetExceptionMessage(e));
				}
			}
		}

		/// <summary>
		/// Writes the SQL statement contained in the 'statement' string directly.
		/// </summary>
		public void EditIndexed(int kind, string statement) {
			// Only kind 3 is written, as the raw statement followed by a semicolon; other kinds
			// are ignored.
			if (kind == 3 && replicationLog != null && IsReplicationLogEnabled()) {
				try {
					replicationLog.Write(statement + ";" + CommonHelpers.NewLine);
				} catch (Exception e) {
					throw new RfcException("fireInfo", CommonHelpers.GetExceptionMessage(e));
				}
			}
		}

		private string NormalizeValue(object value, string dataType) {
			string text = "";
			// A null value becomes the literal NULL. Text that passes the StringSlicer.j check
			// against "NULL" is left unchanged, and so is empty text.
			if (value == null) {
				text = "NULL";
			} else {
				text = value.ToString();
			}

			if (!CommonHelpers.IsNullOrEmpty(text) && !StringSlicer.j(text, "NULL")) {
				if (CommonHelpers.IsNullOrEmpty(dataType)) {
					dataType = "string";
				} else {
					dataType = dataType.ToLower();
				}

				// Boolean text becomes 1 or 0 ("True" gives "1"); any other text in a boolean
				// column is kept.
				if (dataType.Equals("boolean")) {
					if (text.ToLower().Equals("true")) {
						text = "1";
					} else if (text.ToLower().Equals("false")) {
						text = "0";
					}
				} else if (dataType.Equals("datetime")) {
					try {
						bool isUtc = false;
						// A trailing Z marks the value as UTC before ConfigValue.q reformats it,
						// and the result is quoted like a string.
						if (text.EndsWith("Z")) {
							isUtc = true;
						}
						text = QuoteSqlString(ConfigValue.q(text, isUtc, true).x(""));
					} catch (Exception e) {
						throw new RfcException("normalizeValue", CommonHelpers.GetExceptionMessage(e));
					}
				} else if (dataType.Equals("string")) {
					// Strings are quoted; every other type, such as numbers, is written as its
					// ToString text without quotes.
					text = QuoteSqlString(text);
				}
			}

			return text;
		}

		/// <summary>
		/// Builds an SQLite string literal; quotes and control characters are written as hex literals joined with '||'.
		/// </summary>
		private string QuoteSqlString(string value) {
			// Builds the literal by switching between quoted runs and hex literals. Tab, newline,
			// carriage return, apostrophe and semicolon each become a hex literal, so no
			// apostrophe appears inside quotes and no semicolon can end the statement. "O'Neil"
			// gives 'O' || x'27' || 'Neil', and an empty string gives "".
			string separator = "||";
			string result = "";
			bool inQuote = false;
			for (int i = 0; i < value.Length; i++) {
				char current = value[i];
				switch (current) {
					case '\t':
					case '\n':
					case '\r':
					case '\'':
					case ';':
						// The open quoted run is closed before the hex literal is added.
						if (inQuote) {
							result += "' ";
							inQuote = false;
						}
						// The separator goes between pieces only, never before the first one.
						if (result.Length > 0) {
							result = result + separator + " ";
						}
						result = result + ToHexLiteral(current) + " ";
						break;
					default:
						if (!inQuote) {
							if (result.Length > 0) {
								result = result + separator + " ";
							}
							result = result + "'";
							inQuote = true;
						}
						result += current;

						break;
				}
			}
			// A value ending in ordinary characters leaves a run open, which is closed here.
			if (inQuote) {
				result = result + "'";
			}
			return result;
		}

		private string ToHexLiteral(char value) {
			// '\n' has code 10 and becomes x'0A'; only the low byte of the character is written.
			byte code = (byte)value;
			string literal = "x'" + HexDigits[(code >> 4) & 0xF] + HexDigits[code & 0xF] + "'";
			return literal;
		}

		/// <summary>
		/// Determines whether the file is an RSD script.
		/// </summary>
		protected internal bool IsRsdFile(string fileName) {
			// The extension is lowercased before the comparison, so "Orders.RSD" counts as an RSD
			// script.
			bool isRsd = GetLowerExtension(fileName).Equals(".rsd");
			return isRsd;
		}

		///<summary>
		///Returns a listing of views.
		///</summary>
		public ColumnSet<ColumnInfo2> GetViews(string pattern) {
			ColumnSet<ColumnInfo2> views = GetSchemaItems(vv.VIEW, pattern, false, false);
			return views;
		}

		///<summary>
		///Returns a listing of tables.
		///</summary>
		public ColumnSet<ColumnInfo2> GetTablesOnly(string pattern) {
			ColumnSet<ColumnInfo2> tables = GetSchemaItems(vv.TABLE, pattern, false, false);
			return tables;
		}

		/// <summary>
		/// Runs the test for verifying the connection.
		/// </summary>
		public void TestConnection() {
			// While bgl is set, the test returns at once without running any script.
			if (bgl != null) {
				return;
			}
			// try to use the SYS schema.
			string scriptName = "sys_connect.rsd";
			if (CommonHelpers.FileExists(CommonHelpers.CombinePath(GetSchemaOrLocation(), scriptName)) || (GetSchemaProvider().p(scriptName))) {
				string path = CommonHelpers.CombinePath(GetSchemaOrLocation(), scriptName);
				IRfcFunction function = null;
				// A function cached for this exact path in OperationRegistry.cachedTypes runs
				// instead of the script file. QuerySchema, GetTableColumns, Disconnect and other
				// callers repeat this lookup.
				if (OperationRegistry.cachedTypes != null && OperationRegistry.cachedTypes.ContainsKey(path)) {
					function = (IRfcFunction)DictionaryHelper.B(OperationRegistry.cachedTypes.a(path));
				}

				if (function == null) {
					ExecuteQuery(path, null, 0, vt.CONNECT);
				} else {
					ExecuteQueryWithProvider(function, null, 0, vt.CONNECT);
				}
			} else {
				throw Localizer.l("ConnectionException", "This provider does not support testing connections.");
			}
		}

		///<summary>
		///Returns the lowercase extension of the file name, an empty string if none, or null.
		///</summary>
		private string GetLowerExtension(string fileName) {
			string extension = null;
			extension = GetExtension(fileName);
			string result = extension != null ? extension.ToLower() : extension;
			return result;
		}

		///<summary>
		///Returns the extension of the file name, an empty string if none, or null.
		///</summary>
		private string GetExtension(string fileName) {
			int index;
			string extension;
			if (fileName == null) {
				extension = null;
			} else {
				// "a.b.RSD" gives ".RSD", including the dot, and "Orders" gives "".
				index = fileName.LastIndexOf('.');
				if (index == -1) {
					extension = "";
				} else {
					extension = StringSlicer.p(fileName, index, fileName.Length);
				}
			}
			return extension;
		}

		///<summary>
		///Determines whether a replication log folder is set.
		///</summary>
		private bool IsReplicationLogEnabled() {
			bool enabled = false;
			try {
				// Every replication method checks this first. Any error while reading the property
				// counts as disabled.
				enabled = !CommonHelpers.IsNullOrEmpty(GetStringProperty("replicationlogfolder", ""));
			} catch (Exception) {
			}
			return enabled;
		}

		/// <summary>
		/// Locates the value from the properties, and returns it as a Boolean.
		/// </summary>
		public bool GetBoolProperty(string name, bool defaultValue) {
			try {
				string value = properties.a(name.ToLower());
				// Empty and unparsable values both give the default.
				return value == null || value.Length <= 0 ? defaultValue : BoolParser.o(value);
			} catch (Exception) {
				return defaultValue;
			}
		}

		/// <summary>
		/// Locates the value from the properties, falling back on the default value when the key does not exist.
		/// </summary>
		public string GetStringProperty(string name, string defaultValue) {
			string value = properties.a(name.ToLower());
			// Only a missing key falls back to the default; an empty stored value is returned as
			// "".
			return value == null ? defaultValue : value;
		}

		///<summary>
		///Returns the named setting of the provider configuration.
		///</summary>
		public string GetConfigValue(string name) {
			string value = OperationRegistry.SettingsReader.B(name);
			return value;
		}

		public ColumnSet<string> GetPropertyNames() {
			ColumnSet<string> names = new ColumnSet<string>();
			KeyEnumerator keys = properties.H();
			while (keys.Cr()) {
				string key = (string)keys.CS();
				names.Add(key);
			}
			return names;
		}

		///<summary>
		///Executes the script at the provided path.
		///</summary>
		public ColumnSet<ColumnInfo2> ExecuteQuery(string script, NameIndex parameters, int method, vt commandType) {
			// OAuth tokens are refreshed before the handler sees the parameters and before the
			// request runs. Parameters may be null; ExecuteRequest replaces them.
			RefreshOAuthIfNeeded(commandType);
			if (commandHandler != null) {
				commandHandler.u(parameters);
			}
			ColumnSet<ColumnInfo2> results = ExecuteRequest(script, parameters, method, commandType);
			return results;
		}

		///<summary>
		///Executes the provided function.
		///</summary>
		public ColumnSet<ColumnInfo2> ExecuteQueryWithProvider(IRfcFunction function, NameIndex parameters, int method, vt commandType) {
			RefreshOAuthIfNeeded(commandType);
			if (commandHandler != null) {
				commandHandler.u(parameters);
			}
			ColumnSet<ColumnInfo2> results = ExecuteRequest(function, parameters, method, commandType);
			return results;
		}

		private void RefreshOAuthIfNeeded(vt commandType) {
			bool useOAuthForSchema = OperationRegistry.SettingsReader.f("UseOAuthForSchemaQuery");
			bool isSchema = commandType == vt.SCHEMA;
			bool isInfo = commandType == vt.INFO;
			bool isDisconnect = commandType == vt.DISCONNECT;
			// Info and disconnect commands never refresh tokens, and schema commands refresh them
			// only with UseOAuthForSchemaQuery. The log line masks the token values and shows only
			// the timestamp and the expiry.
			bool skip = isInfo || (isSchema && !useOAuthForSchema) || isDisconnect;
			if (!skip && oauthHelper != null && oauthHelper.l()) {
				oauthHelper.x();
				CountRows("_persist_oauthaccesstoken: [*****], _persist_oauthaccesstokensecret: [*****], _persist_token_timestamp: [" + GetProperty("_persist_token_timestamp") + "], _persist_oauthexpiresin: [" + GetProperty("_persist_oauthexpiresin") + "], _persist_oauthrefreshtoken: [*****]", 5);
			}
		}

		/// <summary>
		/// Executes the passed-in script with the supplied parameters.
		/// </summary>
		/// <param name="script">The path of a script, or a function.</param>
		/// <param name="parameters">
		/// Parameters used in the query; For example, 'Table=SalesOrder'.
		/// </param>
		/// <param name="method">
		/// The method of the request: 0 GET, 1 POST, 2 MERGE, 3 DELETE, 4 GETDELETED.
		/// </param>
		/// <param name="commandType">
		/// The type of command, which determines the resulting result set.
		/// </param>
		/// <returns>
		/// The rows of the result.
		/// </returns>
		internal ColumnSet<ColumnInfo2> ExecuteRequest(object script, NameIndex parameters, int method, vt commandType) {
			// A null parameter set is replaced, so every later step can add entries to it.
			if (parameters == null) {
				parameters = new NameIndex();
			}

			// 1. authenticate or get cached session
			if (requestSession == null) {
				// The first request on an unopened connection opens it. While Open runs,
				// InitializeDriver has already created the session before any nested request, so
				// those requests do not come back here.
				Open();
			}

			requestSession.o();

			// 2. configure the request
			((IExecutionHost)requestSession.R()).e().btp.H = true;
			((IExecutionHost)requestSession.R()).e().btp.y = true;
			bool infoOnly = false;
			requestStartTicks = dHj.x();

			// Any call that carries @info, such as GetTableInfo, makes the sink info-only.
			if (parameters.Contains("@info")) {
				infoOnly = true;
			}

			Ls sink = new Ls(requestSession.R(), infoOnly);
			requestSession.R(sink);

			if (properties != null) {

				// For CONNECT commands every connection property is copied into the parameters, so
				// sys_connect sees all settings.
				if (commandType == vt.CONNECT) {
					ColumnInfo2 info = requestSession.e();
					info.VO(requestSession.I());

					KeyEnumerator keys = properties.H();
					while (keys.Cr()) {
						string key = (string)keys.CS();
						parameters.u(key, properties.a(key));
					}
				}

				// The handler array always starts with an Lw for this connection, followed by
				// commandHandler, commandExtension and extension in that order, each only when
				// set. With a handler and an extension, for example, the array has 3 entries.
				LE[] handlers = null;
				int handlerCount = 1;

				if (commandHandler != null) {
					CacheQuery query = commandHandler.I();
					if (query.Pq() != null) hasEmbeddedProcedure = true; // we have an embedded procedure (e.g. updatemany/insertmany)
					handlerCount++;
				}

				if (commandExtension != null) {
					handlerCount++;
				}

				if (extension != null) {
					handlerCount++;
				}

				handlers = new LE[handlerCount];
				handlerCount = 0;
				handlers[handlerCount++] = new Lw(this);
				if (commandHandler != null) {
					handlers[handlerCount++] = commandHandler;
				}

				if (commandExtension != null) {
					handlers[handlerCount++] = commandExtension;
				}

				if (extension != null) {
					handlers[handlerCount++] = extension;
				}

				requestSession.k(handlers);
			}

			// Method values outside 0 to 4 add no @x-http-method parameter.
			switch (method) {
				case 0:
					parameters.u("@x-http-method", "GET");
					break;
				case 1:
					parameters.u("@x-http-method", "POST");
					break;
				case 2:
					parameters.u("@x-http-method", "MERGE");
					break;
				case 3:
					parameters.u("@x-http-method", "DELETE");
					break;
				case 4:
					parameters.u("@x-http-method", "GETDELETED");
					break;
			}

			requestSession.H(parameters);

			// 3. add any pseudo columns
			KeyEnumerator propertyKeys = properties.H();
			((RecordColumn)requestSession.I()).w(true);
			// Properties named "pseudo:<column>" become pseudo column values: "pseudo:region" sets
			// the column "region".
			while (propertyKeys.Cr()) {
				string key = (string)propertyKeys.CS();
				if (!(key.ToLower().StartsWith("pseudo:"))) {
					continue;
				}

				string column = StringSlicer.x(key, "pseudo:".Length);
				requestSession.I().mC(column, properties.a(key));
			}

			// 4. pass the schema of the query, or stop when only the schema is requested
			if (commandType == vt.READER && commandHandler != null) {
				// For READER commands the query's include flag decides what happens. A value of
				// false calls commandHandler.l(2) and, unless ResultsIncludeSchema is set, returns
				// an empty set without running any script; true clears the flag so the script runs
				// normally.
				CacheQuery query = commandHandler.I();
				if (query.u() != null && query.u().bln != null) {
					object include = query.u().bln.CA(functionRegistry);
					if (include != null) {
						if (include.Equals(false)) {
							commandHandler.l(2);
							if (OperationRegistry.SettingsReader.s("ResultsIncludeSchema", null) == null) {
								return new ColumnSet<ColumnInfo2>();
							}
						} else if (include.Equals(true)) {
							query.u().bln = null;
						}
					}
				}
				// The query's column definitions reach the script as attributes whose names end in
				// '#'. A missing size, default or autoincrement value is written as "".
				if (query.k() != null) {
					ColumnInfo2 info = requestSession.I();
					((RecordColumn)info).w(true);
					using (IColumnEnumerator<jz> columns = query.k().D.p()) {
						while (columns.MoveNext()) {
							jz column = columns.Current;
							info.mC("columnname#", column.E);
							info.mC("datatype#", column.A);
							info.mC("rsbdatatype#", column.H());
							info.mC("iskey#", column.blx + "");
							info.mC("columnsize#", column.blw != null ? column.blw : "");
							info.mC("isnullable#", column.c + "");
							info.mC("columndefault#", column.y != null ? column.y : "");
							info.mC("autoincrement#", column.W != null ? column.W : "");
						}
					}
				}
			}

			// 5. figure out what type of script to execute
			if (script is IRfcFunction) {
				requestSession.q((IRfcFunction)script);
			} else {
				string path = (string)script; // script file path (or embedded)
				// A path is declared directly when the command type is NONE or the file exists.
				// Otherwise its file name is looked up in the schema directory, then among the
				// embedded scripts, and an unknown name throws with its base name, prefixed by the
				// profile schema when one is set.
				if (commandType == vt.NONE || new FileHandle(path).j()) {
					DeclareScript(path);
				} else {
					string schemaDirectory = ResolvePath(GetSchemaOrLocation(), false); // could be embedded
					string fileName = CommonHelpers.GetFileNameFromPath(requestSession.R(), path);
					string baseName = CommonHelpers.GetFileBaseName(requestSession.R(), path);
					string fullPath = CommonHelpers.CombinePath(schemaDirectory, fileName);

					if (CommonHelpers.FileExists(fullPath)) {
						DeclareScript(fullPath);
					} else {
						string embedded = GetSchemaProvider().H(fileName);
						if (CommonHelpers.IsNullOrEmpty(embedded)) {
							string objectName = baseName;
							string profileSchema = GetProfileSchema();
							if (profileSchema != null && profileSchema.Length > 0) {
								objectName = profileSchema + "." + objectName;
							}

							throw Localizer.l("ConnectionException", "Invalid object name '{0}'.", objectName);
						}

						ExecuteScript(embedded, fileName, schemaDirectory);
					}
				}
			}

			lastResultInfo = sink.c();
			ColumnSet<ColumnInfo2> results = sink.p();

			// Client-side filtering runs only for GET requests on a script path, when the last row
			// carries filter@client and the handler names a table; commandHandler must therefore
			// be set. Any failure keeps the unfiltered rows.
			if (method == 0 && results.l() > 0
				&& !CommonHelpers.IsNullOrEmpty(results.j(results.l() - 1).Vi("filter@client"))
				&& !CommonHelpers.IsNullOrEmpty(commandHandler.Lb("Table"))
				&& script is string) {
				try {
					results = ApplyClientFilter(results, parameters, (string)script);
				} catch (Exception) {
				}
			}

			sink.M();
			requestSession.o();

			// The row-limit flag is recomputed on every request and set only for READER commands
			// over the limit.
			rowLimitReached = false;
			if (rowLimit != -1 && results.l() > rowLimit && commandType == vt.READER) {
				rowLimitReached = true;
			}

			return results;
		}

		private ColumnSet<ColumnInfo2> ApplyClientFilter(ColumnSet<ColumnInfo2> results, NameIndex parameters, string script) {
			// The filter runs on a separate, freshly opened CacheConnection that has none of this
			// connection's properties, and finally resets it whatever happens. When filtering
			// leaves nothing and the last row carried a rows@next token, the next page is fetched
			// through ExecutePage instead.
			CacheConnection connection = new CacheConnection();
			try {
				connection.Open();
				if (parameters == null) {
					parameters = new NameIndex();
				}

				RequestSession session = new RequestSession((string)null, (string)null, GetTypeResolver());
				session.k(new Lw[] { new Lw(connection) });
				jK filter = new jK(session.R());
				PagingState paging = new PagingState();
				paging.n = results.j(results.l() - 1).Vi("rows@next");
				if (paging.n == null) {
					paging.n = "";
				}
				parameters.u("rows@next", paging.n);
				paging.blc = parameters;
				paging.P = script;
				paging.L = commandHandler;
				ColumnSet<ColumnInfo2> filtered = FilterResults(results, filter, commandHandler.Lb("Table"));
				if ((filtered == null || filtered.l() == 0) && !CommonHelpers.IsNullOrEmpty(paging.n)) {
					filtered = ExecutePage(paging);
				}
				return filtered;
			} finally {
				connection.ResetState();
			}
		}

		private ColumnSet<ColumnInfo2> FilterResults(ColumnSet<ColumnInfo2> results, jK filter, string tableName) {
			// Uses PrimaryDatabase's driver, so a cache database must exist. The filter expression
			// comes from the last row's filter@client value.
			results = filter.r(results, GetSchemaRowsForName(tableName), tableName, results.j(results.l() - 1).Vi("filter@client"), PrimaryDatabase.GetDriver());
			filter.w(tableName);
			return results;
		}

		/// <summary>
		/// The embedded script text is loaded into the session's execution context, with the
		/// location set, and runs from there.
		/// </summary>
		private void ExecuteScript(string script, string fileName, string directory) {
			ITableConnection connection = requestSession.R();
			ExecutionContext context = ((IExecutionHost)connection).e();
			dbs loader = new dbs((string)null);
			context.qf().D = true;
			context.qf().m = GetLocation();
			loader.o(directory, fileName, script, null, null);
			loader.g(context);
		}

		private void DeclareScript(string path) {
			ITableConnection connection = requestSession.R();
			((IExecutionHost)connection).VL(path);
		}

		///<summary>
		/// Clears the state of the next page.
		///</summary>
		public void ResetPaging(){
			pagingState = null;
		}

		///<summary>
		///Returns a formatted key segment of this connection.
		///Used for schema lookup and caching.
		///</summary>
		internal string BuildConnectionString(bool forCacheKey) {
			string connectionString = BuildPropertyString(forCacheKey, false);
			return connectionString;
		}

		/// <summary>
		/// Keys are sorted, so the same properties always give the same string whatever order they
		/// were set in. Empty values and connectionobject are left out. Cache keys also leave out
		/// names starting with '_', such as _userconnection, and properties that IsCacheKeyProperty
		/// rejects. The output looks like catalog="C";user="u".
		/// </summary>
		internal string BuildPropertyString(bool forCacheKey, bool mask) {
			TextBuilder builder = new TextBuilder();

			ColumnIndex keys = new ColumnIndex();
			KeyEnumerator enumerator = properties.H();
			while (enumerator.Cr()) {
				string key = (string)enumerator.CS();
				keys.Add(key);
			}

			keys.Sort();
			for (int i = 0; i < keys.w(); i++) {
				string key = (string)keys.s(i);
				string value = properties.a(key);
				if (value.Equals("") || key.Equals(ConnectionObjectKey)) {
					continue;
				}

				if (forCacheKey && key.StartsWith("_")) {
					continue;
				}
				if (forCacheKey && !IsCacheKeyProperty(key)) {
					continue;
				}
				if (mask) {
					value = CommonHelpers.MaskValue(key, value);
				}

				// Values are wrapped in double quotes with inner quotes doubled, so a"b becomes
				// "a""b".
				value = "\"" + value.Replace("\"", "\"\"") + "\"";

				if (builder.f() > 0) {
					builder.VJ(";");
				}

				builder.VJ(CommonHelpers.FormatWithArgs("{0}={1}", new string[] { key, value }));
			}

			string result = builder.ToString();
			return result;
		}

		public void PrepareNextPage(ColumnInfo2 lastRow, NameIndex parameters, string script, RequestHandler handler) {
			string next = lastRow.Vi("rows@next");
			// A page is queued only when rows@next is nonempty and differs from the current token,
			// so a source that repeats its token ends paging instead of looping. The token is also
			// written into the shared parameters object for the next request.
			if (next != null && !next.Equals("") && !(pagingState != null && next.Equals(pagingState.n))) {
				parameters.u("rows@next", next);
				PagingState paging = new PagingState();
				paging.n = next;
				paging.blc = parameters;
				paging.L = handler;
				paging.P = script;
				pagingState = paging;
			} else {
				pagingState = null;
			}
		}

		public ColumnSet<ColumnInfo2> GetTableSchemaFor(vv kind, string pattern) {
			ColumnSet<ColumnInfo2> items = GetSchemaItems(kind, pattern, false, false);
			return items;
		}

		public ColumnSet<ColumnInfo2> GetSchemaItems(vv kind, string pattern, bool raw, bool includeHidden) {
			ColumnSet<ColumnInfo2> items = QuerySchema(kind, pattern, raw, true, includeHidden);
			return items;
		}

		public ColumnSet<ColumnInfo2> QuerySchema(vv kind, string pattern, bool raw, bool log, bool includeHidden) {
			// Held on the static SyncRoot for the whole listing, scripts included, so schema
			// listings from all connections run one at a time.
			lock (SyncRoot) {
				TextBuilder message = new TextBuilder();
				message.VJ("Executed table schema query: Table Pattern: [" + pattern + "], ");
				long start = dHj.x();

				bool hasPattern = !CommonHelpers.IsNullOrEmpty(pattern);
				ColumnSet<ColumnInfo2> result = new ColumnSet<ColumnInfo2>();
				try {
					NameIndex parameters = new NameIndex();
					ColumnSet<ColumnInfo2> items = new ColumnSet<ColumnInfo2>(); // table results
					List<string> names = new List<string>(); // table names
					// A cached single item can only exist with a pattern, and a hidden one counts
					// only when includeHidden is set.
					ColumnInfo2 cached = GetCachedSchemaItem(connectionKey, pattern, kind, schemaCacheSeconds);
					if (cached != null) {
						bool hidden = BoolParser.o(cached.Vi("IsHidden"));
						if (!hidden || includeHidden) {
							items.Add(cached);
							names.Add(pattern.ToUpper());
						}
					}

					if (items.l() <= 0) {
						string scriptName = "";
						string cacheTable = "";
						// VIEW reads sys_views; TABLE and every other kind read sys_tables.
						switch (kind) {
							case vv.VIEW:
								scriptName = "sys_views.rsd";
								cacheTable = "sys_views";
								break;
							case vv.TABLE:
							default:
								scriptName = "sys_tables.rsd";
								cacheTable = "sys_tables";
								break;
						}

						bool found = false;
						ColumnSet<ColumnInfo2> matches = GetSchemaMatches(kind, pattern);
						using (IColumnEnumerator<ColumnInfo2> enumerator = matches.p()) {
							while (enumerator.MoveNext()) {
								ColumnInfo2 item = enumerator.Current;
								string name = item.Vi("TableName");
								bool hidden = BoolParser.o(item.Vi("IsHidden"));
								// Items are cached before the hidden check, so hidden entries
								// remain available to later calls that include them.
								CacheSchemaItem(connectionKey, name, item, kind, schemaCacheSeconds);
								if (hidden && !includeHidden) {
									continue;
								}

								if (name != null && name.Length > 0) {
									items.Add(item);
									names.Add(name.ToUpper());
								}
							}
						}

						// Without a pattern, found stays false, so the sys script always runs too
						// and its rows are merged with the script matches.
						if (hasPattern) {
							found = names.Count > 0;
						}

						// otherwise run the SYS script, using the cache when enabled
						if (!found && (CommonHelpers.FileExists(CommonHelpers.CombinePath(GetSchemaOrLocation(), scriptName)) || (GetSchemaProvider().p(scriptName)))) {
							string scriptPath = CommonHelpers.CombinePath(GetSchemaOrLocation(), scriptName);
							if (hasPattern) {
								parameters.u("TableName", pattern);
							}
							ColumnSet<ColumnInfo2> rows = null;
							CacheRequest cache = null;
							try {
								// With cachemetadata on, the cache database is tried first and is
								// filled after a live query. A failed cache read falls back to the
								// live query, and a failed cache write is ignored.
								if (UseCacheMetadata()) {
									cache = OpenCache(GetCacheProvider(), GetCacheConnection());
									try {
										rows = ReadCacheTable(cache, cacheTable, pattern);
									} catch (Exception) {
										rows = null;
									}
								}
								if (rows == null || rows.l() < 1) {
									IRfcFunction function = null;
									if (OperationRegistry.cachedTypes != null && OperationRegistry.cachedTypes.ContainsKey(scriptPath)) {
										function = (IRfcFunction)DictionaryHelper.B(OperationRegistry.cachedTypes.a(scriptPath));
									}
									if (function == null) {
										rows = ExecuteQuery(scriptPath, parameters, 0, vt.SCHEMA);
									} else {
										rows = ExecuteQueryWithProvider(function, parameters, 0, vt.SCHEMA);
									}
									if (UseCacheMetadata()) {
										try {
											CreateCacheTable(cache, cacheTable, rows);
										} catch (Exception) {
										}
									}
								}
							} finally {
								CloseCache(cache);
							}

							using (IColumnEnumerator<ColumnInfo2> enumerator = rows.p()) {
								while (enumerator.MoveNext()) {
									ColumnInfo2 item = enumerator.Current;
									string name = item.Vi("TableName");
									// Names already listed from scripts are skipped
									// case-insensitively, so a script wins over a sys row with the
									// same name.
									if (name == null || name.Length <= 0 || names.Contains(name.ToUpper())) {
										continue;
									}

									string tableName = item.Vi("TableName");
									bool hidden = BoolParser.o(item.Vi("IsHidden"));
									CacheSchemaItem(connectionKey, name, item, kind, schemaCacheSeconds);
									if (hidden && !includeHidden) {
										continue;
									}
									names.Add(tableName);
									items.Add(item);
								}
							}
						}
					}

					// Names are sorted unless the provider sets SortTables to false, and the
					// result follows that order.
					if (OperationRegistry.SettingsReader.N("SortTables", true)) {
						if (names.Count > 1) {
							names.Sort();
						}
					}
					string nameColumn = "TableName";
					foreach(string name in names) {
						using (IColumnEnumerator<ColumnInfo2> enumerator = items.p()) {
							while (enumerator.MoveNext()) {
								ColumnInfo2 item = enumerator.Current;
								string tableName = item.Vi(nameColumn);
								// For each name only the first matching item is taken. With a
								// pattern, the loop stops at the first name that produced a
								// result.
								if (!CommonHelpers.EqualsIgnoreCase(tableName, name)) {
									continue;
								}

								if (hasPattern && !CommonHelpers.EqualsIgnoreCase(tableName, pattern)) {
									continue;
								}

								if (raw) {
									result.Add(item);
								} else {
									string schema = GetSchemaName();
									if (IsUpperCaseIdentifiers()) {
										if (tableName != null) {
											tableName = tableName.ToUpper();
										}
										if (schema != null) {
											schema = schema.ToUpper();
										}
									}
									result.Add(
									ColumnFactory.g(GetCatalogName(), schema, tableName, kind, item.Vi("Properties")));
								}
								break;
							}
						}
						if (hasPattern && result.l() > 0) {
							break;
						}
					}
				} catch (Exception e) {
					// Failures are logged at level 0 when log is set and then rethrown; success is
					// logged at level 1 with the elapsed time.
					message.VJ("Error: " + CommonHelpers.GetExceptionMessage(e));
					if (log) {
						CountRows(message.ToString(), 0);
					}
					throw;
				}

				long end = dHj.x();
				message.VJ("Success: " + result.l() + " results (" + (end - start) + " ms)");
				if (log) {
					CountRows(message.ToString(), 1);
				}

				return result;
			}
		}

		/// <summary>
		/// Returns the tables, views or procedures of the given kind.
		/// </summary>
		public ColumnSet<ColumnInfo2> GetSchemaItemsOfKind(vv kind) {
			ColumnSet<ColumnInfo2> items = GetSchemaMatches(kind, null);
			return items;
		}

		///<summary>
		///Returns the scripts of the given kind that match the pattern, from files and embedded resources.
		///</summary>
		public ColumnSet<ColumnInfo2> GetSchemaMatches(vv kind, string pattern) {
			// A specific kind matches only .rsd scripts whose methods parse to that kind, while
			// the ALL kind matches only scripts that are not .rsd. Files come from the location
			// first, then embedded scripts that were not already found and do not start with SYS_.
			bool filterByKind = !(kind == vv.ALL);
			ColumnSet<string> names = new ColumnSet<string>();
			ColumnSet<ColumnInfo2> result = new ColumnSet<ColumnInfo2>();
			ColumnSet<ColumnInfo2> files = new ColumnSet<ColumnInfo2>();
			if (GetLocation() != null && GetLocation() != "") {
				files = GetResourceFiles();
			}
			// check to see if the resource files contain this table
			bool found = false;
			bool hasPattern = !CommonHelpers.IsNullOrEmpty(pattern);
			for (int i = 0; i < files.l(); i++) {
				ColumnInfo2 file = files.j(i);
				string name = GetBaseName(file.Vi("rsb:filename"));
				// Names compare case-insensitively, so pattern "orders" matches Orders.rsd.
				if (hasPattern && !(name.ToLower().Equals(pattern.ToLower()))) {
					continue;
				}

				if (name != null && IsUpperCaseIdentifiers()) {
					name = name.ToUpper();
				}

				bool isRsd = IsRsdFile(file.Vi("rsb:filename"));
				if (filterByKind && isRsd) {
					vv methods = ParseMethods(file.Vi("rsb:methods"));
					ColumnInfo2 row = RowFactory.w();
					if (kind == methods) {
						names.Add(name.ToUpper());
						row.mC("TableName", name);
						row.mC("Properties", file.Vi("rsb:properties"));
						result.Add(row);
					}
				} else if (!filterByKind && !isRsd) {
					ColumnInfo2 row = RowFactory.w();
					names.Add(name.ToUpper());
					row.mC("TableName", name);
					row.mC("Properties", file.Vi("rsb:properties"));
					result.Add(row);
				}

				// With a pattern, the loop stops at the first file whose name matched, even if its
				// kind did not, and the embedded scripts are then not searched.
				if (hasPattern) {
					found = true;
					break;
				}
			}

			if (!found) {
				// check the embedded resources
				ColumnSet<ColumnInfo2> embedded = GetEmbeddedResources(pattern);
				for (int i = 0; i < embedded.l(); i++) {
					string embeddedName = embedded.j(i).Vi("embeddedname");
					string tableName = GetBaseName(embeddedName);
					if (tableName != null && IsUpperCaseIdentifiers()) {
						tableName = tableName.ToUpper();
					}

					// An embedded script whose upper-case base name was already found among the
					// files is skipped, so files take precedence.
					if (names.Contains(GetBaseName(embeddedName.ToUpper()))) {
						continue;
					}

					if (embeddedName.ToUpper().StartsWith("SYS_")) {
						continue;
					}

					// The ".RSD" test is case-sensitive and relies on GetEmbeddedResources
					// appending the suffix in upper case.
					if (filterByKind && embeddedName.EndsWith(".RSD")) {
						ColumnInfo2 row = RowFactory.w();
						vv methods = ParseMethods(embedded.j(i).Vi("info:methods"));
						if (kind == methods) {
							names.Add(GetBaseName(embeddedName).ToUpper());
							row.mC("TableName", tableName);
							row.mC("Properties", embedded.j(i).Vi("info:properties"));
							result.Add(row);
						}
					} else if (!filterByKind && !embeddedName.EndsWith(".RSD")) {
						ColumnInfo2 row = RowFactory.w();
						names.Add(GetBaseName(embeddedName).ToUpper());
						row.mC("TableName", tableName);
						row.mC("Properties", embedded.j(i).Vi("info:properties"));
						result.Add(row);
					}
				}
			}

			return result;
		}

		private ColumnSet<ColumnInfo2> GetEmbeddedResources(string pattern) {
			NameIndex parameters = new NameIndex();
			string[] resources;
			StringCacheRegistry registry = GetSchemaProvider();
			ColumnSet<ColumnInfo2> result = new ColumnSet<ColumnInfo2>();

			// Every embedded script runs in info mode to read its name, methods and properties, so
			// a call without a pattern makes one request per resource.
			resources = registry.f();
			parameters.u("@info", "1");
			bool hasPattern = !CommonHelpers.IsNullOrEmpty(pattern);

			foreach (string resource in resources) {
				string name = GetBaseName(resource);
				if (hasPattern && !(name.ToLower().Equals(pattern.ToLower()))) {
					continue;
				}

				ColumnInfo2 info = null;
				ColumnSet<ColumnInfo2> rows = ExecuteQuery(resource, parameters, 1, vt.INFO);
				if (rows.l() > 0) {
					info = rows.j(0);
				} else {
					throw Localizer.l("ConnectionException", "Unable to get the info item.");
				}
				string embeddedName = info.Vi("info:name");
				// embeddedname is the info name with spaces removed, plus an upper-case .RSD or
				// .RSB suffix taken from the resource name's own suffix.
				embeddedName = embeddedName.Replace(" ", "");
				if (resource.EndsWith(".RSD")) {
					embeddedName += ".RSD";
				} else {
					embeddedName += ".RSB";
				}

				info.mC("embeddedname", embeddedName);
				result.Add(info);

				if (hasPattern) {
					break;
				}
			}

			return result;
		}

		private string GetBaseName(string fileName) {
			string name = Path.GetFileNameWithoutExtension(fileName);
			return name;
		}

		///<summary>
		/// Returns the kind of script from its comma-separated methods:
		/// a view when only GET is supported, a table when more methods are.
		///</summary>
		private vv ParseMethods(string methodList) {
			// Null or "" gives VIEW and "GET" alone gives VIEW, while a single other method such
			// as "POST" throws. A list containing GET and at least one more entry gives TABLE, and
			// a list without GET throws.
			ColumnIndex methods = new ColumnIndex();
			if (methodList == null || (methodList == "")) {
				return vv.VIEW;
			} else if (!methodList.Contains(",")) {
				if (StringSlicer.j(methodList, "GET")) {
					return vv.VIEW;
				}

				throw Localizer.l("ConnectionException", "Invalid method {0} found in the script.", methodList);
			} else {
				string[] parts = CommonHelpers.SplitByString(methodList, true, ", ");
				for (int i = 0; i < parts.Length; i++) {
					string method = parts[i];
					methods.Add(method.ToUpper());
				}

				if (methods.Contains("GET")) {
					if (methods.w() > 1) {
						return vv.TABLE;
					}

					return vv.VIEW;
				}

				throw Localizer.l("ConnectionException", "Invalid method {0} found in the script.", methodList);
			}
		}

		///<summary>
		/// Returns the *.rsb and *.rsd files in the location, other than the sys_ scripts.
		///</summary>
		private ColumnSet<ColumnInfo2> GetResourceFiles() {
			string profileSchema = GetProfileSchema();
			string directory = "";
			// With a profile schema, the schema subfolder is listed; otherwise the location
			// itself.
			if (!CommonHelpers.IsNullOrEmpty(profileSchema)) {
				directory = CommonHelpers.GetFullPathSafe(GetSchemaOrLocation());
			} else {
				directory = CommonHelpers.GetFullPathSafe(GetLocation());
			}

			ColumnSet<ColumnInfo2> files = new ColumnSet<ColumnInfo2>();
			if (directory != null && !directory.Equals("")) {
				DirectoryInfo directoryInfo = new DirectoryInfo(directory);
				foreach(FileInfo file in directoryInfo.GetFiles("*.*")) {
					string name = file.Name.ToLower();
					// Extensions and the sys_ prefix are checked case-insensitively, so
					// SYS_CONNECT.RSD is left out too.
					if ((name.EndsWith(".rsb") || name.EndsWith(".rsd")) && !name.StartsWith("sys_")) {
						ColumnInfo2 row = RowFactory.w();
						row.mC("rsb:fullpath", file.FullName);
						row.mC("rsb:filename", file.Name);

						files.Add(row);
					}
				}

				using (IColumnEnumerator<ColumnInfo2> enumerator = files.p()) {
					while (enumerator.MoveNext()) {
						ColumnInfo2 row = enumerator.Current;
						string path = row.Vi("rsb:fullpath");
						// Each file is loaded to read its methods and properties. A file without a
						// definition keeps no rsb:methods, which ParseMethods treats as a view.
						dbs loader = new dbs(path);
						loader.e();
						dbv definition = loader.bsp.p();
						if (definition != null) {
							row.mC("rsb:methods", definition.r);

							row.mC("rsb:properties", definition.bti);
						}
					}
				}
			}
			return files;
		}

		/// <summary>
		/// Returns the table schema.
		/// </summary>
		public ColumnSet<ColumnInfo2> GetSchemaRowsForName(string tableName) {
			ColumnSet<ColumnInfo2> columns = GetColumns(tableName, SchemaTableProvider.No.Default);
			return columns;
		}

		/// <summary>
		/// Returns the input parameters of the script, or the pseudo columns of a table.
		/// </summary>
		public ColumnSet<ColumnInfo2> GetInputParameters(string name) {
			// Scripts list their INPUT columns, keeping wildcard names through "*=*". Tables get
			// one string column for each entry of the provider's PseudoColumns setting, and any
			// other type gives an empty set.
			tX type = ColumnFactory.g(GetSchemaOrLocation(), GetSchemaProvider(), name);
			ColumnSet<ColumnInfo2> inputs = new ColumnSet<ColumnInfo2>();
			if (type == tX.SCRIPT) {
				ColumnSet<ColumnInfo2> columns = GetTablesFor(name, "*=*");
				using (IColumnEnumerator<ColumnInfo2> enumerator = columns.p()) {
					while (enumerator.MoveNext()) {
						ColumnInfo2 column = enumerator.Current;
						string columnType = column.Vi("info:type");
						if ("INPUT".Equals(columnType.ToUpper())) {
							inputs.Add(column);
						}
					}
				}
			} else if (type == tX.TABLE) {
				if (name != null && IsUpperCaseIdentifiers()) {
					name = name.ToUpper();
				}
				string pseudoColumns = OperationRegistry.SettingsReader.B("PseudoColumns");
				string[] columnNames = CommonHelpers.SplitByCharFiltered(pseudoColumns, true, ',');
				for (int i = 0; i < columnNames.Length; i++) {
					string columnName = columnNames[i];
					if (columnName != null && IsUpperCaseIdentifiers()) {
						columnName = columnName.ToUpper();
					}

					inputs.Add(ColumnFactory.o(GetCatalogName(), GetSchemaName(), name, columnName, 0, "string", false, false));
				}
			}
			return inputs;
		}

		/// <summary>
		/// Returns the column schema in the given mode: 0 converted, 1 raw.
		/// </summary>
		public ColumnSet<ColumnInfo2> GetColumnsByMode(string tableName, int mode) {
			// Mode 0 and any unrecognized mode use the default format; only mode 1 gives raw rows.
			SchemaTableProvider.No format = SchemaTableProvider.No.Default;
			if (mode == 0) {
				format = SchemaTableProvider.No.Default;
			} else if (mode == 1) {
				format = SchemaTableProvider.No.Raw;
			}
			return GetColumns(tableName, format);
		}

		/// <summary>
		/// Implements MetaDataCollections.Columns.
		/// </summary>
		public ColumnSet<ColumnInfo2> GetColumns(string tableName, SchemaTableProvider.No format) {
			ColumnSet<ColumnInfo2> columns = LoadColumns(tableName, format, false, true);
			return columns;
		}

		/// <summary>
		/// Implements MetaDataCollections.Columns.
		/// </summary>
		public ColumnSet<ColumnInfo2> LoadColumns(string tableName, SchemaTableProvider.No format, bool includeHidden, bool log) {
			// The lock is per table name, so concurrent loads of one table wait for each other
			// instead of both querying the source.
			object lockObject = GetLockObject(tableName);
			lock (lockObject) {
				TextBuilder message = new TextBuilder();
				message.VJ("Executed column schema query: [" + tableName + "]. ");
				long start = dHj.x();
				ColumnSet<ColumnInfo2> result = null;
				ColumnSet<ColumnInfo2> converted = new ColumnSet<ColumnInfo2>();
				ColumnSet<ColumnInfo2> columns = new ColumnSet<ColumnInfo2>(); // cached
				try {
					tX type = ColumnFactory.g(GetSchemaOrLocation(), GetSchemaProvider(), tableName);
					// Expiry runs before every lookup, so entries older than their window are
					// dropped before they can be returned.
					ExpireSchemaCaches(7200); // cache ttl in seconds

					// check the in-memory cache first
					columns = GetCachedColumns(connectionKey, tableName, schemaCacheSeconds);
					if (columns != null) {
						converted = columns;
					} else {
						// Tables come from sys_tablecolumns and scripts from their own info rows
						// through GetTables. The fetched rows are cached as they are, before any
						// conversion.
						if (type == tX.TABLE) {
							columns = GetTableColumns(tableName);
						} else if (type == tX.SCRIPT) {
							columns = GetTables(tableName);
						}
						CacheColumns(connectionKey, tableName, columns, schemaCacheSeconds);
					}

					// Raw format returns the cached or fetched rows. Otherwise table rows are
					// converted by BuildColumnList on every call, hit or miss, while script rows
					// are already in column form.
					if (format == SchemaTableProvider.No.Raw) {
						result = columns;
					} else {
						if (type == tX.TABLE) {
							converted = BuildColumnList(tableName, columns, includeHidden);
						} else if (type == tX.SCRIPT) {
							converted = columns;
						}
						result = converted;
					}

					if (commandHandler != null) {
						// The handler's P map receives the unconverted rows under the lowercased
						// table name.
						commandHandler.P.w(tableName.ToLower(), columns);
					}

					// An empty result is an error: it is logged at level 0 and rethrown.
					if (result.l() <= 0) {
						throw Localizer.l("ConnectionException", "Unable to retrieve columns for table [{0}].", tableName);
					}
				} catch (Exception e) {
					message.VJ("Error: " + CommonHelpers.GetExceptionMessage(e));
					if (log) {
						CountRows(message.ToString(), 0);
					}
					throw;
				}

				long end = dHj.x();
				message.VJ("Success: " + result.l() + " results (" + (end - start) + " ms)");
				if (log) {
					CountRows(message.ToString(), 1);
				}

				return result;
			}
		}

		/// <summary>
		/// Returns the key and foreign key columns of the table,
		/// with the referenced table and column of each foreign key.
		/// </summary>
		public ColumnSet<ColumnInfo2> GetForeignKeys(string tableName, SchemaTableProvider.No format) {
			// References "Customers.Id" gives ReferencedTableName Customers and
			// ReferencedColumnName Id, and a reference without a dot throws. Columns that are
			// neither keys nor foreign keys are left out.
			ColumnSet<ColumnInfo2> columns = GetColumns(tableName, format);
			ColumnSet<ColumnInfo2> keys = new ColumnSet<ColumnInfo2>();
			for (int i = 0; i < columns.l(); i++) {
				ColumnInfo2 column = columns.j(i);
				bool isKey = CommonHelpers.ParseBoolOrDefault(column.Vi("IsKey"), false);
				string references = column.Vi("References");
				bool isForeignKey = !CommonHelpers.IsNullOrEmpty(references);
				if (isForeignKey && references.IndexOf('.') == -1) {
					throw Localizer.l("ConnectionException", "Reference [{0}] does not contain table name and column name.", references);
				}
				if (isKey || isForeignKey) {
					ColumnInfo2 key = RowFactory.w();
					key.mC("BaseCatalogName", column.Vi("BaseCatalogName"));
					key.mC("BaseSchemaName", column.Vi("BaseSchemaName"));
					key.mC("TableName", column.Vi("TableName"));
					key.mC("ColumnName", column.Vi("ColumnName"));
					key.mC("IsKey", column.Vi("IsKey"));
					if (isForeignKey) {
						key.mC("IsForeignKey", "True");
						key.mC("References", references);
						key.mC("ReferencedTableName", CommonHelpers.SplitByChar(references, '.')[0]);
						key.mC("ReferencedColumnName", CommonHelpers.SplitByChar(references, '.')[1]);
					}
					keys.Add(key);
				}
			}
			return keys;
		}

		///<summary>
		/// Converts column rows of the SYS scripts into the format expected by other providers and tools.
		///</summary>
		public ColumnSet<ColumnInfo2> BuildColumnList(string tableName, ColumnSet<ColumnInfo2> rows, bool includeHidden) {
			ColumnSet<ColumnInfo2> columns = new ColumnSet<ColumnInfo2>();
			int ordinal = 0;
			// With SupportsMultipleSchemas, each row's own TableName and base names win over the
			// requested table name.
			bool multipleSchemas = OperationRegistry.SettingsReader.f("SupportsMultipleSchemas");
			bool normalize = IsNormalizeSchema();

			for (int i = 0; i < rows.l(); i++) {
				ColumnInfo2 row = rows.j(i);
				string dataType = row.Vi("SystemDataType");
				dataType = MapIgnoredType(dataType);

				// Scale is looked up under three names and the first one found wins:
				// DECIMAL_DIGITS, then NumericScale, then scale. Nullability falls back from
				// IsNullable to IS_NULLABLE.
				string scale = row.Vi("DECIMAL_DIGITS");
				if (scale == null) {
					scale = row.Vi("NumericScale");
				}
				if (scale == null) {
					scale = row.Vi("scale");
				}

				string size = row.Vi("ColumnSize");
				size = AdjustColumnSize(size, dataType);
				scale = AdjustScale(size, scale, dataType);
				string isNullable = row.Vi("IsNullable");
				if (isNullable == null) {
					isNullable = row.Vi("IS_NULLABLE");
				}

				string columnTable;
				if (multipleSchemas) {
					columnTable = row.Vi("TableName");
					if (CommonHelpers.IsNullOrEmpty(columnTable)) {
						columnTable = tableName;
					}
				} else {
					columnTable = tableName;
				}

				string ownedByDb = row.Vi("IsOwnedByDB");
				bool hidden = CommonHelpers.ParseBoolOrDefault(row.Vi("IsHidden"), false);
				// Hidden and non-normalized columns are treated as in BuildColumnRows, except that
				// includeHidden keeps them.
				if (!hidden && normalize) {
					string normalized = row.Vi("Normalized");
					if (!(CommonHelpers.IsNullOrEmpty(normalized)) && !CommonHelpers.ParseBoolOrDefault(normalized, true)) {
						hidden = true;
					}
				}

				if(!includeHidden && hidden) {
					continue;
				}

				string columnName = row.Vi("ColumnName");
				if (IsUpperCaseIdentifiers()) {
					if (columnName != null) {
						columnName = columnName.ToUpper();
					}
					if (columnTable != null) {
						columnTable = columnTable.ToUpper();
					}
				}
				ColumnInfo2 column = ColumnFactory.U(GetCatalogName(),
										  GetSchemaName(),
										  columnTable,
										  columnName,
										  size,
										  ordinal++,
										  dataType,
										  CommonHelpers.ParseBoolOrDefault(row.Vi("IsKey"), false),
										  CommonHelpers.ParseBoolOrDefault(row.Vi("IsReadOnly"), false),
										  isNullable,
										  row.Vi("Description"),
										  row.Vi("Properties"),
										  scale,
										  CommonHelpers.ParseBoolOrDefault(row.Vi("IsDBGenerated"), false),
										  ownedByDb,
										  hidden);

				if (multipleSchemas) {
					CopyAttribute(row, column, "TableName");
					CopyAttribute(row, column, "BaseColumnName");
					CopyAttribute(row, column, "BaseCatalogName");
					CopyAttribute(row, column, "BaseSchemaName");
					CopyAttribute(row, column, "BaseTableName");
				}

				column.mC("References", row.Vi("References"));
				columns.Add(column);
			}
			return columns;
		}

		/// <summary>
		/// A missing source attribute is not written, so the target keeps whatever ColumnFactory.U
		/// set.
		/// </summary>
		private static void CopyAttribute(ColumnInfo2 source, ColumnInfo2 target, string name) {
			string value = source.Vi(name);
			if (value != null) {
				target.mC(name, value);
			}
		}

		///<summary>
		///Returns the columns of the table from the sys_tablecolumns script, using the cache when enabled.
		///</summary>
		public ColumnSet<ColumnInfo2> GetTableColumns(string tableName) {
			// With cachemetadata on, the cache database is read first. In offline mode no live
			// query runs, so whatever the cache held, possibly nothing, is returned.
			ColumnSet<ColumnInfo2> columns = new ColumnSet<ColumnInfo2>();
			string scriptName = "sys_tablecolumns.rsd";
			string scriptPath = CommonHelpers.CombinePath(GetSchemaOrLocation(), scriptName);
			NameIndex parameters = new NameIndex();
			parameters.u("TableName", tableName);

			CacheRequest cache = null;

			try {
				if (UseCacheMetadata()) {
					cache = OpenCache(GetCacheProvider(), GetCacheConnection());
					try {
						columns = this.ReadCacheTable(cache, "sys_tablecolumns", tableName);
					} catch (System.Exception) {
					}
				}
				if ((columns == null || columns.l() == 0) && !(IsOffline())) {
					IRfcFunction function = null;
					if (OperationRegistry.cachedTypes != null && OperationRegistry.cachedTypes.ContainsKey(scriptPath)) {
						function = (IRfcFunction)DictionaryHelper.B(OperationRegistry.cachedTypes.a(scriptPath));
					}
					if (function == null) {
						columns = ExecuteQuery(scriptPath, parameters, 0, vt.SCHEMA);
					} else {
						columns = ExecuteQueryWithProvider(function, parameters, 0, vt.SCHEMA);
					}
					if (UseCacheMetadata()) {
						using (IColumnEnumerator<ColumnInfo2> enumerator = columns.p()) {
							while (enumerator.MoveNext()) {
								ColumnInfo2 column = enumerator.Current;
								// Each row is tagged with its table name before it is stored,
								// because StoreTableRows and ReadCacheTable filter the cached rows
								// on that column.
								column.mC("tablename", tableName);
							}
						}
						try {
							StoreTableRows(cache, "sys_tablecolumns", columns, tableName);
						} catch (System.Exception) {
						}
					}
				}
			} finally {
				CloseCache(cache);
			}
			// A null from the cache read becomes an empty set, so callers never get null.
			if (columns == null) {
				columns = new ColumnSet<ColumnInfo2>();
			}
			return columns;
		}

		private void Disconnect() {
			// cannot lock when disconnecting
			TextBuilder message = new TextBuilder();
			// sys_disconnect runs only when it exists. A failure is logged at level 0 and
			// swallowed, so Close can still reset the connection; success is logged at level 4.
			message.VJ("Executed sys_disconnect: ");
			long start = dHj.x();
			string scriptName = "sys_disconnect.rsd";
			StringCacheRegistry registry = GetSchemaProvider();
			if (CommonHelpers.FileExists(CommonHelpers.CombinePath(GetSchemaOrLocation(), scriptName)) || (registry.p(scriptName))) {
				string path = CommonHelpers.CombinePath(GetSchemaOrLocation(), scriptName);
				NameIndex parameters = new NameIndex();
				IRfcFunction function = null;
				if (OperationRegistry.cachedTypes != null && OperationRegistry.cachedTypes.ContainsKey(path)) {
					function = (IRfcFunction)DictionaryHelper.B(OperationRegistry.cachedTypes.a(path));
				}
				try {
					if (function == null) {
						ExecuteQuery(path, parameters, 0, vt.DISCONNECT);
					} else {
						ExecuteQueryWithProvider(function, parameters, 0, vt.DISCONNECT);
					}
				} catch (Exception e) {
					message.VJ(" Error: " + CommonHelpers.GetExceptionMessage(e));
					CountRows(message.ToString(), 0);
					return;
				}
			}

			long end = dHj.x();
			message.VJ("Success: (" + (end - start) + " ms)");
			CountRows(message.ToString(), 4);
		}

		/// <summary>
		/// Closes the connection to the cache database.
		/// </summary>
		private void CloseCache(CacheRequest cache) {
			if (cache != null) {
				cache.v();
			}
		}

		/// <summary>
		/// Stores the rows in the cache database, replacing the rows previously stored for the filter value.
		/// </summary>
		protected internal bool StoreTableRows(CacheRequest cache, string tableName, ColumnSet<ColumnInfo2> rows, string filterValue) {
			// Before inserting, the rows stored earlier for the filter value are deleted, so the
			// cache holds one copy per table name; the filter O'Brien becomes tablename =
			// 'O''Brien'. Any failure returns false instead of throwing.
			bool stored = false;
			if (cache != null && rows != null && rows.l() != 0 && tableName != null && !tableName.Equals("")) {
				// Casing follows the same two properties as CreateCacheTable and ReadCacheTable,
				// so stored and queried names agree.
				if (GetBoolProperty("storesuppercaseidentifiers", false)) {
					filterValue = filterValue.ToUpper();
				}
				if (GetBoolProperty("storeslowercaseidentifiers", false)) {
					filterValue = filterValue.ToLower();
				}
				try {
					// clear the rows stored previously for this table
					if (Rv.a(cache, tableName)) {
						if (filterValue != null && filterValue.Length > 0) {
							filterValue = "tablename = '" + filterValue.Replace("'", "''") + "'";
						}
						string sql = CommonHelpers.FormatWithArgs("DELETE FROM {0} WHERE ({1})", new string[] { cache.M(tableName), filterValue });
						Rv.R(cache, sql);
					}

					stored = CreateCacheTable(cache, tableName, rows);
				} catch (Exception) {
					stored = false;
				}
			}
			return stored;
		}

		/// <summary>
		/// Creates the table in the cache database if needed and inserts the rows.
		/// </summary>
		private bool CreateCacheTable(CacheRequest cache, string tableName, ColumnSet<ColumnInfo2> rows) {
			// The column list comes from the first row's Cy() names, and each column is declared
			// as a string of size 2000. Later rows are read by those names only, so attributes
			// that appear only in later rows are dropped.
			if (GetBoolProperty("storesuppercaseidentifiers", false)) {
				tableName = tableName.ToUpper();
			} else if (GetBoolProperty("storeslowercaseidentifiers", false)) {
				tableName = tableName.ToLower();
			}

			bool created = false;
			string parameterPrefix = cache.lx();
			int index = 1;
			if (cache != null && rows != null && rows.l() != 0 && tableName != null && !tableName.Equals("")) {
				try {
					string definitions = "";
					string columns = "";
					string values = "";
					ColumnIndex names = new ColumnIndex();
					foreach (string column in rows.j(0).Cy()) {
						if (!(columns.Equals(""))) {
							definitions += ",";
							columns += ",";
							values += ",";
						}

						names.Add(column);
						definitions = definitions + cache.M(column) + " " + cache.d("string", 2000);
						columns += cache.M(column);
						// Parameters are numbered from 1 in column order: three columns give
						// <prefix>p1,<prefix>p2,<prefix>p3, with the prefix taken from cache.lx().
						values = values + parameterPrefix + "p" + index++;
					}

					string insertSql = "INSERT INTO " + cache.M(tableName) + " (" + columns + ") VALUES (" + values + ")";
					string createSql = "CREATE TABLE " + cache.M(tableName) + " (" + definitions + ")";

					// The table is created only when missing, so repeated stores append to the
					// existing table.
					if (!Rv.a(cache, tableName)) {
						Rv.R(cache, createSql);
					}

					using (IColumnEnumerator<ColumnInfo2> enumerator = rows.p()) {
						while (enumerator.MoveNext()) {
							ColumnInfo2 row = enumerator.Current;
							ColumnIndex rowValues = new ColumnIndex();
							for (int i = 0; i < names.w(); i++) {
								string name = (string)names.g(i);
								string value = row.Vi(name);
								rowValues.Add(value);
							}
							Rv.I(cache, insertSql, rowValues);
						}
					}

					created = true;

				} catch (Exception) {
					// On failure, Rv.H is called with the table name and false is returned.
					if (cache != null) {
						Rv.H(cache, tableName);
					}
				}
			}

			return created;
		}

		///<summary>
		///Gets rows from the cache database, if the table exists.
		///</summary>
		private ColumnSet<ColumnInfo2> ReadCacheTable(CacheRequest cache, string tableName, string filterValue) {
			ColumnSet<ColumnInfo2> rows = new ColumnSet<ColumnInfo2>();
			// No table name or no cache gives null, which callers treat like an empty read; a
			// missing table gives an empty set.
			if (tableName == null || tableName.Length == 0 || cache == null) {
				return null;
			}

			if (filterValue == null) {
				filterValue = "";
			}
			if (GetBoolProperty("storesuppercaseidentifiers", false)) {
				tableName = tableName.ToUpper();
				filterValue = filterValue.ToUpper();
			} else if (GetBoolProperty("storeslowercaseidentifiers", false)) {
				tableName = tableName.ToLower();
				filterValue = filterValue.ToLower();
			}

			try {
				if (Rv.a(cache, tableName)) {
					if (filterValue != null && filterValue.Length > 0) {
						// With a filter, only rows whose tablename column equals it are read, with
						// apostrophes doubled.
						filterValue = cache.M("tablename") + "= '" + filterValue.Replace("'", "''") + "'";
					}
					string sql = null;
					sql = Rv.R(cache, tableName, filterValue);
					cache.M(sql, false);
					cache.g();

					while (cache.ll()) {
						ColumnBuilder builder = new ColumnBuilder();
						RecordColumn record = new RecordColumn(builder);
						record.w(true);
						ColumnInfo2 row = record;

						int count = cache.j();
						for (int i = 0; i < count; i++) {
							object value = cache.f(i);

							// Null and DBNull values become "", so every attribute read from the
							// cache is a string.
							if (value == null || value == DBNull.Value) {
								value = "";
							}
							row.mC(cache.H(i), value.ToString());
						}

						rows.Add(row);
					}
				}
			} catch (Exception) {
				// A read error clears the rows read so far and calls Rv.H on the table, ignoring
				// any error from that call.
				rows.Clear();
				try {
					Rv.H(cache, tableName);
				} catch (Exception) {
				}
			}

			return rows;
		}

		///<summary>
		///Opens the cache database, or returns null when it cannot be opened.
		///</summary>
		private CacheRequest OpenCache(string provider, string connectionString) {
			// Any failure gives null, which ReadCacheTable and StoreTableRows treat as having no
			// cache.
			CacheRequest cache = null;
			try {
				cache = Rv.o(provider, connectionString, CreateCacheSettings());
			} catch (Exception) {
				cache = null;
			}
			return cache;
		}

		/// <summary>
		/// Logs the masked connection string together with the outcome: level 0 followed by a
		/// rethrow on failure, level 1 on success.
		/// </summary>
		public void OpenWithDiagnostics() {
			TextBuilder message = new TextBuilder();
			try {
				Open();
			} catch (Exception) {
				message.VJ("Failed to open SAP connection. Version: [15.0.5816.0].");

				if (!CommonHelpers.IsNullOrEmpty(edition)) {
					message.VJ(" Edition: [" + edition + "].");
				}

				CountRows(message.ToString(), 0);
				CountRows("Connection String: " + BuildPropertyString(false, true), 0);
				throw;
			}
			message.VJ("Opened SAP connection. Version: [15.0.5816.0].");
			if(!CommonHelpers.IsNullOrEmpty(edition)) {
				message.VJ(" Edition: [" + edition + "].");
			}

			CountRows(message.ToString(), 1);
			CountRows("Connection String: " + BuildPropertyString(false, true), 1);
		}

		/// <summary>
		/// Opens the connection: loads the settings, sets up logging, the cache and the functions.
		/// </summary>
		public void Open() {

			EnsureLocationExists(); // make sure we have a valid location

			// Order matters in Open. Nested settings come before the culture and log setup so
			// their values apply, and the driver session comes before LoadDynamicProperties, whose
			// sys_connect info request would otherwise call Open again through ExecuteRequest.
			schemaProvider = new SchemaTableProvider(this);

			oauthHelper = new OAuthHelper(this);

			LoadNestedSettings();
			CommonHelpers.SetCulture(GetStringProperty("ClientCulture", ""));
			SetupLogFile();

			// Runtime settings load after the log file is set up, so a log file named only in them
			// is not used by this Open.
			LoadRuntimeSettings();

			InitializeDriver();

			LoadDynamicProperties();

			string cacheProvider = GetCacheProvider();
			string cacheConnection = GetCacheConnection();

			// Only the default SQLite provider may go without a cache connection.
			if (!StringSlicer.j(cacheProvider, "Community.CsharpSqlite.SQLiteClient.SqliteConnection") && CommonHelpers.IsNullOrEmpty(cacheConnection)) {
				throw Localizer.l("ConnectionException", "The Cache Connection property was not set.");
			}

			if (!CommonHelpers.IsNullOrEmpty(cacheConnection)) {
				// The cache database exists only when a cache connection was given or derived.
				PrimaryDatabase = CreateCacheDatabase();
			}

			// The key is built once every property source is loaded. While it is nonempty,
			// SetConnectionProperty keeps it current, including for the catalog and schema
			// defaults set below.
			connectionKey = BuildConnectionString(true);
			metadataLoader = new MetadataLoader(this);

			string queryProcessor = OperationRegistry.SettingsReader.B("QueryProcessor");
			if (!queryProcessor.Equals("")) {
				// With a provider QueryProcessor, bgl is created from the properties and linked to
				// this connection, and TestConnection then returns without running a script.
				bgl = RX.o().o(properties);
				bgl.a(this);
				bgl.i = this;
				bgl.B();
			}

			// With UseConnectionPooling, the connection is tested through sys_connect here;
			// OpenConnectionInQuiet makes a failure silent.
			if (OperationRegistry.SettingsReader.f("UseConnectionPooling")) {
				try {
					OpenPooledConnection();
				} catch(Exception) {
					if(!GetBoolProperty("OpenConnectionInQuiet", false)) {
						throw;
					}
				}
			}

			// The catalog is set before the schema, and both only fill in values the user left
			// empty.
			EnsureCatalog();

			EnsureSchema();

			// set up the query cache
			string value = GetProperty("querycache");
			// querycache must be numeric. A value of 0 or below parses but attaches no cache, and
			// an existing shared cache for the same connection key is reused before a new one is
			// created.
			if (value != null && value.Length > 0) {
				queryCacheSize = 0;
				try {
					queryCacheSize = int.Parse(value);
				} catch (Exception) {
					throw Localizer.l("ConnectionException", "The QueryCache property requires a numeric value.");
				}
				if (queryCacheSize > 0) {
					queryResultCache = QueryResultCache.H(connectionKey);
					if (queryResultCache == null) {
						queryResultCache = QueryResultCache.I(connectionKey);
					}
				}
			}

			value = GetProperty("schemacacheduration");
			// schemacacheduration replaces the default of 3600 seconds; 0 selects the instance
			// cache with its fixed 7200-second window.
			if (value != null && value.Length > 0) {
				schemaCacheSeconds = 0;
				try {
					schemaCacheSeconds = int.Parse(value);
				} catch (Exception) {
					throw Localizer.l("ConnectionException", "The SchemaCacheDuration property requires an integer value.");
				}
			}

			if (properties.ContainsKey("emptyvaluemode")) {
				emptyValueMode = ValueModeSetting.e(properties.a("emptyvaluemode"));
			}

			if (properties.ContainsKey("nullvaluemode")) {
				nullValueMode = ValueModeSetting.q(properties.a("nullvaluemode"));
			}

			// maxconnections must be an integer and is passed to LA.j.
			string maxConnections = properties.a("maxconnections");
			if (maxConnections != null && maxConnections.Length > 0) {
				try {
					int max = int.Parse(maxConnections);
					LA.j(max);
				} catch (Exception) {
					throw Localizer.l("ConnectionException", "The MaxConnections property requires an integer value.");
				}
			}

			// Functions are registered after the properties are final, because SupportsEnhancedSql
			// reads supportenhancedsql.
			InitializeFunctions();

			bool useOAuthForSchema = OperationRegistry.SettingsReader.f("UseOAuthForSchemaQuery");
			// With UseOAuthForSchemaQuery, tokens are refreshed once here, so the first schema
			// query already has them.
			if (oauthHelper.l() && useOAuthForSchema) {
				oauthHelper.x();
				CountRows("_persist_oauthaccesstoken: [*****], _persist_oauthaccesstokensecret: [*****], _persist_token_timestamp: [" + GetProperty("_persist_token_timestamp") + "], _persist_oauthexpiresin: [" + GetProperty("_persist_oauthexpiresin") + "], _persist_oauthrefreshtoken: [*****]", 5);
			}

			LA.H().c(instanceKey, this);

			isOpen = true;

			// A connection reset by ResetConnectionState lost its id along with the other
			// properties, so it gets a new one here.
			if (this.GetProperty("_userconnection") == null) {
				SetProperty("_userconnection", NextConnectionId());
			}
		}

		///<summary>
		/// If no catalog has been set, attempt to get the first one.
		///</summary>
		private void EnsureCatalog() {
			// Only an empty catalog is filled: with the name from the first row of sys_catalogs,
			// or a fixed default when the script is missing, fails or returns nothing.
			string catalog = null;

			if (CommonHelpers.IsNullOrEmpty(GetCatalogName())) {
				ColumnSet<ColumnInfo2> catalogs = null;
				try {
					catalogs = ExecuteSysScript("sys_catalogs.rsd", null);
				} catch (Exception) {
				}

				if (catalogs != null && catalogs.l() > 0) {
					catalog = catalogs.j(0).Vi("name");
				} else {
					catalog = "EvdeFen";
				}
			}

			if (catalog != null) {
				string propertyName = "catalog";
				string catalogProperty = OperationRegistry.SettingsReader.B("CatalogProperty");

				if (!CommonHelpers.IsNullOrEmpty(catalogProperty)) {
					propertyName = catalogProperty;
				}
				// The value goes to the provider's CatalogProperty when that is set, and
				// SetConnectionProperty then mirrors it into "catalog".
				SetProperty(propertyName.ToLower(), catalog);
			}
		}

		///<summary>
		/// If no schema has been set, attempt to get the first one.
		///</summary>
		private void EnsureSchema() {
			// Only an empty schema is filled: with the name from the first row of sys_schemas, or
			// "SAP" when the script is missing, fails or returns nothing; the provider's
			// SchemaProperty is honored as for the catalog.
			string schema = null;

			if (CommonHelpers.IsNullOrEmpty(GetSchemaName())) {
				ColumnSet<ColumnInfo2> schemas = null;
				try {
					schemas = ExecuteSysScript("sys_schemas.rsd", null);
				} catch (Exception) {
				}

				if (schemas != null && schemas.l() > 0) {
					schema = schemas.j(0).Vi("name");
				} else {
					schema = "SAP";
				}
			}

			if (schema != null) {
				string propertyName = "schema";
				string schemaProperty = OperationRegistry.SettingsReader.B("SchemaProperty");

				if (!CommonHelpers.IsNullOrEmpty(schemaProperty)) {
					propertyName = schemaProperty;
				}
				SetProperty(propertyName.ToLower(), schema);
			}
		}

		///<summary>
		///Gets the cache database type based on the value supplied in the connection string.
		///</summary>
		private CacheBehavior GetCacheDbType() {
			// Unset means Generic. MySQL, SQLServer, Oracle, PostgreSQL and Generic are checked in
			// that order, and any other value throws.
			string value = properties.a("cachedbtype");
			if (value == null || value.Length <= 0) {
				return CacheBehavior.Generic;
			}

			if (StringSlicer.j(value, "MySQL")) {
				return CacheBehavior.MySql;
			}

			if (StringSlicer.j(value, "SQLServer")) {
				return CacheBehavior.SqlServer;
			}

			if (StringSlicer.j(value, "Oracle")) {
				return CacheBehavior.Oracle;
			}

			if (StringSlicer.j(value, "PostgreSQL")) {
				return CacheBehavior.PostgreSql;
			}

			if (!StringSlicer.j(value, "Generic")) {
				throw Localizer.l("ConnectionException", "The value for Cache DB Type was not recognized: [{0}]. Possible values are 'MySQL', 'SQLServer', 'Oracle' and 'Generic'.", value);
			}

			return CacheBehavior.Generic;
		}

		///<summary>
		///Creates the database used for temporary tables.
		///</summary>
		internal DatabaseCache CreateTempDatabase() {
			// Without tempdblocation, the temp database lives in memory. Creation errors are
			// logged at level 3 and rethrown as a ConnectionException.
			string location = GetProperty("tempdblocation");
			try {
				if (location == null || location.Length <= 0) {
					location = ":memory:";
				}

				TempDatabase = new DatabaseCache("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + location);
				CacheSettings settings = new CacheSettings();
				settings.j(false);
				TempDatabase.ApplySettings(settings);
				TempDatabase.Connect();
			} catch (Exception e) {
				string message = "Temp database creation failed. Error: " + CommonHelpers.GetExceptionMessage(e);
				CountRows(message, 3);
				throw Localizer.l("ConnectionException", "Temp database creation failed. Error: {0}", CommonHelpers.GetExceptionMessage(e));
			}
			CountRows("Temp database created successfully.", 3);

			return TempDatabase;
		}

		private void InitializeFunctions() {
			// SCOPE_IDENTITY is always registered; functionRegistry.w runs only when
			// supportenhancedsql is true.
			functionRegistry = new FunctionRegistry(this);
			functionRegistry.v("SCOPE_IDENTITY", new ScopeIdentityHandler(this));

			if (SupportsEnhancedSql()) {
				functionRegistry.w();
			}
		}

		/// <summary>
		/// Releases the state of the connection.
		/// </summary>
		public void ResetState() {
			// The finally removes this instance's registration even when resetting throws.
			try {
				schemaRegistry = null;
				ResetConnectionState();
				isOpen = false;
			} finally {
				LA.H().M(instanceKey);
			}
		}

		/// <summary>
		///Closes all resources associated to this connection.
		///</summary>
		public void Close() {
			// Only an open connection runs sys_disconnect and resets. The closing message and the
			// log release happen either way, and TraceWriter.j runs after the last message, so
			// that message is still written.
			try {
				if (isOpen) {
					Disconnect();
					ResetState();
				}
			} catch (Exception e) {
				CountRows("Failed to close SAP connection. " + CommonHelpers.GetExceptionMessage(e), 0);
				throw;
			}
			CountRows("Closed SAP connection.", 1);
			TraceWriter.j(logFileKey);
			logFileKey = null;
		}

		///<summary>
		///Close Resources.
		///</summary>
		protected internal virtual void ResetConnectionState() {
			// Resources are released before bgl and the properties, so the release steps can still
			// read the properties.
			ReleaseResources();
			if (bgl != null) {
				bgl.j();
			}
			properties = new TableMap<string, string>();
		}

		/// <summary>
		/// Closes the listener, the databases and the metadata loader.
		/// </summary>
		protected internal void ReleaseResources() {
			// A TempDatabase close failure is logged at level 3 and thrown; the other releases are
			// not wrapped in a try.
			if(connectionListener != null) {
				connectionListener.mC();
				connectionListener = null;
			}
			if(SecondaryDatabase != null) {
				SecondaryDatabase.CloseConnection();
			}
			if (PrimaryDatabase != null) {
				PrimaryDatabase.ReleaseConnection();
			}
			if(this.metadataLoader != null) {
				this.metadataLoader.f();
			}
			if (TempDatabase != null) {
				try {
					TempDatabase.CloseConnection();
				} catch (Exception e) {
					string message = "Temp database failed to close. Error: " + CommonHelpers.GetExceptionMessage(e);
					CountRows(message, 3);
					throw new Exception(Localizer.M("Temp database creation failed. Error: {0}", CommonHelpers.GetExceptionMessage(e)));
				}
				CountRows("Temp database closed successfully.", 3);
			}
		}

		public void SetConnectionListener(RecordBase listener) {
			connectionListener = listener;
		}

		public ColumnSet<ColumnInfo2> LogLastResults(string sql) {
			// Without stored SQL or stored results, an empty set is returned. Otherwise the stored
			// results are returned whether sql matched or not. At verbosity 5 with a log file, an
			// empty or matching sql also logs the last row as "name : value ; ...".
			if (CommonHelpers.IsNullOrEmpty(lastSql) || lastResults == null || !(lastResults.l() > 0)) {
				return new ColumnSet<ColumnInfo2>();
			}

			if (sql == null || sql.Equals("") || StringSlicer.j(sql, lastSql)) {
				if (GetVerbosity() >= 5 && !CommonHelpers.IsNullOrEmpty(GetLogFile())) {
					try {
						string text = "";
						ColumnInfo2 last = lastResults.j(lastResults.l() - 1);
						string[] names = last.Cy();
						for (int i = 0; i < names.Length; i++) {
							if (text.Length > 0) {
								text += " ; ";
							}
							text = text + names[i] + " : " + last.mL(names[i], 0);
						}

						CountRows("[LastResults] " + text + "\r\n", 5);
					} catch (RfcException) {
					}
				}
			}
			return lastResults;
		}

		public ColumnSet<ColumnInfo2> GetLastResultSet() {
			ColumnSet<ColumnInfo2> results = lastResults;
			return results;
		}

		public void SetLastResults(string sql, ColumnSet<ColumnInfo2> results) {
			lastSql = sql;
			lastResults = results;
		}

		public ColumnSet<ColumnInfo2> ProcessResultSet(RecordBase record) {
			ColumnSet<ColumnInfo2> results = new ColumnSet<ColumnInfo2>();
			// record.Y holds the next page. Afterwards it receives the new paging state, which is
			// null after the last page, so repeated calls stop on their own.
			if (record.Y == null) {
				return results;
			}

			// otherwise execute the next page
			results = ExecutePage(record.Y);
			record.Y = pagingState;
			return results;
		}

		///<summary>
		///Executes the next page.
		///</summary>
		public ColumnSet<ColumnInfo2> ExecutePage(PagingState paging) {
			ColumnSet<ColumnInfo2> empty = new ColumnSet<ColumnInfo2>();
			if (paging == null) {
				return empty;
			}

			// The paging state's handler becomes the connection's commandHandler, so each page
			// runs with the same handler as the first request.
			pagingState = paging;
			commandHandler = pagingState.L;

			TextBuilder message = new TextBuilder();
			ColumnSet<ColumnInfo2> rows = null;
			try {
				int method = 0;
				// Method 4 (GETDELETED) is used when the handler's query has a PP() value;
				// otherwise GET.
				if (pagingState.L != null && pagingState.L.I() != null && pagingState.L.I().PP() != null) {
					method = 4;
				}
				rows = ExecuteQuery(pagingState.P, pagingState.blc, method, vt.READER);
				// A nonempty page queues the next one from its last row, and an empty page ends
				// paging.
				if (rows.l() > 0) {
					ColumnInfo2 last = rows.j(rows.l() - 1);
					PrepareNextPage(last, pagingState.blc, pagingState.P, pagingState.L);
				} else {
					ResetPaging();
				}
			} catch (Exception e) {
				message.VJ("Error: " + CommonHelpers.GetExceptionMessage(e));
				CountRows(message.ToString(), 0);
				throw;
			}

			TracePage(0, rows.l()); // we track all results on the next page command too
			return rows;
		}

		internal RecordBase CreateResultCallback(CacheQuery query, ColumnSet<CacheParameter> parameters) {
			RecordBase reader = schemaProvider.CreateMetaDataReader(query, parameters);
			return reader;
		}

		internal void EnsureMetadataFile() {
			// The metadata file is rebuilt when it was last accessed more than 30 minutes ago: the
			// database is closed and the file deleted. Each call then updates the access time, so
			// regular use keeps the file.
			string directory = ValueConverter.d();
			DirectoryInfo directoryInfo = new DirectoryInfo(directory);
			if (!directoryInfo.Exists) {
				try {
					directoryInfo.Create();
				} catch (Exception e) {
					throw Localizer.l("CacheException", "The metadata used for additional design-time integration could not be loaded.", e.Message);
				}
			}

			string path = Path.Combine(directory, "cache.db");
			FileInfo file = new FileInfo(path);
			if (file.Exists && (System.DateTime.Now.Subtract(file.LastAccessTime).TotalMinutes > 30.0)) {
				if (MetadataDatabase != null) {
					MetadataDatabase.CloseConnection();
					MetadataDatabase = null;
				}
				try {
					file.Delete();
				} catch (Exception e) {
					throw Localizer.l("CacheException", "The metadata used for additional design-time integration could not be loaded.", e.Message);
				}
			}

			if (MetadataDatabase == null) {
				MetadataDatabase = new DatabaseCache(SqlDialect.C.x(), "data source=file:" + path);
			}

			file = new FileInfo(path);
			if (file.Exists) {
				file.LastAccessTime = System.DateTime.Now;
			}
		}

		internal void RefreshMetadataCache() {
			// Only an empty metadata database is filled: first the tables, then the views with
			// their columns, then every item of the ALL kind as procedures with their parameters.
			// Names are collected before any schema is loaded.
			if(MetadataDatabase != null && !MetadataDatabase.HasUserTables()) {
				MetadataDatabase.CreateSystemTables();

				ColumnSet<string> tableNames = new ColumnSet<string>();

				ColumnSet<ColumnInfo2> tables = GetTablesOnly(null);
				using (IColumnEnumerator<ColumnInfo2> enumerator = tables.p()) {
					while (enumerator.MoveNext()) {
						ColumnInfo2 table = enumerator.Current;
						tableNames.Add(ColumnFactory.x(table));
					}
				}

				using (IColumnEnumerator<string> enumerator = tableNames.p()) {
					while (enumerator.MoveNext()) {
						string tableName = enumerator.Current;
						ColumnSet<ColumnInfo2> schema = GetSchemaRows(tableName);
						MetadataDatabase.CreateSchemaObject(tableName, false, schema);
					}
				}

				ColumnSet<string> viewNames = new ColumnSet<string>();

				ColumnSet<ColumnInfo2> views = GetViews(null);
				using (IColumnEnumerator<ColumnInfo2> enumerator = views.p()) {
					while (enumerator.MoveNext()) {
						ColumnInfo2 view = enumerator.Current;
						viewNames.Add(ColumnFactory.x(view));
					}
				}

				using (IColumnEnumerator<string> enumerator = viewNames.p()) {
					while (enumerator.MoveNext()) {
						string viewName = enumerator.Current;
						ColumnSet<ColumnInfo2> schema = GetSchemaRows(viewName);
						MetadataDatabase.CreateSchemaObject(viewName, true, schema);
					}
				}

				ColumnSet<ColumnInfo2> procedures = GetAllTables();
				using (IColumnEnumerator<ColumnInfo2> enumerator = procedures.p()) {
					while (enumerator.MoveNext()) {
						ColumnInfo2 procedure = enumerator.Current;
						string procedureName = procedure.Vi("TableName");
						ColumnSet<ColumnInfo2> parameters = GetProcedureParameters(procedureName);
						MetadataDatabase.InsertProcedures(procedureName, parameters);
					}
				}
			}
		}

		///<summary>
		/// Query Analyzer.
		///</summary>
		public bool IsInitialized() {
			bool enabled = queryAnalyzerEnabled;
			return enabled;
		}

		/// <summary>
		/// Returns the stored procedures, optionally only the one with the given name.
		/// </summary>
		public ColumnSet<ColumnInfo2> GetStoredProcedures(string procedureName) {
			// Script-based items are merged with the sys_sps rows when that script exists. Without
			// a procedure name every item is returned; otherwise only items whose name passes the
			// StringSlicer.j check against it.
			ColumnSet<ColumnInfo2> procedures = new ColumnSet<ColumnInfo2>();
			ColumnSet<ColumnInfo2> items = GetSchemaItemsOfKind(vv.ALL);
			NameIndex parameters = new NameIndex();
			string scriptName = "sys_sps.rsd";
			string cacheTable = "sys_views";
			if (CommonHelpers.FileExists(CommonHelpers.CombinePath(GetSchemaOrLocation(), scriptName)) || GetSchemaProvider().p(scriptName)) {
				string scriptPath = CommonHelpers.CombinePath(GetSchemaOrLocation(), scriptName);
				ColumnSet<ColumnInfo2> rows = null;
				CacheRequest cache = null;
				try {
					if (UseCacheMetadata()) {
						cache = OpenCache(GetCacheProvider(), GetCacheConnection());
						try {
							rows = this.ReadCacheTable(cache, cacheTable, procedureName);
						} catch (Exception) {
							rows = null;
						}
					}

					if (rows == null || rows.l() < 1) {
						IRfcFunction function = null;
						if (OperationRegistry.cachedTypes != null && OperationRegistry.cachedTypes.ContainsKey(scriptPath)) {
							function = (IRfcFunction)DictionaryHelper.B(OperationRegistry.cachedTypes.a(scriptPath));
						}
						if (function == null) {
							rows = ExecuteQuery(scriptPath, parameters, 0, vt.SCHEMA);
						} else {
							rows = ExecuteQueryWithProvider(function, parameters, 0, vt.SCHEMA);
						}

						if (UseCacheMetadata()) {
							try {
								CreateCacheTable(cache, cacheTable, rows);
							} catch (Exception) {
							}
						}
					}

					if (rows != null) {
						items.o(rows);
					}
				} finally {
					CloseCache(cache);
				}
			}

			for (int i = 0; i < items.l(); i++) {
				ColumnInfo2 item = items.j(i);
				string name = item.Vi("TableName");
				// Sys rows may carry ProcedureName instead of TableName.
				if (name == null) {
					name = item.Vi("ProcedureName");
				}
				if (IsUpperCaseIdentifiers()) {
					if (name != null) {
						name = name.ToUpper();
					}
				}
				if (CommonHelpers.IsNullOrEmpty(procedureName) || StringSlicer.j(procedureName, name)) {
					ColumnInfo2 procedure = ColumnFactory.o(GetCatalogName(), GetSchemaName(), name);
					procedures.Add(procedure);
				}
			}

			return procedures;
		}

		///<summary>
		///Gets the input parameters of a stored procedure.
		///</summary>
		public ColumnSet<ColumnInfo2> GetProcedureParameters(string procedureName) {
			// An INPUT row named Id of procedure GetOrders gives Id "[GetOrders][@Id]",
			// ParameterName "@Id" and direction IN. Rows without a type, rows of other types and
			// wildcard names are skipped, and ordinals count only the kept rows.
			ColumnSet<ColumnInfo2> parameters = new ColumnSet<ColumnInfo2>();
			ColumnSet<ColumnInfo2> rows = null;
			rows = GetProcedureSchema(procedureName);
			int ordinal = 0;
			for (int i = 0; i < rows.l(); i++) {
				ColumnInfo2 row = rows.j(i);
				string type = row.Vi("info:type");
				if (type == null) {
					continue;
				}
				if (!StringSlicer.j(type, "INPUT")) {
					continue;
				}
				string name = row.Vi("info:name");
				if (name != null && name.Contains("*")) {
					continue;
				}
				if (name == null) {
					name = row.Vi("ParameterName");
				}
				string dataType = row.Vi("xs:type");
				if (name != null) {
					if (IsUpperCaseIdentifiers()) {
						name = name.ToUpper();
						if (procedureName != null) {
							procedureName = procedureName.ToUpper();
						}
					}
					ColumnInfo2 parameter = RowFactory.w();
					parameter.mC("Id", "[" + procedureName + "][@" + name + "]");
					parameter.mC("ProcedureName", procedureName);
					parameter.mC("ParameterName", "@" + name);
					// A missing type defaults to string for both DataType and SystemDataType.
					parameter.mC("DataType", (dataType == null || dataType.Equals("")) ? "string" : dataType);
					parameter.mC("SystemDataType", (dataType == null || dataType.Equals("")) ? "string" : dataType);
					parameter.mC("Description", row.Vi("info:description"));
					parameter.mC("Direction", "IN");
					parameter.mC("Ordinal", ordinal++ + "");
					parameter.mC("Scale", ColumnFactory.iO(parameter) + "");
					parameters.Add(parameter);
				}
			}
			return parameters;
		}

		/// <summary>
		/// Obtains the columns for a stored procedure from the sys_sps script;
		/// without it, the info rows of the procedure's own script are returned.
		/// </summary>
		public ColumnSet<ColumnInfo2> GetProcedureSchema(string procedureName) {
			ColumnSet<ColumnInfo2> rows;
			string scriptName = "sys_sps.rsd";
			if (CommonHelpers.FileExists(CommonHelpers.CombinePath(GetSchemaOrLocation(), scriptName)) || (GetSchemaProvider().p(scriptName))) {
				NameIndex parameters = new NameIndex();
				// requestSession is dereferenced here, so this path needs an opened connection.
				// The sys_sps rows are then mapped onto the names GetProcedureParameters reads:
				// ParameterName, Direction and SystemDataType.
				ColumnInfo2 header = requestSession.e();
				header.mC("description", "Stored procedure listing from sys script.");
				string scriptPath = CommonHelpers.CombinePath(GetSchemaOrLocation(), scriptName);
				parameters.u("sp", procedureName);
				IRfcFunction function = null;
				if (OperationRegistry.cachedTypes != null && OperationRegistry.cachedTypes.ContainsKey(scriptPath)) {
					function = (IRfcFunction)DictionaryHelper.B(OperationRegistry.cachedTypes.a(scriptPath));
				}
				if (function == null) {
					rows = ExecuteQuery(scriptPath, parameters, 0, vt.READER);
				} else {
					rows = ExecuteQueryWithProvider(function, parameters, 0, vt.READER);
				}
				rows.f(0, header);

				using (IColumnEnumerator<ColumnInfo2> enumerator = rows.p()) {
					while(enumerator.MoveNext()) {
						ColumnInfo2 row = enumerator.Current;
						row.mC("info:name", row.Vi("ParameterName"));
						row.mC("info:type", row.Vi("Direction"));
						row.mC("xs:type", row.Vi("SystemDataType"));
					}
				}
				return rows;
			}
			// Without sys_sps, a name found among the script items is read from its .rsb info
			// rows, and any other name is passed on as the script itself.
			ColumnSet<ColumnInfo2> items = GetSchemaItemsOfKind(vv.ALL);
			ColumnSet<string> names = new ColumnSet<string>();
			for (int i = 0; i < items.l(); i++) {
				ColumnInfo2 item = items.j(i);
				string name = item.Vi("ParameterName");
				if (name == null) {
					name = item.Vi("TableName");
				}
				names.Add(name.ToUpper());
			}
			if (names.Contains(procedureName.ToUpper())) {
				return GetTableInfo(procedureName, false);
			} else {
				return GetTableMetadata(procedureName);
			}
		}

		///<summary>
		/// Whether queries are passed through without parsing.
		///</summary>
		public bool IsQueryPassthrough() {
			// Passthrough is on when QueryPassthrough is true or when the provider sets ParseSql
			// to false.
			bool passthrough = ParseBool(GetProperty("QueryPassthrough"));
			if (!passthrough) {
				passthrough = !OperationRegistry.SettingsReader.N("ParseSql", true);
			}
			return passthrough;
		}

		///<summary>
		/// Support NORMALIZING Query as needed.
		///</summary>
		public bool IsNormalizeQuery() {
			string value = GetProperty("NormalizeQuery");
			// Normalization is on unless NormalizeQuery is set; once it is set, its parsed value
			// decides.
			bool normalize = (value == null || value.Length <= 0) ? true : ParseBool(value);
			return normalize;
		}

		public CultureInfo GetCulture() {
			string name = GetProperty("culture");
			CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
			// An empty name or "invariant" keeps the invariant culture. Any other name goes to
			// CultureInfo.GetCultureInfo, which throws for unknown names.
			if (!(string.IsNullOrEmpty(name)) && !name.ToLowerInvariant().Equals("invariant")) {
				culture = System.Globalization.CultureInfo.GetCultureInfo(name);
			}
			return culture;
		}

		/// <summary>
		///Getter for the AutoCache property.
		///</summary>
		public bool IsAutoCache() {
			return ParseBool(GetProperty("AutoCache"));
		}

		/// <summary>
		/// Getter for the SupportEnhancedSql property.
		/// </summary>
		public bool SupportsEnhancedSql() {
			try {
				return GetBoolProperty("supportenhancedsql", false);
			} catch (Exception) {
				return false;
			}
		}

		///<summary>
		///Getter for the PreLoadDataLocation property. It represents the file, directory, or zip file containing the data with which to pre-load the cache database before connecting.
		///</summary>
		public string GetPreloadLocation() {
			return GetProperty("preloaddatalocation");
		}

		/// <summary>
		/// Gets whether the connection is open.
		/// </summary>
		public bool IsOpen() {
			return isOpen;
		}

		/// <summary>
		/// Writes the message to the log, depending on the verbosity level.
		/// </summary>
		public void CountRows(string message, int level) {
			// Writes to the log file with the given level, and to the trace sink only when the
			// level is -1 or within the verbosity. Any exception is swallowed, so logging never
			// breaks the caller. This class uses level 0 for errors, 1 for summaries, 2 for pages,
			// 3 for the temp database, 4 for disconnect and 5 for detail.
			try {
				if (logFileKey != null) {
					TraceWriter.d(logFileKey).v(level, "[Connection: {0}]\t{1}", GetUserConnectionId(), message);
				}
				if(traceSink != null) {
					if (level != -1 && level > GetVerbosity()) {
						return;
					}

					traceSink.g(message);
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Setup the file logger.
		/// </summary>
		private void SetupLogFile() {
			try {
				string logFile = GetLogFilePath();

				TraceWriter writer;

				// With no log file but a trace listener, a file named
				// <catalog>.<schema>.LogSink.log is used. SetupLogFile runs before EnsureCatalog
				// and EnsureSchema in Open, so those two names can still be empty here.
				if (CommonHelpers.IsNullOrEmpty(logFile) && traceListener != null) {
					logFile = GetCatalogName() + "." + GetSchemaName() + ".LogSink.log";
				}
				if (logFile != null && logFile.Length > 0) {
					writer = TraceWriter.Y(logFile, GetVerbosity(), GetMaxLogFileSize());
					if (traceListener != null) {
						writer.H(traceListener);
					}
					// logFileKey is set only on success; after any failure, messages go only to
					// the trace sink.
					logFileKey = writer.c();
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Returns location of log file, or null.
		/// </summary>
		private string GetLogFilePath() {
			string logFile = GetLogFile();

			if (logFile != null && logFile.Length > 0) {
				string directory = GetWorkingDirectory();
				// Relative log paths are resolved against the working directory.
				if (!(Path.IsPathRooted(logFile))) {
					logFile = CommonHelpers.CombinePath(directory, logFile);
				}
			}
			return logFile;
		}

		/// <summary>
		/// Creates the cache database from the cache connection properties.
		/// </summary>
		internal DatabaseCache CreateCacheDatabase() {
			// The connection becomes the database's Notifier.
			DatabaseCache database = new DatabaseCache(GetCacheProvider(), GetCacheConnection(), GetCacheDbType(), CreateCacheSettings());
			database.Notifier = this;
			return database;
		}

		/// <summary>
		/// Executes the test for connection verification if it exists.
		/// </summary>
		internal void OpenPooledConnection() {
			string scriptName = "sys_connect.rsd";
			// Unlike TestConnection, a missing sys_connect is not an error here.
			if (CommonHelpers.FileExists(CommonHelpers.CombinePath(GetSchemaOrLocation(), scriptName)) || (GetSchemaProvider().p(scriptName))) {
				string path = CommonHelpers.CombinePath(GetSchemaOrLocation(), scriptName);
				IRfcFunction function = null;
				if (OperationRegistry.cachedTypes != null && OperationRegistry.cachedTypes.ContainsKey(path)) {
					function = (IRfcFunction)DictionaryHelper.B(OperationRegistry.cachedTypes.a(path));
				}
				if (function == null) {
					ExecuteQuery(path, null, 0, vt.CONNECT);
				} else {
					ExecuteQueryWithProvider(function, null, 0, vt.CONNECT);
				}
			}
		}

		///<summary>
		///Gets the type resolver used by request sessions.
		///</summary>
		private static ITypeResolver GetTypeResolver() {
			ITypeResolver resolver = tF.f();
			return resolver;
		}

		private ColumnSet<ColumnInfo2> ExecuteSysScript(string scriptName, NameIndex parameters) {
			// Null means the script does not exist, while an empty set means it ran and returned
			// nothing. EnsureCatalog and EnsureSchema fall back to their defaults in both cases.
			if (CommonHelpers.FileExists(CommonHelpers.CombinePath(GetSchemaOrLocation(), scriptName)) || (GetSchemaProvider().p(scriptName))) {
				string path = CommonHelpers.CombinePath(GetSchemaOrLocation(), scriptName);
				IRfcFunction function = null;
				if (OperationRegistry.cachedTypes != null && OperationRegistry.cachedTypes.ContainsKey(path)) {
					function = (IRfcFunction)DictionaryHelper.B(OperationRegistry.cachedTypes.a(path));
				}
				if (function == null) {
					return ExecuteQuery(path, parameters, 0, vt.SCHEMA);
				} else {
					return ExecuteQueryWithProvider(function, parameters, 0, vt.SCHEMA);
				}
			}
			return null;
		}

		///<summary>
		///Logs the page and, after the last page, the query as it was executed.
		///</summary>
		public void TracePage(int mode, int count) {
			TextBuilder message = new TextBuilder();
			// commandHandler must be set, because the summary prints its query. totalRowCount adds
			// up the pages: with pages of 100 and 40 rows, the first call logs a page line because
			// another page is queued. The second call logs a page line because 40 is below the
			// total of 140, and then the summary reports 140 results.
			CacheQuery query = commandHandler.I();
			totalRowCount += count;

			if (pagingState != null || count < totalRowCount) {
				message.VJ("Page successful: " + count + " results (" + (dHj.x() - requestStartTicks) + " ms) ");
				if (pagingState != null) {
					message.VJ("NextPage: [" + pagingState.n + "]. ");
				}

				CountRows(message.ToString(), 2);
				message.R(0);
			}

			// The summary is written only after the last page. Mode 2 marks it as schema only, and
			// the row total appears only when query.u() is not null.
			if (pagingState == null) {
				message.VJ("Executed query: [" + query.q() + "].");
				if (mode == 2) {
					message.VJ(" Mode: [Schema Only].");
				}

				message.VJ(" Success: ");
				bool hasResults = query.u() != null;
				if (hasResults) {
					message.VJ(totalRowCount + " results ");
				}
				message.VJ("(").VJ(dHj.x() - startTicks).VJ(" ms)");
				CountRows(message.ToString(), 1);
			}
		}
	}
}
