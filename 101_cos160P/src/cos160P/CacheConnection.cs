/*
 * Holds the per-connection state of a script-driven data provider: a property map keyed by
 * lower-case names, shared schema caches, an optional metadata cache database, a replication
 * change log, and the request engine that runs .rsd/.rsb scripts. OpenSession must run before
 * anything else. It loads settings, builds the engine, creates the local store, computes
 * connectionKey and may run the sys_connect, sys_catalogs and sys_schemas scripts. Listing and
 * column lookups go through GetSchemaRowsCore and GetColumnSchemaCore, which check the static
 * per-key caches before running sys_* scripts through ExecuteQuery and ExecuteCore. ExecutePage
 * and SavePageState chain paged results through nextPageState, and CloseConnection runs
 * sys_disconnect and then ReleaseConnection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Globalization;

namespace cos160P
{
    internal partial class CacheConnection : GM, GT
    {
        /// <summary>
        /// Static lock shared by every instance. It guards connectionCounter, metadataLocks, the
        /// sharedSchemaCache lookups, cache purging and all of GetSchemaRowsCore, so table and view
        /// listings are serialized across every connection in the process.
        /// </summary>
        private static object syncRoot = new object();
        /// <summary>
        /// One lock object per upper-cased table name, created on demand by GetMetadataLock and
        /// never removed. Column-schema loads for the same table are serialized across connections,
        /// while different tables can load in parallel.
        /// </summary>
        private static EntityMap<string, object> metadataLocks = new EntityMap<string, object>();
        /// <summary>
        /// Static counter behind NextConnectionId. It starts at 1 and is only incremented under
        /// syncRoot, so every id handed out in the process is distinct.
        /// </summary>
        private static long connectionCounter = 1;
        /// <summary>
        /// Static caches keyed by the lower-cased connectionKey. Connections whose cache-key
        /// properties are identical therefore share cached table and column metadata, even when
        /// they are separate instances.
        /// </summary>
        internal static EntityMap<string, Cache> sharedSchemaCache = new EntityMap<string, Cache>();
        /// <summary>
        /// Created in OpenSession through CreateSqliteStore when a cache connection string exists.
        /// FilterRowsLocally passes localStore.f() to the temp-table import, and CloseResources
        /// calls its y().
        /// </summary>
        internal ReaderOwner localStore = null;
        internal ReaderOwner metaStore = null;
        /// <summary>
        /// Design-time metadata store. EnsureDesignCache creates it lazily and drops it when its
        /// file has gone unused for more than 30 minutes, and RefreshDesignCache fills it.
        /// </summary>
        internal ReaderOwner designStore = null;
        /// <summary>
        /// Set by CreateTempDatabase; CloseResources closes it and logs the outcome at level 3.
        /// </summary>
        internal ReaderOwner tempStore = null;
        /// <summary>
        /// Created in OpenSession; CloseResources calls its ClearCache.
        /// </summary>
        internal MetadataLoader operationQueue = null;
        /// <summary>
        /// Non-null only between BeginChangeSet and EndChangeSet while replication is enabled. The
        /// Fire* methods write SQL statements to it and do nothing while it is null.
        /// </summary>
        private System.IO.TextWriter changeLogWriter = null;
        /// <summary>
        /// Assigned in OpenSession only when QueryCache is a positive integer. It is looked up by
        /// connectionKey first, so connections with the same key reuse one instance.
        /// </summary>
        internal Me queryCache = null;
        /// <summary>
        /// File name appended to a directory-valued cache location, and to the location's directory
        /// when GetCacheFileLocation derives the default cache file.
        /// </summary>
        private string cacheFileName = "cache.db";
        /// <summary>
        /// Property key that BuildConnectionText always leaves out of the generated string.
        /// </summary>
        public static string ConnectionObjectKey = "connectionobject";
        public static string UidPropertyKey = "connectionuid";
        /// <summary>
        /// State of the next page. SavePageState sets it when the last row carries a new rows@next
        /// token and clears it otherwise; ExecutePage and GetNextPage consume it.
        /// </summary>
        internal TableContext nextPageState = null;
        /// <summary>
        /// Created in OpenSession, so BuildResult only works after a session has been opened.
        /// </summary>
        private MetadataQuery metadataQuery = null;
        /// <summary>
        /// Shared request factory used for query processing.
        /// </summary>
        internal RequestFactory engine;
        /// <summary>
        /// Set true at the end of OpenSession and false in ReleaseConnection; CloseConnection runs
        /// sys_disconnect only while it is true.
        /// </summary>
        private bool opened = false;
        private bool readOnlyMode = false;
        /// <summary>
        /// Set by GetCacheConnection when no cache location was given and a default file location
        /// had to be derived.
        /// </summary>
        private bool usesDefaultCacheLocation = false;
        /// <summary>
        /// Replaced after each ExecuteCore run with collector.y().
        /// </summary>
        private HOT lastResultInfo = null;
        /// <summary>
        /// Connection string built from the cache-key properties only. It stays empty until
        /// OpenSession sets it; after that every SetConnectionProperty call rebuilds it, so cache
        /// lookups follow property changes.
        /// </summary>
        private string connectionKey = "";
        /// <summary>
        /// Reader registered through SetEventSink; CloseResources closes and clears it.
        /// </summary>
        private DataReaderBase activeReader = null;
        /// <summary>
        /// Connection properties. SetConnectionProperty stores keys lower-cased and passed through
        /// StringUtil.k with a whitespace pattern, while GetProperty only lower-cases the requested
        /// name. ResetState replaces the whole map with an empty one.
        /// </summary>
        private EntityMap<string, string> properties = new EntityMap<string, string>();
        /// <summary>
        /// Rows recorded by SetLastResults together with lastQueryKey; GetLastResults hands them
        /// out only for a matching or empty query.
        /// </summary>
        private RowList<HOT> lastResults = null;
        /// <summary>
        /// Per-instance cache used with a fixed age of 7200 when schemaCacheDuration is 0;
        /// CacheColumns and CacheTable write to it only in that case.
        /// </summary>
        internal Cache sharedCache = new Cache();
        /// <summary>
        /// executed query
        /// </summary>
        public string lastQueryKey = null;
        /// <summary>
        /// When set, it receives the parameters before every run, becomes a result interceptor,
        /// supplies the client-side filter table and gets the raw column rows in
        /// GetColumnSchemaCore. ExecutePage replaces it with the page's options.
        /// </summary>
        public ML queryContext = null;
        /// <summary>
        /// Optional interceptor that ExecuteCore installs after queryContext.
        /// </summary>
        public MH paginationHandler = null;
        /// <summary>
        /// Optional interceptor that ExecuteCore installs last.
        /// </summary>
        public Mv traceHandler = null;
        /// <summary>
        /// -1 means no limit. Otherwise ExecuteCore sets isTruncated when a next-mode run returns
        /// more rows than this, e.g. 120 rows with a limit of 100.
        /// </summary>
        public int maxResults = -1;
        /// <summary>
        /// Cleared at the end of every ExecuteCore run before the truncation test.
        /// </summary>
        public bool isTruncated = false;
        /// <summary>
        /// start timestamp
        /// </summary>
        public long startTime = 0;
        /// <summary>
        /// timestamp for query execution
        /// </summary>
        public long executionStart = 0;
        /// <summary>
        /// Running total that LogPage adds each page size to; it decides whether per-page lines are
        /// written and is the total in the final summary.
        /// </summary>
        public long rowsReturned = 0;
        public int fetchMode = 2;
        /// <summary>
        /// Local time formatted to the millisecond. It names the .log.tmp file written during a
        /// change set and the .log file it becomes on commit.
        /// </summary>
        private string changeSetId = "";
        /// <summary>
        /// Lower-case type names from IgnoreTypes. It stays null until MapIgnoredType first runs;
        /// after that the list is reused and the property is not read again.
        /// </summary>
        private RowList<string> ignoredTypes = null;
        /// <summary>
        /// -1 until NormalizeColumnSize first reads MaxPrecision; then 0 when the property is
        /// unset, or the configured value.
        /// </summary>
        private int maxPrecision = -1;
        /// <summary>
        /// Cached _userconnection value used as the connection tag in every log line.
        /// </summary>
        private string userConnectionKey = null;
        /// <summary>
        /// Optional edition text appended to the open and failure log messages.
        /// </summary>
        private string edition = null;
        /// <summary>
        /// Per-query map from the upper-cased T text of each function-call column to its
        /// ColumnSource, rebuilt by RegisterQueryCallbacks.
        /// </summary>
        private EntityMap<string, ColumnSource> tableFunctions = new EntityMap<string, ColumnSource>();
        /// <summary>
        /// Per-query map from the upper-cased T text of each constant column to its p value,
        /// rebuilt together with tableFunctions.
        /// </summary>
        private EntityMap<string, ConstantSpec> constants = new EntityMap<string, ConstantSpec>();
        /// <summary>
        /// Built lazily by GetSchemaDescriptor from the schema name; ReleaseConnection clears it so
        /// the next session rebuilds it from the schema then in effect.
        /// </summary>
        private iA schemaDescriptor = null;
        /// <summary>
        /// Created by InitializeFunctions in OpenSession; handed to ColumnSource.V and to the
        /// query's Y part in RegisterQueryCallbacks and ExecuteCore.
        /// </summary>
        internal PseudoColumnRegistry functionRegistry = null;
        /// <summary>
        /// Replaced in OpenSession through Mr.d when an EmptyValueMode property exists.
        /// </summary>
        internal Mr emptyValueMode = Mr.azc;
        /// <summary>
        /// Replaced in OpenSession through Mr.o when a NullValueMode property exists.
        /// </summary>
        internal Mr nullValueMode = Mr.I;
        internal string instanceId = MW.V();
        /// <summary>
        /// oauth token management
        /// </summary>
        internal TM oauthState = null;
        /// <summary>
        /// Id of the FileLogger opened by InitializeLogging; null means messages go to no file.
        /// CloseConnection passes it to FileLogger.d and clears it.
        /// </summary>
        private string logId = null;
        /// <summary>
        /// Set by ExecuteCore when the current query has hints; nothing here clears it.
        /// </summary>
        private bool hasQueryHints = false;
        /// <summary>
        /// -1 while QueryCache is unset; otherwise the parsed value from OpenSession.
        /// </summary>
        internal int queryCacheSize = -1;
        /// <summary>
        /// default cache TTL
        /// </summary>
        internal int schemaCacheDuration = 3600;
        internal bool isDisposed = false;
        /// <summary>
        /// When set, Log forwards messages whose level is at most GetVerbosity(), and level -1
        /// messages always.
        /// </summary>
        private Mn logListener = null;
        private iT logEventSink = null;

        /// <summary>
        /// Upper-case hex digits indexed by a 4-bit value in HexLiteral.
        /// </summary>
        private static char[] hexDigits = { 
        '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C',
        'D', 'E', 'F' };

        #region Private Methods

        /// <summary>
        /// Gets timeout
        /// </summary>
        public int GetTimeout()
        {
            // Default of 15 seconds, kept when the timeout property is missing or BoolParser.q
            // throws on it.
            int commandTimeout = 15;
            try
            {
                commandTimeout = BoolParser.q(GetProperty("timeout"));
            }
            catch (System.Exception)
            {
            }
            return (commandTimeout);
        }

        private string GetUserConnectionKey()
        {
            // Read once and then cached, so later changes to _userconnection are not reflected in
            // log lines.
            if (userConnectionKey == null)
                userConnectionKey = GetProperty("_userconnection");
            return userConnectionKey;
        }

        public bool IsUpperCaseIdentifiers()
        {
            // False when the property is missing or cannot be parsed.
            return GetBoolProperty("UpperCaseIdentifiers", false);
        }

        /// <summary>
        /// Decides whether a property takes part in connectionKey. With a CacheKeyProperties
        /// provider setting, the lower-case name counts when it occurs anywhere in that text; this
        /// is a substring search, so 'user' also counts if the setting contains 'username'. Without
        /// the setting, every property except SchemaCacheDuration and Other counts.
        /// </summary>
        private bool IsCacheKeyProperty(string name)
        {
            bool isKey = false;
            string keys = OperationRegistry.ConnectionSettings.A("CacheKeyProperties");
            if (!StringUtil.eI(keys))
            {
                if (keys.IndexOf(name.ToLower()) != -1)
                    isKey = true;
            }
            else
            {
                if (!name.ToLower().Equals("schemacacheduration") && !name.ToLower().Equals("other"))
                    isKey = true;
            }
            return isKey;
        }

        /// <summary>
        /// Only decimal, double and float keep a scale; other types, or a missing size or scale,
        /// give null. A scale larger than the size is clamped: if BoolParser.q yields 10 for the
        /// size and 12 for the scale, the result is '9', while scale 2 stays '2'. If either
        /// conversion throws, InvalidConnectionProperty is raised.
        /// </summary>
        private string NormalizeScale(string size, string scale, string type)
        {
            if (scale == null || scale.Equals("") || size == null || size.Equals(""))
                return null;
            type = type.ToLower();
            if (type.Equals("decimal") || type.Equals("double") || type.Equals("float"))
            {
                try
                {
                    int scaleValue = BoolParser.q(scale);
                    int sizeValue = BoolParser.q(size);
                    if (scaleValue > sizeValue)
                        return "" + (sizeValue - 1);
                    return scale == null ? "" : scale;
                }
                catch (System.Exception) 
                {
                    throw ErrorFactory2.u("InvalidConnectionProperty", "Invalid schema configuration: The scale and size (precision) must be numeric.", new object[0]);
                }
            }
            return null;
        }

        /// <summary>
        /// Two adjustments. First, a string type whose size is missing or not positive gets
        /// GetDefaultColumnSize, 2000 unless configured; if int.Parse throws, the size text is kept
        /// unchanged. Second, a positive MaxPrecision replaces the size of decimal, double and
        /// float columns, e.g. MaxPrecision 18 turns size 38 into '18'.
        /// </summary>
        private string NormalizeColumnSize(string size, string type)
        {
            string columnSize = size;
            try
            {
                int customSize = 0;
                if (size != null && size.Length > 0)
                    customSize = int.Parse(columnSize);
                if (customSize <= 0 && TextUtil.e(type, "string"))
                    columnSize = "" + GetDefaultColumnSize();
            }
            catch (System.Exception)
            {
            }

            // MaxPrecision is read and validated only once per connection; non-integer text raises
            // InvalidConnectionProperty at that first read.
            if (maxPrecision == -1)
            {
                string maxPrecisionText = GetProperty("maxprecision");
                maxPrecision = 0;
                if (maxPrecisionText != null && !maxPrecisionText.Equals(""))
                {
                    try
                    {
                        maxPrecision = BoolParser.q(maxPrecisionText);
                    }
                    catch (System.Exception)
                    {
                        throw ErrorFactory2.u("InvalidConnectionProperty", "Incorrect value for the connection property Max Precision. It requires an integer. The following value was provided: {0}.", maxPrecisionText);
                    }
                }
            }

            if (maxPrecision > 0)
            {
                type = type.ToLower();
                if (type.Equals("decimal") || type.Equals("double") || type.Equals("float"))
                    columnSize = "" + maxPrecision;
            }
            return columnSize;
        }

        /// <summary>
        /// Reports a column as string when its lower-cased type is listed in the comma-separated
        /// IgnoreTypes property, e.g. IgnoreTypes 'time,date' maps a Date column to string. Types
        /// not listed are returned as given.
        /// </summary>
        private string MapIgnoredType(string dataType)
        {
            string type = dataType;

            // The list is built once; bad IgnoreTypes text is reported at that first call.
            if (ignoredTypes == null)
            {
                ignoredTypes = new RowList<string>();
                string ignoreTypesText = GetProperty("ignoretypes");
                if (ignoreTypesText != null && !ignoreTypesText.Equals(""))
                {
                    ignoreTypesText = ignoreTypesText.ToLower();
                    try
                    {
                        string[] ignoreTypeList = StringUtil.Hr(ignoreTypesText, ',');
                        for (int i = 0; i < ignoreTypeList.Length; i++)
                            ignoredTypes.Add(ignoreTypeList[i]);
                    }
                    catch (System.Exception)
                    {
                        throw ErrorFactory2.u("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", ignoreTypesText);
                    }
                }
            }
            if (ignoredTypes.M() > 0)
            {
                if (ignoredTypes.Contains(dataType.ToLower()))
                    type = "string";
            }
            return type;
        }

        private static Cache GetSharedCache(string key)
        {
            // Get-or-create runs under syncRoot, so two connections with the same key never end up
            // with separate Cache objects. The key is lower-cased, so keys differing only in case
            // share one cache.
            string lowerKey = key.ToLower();
            lock (syncRoot)
            {
                Cache cache = sharedSchemaCache.N(lowerKey);
                if (cache == null)
                {
                    cache = new Cache();
                    sharedSchemaCache.W(lowerKey, cache);
                }
                return cache;
            }
        }

        private void PurgeCaches(int seconds)
        {
            // Calls PurgeAll with the given age on every shared per-key cache, only when seconds
            // is positive, and always with 7200 on this instance's sharedCache.
            lock (syncRoot)
            {
                if (seconds > 0)
                {
                    foreach (string key in sharedSchemaCache.W())
                    {
                        sharedSchemaCache.N(key).PurgeAll(seconds);
                    }
                }
                sharedCache.PurgeAll(7200);
            }
        }

        /// <summary>
        /// Gets the cached columns of the specified table.
        /// </summary>
        private RowList<HOT> GetCachedColumns(string key, string table, int duration)
        {
            // Table names are upper-cased, so 'orders' and 'ORDERS' share an entry. A non-zero
            // duration reads the shared per-key cache with that age limit; zero reads this
            // instance's sharedCache with 7200. A hit is passed through SchemaHelper.CloneRows and
            // logged at level 5.
            RowList<HOT> columns = null;

            if (duration != 0)
            {
                columns = GetSharedCache(key).GetBox(table.ToUpper(), duration);
            }
            else
            {
                columns = sharedCache.GetBox(table.ToUpper(), 7200);
            }
            if (columns != null)
            {
                columns = SchemaHelper.CloneRows(columns);
                this.Log("Retrieved " + columns.M() + " cached columns of the table " + table + ".", 5);
            }
            return columns;
        }

        private HOT GetCachedTable(string key, string table, GP kind, int duration)
        {
            // Tables and views use separate slots of the cache (GetItem and GetKeyed); an empty
            // name or any other kind returns null. A hit is returned as a new ColumnProxy over
            // ColumnCopier.t of the cached row.
            HOT row = null;
            if (table == null || table.Length == 0)
                return null;
            if (kind == GP.Table)
            {
                if (duration != 0)
                    row = GetSharedCache(key).GetItem(table.ToUpper(), duration);
                else
                    row = sharedCache.GetItem(table.ToUpper(), 7200);
            }
            else if (kind == GP.View)
            {
                if (duration != 0)
                    row = GetSharedCache(key).GetKeyed(table, duration);
                else
                    row = sharedCache.GetKeyed(table.ToUpper(), 7200);
            }
            if (row != null)
            {
                ColumnProxy copy = new ColumnProxy(ColumnCopier.t(((ColumnProxy)row).u(), false));
                row = copy;
            }
            return row;
        }

        private void CacheColumns(string key, string table, RowList<HOT> columns, int duration)
        {
            // Null or empty lists and empty table names are ignored. The rows always go into the
            // shared per-key cache, and with duration 0 also into sharedCache, which is where
            // GetCachedColumns looks in that case.
            if (columns == null || columns.M() == 0 || table == null || table.Length == 0)
                return;
            Cache cache = GetSharedCache(key);
            cache.SetBox(table.ToUpper(), columns);

            if (duration == 0)
            {
                sharedCache.SetBox(table.ToUpper(), columns);
            }
            this.Log("Caching " + columns.M() + " columns of the table " + table + ".", 5);
        }

        private void CacheTable(string key, string table, HOT row, GP kind, int duration)
        {
            // Mirrors CacheColumns for a single table or view row: tables go to the item slot,
            // views to the keyed slot, and duration 0 also fills sharedCache.
            if (row == null || table.Length == 0)
                return;
            Cache cache = GetSharedCache(key);
            if (kind == GP.Table)
            {
                cache.SetItem(table.ToUpper(), row);
                if (duration == 0)
                {
                    sharedCache.SetItem(table.ToUpper(), row);
                }
            }
            else if (kind == GP.View)
            {
                cache.SetKeyed(table.ToUpper(), row);
                if (duration == 0)
                {
                    sharedCache.SetKeyed(table.ToUpper(), row);
                }
            }
        }

        #endregion

        #region Internal Methods

        public JA GetIdentifierQuote()
        {
            // JA.O is returned only when both provider quote settings pass StringUtil.HL against a
            // backtick; any other pair gives JA.n.
            string openQuote = OperationRegistry.ConnectionSettings.A("IdentifierOpenQuote");
            string closeQuote = OperationRegistry.ConnectionSettings.A("IdentifierCloseQuote");
            if (StringUtil.HL("`", openQuote) && StringUtil.HL("`", closeQuote))
                return JA.O;
            return JA.n;
        }

        /// <summary>
        ///  Update the connection timeout
        /// </summary>
        /// <param name="seconds">timeout in seconds</param>
        public void SetTimeout(int seconds)
        {
            // Goes through SetConnectionProperty, so connectionKey is rebuilt when a session has
            // already set it.
            this.SetConnectionProperty("timeout", "" + seconds);
        }

        /// <summary>
        /// Gets connection path
        /// </summary>
        /// <returns>location</returns>
        public string GetLocation()
        {
            // Never returns null: a missing location becomes an empty string after ExpandPath.
            string location = GetProperty("location");
            location = this.ExpandPath(location);
            string result = location == null ? "" : location;
            return result;
        }

        public string GetBasePath()
        {
            // When the schema name matches the default schema literal through TextUtil.e, scripts
            // sit directly in the location; any other schema is passed to StringUtil.P together
            // with the location. GetSchemaDescriptor uses the same literal as its default.
            string schema = this.GetSchemaName();
            string path;
            if (TextUtil.e(schema, "MSProject"))
                path = GetLocation();
            else
                path = StringUtil.P(GetLocation(), schema);
            return path;
        }

        /// <summary>
        /// Gets log file path
        /// </summary>
        /// <returns>logfile</returns>
        public string GetLogFile()
        {
            // Never returns null; a missing log file becomes an empty string.
            string logFile = GetProperty("logfile");
            logFile = this.ExpandPath(logFile);
            string result = (logFile == null) ? "" : logFile;
            return result;
        }

        public bool IsNormalizeSchema()
        {
            // Stays false unless NormalizeSchema is set, and then uses StringUtil.c with a default
            // of false.
            bool normalize = false;
            if (!StringUtil.eI(GetProperty("normalizeschema")))
                normalize = StringUtil.c(GetProperty("normalizeschema"), false);
            return normalize;
        }

        /// <summary>
        /// Gets list of pseudo columns
        /// </summary>
        /// <returns>pseudo column list</returns>
        public string GetPseudoColumns()
        {
            string pseudoColumns = GetProperty("PseudoColumns");
            return pseudoColumns;
        }

        private string ResolveHomePath(string path)
        {
            string resolved = null;
            return resolved;
        }

        private string ExpandPath(string path)
        {
            // Null or empty paths are returned as they are. Only a path beginning with '~' goes to
            // ResolveHomePath, and a null result from it leaves the path unchanged.
            if (path == null || path.Length <= 0)
                return path;
            if (path[0] == '~')
            {
                string resolved = ResolveHomePath(path);
                if (resolved != null)
                    path = resolved;
            }
            return path;
        }

        internal string GetWorkingDirectory()
        {
            // Uses the location when it is not null, otherwise the process's current directory.
            string location = this.GetLocation();
            string directory;
            if (location != null)
                directory = location;
            else
                directory = Directory.GetCurrentDirectory();
            return directory;
        }

        internal string ResolveFilePath(string path, bool mustExist)
        {
            // Tries in order: the path as given when StringUtil.eI or StringUtil.er accepts it;
            // ResolveHomePath's result; the path joined to the current directory, returned when
            // mustExist is set and StringUtil.k accepts it, or when StringUtil.en accepts it; and
            // finally the path beside the executing assembly. Any exception gives null.
            try 
            {
                if (StringUtil.eI(path))
                    return path;

                if (StringUtil.er(path))
                    return path;

                string resolved = this.ResolveHomePath(path);		
                if (resolved != null)
                    return resolved;

                resolved = StringUtil.P(Directory.GetCurrentDirectory(), path);
                if (mustExist && StringUtil.k(resolved))
                    return resolved;

                if (StringUtil.en(resolved))
                    return resolved;

                return Path.Combine(Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location).ToString(), path);
            } 
            catch (System.Exception) 
            {
                return null;
            }
        }

        private cY GetCacheOptions()
        {
            // The individual properties are applied first; ParseBool turns bad text into false and
            // ParseInt into 0.
            cY options = new cY();

            string optionString = GetStoresUppercase();
            if (optionString != null && optionString.Length > 0)
                options.N(ParseBool(optionString));

            optionString = GetStoresLowercase();
            if (optionString != null && optionString.Length > 0)
                options.t(ParseBool(optionString));

            optionString = GetCacheTransactionSize();
            if (optionString != null && optionString.Length > 0)
                options.X(ParseInt(optionString, 0));

            optionString = GetCacheCommandTimeout();
            if (optionString != null && optionString.Length > 0)
                options.y(ParseInt(optionString, 0));

            // EnforcePrimaryKeys falls back to the provider's setting only when the connection
            // property is empty.
            optionString = GetEnforcePrimaryKeys();
            if (optionString != null && optionString.Length > 0)
                options.k(ParseBool(optionString));
            else 
            {
                optionString = OperationRegistry.ConnectionSettings.A("EnforcePrimaryKeys");
                if (optionString != null && optionString.Length > 0)
                    options.k(ParseBool(optionString));
            }

            string[] optionList;
            string cacheOptions;
            // Each comma-separated CacheOptions name, with whitespace removed, switches its option
            // on; names can only enable. So StoresUppercaseIdentifiers listed here wins over the
            // property set to false. Unrecognised names are ignored, and TEMP and TEMPORARY are
            // synonyms.
            cacheOptions = properties.N("cacheoptions");
            if (cacheOptions != null && cacheOptions.Length > 0)	
            {
                cacheOptions = StringUtil.k(cacheOptions, "\\s+", "");
                optionList = TextUtil.y(cacheOptions, ",");
                foreach (string arg in optionList)
                {
                    if (TextUtil.e(arg, "AutoCommit"))
                        options.A(true);
                    else if (TextUtil.e(arg, "AutoTruncateStrings"))
                        options.q(true);
                    else if (TextUtil.e(arg, "AlterSchema"))
                        options.W(true);
                    else if (TextUtil.e(arg, "WithTruncate"))
                        options.s(true);
                    else if (TextUtil.e(arg, "DropExisting"))
                        options.d(true);
                    else if (TextUtil.e(arg, "EnforcePrimaryKeys"))
                        options.k(true);
                    else if (TextUtil.e(arg, "ReplaceInvalidDatesWithNull"))
                        options.M(true);
                    else if (TextUtil.e(arg, "StoresUppercaseIdentifiers"))
                        options.N(true);
                    else if (TextUtil.e(arg, "StoresLowercaseIdentifiers"))
                        options.t(true);
                    else if (TextUtil.e(arg, "ContinueOnError"))
                        options.j(true);
                    else if (TextUtil.e(arg, "TEMP") || TextUtil.e(arg, "TEMPORARY"))
                        options.G(true);
                }
            } 
            return options;
        }

        /// <summary>
        /// Updates a single connection property.
        /// </summary>
        public void SetProperty(string name, string value)
        {
            this.SetConnectionProperty(name, value);
        }

        /// <summary>
        /// Updates a single connection property.
        /// </summary>
        public void SetConnectionProperty(string name, string value)
        {
            // Keys are lower-cased and passed through StringUtil.k with a whitespace pattern and
            // an empty replacement before storing.
            string key = name.ToLower();
            key = StringUtil.k(key, "\\s+", "");
            if (properties == null)
                properties = new EntityMap<string, string>();
            // A null value leaves the map unchanged but still reaches the connectionKey rebuild
            // below.
            if (value != null)
            {
                // When the provider maps catalog or schema onto its own property name, setting
                // that property also sets the generic catalog or schema entry, and the value is
                // stored under its own key as well.
                string catalogProperty = OperationRegistry.ConnectionSettings.A("CatalogProperty");
                string schemaProperty = OperationRegistry.ConnectionSettings.A("SchemaProperty");
                if (!StringUtil.eI(catalogProperty) && StringUtil.HL(key, catalogProperty))
                    properties.W("catalog", value);
                else if (!StringUtil.eI(schemaProperty) && StringUtil.HL(key, schemaProperty))
                    properties.W("schema", value);
                properties.W(key, value);
                // Only the exact, case-sensitive names uid and pwd are mirrored to user and
                // password.
                if (name.Equals("uid"))
                    properties.W("user", value);
                if (name.Equals("pwd"))
                    properties.W("password", value);
            }
            // connectionKey is rebuilt only after OpenSession first set it, so shared-cache keys
            // keep up with later property changes.
            if (!StringUtil.eI(connectionKey))
                connectionKey = BuildConnectionString(true);
        }

        /// <summary>
        /// Gets the value of a connection property.
        /// </summary>
        public string GetProperty(string name)
        {
            // Only lower-cases the name and returns null for an unknown property.
            string value = properties.N(name.ToLower());
            return value;
        }

        /// <summary>
        /// Loads the properties held in the settings sections.
        /// </summary>
        public void LoadSettingSections()
        {
            // Order matters: Other, then ApplicationSettings, then ProfileSettings are applied
            // through SetConnectionProperty, so a key repeated in a later section overwrites the
            // earlier value.
            if (properties.ContainsKey("other"))
                this.LoadSettingsFrom(properties.N("other"));
            if (properties.ContainsKey("applicationsettings"))
                this.LoadSettingsFrom(properties.N("applicationsettings"));
            if (properties.ContainsKey("profilesettings"))
                this.LoadSettingsFrom(properties.N("profilesettings"));
        }

        /// <summary>
        /// Updates connection properties from the specified connection string.
        /// </summary>
        public void LoadSettingsFrom(string settings)
        {
            // Every key of the map parsed by ParameterResolver.P is applied through
            // SetConnectionProperty, with the same key normalisation as a single property.
            AttributeMap map = ParameterResolver.P(settings);
            NodeEnumerator keys = map.e();
            while (keys.OC())
            {
                string key = (string)keys.Or();
                this.SetConnectionProperty(key, (string)map.q(key));
            }
        }

        /// <summary>
        /// Updates connection properties from the specified user defined runtime settings file
        /// </summary>
        public void LoadRuntimeSettings()
        {
            // Without RuntimeSettings nothing happens; a file name that SchemaFileReader.R rejects
            // raises ConnectionException.
            string fileName = properties.N("runtimesettings");
            if (fileName == null || fileName.Length <= 0)
                return;
            SchemaFileReader reader = new SchemaFileReader(fileName);
            if (!reader.R())
                throw ErrorFactory2.u("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", fileName);
            string content = StringUtil.h(fileName);
            int start;
            int end;
            // The first and last non-whitespace positions are found so surrounding whitespace is
            // dropped. Line breaks then become ';', so a file with one key=value per line parses
            // like a connection string, e.g. 'a=1' and 'b=2' on two lines become 'a=1;b=2'.
            for (start = 0; start < content.Length; start++)
            {
                char c = content[start];
                if ((!char.IsWhiteSpace(c)))
                    break;
            }
            for (end = content.Length - 1; end > start; end--)
            {
                char c = content[end];
                if (!char.IsWhiteSpace(c))
                    break;
            }
            content = TextUtil.u(content, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
            AttributeMap map = ParameterResolver.P(content);
            NodeEnumerator keys = map.e();
            while (keys.OC())
            {
                string key = (string)keys.Or();
                SetProperty(key, (string)map.q(key));
            }
        }

        /// <summary>
        /// Update values of dynamic properties
        /// </summary>
        public void LoadDynamicProperties()
        {
            // Only for providers with HasDynamicProperty. Each sys_connect input whose name,
            // lower-cased and whitespace-stripped, is not yet a property gets its info:default, or
            // an empty string. The value is written straight into the map, so connectionKey is not
            // rebuilt here.
            if (!OperationRegistry.ConnectionSettings.q("HasDynamicProperty"))
                return;

            RowList<HOT> inputs = this.GetSysConnectInputs();
            foreach (HOT input in inputs)
            {
                string name = input.GetAttr("info:name");
                if (name != null)
                {
                    name = StringUtil.k(name.ToLower(), "\\s+", "");
                    if (!properties.ContainsKey(name))
                    {
                        string defaultValue = input.GetAttr("info:default");
                        properties.W(name, defaultValue == null ? "" : defaultValue); // set default value if not already in property instance
                    }
                }
            }
        }

        /// <summary>
        /// Gets the input parameters of the sys_connect script
        /// </summary>
        public RowList<HOT> GetSysConnectInputs()
        {
            // Returns an empty list when neither StringUtil.k accepts sys_connect.rsd under the
            // base path nor the schema descriptor's A knows it. Otherwise the script is run in
            // info mode and only the rows whose info:type matches 'input' are kept.
            RowList<HOT> inputs = new RowList<HOT>();
            string script = "sys_connect.rsd";
            if (StringUtil.k(StringUtil.P(this.GetBasePath(), script)) || GetSchemaDescriptor().A(script))
            {
                RowList<HOT> rows = this.GetTableRows("sys_connect", true);
                foreach (HOT inner in rows)
                {
                    string type = null;
                    string tmp = inner.GetAttr("info:type");
                    type = tmp;
                    if (tmp != null && TextUtil.e(type, "input"))
                    {
                        inputs.Add(inner);
                    }
                }
            }
            return inputs;
        }

        /// <summary>
        /// Determine which caching provider to use. 
        /// Default: Community.CsharpSqlite.SQLiteClient.SqliteConnection
        /// </summary>
        /// <returns>A string containing the assembly qualified name for the provider.</returns>
        public string GetCacheProvider()
        {
            // Falls back to the C# SQLite connection type name when CacheProvider is empty;
            // OpenSession and GetCacheConnection compare against the same name.
            string provider = null;
            provider = GetProperty("cacheprovider");
            if (provider != null && provider.Length > 0)
                return provider;
            else
                return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
        }

        /// <summary>
        /// Determine which connection string to use when configuring the caching provider. 
        /// </summary>
        public string GetCacheConnection()
        {
            // Only for the default SQLite provider without an explicit CacheConnection.
            // CacheLocation is used, or else a default file from GetCacheFileLocation, which is
            // also stored back as CacheLocation. A directory gets cacheFileName appended after a
            // backslash, and the result is prefixed, e.g. directory D gives 'data
            // source=file:D\cache.db'.
            string cacheConnection = GetProperty("cacheconnection");
            if (StringUtil.eI(cacheConnection) && GetCacheProvider().ToLower().Equals("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToLower()))
            {
                cacheConnection = GetCacheLocation();
                if (StringUtil.eI(cacheConnection))
                {
                    usesDefaultCacheLocation = true;
                    cacheConnection = GetCacheFileLocation();
                    SetConnectionProperty("cachelocation", cacheConnection);
                }
                if (Directory.Exists(cacheConnection))
                    cacheConnection = (cacheConnection + "\\" + cacheFileName);
                cacheConnection = "data source=file:" + cacheConnection;
            }
            return cacheConnection;
        }

        private void ValidateLocation()
        {
            // An empty location passes. Otherwise ConnectionException is raised when StringUtil.k
            // rejects StringUtil.ew of the location.
            string location = GetLocation();
            if (!StringUtil.eI(location))
            {
                string directory = StringUtil.ew(location);
                if (!StringUtil.k(directory))
                    throw ErrorFactory2.u("ConnectionException", "The file or the folder provided in the connection string does not exist. Location: {0}", location);
            }
        }

        internal string GetCacheFileLocation()
        {
            // Tries the location's directory first; then a file named after the executing
            // assembly, placed by ResolveFilePath and probed for write access; and finally a
            // product folder under the user's application data, created on demand. If that last
            // step throws, the result is an empty string.
            ValidateLocation();
            string path = "";
            string location = GetLocation();
            string directory = StringUtil.ew(location);

            /*
             * If the connection is using a file that exists we will use the same directory to write the cache file.
             */ 
            if (!StringUtil.eI(directory))
                return StringUtil.P(directory, cacheFileName);

            // Fallback file name, replaced by the assembly name plus '.db' inside the probe.
            string fileName = "cache.db";
            bool writable = false;
            System.IO.FileStream stream = null;
            bool fileCreated = false;
            // The probe opens the file read/write only to prove the folder is writable. finally
            // closes it and deletes it again when the probe created it, so no empty file is left
            // behind.
            try 
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                fileName = assembly.GetName().Name + ".db";
                // Assemblies loaded from the global assembly cache skip the probe and go straight
                // to the application-data folder.
                if (!assembly.GlobalAssemblyCache)
                {
                    path = ResolveFilePath(fileName, true);
                    fileCreated = !File.Exists(path);
                    stream = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    writable = true;
                }
            }
            catch (System.Exception) { }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    try
                    {
                        if (fileCreated)
                        {
                            System.IO.File.Delete(path);
                        }
                    }
                    catch { }
                }
            }

            // Reached when the probe failed or was skipped.
            if (!writable)
            {
                try
                {
                    string rootProductDir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "EvdeFen");
                    path = Path.Combine(rootProductDir, fileName);
                    if (!Directory.Exists(rootProductDir))
                        Directory.CreateDirectory(rootProductDir);					
                }
                catch (System.Exception) 
                {
                    path = "";
                }
            }
            return path;
        }

        public string GetCacheLocation()
        {
            // Unlike GetLocation, this can return null when CacheLocation is unset.
            string location = GetProperty("cachelocation");
            location = ExpandPath(location);
            return location;
        }

        private bool ParseBool(string text)
        {
            // Any exception from BoolParser.o yields false.
            bool value = false;
            try 
            {
                value = BoolParser.o(text);
            }
            catch (System.Exception) 
            {
            }
            return value;
        }

        private int ParseInt(string text, int defaultValue)
        {
            // When int.Parse throws, including on null text, defaultValue is returned.
            int value = defaultValue;
            try 
            {
                value = int.Parse(text);
            }
            catch (System.Exception) 
            {
            }
            return value;
        }

        /// <summary>
        /// Determines if cache option is on.
        /// </summary>
        /// <returns>cache metadata</returns>
        public bool IsCacheMetadataEnabled()
        {
            // False when CacheMetadata is missing or cannot be parsed.
            bool enabled = GetBoolProperty("cachemetadata", false);
            return enabled;
        }

        public bool IsReplaceInvalidDates()
        {
            try
            {
                GetBoolProperty("replaceinvaliddateswithnull", false);
            }
            catch (System.Exception) 
            {
            }
            bool replace = false;
            return replace;
        }

        public bool IsMultipleSyncsEnabled() 
        {
            // Defaults to true; only an explicit value is parsed, and text that ParseBool cannot
            // handle becomes false.
            string value = GetProperty("enablemultiplesyncs");
            bool enabled = true;
            if (value != null && value.Length > 0)
                enabled = ParseBool(value);
            return enabled;
        }

        public string GetStoresUppercase()
        {
            string value = properties.N("storesuppercaseidentifiers");
            return value;
        }

        public string GetStoresLowercase()
        {
            string value = properties.N("storeslowercaseidentifiers");
            return value;
        }

        public string GetEnforcePrimaryKeys()
        {
            string value = properties.N("enforceprimarykeys");
            return value;
        }

        public string GetCacheTransactionSize()
        {
            string value = properties.N("cachetransactionsize");
            return value;
        }

        public string GetCacheCommandTimeout()
        {
            string value = properties.N("cachecommandtimeout");
            return value;
        }

        public int GetDefaultColumnSize()
        {
            // '2000' is used when DefaultColumnSize is empty; the text then goes through
            // ParameterResolver.M.
            string value = properties.N("defaultcolumnsize");
            if (value == null || value.Length <= 0)
                value = "2000";
            int size = ParameterResolver.M(value);
            return size;
        }

        public bool IsOffline()
        {
            // A missing or unparseable Offline property counts as false.
            bool offline = ParseBool(GetProperty("offline"));
            return offline;
        }

        internal RowList<HOT> GetTableColumns(string table)
        {
            // Normalized columns, including the caching in GetColumnSchemaCore.
            RowList<HOT> columns = this.GetTableSchema(table);
            return columns;
        }

        /// <summary>
        /// Gets the catalog for the connection
        /// </summary>
        public string GetCatalogName()
        {
            // Reads the provider's CatalogProperty name when one is defined, otherwise 'catalog'.
            // The result is never null and is upper-cased when UpperCaseIdentifiers is on.
            string catalog;
            string catalogProperty = OperationRegistry.ConnectionSettings.A("CatalogProperty");
            if (StringUtil.eI(catalogProperty))
                catalog = GetProperty("catalog");
            else
                catalog = GetProperty(catalogProperty);
            if (StringUtil.eI(catalog))
                catalog = "";
            if (IsUpperCaseIdentifiers())
                catalog = catalog.ToUpper();
            return catalog;
        }

        /// <summary>
        /// Gets the schema for the connection
        /// </summary>
        public string GetSchemaName()
        {
            // Multi-schema providers take schema or profile first; otherwise the provider's
            // SchemaProperty name, or 'schema' when none is defined. The result is never null and
            // follows UpperCaseIdentifiers.
            string schema = GetMultiSchemaName();
            string schemaProperty;
            if (schema == null || schema.Length <= 0)
            {
                schemaProperty = OperationRegistry.ConnectionSettings.A("SchemaProperty");
                if (StringUtil.eI(schemaProperty))
                    schema = GetProperty("schema");
                else
                    schema = GetProperty(schemaProperty);
            }
            if (StringUtil.eI(schema))
                schema = "";
            if (IsUpperCaseIdentifiers())
                schema = schema.ToUpper();
            return schema;
        }

        private string GetMultiSchemaName()
        {
            // Returns an empty string unless AllowMultipleSchemas is set, and profile is used when
            // schema is empty. The result can be null when neither property is set.
            if (!OperationRegistry.ConnectionSettings.q("AllowMultipleSchemas"))
                return "";
            string schema = GetProperty("schema");
            string result;
            if (schema == null || schema.Length <= 0)
                schema = GetProperty("profile");
            result = schema;
            return result;
        }

        public iA GetSchemaDescriptor()
        {
            // Built once from the schema name, with the default schema literal when the name is
            // empty, and kept until ReleaseConnection. A schema change in between does not affect
            // it.
            if (schemaDescriptor == null)
            {
                string schema = this.GetSchemaName();
                if (StringUtil.eI(schema))
                {
                    schema = "MSProject";
                }
                schemaDescriptor = iA.c(schema);
            }
            return schemaDescriptor;
        }

        /// <summary>
        /// Gets the verbosity setting.
        /// </summary>
        /// <returns>verbosity</returns>
        public int GetVerbosity()
        {
            // Level 1 when Verbosity is missing or empty; StringUtil.G gets 1 as its fallback, and
            // a MelmeTroException also gives 1.
            int verbosity = 1;
            try
            {
                string value = GetProperty("verbosity");
                if (!(value == null || value.Equals("")))
                {
                    verbosity = StringUtil.G(GetProperty("verbosity"), 1);
                }
            }
            catch (MelmeTroException)
            {
                verbosity = 1;
            }
            return verbosity;
        }

        public string GetMaxLogFileSize()
        {
            string value = GetProperty("maxlogfilesize");
            return value;
        }
        
        public CacheConnection() : this(null)
        {
        }

        /// <summary>
        /// Every instance gets a fresh _userconnection id at construction; OpenSession only assigns
        /// another when the property has since been removed.
        /// </summary>
        public CacheConnection(string edition)
        {
            SetProperty("_userconnection", NextConnectionId());//create connection key
            this.edition = edition;
        }

        private string NextConnectionId()
        {
            string id = "";
            // The increment runs under syncRoot so concurrent constructors never share an id; the
            // first id issued is '1'.
            lock (syncRoot)
            {
                id = "" + (connectionCounter++);
            }
            return id;
        }

        #endregion

        #region GT Members

        /// <summary>
        /// Gets the lock object that synchronizes metadata access for a table.
        /// </summary>
        private object GetMetadataLock(string table)
        {
            // The lookup and insert run under syncRoot, so every caller asking for the same
            // upper-cased name gets the same object, e.g. 'orders' and 'ORDERS' share one lock.
            lock (syncRoot)
            {
                string upperTable = table.ToUpper();
                if (metadataLocks.ContainsKey(upperTable))
                    return metadataLocks.N(upperTable);

                object obj = new object();
                metadataLocks.W(upperTable, obj);

                return obj;
            }
        }

        /// <summary>
        /// Gets the columns of a table including the configured pseudo columns
        /// </summary>
        public RowList<HOT> GetTableInfo(string table)
        {
            // Uses the PseudoColumns connection property as the filter for INPUT items.
            RowList<HOT> columns = GetTableInfoFiltered(table, GetPseudoColumns());
            return columns;
        }

        /// <summary>
        /// Gets the columns of a table
        /// </summary>
        public RowList<HOT> GetTableInfoFiltered(string table, string pseudoColumns)
        {
            // Runs the table's .rsd script in info mode and filters the resulting info rows into
            // column rows.
            RowList<HOT> rows = null;
            rows = GetTableRows(table, true);
            RowList<HOT> columns = FilterTableColumns(table, rows, pseudoColumns);
            return columns;
        }

        /// <summary>
        /// Builds the column rows of a table from its script information
        /// </summary>
        /// <param name="table">name of the table</param>
        /// <param name="rows">script information rows</param>
        /// <param name="pseudoColumns">pseudo columns to include</param>
        public RowList<HOT> FilterTableColumns(string table, RowList<HOT> rows, string pseudoColumns)
        {
            // Turns script info rows into column rows. OUTPUT and DATA rows always qualify;
            // because && binds tighter than ||, INPUT rows qualify only when they match one of
            // this table's pseudo columns. Hidden rows are left out, and each kept row gets the
            // next ordinal starting at 0, so the ordinals have no gaps.
            RowList<PseudoColumn> pseudoList = SchemaHelper.FilterPseudoColumns(pseudoColumns, table);
            RowList<HOT> result = new RowList<HOT>();
            RowList<HOT> keys = new RowList<HOT>();
            int ordinal = 0;
            bool normalize = this.IsNormalizeSchema();
            for (int i = 0; i < rows.M(); i++)
            {
                string isList = "false";
                HOT info = rows.s(i);
                string infoType = info.GetAttr("info:type").ToUpper();
                if (infoType.Equals("OUTPUT") || infoType.Equals("DATA") ||
                    infoType.Equals("INPUT") && SchemaHelper.HasMatchingPseudoColumn(pseudoList, info))
                {
                    string name = info.GetAttr("info:name");
                    // Wildcard names are skipped unless the filter is exactly '*=*', which
                    // GetPseudoColumnRows passes to see every input.
                    if (name.Contains("*") && !"*=*".Equals(pseudoColumns))
                        continue;
                    // A trailing '#' marks a list column: the marker is dropped and islist becomes
                    // true, so 'Tags#' yields column Tags with islist true.
                    if (name.EndsWith("#"))
                    {
                        name = TextUtil.u(name, 0, name.Length - 1);
                        isList = "true";
                    }
                    string dataType = info.GetAttr("info:datatype");
                    // A missing datatype becomes string before the IgnoreTypes mapping is applied.
                    if ((dataType == null ? "" : dataType).Equals(""))
                        dataType = "string";
                    dataType = MapIgnoredType(dataType);
                    bool isKey = StringUtil.c(info.GetAttr("info:iskey"), false);
                    bool isReadOnly = StringUtil.c(info.GetAttr("info:isreadonly"), false);
                    string isNullable = info.GetAttr("info:isnullable");
                    string description = info.GetAttr("info:description");
                    if (description == null || description.Length <= 0)
                        description = name;
                    string columnProperties = info.GetAttr("info:properties");
                    string columnSize = info.GetAttr("info:columnsize");
                    // Size is normalized before scale, so the scale clamp sees the final size,
                    // including any MaxPrecision override; with MaxPrecision 18 and a script scale
                    // of 20, the scale becomes '17'.
                    columnSize = NormalizeColumnSize(columnSize, dataType);
                    string scale = info.GetAttr("info:scale");
                    scale = NormalizeScale(columnSize, scale, dataType);
                    string isOwnedByDb = info.GetAttr("IsOwnedByDB");
                    bool isHidden = StringUtil.c(info.GetAttr("IsHidden"), false);
                    // With NormalizeSchema on, a column whose info:normalized is set and evaluates
                    // false through StringUtil.c becomes hidden. Hidden columns are not added at
                    // all.
                    if (!isHidden && normalize)
                    {
                        string normalized = info.GetAttr("info:normalized");
                        if (!StringUtil.eI(normalized) && !StringUtil.c(normalized, true))
                        {
                            isHidden = true;
                        }
                    }
                    if (!isHidden)
                    {
                        // if columns are case insensitive, convert to upper case
                        if (IsUpperCaseIdentifiers())
                        {
                            // table itself is reassigned, so every later row in the loop also uses
                            // the upper-cased table name.
                            table = table.ToUpper();
                            name = name.ToUpper();
                        }

                        // Catalog and schema are read again for every column; ordinal is
                        // post-incremented, so the first visible column gets 0.
                        HOT column = SchemaHelper.BuildColumnRow(GetCatalogName(), GetSchemaName(), table, name, columnSize, ordinal++, dataType, isKey, isReadOnly, isNullable, description, columnProperties, scale, false, isOwnedByDb, isHidden);
                        column.SetAttr("islist", isList);
                        column.SetAttr("info:type", infoType);
                        if (isKey)
                        {
                            keys.Add(column);
                        }

                        // Optional script attributes are copied only when present, under names
                        // without the info: prefix.
                        string extra = info.GetAttr("info:other");
                        if (extra != null)
                            column.SetAttr("other", extra);

                        extra = info.GetAttr("info:alias");
                        if (extra != null)
                            column.SetAttr("alias", extra);

                        extra = info.GetAttr("info:required");
                        if (extra != null)
                            column.SetAttr("required", extra);

                        extra = info.GetAttr("info:references");
                        if (extra != null)
                            column.SetAttr("references", extra);

                        // use "other" to specify extra information on columns
                        string[] otherAttrs = info.ListAttrs("other:*");
                        // Every attribute matching other:* is copied under its full name.
                        for (int j = 0; j < otherAttrs.Length; j++)
                        {
                            column.SetAttr(otherAttrs[j], info.GetAttr(otherAttrs[j]));
                        }

                        result.Add(column);
                    }
                } 
            }
            // With more than one key column, i.e. a composite key, each key column is marked
            // IsUnique false, since none identifies a row on its own.
            if (keys.M() > 1)
            {
                foreach (HOT key in keys)
                {
                    key.SetAttr("IsUnique", "false");
                }
            }
            return result;
        }

        public RowList<HOT> GetAllTables()
        {
            // Lists procedure-kind entries (GP.Procedure), which GetSchemaRowsOfKind takes from
            // non-.rsd files and embedded schemas.
            RowList<HOT> rows = GetAllSchemaRows(GP.Procedure);
            return rows;
        }

        public RowList<HOT> GetTableRows(string table, bool isScript)
        {
            // The @info parameter makes ExecuteCore collect in info-only mode, and method 1 sends
            // POST as the HTTP method.
            AttributeMap parameters = new AttributeMap();
            parameters.N("@info", "1");
            string path = GetSchemaPath(table, isScript);
            RowList<HOT> rows = this.ExecuteQuery(path, parameters, 1, ExecuteMode.info_and_meta);
            return rows;
        }

        public RowList<HOT> GetInfoRows(string script)
        {
            AttributeMap parameters = new AttributeMap();
            parameters.N("@info", "1");
            RowList<HOT> rows = this.ExecuteQuery(script, parameters, 1, ExecuteMode.info_and_meta);
            return rows;
        }

        public string GetSchemaFileName(string table, bool isScript, bool[] usesSystemData)
        {
            // usesSystemData is a one-element output flag. When no table-specific .rsd is found
            // and a script is wanted, sys_data.rsd under the base path is used if
            // SchemaHelper.HasSystemDataFile finds it.
            string fileName = table + ".rsd";
            string path = StringUtil.P(GetBasePath(), fileName);
            bool exists = StringUtil.k(path) || GetSchemaDescriptor().A(fileName);
            if (!exists && isScript && SchemaHelper.HasSystemDataFile(GetBasePath(), GetSchemaDescriptor()))
            {
                usesSystemData[0] = true;
                return StringUtil.P(GetBasePath(), "sys_data.rsd");
            }
            usesSystemData[0] = false;
            return this.GetSchemaPath(table, isScript);
        }

        public DatabaseInfo ValidateQuery(DatabaseInfo query)
        {
            // A query with no bds but whose text passes StringUtil.G is rebuilt from h(). One
            // whose f() part has a bdt is rebuilt from he(); if that still yields no bds, the
            // error from k() is thrown, or a generic SQLParser error.
            if (query.bds == null && StringUtil.G(query.h()))
            {
                query = DatabaseInfo.i(query.h());
            }
            if (query.f() != null && query.f().bdt != null)
            {
                query = DatabaseInfo.i(query.he());
                if (query.bds == null)
                {
                    if (query.k() != null)
                        throw query.k();
                    throw new MelmeTroException("SQLParser", "The query could not be processed.");	
                }
            }
            return query;
        }

        public void RegisterQueryCallbacks(DatabaseInfo query)
        {
            // Both maps are cleared first, so lookups only reflect the most recent query. Columns
            // come from f() or, failing that, from y().bdh.
            tableFunctions.Clear();
            constants.Clear();
            RowList<ColumnDef> columns = null;
            string table = "";
            if (query.f() != null)
            {
                columns = query.f().bcz;
                table = query.f().l;
            }
            else if (query.y() != null && query.y().bdh != null)
            {
                columns = query.y().bdh.bcz;
                table = query.y().bdh.l;
            }

            if (columns != null)
            {
                RowList<HOT> tableColumns = null;
                foreach (ColumnDef column in columns)
                {
                    if (column is FunctionCall)
                    {
                        // The table's raw column schema is fetched at most once per call, and only
                        // when a function column exists and the table name is set.
                        if (tableColumns == null && !StringUtil.eI(table))
                            tableColumns = GetColumnSchema(table, MetadataQuery.SchemaFlags.Raw);
                        tableFunctions.W(column.T.ToUpper(), ColumnSource.V((FunctionCall)column, functionRegistry, table, tableColumns));
                    }
                    else if (column.B == ColumnFlags.Constant)
                    {
                        constants.W(column.T.ToUpper(), column.p);
                    }
                }
            }
            // Finally binds the query's Y part to functionRegistry so it can be evaluated in
            // ExecuteCore.
            if (query.f() != null && ((QueryBase)query.f()).Y != null)
                ((QueryBase)query.f()).Y.Fa(functionRegistry);
        }

        public ColumnSource GetCachedTableMeta(string name)
        {
            // Case-insensitive lookup into the current query's function columns; null when there
            // is no such column.
            string key = name.ToUpper();
            if (tableFunctions.ContainsKey(key))
            {
                return tableFunctions.N(key);
            }
            return null;
        }

        public ConstantSpec GetCachedProcedure(string name)
        {
            // Case-insensitive lookup into the current query's constant columns; null when there
            // is none.
            string key = name.ToUpper();
            if (constants.ContainsKey(key))
            {
                return constants.N(key);
            }
            return null;
        }

        /// <summary>
        /// Gets table schema file for the specific table. 
        /// </summary>
        /// <param name="table">the table name</param>
        /// <param name="isScript">whether the schema is an .rsd script</param>
        /// <returns>the schema file with path</returns>
        public string GetSchemaPath(string table, bool isScript)
        {
            // A name that already contains a dot is taken as carrying its extension, e.g.
            // 'Orders.rsb'; otherwise '.rsd' or '.rsb' is appended, so 'Orders' with isScript
            // gives the base path joined with 'Orders.rsd'.
            if (table.IndexOf('.') >= 0)
            {
                return CacheConnection.CombinePath(GetBasePath(), table);
            }
            return CacheConnection.CombinePath(GetBasePath(), table) + (isScript ? ".rsd" : ".rsb");
        }

        /// <summary>
        /// Gets directory with file name
        /// </summary>
        /// <param name="directory">uri directory</param>
        /// <param name="file">the resource or file</param>
        public static string CombinePath(string directory, string file)
        {
            // One trailing slash and a trailing 'db.rsc' are removed from the directory before
            // joining with '/'. For example ('a/', 'b') gives 'a/b' and ('a', '/b') gives 'a/b'.
            if (directory.EndsWith("/"))
                directory = TextUtil.u(directory, 0, directory.Length - 1);
            if (directory.EndsWith("db.rsc")) //retain supportability for .rsc connection property
                directory = TextUtil.u(directory, 0, directory.Length - "db.rsc".Length);
            if (file.StartsWith("/"))
            {
                return directory + file;
            }
            else if (!StringUtil.eI(directory))
            {
                return directory + "/" + file;
            }
            else
            {
                return file;
            }
        }

        /// <summary>
        /// Creates the request factory, using the location's assemblies when present
        /// </summary>
        internal void InitializeEngine()
        {
            // Looks for *.dll files in the location's directory, then in its bin subfolder. The
            // first folder that has any is passed to RequestFactory, otherwise null. Any exception
            // leaves the folder null rather than failing the open.
            string assemblyDirectory = null;
            try
            {
                string directory = StringUtil.ew(GetLocation());
                if (!StringUtil.eI(directory))
                {
                    string binDirectory = StringUtil.P(directory, "bin");
                    if (StringUtil.s(directory, "*.dll").Length != 0)
                        assemblyDirectory = directory;
                    else if (StringUtil.en(binDirectory) && StringUtil.s(binDirectory, "*.dll").Length != 0)
                        assemblyDirectory = binDirectory;
                }
            }
            catch (System.Exception)
            {
            }
            engine = new RequestFactory(null, assemblyDirectory, GetTypeResolver());
        }

        /// <summary>
        /// Start logging updates to local cache
        /// </summary>
        public void BeginChangeSet(string table, TableColumns columns, bool isInsert)
        {
            // Nothing happens unless ReplicationLogFolder is set.
            if (!IsReplicationEnabled())
                return;

            // The id is the local time to the millisecond; the temporary log is named after it and
            // opened in append mode.
            changeSetId = System.DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff");

            string folder = GetPropertyOrDefault("replicationlogfolder", "");
            new SchemaFileReader(folder).l();

            string path = StringUtil.P(folder, changeSetId + ".log.tmp");
            try
            {
                changeLogWriter = new System.IO.StreamWriter(path, true);
            }
            catch (System.Exception e)
            {
                // Open failures surface as MelmeTroException tagged fireBeginChangeSet.
                throw new MelmeTroException("fireBeginChangeSet", StringUtil.nq(e));
            }
        }

        /// <summary>
        /// Stop logging updates to local cache
        /// </summary>
        public void EndChangeSet(string table, bool commit)
        {
            // Commit renames the .log.tmp file to .log, and rollback passes it to StringUtil.eF.
            // Errors are only logged at level 0, and the writer is always cleared, so later Fire*
            // calls write nothing until the next BeginChangeSet.
            if (!IsReplicationEnabled())
                return;

            if (changeLogWriter != null)
            {
                try
                {
                    changeLogWriter.Close();

                    string source = StringUtil.P(GetPropertyOrDefault("replicationlogfolder", ""), changeSetId + ".log.tmp");
                    string target = StringUtil.P(GetPropertyOrDefault("replicationlogfolder", ""), changeSetId + ".log");
                    
                    if (commit)
                        System.IO.File.Move(source, target);
                    else
                        StringUtil.eF(source);
                }
                catch (System.Exception e)
                {
                    this.Log("FireEndChangeSet: " + StringUtil.nq(e), 0);
                }
                finally
                {
                    changeLogWriter = null;
                }
            }
        }

        /// <summary>
        /// An insert operation is tracked in the change log file
        /// </summary>
        public void FireInsert(string table, IRecordSource record)
        {
            // Inserts and updates both become INSERT OR REPLACE statements, so replaying the log
            // upserts the row.
            WriteInsertOrUpdate(table, record);
        }

        /// <summary>
        /// An update operation is tracked in the change log file
        /// </summary>
        public void FireUpdate(string table, IRecordSource record)
        {
            WriteInsertOrUpdate(table, record);
        }

        /// <summary>
        /// An insert or update operation is tracked in the change log file
        /// </summary>
        private void WriteInsertOrUpdate(string table, IRecordSource record)
        {
            // Builds matching comma-separated column and value lists from the record's script
            // schema in row order. Each value is rendered by NormalizeValue using the type from
            // ParameterResolver.f of the column's SystemDataType.
            if (!IsReplicationEnabled())
                return;
            if (changeLogWriter != null)
            {
                TextBuilder columnNames;
                TextBuilder values;
                columnNames = new TextBuilder();
                values = new TextBuilder();
                System.Data.DataTable schema = record.GetScriptSchema();
                for (int i = 0; i < schema.Rows.Count; i++)
                {
                    if (i > 0)
                    {
                        values.UC(",");
                        columnNames.UC(",");
                    }
                    DataRow row = schema.Rows[i];
                    columnNames.UC(row["ColumnName"] as string);
                    values.UC(NormalizeValue(record.GetValue(i), ParameterResolver.f(row["SystemDataType"] as System.Type)));
                }
                /******
                STREAM FORMAT
                1. each append log entry is a SQL Language Command that ends with a ';' character
                   note, where ';' might appear inside a literal value, the statement is broken
                ******/
                try
                {
                    // The table name is bracket-quoted with ']' doubled, e.g. 'a]b' becomes
                    // '[a]]b]'; each statement ends with ';' plus StringUtil.cgz.
                    changeLogWriter.Write("INSERT OR REPLACE INTO [" + table.Replace("]", "]]") + "] (" + columnNames.ToString() + ") VALUES (" + values.ToString() + ");" + StringUtil.cgz);
                }
                catch (System.Exception e)
                {
                    throw new MelmeTroException("fireInsertOrUpdate", StringUtil.nq(e));
                }
            }
        }

        /// <summary>
        /// A delete operation is tracked in the change log file
        /// </summary>
        public void FireDelete(string table, IRecordSource record)
        {
            // Only the first schema column, index 0, is used as the key in the WHERE clause.
            if (!IsReplicationEnabled())
                return;
            if (changeLogWriter != null)
            {
                string columnName = null;
                string value = null;
                System.Data.DataRow row = record.GetScriptSchema().Rows[0];
                columnName = row["ColumnName"] as string;
                value = NormalizeValue(record.GetValue(0), ParameterResolver.f(row["SystemDataType"] as System.Type));
                try
                {
                    changeLogWriter.Write("DELETE FROM [" + table.Replace("]", "]]") + "] WHERE " + columnName + "=" + value + ";" + StringUtil.cgz);
                }
                catch (System.Exception e)
                {
                    throw new MelmeTroException("fireDelete", StringUtil.nq(e));
                }
            }
        }

        /// <summary>
        /// An info statement is tracked in the change log file
        /// </summary>
        public void FireInfo(int kind, string statement)
        {
            // Only kind 3 statements are logged, and only inside a change set with replication
            // enabled.
            if (3 != kind || changeLogWriter == null || !IsReplicationEnabled())
                return;
            try
            {
                changeLogWriter.Write(statement + ";" + StringUtil.cgz);
            }
            catch (System.Exception e)
            {
                throw new MelmeTroException("fireInfo", StringUtil.nq(e));
            }
        }

        /// <summary>
        /// Normalize a column value - this is typically for replication
        /// </summary>
        private string NormalizeValue(object value, string dataType)
        {
            // Null becomes the unquoted literal NULL, and text matching NULL through TextUtil.e is
            // written as it is. Booleans 'true' and 'false' become 1 and 0, datetimes are
            // reformatted through HuG and quoted, and strings, including those with no type, go
            // through QuoteLiteral. Other types are written unquoted.
            string text = "";
            if (value == null)
            {
                text = "NULL";
            }
            else
            {
                text = value.ToString();
            }
            if (!(StringUtil.eI(text) || TextUtil.e(text, "NULL")))
            {
                if (StringUtil.eI(dataType))
                {
                    dataType = "string";
                }
                else
                {
                    dataType = dataType.ToLower();
                }
                if (dataType.Equals("boolean"))
                {
                    if (text.ToLower().Equals("true"))
                    {
                        text = "1";
                    }
                    else if (text.ToLower().Equals("false"))
                    {
                        text = "0";
                    }
                }
                else if (dataType.Equals("datetime"))
                {
                    try
                    {
                        bool isUtc = false;
                        // A trailing Z is passed to HuG.c as the isUtc flag.
                        if (text.EndsWith("Z"))
                            isUtc = true;
                        text = QuoteLiteral(HuG.c(text, isUtc, true).pp(""));
                    }
                    catch (System.Exception e)
                    {
                        throw new MelmeTroException("normalizeValue", StringUtil.nq(e));
                    }
                }
                else if (dataType.Equals("string"))
                {
                    text = QuoteLiteral(text);
                }
            }
            return text;
        }

        private string QuoteLiteral(string text)
        {
            // Builds an SQL string expression with no raw tab, newline, carriage return, quote or
            // semicolon. Ordinary characters go inside '...' runs, and each special character
            // becomes a hex blob literal joined with ||. For example it's becomes 'it' || x'27' ||
            // 's'. Keeping ';' out matters because each log statement ends at ';'.
            string op = "||";
            string s = "";
            bool inQuote = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                switch (c)
                {
                    case '\t':
                    case '\n':
                    case '\r':
                    case '\'':
                    case ';':
                        // Closes the current quoted run before emitting the hex literal.
                        if (inQuote)
                        {
                            s = s + "' ";
                            inQuote = false;
                        }
                        if (s.Length > 0)
                            s = s + op + " ";
                        s = s + HexLiteral(c) + " ";
                        break;
                    default:
                        if (!inQuote)
                        {
                            if (s.Length > 0)
                                s = s + op + " ";
                            s = s + "'";
                            inQuote = true;
                        }
                        s = s + c;
                        break;
                }
            }
            // Closes a run still open at the end of the text.
            if (inQuote == true)
            {
                s = s + "'";
            }
            return s;
        }

        private string HexLiteral(char c)
        {
            // The cast to byte keeps only the low 8 bits; every character QuoteLiteral sends here
            // is ASCII. For example ';' (0x3B) gives x'3B'.
            byte b = (byte)c;
            string s;
            s = "x'" + hexDigits[(b >> 4) & 0x0F]
                     + hexDigits[b & 0x0F]
                     + "'";
            return s;
        }

        protected internal bool IsRsdScript(string fileName)
        {
            // The extension is lower-cased first, so 'A.RSD' counts; names without a dot give an
            // empty extension and are not scripts.
            bool isScript = this.GetLowerExtension(fileName).Equals(".rsd");
            return isScript;
        }
        #endregion

        #region IGK Members

        /// <summary>
        /// Gets a list of view names
        /// </summary>
        public RowList<HOT> GetViewRows(string pattern)
        {
            // Views matching the pattern, built through GetSchemaRowsCore with hidden views left
            // out.
            RowList<HOT> rows = this.GetSchemaRows(GP.View, pattern, false, false);
            return rows;
        }

        public RowList<HOT> GetTables(string pattern)
        {
            // Tables matching the pattern, built through GetSchemaRowsCore with hidden tables left
            // out.
            RowList<HOT> rows = this.GetSchemaRows(GP.Table, pattern, false, false);
            return rows;
        }

        /// <summary>
        /// Tests if connection configuration is valid
        /// </summary>
        public void TestConnection()
        {
            // Runs only while x is null. A handler registered in OperationRegistry.ProviderTypes
            // under the script path takes precedence over running the script; without sys_connect
            // the provider reports that testing is not supported.
            if (x == null)
            {
                string script = "sys_connect.rsd";
                if (StringUtil.k(StringUtil.P(GetBasePath(), script)) || GetSchemaDescriptor().A(script))
                {
                    string path = StringUtil.P(this.GetBasePath(), script);
                    ICommandHandler handler = null;
                    if (OperationRegistry.ProviderTypes != null && OperationRegistry.ProviderTypes.ContainsKey(path))
                        handler = (ICommandHandler)SafeCast.u(OperationRegistry.ProviderTypes.N(path));
                    if (handler == null)
                    {
                        this.ExecuteQuery(path, null, 0, ExecuteMode.connect);
                    }
                    else
                    {
                        this.ExecuteHandler(handler, null, 0, ExecuteMode.connect);
                    }
                }
                else
                {
                    throw ErrorFactory2.u("ConnectionException", "This provider does not support testing connections.", new object[0]);
                }
            }
        }

        #endregion

        #region Private Methods

        private string GetLowerExtension(string fileName)
        {
            string extension = GetExtension(fileName);
            return (extension == null ? extension : extension.ToLower());
        }

        /// <summary>
        /// get the extension of a file name
        /// </summary>
        private string GetExtension(string fileName)
        {
            if (fileName == null) 
                return null;
            // The extension keeps its dot and starts at the last '.', e.g. 'a.b.RSD' gives '.RSD';
            // without a dot the result is an empty string.
            int index = fileName.LastIndexOf('.');
            if (index == -1) 
                return "";
            return (TextUtil.u(fileName, index, fileName.Length));
        }

        /// <summary>
        /// Checks if a replication log folder is specified
        /// </summary>
        private bool IsReplicationEnabled()
        {
            bool enabled = false;
            try
            {
                // Enabled when ReplicationLogFolder passes the StringUtil.eI check; any exception
                // counts as disabled.
                enabled = !StringUtil.eI(GetPropertyOrDefault("replicationlogfolder", ""));
            }
            catch (System.Exception)
            {
            }
            return enabled;
        }

        public bool GetBoolProperty(string name, bool defaultValue)
        {
            // Missing or empty values and parse exceptions give defaultValue.
            try
            {
                string value = properties.N(name.ToLower());
                if (value == null || value.Length <= 0)
                    return defaultValue;
                else
                    return BoolParser.o(value);
            }
            catch (System.Exception)
            {
                return defaultValue;
            }
        }

        public string GetPropertyOrDefault(string name, string defaultValue)
        {
            // Only a missing key gets the default; an empty stored value is returned as an empty
            // string.
            string value = properties.N(name.ToLower());
            string result = value == null ? defaultValue : value;
            return result;
        }

        /// <summary>
        /// Gets the value of a provider setting
        /// </summary>
        /// <param name="name">the setting key</param>
        /// <returns>the value or null</returns>
        public string GetMetaValue(string name)
        {
            string value = OperationRegistry.ConnectionSettings.A(name);
            return value;
        }

        public RowList<string> GetPropertyNames()
        {
            // Returns the stored keys, already lower-cased by SetConnectionProperty.
            RowList<string> names = new RowList<string>();
            NodeEnumerator keys = properties.R();
            while (keys.OC())
            {
                string name = (string)keys.Or();
                names.Add(name);
            }
            return names;
        }

        private void RefreshOAuth(ExecuteMode mode)
        {
            // Skipped for info-only and disconnect runs, and for schema runs unless
            // UseOAuthForSchemaQuery is set. Otherwise, when oauthState.y() is true,
            // oauthState.e() is called and the token timestamp and expiry are logged at level 5,
            // with the token values written as asterisks.
            bool useOAuthForSchema = OperationRegistry.ConnectionSettings.q("UseOAuthForSchemaQuery");
            bool isSchema = mode == ExecuteMode.schema;
            bool isInfo = mode == ExecuteMode.info_and_meta;
            bool isDisconnect = mode == ExecuteMode.disconnect;
            bool skip = isInfo || isSchema && !useOAuthForSchema || isDisconnect;
            if (skip == false && oauthState != null && oauthState.y())
            {
                oauthState.e();
                string[] logParts = { "_persist_oauthaccesstoken: [", "*****", "], _persist_oauthaccesstokensecret: [*****], _persist_token_timestamp: [", GetProperty("_persist_token_timestamp"), "], _persist_oauthexpiresin: [", GetProperty("_persist_oauthexpiresin"), "], _persist_oauthrefreshtoken: [", "*****", "]" };
                this.Log(string.Concat(logParts), 5);
            }
        }
        
        public RowList<HOT> ExecuteQuery(string script, AttributeMap parameters, int method, ExecuteMode mode)
        {
            // RefreshOAuth runs before queryContext.R receives the parameters and before
            // ExecuteCore.
            RefreshOAuth(mode);
            if (queryContext != null)
                queryContext.R(parameters);
            return ExecuteCore(script, parameters, method, mode);
        }

        public RowList<HOT> ExecuteHandler(ICommandHandler handler, AttributeMap parameters, int method, ExecuteMode mode)
        {
            // Same sequence as ExecuteQuery, with a handler as the target instead of a script
            // path.
            RefreshOAuth(mode);
            if (queryContext != null)
                queryContext.R(parameters);
            return ExecuteCore(handler, parameters, method, mode);
        }

        /// <summary>
        /// Runs one script, embedded script or handler through the engine and returns the collected
        /// rows. Order: ensure a session, call engine.l(), attach a new Gc collector and the
        /// interceptors, set the HTTP method, push parameters and pseudo: properties, prepare
        /// next-page columns, run, apply any client-side filter, release the collector and call
        /// engine.l() again.
        /// </summary>
        internal RowList<HOT> ExecuteCore(Object target, AttributeMap parameters, int method, ExecuteMode mode)
        {
            if (parameters == null)
                parameters = new AttributeMap();

            // A connection that was never opened opens itself on its first query.
            if (engine == null)
                OpenSession();
            engine.l();

            ((OperationContext)engine.e()).GetContext().blf.n = true;
            ((OperationContext)engine.e()).GetContext().blf.d = true;

            bool infoOnly = false;
            executionStart = Clock.W();
            // @info anywhere in the parameters switches the collector to info-only.
            if (parameters.Contains("@info"))
                infoOnly = true;

            Gc collector = new Gc(engine.e(), infoOnly);
            engine.P(collector);

            if (properties != null)
            {
                // Only connect mode copies every connection property into the parameters, so
                // sys_connect sees the full configuration.
                if (mode == ExecuteMode.connect)
                {
                    HOT input = engine.q();
                    input.CopyFrom(engine.X());
                    NodeEnumerator keys = properties.R();
                    while (keys.OC())
                    {
                        string key = (string)keys.Or();
                        parameters.N(key, properties.N(key)); // copy the connection properties into the parameters
                    }
                }

                ResultInterceptor[] interceptors = null;
                // The array is sized first: LastResultCapture always, plus queryContext,
                // paginationHandler and traceHandler when present, in that order. With
                // queryContext and traceHandler set, it holds 3 entries.
                int count = 1;
                if (queryContext != null)
                {
                    DatabaseInfo query = queryContext.j();
                    if (query.hI() != null)
                        hasQueryHints = true;
                    count++;
                }
                if (paginationHandler != null)
                    count++;
                if (traceHandler != null)
                    count++;
                interceptors = new ResultInterceptor[count];
                count = 0;
                interceptors[count++] = new LastResultCapture(this);
                if (queryContext != null)
                {
                    interceptors[count++] = queryContext;
                }
                if (paginationHandler != null)
                    interceptors[count++] = paginationHandler;
                if (traceHandler != null)
                    interceptors[count++] = traceHandler;
                engine.f(interceptors);
            }

            // method becomes @x-http-method: 0 GET, 1 POST, 2 MERGE, 3 DELETE, 4 GETDELETED; any
            // other value sets nothing.
            switch (method)
            {
                case 0:
                    parameters.N("@x-http-method", "GET");
                    break;
                case 1:
                    parameters.N("@x-http-method", "POST");
                    break;
                case 2:
                    parameters.N("@x-http-method", "MERGE");
                    break;
                case 3:
                    parameters.N("@x-http-method", "DELETE");
                    break;
                case 4:
                    parameters.N("@x-http-method", "GETDELETED");
                    break;
            }
            engine.G(parameters);
            NodeEnumerator propertyKeys = properties.R();
            ((ColumnProxy)engine.X()).y(true);
            // Properties named pseudo:<attr> become attributes on engine.X() without the prefix,
            // e.g. pseudo:Region sets Region.
            while (propertyKeys.OC())
            {
                string key = (string)propertyKeys.Or();
                if (key.ToLower().StartsWith("pseudo:"))
                {
                    string attribute = TextUtil.G(key, "pseudo:".Length);
                    engine.X().SetAttr(attribute, properties.N(key));
                }
            }
            // In next mode the query's Y condition is evaluated. False calls queryContext.y(2) and
            // returns an empty list unless ResultsIncludeSchema is configured; true removes Y so
            // later pages skip the evaluation.
            if (mode == ExecuteMode.next && queryContext != null)
            {
                DatabaseInfo query = queryContext.j();
                if (query.f() != null && ((QueryBase)query.f()).Y != null)
                {
                    object evaluated = ((QueryBase)query.f()).Y.Fv(functionRegistry);
                    if (evaluated != null)
                    {
                        if (evaluated.Equals(false))
                        {
                            queryContext.y(2);
                            if (OperationRegistry.ConnectionSettings.i("ResultsIncludeSchema", null) == null)
                                return new RowList<HOT>();
                        }
                        else if (evaluated.Equals(true))
                        {
                            ((QueryBase)query.f()).Y = null;
                        }
                    }
                }
                // Each column definition of query.e() is written to the engine's output item under
                // columnname#, datatype# and the related '#' attributes.
                if (query.e() != null)
                {
                    HOT output = engine.X();
                    ((ColumnProxy)output).y(true);
                    foreach (ColumnDef2 column in query.e().R)
                    {
                        output.SetAttr("columnname#", column.c);
                        output.SetAttr("datatype#", column.bdj);
                        output.SetAttr("rsbdatatype#", column.W());
                        output.SetAttr("iskey#", "" + column.bdk);
                        output.SetAttr("columnsize#", column.n == null ? "" : column.n);
                        output.SetAttr("isnullable#", "" + column.l);
                        output.SetAttr("columndefault#", column.v == null ? "" : column.v);
                        output.SetAttr("autoincrement#", column.P == null ? "" : column.P);
                    }
                }
            }

            if (target is ICommandHandler)
            {
                engine.j((ICommandHandler)target);
            }
            else
            {
                string script = (string)target;
                // Default mode, or a path that StringUtil.k accepts, runs as given. Otherwise the
                // name is resolved against the base path, and failing that against the schema
                // descriptor's embedded scripts.
                if (mode == default(ExecuteMode) || StringUtil.k(script))
                {
                    this.RunScript(script);
                }
                else
                {
                    string baseDirectory = ResolveFilePath(this.GetBasePath(), false);
                    string fileName = StringUtil.e(engine.e(), script);
                    string objectName = StringUtil.k(engine.e(), script);
                    string fullPath = StringUtil.P(baseDirectory, fileName);

                    if (StringUtil.k(fullPath))
                        RunScript(fullPath);
                    else
                    {
                        // This may be an embedded script...
                        string embedded = GetSchemaDescriptor().l(fileName);
                        // With neither a file nor an embedded script the error names the object,
                        // prefixed with the multi-schema name when one is in use, e.g.
                        // 'sales.Orders'.
                        if (StringUtil.eI(embedded))
                        {
                            string invalidName = objectName;
                            string schema = GetMultiSchemaName();
                            if (schema != null && schema.Length > 0)
                            {
                                invalidName = schema + "." + invalidName;
                            }
                            throw ErrorFactory2.u("ConnectionException", "Invalid object name '{0}'.", invalidName);
                        }
                        RunEmbeddedScript(embedded, fileName, baseDirectory);
                    }
                }
            }

            lastResultInfo = collector.y();
            RowList<HOT> results = collector.b();
            // Client-side filtering applies only to GET requests on a script name whose last row
            // carries filter@client while queryContext names a Table. Any failure is swallowed and
            // the unfiltered rows are kept.
            if (
                method == 0 && results.M() > 0 && !StringUtil.eI(results.s(results.M() - 1).GetAttr("filter@client")) &&
                !StringUtil.eI(queryContext.Fw("Table")) && target is string
                )
            {
                try
                {
                    results = ApplyClientFilter(results, parameters, (string)target);
                }
                catch (System.Exception) { }
            }
            collector.N();
            engine.l();

            // The flag is reset on every run, so it only describes the most recent result.
            isTruncated = false;
            if (this.maxResults != -1 && results.M() > this.maxResults && mode == ExecuteMode.next)
                isTruncated = true;
            return results;
        }

        private RowList<HOT> ApplyClientFilter(RowList<HOT> rows, AttributeMap parameters, string script)
        {
            // A separate connection is opened only for the duration of the filter and is always
            // released in finally. Rows are filtered locally; if that leaves nothing and the last
            // row names a next page through rows@next, that page is fetched with ExecutePage
            // instead.
            CacheConnection tempConnection = new CacheConnection();
            try
            {
                tempConnection.OpenSession();
                if (parameters == null)
                    parameters = new AttributeMap();

                RequestFactory factory = new RequestFactory(null, null, GetTypeResolver());
                factory.f(new ResultInterceptor[] { new LastResultCapture(tempConnection) });
                TempTableManager tempTables = new TempTableManager(factory.e());
                TableContext context = new TableContext();
                context.ProviderName = rows.s(rows.M() - 1).GetAttr("rows@next");
                if (context.ProviderName == null)
                    context.ProviderName = "";
                parameters.N("rows@next", context.ProviderName);
                context.Properties = parameters;
                context.ConnectionString = script;
                context.Options = queryContext;
                RowList<HOT> filtered = FilterRowsLocally(rows, tempTables, queryContext.Fw("Table"));
                if ((filtered == null || filtered.M() == 0) && !StringUtil.eI(context.ProviderName))
                {
                    filtered = ExecutePage(context);
                }
                return filtered;
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                tempConnection.ReleaseConnection();
            }
        }

        private RowList<HOT> FilterRowsLocally(RowList<HOT> rows, TempTableManager tempTables, string table)
        {
            // Imports the rows into a temporary table with the table's schema and the last row's
            // filter@client expression, using localStore.f(), then drops that table. localStore is
            // only created in OpenSession when a cache connection exists.
            rows = tempTables.ImportRows(rows, GetTableSchema(table), table, rows.s(rows.M() - 1).GetAttr("filter@client"), localStore.f());
            tempTables.DropTable(table);
            return rows;
        }

        private void RunEmbeddedScript(string embeddedName, string fileName, string baseDirectory)
        {
            // Sets bfz and the location on the context's Sq() before loading the embedded text
            // under fileName in baseDirectory and running it.
            RequestContext request = engine.e();
            ExecutionContext context = ((OperationContext)request).GetContext();
            CachedDocument document = new CachedDocument(null);
            context.Sq().bfz = true;
            context.Sq().C = GetLocation();
            document.R(baseDirectory, fileName, embeddedName, null, null);
            document.k(context);
        }

        private void RunScript(string script)
        {
            RequestContext request = engine.e();
            ((OperationContext)request).CallOperation(script);
        }

        public void ClearNextPage()
        {
            nextPageState = null;
        }

        internal string BuildConnectionString(bool cacheKeyOnly)
        {
            // Unmasked, for connectionKey and shared-cache keys.
            string text = BuildConnectionText(cacheKeyOnly, false);
            return text;
        }

        internal string BuildConnectionText(bool cacheKeyOnly, bool maskSecrets)
        {
            // Keys are sorted so the same property set always yields the same string, which
            // matters because connectionKey names the shared caches. Empty values and the
            // connection-object key are skipped; with cacheKeyOnly, keys starting with '_' and
            // non-key properties are skipped too.
            TextBuilder builder = new TextBuilder();
            ObjectList keys = new ObjectList();
            NodeEnumerator enumerator = properties.R();
            while (enumerator.OC())
            {
                string key = (string)enumerator.Or();
                keys.Add(key);
            }
            keys.Sort();
            for (int i = 0; i < keys.Or(); i++)
            {
                string key = (string)keys.u(i);
                string value = properties.N(key);
                if (value.Equals("") || key.Equals(ConnectionObjectKey))
                    continue;
                if (cacheKeyOnly && key.StartsWith("_"))
                    continue;
                if (cacheKeyOnly && !IsCacheKeyProperty(key))
                    continue;
                // Masking through StringUtil.HM is applied per key, as used for the connection
                // string written to the log.
                if (maskSecrets)
                    value = StringUtil.HM(key, value);
                // Values are wrapped in double quotes with inner quotes doubled, e.g. a"b becomes
                // "a""b", and pairs are joined with ';'.
                value = "\"" + value.Replace("\"", "\"\"") + "\"";
                if (builder.k() > 0)
                    builder.UC(";");
                builder.UC(StringUtil.Hs("{0}={1}", key, value));
            }
            string result = builder.ToString();
            return result;
        }

        public void SavePageState(HOT lastRow, AttributeMap parameters, string script, ML context)
        {
            // State is saved only when the last row's rows@next is non-empty and differs from the
            // current token. A repeated token clears the state, so a provider returning the same
            // token cannot cause endless paging. The parameters are changed in place to carry
            // rows@next.
            string nextPage = lastRow.GetAttr("rows@next");
            if (!(nextPage == null || nextPage.Equals("") || (nextPageState != null && nextPage.Equals(nextPageState.ProviderName))))
            {
                parameters.N("rows@next", nextPage);
                TableContext state = new TableContext();
                state.ProviderName = nextPage;
                state.Properties = parameters;
                state.Options = context;
                state.ConnectionString = script;
                nextPageState = state;
            }
            else
            {
                nextPageState = null;
            }
        }
        #endregion        

        #region IGY Members

        public RowList<HOT> GetSchemaRowsByType(GP kind, string pattern)
        {
            // Non-raw rows, hidden entries left out.
            RowList<HOT> rows = GetSchemaRows(kind, pattern, false, false);
            return rows;
        }

        public RowList<HOT> GetSchemaRows(GP kind, string pattern, bool rawRows, bool includeHidden)
        {
            // Always logs the outcome.
            RowList<HOT> rows = GetSchemaRowsCore(kind, pattern, rawRows, true, includeHidden);
            return rows;
        }

        /// <summary>
        /// Lists tables or views. It tries a cached row for the exact pattern first, then files and
        /// embedded schemas of that kind, then sys_tables or sys_views, optionally through the
        /// metadata cache database. Every row found is cached, hidden rows are dropped unless
        /// includeHidden, and rows are emitted raw or through SchemaHelper.BuildTableRow.
        /// </summary>
        public RowList<HOT> GetSchemaRowsCore(GP kind, string pattern, bool rawRows, bool logResult, bool includeHidden)
        {
            // Runs under the static syncRoot, so it blocks listings and shared-cache lookups on
            // every other connection.
            lock (syncRoot)
            {
                TextBuilder log = new TextBuilder();
                log.UC("Executed table schema query: Table Pattern: [" + pattern + "], ");
                long start = Clock.W();
                bool hasPattern = !StringUtil.eI(pattern);
                RowList<HOT> result = new RowList<HOT>();
                try
                {
                    AttributeMap parameters = new AttributeMap();
                    RowList<HOT> rows = new RowList<HOT>();
                    List<string> names = new List<string>();
                    HOT cached;
                    // GetCachedTable returns null for an empty pattern, so an unfiltered listing
                    // always goes to the sources.
                    cached = this.GetCachedTable(connectionKey, pattern, kind, schemaCacheDuration);
                    if (cached != null)
                    {
                        bool hidden = BoolParser.o(cached.GetAttr("IsHidden"));
                        if (!hidden || includeHidden)
                        {
                            rows.Add(cached);
                            names.Add(pattern.ToUpper());
                        }
                    }
                    if (rows.M() <= 0)
                    {
                        string scriptFile = "";
                        string cacheTable = "";
                        // Any kind other than View, Procedure included, uses the tables script.
                        switch (kind)
                        {
                            case GP.View:
                                scriptFile = "sys_views.rsd";
                                cacheTable = "sys_views";
                                break;
                            case GP.Table:
                            default:
                                scriptFile = "sys_tables.rsd";
                                cacheTable = "sys_tables";
                                break;
                        }
                        bool found = false;
                        RowList<HOT> listed = GetSchemaRowsOfKind(kind, pattern);
                        foreach (HOT m in listed)
                        {
                            string name = m.GetAttr("TableName");
                            bool hidden = BoolParser.o(m.GetAttr("IsHidden"));
                            CacheTable(connectionKey, name, m, kind, schemaCacheDuration);
                            if (hidden && !includeHidden)
                                continue;
                            if (name != null && name.Length > 0)
                            {
                                rows.Add(m);
                                names.Add(name.ToUpper());
                            }
                        }
                        // found stays false for an unfiltered listing, so the system script is
                        // always consulted then; with a pattern it is skipped once a file or
                        // embedded schema matched.
                        if (hasPattern)
                        {
                            found = names.Count > 0;
                        }
                        if (!found && (StringUtil.k(StringUtil.P(GetBasePath(), scriptFile)) || GetSchemaDescriptor().A(scriptFile)))
                        {
                            string path = StringUtil.P(GetBasePath(), scriptFile);
                            if (hasPattern)
                                parameters.N("TableName", pattern);
                            RowList<HOT> fetched = null;
                            ConnectionSettings store = null;
                            try
                            {
                                if (IsCacheMetadataEnabled())
                                {
                                    store = OpenCacheStore(GetCacheProvider(), GetCacheConnection());
                                    try
                                    {
                                        fetched = ReadRowsFromCache(store, cacheTable, pattern);
                                    }
                                    catch (System.Exception)
                                    {
                                        fetched = null;
                                    }
                                }
                                // Falls back to the script when caching is off or the cache gave
                                // nothing; fresh rows are written back to the cache database, and
                                // write errors are ignored.
                                if (fetched == null || fetched.M() < 1)
                                {
                                    ICommandHandler handler = null;
                                    if (OperationRegistry.ProviderTypes != null && OperationRegistry.ProviderTypes.ContainsKey(path))
                                        handler = (ICommandHandler)SafeCast.u(OperationRegistry.ProviderTypes.N(path));
                                    if (handler == null)
                                    {
                                        fetched = this.ExecuteQuery(path, parameters, 0, ExecuteMode.schema);
                                    }
                                    else
                                    {
                                        fetched = this.ExecuteHandler(handler, parameters, 0, ExecuteMode.schema);
                                    }

                                    if (IsCacheMetadataEnabled())
                                    {
                                        try
                                        {
                                            WriteRowsToCache(store, cacheTable, fetched);
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // The cache store is released even when the script throws.
                                ReleaseCacheStore(store);
                            }
                            foreach (HOT m in fetched)
                            {
                                string name = m.GetAttr("TableName");
                                // Entries whose upper-cased name came from an earlier source are
                                // not added again.
                                if (name != null && name.Length > 0 && !names.Contains(name.ToUpper()))
                                {
                                    string tableName = m.GetAttr("TableName");
                                    bool hidden = BoolParser.o(m.GetAttr("IsHidden"));
                                    CacheTable(connectionKey, name, m, kind, schemaCacheDuration);
                                    if (hidden && !includeHidden)
                                        continue;
                                    names.Add(tableName);
                                    rows.Add(m);
                                }
                            }
                        }
                    }
                    // SortTables defaults to true; the rows are emitted in the order of names.
                    if (OperationRegistry.ConnectionSettings.N("SortTables", true))
                    {
                        if (names.Count > 1)
                        {
                            names.Sort();
                        }
                    }
                    string nameAttribute = "TableName";
                    // For each name, the first row whose TableName passes StringUtil.HL against it
                    // is emitted. With a pattern, rows must also match the pattern, and the loop
                    // stops after the first result.
                    foreach (string name in names)
                    {
                        foreach (HOT m in rows)
                        {
                            string tableName = m.GetAttr(nameAttribute);
                            if (StringUtil.HL(tableName, name))
                            {
                                if (hasPattern && !StringUtil.HL(tableName, pattern))
                                    continue;
                                if (rawRows)
                                {
                                    result.Add(m);
                                }
                                else
                                {
                                    string schema = GetSchemaName();
                                    if (IsUpperCaseIdentifiers())
                                    {
                                        if (tableName != null)
                                            tableName = tableName.ToUpper();
                                        if (schema != null)
                                            schema = schema.ToUpper();
                                    }
                                    HOT row = SchemaHelper.BuildTableRow(GetCatalogName(), schema, tableName, kind, m.GetAttr("Properties"));
                                    result.Add(row);
                                }

                                break;
                            }
                        }
                        if (hasPattern && result.M() > 0)
                            break;
                    }
                }
                catch (System.Exception error)
                {
                    // Errors are logged at level 0 when logResult is set and rethrown.
                    log.UC("Error: " + StringUtil.nq(error));
                    if (logResult)
                    {
                        this.Log(log.ToString(), 0);
                    }
                    throw error;
                }
                long end = Clock.W();
                // Success is logged at level 1 with the row count and elapsed milliseconds.
                log.UC("Success: " + result.M() + " results (" + (end - start) + " ms)");
                if (logResult)
                {
                    this.Log(log.ToString(), 1);
                }
                return result;
            }
        }

        public RowList<HOT> GetAllSchemaRows(GP kind)
        {
            // All entries of the kind with no name filter.
            RowList<HOT> rows = GetSchemaRowsOfKind(kind, null);
            return rows;
        }

        public RowList<HOT> GetSchemaRowsOfKind(GP kind, string pattern)
        {
            // For tables and views only .rsd files count, and ParseMethods decides their kind; for
            // procedures only non-.rsd files count. With a pattern, the first file whose name
            // matches ends the file scan even if its kind differs, and embedded schemas are then
            // not searched.
            bool isTableOrView = !(kind == GP.Procedure);
            RowList<string> names = new RowList<string>();
            RowList<HOT> result = new RowList<HOT>();
            RowList<HOT> files = new RowList<HOT>();

            // Without a location there is no file scan; embedded schemas can still supply names.
            if (GetLocation() != null && GetLocation() != "")
                files = ListScriptFiles();
            bool matched = false;
            bool hasPattern = !StringUtil.eI(pattern);
            for (int i = 0; i < files.M(); i++)
            {
                HOT file = files.s(i);
                string name = this.GetNameWithoutExtension(file.GetAttr("rsb:filename")); // strip off the file extension
                if (hasPattern && !name.ToLower().Equals(pattern.ToLower()))
                {
                    continue;
                }
                if (name != null && IsUpperCaseIdentifiers())
                {
                    name = name.ToUpper();
                }
                bool isScript = this.IsRsdScript(file.GetAttr("rsb:filename"));
                if (isTableOrView && isScript)
                {
                    GP methodKind = this.ParseMethods(file.GetAttr("rsb:methods"));
                    HOT row = TempRowFactory.CreateRow();
                    if (kind == methodKind)
                    {
                        names.Add(name.ToUpper());
                        row.SetAttr("TableName", name);
                        row.SetAttr("Properties", file.GetAttr("rsb:properties"));
                        result.Add(row);
                    }
                }
                else if (!isTableOrView && !isScript)
                {
                    HOT row = TempRowFactory.CreateRow();
                    names.Add(name.ToUpper());
                    row.SetAttr("TableName", name);
                    row.SetAttr("Properties", file.GetAttr("rsb:properties"));
                    result.Add(row);
                }
                if (hasPattern)
                {
                    matched = true;
                    break;
                }
            }
            // ExcludeEmbeddedSchemas turns the embedded pass off.
            if (!(matched || this.GetBoolProperty("ExcludeEmbeddedSchemas", false)))
            {
                RowList<HOT> embedded = this.GetEmbeddedSchemas(pattern);
                for (int i = 0; i < embedded.M(); i++)
                {
                    string embeddedName = embedded.s(i).GetAttr("embeddedname");
                    string name = this.GetNameWithoutExtension(embeddedName);
                    if (name != null && IsUpperCaseIdentifiers())
                    {
                        name = name.ToUpper();
                    }
                    // Names already found among the files are skipped, as are names starting with
                    // SYS_. The .RSD test is upper-case because GetEmbeddedSchemas builds the
                    // names that way.
                    if (names.Contains(this.GetNameWithoutExtension(embeddedName.ToUpper())))
                    {
                        continue;
                    }
                    if (embeddedName.ToUpper().StartsWith("SYS_"))
                    {
                        continue;
                    }
                    if (isTableOrView && embeddedName.EndsWith(".RSD"))
                    {
                        HOT row = TempRowFactory.CreateRow();
                        GP methodKind = this.ParseMethods(embedded.s(i).GetAttr("info:methods"));
                        if (kind == methodKind)
                        {
                            names.Add(this.GetNameWithoutExtension(embeddedName).ToUpper());
                            row.SetAttr("TableName", name);
                            row.SetAttr("Properties", embedded.s(i).GetAttr("info:properties"));
                            result.Add(row);
                        }

                    }
                    else if (!isTableOrView && !embeddedName.EndsWith(".RSD"))
                    {
                        HOT row = TempRowFactory.CreateRow();
                        names.Add(this.GetNameWithoutExtension(embeddedName).ToUpper());
                        row.SetAttr("TableName", name);
                        row.SetAttr("Properties", embedded.s(i).GetAttr("info:properties"));
                        result.Add(row);
                    }
                }
            }
            return result;
        }

        private RowList<HOT> GetEmbeddedSchemas(string pattern)
        {
            // Runs each embedded script of the descriptor in info mode with POST. The entry name
            // is info:name with spaces removed plus '.RSD' or '.RSB', chosen from the script's
            // upper-case extension. With a pattern, it stops after the first match; a script
            // returning no info row raises ConnectionException.
            AttributeMap parameters = new AttributeMap();
            iA descriptor = GetSchemaDescriptor();
            RowList<HOT> result = new RowList<HOT>();
            string[] scripts = descriptor.V();
            parameters.N("@info", "1");
            foreach (string script in scripts)
            {
                string name = this.GetNameWithoutExtension(script);
                if (!(StringUtil.eI(pattern) || name.ToLower().Equals(pattern.ToLower())))
                {
                    continue;
                }
                HOT info = null;
                RowList<HOT> rows = this.ExecuteQuery(script, parameters, 1, ExecuteMode.info_and_meta);
                if (rows.M() <= 0)
                {
                    throw ErrorFactory2.u("ConnectionException", "Unable to get the info item.", new object[0]);
                }

                info = rows.s(0);
                string embeddedName = info.GetAttr("info:name");
                embeddedName = embeddedName.Replace(" ", "");
                if (script.EndsWith(".RSD"))
                {
                    embeddedName = embeddedName + "." + "RSD";
                }
                else
                {
                    embeddedName = embeddedName + "." + "RSB";
                }
                info.SetAttr("embeddedname", embeddedName);
                result.Add(info);
                if (!StringUtil.eI(pattern))
                    break;
            }
            return result;
        }

        private string GetNameWithoutExtension(string fileName)
        {
            // Uses Path.GetFileNameWithoutExtension, so only the last extension is removed.
            string name = Path.GetFileNameWithoutExtension(fileName);
            return name;
        }

        private GP ParseMethods(string methods)
        {
            // Maps a script's method list to a kind. An empty list, or a single entry matching GET
            // through TextUtil.e, is a view; a comma list containing GET plus at least one more
            // entry is a table, e.g. 'GET,POST,DELETE'. A single non-GET method or a list without
            // GET raises ConnectionException.
            ObjectList methodList = new ObjectList();
            if (methods == null || methods == "")
            {
                return GP.View;
            }
            if (!methods.Contains(","))
            {
                if (TextUtil.e(methods, "GET"))
                {
                    return GP.View;
                }
                throw ErrorFactory2.u("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods });
            }
            string[] parts = StringUtil.N(methods, true, ", ");
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                methodList.Add(part.ToUpper());
            }

            if (methodList.Contains("GET"))
            {
                if (methodList.Or() > 1)
                {
                    return GP.Table;
                }

                return GP.View;
            }
            throw ErrorFactory2.u("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods });
        }

        /// <summary>
        /// search folder for files with extensions .rsd and .rsb
        /// </summary>
        private RowList<HOT> ListScriptFiles()
        {
            // Multi-schema connections scan the directory from StringUtil.ew of the base path,
            // others that of the location. Files ending in .rsb or .rsd in any case and not
            // starting with sys_ are kept.
            string multiSchema = GetMultiSchemaName();
            string directory = "";
            if (!StringUtil.eI(multiSchema))
            {
                directory = StringUtil.ew(GetBasePath());
            }
            else
            {
                directory = StringUtil.ew(GetLocation());
            }
            
            RowList<HOT> files = new RowList<HOT>();
            if (!(directory == null || directory.Equals("")))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(directory);
                FileInfo[] allFiles = directoryInfo.GetFiles("*.*");
                foreach (FileInfo file in allFiles)
                {
                    string fileName = file.Name.ToLower();
                    if ((fileName.EndsWith(".rsb") || fileName.EndsWith(".rsd")) && !fileName.StartsWith("sys_"))
                    {
                        HOT row = TempRowFactory.CreateRow();
                        row.SetAttr("rsb:fullpath", file.FullName); // we need the full path later
                        row.SetAttr("rsb:filename", file.Name); // just the file name
                        files.Add(row);
                    }
                }
                // A CachedDocument is built for each kept file; when its bki.N() response exists,
                // bky and bkz become rsb:methods and rsb:properties.
                foreach (HOT row in files)
                {
                    string fullPath = row.GetAttr("rsb:fullpath");
                    CachedDocument document = new CachedDocument(fullPath);
                    document.u();
                    ResponseBuilder response = document.bki.N();
                    if (response != null)
                    {
                        row.SetAttr("rsb:methods", response.bky);
                        row.SetAttr("rsb:properties", response.bkz);
                    }
                }
            }
            return files;
        }
        
        public RowList<HOT> GetTableSchema(string table)
        {
            // Normalized flags, hidden columns left out, result logged.
            return GetColumnSchema(table, MetadataQuery.SchemaFlags.Normalized);
        }

        public RowList<HOT> GetPseudoColumnRows(string table)
        {
            // Script tables return every INPUT item; the '*=*' filter keeps wildcard names too.
            // Plain tables return one string column of size 0 for each name in the provider's
            // PseudoColumns setting. Any other kind gives an empty list.
            TableKind kind = SchemaHelper.ResolveTableSource(GetBasePath(), GetSchemaDescriptor(), table);
            RowList<HOT> result = new RowList<HOT>();
            if (kind == TableKind.Script)
            {
                RowList<HOT> columns = this.GetTableInfoFiltered(table, "*=*");
                foreach (HOT column in columns)
                {
                    string type = column.GetAttr("info:type");
                    if ("INPUT".Equals(type.ToUpper()))
                    {
                        result.Add(column);
                    }
                }
            }
            else if (kind == TableKind.Table)
            {
                if (table != null && IsUpperCaseIdentifiers())
                    table = table.ToUpper();
                string pseudoColumns = OperationRegistry.ConnectionSettings.A("PseudoColumns");
                string[] names = StringUtil.P(pseudoColumns, true, ',');
                foreach (string name in names)
                {
                    string columnName = name;
                    if (columnName != null && IsUpperCaseIdentifiers())
                        columnName = columnName.ToUpper();
                    result.Add(SchemaHelper.BuildColumnRow(GetCatalogName(), GetSchemaName(), table, columnName, 0, "string", false, false));
                }
            }
            return result;
        }
        
        public RowList<HOT> GetColumnSchemaMode(string table, int mode)
        {
            // 0 gives normalized rows and 1 raw rows; any other value falls back to normalized.
            MetadataQuery.SchemaFlags flags = MetadataQuery.SchemaFlags.Normalized;
            if (mode == 0)
                flags = MetadataQuery.SchemaFlags.Normalized;
            else if (mode == 1)
                flags = MetadataQuery.SchemaFlags.Raw;

            RowList<HOT> columns = GetColumnSchema(table, flags);
            return columns;
        }
        
        /// <summary>
        /// Gets the table schema
        /// </summary>
        public RowList<HOT> GetColumnSchema(string table, MetadataQuery.SchemaFlags flags)
        {
            // Hidden columns are left out and the result is logged.
            RowList<HOT> columns = GetColumnSchemaCore(table, flags, false, true);
            return columns;
        }

        public RowList<HOT> GetColumnSchemaCore(string table, MetadataQuery.SchemaFlags flags, bool includeHidden, bool logResult)
        {
            // Serialized per table through GetMetadataLock rather than the global lock, so
            // different tables can load at the same time.
            lock (GetMetadataLock(table))
            {
                TextBuilder log = new TextBuilder();
                log.UC("Executed column schema query: [" + table + "]. ");
                long start = Clock.W();
                RowList<HOT> result = null;
                RowList<HOT> normalized = new RowList<HOT>();
                RowList<HOT> raw = new RowList<HOT>();
                try
                {
                    TableKind kind = SchemaHelper.ResolveTableSource(GetBasePath(), GetSchemaDescriptor(), table);
                    // PurgeCaches(7200) runs on every call before the cache lookup.
                    PurgeCaches(7200);
                    
                    // A cache hit skips the sources. Otherwise plain tables read sys_tablecolumns
                    // through GetTableColumnsRaw and script tables their own info through
                    // GetTableInfo, and the raw rows are cached either way.
                    raw = GetCachedColumns(connectionKey, table, schemaCacheDuration);
                    if (raw != null)
                    {
                        normalized = raw;
                    }
                    else
                    {
                        if (kind == TableKind.Table)
                        {
                            raw = GetTableColumnsRaw(table);
                        }
                        else if (kind == TableKind.Script)
                        {
                            raw = GetTableInfo(table);
                        }

                        CacheColumns(connectionKey, table, raw, schemaCacheDuration);
                    }

                    // Raw returns the source rows as they are. Normalized rebuilds plain-table
                    // rows through BuildColumnRows, which can drop hidden columns, while script
                    // rows are already in final form.
                    if (flags == MetadataQuery.SchemaFlags.Raw)
                    {
                        result = raw;
                    }
                    else
                    {
                        if (kind == TableKind.Table)
                        {
                            normalized = this.BuildColumnRows(table, raw, includeHidden);
                        }
                        else if (kind == TableKind.Script)
                        {
                            normalized = raw;
                        }
                        result = normalized;
                    }
                    if (queryContext != null)
                    {
                        // queryContext.ayy receives the raw rows under the lower-cased table name.
                        queryContext.ayy.W(table.ToLower(), raw);
                    }
                    // An empty result is treated as an error rather than as a table without
                    // columns.
                    if (result.M() <= 0)
                    {
                        throw ErrorFactory2.u("ConnectionException", "Unable to retrieve columns for table [{0}].", table);
                    }
                }
                catch (System.Exception error)
                {
                    log.UC("Error: " + StringUtil.nq(error));
                    if (logResult)
                    {
                        this.Log(log.ToString(), 0);
                    }
                    throw error;
                }
                long end = Clock.W();
                log.UC("Success: " + result.M() + " results (" + (end - start) + " ms)");
                if (logResult)
                {
                    this.Log(log.ToString(), 1);
                }
                return result;
            }
        }

        public RowList<HOT> GetForeignKeys(string table, MetadataQuery.SchemaFlags flags)
        {
            // Returns a row for every column that is a key or has References. References must
            // contain a dot: it is split with StringUtil.Hr on '.', and elements 0 and 1 become
            // the referenced table and column, so 'Orders.Id' gives table Orders and column Id.
            RowList<HOT> columns = GetColumnSchema(table, flags);
            RowList<HOT> keys = new RowList<HOT>();
            for (int i = 0; i < columns.M(); i++)
            {
                HOT column = columns.s(i);
                bool isKey = StringUtil.c(column.GetAttr("IsKey"), false);
                string references = column.GetAttr("References");
                bool hasReference = !StringUtil.eI(references);
                if (hasReference && references.IndexOf('.') == -1)
                {
                    throw ErrorFactory2.u("ConnectionException", "Reference [{0}] does not contain table name and column name.", references);
                }

                if (isKey || hasReference)
                {
                    HOT key = TempRowFactory.CreateRow();
                    key.SetAttr("BaseCatalogName", column.GetAttr("BaseCatalogName"));
                    key.SetAttr("BaseSchemaName", column.GetAttr("BaseSchemaName"));
                    key.SetAttr("TableName", column.GetAttr("TableName"));
                    key.SetAttr("ColumnName", column.GetAttr("ColumnName"));
                    key.SetAttr("IsKey", column.GetAttr("IsKey"));
                    if (hasReference)
                    {
                        key.SetAttr("IsForeignKey", "True");
                        key.SetAttr("References", references);
                        key.SetAttr("ReferencedTableName", StringUtil.Hr(references, '.')[0]);
                        key.SetAttr("ReferencedColumnName", StringUtil.Hr(references, '.')[1]);
                    }

                    keys.Add(key);
                }
            }
            return keys;
        }

        public RowList<HOT> BuildColumnRows(string table, RowList<HOT> columns, bool includeHidden)
        {
            // Converts raw sys_tablecolumns rows into standard column rows. Scale comes from
            // DECIMAL_DIGITS, NumericScale or scale in that order, and nullability from IsNullable
            // or IS_NULLABLE. The table name comes from the row only when SupportsMultipleSchemas
            // is set, and size and scale use the same normalisation as script columns.
            RowList<HOT> result = new RowList<HOT>();
            int ordinal = 0;
            bool multipleSchemas = OperationRegistry.ConnectionSettings.q("SupportsMultipleSchemas");
            bool normalize = IsNormalizeSchema();
            for (int i = 0; i < columns.M(); i++)
            {
                HOT column = columns.s(i);
                string dataType = column.GetAttr("SystemDataType");
                dataType = MapIgnoredType(dataType);
                string scale = column.GetAttr("DECIMAL_DIGITS");
                if (scale == null)
                    scale = column.GetAttr("NumericScale");
                if (scale == null)
                    scale = column.GetAttr("scale");
                string columnSize = column.GetAttr("ColumnSize");
                columnSize = NormalizeColumnSize(columnSize, dataType);
                scale = NormalizeScale(columnSize, scale, dataType);

                string isNullable = column.GetAttr("IsNullable");
                if (isNullable == null)
                    isNullable = column.GetAttr("IS_NULLABLE");

                string tableName;

                if (multipleSchemas)
                {
                    tableName = column.GetAttr("TableName");
                    if (StringUtil.eI(tableName))
                        tableName = table;
                }
                else
                    tableName = table;
                
                string isOwnedByDb = column.GetAttr("IsOwnedByDB"); 
                bool isHidden = StringUtil.c(column.GetAttr("IsHidden"), false);
                // Hidden rules match FilterTableColumns, but here hidden columns are kept when
                // includeHidden is set.
                if (!isHidden && normalize)
                {
                    string normalized = column.GetAttr("Normalized");
                    if (!StringUtil.eI(normalized) && !StringUtil.c(normalized, true))
                    {
                        isHidden = true;
                    }
                }
                // Skipped columns consume no ordinal, so the emitted ordinals have no gaps.
                if (includeHidden == false && isHidden == true)
                    continue;

                string columnName = column.GetAttr("ColumnName");
                if (IsUpperCaseIdentifiers())
                {
                    if (columnName != null)
                        columnName = columnName.ToUpper();
                    if (tableName != null)
                        tableName = tableName.ToUpper();
                }
                HOT row = SchemaHelper.BuildColumnRow(GetCatalogName(), GetSchemaName(), tableName, columnName, columnSize,
                              ordinal++, dataType, StringUtil.c(column.GetAttr("IsKey"), false), 
                              StringUtil.c(column.GetAttr("IsReadOnly"), false), isNullable, column.GetAttr("Description"), 
                              column.GetAttr("Properties"), scale, 
                              StringUtil.c(column.GetAttr("IsDBGenerated"), false),
                              isOwnedByDb, isHidden);
                // Multi-schema providers also keep the source row's table and base names, copied
                // only when present.
                if (multipleSchemas)
                {
                    CopyAttribute(column, row, "TableName");
                    CopyAttribute(column, row, "BaseColumnName");
                    CopyAttribute(column, row, "BaseCatalogName");
                    CopyAttribute(column, row, "BaseSchemaName");
                    CopyAttribute(column, row, "BaseTableName");
                }
                row.SetAttr("References", column.GetAttr("References"));
                result.Add(row);
            }
            return result;
        }
        
        private static void CopyAttribute(HOT source, HOT target, string name) 
        {
            string value = source.GetAttr(name);
            if (value != null)
                target.SetAttr(name, value);
        }
        
        public RowList<HOT> GetTableColumnsRaw(string table)
        {
            // An offline connection only reads the cache database; otherwise a cache miss runs
            // sys_tablecolumns with TableName set.
            RowList<HOT> columns = new RowList<HOT>();
            string script = "sys_tablecolumns.rsd";
            string path = StringUtil.P(GetBasePath(), script);
            
            AttributeMap parameters = new AttributeMap();
            parameters.N("TableName", table);
            ConnectionSettings store = null;
            try
            {
                if (IsCacheMetadataEnabled())
                {
                    store = OpenCacheStore(GetCacheProvider(), GetCacheConnection());
                    try
                    {
                        columns = ReadRowsFromCache(store, "sys_tablecolumns", table);
                    }
                    catch (System.Exception)
                    {
                    }
                }
                if ((columns == null || columns.M() == 0) && !IsOffline())
                {
                    ICommandHandler handler = null;
                    if (OperationRegistry.ProviderTypes != null && OperationRegistry.ProviderTypes.ContainsKey(path))
                        handler = (ICommandHandler)SafeCast.u(OperationRegistry.ProviderTypes.N(path));
                    if (handler == null)
                    {
                        columns = this.ExecuteQuery(path, parameters, 0, ExecuteMode.schema);
                    }
                    else
                    {
                        columns = this.ExecuteHandler(handler, parameters, 0, ExecuteMode.schema);
                    }
                    if (IsCacheMetadataEnabled())
                    {
                        // Each row gets a tablename attribute before caching, so
                        // SaveColumnsToCache can replace one table's rows and ReadRowsFromCache
                        // can select them.
                        foreach (HOT column in columns)
                        {
                            column.SetAttr("tablename", table);
                        }
                        try
                        {
                            SaveColumnsToCache(store, "sys_tablecolumns", columns, table);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }
            finally
            {
                this.ReleaseCacheStore(store);
            }
            return columns;
        }

        /// <summary>
        /// Runs the sys_disconnect script when available.
        /// </summary>
        private void Disconnect()
        {
            // Runs sys_disconnect when present. Errors are logged at level 0 and swallowed so
            // closing continues; success, including the no-script case, is logged at level 4.
            TextBuilder log = new TextBuilder();
            log.UC("Executed sys_disconnect: ");
            long start = Clock.W();

            string script = "sys_disconnect.rsd";
            iA descriptor = GetSchemaDescriptor();
            if (StringUtil.k(StringUtil.P(GetBasePath(), script)) || descriptor.A(script))
            {
                string path = StringUtil.P(GetBasePath(), script);
                AttributeMap parameters = new AttributeMap();
                ICommandHandler handler = null;
                if (OperationRegistry.ProviderTypes != null && OperationRegistry.ProviderTypes.ContainsKey(path))
                    handler = (ICommandHandler)SafeCast.u(OperationRegistry.ProviderTypes.N(path));
                try
                {
                    if (handler == null)
                    {
                        this.ExecuteQuery(path, parameters, 0, ExecuteMode.disconnect);
                    }
                    else
                    {
                        this.ExecuteHandler(handler, parameters, 0, ExecuteMode.disconnect);
                    }
                }
                catch (System.Exception error)
                {
                    log.UC(" Error: " + StringUtil.nq(error));
                    this.Log(log.ToString(), 0);
                    return;
                }
            }
            long end = Clock.W();
            log.UC("Success: (" + (end - start) + " ms)");
            this.Log(log.ToString(), 4);
        }

        private void ReleaseCacheStore(ConnectionSettings store)
        {
            if (store != null)
            {
                store.u();
            }
        }

        /// <summary>
        /// Caches the columns of a table in the metadata cache database
        /// </summary>
        protected internal bool SaveColumnsToCache(ConnectionSettings store, string cacheTable, RowList<HOT> rows, string table)
        {
            // Replaces one table's rows: when the cache table exists, its rows with this tablename
            // are deleted before the new rows are inserted. The name follows the stores-identifier
            // properties as in ReadRowsFromCache, so the delete removes what a later read selects.
            // Returns false on empty input or any error.
            bool saved = false;
            if (store == null || rows == null || rows.M() == 0 || cacheTable == null || cacheTable.Equals(""))
                return saved;
            if (GetBoolProperty("storesuppercaseidentifiers", false))
            {
                table = table.ToUpper();
            }
            if (GetBoolProperty("storeslowercaseidentifiers", false))
            {
                table = table.ToLower();
            }
            try
            {
                if (cP.R(store, cacheTable))
                {
                    // Single quotes are doubled, e.g. it's becomes 'it''s'.
                    if (table != null && table.Length > 0)
                        table = "tablename = '" + table.Replace("'", "''") + "'";
                    string delete = StringUtil.Hs("DELETE FROM {0} WHERE ({1})", store.o(cacheTable), table);
                    cP.N(store, delete);
                }
                saved = WriteRowsToCache(store, cacheTable, rows);
            }
            catch (System.Exception)
            {
                saved = false;
            }
            return saved;
        }

        /// <summary>
        /// Columns come from the first row's attributes. Each is created with the type from
        /// store.i("string", 2000) and filled through numbered parameters p1, p2 and so on,
        /// prefixed by store.HO(). The table is created on first use. On error the failure is
        /// written to the file log and cP.h(store, cacheTable) is called.
        /// </summary>
        private bool WriteRowsToCache(ConnectionSettings store, string cacheTable, RowList<HOT> rows)
        {
            if (GetBoolProperty("storesuppercaseidentifiers", false))
            {
                cacheTable = cacheTable.ToUpper();
            }
            else if (GetBoolProperty("storeslowercaseidentifiers", false))
            {
                cacheTable = cacheTable.ToLower();
            }
            bool written = false;
            string parameterPrefix = store.HO();
            int parameterIndex = 1;
            if (store == null || rows == null || rows.M() == 0 || cacheTable == null || cacheTable.Equals(""))
                return written;
            try
            {
                string columnDefinitions = "";
                string columnNames = "";
                string parameterNames = "";
                ObjectList attributes = new ObjectList();
                string[] attributeNames = rows.s(0).ListAttrs();
                for (int i = 0; i < attributeNames.Length; i++)
                {
                    string attribute = attributeNames[i];
                    if (!columnNames.Equals(""))
                    {
                        columnDefinitions = columnDefinitions + ",";
                        columnNames = columnNames + ",";
                        parameterNames = parameterNames + ",";
                    }
                    attributes.Add(attribute);
                    columnDefinitions = columnDefinitions + store.o(attribute) + " " + store.i("string", 2000);
                    columnNames = columnNames + store.o(attribute);
                    parameterNames = parameterNames + parameterPrefix + "p" + (parameterIndex++);
                }

                string insert = "INSERT INTO " + store.o(cacheTable) + " (" + columnNames + ") VALUES (" + parameterNames + ")";
                string create = "CREATE TABLE " + store.o(cacheTable) + " (" + columnDefinitions + ")";
                if (!cP.R(store, cacheTable))
                {
                    cP.N(store, create);
                }
                foreach (HOT row in rows)
                {
                    ObjectList values = new ObjectList();
                    for (int i = 0; i < attributes.Or(); i++)
                    {
                        string attribute = (string)attributes.A(i);
                        string value = row.GetAttr(attribute);
                        values.Add(value);
                    }
                    cP.h(store, insert, values);
                }
                written = true;
            }
            catch (System.Exception error)
            {
                if (logId != null)
                {
                    FileLogger.e(logId).R(1, "[Connection: {0}]\t{1}: {2}", new String[] { GetUserConnectionKey(), "Failed to cache metadata", error.Message });
                }
                if (store != null)
                {
                    cP.h(store, cacheTable);
                }
            }
            return written;
        }

        /// <summary>
        /// Returns null without a store or cache table name, and an empty list when the table does
        /// not exist. Names follow the stores-identifier properties; a non-empty table filters on
        /// the tablename column with quotes doubled, otherwise every row is read. Database nulls
        /// become empty strings.
        /// </summary>
        private RowList<HOT> ReadRowsFromCache(ConnectionSettings store, string cacheTable, string table)
        {
            RowList<HOT> rows = new RowList<HOT>();
            if (cacheTable == null || cacheTable.Length == 0 || store == null)
                return null;
            if (table == null)
                table = "";
            if (GetBoolProperty("storesuppercaseidentifiers", false))
            {
                cacheTable = cacheTable.ToUpper();
                table = table.ToUpper();
            }
            else if (GetBoolProperty("storeslowercaseidentifiers", false))
            {
                cacheTable = cacheTable.ToLower();
                table = table.ToLower();
            }
            try
            {
                if (cP.R(store, cacheTable))
                {
                    if (table != null && table.Length > 0)
                        table = store.o("tablename") + "= '" + table.Replace("'", "''") + "'";
                    string select = null;
                    select = cP.e(store, cacheTable, table);
                    store.V(select, false);
                    store.HH();
                    do
                    {
                        ColumnCopier copier = new ColumnCopier();
                        ColumnProxy proxy = new ColumnProxy(copier);
                        proxy.y(true);
                        
                        HOT row = proxy;
                        int fieldCount = store.HK();
                        for (int i = 0; i < fieldCount; i++)
                        {
                            object value = store.s(i);
                            if (value == null || value == System.DBNull.Value)
                                value = "";
                            row.SetAttr(store.A(i), value.ToString());
                        }
                        rows.Add(row);
                    }
                    while (store.Hc());
                }
            }
            catch (System.Exception error)
            {
                if (logId != null)
                {
                    FileLogger.e(logId).R(1, "[Connection: {0}]\t{1}: {2}", new String[] { GetUserConnectionKey(), "Failed to open metadata cache", error.Message });
                }
                rows.Clear();
                try
                {
                    cP.h(store, cacheTable);
                }
                catch (System.Exception) {}
            }
            return rows;
        }

        private ConnectionSettings OpenCacheStore(string provider, string connection)
        {
            // Any failure gives null; ReadRowsFromCache then returns null and callers fall back to
            // running the script.
            ConnectionSettings store = null;
            try
            {
                store = cP.W(provider, connection, GetCacheOptions());
            }
            catch (System.Exception)
            {
                store = null;
            }
            return store;
        }
        #endregion


        /// <summary>
        /// Opens the database session and logs the result
        /// </summary>
        public void OpenConnection()
        {
            // Wraps OpenSession with logging. On failure the error and the connection string, with
            // secrets masked, are logged at level 0 and the exception is rethrown; on success both
            // are logged at level 1.
            TextBuilder log = new TextBuilder();
            try
            {
                OpenSession();
            }
            catch (System.Exception error)
            {
                log.UC("Failed to open MSProject connection. Version: [16.0.5907.0].");
                if (!StringUtil.eI(edition))
                    log.UC(" Edition: [" + edition + "].");
                this.Log(log.ToString(), 0);
                this.Log("Connection String: " + BuildConnectionText(false, true), 0);
                throw error;
            }
            log.UC("Opened MSProject connection. Version: [16.0.5907.0].");
            if (!StringUtil.eI(edition))
                log.UC(" Edition: [" + edition + "].");
            this.Log(log.ToString(), 1);
            this.Log("Connection String: " + BuildConnectionText(false, true), 1);
        }

        /// <summary>
        /// Opens the session. Login is checked through the "sys_connect" script when connection pooling is used.
        /// </summary>
        public void OpenSession()
        {
            // Order matters. The location is checked, then the settings sections, ClientCulture
            // and runtime settings file are applied. The engine is built before
            // LoadDynamicProperties, because that runs sys_connect in info mode. The cache store
            // comes next, and only then connectionKey, which covers every property loaded so far,
            // including a derived CacheLocation.
            ValidateLocation();
            metadataQuery = new MetadataQuery(this);
            oauthState = new TM(this);
            this.LoadSettingSections();

            StringUtil.l(GetPropertyOrDefault("ClientCulture", ""));
            this.LoadRuntimeSettings();
            this.InitializeEngine();
            this.LoadDynamicProperties();
            string cacheProvider = GetCacheProvider();
            string cacheConnection = GetCacheConnection();
            // A non-default cache provider requires CacheConnection to be set.
            if (!TextUtil.e(cacheProvider, "Community.CsharpSqlite.SQLiteClient.SqliteConnection") && StringUtil.eI(cacheConnection))
                throw ErrorFactory2.u("ConnectionException", "The Cache Connection property was not set.", new object[0]);
            if (!StringUtil.eI(cacheConnection))
                this.localStore = CreateSqliteStore();
            connectionKey = this.BuildConnectionString(true);
            operationQueue = new MetadataLoader(this);
            // A non-empty QueryProcessor setting makes x from cG.q().V(properties) and links it to
            // this connection.
            string queryProcessor = OperationRegistry.ConnectionSettings.A("QueryProcessor");
            if (!queryProcessor.Equals(""))
            {
                x = cG.q().V(properties);
                x.P(this);
                x.bex = this;
                x.l();
            }
            // With UseConnectionPooling, sys_connect runs right away; OpenConnectionInQuiet turns
            // its failure into a silent open.
            if (OperationRegistry.ConnectionSettings.q("UseConnectionPooling"))
            {
                try
                {
                    this.ConnectSysConnect();
                }
                catch (System.Exception error)
                {
                    if (!GetBoolProperty("OpenConnectionInQuiet", false))
                    {
                        throw error;
                    }
                }
            }
            // Catalog and schema defaults are filled after connecting because they may come from
            // the sys_catalogs and sys_schemas scripts.
            this.EnsureCatalog();
            this.EnsureSchema();
            // Logging starts only here; Log calls before this point reach only logListener.
            this.InitializeLogging();

            // A non-numeric QueryCache throws; zero or a negative value leaves queryCache unset.
            string setting = GetProperty("querycache");
            if (setting != null && setting.Length > 0)
            {
                queryCacheSize = 0;
                try
                {
                    queryCacheSize = int.Parse(setting);
                }
                catch (System.Exception)
                {
                    throw ErrorFactory2.u("ConnectionException", "The QueryCache property requires a numeric value.", new object[0]);
                }
                if (queryCacheSize > 0)
                {
                    queryCache = Me.V(connectionKey);
                    if (queryCache == null)
                        queryCache = Me.q(connectionKey);
                }
            }
            
            // Non-integer text throws; 0 switches table and column caching to the per-instance
            // fixed-age mode as well.
            setting = GetProperty("schemacacheduration");
            if (setting != null && setting.Length > 0)
            {
                schemaCacheDuration = 0;
                try
                {
                    schemaCacheDuration = int.Parse(setting);
                }
                catch (System.Exception)
                {
                    throw ErrorFactory2.u("ConnectionException", "The SchemaCacheDuration property requires an integer value.", new object[0]);
                }
            }
            
            if (properties.ContainsKey("emptyvaluemode"))
                emptyValueMode = Mr.d(properties.N("emptyvaluemode"));
            if (properties.ContainsKey("nullvaluemode"))
                nullValueMode = Mr.o(properties.N("nullvaluemode"));
            // MaxConnections is passed to MQ.FH; non-integers throw.
            string maxConnectionsText = properties.N("maxconnections");
            if (maxConnectionsText != null && maxConnectionsText.Length > 0)
            {
                try
                {
                    int maxConnections;
                    maxConnections = int.Parse(maxConnectionsText);
                    MQ.FH(maxConnections);
                }
                catch (System.Exception)
                {
                    throw ErrorFactory2.u("ConnectionException", "The MaxConnections property requires an integer value.", new object[0]);
                }
            }
            this.InitializeFunctions();
            // At open, the token step runs only when UseOAuthForSchemaQuery is set.
            bool useOAuthForSchemaQuery = OperationRegistry.ConnectionSettings.q("UseOAuthForSchemaQuery");
            if ((oauthState.y() && useOAuthForSchemaQuery))
            {
                oauthState.e();
                string[] logParts = { "_persist_oauthaccesstoken: [", "*****", "], _persist_oauthaccesstokensecret: [*****], _persist_token_timestamp: [", GetProperty("_persist_token_timestamp"), "], _persist_oauthexpiresin: [", GetProperty("_persist_oauthexpiresin"), "], _persist_oauthrefreshtoken: [", "*****", "]" };
                this.Log(string.Concat(logParts), 5);
            }
            MQ.V().k(this.instanceId, this);
            opened = true;
            // The id is recreated when missing, e.g. after ResetState replaced the property map.
            if (GetProperty("_userconnection") == null)
            {
                SetProperty("_userconnection", NextConnectionId());//create connection key
            }
        }

        /// <summary>
        /// Sets the catalog property when it is not set yet
        /// </summary>
        private void EnsureCatalog()
        {
            // Only when no catalog is set: the first row's name from sys_catalogs.rsd, or a fixed
            // default name when the script is absent, fails or returns nothing. It is stored under
            // the provider's CatalogProperty name when one exists, which SetConnectionProperty
            // also mirrors to catalog.
            string catalog = null;
            if (StringUtil.eI(GetCatalogName()))
            {
                RowList<HOT> rows = null;
                try
                {
                    rows = RunSysScript("sys_catalogs.rsd", null);
                }
                catch (System.Exception) { }
                if (rows != null && rows.M() > 0)
                {
                    catalog = rows.s(0).GetAttr("name");
                }
                else
                {
                    catalog = "EvdeFen";
                }
            }
            if (catalog != null)
            {
                string propertyName = "catalog";
                string catalogProperty = OperationRegistry.ConnectionSettings.A("CatalogProperty");
                if (!StringUtil.eI(catalogProperty))
                    propertyName = catalogProperty;
                SetProperty(propertyName.ToLower(), catalog);
            }
        }

        /// <summary>
        /// Sets the schema property when it is not set yet
        /// </summary>
        private void EnsureSchema()
        {
            // Same pattern as EnsureCatalog with sys_schemas.rsd; the fallback is the same default
            // schema literal used by GetSchemaDescriptor and GetBasePath.
            string schema = null;
            if (StringUtil.eI(GetSchemaName()))
            {
                RowList<HOT> rows = null;
                try
                {
                    rows = RunSysScript("sys_schemas.rsd", null);
                }
                catch (System.Exception) { }
                if (rows != null && rows.M() > 0)
                {
                    schema = rows.s(0).GetAttr("name");
                }
                else
                {
                    schema = "MSProject";
                }
            }
            if (schema != null)
            {
                string propertyName = "schema";
                string schemaProperty = OperationRegistry.ConnectionSettings.A("SchemaProperty");
                if (!StringUtil.eI(schemaProperty))
                    propertyName = schemaProperty;
                SetProperty(propertyName.ToLower(), schema);
            }
        }

        private cH GetCacheDbType()
        {
            // An empty CacheDbType means Generic; names are matched through TextUtil.e, and
            // unknown values raise ConnectionException.
            string dbType = properties.N("cachedbtype");
            cH defaultType = cH.Generic;
            if (dbType == null || dbType.Length == 0)
                return defaultType;

            if (TextUtil.e(dbType, "MySQL"))
                return cH.MySQL;
            else if (TextUtil.e(dbType, "SQLServer"))
                return cH.SQLServer;
            else if (TextUtil.e(dbType, "Oracle"))
                return cH.Oracle;
            else if (TextUtil.e(dbType, "PostgreSQL"))
                return cH.PostgreSQL;
            else if (TextUtil.e(dbType, "Generic"))
                return cH.Generic;
            else
                throw ErrorFactory2.u("ConnectionException", "The value for Cache DB Type was not recognized: [{0}]. Possible values are 'MySQL', 'SQLServer', 'Oracle' and 'Generic'.", dbType);
        }

        /// <summary>
        /// Opens a SQLite store, in memory when the looked-up value is empty, with
        /// options.k(false), the setter GetCacheOptions uses for EnforcePrimaryKeys. Success and
        /// failure are logged at level 3, and failures rethrown as ConnectionException;
        /// CloseResources closes the store.
        /// </summary>
        internal ReaderOwner CreateTempDatabase()
        {
            string cacheConnection = GetProperty("");
            try
            {
                if (cacheConnection == null || cacheConnection.Length == 0)
                    cacheConnection = ":memory:";
                this.tempStore = new ReaderOwner("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + cacheConnection);
                cY options = new cY();
                options.k(false);
                this.tempStore.t(options);
                this.tempStore.l();
            }	
            catch (System.Exception e)
            {
                string message = "Temp database creation failed. Error: " + StringUtil.nq(e);
                this.Log(message, 3);
                throw ErrorFactory2.u("ConnectionException", "Temp database creation failed. Error: {0}", StringUtil.nq(e));
            }
            this.Log("Temp database created successfully.", 3);
            return this.tempStore;
        }

        private void InitializeFunctions()
        {
            // A fresh registry is made on each open with SCOPE_IDENTITY registered;
            // SupportEnhancedSql adds functionRegistry.q().
            functionRegistry = new PseudoColumnRegistry(this);
            functionRegistry.i("SCOPE_IDENTITY", new TY(this));
            if (IsEnhancedSql())
            {
                functionRegistry.q();
            }
        }

        /// <summary>
        /// Cleans up resources once called
        /// </summary>
        public void ReleaseConnection()
        {
            // Unregisters from MQ.V() even when cleanup throws. The descriptor is cleared so a
            // later session rebuilds it from the schema then in effect.
            try
            {
                schemaDescriptor = null;
                ResetState();
                opened = false;
            }
            finally
            {
                MQ.V().FI(this.instanceId);
            }
        }

        /// <summary>
        /// Closes the connection, running the disconnect script when the session is open.
        /// </summary>
        public void CloseConnection()
        {
            // Only an open connection runs sys_disconnect and releases itself; errors are logged
            // at level 0 and rethrown, which skips the logger cleanup below.
            try
            {
                if (opened)
                {
                    Disconnect();
                    this.ReleaseConnection();
                }
            }
            catch (System.Exception e)
            {
                this.Log("Failed to close MSProject connection. " + StringUtil.nq(e), 0);
                throw e;
            }

            this.Log("Closed MSProject connection.", 1);

            FileLogger.d(logId);
            logId = null;
        }

        protected internal virtual void ResetState()
        {
            // Resources are closed before the property map is replaced.
            this.CloseResources();
            if (x != null)
            {
                this.x.V();
            }
            properties = new EntityMap<string, string>(); // after cleanup, which still reads the connection properties
        }

        /// <summary>
        /// Closes the active reader, then metaStore, localStore, the operation queue cache and
        /// tempStore. A temp store close failure is logged at level 3 and thrown.
        /// </summary>
        protected internal void CloseResources()
        {
            if (activeReader != null)
            {
                activeReader.Close();
                activeReader = null;
            }

            if (metaStore != null)
            {
                metaStore.V();
            }

            if (localStore != null)
            {
                localStore.y();
            }

            if (operationQueue != null)
            {
                operationQueue.ClearCache();
            }

            if (this.tempStore != null)
            {
                string message;
                try
                {
                    this.tempStore.V();
                }
                catch (System.Exception e)
                {
                    message = "Temp database failed to close. Error: " + StringUtil.nq(e);
                    this.Log(message, 3);
                    throw new System.Exception(ErrorFactory2.l("Temp database creation failed. Error: {0}", StringUtil.nq(e)));
                }
                this.Log("Temp database closed successfully.", 3);
            }
        }

        /// <summary>
        /// Sets the data reader owned by this connection
        /// </summary>
        public void SetEventSink(DataReaderBase reader)
        {
            // Registers the reader so CloseResources can close it.
            activeReader = reader;
        }

        /// <summary>
        /// Gets the last results
        /// </summary>
        /// <param name="query">the last query</param>
        public RowList<HOT> GetLastResults(string query)
        {
            // lastResults is returned only when a last query is recorded, results exist, and query
            // is empty or matches lastQueryKey through TextUtil.e; otherwise a new empty list. At
            // verbosity 5 with a log file, the last row's attributes are logged as 'name : value'
            // pairs joined by ' ; '.
            if (!(StringUtil.eI(lastQueryKey) || (lastResults == null || lastResults.M() <= 0)))
            {
                if (!(query != null && !query.Equals("") && !TextUtil.e(query, lastQueryKey)))
                {
                    if (GetVerbosity() >= 5 && !StringUtil.eI(GetLogFile()))
                    {
                        try
                        {
                            string text = "";
                            HOT last = lastResults.s(lastResults.M() - 1);
                            string[] attributes = last.ListAttrs();
                            for (int i = 0; i < attributes.Length; i++)
                            {
                                if (text.Length > 0)
                                    text = text + " ; ";
                                text = text + attributes[i] + " : " + last.GetAttr(attributes[i], 0);
                            }
                            this.Log("[LastResults] " + text + "\r\n", 5);
                        }
                        catch (MelmeTroException)
                        {
                        }
                    }
                }
                return lastResults;
            }
            return new RowList<HOT>();
        }

        /// <summary>
        /// Gets the last results
        /// </summary>
        public RowList<HOT> GetLastResultsRaw()
        {
            RowList<HOT> results = lastResults;
            return results;
        }

        /// <summary>
        /// Sets the last results
        /// </summary>
        /// <param name="query">last query</param>
        /// <param name="results">rows to keep as the last results</param>
        public void SetLastResults(string query, RowList<HOT> results)
        {
            // Query and rows are replaced together, keeping them in step for GetLastResults.
            lastQueryKey = query;
            lastResults = results;
        }


        public RowList<HOT> GetNextPage(DataReaderBase reader)
        {
            RowList<HOT> rows = new RowList<HOT>();
            // Runs the reader's saved page state, then stores the new nextPageState, or null after
            // the last page, back on the reader for the next call.
            if (reader.E == null)
                return rows;

            rows = ExecutePage(reader.E);
            reader.E = nextPageState;
            return rows;
        }


        public RowList<HOT> ExecutePage(TableContext page)
        {
            RowList<HOT> empty = new RowList<HOT>();
            if (page == null)
                return empty;

            // The page becomes the current state and its options the queryContext. Method 4
            // (GETDELETED) is used when the options' query has an l() part, otherwise GET.
            nextPageState = page;
            queryContext = nextPageState.Options;
            TextBuilder log = new TextBuilder();
            HOT lastRow = null;
            RowList<HOT> rows = null;
            try
            {	
                int method = 0;
                if (nextPageState.Options != null && nextPageState.Options.j() != null && nextPageState.Options.j().l() != null)
                {
                    method = 4; 
                }
                rows = this.ExecuteQuery(nextPageState.ConnectionString, nextPageState.Properties, method, ExecuteMode.next);
                // SavePageState decides whether another page follows; an empty page clears the
                // state.
                if (rows.M() > 0)
                {
                    lastRow = rows.s(rows.M() - 1);
                    SavePageState(lastRow, nextPageState.Properties, nextPageState.ConnectionString, nextPageState.Options);
                } 
                else
                {
                    ClearNextPage();
                }
            }
            catch (System.Exception e)
            {
                log.UC("Error: " + StringUtil.nq(e));
                this.Log(log.ToString(), 0);
                throw e;
            }
            // LogPage adds this page to rowsReturned.
            LogPage(0, rows.M());
            return rows;
        }

        internal DataReaderBase BuildResult(DatabaseInfo query, RowList<BoundParameter> parameters)
        {
            // metadataQuery is created in OpenSession, so this needs an opened session.
            DataReaderBase reader = metadataQuery.ExecuteMetadataQuery(query, parameters);
            return reader;
        }

        /// <summary>
        /// Prepares the design-time metadata cache.
        /// </summary>
        internal void EnsureDesignCache()
        {
            // Keeps a design-time cache.db in ParameterResolver.V(). The folder is created when
            // missing, and a file last accessed more than 30 minutes ago is deleted, after closing
            // designStore, so it gets rebuilt. Each call sets the access time to now, so regular
            // use keeps the file.
            string directory = ParameterResolver.V();
            DirectoryInfo directoryInfo = new DirectoryInfo(directory);

            if (!directoryInfo.Exists)
            {
                try
                {
                    directoryInfo.Create();
                }
                catch (System.Exception e)
                {
                    throw ErrorFactory2.u("CacheException", "The metadata used for additional design-time integration could not be loaded.", e.Message);
                }
            }
            string file = Path.Combine(directory, "cache.db");
            FileInfo fileInfo = new FileInfo(file);
            if (fileInfo.Exists)
            {
                if (DateTime.Now.Subtract(fileInfo.LastAccessTime).TotalMinutes > 30)
                {
                    if (designStore != null)
                    {
                        designStore.V();
                        designStore = null;
                    }
                    try
                    {
                        fileInfo.Delete();
                    }
                    catch (System.Exception e)
                    {
                        throw ErrorFactory2.u("CacheException", "The metadata used for additional design-time integration could not be loaded.", e.Message);
                    }
                }
            }
            if (designStore == null)
            {
                designStore = new ReaderOwner(cv.O.P(), "data source=file:" + file);
            }
            fileInfo = new FileInfo(file);
            if (fileInfo.Exists)
            {
                fileInfo.LastAccessTime = System.DateTime.Now;
            }
        }


        internal void RefreshDesignCache()
        {
            // Runs when designStore exists and its R() is false. It stores the column rows of
            // every table (flag false) and view (flag true), and the parameters of every
            // procedure-kind entry.
            if (designStore != null && !designStore.R())
            {
                designStore.b();
                RowList<string> names = new RowList<string>();
                RowList<HOT> tables = GetTables(null);
                foreach (HOT m in tables)
                {
                    names.Add(SchemaHelper.GetTableName(m));
                }
                foreach (string name in names)
                {
                    RowList<HOT> columns = GetTableColumns(name);
                    designStore.P(name, false, columns);
                }
                RowList<string> viewNames = new RowList<string>();
                RowList<HOT> views = GetViewRows(null);
                foreach (HOT m in views)
                {
                    viewNames.Add(SchemaHelper.GetTableName(m));
                }
                foreach (string name in viewNames)
                {
                    RowList<HOT> columns = GetTableColumns(name);
                    designStore.P(name, true, columns);
                }
                RowList<HOT> procedures = GetAllTables();
                foreach (HOT procedure in procedures)
                {
                    string name = procedure.GetAttr("TableName");
                    RowList<HOT> parameters = BuildProcedureParams(name);
                    designStore.y(name, parameters);
                }
            }
        }

        public bool IsReadOnlyMode()
        {
            bool readOnly = readOnlyMode;
            return readOnly;
        }


        public RowList<HOT> GetProcedures(string pattern)
        {
            // Starts from procedure-kind files and embedded schemas and merges in sys_sps.rsd rows
            // when that script exists, reading the cache database first under the sys_views cache
            // table name. Names come from TableName or ProcedureName and are filtered by pattern
            // through TextUtil.e.
            RowList<HOT> result = new RowList<HOT>();
            RowList<HOT> rows = GetAllSchemaRows(GP.Procedure);
            AttributeMap parameters = new AttributeMap();
            string script = "sys_sps.rsd";
            string cacheTable = "sys_views";
            if (StringUtil.k(StringUtil.P(GetBasePath(), script)) || GetSchemaDescriptor().A(script))
            {
                string path = StringUtil.P(GetBasePath(), script);
                RowList<HOT> fetched = null;
                ConnectionSettings store = null;
                try
                {
                    if (IsCacheMetadataEnabled())
                    {
                        store = OpenCacheStore(GetCacheProvider(), GetCacheConnection());
                        try
                        {
                            fetched = ReadRowsFromCache(store, cacheTable, pattern);
                        }
                        catch (System.Exception)
                        {
                            fetched = null;
                        }
                    }
                    if (fetched == null || fetched.M() < 1)
                    {
                        ICommandHandler handler = null;
                        if (OperationRegistry.ProviderTypes != null && OperationRegistry.ProviderTypes.ContainsKey(path))
                            handler = (ICommandHandler)SafeCast.u(OperationRegistry.ProviderTypes.N(path));
                        if (handler == null)
                        {
                            fetched = this.ExecuteQuery(path, parameters, 0, ExecuteMode.schema);
                        }
                        else
                        {
                            fetched = this.ExecuteHandler(handler, parameters, 0, ExecuteMode.schema);
                        }
                        if (IsCacheMetadataEnabled())
                        {
                            try
                            {
                                WriteRowsToCache(store, cacheTable, fetched);
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                    if (fetched != null)
                        rows.y(fetched);
                }
                finally
                {
                    ReleaseCacheStore(store);
                }
            }
            for (int i = 0; i < rows.M(); i++)
            {
                HOT row = rows.s(i);
                string name = row.GetAttr("TableName");
                if (name == null)
                {
                    name = row.GetAttr("ProcedureName");
                }
                if (IsUpperCaseIdentifiers() == true)
                {
                    if (name != null)
                    {
                        name = name.ToUpper();
                    }
                }
                if (StringUtil.eI(pattern) || TextUtil.e(pattern, name))
                {
                    HOT procedure = SchemaHelper.BuildProcedureRow(GetCatalogName(), GetSchemaName(), name);
                    result.Add(procedure);
                }
            }
            return result;
        }

        public RowList<HOT> BuildProcedureParams(string procedure)
        {
            // Keeps INPUT items without wildcard names. Each becomes a parameter row with
            // direction IN, a running ordinal, and xs:type (string when missing) as both DataType
            // and SystemDataType. For example input Region of procedure GetSales gives Id
            // '[GetSales][@Region]' and ParameterName '@Region'.
            RowList<HOT> result = new RowList<HOT>();
            RowList<HOT> listing = null;
            listing = GetProcedureListing(procedure);
            int ordinal = 0;

            for (int i = 0; i < listing.M(); i++)
            {
                HOT info = listing.s(i);
                string type = info.GetAttr("info:type");
                if (type == null)
                {
                    continue;
                }
                if (!TextUtil.e(type, "INPUT"))
                {
                    continue;
                }
                string name = info.GetAttr("info:name");
                if (name != null && name.Contains("*"))
                {
                    continue;
                }
                if (name == null)
                    name = info.GetAttr("ParameterName");
                string xsType = info.GetAttr("xs:type");
                if (name != null)
                {
                    if (IsUpperCaseIdentifiers())
                    {
                        name = name.ToUpper();
                        if (procedure != null)
                            procedure = procedure.ToUpper();
                    }
                    HOT parameter = TempRowFactory.CreateRow();
                    parameter.SetAttr("Id", "[" + procedure + "][@" + name + "]");
                    parameter.SetAttr("ProcedureName", procedure);
                    parameter.SetAttr("ParameterName", "@" + name);
                    parameter.SetAttr("DataType", (xsType == null || xsType.Equals("")) ? "string" : xsType);
                    parameter.SetAttr("SystemDataType", (xsType == null || xsType.Equals("")) ? "string" : xsType);
                    parameter.SetAttr("Description", info.GetAttr("info:description"));
                    parameter.SetAttr("Direction", "IN");
                    parameter.SetAttr("Ordinal", "" + (ordinal++));
                    parameter.SetAttr("Scale", "" + SchemaHelper.GetDefaultScale(parameter));
                    result.Add(parameter);
                }
            }
            return result;
        }

        public RowList<HOT> GetProcedureListing(string procedure)
        {
            // With sys_sps.rsd, the script runs with sp set to the procedure in next mode, and
            // rows.V(0, header) is called with a header item describing the listing.
            // ParameterName, Direction and SystemDataType are then copied into info:name,
            // info:type and xs:type, so BuildProcedureParams can read the output like script info.
            RowList<HOT> rows = null;
            string script = "sys_sps.rsd";
            if (StringUtil.k(StringUtil.P(GetBasePath(), script)) || GetSchemaDescriptor().A(script))
            {
                AttributeMap parameters = new AttributeMap();
                HOT header = engine.q();
                header.SetAttr("description", "Stored procedure listing from sys script.");
                string path = StringUtil.P(GetBasePath(), script);
                parameters.N("sp", procedure);
                ICommandHandler handler = null;
                if (OperationRegistry.ProviderTypes != null && OperationRegistry.ProviderTypes.ContainsKey(path))
                    handler = (ICommandHandler)SafeCast.u(OperationRegistry.ProviderTypes.N(path));
                if (handler == null)
                {
                    rows = this.ExecuteQuery(path, parameters, 0, ExecuteMode.next);
                }
                else
                {
                    rows = this.ExecuteHandler(handler, parameters, 0, ExecuteMode.next);
                }
                
                rows.V(0, header);
                foreach (HOT row in rows)
                {
                    row.SetAttr("info:name", row.GetAttr("ParameterName"));
                    row.SetAttr("info:type", row.GetAttr("Direction"));
                    row.SetAttr("xs:type", row.GetAttr("SystemDataType"));
                }
            } 
            else
            {
                // Without sys_sps, a name found among the procedure-kind entries, upper-cased, is
                // read as a .rsb schema; any other name is run directly as an info script.
                RowList<HOT> procedures = GetAllSchemaRows(GP.Procedure);
                RowList<string> names = new RowList<string>();
                for (int i = 0; i < procedures.M(); i++)
                {
                    HOT row = procedures.s(i);
                    string name = row.GetAttr("ParameterName");
                    if (name == null)
                    {
                        name = row.GetAttr("TableName");
                    }
                    names.Add(name.ToUpper());
                }
                if (names.Contains(procedure.ToUpper()))
                {
                    rows = GetTableRows(procedure, false);
                }
                else
                {
                    rows = this.GetInfoRows(procedure);
                }
            }
            return rows;
        }

        public bool ShouldParseSql()
        {
            bool parse = ParseBool(GetProperty(""));
            if (!parse)
                parse = !OperationRegistry.ConnectionSettings.N("ParseSql", true);
            return parse;
        }

        public bool ShouldNormalizeQuery()
        {
            // False unless NormalizeQuery is set and ParseBool accepts it as true.
            string value = GetProperty("NormalizeQuery");
            if (value == null || value.Length <= 0)
                return false;
            return ParseBool(value);
        }

        public CultureInfo GetCulture()
            {
                // An empty name or 'invariant' in any case gives the invariant culture. Any other
                // name goes to CultureInfo.GetCultureInfo, which throws for unknown names.
                String ClientCulture = GetProperty("culture");

                CultureInfo ClientCultureInfo = CultureInfo.InvariantCulture;

                if (!string.IsNullOrEmpty(ClientCulture) && !ClientCulture.ToLowerInvariant().Equals("invariant"))
                    ClientCultureInfo = CultureInfo.GetCultureInfo(ClientCulture);

                return ClientCultureInfo;
            }

        public bool IsAutoCache()
        {
            // A missing or unparseable AutoCache counts as false.
            bool autoCache = ParseBool(GetProperty("AutoCache"));
            return autoCache;
        }

        public bool IsEnhancedSql()
        {
            try
            {
                // False when SupportEnhancedSql is missing, unparseable, or any exception occurs.
                return GetBoolProperty("supportenhancedsql", false);
            }
            catch (System.Exception)
            {
            }
            return false;
        }

        public string GetPreloadLocation()
        {
            string location = GetProperty("preloaddatalocation");
            return location;
        }

        public bool IsOpen()
        {
            bool isOpen = opened;
            return isOpen;
        }

        /// <summary>
        /// Writes a message to the connection log
        /// </summary>
        public void Log(string message, int level)
        {
            // With a logId, every message goes to the file logger along with its level. The
            // listener only gets messages whose level is at most GetVerbosity(), and level -1
            // always passes. Exceptions are swallowed so logging never breaks a caller.
            try
            {
                if (logId != null)
                {
                    FileLogger.e(logId).R(level, "[Connection: {0}]\t{1}", new String[] { GetUserConnectionKey(), message });
                }
                if (logListener != null)
                {
                    if (level != -1 && level > GetVerbosity())
                        return;
                    logListener.V(message, level);
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void InitializeLogging()
        {
            try
            {
                string logFile = ResolveLogFile();

                int verbosity = GetVerbosity();
                if (StringUtil.eI(logFile) && (logEventSink != null))
                    logFile = "sinkevent://" + instanceId;

                if (logFile != null && logFile.Length > 0)
                {
                    if (logEventSink != null)
                    {
                        SetProperty("logfile", logFile);
                        int sinkVerbosity = StringUtil.G(GetProperty("Verbosity"), 3);
                        if (sinkVerbosity < 3)
                            sinkVerbosity = 3;
                        SetProperty("verbosity", StringUtil.ej(sinkVerbosity));
                        verbosity = sinkVerbosity;
                    }

                    FileLogger logger = FileLogger.k(logFile, verbosity, GetMaxLogFileSize());
                    if (logEventSink != null)
                        logger.W(logEventSink);

                    logId = logger.h();
                }
            }
            catch (System.Exception)
            {
            }
        }

        private string ResolveLogFile()
        {
            // Relative log paths are placed under the location through GetWorkingDirectory; rooted
            // paths are kept.
            string logFile = GetLogFile();
            if (logFile != null && logFile.Length > 0)
            {
                string directory = GetWorkingDirectory();
                if (!Path.IsPathRooted(logFile))
                {
                    logFile = StringUtil.P(directory, logFile);
                }
            }
            return logFile;
        }

        internal ReaderOwner CreateSqliteStore()
        {
            // Uses whatever CacheProvider, CacheConnection and CacheDbType are configured, plus
            // GetCacheOptions, and links the store back to this connection through bex.
            ReaderOwner store = new ReaderOwner(GetCacheProvider(), GetCacheConnection(), GetCacheDbType(), GetCacheOptions());
            store.bex = this;
            ReaderOwner result = store;
            return result;
        }

        internal void ConnectSysConnect()
        {
            // Connect mode copies every property into the script's parameters through ExecuteCore;
            // without sys_connect nothing runs.
            string script = "sys_connect.rsd";
            if (StringUtil.k(StringUtil.P(GetBasePath(), script)) || GetSchemaDescriptor().A(script))
            {
                string path = StringUtil.P(GetBasePath(), script);
                ICommandHandler handler = null;
                if (OperationRegistry.ProviderTypes != null && OperationRegistry.ProviderTypes.ContainsKey(path))
                {
                    handler = (ICommandHandler)SafeCast.u(OperationRegistry.ProviderTypes.N(path));
                }

                if (handler == null)
                {
                    this.ExecuteQuery(path, null, 0, ExecuteMode.connect);
                }
                else
                {
                    this.ExecuteHandler(handler, null, 0, ExecuteMode.connect);
                }
            }
        }

        private static TypeResolverBase GetTypeResolver()
        {
            TypeResolverBase resolver = TypeResolver.Instance();
            return resolver;
        }

        private RowList<HOT> RunSysScript(string script, AttributeMap parameters)
        {
            // Runs in schema mode. Returns null when the script is absent, unlike an empty list
            // from a script that produced no rows.
            if (StringUtil.k(StringUtil.P(GetBasePath(), script)) || GetSchemaDescriptor().A(script))
            {
                string path = StringUtil.P(GetBasePath(), script);
                ICommandHandler handler = null;
                if (OperationRegistry.ProviderTypes != null && OperationRegistry.ProviderTypes.ContainsKey(path))
                {
                    handler = (ICommandHandler)SafeCast.u(OperationRegistry.ProviderTypes.N(path));
                }

                RowList<HOT> rows;
                if (handler == null)
                {
                    rows = this.ExecuteQuery(path, parameters, 0, ExecuteMode.schema);
                }
                else
                {
                    rows = this.ExecuteHandler(handler, parameters, 0, ExecuteMode.schema);
                }
                return rows;
            }
            return null;
        }

        /// <summary>
        /// rowsReturned accumulates across pages. A level 2 page line is written when a next page
        /// exists or earlier pages were counted; the level 1 summary comes once no page follows.
        /// For pages of 100 and 40 rows, both get page lines and the summary reports 140 results.
        /// </summary>
        public void LogPage(int mode, int pageRows)
        {
            TextBuilder log = new TextBuilder();
            DatabaseInfo query = queryContext.j();
            rowsReturned += pageRows;
            if (nextPageState != null || pageRows < rowsReturned)
            {
                log.UC("Page successful: " + pageRows + " results (" + (Clock.W() - executionStart) + " ms) ");
                if (nextPageState != null)
                    log.UC("NextPage: [" + nextPageState.ProviderName + "]. ");
                this.Log(log.ToString(), 2);
                log.R(0);
            }

            if (nextPageState == null)
            {
                log.UC("Executed query: [" + query.h() + "].");
                if (mode == 2)
                {
                    log.UC(" Mode: [Schema Only].");
                }
                log.UC(" Success: ");
                if (query.f() != null)
                    log.UC(rowsReturned + " results ");
                log.UC("(").UC(Clock.W() - startTime).UC(" ms)");
                this.Log(log.ToString(), 1);
            }
        }
    }
}
