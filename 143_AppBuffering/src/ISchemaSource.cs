using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

#pragma warning disable 1591

namespace App.Buffering {

  /// <summary>
  /// Instance fields hold one connection's state; the static fields below are process-wide, so two
  /// connections that use the same table name or cache key share locks and schema caches.
  /// </summary>
  internal class ISchemaSource : ScriptConnectionBase, IScriptConnection {
    /// <summary>
    /// Created in Initialize only when a cache connection string can be built; FilterRows reads its
    /// cache database, and CloseConnections releases it.
    /// </summary>
    internal DataConnection cacheConnection;
    internal DataConnection secondaryConnection;
    /// <summary>
    /// Opened by OpenDesignTimeCache and filled once by PopulateDesignTimeCache; it stays null
    /// until OpenDesignTimeCache runs.
    /// </summary>
    internal DataConnection designTimeCache;
    /// <summary>
    /// Set by CreateTempDatabase; CloseConnections closes it when it is set.
    /// </summary>
    internal DataConnection tempDatabase;
    internal BatchManager batchManager;
    /// <summary>
    /// Open only between BeginChangeSet and EndChangeSet; the OnInsert, OnUpdate, OnDelete and
    /// OnInfo hooks write nothing while it is null.
    /// </summary>
    private TextWriter replicationLog;
    /// <summary>
    /// Filled in Initialize from the process-wide QueryCache registry by cacheKey, so connections
    /// with equal cache keys share one query cache.
    /// </summary>
    internal QueryCache queryCache = null;
    /// <summary>
    /// File name appended when the cache location is a folder or is derived from the location's
    /// folder.
    /// </summary>
    private string cacheFileName = "cache.db";
    /// <summary>
    /// Pending page of the current query; null means no further page is known. SetNextPage,
    /// ClearNextPage and FetchNextPage change it.
    /// </summary>
    internal PageState nextPage;
    private QueryExecutor queryExecutor = null;
    internal ScriptEngine scriptEngine = null;
    private bool isOpen = false;
    private bool syncing = false;
    private SchemaRow lastResultInfo = null;
    /// <summary>
    /// Empty until Initialize computes it from the connection string; SetProperty rebuilds it only
    /// once it is non-empty, so property changes made before Initialize do not recompute it.
    /// </summary>
    private string cacheKey = "";
    private QueryResult currentResult = null;
    /// <summary>
    /// Keys are lowercase with whitespace removed by SetProperty, and values are non-null because
    /// SetProperty skips null values; Reset replaces the whole map with an empty one.
    /// </summary>
    private MessageMap<string, string> properties = new MessageMap<string, string>();
    private ItemCollection<SchemaRow> lastResults = null;
    /// <summary>
    /// Used in place of the keyed schema caches when SchemaCacheDuration is 0, with a fixed expiry
    /// of 7200 passed to its lookups.
    /// </summary>
    internal SchemaCache globalSchemaCache = new SchemaCache();
    public string LastResultsTable = null;
    public QueryContext Query = null;
    public ScriptObserver Observer = null;
    public ScriptTracer Tracer = null;
    public static string ConnectionObjectKey = "connectionobject";
    /// <summary>
    /// -1 means no limit. ExecuteScriptCore only raises IsTruncated when a query returns more rows
    /// than this; it does not trim the rows.
    /// </summary>
    public int MaxRows = -1;
    public bool IsTruncated = false;
    public static string ConnectionUidKey = "connectionuid";

    public long QueryStartTime = 0;
    public long PageStartTime = 0;
    public long RowCount = 0;
    public int Level = 2;
    /// <summary>
    /// Guards the static maps and the id counter, and is also held for the whole of ListTablesCore,
    /// so table listings run one at a time across all instances.
    /// </summary>
    private static object syncRoot = new object();
    /// <summary>
    /// One lock object per uppercase table name, handed out by GetTableLock so column lookups for
    /// the same table are serialized across connections.
    /// </summary>
    private static MessageMap<string, object> tableLocks = new MessageMap<string, object>();
    /// <summary>
    /// Process-wide counter behind NextConnectionId; read and incremented under syncRoot so ids are
    /// unique per process.
    /// </summary>
    private static long nextConnectionId = 1;
    /// <summary>
    /// Schema caches keyed by the lowercase cache key; created on demand by GetSchemaCache.
    /// </summary>
    internal static MessageMap<string, SchemaCache> schemaCaches = new MessageMap<string, SchemaCache>();
    /// <summary>
    /// Timestamp-based base name of the current replication log file, set in BeginChangeSet and
    /// reused by EndChangeSet to find the file.
    /// </summary>
    private string changeSetId = "";
    /// <summary>
    /// Lowercase type names from the ignoretypes property, read once on first use by
    /// MapIgnoredType.
    /// </summary>
    private ItemCollection<string> ignoredTypes = null;
    /// <summary>
    /// -1 means the maxprecision property has not been read yet; 0 means no precision override.
    /// </summary>
    private int maxPrecision = -1;
    private string userConnectionId = null;
    private string edition = null;
    /// <summary>
    /// Subquery resolvers keyed by uppercase column alias, rebuilt by RegisterQueryExpressions for
    /// each query.
    /// </summary>
    private MessageMap<string, SubqueryResolver> subqueries = new MessageMap<string, SubqueryResolver>();
    /// <summary>
    /// Literal select values keyed by uppercase alias, rebuilt together with subqueries.
    /// </summary>
    private MessageMap<string, ValueExpression> literals = new MessageMap<string, ValueExpression>();
    private ScriptStore scriptStore = null;
    internal FunctionRegistry functionRegistry = null;
    internal ValueMode EmptyValueMode = ValueMode.Empty;
    internal ValueMode NullValueMode = ValueMode.Null;
    /// <summary>
    /// Key under which Initialize registers this instance in the ConnectionRegistry and Release
    /// unregisters it.
    /// </summary>
    internal string ConnectionId = IdGenerator.NewId();
    /// <summary>
    /// Digit table used by HexLiteral to write a byte as two uppercase hex digits.
    /// </summary>
    private static char[] hexDigits = {
      '0', '1', '2', '3', '4', '5', '6', '7',
      '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
    };
    internal OAuthManager oauth = null;
    private string loggerId = null;
    private bool hasTableFunction = false;
    /// <summary>
    /// -1 until Initialize reads the querycache property; a value above 0 turns on the shared query
    /// cache.
    /// </summary>
    internal int QueryCacheSize = -1;
    /// <summary>
    /// Seconds passed to the keyed schema caches; Initialize overrides it from schemacacheduration,
    /// and 0 switches all cache reads and writes to also use globalSchemaCache.
    /// </summary>
    internal int SchemaCacheDuration = 3600;
    internal bool designMode = false;
    private LogSink logSink = null;
    private LogListener logListener = null;

    public ISchemaSource() : this(null) {
    }

    /// <summary>
    /// Assigns a process-unique sequential id to _userconnection as the first property, so log
    /// lines can name the connection before Initialize runs.
    /// </summary>
    public ISchemaSource(string edition) {
      queryProcessor = null;
      Set("_userconnection", NextConnectionId());
      this.edition = edition;
    }

    /// <summary>
    /// Returns 15 when reading or parsing the timeout property throws, because the exception is
    /// swallowed and the default is kept.
    /// </summary>
    public int GetTimeout() {
      int timeout = 15;
      try {
        timeout = ValueParser.ToInt(GetProperty("timeout"));
      }
      catch (Exception) {
      }
      return timeout;
    }

    /// <summary>
    /// Reads _userconnection once and keeps it, so later changes to that property are not seen by
    /// log lines after the first call.
    /// </summary>
    private string GetUserConnectionId() {
      if (userConnectionId == null) {
        userConnectionId = GetProperty("_userconnection");
      }
      return userConnectionId;
    }

    public bool UseUpperCaseIdentifiers() {
      return GetBool("UpperCaseIdentifiers", false);
    }

    /// <summary>
    /// With the CacheKeyProperties setting present, the lowercase name is searched for anywhere
    /// inside that setting's text, so any substring of the list matches; without it, every property
    /// except schemacacheduration and other is part of the cache key.
    /// </summary>
    private bool IsCacheKeyProperty(string name) {
      string keys = AppSettings.Current.GetString("CacheKeyProperties");
      if (!ValueHelper.IsNullOrEmpty(keys)) {
        return keys.IndexOf(name.ToLower()) != -1;
      }
      string lower = name.ToLower();
      return !lower.Equals("schemacacheduration") && !lower.Equals("other");
    }

    /// <summary>
    /// Returns null unless both values are present and the type is decimal, double or float, and
    /// clamps a scale larger than the size to size minus one; for example size "5" with scale "8"
    /// yields "4", while size "10" with scale "2" keeps "2". Non-numeric values throw an
    /// InvalidConnectionProperty error.
    /// </summary>
    private string AdjustScale(string size, string scale, string dataType) {
      if (string.IsNullOrEmpty(scale) || string.IsNullOrEmpty(size)) {
        return null;
      }
      dataType = dataType.ToLower();
      if (!dataType.Equals("decimal") && !dataType.Equals("double") && !dataType.Equals("float")) {
        return null;
      }
      int scaleValue, sizeValue;
      try {
        scaleValue = ValueParser.ToInt(scale);
        sizeValue = ValueParser.ToInt(size);
      }
      catch (Exception) {
        throw ErrorFactory.Create("InvalidConnectionProperty", "Invalid schema configuration: The scale and size (precision) must be numeric.", new object[0]);
      }
      if (scaleValue > sizeValue) {
        return (sizeValue - 1).ToString();
      }
      return scale;
    }

    /// <summary>
    /// Returns the size unchanged unless one of two rules applies: a string column with a missing,
    /// zero or negative size gets the default column size (2000 unless defaultcolumnsize says
    /// otherwise), and a positive maxprecision replaces the size of decimal, double and float
    /// columns; with maxprecision 18 a decimal of size 38 becomes "18". A size that fails to parse
    /// is kept as given.
    /// </summary>
    private string AdjustColumnSize(string size, string dataType) {
      string result = size;
      try {
        int parsed = 0;
        if (!string.IsNullOrEmpty(size)) {
          parsed = int.Parse(result);
        }
        if (parsed <= 0 && StringComparer.AreEqual(dataType, "string")) {
          result = GetDefaultColumnSize().ToString();
        }
      }
      catch (Exception) {
      }
      // maxPrecision is set to 0 before parsing, so the property is read once per instance even
      // when it is absent; an invalid value throws each time this runs because the field then
      // stays 0.
      if (maxPrecision == -1) {
        string value = GetProperty("maxprecision");
        maxPrecision = 0;
        if (!string.IsNullOrEmpty(value)) {
          try {
            maxPrecision = ValueParser.ToInt(value);
          }
          catch (Exception) {
            throw ErrorFactory.Create("InvalidConnectionProperty",
              "Incorrect value for the connection property Max Precision. It requires an integer. The following value was provided: {0}.",
              new object[] { value });
          }
        }
      }
      if (maxPrecision > 0) {
        dataType = dataType.ToLower();
        if (dataType.Equals("decimal") || dataType.Equals("double") || dataType.Equals("float")) {
          result = maxPrecision.ToString();
        }
      }
      return result;
    }

    /// <summary>
    /// Maps any type listed in the comma-separated ignoretypes property to "string", comparing in
    /// lowercase; with ignoretypes "Date,Time" a column of type "date" is reported as "string". The
    /// list is built once and reused.
    /// </summary>
    private string MapIgnoredType(string type) {
      if (ignoredTypes == null) {
        ignoredTypes = new ItemCollection<string>();
        string value = GetProperty("ignoretypes");
        if (!string.IsNullOrEmpty(value)) {
          value = value.ToLower();
          try {
            foreach (string ignored in ValueHelper.Split(value, ',')) {
              ignoredTypes.Add(ignored);
            }
          }
          catch (Exception) {
            throw ErrorFactory.Create("InvalidConnectionProperty",
              "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].",
              new object[] { value });
          }
        }
      }
      // The comparison lowercases the incoming type because the stored list was lowercased when it
      // was read.
      if (ignoredTypes.Size() > 0 && ignoredTypes.Contains(type.ToLower())) {
        return "string";
      }
      return type;
    }

    /// <summary>
    /// Keys are lowercased so cache keys that differ only in case share one cache; creation happens
    /// under syncRoot so two threads cannot create rival caches for one key.
    /// </summary>
    private static SchemaCache GetSchemaCache(string key) {
      string lower = key.ToLower();
      lock (syncRoot) {
        SchemaCache cache = schemaCaches.Get(lower);
        if (cache == null) {
          cache = new SchemaCache();
          schemaCaches.Put(lower, cache);
        }
        return cache;
      }
    }

    /// <summary>
    /// A positive duration expires entries of every keyed cache; the global cache is expired with
    /// 7200 whatever duration is passed. Runs under syncRoot so no cache is added while the keys
    /// are walked.
    /// </summary>
    private void ExpireSchemaCaches(int duration) {
      lock (syncRoot) {
        if (duration > 0) {
          foreach (string key in schemaCaches.Keys()) {
            schemaCaches.Get(key).Expire(duration);
          }
        }
        globalSchemaCache.Expire(7200);
      }
    }

    /// <summary>
    /// A non-zero duration reads the keyed cache, zero reads the global cache with 7200. Table
    /// names are uppercased to match how CacheColumns stores them. A hit is cloned before it is
    /// returned so callers can change the columns without touching the cached copy; a miss returns
    /// null.
    /// </summary>
    private ItemCollection<SchemaRow> GetCachedColumns(string key, string table, int duration) {
      ItemCollection<SchemaRow> columns;
      if (duration != 0) {
        columns = GetSchemaCache(key).GetColumns(table.ToUpper(), duration);
      }
      else {
        columns = globalSchemaCache.GetColumns(table.ToUpper(), 7200);
      }
      if (columns != null) {
        columns = SchemaFactory.CloneColumns(columns);
        Log("Retrieved " + columns.Size() + " cached columns of the table " + table + ".", 5);
      }
      return columns;
    }

    /// <summary>
    /// Looks up one table or view row; kinds other than Table and View, and an empty name, return
    /// null. The cached row is cast to TemplateStream and its bag copied into a new TemplateStream,
    /// so the caller gets a separate row and the cache only accepts TemplateStream rows.
    /// </summary>
    private SchemaRow GetCachedTable(string key, string name, ScriptKind kind, int duration) {
      if (string.IsNullOrEmpty(name)) {
        return null;
      }
      SchemaRow row = null;
      if (kind == ScriptKind.Table) {
        if (duration != 0) {
          row = GetSchemaCache(key).GetTable(name.ToUpper(), duration);
        }
        else {
          row = globalSchemaCache.GetTable(name.ToUpper(), 7200);
        }
      }
      else if (kind == ScriptKind.View) {
        if (duration != 0) {
          row = GetSchemaCache(key).GetView(name, duration);
        }
        else {
          row = globalSchemaCache.GetView(name.ToUpper(), 7200);
        }
      }
      if (row != null) {
        row = new TemplateStream(DataBag.Copy(((TemplateStream)row).GetBag(), false));
      }
      return row;
    }

    /// <summary>
    /// Null, empty column lists and empty table names are ignored; columns always go into the keyed
    /// cache and, when the duration is 0, also into the global cache that GetCachedColumns reads in
    /// that case.
    /// </summary>
    private void CacheColumns(string key, string table, ItemCollection<SchemaRow> columns, int duration) {
      if (columns == null || columns.Size() == 0 || string.IsNullOrEmpty(table)) {
        return;
      }
      GetSchemaCache(key).PutColumns(table.ToUpper(), columns);
      if (duration == 0) {
        globalSchemaCache.PutColumns(table.ToUpper(), columns);
      }
      Log("Caching " + columns.Size() + " columns of the table " + table + ".", 5);
    }

    /// <summary>
    /// Same rule as CacheColumns: the keyed cache is always written and the global cache too when
    /// duration is 0; rows of other kinds are not cached.
    /// </summary>
    private void CacheTable(string key, string name, SchemaRow row, ScriptKind kind, int duration) {
      if (row == null || name.Length == 0) {
        return;
      }
      SchemaCache cache = GetSchemaCache(key);
      if (kind == ScriptKind.Table) {
        cache.PutTable(name.ToUpper(), row);
        if (duration == 0) {
          globalSchemaCache.PutTable(name.ToUpper(), row);
        }
      }
      else if (kind == ScriptKind.View) {
        cache.PutView(name.ToUpper(), row);
        if (duration == 0) {
          globalSchemaCache.PutView(name.ToUpper(), row);
        }
      }
    }

    /// <summary>
    /// Backticks are chosen only when both the open and the close quote settings are a backtick;
    /// any other pair, or missing settings, gives brackets.
    /// </summary>
    public ColumnFormat GetIdentifierQuoting() {
      string open = AppSettings.Current.GetString("IdentifierOpenQuote");
      string close = AppSettings.Current.GetString("IdentifierCloseQuote");
      if (ValueHelper.EqualsIgnoreCase("`", open) && ValueHelper.EqualsIgnoreCase("`", close)) {
        return ColumnFormat.Backtick;
      }
      return ColumnFormat.Bracket;
    }

    /// <summary>
    /// Never returns null: an unset location becomes an empty string.
    /// </summary>
    public string GetLocation() {
      string location = ExpandPath(GetProperty("location"));
      return location == null ? "" : location;
    }

    /// <summary>
    /// When the schema equals the fixed name that GetScriptStore and ResolveSchema also use as a
    /// fallback, scripts sit directly in the location; otherwise in a subfolder named after the
    /// schema.
    /// </summary>
    public string GetScriptLocation() {
      string schema = GetSchema();
      if (StringComparer.AreEqual(schema, "EvbeNia")) {
        return GetLocation();
      }
      return ValueHelper.CombinePath(GetLocation(), schema);
    }

    public string GetLogFile() {
      string logFile = ExpandPath(GetProperty("logfile"));
      return logFile == null ? "" : logFile;
    }

    /// <summary>
    /// Unset or empty normalizeschema means false; otherwise the value is parsed, falling back to
    /// false.
    /// </summary>
    public bool NormalizeSchema() {
      if (ValueHelper.IsNullOrEmpty(GetProperty("normalizeschema"))) {
        return false;
      }
      return ValueHelper.ToBool(GetProperty("normalizeschema"), false);
    }

    public string GetPseudoColumns() {
      return GetProperty("PseudoColumns");
    }

    private string ResolveHomePath(string path) {
      return null;
    }

    /// <summary>
    /// Only a path starting with '~' is handed to ResolveHomePath, and the path changes only when
    /// that call returns a non-null value; empty and null paths come back as given.
    /// </summary>
    private string ExpandPath(string path) {
      if (string.IsNullOrEmpty(path)) {
        return path;
      }
      if (path[0] == '~') {
        string resolved = ResolveHomePath(path);
        if (resolved != null) {
          path = resolved;
        }
      }
      return path;
    }

    internal string GetWorkingDirectory() {
      string location = GetLocation();
      return location != null ? location : Directory.GetCurrentDirectory();
    }

    /// <summary>
    /// Tries in order: empty or rooted paths as given, home resolution, the path under the current
    /// directory when mustExist is set and it exists or when it is an existing directory, and
    /// finally the path under the folder of the executing assembly. For a relative "cache.db" that
    /// exists in the current directory with mustExist true, the current-directory path wins. Any
    /// exception gives null.
    /// </summary>
    internal string ResolvePath(string path, bool mustExist) {
      try {
        if (ValueHelper.IsNullOrEmpty(path)) {
          return path;
        }
        if (ValueHelper.IsRooted(path)) {
          return path;
        }
        string resolved = ResolveHomePath(path);
        if (resolved != null) {
          return resolved;
        }
        string candidate = ValueHelper.CombinePath(Directory.GetCurrentDirectory(), path);
        if (mustExist && ValueHelper.Exists(candidate)) {
          return candidate;
        }
        if (ValueHelper.DirectoryExists(candidate)) {
          return candidate;
        }
        return Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), path);
      }
      catch (Exception) {
        return null;
      }
    }

    /// <summary>
    /// Individual properties are applied first, then the cacheoptions list; entries in that list
    /// only switch flags on, so the list cannot turn off what a property turned on.
    /// EnforcePrimaryKeys falls back to the EnforcePrimaryKeys provider setting only when the
    /// property is absent. Unparsable booleans become false and unparsable numbers 0.
    /// </summary>
    private CacheOptions CreateCacheOptions() {
      CacheOptions options = new CacheOptions();
      string value = GetStoresUppercaseIdentifiers();
      if (!string.IsNullOrEmpty(value)) {
        options.SetStoresUppercase(ParseBool(value));
      }
      value = GetStoresLowercaseIdentifiers();
      if (!string.IsNullOrEmpty(value)) {
        options.SetStoresLowercase(ParseBool(value));
      }
      value = GetCacheTransactionSize();
      if (!string.IsNullOrEmpty(value)) {
        options.SetTransactionSize(ParseInt(value, 0));
      }
      value = GetCacheCommandTimeout();
      if (!string.IsNullOrEmpty(value)) {
        options.SetCommandTimeout(ParseInt(value, 0));
      }
      value = GetEnforcePrimaryKeys();
      if (!string.IsNullOrEmpty(value)) {
        options.SetEnforcePrimaryKeys(ParseBool(value));
      }
      else {
        value = AppSettings.Current.GetString("EnforcePrimaryKeys");
        if (!string.IsNullOrEmpty(value)) {
          options.SetEnforcePrimaryKeys(ParseBool(value));
        }
      }
      // The list has its whitespace removed before splitting, so "AutoCommit, DropExisting" turns
      // on both options; names that match none of the branches are ignored.
      string cacheOptions = properties.Get("cacheoptions");
      if (!string.IsNullOrEmpty(cacheOptions)) {
        cacheOptions = ValueHelper.RegexReplace(cacheOptions, "\\s+", "");
        foreach (string option in StringComparer.Split(cacheOptions, ",")) {
          if (StringComparer.AreEqual(option, "AutoCommit")) {
            options.SetAutoCommit(true);
          }
          else if (StringComparer.AreEqual(option, "AutoTruncateStrings")) {
            options.SetAutoTruncateStrings(true);
          }
          else if (StringComparer.AreEqual(option, "AlterSchema")) {
            options.SetAlterSchema(true);
          }
          else if (StringComparer.AreEqual(option, "WithTruncate")) {
            options.SetWithTruncate(true);
          }
          else if (StringComparer.AreEqual(option, "DropExisting")) {
            options.SetDropExisting(true);
          }
          else if (StringComparer.AreEqual(option, "EnforcePrimaryKeys")) {
            options.SetEnforcePrimaryKeys(true);
          }
          else if (StringComparer.AreEqual(option, "ReplaceInvalidDatesWithNull")) {
            options.SetReplaceInvalidDates(true);
          }
          else if (StringComparer.AreEqual(option, "StoresUppercaseIdentifiers")) {
            options.SetStoresUppercase(true);
          }
          else if (StringComparer.AreEqual(option, "StoresLowercaseIdentifiers")) {
            options.SetStoresLowercase(true);
          }
          else if (StringComparer.AreEqual(option, "ContinueOnError")) {
            options.SetContinueOnError(true);
          }
          else if (StringComparer.AreEqual(option, "TEMP") || StringComparer.AreEqual(option, "TEMPORARY")) {
            options.SetTemporary(true);
          }
          else if (StringComparer.AreEqual(option, "ConvertDateTimesToGMT")) {
            options.SetConvertDateTimesToGmt(true);
          }
        }
      }
      return options;
    }

    public void Set(string name, string value) {
      SetProperty(name, value);
    }

    /// <summary>
    /// The key is lowercased and stripped of whitespace, so "Cache Location" is stored as
    /// "cachelocation". A null value stores nothing. The uid and pwd aliases compare the name as
    /// passed, not the normalized key, so only those exact spellings also fill user and password.
    /// </summary>
    public void SetProperty(string name, string value) {
      string key = ValueHelper.RegexReplace(name.ToLower(), "\\s+", "");
      if (properties == null) {
        properties = new MessageMap<string, string>();
      }
      if (value != null) {
        string catalogProperty = AppSettings.Current.GetString("CatalogProperty");
        string schemaProperty = AppSettings.Current.GetString("SchemaProperty");
        // When the provider names its own catalog or schema property, a value for that property is
        // also copied to the plain catalog or schema key.
        if (!ValueHelper.IsNullOrEmpty(catalogProperty) && ValueHelper.EqualsIgnoreCase(key, catalogProperty)) {
          properties.Put("catalog", value);
        }
        else if (!ValueHelper.IsNullOrEmpty(schemaProperty) && ValueHelper.EqualsIgnoreCase(key, schemaProperty)) {
          properties.Put("schema", value);
        }
        properties.Put(key, value);
        if (name.Equals("uid")) {
          properties.Put("user", value);
        }
        if (name.Equals("pwd")) {
          properties.Put("password", value);
        }
      }
      // Keeps the cache key in step with the properties once Initialize has computed it for the
      // first time.
      if (!ValueHelper.IsNullOrEmpty(cacheKey)) {
        cacheKey = GetConnectionString(true);
      }
    }

    /// <summary>
    /// Only lowercases the name; whitespace is not removed as in SetProperty, so callers must pass
    /// names already written without spaces.
    /// </summary>
    public string GetProperty(string name) {
      return properties.Get(name.ToLower());
    }

    /// <summary>
    /// Expands the composite properties in the order other, applicationsettings, profilesettings,
    /// so a key set by a later one overwrites the same key from an earlier one.
    /// </summary>
    public void ExpandCompositeProperties() {
      if (properties.ContainsKey("other")) {
        ApplyPropertyString(properties.Get("other"));
      }
      if (properties.ContainsKey("applicationsettings")) {
        ApplyPropertyString(properties.Get("applicationsettings"));
      }
      if (properties.ContainsKey("profilesettings")) {
        ApplyPropertyString(properties.Get("profilesettings"));
      }
    }

    /// <summary>
    /// Each parsed pair goes through SetProperty, so keys get the same normalization and aliases as
    /// directly set properties.
    /// </summary>
    public void ApplyPropertyString(string text) {
      ScopeMap values = ConnectionUtil.ParseProperties(text);
      KeyEnumerator keys = values.KeyIterator();
      while (keys.HasNext()) {
        string key = (string)keys.Next();
        SetProperty(key, (string)values.Get(key));
      }
    }

    /// <summary>
    /// Reads the file named by runtimesettings, trims leading and trailing whitespace, and turns
    /// each line into a property by joining lines with ';'; a file holding "a=1\r\nb=2" is parsed
    /// as "a=1;b=2". A missing file throws a ConnectionException; an unset property does nothing.
    /// </summary>
    public void LoadRuntimeSettings() {
      string file = properties.Get("runtimesettings");
      if (string.IsNullOrEmpty(file)) {
        return;
      }
      if (!new FileEntry(file).Exists()) {
        throw ErrorFactory.Create("ConnectionException",
          "Loading runtime settings failed. The file specified does not exist. File: {0}.",
          new object[] { file });
      }
      string text = ValueHelper.ReadAllText(file);
      int start = 0;
      while (start < text.Length && char.IsWhiteSpace(text[start])) {
        start++;
      }
      int end = text.Length - 1;
      // The end index stops at start, so a file of only whitespace slices to an empty string.
      while (end > start && char.IsWhiteSpace(text[end])) {
        end--;
      }
      text = StringComparer.Slice(text, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
      ScopeMap settings = ConnectionUtil.ParseProperties(text);
      KeyEnumerator keys = settings.KeyIterator();
      while (keys.HasNext()) {
        string key = (string)keys.Next();
        Set(key, (string)settings.Get(key));
      }
    }

    /// <summary>
    /// Runs only when the HasDynamicProperty setting is true. Each input of the connect script
    /// contributes its default value: names starting with "option:" are also applied to the
    /// provider settings without that prefix, and every name is added to the properties only when
    /// the user has not set it already.
    /// </summary>
    public void LoadDynamicProperties() {
      if (!AppSettings.Current.GetBool("HasDynamicProperty")) {
        return;
      }
      foreach (SchemaRow input in GetConnectionInputs()) {
        string name = input.Get("info:name");
        if (name == null) {
          continue;
        }
        name = ValueHelper.RegexReplace(name.ToLower(), "\\s+", "");
        string defaultValue = input.Get("info:default");
        if (defaultValue == null) {
          defaultValue = "";
        }
        if (name.StartsWith("option:")) {
          AppSettings.Current.Apply(StringComparer.Slice(name, "option:".Length) + "=" + defaultValue);
        }
        if (!properties.ContainsKey(name)) {
          properties.Put(name, defaultValue);
        }
      }
    }

    /// <summary>
    /// Returns the rows of the sys_connect script's info whose info:type is input; when the script
    /// is neither on disk nor in the script store, the list is empty.
    /// </summary>
    public ItemCollection<SchemaRow> GetConnectionInputs() {
      ItemCollection<SchemaRow> inputs = new ItemCollection<SchemaRow>();
      string script = "sys_connect.rsd";
      if (ValueHelper.Exists(ValueHelper.CombinePath(GetScriptLocation(), script)) || GetScriptStore().Contains(script)) {
        foreach (SchemaRow row in GetScriptInfo("sys_connect", true)) {
          string type = row.Get("info:type");
          if (type != null && StringComparer.AreEqual(type, "input")) {
            inputs.Add(row);
          }
        }
      }
      return inputs;
    }

    /// <summary>
    /// The SQLite client connection class is the default provider when cacheprovider is unset.
    /// </summary>
    public string GetCacheProvider() {
      string provider = GetProperty("cacheprovider");
      if (string.IsNullOrEmpty(provider)) {
        return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
      }
      return provider;
    }

    /// <summary>
    /// For the default provider with no cacheconnection, builds a file data source from
    /// cachelocation, computing and storing a default location when none is set; a location that is
    /// an existing folder gets the cache file name appended, so "C:\data" becomes "data
    /// source=file:C:\data\cache.db". Other providers return cacheconnection as given, possibly
    /// empty.
    /// </summary>
    public string GetCacheConnectionString() {
      string connection = GetProperty("cacheconnection");
      if (ValueHelper.IsNullOrEmpty(connection) && GetCacheProvider().ToLower().Equals("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToLower())) {
        connection = GetCacheLocation();
        if (ValueHelper.IsNullOrEmpty(connection)) {
          connection = GetDefaultCacheLocation();
          // Storing the computed location also refreshes cacheKey through SetProperty once
          // Initialize has set it.
          SetProperty("cachelocation", connection);
        }
        if (Directory.Exists(connection)) {
          connection = connection + "\\" + cacheFileName;
        }
        connection = "data source=file:" + connection;
      }
      return connection;
    }

    /// <summary>
    /// Throws when the folder part of the location does not exist; an unset location is accepted.
    /// </summary>
    private void VerifyLocation() {
      string location = GetLocation();
      if (ValueHelper.IsNullOrEmpty(location)) {
        return;
      }
      string folder = ValueHelper.GetDirectoryName(location);
      if (!ValueHelper.Exists(folder)) {
        throw ErrorFactory.Create("ConnectionException",
          "The file or the folder provided in the connection string does not exist. Location: {0}",
          new object[] { location });
      }
    }

    /// <summary>
    /// Prefers cache.db beside the location's folder. Otherwise tries a file named after the
    /// executing assembly with a .db extension, probing that it can be opened for read and write;
    /// the probe file is deleted again if the probe created it. When the probe fails, or the
    /// assembly comes from the global assembly cache, the file goes into a fixed folder under the
    /// user's application data, created if needed; a failure there returns an empty string.
    /// </summary>
    internal string GetDefaultCacheLocation() {
      VerifyLocation();
      string path = "";
      string folder = ValueHelper.GetDirectoryName(GetLocation());
      if (!ValueHelper.IsNullOrEmpty(folder)) {
        return ValueHelper.CombinePath(folder, cacheFileName);
      }
      string fileName = "cache.db";
      bool writable = false;
      FileStream probe = null;
      bool fileCreated = false;
      try {
        Assembly assembly = Assembly.GetExecutingAssembly();
        fileName = assembly.GetName().Name + ".db";
        if (!assembly.GlobalAssemblyCache) {
          path = ResolvePath(fileName, true);
          // Recording whether the file existed before the probe lets the finally block delete only
          // a file the probe itself created.
          fileCreated = !File.Exists(path);
          probe = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
          writable = true;
        }
      }
      catch (Exception) {
      }
      finally {
        if (probe != null) {
          probe.Close();
          try {
            if (fileCreated) {
              File.Delete(path);
            }
          } catch {}
        }
      }
      if (!writable) {
        try {
          string appFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvdeFen");
          path = Path.Combine(appFolder, fileName);
          if (!Directory.Exists(appFolder)) {
            Directory.CreateDirectory(appFolder);
          }
        }
        catch (Exception) {
          path = "";
        }
      }
      return path;
    }

    public string GetCacheLocation() {
      return ExpandPath(GetProperty("cachelocation"));
    }

    /// <summary>
    /// Any parse failure gives false.
    /// </summary>
    private bool ParseBool(string value) {
      bool result = false;
      try {
        result = ValueParser.ToBool(value);
      }
      catch (Exception) {
      }
      return result;
    }

    /// <summary>
    /// Any parse failure, including null or empty input, returns the given default.
    /// </summary>
    private int ParseInt(string value, int defaultValue) {
      int result = defaultValue;
      try {
        result = int.Parse(value);
      }
      catch (Exception) {
      }
      return result;
    }

    public bool CacheMetadata() {
      return GetBool("cachemetadata", false);
    }

    public bool ReplaceInvalidDatesWithNull() {
      return false;
    }

    /// <summary>
    /// Unset means multiple syncs are enabled.
    /// </summary>
    public bool EnableMultipleSyncs() {
      string value = GetProperty("enablemultiplesyncs");
      if (string.IsNullOrEmpty(value)) {
        return true;
      }
      return ParseBool(value);
    }

    public string GetStoresUppercaseIdentifiers() {
      return properties.Get("storesuppercaseidentifiers");
    }

    public string GetStoresLowercaseIdentifiers() {
      return properties.Get("storeslowercaseidentifiers");
    }

    public string GetEnforcePrimaryKeys() {
      return properties.Get("enforceprimarykeys");
    }

    public string GetCacheTransactionSize() {
      return properties.Get("cachetransactionsize");
    }

    public string GetCacheCommandTimeout() {
      return properties.Get("cachecommandtimeout");
    }

    /// <summary>
    /// Defaults to 2000; a non-empty value is converted by ConnectionUtil.ToInt.
    /// </summary>
    public int GetDefaultColumnSize() {
      string value = properties.Get("defaultcolumnsize");
      if (string.IsNullOrEmpty(value)) {
        value = "2000";
      }
      return ConnectionUtil.ToInt(value);
    }

    public bool IsOffline() {
      return ParseBool(GetProperty("offline"));
    }

    internal ItemCollection<SchemaRow> GetColumns(string table) {
      return GetTableColumns(table);
    }

    /// <summary>
    /// Reads the provider's catalog property when one is configured, else catalog; returns an empty
    /// string when unset and uppercases the value when UpperCaseIdentifiers is on.
    /// </summary>
    public string GetCatalog() {
      string catalogProperty = AppSettings.Current.GetString("CatalogProperty");
      string catalog;
      if (ValueHelper.IsNullOrEmpty(catalogProperty)) {
        catalog = GetProperty("catalog");
      }
      else {
        catalog = GetProperty(catalogProperty);
      }
      if (ValueHelper.IsNullOrEmpty(catalog)) {
        catalog = "";
      }
      if (UseUpperCaseIdentifiers()) {
        catalog = catalog.ToUpper();
      }
      return catalog;
    }

    /// <summary>
    /// A profile schema, which exists only when AllowMultipleSchemas is on, wins over the
    /// configured schema property; the result is empty when nothing is set and uppercased when
    /// UpperCaseIdentifiers is on.
    /// </summary>
    public string GetSchema() {
      string schema = GetProfileSchema();
      if (string.IsNullOrEmpty(schema)) {
        string schemaProperty = AppSettings.Current.GetString("SchemaProperty");
        if (ValueHelper.IsNullOrEmpty(schemaProperty)) {
          schema = GetProperty("schema");
        }
        else {
          schema = GetProperty(schemaProperty);
        }
      }
      if (ValueHelper.IsNullOrEmpty(schema)) {
        schema = "";
      }
      if (UseUpperCaseIdentifiers()) {
        schema = schema.ToUpper();
      }
      return schema;
    }

    /// <summary>
    /// Returns empty unless AllowMultipleSchemas is on; then the schema property is used, falling
    /// back to profile.
    /// </summary>
    private string GetProfileSchema() {
      if (!AppSettings.Current.GetBool("AllowMultipleSchemas")) {
        return "";
      }
      string schema = GetProperty("schema");
      if (string.IsNullOrEmpty(schema)) {
        schema = GetProperty("profile");
      }
      return schema;
    }

    /// <summary>
    /// Opened once for the schema at first use, with the fixed default name when no schema is set,
    /// and kept until Release clears it; a schema change after the first call does not switch
    /// stores.
    /// </summary>
    public ScriptStore GetScriptStore() {
      if (scriptStore == null) {
        string schema = GetSchema();
        if (ValueHelper.IsNullOrEmpty(schema)) {
          schema = "EvbeNia";
        }
        scriptStore = ScriptStore.Open(schema);
      }
      return scriptStore;
    }

    /// <summary>
    /// Defaults to 1; only a RemotingException while reading is caught, and ValueHelper.ToInt
    /// supplies 1 for an unparsable value.
    /// </summary>
    public int GetVerbosity() {
      int verbosity = 1;
      try {
        string value = GetProperty("verbosity");
        if (!string.IsNullOrEmpty(value)) {
          verbosity = ValueHelper.ToInt(GetProperty("verbosity"), 1);
        }
      }
      catch (RemotingException) {
        verbosity = 1;
      }
      return verbosity;
    }

    public string GetMaxLogFileSize() {
      return GetProperty("maxlogfilesize");
    }

    private string NextConnectionId() {
      lock (syncRoot) {
        long id = nextConnectionId;
        nextConnectionId = id + 1;
        return id.ToString();
      }
    }

    /// <summary>
    /// Returns the same lock object for table names that differ only in case, creating it under
    /// syncRoot on first use.
    /// </summary>
    private object GetTableLock(string table) {
      lock (syncRoot) {
        string key = table.ToUpper();
        object tableLock;
        if (tableLocks.ContainsKey(key)) {
          tableLock = tableLocks.Get(key);
        }
        else {
          tableLock = new object();
          tableLocks.Put(key, tableLock);
        }
        return tableLock;
      }
    }

    public ItemCollection<SchemaRow> GetScriptColumns(string table) {
      return GetScriptColumns(table, GetPseudoColumns());
    }

    /// <summary>
    /// Runs the table's script in info mode and turns its attribute rows into column rows.
    /// </summary>
    public ItemCollection<SchemaRow> GetScriptColumns(string table, string pseudoColumns) {
      ItemCollection<SchemaRow> info = GetScriptInfo(table, true);
      return BuildScriptColumns(table, info, pseudoColumns);
    }

    /// <summary>
    /// Keeps OUTPUT and DATA attributes, plus INPUT attributes that match a pseudo column; names
    /// containing '*' are dropped unless pseudoColumns is "*=*". A trailing '#' marks a list
    /// column, so "tags#" becomes column "tags" with islist true. Hidden attributes, and with
    /// NormalizeSchema those whose info:normalized is false, are skipped. Ordinals count only
    /// emitted columns. info:type must be present on every attribute because it is uppercased
    /// unchecked.
    /// </summary>
    public ItemCollection<SchemaRow> BuildScriptColumns(string table, ItemCollection<SchemaRow> info, string pseudoColumns) {
      ItemCollection<PseudoColumn> pseudo = SchemaFactory.ParsePseudoColumns(pseudoColumns, table);
      ItemCollection<SchemaRow> columns = new ItemCollection<SchemaRow>();
      ItemCollection<SchemaRow> keys = new ItemCollection<SchemaRow>();
      int ordinal = 0;
      bool normalize = NormalizeSchema();
      for (int index = 0; index < info.Size(); index++) {
        string isList = "false";
        SchemaRow attribute = info.Get(index);
        string type = attribute.Get("info:type").ToUpper();
        if (!type.Equals("OUTPUT") && !type.Equals("DATA")) {
          if (!(type.Equals("INPUT") && SchemaFactory.Matches(pseudo, attribute))) {
            continue;
          }
        }
        string name = attribute.Get("info:name");
        if (name.Contains("*") && !"*=*".Equals(pseudoColumns)) {
          continue;
        }
        if (name.EndsWith("#")) {
          name = StringComparer.Slice(name, 0, name.Length - 1);
          isList = "true";
        }
        string dataType = attribute.Get("info:datatype");
        if (string.IsNullOrEmpty(dataType)) {
          dataType = "string";
        }
        // Ignored types are mapped to string before sizes are adjusted, so an ignored type gets
        // the default string size.
        dataType = MapIgnoredType(dataType);
        bool isKey = ValueHelper.ToBool(attribute.Get("info:iskey"), false);
        bool isReadOnly = ValueHelper.ToBool(attribute.Get("info:isreadonly"), false);
        string isNullable = attribute.Get("info:isnullable");
        string description = attribute.Get("info:description");
        if (string.IsNullOrEmpty(description)) {
          description = name;
        }
        string columnProperties = attribute.Get("info:properties");
        string size = AdjustColumnSize(attribute.Get("info:columnsize"), dataType);
        string scale = AdjustScale(size, attribute.Get("info:scale"), dataType);
        string ownedByDb = attribute.Get("IsOwnedByDB");
        bool hidden = ValueHelper.ToBool(attribute.Get("IsHidden"), false);
        if (!hidden && normalize) {
          string normalized = attribute.Get("info:normalized");
          if (!ValueHelper.IsNullOrEmpty(normalized) && !ValueHelper.ToBool(normalized, true)) {
            hidden = true;
          }
        }
        if (hidden) {
          continue;
        }
        // The table name passed in is itself replaced with its uppercase form, so every later
        // column also uses it.
        if (UseUpperCaseIdentifiers()) {
          table = table.ToUpper();
          name = name.ToUpper();
        }
        SchemaRow column = SchemaFactory.CreateColumn(GetCatalog(), GetSchema(), table, name, size, ordinal++, dataType, isKey, isReadOnly, isNullable, description, columnProperties, scale, false, ownedByDb, hidden);
        column.Set("islist", isList);
        column.Set("info:type", type);
        if (isKey) {
          keys.Add(column);
        }
        string other = attribute.Get("info:other");
        if (other != null) {
          column.Set("other", other);
        }
        string alias = attribute.Get("info:alias");
        if (alias != null) {
          column.Set("alias", alias);
        }
        string required = attribute.Get("info:required");
        if (required != null) {
          column.Set("required", required);
        }
        string references = attribute.Get("info:references");
        if (references != null) {
          column.Set("references", references);
        }
        // Copies every "other:*" attribute key unchanged onto the column.
        foreach (string key in attribute.GetKeys("other:*")) {
          column.Set(key, attribute.Get(key));
        }
        columns.Add(column);
      }
      // With more than one key column the key is composite, so no single key column is marked
      // unique.
      if (keys.Size() > 1) {
        foreach (SchemaRow key in keys) {
          key.Set("IsUnique", "false");
        }
      }
      return columns;
    }

    public ItemCollection<SchemaRow> GetStoredProcedures() {
      return ListScripts(ScriptKind.Procedure);
    }

    public ItemCollection<SchemaRow> GetScriptInfo(string name, bool isTable) {
      ScopeMap parameters = new ScopeMap();
      parameters.Set("@info", "1");
      string path = GetScriptPath(name, isTable);
      return ExecuteScript(path, parameters, 1, ExecutionKind.Info);
    }

    public ItemCollection<SchemaRow> GetScriptInfo(string path) {
      ScopeMap parameters = new ScopeMap();
      parameters.Set("@info", "1");
      return ExecuteScript(path, parameters, 1, ExecutionKind.Info);
    }

    /// <summary>
    /// For a table whose own script is missing, falls back to the generic sys_data.rsd when
    /// SchemaFactory finds one and reports that through usesGenericScript[0]; the caller must pass
    /// an array of at least one element.
    /// </summary>
    public string ResolveScriptPath(string name, bool isTable, bool[] usesGenericScript) {
      string fileName = name + ".rsd";
      string path = ValueHelper.CombinePath(GetScriptLocation(), fileName);
      bool exists = ValueHelper.Exists(path) || GetScriptStore().Contains(fileName);
      if (!exists && isTable && SchemaFactory.HasGenericDataScript(GetScriptLocation(), GetScriptStore())) {
        usesGenericScript[0] = true;
        return ValueHelper.CombinePath(GetScriptLocation(), "sys_data.rsd");
      }
      usesGenericScript[0] = false;
      return GetScriptPath(name, isTable);
    }

    /// <summary>
    /// Parses raw SQL that has no statement yet; a select with a subquery is rewritten and parsed
    /// again, and a failed reparse throws the parser's error or, if none, a generic
    /// RemotingException.
    /// </summary>
    public SelectQuery PrepareQuery(SelectQuery query) {
      if (query.Statement == null && ValueHelper.HasValue(query.GetSql())) {
        query = SelectQuery.Parse(query.GetSql());
      }
      if (query.GetSelect() != null && query.GetSelect().Subquery != null) {
        query = SelectQuery.Parse(query.Rewrite());
        if (query.Statement == null) {
          if (query.GetError() != null) {
            throw query.GetError();
          }
          throw new RemotingException("SQLParser", "The query could not be processed.");
        }
      }
      return query;
    }

    /// <summary>
    /// Rebuilds the subquery and literal maps from the select list of a SELECT, or of the SELECT
    /// inside an INSERT. The table's raw columns are fetched at most once, and only when a subquery
    /// needs them and a table name exists. A WHERE clause on a SELECT is bound to the function
    /// registry at the end.
    /// </summary>
    public void RegisterQueryExpressions(SelectQuery query) {
      subqueries.Clear();
      literals.Clear();
      ItemCollection<SqlExpression> expressions = null;
      string table = "";
      if (query.GetSelect() != null) {
        expressions = query.GetSelect().Columns;
        table = query.GetSelect().TableName;
      }
      else if (query.GetInsert() != null && query.GetInsert().Select != null) {
        expressions = query.GetInsert().Select.Columns;
        table = query.GetInsert().Select.TableName;
      }
      if (expressions != null) {
        ItemCollection<SchemaRow> columns = null;
        foreach (SqlExpression expression in expressions) {
          if (expression is SubqueryExpression) {
            if (columns == null && !ValueHelper.IsNullOrEmpty(table)) {
              columns = GetTableColumns(table, FieldFlags.Raw);
            }
            subqueries.Put(expression.Alias.ToUpper(), SubqueryResolver.Create((SubqueryExpression)expression, functionRegistry, table, columns));
          }
          else if (expression.Kind == ExpressionKind.Value) {
            literals.Put(expression.Alias.ToUpper(), expression.Value);
          }
        }
      }
      if (query.GetSelect() != null && ((SqlNode)query.GetSelect()).Where != null) {
        ((SqlNode)query.GetSelect()).Where.Bind(functionRegistry);
      }
    }

    /// <summary>
    /// Lookups uppercase the name, matching the uppercase aliases stored by
    /// RegisterQueryExpressions, so aliases match without regard to case.
    /// </summary>
    public SubqueryResolver GetSubquery(string name) {
      string key = name.ToUpper();
      return subqueries.ContainsKey(key) ? subqueries.Get(key) : null;
    }

    public ValueExpression GetLiteral(string name) {
      string key = name.ToUpper();
      return literals.ContainsKey(key) ? literals.Get(key) : null;
    }

    /// <summary>
    /// A name containing a dot is taken to carry its own extension; otherwise table scripts get
    /// .rsd and others .rsb, so "orders" becomes "&lt;script location&gt;/orders.rsd" for a table.
    /// </summary>
    public string GetScriptPath(string name, bool isTable) {
      if (name.IndexOf('.') >= 0) {
        return CombineScriptPath(GetScriptLocation(), name);
      }
      return CombineScriptPath(GetScriptLocation(), name) + (isTable ? ".rsd" : ".rsb");
    }

    /// <summary>
    /// Drops a trailing '/' and a trailing "db.rsc" from the folder; a name starting with '/' is
    /// appended directly, otherwise a '/' joins them, so folder "scripts/" and name "a.rsd" give
    /// "scripts/a.rsd". An empty folder returns the name alone.
    /// </summary>
    public static string CombineScriptPath(string folder, string name) {
      if (folder.EndsWith("/")) {
        folder = StringComparer.Slice(folder, 0, folder.Length - 1);
      }
      if (folder.EndsWith("db.rsc")) {
        folder = StringComparer.Slice(folder, 0, folder.Length - "db.rsc".Length);
      }
      if (name.StartsWith("/")) {
        return folder + name;
      }
      if (!ValueHelper.IsNullOrEmpty(folder)) {
        return folder + "/" + name;
      }
      return name;
    }

    /// <summary>
    /// Uses the location's folder as the library folder when it holds DLLs, else its bin subfolder
    /// when that holds DLLs; any failure while searching leaves it null and the engine is still
    /// created.
    /// </summary>
    internal void InitializeScriptEngine() {
      string libraryFolder = null;
      try {
        string folder = ValueHelper.GetDirectoryName(GetLocation());
        if (!ValueHelper.IsNullOrEmpty(folder)) {
          string bin = ValueHelper.CombinePath(folder, "bin");
          if (ValueHelper.GetFiles(folder, "*.dll").Length != 0) {
            libraryFolder = folder;
          }
          else if (ValueHelper.DirectoryExists(bin) && ValueHelper.GetFiles(bin, "*.dll").Length != 0) {
            libraryFolder = bin;
          }
        }
      } catch (Exception) {
      }
      scriptEngine = new ScriptEngine(null, libraryFolder, CreateRuntime());
    }

    /// <summary>
    /// Does nothing unless replicationlogfolder is set. Names the file after the current time down
    /// to milliseconds, creates the folder, and opens the file for appending with a .tmp suffix so
    /// incomplete change sets are told apart from finished ones.
    /// </summary>
    public void BeginChangeSet(string table, ChangeSetInfo info, bool flag) {
      if (!IsReplicationLogEnabled()) {
        return;
      }
      changeSetId = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff");
      string folder = GetString("replicationlogfolder", "");
      new FileEntry(folder).CreateDirectory();
      string file = ValueHelper.CombinePath(folder, changeSetId + ".log.tmp");
      try {
        replicationLog = new StreamWriter(file, true);
      }
      catch (Exception ex) {
        throw new RemotingException("fireBeginChangeSet", ValueHelper.GetMessage(ex));
      }
    }

    /// <summary>
    /// On commit the .tmp file is renamed to .log, otherwise it is deleted; failures are only
    /// logged at level 0, and the writer is dropped in every case so hooks stop writing until the
    /// next BeginChangeSet.
    /// </summary>
    public void EndChangeSet(string table, bool commit) {
      if (!IsReplicationLogEnabled() || replicationLog == null) {
        return;
      }
      try {
        replicationLog.Close();
        string tempFile = ValueHelper.CombinePath(GetString("replicationlogfolder", ""), changeSetId + ".log.tmp");
        string finalFile = ValueHelper.CombinePath(GetString("replicationlogfolder", ""), changeSetId + ".log");
        if (commit) {
          File.Move(tempFile, finalFile);
        }
        else {
          ValueHelper.DeleteFile(tempFile);
        }
      }
      catch (Exception ex) {
        Log("FireEndChangeSet: " + ValueHelper.GetMessage(ex), 0);
      }
      finally {
        replicationLog = null;
      }
    }

    public void OnInsert(string table, RowData row) {
      LogUpsert(table, row);
    }

    public void OnUpdate(string table, RowData row) {
      LogUpsert(table, row);
    }

    /// <summary>
    /// Writes one INSERT OR REPLACE statement with the row's columns in schema order and their
    /// values formatted by their .NET type, so replaying the log overwrites existing rows.
    /// </summary>
    private void LogUpsert(string table, RowData row) {
      if (!IsReplicationLogEnabled() || replicationLog == null) {
        return;
      }
      TextBuilder columns = new TextBuilder();
      TextBuilder values = new TextBuilder();
      System.Data.DataTable schema = row.GetSchemaTable();
      for (int index = 0; index < schema.Rows.Count; index++) {
        if (index > 0) {
          values.Append(",");
          columns.Append(",");
        }
        System.Data.DataRow column = schema.Rows[index];
        columns.Append(column["ColumnName"] as string);
        values.Append(FormatSqlValue(row.GetValue(index), ConnectionUtil.GetTypeName(column["SystemDataType"] as Type)));
      }
      try {
        replicationLog.Write("INSERT OR REPLACE INTO [" + table + "] (" + columns.ToString() + ") VALUES ("
          + values.ToString() + ");" + ValueHelper.NewLine);
      } catch (Exception ex) {
        throw new RemotingException("fireInsertOrUpdate", ValueHelper.GetMessage(ex));
      }
    }

    /// <summary>
    /// Uses only the first column of the row as the key of the DELETE statement.
    /// </summary>
    public void OnDelete(string table, RowData row) {
      if (!IsReplicationLogEnabled() || replicationLog == null) {
        return;
      }
      System.Data.DataRow column = row.GetSchemaTable().Rows[0];
      string name = column["ColumnName"] as string;
      string value = FormatSqlValue(row.GetValue(0), ConnectionUtil.GetTypeName(column["SystemDataType"] as Type));
      try {
        replicationLog.Write("DELETE FROM [" + table + "] WHERE " + name + "=" + value + ";" + ValueHelper.NewLine);
      } catch (Exception ex) {
        throw new RemotingException("fireDelete", ValueHelper.GetMessage(ex));
      }
    }

    /// <summary>
    /// Only level-3 messages are written, each as a statement ending in ';', and only while a
    /// change set is open.
    /// </summary>
    public void OnInfo(int level, string message) {
      if (level == 3 && replicationLog != null && IsReplicationLogEnabled()) {
        try {
          replicationLog.Write(message + ";" + ValueHelper.NewLine);
        } catch (Exception ex) {
          throw new RemotingException("fireInfo", ValueHelper.GetMessage(ex));
        }
      }
    }

    /// <summary>
    /// A null value becomes the unquoted literal NULL, and empty text and the text NULL pass
    /// through unquoted. Booleans "true" and "false" become 1 and 0, date-times are parsed (a
    /// trailing 'Z' means UTC), reformatted and quoted, strings are quoted, and other types are
    /// written as their text.
    /// </summary>
    private string FormatSqlValue(object value, string dataType) {
      string text = value == null ? "NULL" : value.ToString();
      if (ValueHelper.IsNullOrEmpty(text) || StringComparer.AreEqual(text, "NULL")) {
        return text;
      }
      if (ValueHelper.IsNullOrEmpty(dataType)) {
        dataType = "string";
      }
      else {
        dataType = dataType.ToLower();
      }
      if (dataType.Equals("boolean")) {
        if (text.ToLower().Equals("true")) {
          text = "1";
        }
        else if (text.ToLower().Equals("false")) {
          text = "0";
        }
      }
      else if (dataType.Equals("datetime")) {
        try {
          bool utc = text.EndsWith("Z");
          // Parsing errors are rethrown as a RemotingException, so one bad date stops the log
          // write.
          text = QuoteSqlString(TimeStamp.Parse(text, utc, true).ToSqlString(""));
        }
        catch (Exception ex) {
          throw new RemotingException("normalizeValue", ValueHelper.GetMessage(ex));
        }
      }
      else if (dataType.Equals("string")) {
        text = QuoteSqlString(text);
      }
      return text;
    }

    /// <summary>
    /// Splits the text into quoted runs joined by "||", writing tab, newline, carriage return,
    /// apostrophe and semicolon as hex literals outside quotes; "a'b" becomes "'a' || x'27' ||
    /// 'b'". This keeps those characters from ending a string or a statement in the log.
    /// </summary>
    private string QuoteSqlString(string text) {
      string separator = "||";
      string result = "";
      bool inQuotes = false;
      foreach (char ch in text) {
        switch (ch) {
        case '\t':
        case '\n':
        case '\r':
        case '\'':
        case ';':
          if (inQuotes) {
            result += "' ";
            inQuotes = false;
          }
          if (result.Length > 0) {
            result = result + separator + " ";
          }
          result = result + HexLiteral(ch) + " ";
          break;
        default:
          if (!inQuotes) {
            if (result.Length > 0) {
              result = result + separator + " ";
            }
            result += "'";
            inQuotes = true;
          }
          result += ch;
          break;
        }
      }
      if (inQuotes) {
        result += "'";
      }
      return result;
    }

    /// <summary>
    /// The char is cast to a byte, so only its low eight bits reach the two hex digits.
    /// </summary>
    private string HexLiteral(char ch) {
      byte value = (byte)ch;
      return "x'" + hexDigits[(value >> 4) & 0xF] + hexDigits[value & 0xF] + "'";
    }

    protected internal bool IsTableScript(string fileName) {
      return GetExtensionLower(fileName).Equals(".rsd");
    }

    public ItemCollection<SchemaRow> GetViews(string name) {
      return ListTables(ScriptKind.View, name, false, false);
    }

    public ItemCollection<SchemaRow> GetTables(string name) {
      return ListTables(ScriptKind.Table, name, false, false);
    }

    /// <summary>
    /// Returns at once when a query processor is attached. Otherwise sys_connect must exist on disk
    /// or in the store, and a registered operation for its path is preferred over running the file.
    /// </summary>
    public void TestConnection() {
      if (queryProcessor != null) {
        return;
      }
      string script = "sys_connect.rsd";
      if (!ValueHelper.Exists(ValueHelper.CombinePath(GetScriptLocation(), script)) && !GetScriptStore().Contains(script)) {
        throw ErrorFactory.Create("ConnectionException", "This provider does not support testing connections.", new object[0]);
      }
      string path = ValueHelper.CombinePath(GetScriptLocation(), script);
      IOperationInfo operation = null;
      if (AppSettings.Operations != null && AppSettings.Operations.ContainsKey(path)) {
        operation = (IOperationInfo)LockHelper.Resolve(AppSettings.Operations.Get(path));
      }
      if (operation == null) {
        ExecuteScript(path, null, 0, ExecutionKind.Connect);
      }
      else {
        ExecuteScript(operation, null, 0, ExecutionKind.Connect);
      }
    }

    private string GetExtensionLower(string fileName) {
      string extension = GetExtension(fileName);
      return extension != null ? extension.ToLower() : extension;
    }

    /// <summary>
    /// Returns the extension with its dot, an empty string for a name without a dot, and null for
    /// null.
    /// </summary>
    private string GetExtension(string fileName) {
      if (fileName == null) {
        return null;
      }
      int dot = fileName.LastIndexOf('.');
      if (dot == -1) {
        return "";
      }
      return StringComparer.Slice(fileName, dot, fileName.Length);
    }

    /// <summary>
    /// Replication logging is on whenever replicationlogfolder is a non-empty value; errors while
    /// reading count as off.
    /// </summary>
    private bool IsReplicationLogEnabled() {
      bool enabled = false;
      try {
        enabled = !ValueHelper.IsNullOrEmpty(GetString("replicationlogfolder", ""));
      }
      catch (Exception) {
      }
      return enabled;
    }

    /// <summary>
    /// Missing, empty or unparsable values give the default.
    /// </summary>
    public bool GetBool(string name, bool defaultValue) {
      try {
        string value = properties.Get(name.ToLower());
        return value == null || value.Length <= 0 ? defaultValue : ValueParser.ToBool(value);
      } catch (Exception) {
        return defaultValue;
      }
    }

    /// <summary>
    /// Only a missing key gives the default; an empty value is returned as stored.
    /// </summary>
    public string GetString(string name, string defaultValue) {
      string value = properties.Get(name.ToLower());
      return value == null ? defaultValue : value;
    }

    public string GetProviderSetting(string name) {
      return AppSettings.Current.GetString(name);
    }

    public ItemCollection<string> GetPropertyNames() {
      ItemCollection<string> names = new ItemCollection<string>();
      KeyEnumerator keys = properties.KeyIterator();
      while (keys.HasNext()) {
        names.Add((string)keys.Next());
      }
      return names;
    }

    /// <summary>
    /// Refreshes OAuth when the kind needs it and lets the current query add its parameters before
    /// the script runs.
    /// </summary>
    public ItemCollection<SchemaRow> ExecuteScript(string path, ScopeMap parameters, int method, ExecutionKind kind) {
      RefreshOAuthIfNeeded(kind);
      if (Query != null) {
        Query.ApplyParameters(parameters);
      }
      return ExecuteScriptCore(path, parameters, method, kind);
    }

    public ItemCollection<SchemaRow> ExecuteScript(IOperationInfo operation, ScopeMap parameters, int method, ExecutionKind kind) {
      RefreshOAuthIfNeeded(kind);
      if (Query != null) {
        Query.ApplyParameters(parameters);
      }
      return ExecuteScriptCore(operation, parameters, method, kind);
    }

    /// <summary>
    /// Info, Disconnect and Schema runs skip the refresh, Schema runs only while
    /// UseOAuthForSchemaQuery is off; the log line masks the token values and shows only timestamp
    /// and expiry.
    /// </summary>
    private void RefreshOAuthIfNeeded(ExecutionKind kind) {
      bool oauthForSchema = AppSettings.Current.GetBool("UseOAuthForSchemaQuery");
      bool skip = kind == ExecutionKind.Info || (kind == ExecutionKind.Schema && !oauthForSchema) || kind == ExecutionKind.Disconnect;
      if (!skip && oauth != null && oauth.IsEnabled()) {
        oauth.Refresh();
        Log("_persist_oauthaccesstoken: [*****], _persist_oauthaccesstokensecret: [*****], _persist_token_timestamp: ["
          + GetProperty("_persist_token_timestamp")
          + "], _persist_oauthexpiresin: ["
          + GetProperty("_persist_oauthexpiresin")
          + "], _persist_oauthrefreshtoken: [*****]", 5);
      }
    }

    internal ItemCollection<SchemaRow> ExecuteScriptCore(object script, ScopeMap parameters, int method, ExecutionKind kind) {
      if (parameters == null) {
        parameters = new ScopeMap();
      }
      // A missing engine means Initialize has not run, so the connection is initialized here on
      // first use.
      if (scriptEngine == null) {
        Initialize();
      }
      scriptEngine.Reset();
      ((ScriptContext)scriptEngine.GetContext()).GetRequest().Settings.SuppressOutput = true;
      ((ScriptContext)scriptEngine.GetContext()).GetRequest().Settings.Strict = true;
      bool infoOnly = false;
      PageStartTime = Clock.Now();
      if (parameters.Contains("@info")) {
        infoOnly = true;
      }
      ResultCollector collector = new ResultCollector(scriptEngine.GetContext(), infoOnly);
      scriptEngine.SetOutput(collector);
      if (properties != null) {
        // Connect runs also receive every connection property as a script parameter and copy the
        // script inputs into the engine's info row.
        if (kind == ExecutionKind.Connect) {
          SchemaRow info = scriptEngine.GetInfo();
          info.CopyFrom(scriptEngine.GetInputs());
          KeyEnumerator keys = properties.KeyIterator();
          while (keys.HasNext()) {
            string key = (string)keys.Next();
            parameters.Set(key, properties.Get(key));
          }
        }
        // The array size starts at 1 for the ConnectionListener, which always comes first, and
        // grows by one for each of Query, Observer and Tracer that is set.
        int count = 1;
        if (Query != null) {
          SelectQuery query = Query.GetQuery();
          if (query.GetTableFunction() != null) {
            hasTableFunction = true;
          }
          count++;
        }
        if (Observer != null) {
          count++;
        }
        if (Tracer != null) {
          count++;
        }
        IScriptListener[] listeners = new IScriptListener[count];
        count = 0;
        listeners[count++] = new ConnectionListener(this);
        if (Query != null) {
          listeners[count++] = Query;
        }
        if (Observer != null) {
          listeners[count++] = Observer;
        }
        if (Tracer != null) {
          listeners[count++] = Tracer;
        }
        scriptEngine.SetListeners(listeners);
      }
      // Method codes map to the @x-http-method parameter: 0 GET, 1 POST, 2 MERGE, 3 DELETE, 4
      // GETDELETED; any other code sets no method.
      switch (method) {
      case 0:
        parameters.Set("@x-http-method", "GET");
        break;
      case 1:
        parameters.Set("@x-http-method", "POST");
        break;
      case 2:
        parameters.Set("@x-http-method", "MERGE");
        break;
      case 3:
        parameters.Set("@x-http-method", "DELETE");
        break;
      case 4:
        parameters.Set("@x-http-method", "GETDELETED");
        break;
      }
      scriptEngine.SetParameters(parameters);
      // Properties named "pseudo:<name>" become script inputs under <name>; auto-create on the
      // inputs lets these names be set even if the script does not declare them.
      KeyEnumerator names = properties.KeyIterator();
      ((TemplateStream)scriptEngine.GetInputs()).SetAutoCreate(true);
      while (names.HasNext()) {
        string name = (string)names.Next();
        if (name.ToLower().StartsWith("pseudo:")) {
          string pseudoName = StringComparer.Slice(name, "pseudo:".Length);
          scriptEngine.GetInputs().Set(pseudoName, properties.Get(name));
        }
      }
      // A WHERE clause that evaluates to a constant is settled before the script runs: false
      // switches the query to mode 2, which LogPageCompleted reports as schema only, and returns
      // no rows unless ResultsIncludeSchema is set; true removes the clause.
      if (kind == ExecutionKind.Query && Query != null) {
        SelectQuery query = Query.GetQuery();
        if (query.GetSelect() != null && ((SqlNode)query.GetSelect()).Where != null) {
          object result = ((SqlNode)query.GetSelect()).Where.Evaluate(functionRegistry);
          if (result != null) {
            if (result.Equals(false)) {
              Query.SetMode(2);
              if (AppSettings.Current.GetValue("ResultsIncludeSchema", null) == null) {
                return new ItemCollection<SchemaRow>();
              }
            }
            else if (result.Equals(true)) {
              ((SqlNode)query.GetSelect()).Where = null;
            }
          }
        }
        // CREATE column definitions are passed as '#'-suffixed list inputs, one entry per column
        // in declaration order.
        if (query.GetCreate() != null) {
          SchemaRow inputs = scriptEngine.GetInputs();
          ((TemplateStream)inputs).SetAutoCreate(true);
          foreach (ColumnDefinition column in query.GetCreate().Columns) {
            inputs.Set("columnname#", column.Name);
            inputs.Set("datatype#", column.DataType);
            inputs.Set("rsbdatatype#", column.GetScriptType());
            inputs.Set("iskey#", column.IsKey + "");
            inputs.Set("columnsize#", column.Size ?? "");
            inputs.Set("isnullable#", column.IsNullable + "");
            inputs.Set("columndefault#", column.DefaultValue ?? "");
            inputs.Set("autoincrement#", column.AutoIncrement ?? "");
          }
        }
      }
      // A registered operation runs directly; a path is run as a file when the kind is Default or
      // the file exists.
      if (script is IOperationInfo) {
        scriptEngine.Run((IOperationInfo)script);
      }
      else {
        string path = (string)script;
        if (kind == ExecutionKind.Default || ValueHelper.Exists(path)) {
          RunScriptFile(path);
        }
        else {
          // Otherwise the script file name is resolved against the script folder, then looked up
          // in the script store; an empty store entry fails with "Invalid object name", prefixed
          // by the profile schema when there is one.
          string folder = ResolvePath(GetScriptLocation(), false);
          string fileName = ValueHelper.GetScriptFileName(scriptEngine.GetContext(), path);
          string scriptName = ValueHelper.GetScriptName(scriptEngine.GetContext(), path);
          string fullPath = ValueHelper.CombinePath(folder, fileName);
          if (ValueHelper.Exists(fullPath)) {
            RunScriptFile(fullPath);
          }
          else {
            string content = GetScriptStore().Read(fileName);
            if (ValueHelper.IsNullOrEmpty(content)) {
              string objectName = scriptName;
              string profile = GetProfileSchema();
              if (!string.IsNullOrEmpty(profile)) {
                objectName = profile + "." + objectName;
              }
              throw ErrorFactory.Create("ConnectionException", "Invalid object name '{0}'.", new string[] { objectName });
            }
            RunEmbeddedScript(content, fileName, folder);
          }
        }
      }
      lastResultInfo = collector.GetInfo();
      ItemCollection<SchemaRow> rows = collector.GetRows();
      // Client-side filtering applies only to GET runs of a path whose last row carries
      // filter@client and whose query names a table; any error while filtering keeps the
      // unfiltered rows.
      if (method == 0 && rows.Size() > 0
          && !ValueHelper.IsNullOrEmpty(rows.Get(rows.Size() - 1).Get("filter@client"))
          && !ValueHelper.IsNullOrEmpty(Query.GetProperty("Table"))
          && script is string) {
        try {
          rows = ApplyClientFilter(rows, parameters, (string)script);
        }
        catch (Exception) {
        }
      }
      collector.Close();
      scriptEngine.Reset();
      IsTruncated = false;
      if (MaxRows != -1 && rows.Size() > MaxRows && kind == ExecutionKind.Query) {
        IsTruncated = true;
      }
      return rows;
    }

    /// <summary>
    /// Filters on a separate temporary connection and engine, and releases that connection in the
    /// finally block. When no row survives and the rows carried a next-page token, the next page is
    /// fetched instead, which also changes this instance's nextPage and Query.
    /// </summary>
    private ItemCollection<SchemaRow> ApplyClientFilter(ItemCollection<SchemaRow> rows, ScopeMap parameters, string script) {
      ISchemaSource connection = new ISchemaSource();
      try {
        connection.Initialize();
        if (parameters == null) {
          parameters = new ScopeMap();
        }
        ScriptEngine engine = new ScriptEngine(null, null, CreateRuntime());
        ConnectionListener[] listeners = new ConnectionListener[1];
        listeners[0] = new ConnectionListener(connection);
        engine.SetListeners(listeners);
        ClientFilter filter = new ClientFilter(engine.GetContext());
        PageState page = new PageState();
        page.Token = rows.Get(rows.Size() - 1).Get("rows@next");
        if (page.Token == null) {
          page.Token = "";
        }
        parameters.Set("rows@next", page.Token);
        page.Parameters = parameters;
        page.Script = script;
        page.Query = Query;
        ItemCollection<SchemaRow> filtered = FilterRows(rows, filter, Query.GetProperty("Table"));
        if ((filtered == null || filtered.Size() == 0) && !ValueHelper.IsNullOrEmpty(page.Token)) {
          filtered = FetchNextPage(page);
        }
        return filtered;
      }
      finally {
        connection.Release();
      }
    }

    /// <summary>
    /// Uses the filter expression on the last row and the cache database of cacheConnection, so a
    /// cache connection must exist here.
    /// </summary>
    private ItemCollection<SchemaRow> FilterRows(ItemCollection<SchemaRow> rows, ClientFilter filter, string table) {
      rows = filter.Apply(rows, GetTableColumns(table), table, rows.Get(rows.Size() - 1).Get("filter@client"), cacheConnection.GetCacheDb());
      filter.Release(table);
      return rows;
    }

    /// <summary>
    /// Enables includes with the location as their base path before running script text taken from
    /// the script store.
    /// </summary>
    private void RunEmbeddedScript(string content, string fileName, string folder) {
      NodeAccessor context = scriptEngine.GetContext();
      RequestContext request = ((ScriptContext)context).GetRequest();
      ScriptRunner runner = new ScriptRunner(null);
      request.GetInclude().Enabled = true;
      request.GetInclude().BasePath = GetLocation();
      runner.Load(folder, fileName, content, null, null);
      runner.Run(request);
    }

    private void RunScriptFile(string path) {
      NodeAccessor context = scriptEngine.GetContext();
      ((ScriptContext)context).RunFile(path);
    }

    public void ClearNextPage() {
      nextPage = null;
    }

    internal string GetConnectionString(bool forCacheKey) {
      return BuildConnectionString(forCacheKey, false);
    }

    /// <summary>
    /// Property names are sorted, so equal property sets give equal strings whatever order they
    /// were set in. Empty values and the connection object key are skipped; for a cache key, names
    /// starting with '_' and names that IsCacheKeyProperty rejects are skipped too. Values are
    /// quoted with inner quotes doubled, so a value a"b is written as name="a""b", and pairs are
    /// joined with ';'.
    /// </summary>
    internal string BuildConnectionString(bool forCacheKey, bool maskSecrets) {
      TextBuilder builder = new TextBuilder();
      ObjectList names = new ObjectList();
      KeyEnumerator keys = properties.KeyIterator();
      while (keys.HasNext()) {
        names.Add((string)keys.Next());
      }
      names.Sort();
      for (int index = 0; index < names.Size(); index++) {
        string name = (string)names.Get(index);
        string value = properties.Get(name);
        if (value.Equals("") || name.Equals(ConnectionObjectKey)) {
          continue;
        }
        if (forCacheKey && name.StartsWith("_")) {
          continue;
        }
        if (forCacheKey && !IsCacheKeyProperty(name)) {
          continue;
        }
        if (maskSecrets) {
          value = ValueHelper.MaskValue(name, value);
        }
        value = "\"" + value.Replace("\"", "\"\"") + "\"";
        if (builder.Length() > 0) {
          builder.Append(";");
        }
        builder.Append(ValueHelper.Format("{0}={1}", new string[] { name, value }));
      }
      return builder.ToString();
    }

    /// <summary>
    /// A missing or empty token, or the same token as the pending page, clears nextPage so paging
    /// stops rather than fetching one page again. The passed parameters are changed in place to
    /// carry the new token.
    /// </summary>
    public void SetNextPage(SchemaRow last, ScopeMap parameters, string script, QueryContext query) {
      string token = last.Get("rows@next");
      if (token == null || token.Equals("") || (nextPage != null && token.Equals(nextPage.Token))) {
        nextPage = null;
        return;
      }
      parameters.Set("rows@next", token);
      PageState page = new PageState();
      page.Token = token;
      page.Parameters = parameters;
      page.Query = query;
      page.Script = script;
      nextPage = page;
    }

    public ItemCollection<SchemaRow> ListTables(ScriptKind kind, string pattern) {
      return ListTables(kind, pattern, false, false);
    }

    public ItemCollection<SchemaRow> ListTables(ScriptKind kind, string pattern, bool rawRows, bool includeHidden) {
      return ListTablesCore(kind, pattern, rawRows, true, includeHidden);
    }

    /// <summary>
    /// Lists tables or views, filtered to one exact name when a pattern is given. A cached row for
    /// the pattern is used first; otherwise script files and embedded scripts are listed and
    /// cached, and sys_tables or sys_views is also consulted unless the pattern was already found.
    /// Names are sorted by default and each table is emitted once in that order. Errors are logged
    /// at level 0 and rethrown.
    /// </summary>
    public ItemCollection<SchemaRow> ListTablesCore(ScriptKind kind, string pattern, bool rawRows, bool log, bool includeHidden) {
      lock (syncRoot) {
        TextBuilder message = new TextBuilder();
        message.Append("Executed table schema query: Table Pattern: [" + pattern + "], ");
        long start = Clock.Now();
        bool hasPattern = !ValueHelper.IsNullOrEmpty(pattern);
        ItemCollection<SchemaRow> result = new ItemCollection<SchemaRow>();
        try {
          ScopeMap parameters = new ScopeMap();
          ItemCollection<SchemaRow> tables = new ItemCollection<SchemaRow>();
          List<string> names = new List<string>();
          SchemaRow cached = GetCachedTable(cacheKey, pattern, kind, SchemaCacheDuration);
          if (cached != null) {
            // Hidden rows are left out unless includeHidden is set, both for cached rows here and
            // for script and sys rows below.
            bool hidden = ValueParser.ToBool(cached.Get("IsHidden"));
            if (!hidden || includeHidden) {
              tables.Add(cached);
              names.Add(pattern.ToUpper());
            }
          }
          if (tables.Size() <= 0) {
            string scriptFile;
            string cacheTable;
            if (kind == ScriptKind.View) {
              scriptFile = "sys_views.rsd";
              cacheTable = "sys_views";
            }
            else {
              scriptFile = "sys_tables.rsd";
              cacheTable = "sys_tables";
            }
            bool found = false;
            foreach (SchemaRow table in ListScripts(kind, pattern)) {
              string tableName = table.Get("TableName");
              bool hidden = ValueParser.ToBool(table.Get("IsHidden"));
              CacheTable(cacheKey, tableName, table, kind, SchemaCacheDuration);
              if ((!hidden || includeHidden) && !string.IsNullOrEmpty(tableName)) {
                tables.Add(table);
                names.Add(tableName.ToUpper());
              }
            }
            // Without a pattern found stays false, so the sys script is always consulted and its
            // rows are merged with the script files.
            if (hasPattern) {
              found = names.Count > 0;
            }
            if (!found && (ValueHelper.Exists(ValueHelper.CombinePath(GetScriptLocation(), scriptFile)) || GetScriptStore().Contains(scriptFile))) {
              string path = ValueHelper.CombinePath(GetScriptLocation(), scriptFile);
              if (hasPattern) {
                parameters.Set("TableName", pattern);
              }
              ItemCollection<SchemaRow> rows = null;
              CacheDb cacheDb = null;
              try {
                // With CacheMetadata the rows come from the cache database when it has them; a
                // load error or an empty result falls back to running the script, whose rows are
                // then written back to the cache.
                if (CacheMetadata()) {
                  cacheDb = OpenCacheDb(GetCacheProvider(), GetCacheConnectionString());
                  try {
                    rows = LoadCachedRows(cacheDb, cacheTable, pattern);
                  } catch (Exception) {
                    rows = null;
                  }
                }
                if (rows == null || rows.Size() < 1) {
                  IOperationInfo operation = null;
                  if (AppSettings.Operations != null && AppSettings.Operations.ContainsKey(path)) {
                    operation = (IOperationInfo)LockHelper.Resolve(AppSettings.Operations.Get(path));
                  }
                  if (operation == null) {
                    rows = ExecuteScript(path, parameters, 0, ExecutionKind.Schema);
                  }
                  else {
                    rows = ExecuteScript(operation, parameters, 0, ExecutionKind.Schema);
                  }
                  if (CacheMetadata()) {
                    try {
                      InsertCachedRows(cacheDb, cacheTable, rows);
                    } catch (Exception) {
                    }
                  }
                }
              }
              finally {
                CloseCacheDb(cacheDb);
              }
              foreach (SchemaRow table in rows) {
                string tableName = table.Get("TableName");
                // Names already listed from script files are skipped, so a script file wins over a
                // sys row of the same name; the check is case-insensitive because the listed names
                // are uppercase.
                if (tableName == null || tableName.Length <= 0 || names.Contains(tableName.ToUpper())) {
                  continue;
                }
                string originalName = table.Get("TableName");
                bool hidden = ValueParser.ToBool(table.Get("IsHidden"));
                CacheTable(cacheKey, tableName, table, kind, SchemaCacheDuration);
                if (!hidden || includeHidden) {
                  names.Add(originalName);
                  tables.Add(table);
                }
              }
            }
          }
          // Sorting is on by default and can be turned off with the SortTables provider setting.
          if (AppSettings.Current.GetBool("SortTables", true) && names.Count > 1) {
            names.Sort();
          }
          string nameKey = "TableName";
          // For each name only the first matching table is emitted; with a pattern the loop ends
          // after the first match.
          foreach (string name in names) {
            foreach (SchemaRow table in tables) {
              string tableName = table.Get(nameKey);
              if (!ValueHelper.EqualsIgnoreCase(tableName, name)) {
                continue;
              }
              if (hasPattern && !ValueHelper.EqualsIgnoreCase(tableName, pattern)) {
                continue;
              }
              if (rawRows) {
                result.Add(table);
              }
              else {
                string schema = GetSchema();
                if (UseUpperCaseIdentifiers()) {
                  if (tableName != null) {
                    tableName = tableName.ToUpper();
                  }
                  if (schema != null) {
                    schema = schema.ToUpper();
                  }
                }
                // Rows are rebuilt with the current catalog and schema unless rawRows asks for the
                // script rows as they are.
                result.Add(SchemaFactory.CreateTable(GetCatalog(), schema, tableName, kind, table.Get("Properties")));
              }
              break;
            }
            if (hasPattern && result.Size() > 0) {
              break;
            }
          }
        }
        catch (Exception ex) {
          message.Append("Error: " + ValueHelper.GetMessage(ex));
          if (log) {
            Log(message.ToString(), 0);
          }
          throw;
        }
        long end = Clock.Now();
        message.Append("Success: " + result.Size() + " results (" + (end - start) + " ms)");
        if (log) {
          Log(message.ToString(), 1);
        }
        return result;
      }
    }

    public ItemCollection<SchemaRow> ListScripts(ScriptKind kind) {
      return ListScripts(kind, null);
    }

    /// <summary>
    /// Procedure listings take .rsb files; table and view listings take .rsd files whose declared
    /// methods parse to the requested kind. Files on disk are read only when a location is set.
    /// When a name is given, the first disk file with that name ends the scan, even if it is of
    /// another kind, and embedded scripts are then not consulted.
    /// </summary>
    public ItemCollection<SchemaRow> ListScripts(ScriptKind kind, string name) {
      bool tablesOnly = kind != ScriptKind.Procedure;
      ItemCollection<string> found = new ItemCollection<string>();
      ItemCollection<SchemaRow> result = new ItemCollection<SchemaRow>();
      ItemCollection<SchemaRow> files = new ItemCollection<SchemaRow>();
      if (GetLocation() != null && GetLocation() != "") {
        files = ListScriptFiles();
      }
      bool matched = false;
      bool hasName = !ValueHelper.IsNullOrEmpty(name);
      for (int index = 0; index < files.Size(); index++) {
        SchemaRow file = files.Get(index);
        string tableName = GetBaseName(file.Get("rsb:filename"));
        if (hasName && !tableName.ToLower().Equals(name.ToLower())) {
          continue;
        }
        if (tableName != null && UseUpperCaseIdentifiers()) {
          tableName = tableName.ToUpper();
        }
        bool isTable = IsTableScript(file.Get("rsb:filename"));
        if (tablesOnly && isTable) {
          ScriptKind fileKind = ParseMethods(file.Get("rsb:methods"));
          SchemaRow row = RowFactory.Create();
          if (kind == fileKind) {
            found.Add(tableName.ToUpper());
            row.Set("TableName", tableName);
            row.Set("Properties", file.Get("rsb:properties"));
            result.Add(row);
          }
        }
        else if (!tablesOnly && !isTable) {
          SchemaRow row = RowFactory.Create();
          found.Add(tableName.ToUpper());
          row.Set("TableName", tableName);
          row.Set("Properties", file.Get("rsb:properties"));
          result.Add(row);
        }
        if (hasName) {
          matched = true;
          break;
        }
      }
      // Embedded scripts fill in names not found on disk, skipping sys_ scripts and names already
      // listed; the .RSD suffix test is case-sensitive and relies on ListEmbeddedScripts writing
      // uppercase suffixes.
      if (!matched && !GetBool("ExcludeEmbeddedSchemas", false)) {
        ItemCollection<SchemaRow> embedded = ListEmbeddedScripts(name);
        for (int index = 0; index < embedded.Size(); index++) {
          string embeddedName = embedded.Get(index).Get("embeddedname");
          string tableName = GetBaseName(embeddedName);
          if (tableName != null && UseUpperCaseIdentifiers()) {
            tableName = tableName.ToUpper();
          }
          if (found.Contains(GetBaseName(embeddedName.ToUpper()))) {
            continue;
          }
          if (embeddedName.ToUpper().StartsWith("SYS_")) {
            continue;
          }
          if (tablesOnly && embeddedName.EndsWith(".RSD")) {
            SchemaRow row = RowFactory.Create();
            ScriptKind embeddedKind = ParseMethods(embedded.Get(index).Get("info:methods"));
            if (kind == embeddedKind) {
              found.Add(GetBaseName(embeddedName).ToUpper());
              row.Set("TableName", tableName);
              row.Set("Properties", embedded.Get(index).Get("info:properties"));
              result.Add(row);
            }
          }
          else if (!tablesOnly && !embeddedName.EndsWith(".RSD")) {
            SchemaRow row = RowFactory.Create();
            found.Add(GetBaseName(embeddedName).ToUpper());
            row.Set("TableName", tableName);
            row.Set("Properties", embedded.Get(index).Get("info:properties"));
            result.Add(row);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Runs every stored script, or only the one matching the name, in info mode and throws when a
    /// script yields no info row. The embedded name is info:name without spaces plus .RSD or .RSB
    /// by whether the store name ends in ".RSD"; info:name "Sales Orders" in a .RSD script gives
    /// "SalesOrders.RSD".
    /// </summary>
    private ItemCollection<SchemaRow> ListEmbeddedScripts(string name) {
      ScopeMap parameters = new ScopeMap();
      ScriptStore store = GetScriptStore();
      ItemCollection<SchemaRow> result = new ItemCollection<SchemaRow>();
      string[] names = store.GetNames();
      parameters.Set("@info", "1");
      bool hasName = !ValueHelper.IsNullOrEmpty(name);
      foreach (string scriptName in names) {
        string baseName = GetBaseName(scriptName);
        if (hasName && !baseName.ToLower().Equals(name.ToLower())) {
          continue;
        }
        ItemCollection<SchemaRow> info = ExecuteScript(scriptName, parameters, 1, ExecutionKind.Info);
        if (info.Size() <= 0) {
          throw ErrorFactory.Create("ConnectionException", "Unable to get the info item.", new object[0]);
        }
        SchemaRow row = info.Get(0);
        string embeddedName = row.Get("info:name").Replace(" ", "");
        if (scriptName.EndsWith(".RSD")) {
          embeddedName += ".RSD";
        }
        else {
          embeddedName += ".RSB";
        }
        row.Set("embeddedname", embeddedName);
        result.Add(row);
        if (hasName) {
          break;
        }
      }
      return result;
    }

    private string GetBaseName(string fileName) {
      return Path.GetFileNameWithoutExtension(fileName);
    }

    /// <summary>
    /// No methods means a read-only view; a single method must be GET and also gives a view. A
    /// comma list must contain GET, and more than one method makes it a table, so "GET, POST" gives
    /// Table while "POST" throws.
    /// </summary>
    private ScriptKind ParseMethods(string methods) {
      ObjectList list = new ObjectList();
      if (string.IsNullOrEmpty(methods)) {
        return ScriptKind.View;
      }
      if (!methods.Contains(",")) {
        if (StringComparer.AreEqual(methods, "GET")) {
          return ScriptKind.View;
        }
        throw ErrorFactory.Create("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods });
      }
      foreach (string method in ValueHelper.SplitTrim(methods, true, ", ")) {
        list.Add(method.ToUpper());
      }
      if (!list.Contains("GET")) {
        throw ErrorFactory.Create("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods });
      }
      return list.Size() > 1 ? ScriptKind.Table : ScriptKind.View;
    }

    /// <summary>
    /// Scans the folder part of the script location when a profile schema is set, else of the
    /// location, for .rsb and .rsd files not starting with sys_, then parses each file's header to
    /// record its methods and properties.
    /// </summary>
    private ItemCollection<SchemaRow> ListScriptFiles() {
      string profile = GetProfileSchema();
      string folder;
      if (!ValueHelper.IsNullOrEmpty(profile)) {
        folder = ValueHelper.GetDirectoryName(GetScriptLocation());
      }
      else {
        folder = ValueHelper.GetDirectoryName(GetLocation());
      }
      ItemCollection<SchemaRow> files = new ItemCollection<SchemaRow>();
      if (!string.IsNullOrEmpty(folder)) {
        DirectoryInfo directory = new DirectoryInfo(folder);
        foreach (FileInfo file in directory.GetFiles("*.*")) {
          string lower = file.Name.ToLower();
          if ((lower.EndsWith(".rsb") || lower.EndsWith(".rsd")) && !lower.StartsWith("sys_")) {
            SchemaRow row = RowFactory.Create();
            row.Set("rsb:fullpath", file.FullName);
            row.Set("rsb:filename", file.Name);
            files.Add(row);
          }
        }
        foreach (SchemaRow row in files) {
          ScriptRunner runner = new ScriptRunner(row.Get("rsb:fullpath"));
          runner.Parse();
          ScriptInfo info = runner.Header.GetInfo();
          if (info != null) {
            row.Set("rsb:methods", info.Methods);
            row.Set("rsb:properties", info.Properties);
          }
        }
      }
      return files;
    }

    public ItemCollection<SchemaRow> GetTableColumns(string table) {
      return GetTableColumns(table, FieldFlags.Default);
    }

    public ItemCollection<SchemaRow> GetInputColumns(string table) {
      TableSource source = SchemaFactory.GetTableSource(GetScriptLocation(), GetScriptStore(), table);
      ItemCollection<SchemaRow> columns = new ItemCollection<SchemaRow>();
      if (source == TableSource.Script) {
        foreach (SchemaRow column in GetScriptColumns(table, "*=*")) {
          string type = column.Get("info:type");
          if ("INPUT".Equals(type.ToUpper())) {
            columns.Add(column);
          }
        }
      }
      else if (source == TableSource.System) {
        if (table != null && UseUpperCaseIdentifiers()) {
          table = table.ToUpper();
        }
        string pseudoColumns = AppSettings.Current.GetString("PseudoColumns");
        foreach (string pseudo in ValueHelper.SplitTrim(pseudoColumns, true, ',')) {
          string columnName = pseudo;
          if (columnName != null && UseUpperCaseIdentifiers()) {
            columnName = columnName.ToUpper();
          }
          columns.Add(SchemaFactory.CreatePseudoColumn(GetCatalog(), GetSchema(), table, columnName, 0, "string", false, false));
        }
      }
      return columns;
    }

    /// <summary>
    /// Mode 1 asks for raw columns; any other mode gets the default columns.
    /// </summary>
    public ItemCollection<SchemaRow> GetTableColumns(string table, int mode) {
      FieldFlags flags = FieldFlags.Default;
      if (mode == 1) {
        flags = FieldFlags.Raw;
      }
      return GetTableColumns(table, flags);
    }

    public ItemCollection<SchemaRow> GetTableColumns(string table, FieldFlags flags) {
      return GetTableColumns(table, flags, false, true);
    }

    /// <summary>
    /// Holds the per-table lock so one table's columns are fetched once at a time across
    /// connections. Columns come from the schema cache or, on a miss, from sys_tablecolumns for
    /// system tables or from the table script, and are then cached in raw form. Raw flags return
    /// them as they are; otherwise system columns are normalized. The raw columns are also put in
    /// the query's column cache. No columns at all throws, and errors are logged and rethrown.
    /// </summary>
    public ItemCollection<SchemaRow> GetTableColumns(string table, FieldFlags flags, bool includeHidden, bool log) {
      object tableLock = GetTableLock(table);
      lock (tableLock) {
        TextBuilder message = new TextBuilder();
        message.Append("Executed column schema query: [" + table + "]. ");
        long start = Clock.Now();
        ItemCollection<SchemaRow> result = null;
        ItemCollection<SchemaRow> columns = new ItemCollection<SchemaRow>();
        ItemCollection<SchemaRow> rawColumns = new ItemCollection<SchemaRow>();
        try {
          TableSource source = SchemaFactory.GetTableSource(GetScriptLocation(), GetScriptStore(), table);
          ExpireSchemaCaches(7200);
          rawColumns = GetCachedColumns(cacheKey, table, SchemaCacheDuration);
          if (rawColumns != null) {
            columns = rawColumns;
          }
          else {
            if (source == TableSource.System) {
              rawColumns = GetSystemTableColumns(table);
            }
            else if (source == TableSource.Script) {
              rawColumns = GetScriptColumns(table);
            }
            CacheColumns(cacheKey, table, rawColumns, SchemaCacheDuration);
          }
          if (flags == FieldFlags.Raw) {
            result = rawColumns;
          }
          else {
            if (source == TableSource.System) {
              columns = NormalizeColumns(table, rawColumns, includeHidden);
            }
            else if (source == TableSource.Script) {
              columns = rawColumns;
            }
            result = columns;
          }
          // The query's column cache is keyed by the lowercase table name and always receives the
          // raw columns, whatever flags were asked for.
          if (Query != null) {
            Query.ColumnCache.Put(table.ToLower(), rawColumns);
          }
          if (result.Size() <= 0) {
            throw ErrorFactory.Create("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[] { table });
          }
        }
        catch (Exception ex) {
          message.Append("Error: " + ValueHelper.GetMessage(ex));
          if (log) {
            Log(message.ToString(), 0);
          }
          throw;
        }
        long end = Clock.Now();
        message.Append("Success: " + result.Size() + " results (" + (end - start) + " ms)");
        if (log) {
          Log(message.ToString(), 1);
        }
        return result;
      }
    }

    /// <summary>
    /// Returns one row per key or referencing column. A reference must be "table.column", so
    /// "Orders.Id" gives ReferencedTableName Orders and ReferencedColumnName Id, and a reference
    /// without a dot throws.
    /// </summary>
    public ItemCollection<SchemaRow> GetKeyColumns(string table, FieldFlags flags) {
      ItemCollection<SchemaRow> columns = GetTableColumns(table, flags);
      ItemCollection<SchemaRow> keys = new ItemCollection<SchemaRow>();
      for (int index = 0; index < columns.Size(); index++) {
        SchemaRow column = columns.Get(index);
        bool isKey = ValueHelper.ToBool(column.Get("IsKey"), false);
        string references = column.Get("References");
        bool hasReference = !ValueHelper.IsNullOrEmpty(references);
        if (hasReference && references.IndexOf('.') == -1) {
          throw ErrorFactory.Create("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[] { references });
        }
        if (!isKey && !hasReference) {
          continue;
        }
        SchemaRow key = RowFactory.Create();
        key.Set("BaseCatalogName", column.Get("BaseCatalogName"));
        key.Set("BaseSchemaName", column.Get("BaseSchemaName"));
        key.Set("TableName", column.Get("TableName"));
        key.Set("ColumnName", column.Get("ColumnName"));
        key.Set("IsKey", column.Get("IsKey"));
        if (hasReference) {
          key.Set("IsForeignKey", "True");
          key.Set("References", references);
          key.Set("ReferencedTableName", ValueHelper.Split(references, '.')[0]);
          key.Set("ReferencedColumnName", ValueHelper.Split(references, '.')[1]);
        }
        keys.Add(key);
      }
      return keys;
    }

    /// <summary>
    /// Turns system-table column rows into the standard column shape. Scale is read from
    /// DECIMAL_DIGITS, NumericScale or scale in that order, and nullability from IsNullable or
    /// IS_NULLABLE. Types are mapped and sizes adjusted as for script columns. Hidden columns are
    /// skipped unless includeHidden is set, and ordinals count only emitted columns.
    /// </summary>
    public ItemCollection<SchemaRow> NormalizeColumns(string table, ItemCollection<SchemaRow> columns, bool includeHidden) {
      ItemCollection<SchemaRow> result = new ItemCollection<SchemaRow>();
      int ordinal = 0;
      bool multipleSchemas = AppSettings.Current.GetBool("SupportsMultipleSchemas");
      bool normalize = NormalizeSchema();
      for (int index = 0; index < columns.Size(); index++) {
        SchemaRow column = columns.Get(index);
        string dataType = MapIgnoredType(column.Get("SystemDataType"));
        string scale = column.Get("DECIMAL_DIGITS");
        if (scale == null) {
          scale = column.Get("NumericScale");
        }
        if (scale == null) {
          scale = column.Get("scale");
        }
        string size = AdjustColumnSize(column.Get("ColumnSize"), dataType);
        scale = AdjustScale(size, scale, dataType);
        string isNullable = column.Get("IsNullable");
        if (isNullable == null) {
          isNullable = column.Get("IS_NULLABLE");
        }
        string tableName = table;
        // With SupportsMultipleSchemas each row's own table name is used, falling back to the
        // requested table, and the base names are copied across below.
        if (multipleSchemas) {
          tableName = column.Get("TableName");
          if (ValueHelper.IsNullOrEmpty(tableName)) {
            tableName = table;
          }
        }
        string ownedByDb = column.Get("IsOwnedByDB");
        bool hidden = ValueHelper.ToBool(column.Get("IsHidden"), false);
        if (!hidden && normalize) {
          string normalized = column.Get("Normalized");
          if (!ValueHelper.IsNullOrEmpty(normalized) && !ValueHelper.ToBool(normalized, true)) {
            hidden = true;
          }
        }
        if (!includeHidden && hidden) {
          continue;
        }
        string columnName = column.Get("ColumnName");
        if (UseUpperCaseIdentifiers()) {
          if (columnName != null) {
            columnName = columnName.ToUpper();
          }
          if (tableName != null) {
            tableName = tableName.ToUpper();
          }
        }
        SchemaRow row = SchemaFactory.CreateColumn(GetCatalog(), GetSchema(), tableName, columnName, size, ordinal++, dataType,
          ValueHelper.ToBool(column.Get("IsKey"), false), ValueHelper.ToBool(column.Get("IsReadOnly"), false), isNullable,
          column.Get("Description"), column.Get("Properties"), scale, ValueHelper.ToBool(column.Get("IsDBGenerated"), false), ownedByDb, hidden);
        if (multipleSchemas) {
          CopyValue(column, row, "TableName");
          CopyValue(column, row, "BaseColumnName");
          CopyValue(column, row, "BaseCatalogName");
          CopyValue(column, row, "BaseSchemaName");
          CopyValue(column, row, "BaseTableName");
        }
        row.Set("References", column.Get("References"));
        result.Add(row);
      }
      return result;
    }

    private static void CopyValue(SchemaRow source, SchemaRow target, string key) {
      string value = source.Get(key);
      if (value != null) {
        target.Set(key, value);
      }
    }

    /// <summary>
    /// With CacheMetadata the columns come from the cache database first. When none are found and
    /// the connection is not offline, sys_tablecolumns runs with the table name; an offline
    /// connection returns whatever the cache held, possibly nothing.
    /// </summary>
    public ItemCollection<SchemaRow> GetSystemTableColumns(string table) {
      ItemCollection<SchemaRow> columns = new ItemCollection<SchemaRow>();
      string script = "sys_tablecolumns.rsd";
      string path = ValueHelper.CombinePath(GetScriptLocation(), script);
      ScopeMap parameters = new ScopeMap();
      parameters.Set("TableName", table);
      CacheDb cacheDb = null;
      try {
        if (CacheMetadata()) {
          cacheDb = OpenCacheDb(GetCacheProvider(), GetCacheConnectionString());
          try {
            columns = LoadCachedRows(cacheDb, "sys_tablecolumns", table);
          } catch (Exception) {
          }
          if (columns == null) {
            columns = new ItemCollection<SchemaRow>();
          }
        }
        if (columns.Size() == 0 && !IsOffline()) {
          IOperationInfo operation = null;
          if (AppSettings.Operations != null && AppSettings.Operations.ContainsKey(path)) {
            operation = (IOperationInfo)LockHelper.Resolve(AppSettings.Operations.Get(path));
          }
          if (operation == null) {
            columns = ExecuteScript(path, parameters, 0, ExecutionKind.Schema);
          }
          else {
            columns = ExecuteScript(operation, parameters, 0, ExecutionKind.Schema);
          }
          if (CacheMetadata()) {
            // Each row is stamped with the table name so StoreCachedRows can replace exactly this
            // table's rows later.
            foreach (SchemaRow column in columns) {
              column.Set("tablename", table);
            }
            try {
              StoreCachedRows(cacheDb, "sys_tablecolumns", columns, table);
            } catch (Exception) {
            }
          }
        }
      }
      finally {
        CloseCacheDb(cacheDb);
      }
      return columns;
    }

    /// <summary>
    /// Runs sys_disconnect when it exists; a failure is logged at level 0 and not rethrown, so
    /// closing continues, while success is logged at level 4.
    /// </summary>
    private void RunDisconnectScript() {
      TextBuilder message = new TextBuilder();
      message.Append("Executed sys_disconnect: ");
      long start = Clock.Now();
      string script = "sys_disconnect.rsd";
      ScriptStore store = GetScriptStore();
      if (ValueHelper.Exists(ValueHelper.CombinePath(GetScriptLocation(), script)) || store.Contains(script)) {
        string path = ValueHelper.CombinePath(GetScriptLocation(), script);
        ScopeMap parameters = new ScopeMap();
        IOperationInfo operation = null;
        if (AppSettings.Operations != null && AppSettings.Operations.ContainsKey(path)) {
          operation = (IOperationInfo)LockHelper.Resolve(AppSettings.Operations.Get(path));
        }
        try {
          if (operation == null) {
            ExecuteScript(path, parameters, 0, ExecutionKind.Disconnect);
          }
          else {
            ExecuteScript(operation, parameters, 0, ExecutionKind.Disconnect);
          }
        } catch (Exception ex) {
          message.Append(" Error: " + ValueHelper.GetMessage(ex));
          Log(message.ToString(), 0);
          return;
        }
      }
      long end = Clock.Now();
      message.Append("Success: (" + (end - start) + " ms)");
      Log(message.ToString(), 4);
    }

    private void CloseCacheDb(CacheDb cacheDb) {
      if (cacheDb != null) {
        cacheDb.Close();
      }
    }

    /// <summary>
    /// Deletes the table's existing rows from the cache table, when that table exists, before
    /// inserting, so one table's metadata is replaced rather than duplicated. The table name is
    /// cased to match the storage settings, and its quotes are doubled for the SQL literal. Any
    /// failure returns false.
    /// </summary>
    protected internal bool StoreCachedRows(CacheDb cacheDb, string cacheTable, ItemCollection<SchemaRow> rows, string table) {
      bool stored = false;
      if (cacheDb == null || rows == null || rows.Size() == 0 || cacheTable == null || cacheTable.Equals("")) {
        return stored;
      }
      if (GetBool("storesuppercaseidentifiers", false)) {
        table = table.ToUpper();
      }
      if (GetBool("storeslowercaseidentifiers", false)) {
        table = table.ToLower();
      }
      try {
        if (CacheDbUtil.TableExists(cacheDb, cacheTable)) {
          if (!string.IsNullOrEmpty(table)) {
            table = "tablename = '" + table.Replace("'", "''") + "'";
          }
          string sql = ValueHelper.Format("DELETE FROM {0} WHERE ({1})", new string[] { cacheDb.Quote(cacheTable), table });
          CacheDbUtil.ExecuteNonQuery(cacheDb, sql);
        }
        stored = InsertCachedRows(cacheDb, cacheTable, rows);
      } catch (Exception) {
        stored = false;
      }
      return stored;
    }

    /// <summary>
    /// Column names come from the first row's keys and every column is a string of size 2000. The
    /// table is created when missing, and each row is inserted with parameters p1..pn in that key
    /// order. On failure the error is logged and the cache table is dropped so a later call
    /// rebuilds it from scratch.
    /// </summary>
    private bool InsertCachedRows(CacheDb cacheDb, string cacheTable, ItemCollection<SchemaRow> rows) {
      if (GetBool("storesuppercaseidentifiers", false)) {
        cacheTable = cacheTable.ToUpper();
      }
      else if (GetBool("storeslowercaseidentifiers", false)) {
        cacheTable = cacheTable.ToLower();
      }
      bool inserted = false;
      string prefix = cacheDb.ParameterPrefix();
      int parameterIndex = 1;
      if (cacheDb == null || rows == null || rows.Size() == 0 || cacheTable == null || cacheTable.Equals("")) {
        return inserted;
      }
      try {
        string definitions = "";
        string columnNames = "";
        string placeholders = "";
        ObjectList names = new ObjectList();
        foreach (string name in rows.Get(0).GetKeys()) {
          if (!columnNames.Equals("")) {
            definitions += ",";
            columnNames += ",";
            placeholders += ",";
          }
          names.Add(name);
          definitions = definitions + cacheDb.Quote(name) + " " + cacheDb.GetTypeName("string", 2000);
          columnNames = columnNames + cacheDb.Quote(name);
          placeholders = placeholders + prefix + "p" + (parameterIndex++);
        }
        string insert = "INSERT INTO " + cacheDb.Quote(cacheTable) + " (" + columnNames + ") VALUES (" + placeholders + ")";
        string create = "CREATE TABLE " + cacheDb.Quote(cacheTable) + " (" + definitions + ")";
        if (!CacheDbUtil.TableExists(cacheDb, cacheTable)) {
          CacheDbUtil.ExecuteNonQuery(cacheDb, create);
        }
        foreach (SchemaRow row in rows) {
          ObjectList values = new ObjectList();
          for (int index = 0; index < names.Size(); index++) {
            values.Add(row.Get((string)names.Get(index)));
          }
          CacheDbUtil.ExecuteNonQuery(cacheDb, insert, values);
        }
        inserted = true;
      } catch (Exception ex) {
        if (loggerId != null) {
          Logger.Get(loggerId).Write(1, "[Connection: {0}]\t{1}: {2}",
            new string[] { GetUserConnectionId(), "Failed to cache metadata", ex.Message });
        }
        if (cacheDb != null) {
          CacheDbUtil.DropTable(cacheDb, cacheTable);
        }
      }
      return inserted;
    }

    /// <summary>
    /// Returns null when the cache database or table name is missing, else the rows as strings with
    /// nulls turned into empty strings, filtered by tablename when a table is given. A missing
    /// cache table gives an empty list. A read error is logged, the list cleared and the cache
    /// table dropped, so the next call falls back to the scripts.
    /// </summary>
    private ItemCollection<SchemaRow> LoadCachedRows(CacheDb cacheDb, string cacheTable, string table) {
      ItemCollection<SchemaRow> rows = new ItemCollection<SchemaRow>();
      if (cacheTable == null || cacheTable.Length == 0 || cacheDb == null) {
        return null;
      }
      if (table == null) {
        table = "";
      }
      if (GetBool("storesuppercaseidentifiers", false)) {
        cacheTable = cacheTable.ToUpper();
        table = table.ToUpper();
      }
      else if (GetBool("storeslowercaseidentifiers", false)) {
        cacheTable = cacheTable.ToLower();
        table = table.ToLower();
      }
      try {
        if (CacheDbUtil.TableExists(cacheDb, cacheTable)) {
          if (!string.IsNullOrEmpty(table)) {
            table = cacheDb.Quote("tablename") + "= '" + table.Replace("'", "''") + "'";
          }
          string sql = CacheDbUtil.BuildSelect(cacheDb, cacheTable, table);
          cacheDb.Prepare(sql, false);
          cacheDb.Execute();
          while (cacheDb.Read()) {
            TemplateStream stream = new TemplateStream(new DataBag());
            stream.SetAutoCreate(true);
            SchemaRow row = stream;
            int count = cacheDb.FieldCount();
            for (int index = 0; index < count; index++) {
              object value = cacheDb.GetValue(index);
              if (value == null || value == DBNull.Value) {
                value = "";
              }
              row.Set(cacheDb.GetName(index), value.ToString());
            }
            rows.Add(row);
          }
        }
      } catch (Exception ex) {
        if (loggerId != null) {
          Logger.Get(loggerId).Write(1, "[Connection: {0}]\t{1}: {2}",
            new string[] { GetUserConnectionId(), "Failed to open metadata cache", ex.Message });
        }
        rows.Clear();
        try {
          CacheDbUtil.DropTable(cacheDb, cacheTable);
        } catch (Exception) {
        }
      }
      return rows;
    }

    /// <summary>
    /// Returns null on any failure; LoadCachedRows then returns null and callers fall back to
    /// running scripts.
    /// </summary>
    private CacheDb OpenCacheDb(string provider, string connection) {
      try {
        return CacheDbUtil.Open(provider, connection, CreateCacheOptions());
      } catch (Exception) {
        return null;
      }
    }

    /// <summary>
    /// Logs the outcome at level 1, or at level 0 on failure before rethrowing, together with the
    /// connection string with secrets masked.
    /// </summary>
    public void Open() {
      TextBuilder message = new TextBuilder();
      try {
        Initialize();
      } catch (Exception) {
        message.Append("Failed to open EvbeNia connection. Version: [16.0.5917.0].");
        if (!ValueHelper.IsNullOrEmpty(edition)) {
          message.Append(" Edition: [" + edition + "].");
        }
        Log(message.ToString(), 0);
        Log("Connection String: " + BuildConnectionString(false, true), 0);
        throw;
      }
      message.Append("Opened EvbeNia connection. Version: [16.0.5917.0].");
      if (!ValueHelper.IsNullOrEmpty(edition)) {
        message.Append(" Edition: [" + edition + "].");
      }
      Log(message.ToString(), 1);
      Log("Connection String: " + BuildConnectionString(false, true), 1);
    }

    /// <summary>
    /// Steps run in a fixed order: composite properties expand before culture and runtime settings
    /// are read, the script engine exists before dynamic properties run sys_connect, and the cache
    /// key is computed only after all properties are loaded. Logging starts only after catalog and
    /// schema resolution, so earlier Log calls reach only a log sink.
    /// </summary>
    public void Initialize() {
      VerifyLocation();
      queryExecutor = new QueryExecutor(this);
      oauth = new OAuthManager(this);
      ExpandCompositeProperties();
      ValueHelper.SetCulture(GetString("ClientCulture", ""));
      LoadRuntimeSettings();
      InitializeScriptEngine();
      LoadDynamicProperties();
      string provider = GetCacheProvider();
      string connection = GetCacheConnectionString();
      // A provider other than the default SQLite client needs an explicit cache connection string.
      if (!StringComparer.AreEqual(provider, "Community.CsharpSqlite.SQLiteClient.SqliteConnection") && ValueHelper.IsNullOrEmpty(connection)) {
        throw ErrorFactory.Create("ConnectionException", "The Cache Connection property was not set.", new object[0]);
      }
      if (!ValueHelper.IsNullOrEmpty(connection)) {
        cacheConnection = CreateCacheConnection();
      }
      cacheKey = GetConnectionString(true);
      batchManager = new BatchManager(this);
      // A query processor is created only when the QueryProcessor provider setting is non-empty.
      string processor = AppSettings.Current.GetString("QueryProcessor");
      if (!processor.Equals("")) {
        queryProcessor = QueryProcessorFactory.Instance().Create(properties);
        queryProcessor.Attach(this);
        queryProcessor.Connection = this;
        queryProcessor.Open();
      }
      // With connection pooling the connect script runs here; its errors are rethrown unless
      // OpenConnectionInQuiet is set.
      if (AppSettings.Current.GetBool("UseConnectionPooling")) {
        try {
          RunConnectScript();
        } catch (Exception) {
          if (!GetBool("OpenConnectionInQuiet", false)) {
            throw;
          }
        }
      }
      ResolveCatalog();
      ResolveSchema();
      InitializeLogging();
      // A positive querycache attaches the shared query cache for this cache key, creating it when
      // none exists; a non-numeric value throws.
      string value = GetProperty("querycache");
      if (!string.IsNullOrEmpty(value)) {
        QueryCacheSize = 0;
        try {
          QueryCacheSize = int.Parse(value);
        } catch (Exception) {
          throw ErrorFactory.Create("ConnectionException", "The QueryCache property requires a numeric value.", new object[0]);
        }
        if (QueryCacheSize > 0) {
          queryCache = QueryCache.Get(cacheKey);
          if (queryCache == null) {
            queryCache = QueryCache.Create(cacheKey);
          }
        }
      }
      // A non-numeric schemacacheduration throws; 0 makes schema caching also use the global
      // cache.
      value = GetProperty("schemacacheduration");
      if (!string.IsNullOrEmpty(value)) {
        SchemaCacheDuration = 0;
        try {
          SchemaCacheDuration = int.Parse(value);
        } catch (Exception) {
          throw ErrorFactory.Create("ConnectionException", "The SchemaCacheDuration property requires an integer value.", new object[0]);
        }
      }
      if (properties.ContainsKey("emptyvaluemode")) {
        EmptyValueMode = ValueMode.ParseEmpty(properties.Get("emptyvaluemode"));
      }
      if (properties.ContainsKey("nullvaluemode")) {
        NullValueMode = ValueMode.ParseNull(properties.Get("nullvaluemode"));
      }
      string maxConnections = properties.Get("maxconnections");
      if (!string.IsNullOrEmpty(maxConnections)) {
        try {
          int limit = int.Parse(maxConnections);
          ConnectionRegistry.SetMaxConnections(limit);
        } catch (Exception) {
          throw ErrorFactory.Create("ConnectionException", "The MaxConnections property requires an integer value.", new object[0]);
        }
      }
      RegisterFunctions();
      bool oauthForSchema = AppSettings.Current.GetBool("UseOAuthForSchemaQuery");
      if (oauth.IsEnabled() && oauthForSchema) {
        oauth.Refresh();
        Log("_persist_oauthaccesstoken: [*****], _persist_oauthaccesstokensecret: [*****], _persist_token_timestamp: ["
          + GetProperty("_persist_token_timestamp")
          + "], _persist_oauthexpiresin: ["
          + GetProperty("_persist_oauthexpiresin")
          + "], _persist_oauthrefreshtoken: [*****]", 5);
      }
      ConnectionRegistry.Instance().Register(ConnectionId, this);
      isOpen = true;
      // Reset replaces the property map, so a connection re-initialized after Release gets a new
      // id here.
      if (GetProperty("_userconnection") == null) {
        Set("_userconnection", NextConnectionId());
      }
    }

    /// <summary>
    /// Only when no catalog is set, takes the name from the first row of sys_catalogs, using a
    /// fixed default when the script is missing, fails or returns nothing. The value is stored
    /// under the provider's catalog property name when one is configured.
    /// </summary>
    private void ResolveCatalog() {
      string catalog = null;
      if (ValueHelper.IsNullOrEmpty(GetCatalog())) {
        ItemCollection<SchemaRow> rows = null;
        try {
          rows = RunSystemScript("sys_catalogs.rsd", null);
        } catch (Exception) {
        }
        if (rows != null && rows.Size() > 0) {
          catalog = rows.Get(0).Get("name");
        }
        else {
          catalog = "EvdeFen";
        }
      }
      if (catalog != null) {
        string name = "catalog";
        string catalogProperty = AppSettings.Current.GetString("CatalogProperty");
        if (!ValueHelper.IsNullOrEmpty(catalogProperty)) {
          name = catalogProperty;
        }
        Set(name.ToLower(), catalog);
      }
    }

    /// <summary>
    /// Same rule as ResolveCatalog for the schema, using sys_schemas and the fixed default schema
    /// name that GetScriptStore also uses.
    /// </summary>
    private void ResolveSchema() {
      string schema = null;
      if (ValueHelper.IsNullOrEmpty(GetSchema())) {
        ItemCollection<SchemaRow> rows = null;
        try {
          rows = RunSystemScript("sys_schemas.rsd", null);
        } catch (Exception) {
        }
        if (rows != null && rows.Size() > 0) {
          schema = rows.Get(0).Get("name");
        }
        else {
          schema = "EvbeNia";
        }
      }
      if (schema != null) {
        string name = "schema";
        string schemaProperty = AppSettings.Current.GetString("SchemaProperty");
        if (!ValueHelper.IsNullOrEmpty(schemaProperty)) {
          name = schemaProperty;
        }
        Set(name.ToLower(), schema);
      }
    }

    /// <summary>
    /// An empty cachedbtype means Generic; an unrecognized value throws.
    /// </summary>
    private CacheDbType GetCacheDbType() {
      string type = properties.Get("cachedbtype");
      if (string.IsNullOrEmpty(type)) {
        return CacheDbType.Generic;
      }
      if (StringComparer.AreEqual(type, "MySQL")) {
        return CacheDbType.MySql;
      }
      if (StringComparer.AreEqual(type, "SQLServer")) {
        return CacheDbType.SqlServer;
      }
      if (StringComparer.AreEqual(type, "Oracle")) {
        return CacheDbType.Oracle;
      }
      if (StringComparer.AreEqual(type, "PostgreSQL")) {
        return CacheDbType.PostgreSql;
      }
      if (StringComparer.AreEqual(type, "Generic")) {
        return CacheDbType.Generic;
      }
      throw ErrorFactory.Create("ConnectionException",
        "The value for Cache DB Type was not recognized: [{0}]. Possible values are 'MySQL', 'SQLServer', 'Oracle' and 'Generic'.",
        new object[] { type });
    }

    /// <summary>
    /// Falls back to an in-memory SQLite database when the looked-up location is empty, with
    /// primary keys not enforced. Failures are logged at level 3 and rethrown as a
    /// ConnectionException.
    /// </summary>
    internal DataConnection CreateTempDatabase() {
      string location = GetProperty("");
      try {
        if (string.IsNullOrEmpty(location)) {
          location = ":memory:";
        }
        tempDatabase = new DataConnection("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + location);
        CacheOptions options = new CacheOptions();
        options.SetEnforcePrimaryKeys(false);
        tempDatabase.SetOptions(options);
        tempDatabase.Open();
      }
      catch (Exception ex) {
        Log("Temp database creation failed. Error: " + ValueHelper.GetMessage(ex), 3);
        throw ErrorFactory.Create("ConnectionException", "Temp database creation failed. Error: {0}", new object[] { ValueHelper.GetMessage(ex) });
      }
      Log("Temp database created successfully.", 3);
      return tempDatabase;
    }

    /// <summary>
    /// SCOPE_IDENTITY is always registered; the enhanced functions only when supportenhancedsql is
    /// on.
    /// </summary>
    private void RegisterFunctions() {
      functionRegistry = new FunctionRegistry(this);
      functionRegistry.Register("SCOPE_IDENTITY", new ScopeIdentityFunction(this));
      if (SupportEnhancedSql()) {
        functionRegistry.RegisterEnhanced();
      }
    }

    /// <summary>
    /// Clears the script store and the properties through Reset, and unregisters from the
    /// ConnectionRegistry in the finally block even if Reset throws.
    /// </summary>
    public void Release() {
      try {
        scriptStore = null;
        Reset();
        isOpen = false;
      }
      finally {
        ConnectionRegistry.Instance().Unregister(ConnectionId);
      }
    }

    /// <summary>
    /// Runs the disconnect script and releases only when the connection is open; the closing
    /// message is logged and the logger released in every case that does not throw.
    /// </summary>
    public void Close() {
      try {
        if (isOpen) {
          RunDisconnectScript();
          Release();
        }
      }
      catch (Exception ex) {
        Log("Failed to close EvbeNia connection. " + ValueHelper.GetMessage(ex), 0);
        throw;
      }
      Log("Closed EvbeNia connection.", 1);
      Logger.Release(loggerId);
      loggerId = null;
    }

    /// <summary>
    /// Replacing the property map means a connection must be configured again before another
    /// Initialize.
    /// </summary>
    protected internal virtual void Reset() {
      CloseConnections();
      if (queryProcessor != null) {
        queryProcessor.Close();
      }
      properties = new MessageMap<string, string>();
    }

    /// <summary>
    /// Closes the current result, the secondary connection, the cache connection, the batch manager
    /// and the temp database in that order; only a temp database failure is rethrown, after being
    /// logged at level 3.
    /// </summary>
    protected internal void CloseConnections() {
      if (currentResult != null) {
        currentResult.Close();
        currentResult = null;
      }
      if (secondaryConnection != null) {
        secondaryConnection.Close();
      }
      if (cacheConnection != null) {
        cacheConnection.Release();
      }
      if (batchManager != null) {
        batchManager.Close();
      }
      if (tempDatabase != null) {
        try {
          tempDatabase.Close();
        }
        catch (Exception ex) {
          Log("Temp database failed to close. Error: " + ValueHelper.GetMessage(ex), 3);
          throw new Exception(ErrorFactory.Format("Temp database creation failed. Error: {0}", new object[] { ValueHelper.GetMessage(ex) }));
        }
        Log("Temp database closed successfully.", 3);
      }
    }

    public void SetCurrentResult(QueryResult result) {
      currentResult = result;
    }

    /// <summary>
    /// Returns an empty list when no rows or no table were stored, otherwise the stored rows
    /// whichever table is asked for. The table only decides whether the last row is dumped to the
    /// log, which happens at verbosity 5 or more with a log file set.
    /// </summary>
    public ItemCollection<SchemaRow> GetLastResults(string table) {
      if (ValueHelper.IsNullOrEmpty(LastResultsTable) || lastResults == null || lastResults.Size() <= 0) {
        return new ItemCollection<SchemaRow>();
      }
      bool otherTable = table != null && !table.Equals("") && !StringComparer.AreEqual(table, LastResultsTable);
      if (!otherTable && GetVerbosity() >= 5 && !ValueHelper.IsNullOrEmpty(GetLogFile())) {
        try {
          string text = "";
          SchemaRow last = lastResults.Get(lastResults.Size() - 1);
          foreach (string key in last.GetKeys()) {
            if (text.Length > 0) {
              text = text + " ; ";
            }
            text = text + key + " : " + last.GetValue(key, 0);
          }
          Log("[LastResults] " + text + "\r\n", 5);
        }
        catch (RemotingException) {
        }
      }
      return lastResults;
    }

    public ItemCollection<SchemaRow> GetLastResults() {
      return lastResults;
    }

    public void SetLastResults(string table, ItemCollection<SchemaRow> rows) {
      LastResultsTable = table;
      lastResults = rows;
    }

    /// <summary>
    /// Fetches the page held by the result and moves the result on to the connection's new pending
    /// page, which is null after the last page.
    /// </summary>
    public ItemCollection<SchemaRow> FetchNextPage(QueryResult result) {
      ItemCollection<SchemaRow> rows = new ItemCollection<SchemaRow>();
      if (result.NextPage == null) {
        return rows;
      }
      rows = FetchNextPage(result.NextPage);
      result.NextPage = nextPage;
      return rows;
    }

    /// <summary>
    /// Makes the page current, including its query, and uses method 4 (GETDELETED) when the query
    /// has a deleted clause. After the run the next page comes from the last row's token or is
    /// cleared when no rows come back. Errors are logged at level 0 and rethrown.
    /// </summary>
    public ItemCollection<SchemaRow> FetchNextPage(PageState page) {
      if (page == null) {
        return new ItemCollection<SchemaRow>();
      }
      nextPage = page;
      Query = nextPage.Query;
      TextBuilder message = new TextBuilder();
      ItemCollection<SchemaRow> rows = null;
      try {
        int method = 0;
        if (nextPage.Query != null && nextPage.Query.GetQuery() != null && nextPage.Query.GetQuery().GetDeletedClause() != null) {
          method = 4;
        }
        rows = ExecuteScript(nextPage.Script, nextPage.Parameters, method, ExecutionKind.Query);
        if (rows.Size() > 0) {
          SchemaRow last = rows.Get(rows.Size() - 1);
          SetNextPage(last, nextPage.Parameters, nextPage.Script, nextPage.Query);
        }
        else {
          ClearNextPage();
        }
      } catch (Exception ex) {
        message.Append("Error: " + ValueHelper.GetMessage(ex));
        Log(message.ToString(), 0);
        throw;
      }
      LogPageCompleted(0, rows.Size());
      return rows;
    }

    /// <summary>
    /// queryExecutor is created by Initialize, so the connection must be initialized first.
    /// </summary>
    internal QueryResult ExecuteQuery(SelectQuery query, ItemCollection<QueryParameter> parameters) {
      return queryExecutor.Execute(query, parameters);
    }

    /// <summary>
    /// Ensures the design-time cache folder exists, deletes a cache.db not accessed for more than
    /// 30 minutes (closing any open connection to it first), creates the connection when needed and
    /// touches the file's access time so it stays fresh.
    /// </summary>
    internal void OpenDesignTimeCache() {
      string folder = ConnectionUtil.GetDesignCacheFolder();
      DirectoryInfo directory = new DirectoryInfo(folder);
      if (!directory.Exists) {
        try {
          directory.Create();
        }
        catch (Exception ex) {
          throw ErrorFactory.Create("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { ex.Message });
        }
      }
      string path = Path.Combine(folder, "cache.db");
      FileInfo file = new FileInfo(path);
      if (file.Exists && DateTime.Now.Subtract(file.LastAccessTime).TotalMinutes > 30d) {
        if (designTimeCache != null) {
          designTimeCache.Close();
          designTimeCache = null;
        }
        try {
          file.Delete();
        }
        catch (Exception ex) {
          throw ErrorFactory.Create("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { ex.Message });
        }
      }
      if (designTimeCache == null) {
        designTimeCache = new DataConnection(SqlDialect.Sqlite.GetProviderName(), "data source=file:" + path);
      }
      file = new FileInfo(path);
      if (file.Exists) {
        file.LastAccessTime = DateTime.Now;
      }
    }

    /// <summary>
    /// Fills the design-time cache once, with tables, then views, then procedures and their
    /// parameters; it does nothing when there is no cache or it is already loaded.
    /// </summary>
    internal void PopulateDesignTimeCache() {
      if (designTimeCache == null || designTimeCache.IsLoaded()) {
        return;
      }
      designTimeCache.Connect();
      ItemCollection<string> tableNames = new ItemCollection<string>();
      foreach (SchemaRow table in GetTables(null)) {
        tableNames.Add(SchemaFactory.GetTableName(table));
      }
      foreach (string name in tableNames) {
        designTimeCache.AddTable(name, false, GetColumns(name));
      }
      ItemCollection<string> viewNames = new ItemCollection<string>();
      foreach (SchemaRow view in GetViews(null)) {
        viewNames.Add(SchemaFactory.GetTableName(view));
      }
      foreach (string name in viewNames) {
        designTimeCache.AddTable(name, true, GetColumns(name));
      }
      foreach (SchemaRow procedure in GetStoredProcedures()) {
        string name = procedure.Get("TableName");
        designTimeCache.AddProcedure(name, GetProcedureParameters(name));
      }
    }

    public bool IsSyncing() {
      return syncing;
    }

    /// <summary>
    /// Combines .rsb procedure scripts with the rows of sys_sps, read from the metadata cache when
    /// available, and emits a row per procedure whose name equals the given name, or every
    /// procedure when no name is given. A row's name comes from TableName or else ProcedureName.
    /// </summary>
    public ItemCollection<SchemaRow> ListProcedures(string name) {
      ItemCollection<SchemaRow> result = new ItemCollection<SchemaRow>();
      ItemCollection<SchemaRow> procedures = ListScripts(ScriptKind.Procedure);
      ScopeMap parameters = new ScopeMap();
      string script = "sys_sps.rsd";
      string cacheTable = "sys_sps";
      if (ValueHelper.Exists(ValueHelper.CombinePath(GetScriptLocation(), script)) || GetScriptStore().Contains(script)) {
        string path = ValueHelper.CombinePath(GetScriptLocation(), script);
        ItemCollection<SchemaRow> rows = null;
        CacheDb cacheDb = null;
        try {
          if (CacheMetadata()) {
            cacheDb = OpenCacheDb(GetCacheProvider(), GetCacheConnectionString());
            try {
              rows = LoadCachedRows(cacheDb, cacheTable, name);
            } catch (Exception) {
              rows = null;
            }
          }
          if (rows == null || rows.Size() < 1) {
            IOperationInfo operation = null;
            if (AppSettings.Operations != null && AppSettings.Operations.ContainsKey(path)) {
              operation = (IOperationInfo)LockHelper.Resolve(AppSettings.Operations.Get(path));
            }
            if (operation == null) {
              rows = ExecuteScript(path, parameters, 0, ExecutionKind.Schema);
            }
            else {
              rows = ExecuteScript(operation, parameters, 0, ExecutionKind.Schema);
            }
            if (CacheMetadata()) {
              try {
                InsertCachedRows(cacheDb, cacheTable, rows);
              } catch (Exception) {
              }
            }
          }
          if (rows != null) {
            procedures.AddRange((ICollection<SchemaRow>)rows);
          }
        }
        finally {
          CloseCacheDb(cacheDb);
        }
      }
      for (int index = 0; index < procedures.Size(); index++) {
        SchemaRow procedure = procedures.Get(index);
        string procedureName = procedure.Get("TableName");
        if (procedureName == null) {
          procedureName = procedure.Get("ProcedureName");
        }
        if (UseUpperCaseIdentifiers() && procedureName != null) {
          procedureName = procedureName.ToUpper();
        }
        if (ValueHelper.IsNullOrEmpty(name) || StringComparer.AreEqual(name, procedureName)) {
          result.Add(SchemaFactory.CreateProcedure(GetCatalog(), GetSchema(), procedureName));
        }
      }
      return result;
    }

    public ItemCollection<SchemaRow> GetProcedureParameters(string procedure) {
      ItemCollection<SchemaRow> parameters = new ItemCollection<SchemaRow>();
      ItemCollection<SchemaRow> info = GetProcedureInfo(procedure);
      int ordinal = 0;
      for (int index = 0; index < info.Size(); index++) {
        SchemaRow attribute = info.Get(index);
        string type = attribute.Get("info:type");
        if (type == null || !StringComparer.AreEqual(type, "INPUT")) {
          continue;
        }
        string name = attribute.Get("info:name");
        if (name != null && name.Contains("*")) {
          continue;
        }
        if (name == null) {
          name = attribute.Get("ParameterName");
        }
        string dataType = attribute.Get("xs:type");
        if (name == null) {
          continue;
        }
        if (UseUpperCaseIdentifiers()) {
          name = name.ToUpper();
          if (procedure != null) {
            procedure = procedure.ToUpper();
          }
        }
        SchemaRow parameter = RowFactory.Create();
        parameter.Set("Id", "[" + procedure + "][@" + name + "]");
        parameter.Set("ProcedureName", procedure);
        parameter.Set("ParameterName", "@" + name);
        parameter.Set("DataType", dataType == null || dataType.Equals("") ? "string" : dataType);
        parameter.Set("SystemDataType", dataType == null || dataType.Equals("") ? "string" : dataType);
        parameter.Set("Description", attribute.Get("info:description"));
        parameter.Set("Direction", "IN");
        parameter.Set("Ordinal", (ordinal++).ToString());
        parameter.Set("Scale", SchemaFactory.GetScale(parameter) + "");
        parameters.Add(parameter);
      }
      return parameters;
    }

    /// <summary>
    /// With sys_sps the script runs with the procedure name, the engine's info header is put first,
    /// and ParameterName, Direction and SystemDataType are copied to info:name, info:type and
    /// xs:type. GetProcedureParameters then keeps rows whose Direction is INPUT. Without sys_sps, a
    /// known .rsb script is read in info mode, and otherwise the procedure name is used as a script
    /// path.
    /// </summary>
    public ItemCollection<SchemaRow> GetProcedureInfo(string procedure) {
      string script = "sys_sps.rsd";
      if (ValueHelper.Exists(ValueHelper.CombinePath(GetScriptLocation(), script)) || GetScriptStore().Contains(script)) {
        ScopeMap parameters = new ScopeMap();
        // The header comes from scriptEngine, so the engine must already exist when sys_sps is
        // used.
        SchemaRow header = scriptEngine.GetInfo();
        header.Set("description", "Stored procedure listing from sys script.");
        string path = ValueHelper.CombinePath(GetScriptLocation(), script);
        parameters.Set("sp", procedure);
        IOperationInfo operation = null;
        if (AppSettings.Operations != null && AppSettings.Operations.ContainsKey(path)) {
          operation = (IOperationInfo)LockHelper.Resolve(AppSettings.Operations.Get(path));
        }
        ItemCollection<SchemaRow> rows;
        if (operation == null) {
          rows = ExecuteScript(path, parameters, 0, ExecutionKind.Query);
        }
        else {
          rows = ExecuteScript(operation, parameters, 0, ExecutionKind.Query);
        }
        rows.Insert(0, header);
        foreach (SchemaRow row in rows) {
          row.Set("info:name", row.Get("ParameterName"));
          row.Set("info:type", row.Get("Direction"));
          row.Set("xs:type", row.Get("SystemDataType"));
        }
        return rows;
      }
      ItemCollection<SchemaRow> procedures = ListScripts(ScriptKind.Procedure);
      ItemCollection<string> names = new ItemCollection<string>();
      for (int index = 0; index < procedures.Size(); index++) {
        SchemaRow row = procedures.Get(index);
        string name = row.Get("ParameterName");
        if (name == null) {
          name = row.Get("TableName");
        }
        names.Add(name.ToUpper());
      }
      if (names.Contains(procedure.ToUpper())) {
        return GetScriptInfo(procedure, false);
      }
      return GetScriptInfo(procedure);
    }

    /// <summary>
    /// Falls back to passthrough when the ParseSql provider setting is off.
    /// </summary>
    public bool IsQueryPassthrough() {
      bool result = ParseBool(GetProperty(""));
      if (!result) {
        result = !AppSettings.Current.GetBool("ParseSql", true);
      }
      return result;
    }

    public bool NormalizeQuery() {
      string value = GetProperty("NormalizeQuery");
      if (string.IsNullOrEmpty(value)) {
        return false;
      }
      return ParseBool(value);
    }

    /// <summary>
    /// Unset or "invariant" gives the invariant culture; any other name is passed to
    /// CultureInfo.GetCultureInfo, which throws for unknown names.
    /// </summary>
    public CultureInfo GetCulture() {
      string culture = GetProperty("culture");
      CultureInfo result = CultureInfo.InvariantCulture;
      if (!string.IsNullOrEmpty(culture) && !culture.ToLowerInvariant().Equals("invariant")) {
        result = CultureInfo.GetCultureInfo(culture);
      }
      return result;
    }

    public bool AutoCache() {
      return ParseBool(GetProperty("AutoCache"));
    }

    public bool SupportEnhancedSql() {
      try {
        return GetBool("supportenhancedsql", false);
      } catch (Exception) {
        return false;
      }
    }

    public string GetPreloadDataLocation() {
      return GetProperty("preloaddatalocation");
    }

    public bool IsOpen() {
      return isOpen;
    }

    /// <summary>
    /// Writes to the connection's logger with its user connection id, and to the log sink only when
    /// the level is -1 or not above the verbosity. Any logging error is swallowed so logging cannot
    /// break the caller.
    /// </summary>
    public void Log(string message, int level) {
      try {
        if (loggerId != null) {
          Logger.Get(loggerId).Write(level, "[Connection: {0}]\t{1}", new string[] { GetUserConnectionId(), message });
        }
        if (logSink != null) {
          if (level != -1 && level > GetVerbosity()) {
            return;
          }
          logSink.Write(message, level);
        }
      } catch (Exception) {
      }
    }

    private void InitializeLogging() {
      try {
        string logFile = GetLogFilePath();
        int verbosity = GetVerbosity();
        if (ValueHelper.IsNullOrEmpty(logFile) && logListener != null) {
          logFile = "sinkevent://" + ConnectionId;
        }
        if (!string.IsNullOrEmpty(logFile)) {
          if (logListener != null) {
            Set("logfile", logFile);
            int level = ValueHelper.ToInt(GetProperty("Verbosity"), 3);
            if (level < 3) {
              level = 3;
            }
            Set("verbosity", ValueHelper.FormatInt(level));
            verbosity = level;
          }
          Logger logger = Logger.Create(logFile, verbosity, GetMaxLogFileSize());
          if (logListener != null) {
            logger.AddListener(logListener);
          }
          loggerId = logger.GetId();
        }
      }
      catch (Exception) {
      }
    }

    /// <summary>
    /// A relative log file path is placed under the working directory.
    /// </summary>
    private string GetLogFilePath() {
      string logFile = GetLogFile();
      if (!string.IsNullOrEmpty(logFile)) {
        string folder = GetWorkingDirectory();
        if (!Path.IsPathRooted(logFile)) {
          logFile = ValueHelper.CombinePath(folder, logFile);
        }
      }
      return logFile;
    }

    /// <summary>
    /// Gives the cache connection a back reference to this connection.
    /// </summary>
    internal DataConnection CreateCacheConnection() {
      DataConnection connection = new DataConnection(GetCacheProvider(), GetCacheConnectionString(), GetCacheDbType(), CreateCacheOptions());
      connection.Connection = this;
      return connection;
    }

    internal void RunConnectScript() {
      string script = "sys_connect.rsd";
      if (ValueHelper.Exists(ValueHelper.CombinePath(GetScriptLocation(), script)) || GetScriptStore().Contains(script)) {
        string path = ValueHelper.CombinePath(GetScriptLocation(), script);
        IOperationInfo operation = null;
        if (AppSettings.Operations != null && AppSettings.Operations.ContainsKey(path)) {
          operation = (IOperationInfo)LockHelper.Resolve(AppSettings.Operations.Get(path));
        }
        if (operation == null) {
          ExecuteScript(path, null, 0, ExecutionKind.Connect);
        }
        else {
          ExecuteScript(operation, null, 0, ExecutionKind.Connect);
        }
      }
    }

    private static ScriptRuntime CreateRuntime() {
      return RuntimeFactory.Create();
    }

    /// <summary>
    /// Returns null when the script is neither on disk nor in the store; otherwise runs it as a
    /// schema query, preferring a registered operation for its path.
    /// </summary>
    private ItemCollection<SchemaRow> RunSystemScript(string script, ScopeMap parameters) {
      if (!ValueHelper.Exists(ValueHelper.CombinePath(GetScriptLocation(), script)) && !GetScriptStore().Contains(script)) {
        return null;
      }
      string path = ValueHelper.CombinePath(GetScriptLocation(), script);
      IOperationInfo operation = null;
      if (AppSettings.Operations != null && AppSettings.Operations.ContainsKey(path)) {
        operation = (IOperationInfo)LockHelper.Resolve(AppSettings.Operations.Get(path));
      }
      if (operation == null) {
        return ExecuteScript(path, parameters, 0, ExecutionKind.Schema);
      }
      return ExecuteScript(operation, parameters, 0, ExecutionKind.Schema);
    }

    /// <summary>
    /// RowCount adds up rows across pages. A page line is logged while more pages are pending or
    /// when this page is smaller than the running total. The query summary is logged once no next
    /// page remains, marked schema only for mode 2. With pages of 100 and 40 rows, the second call
    /// logs a page line of 40 and then a summary of 140 results. Query must be set.
    /// </summary>
    public void LogPageCompleted(int mode, int count) {
      TextBuilder message = new TextBuilder();
      SelectQuery query = Query.GetQuery();
      RowCount += count;
      if (nextPage != null || count < RowCount) {
        message.Append("Page successful: " + count + " results (" + (Clock.Now() - PageStartTime) + " ms) ");
        if (nextPage != null) {
          message.Append("NextPage: [" + nextPage.Token + "]. ");
        }
        Log(message.ToString(), 2);
        message.SetLength(0);
      }
      if (nextPage == null) {
        message.Append("Executed query: [" + query.GetSql() + "].");
        if (mode == 2) {
          message.Append(" Mode: [Schema Only].");
        }
        message.Append(" Success: ");
        if (query.GetSelect() != null) {
          message.Append(RowCount + " results ");
        }
        message.Append("(").Append((Clock.Now() - QueryStartTime).ToString()).Append(" ms)");
        Log(message.ToString(), 1);
      }
    }
  }

}
#pragma warning restore 1591
