/*
 * Holds the settings of one connection and uses them to find schema scripts, run them through a
 * session, and turn the rows those scripts emit into table, view, column, parameter and procedure
 * descriptions. InitializeConnection must run before any query; ExecuteRequest calls it itself
 * when no session exists yet. It loads setting groups, logging, runtime settings, the session and
 * the cache database, then fills in catalog and schema defaults and reads the cache durations.
 * Schema lookups first check in-memory caches that all instances share per cache key under one
 * static lock. They then try local script files, scripts embedded in the provider, the sys_
 * scripts and, when metadata caching is on, a cache database. Paging state lives in currentPage,
 * and change sets can be written as SQL to a replication log file that is renamed on commit.
 */
namespace App.Channels {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    /// <summary>
    /// Each instance keeps its own settings and session. The static fields at the end of the class
    /// are shared by every instance: the lock object, the per-table lock objects, the connection
    /// counter and the memory caches keyed by cache key.
    /// </summary>
    internal class CacheConnection : ConnectionBase, IConnectionContext {
        internal BS Database = null;
        internal BS ServerDatabase = null;
        internal BS MetadataDatabase = null;
        internal BS TempDatabase = null;
        internal hw Processor = null;
        private TextWriter replicationWriter = null;
        internal Yh QueryCache = null;
        /// <summary>
        /// File name appended to a folder when the cache or default database path is built from a
        /// directory.
        /// </summary>
        private string cacheFileName = "cache.db";
        internal hR currentPage = null;
        private hA contextFactory = null;
        internal mYf Session = null;
        private bool isOpen = false;
        private bool cacheLoaded = false;
        /// <summary>
        /// Set only when GetCacheConnectionString had to derive a default cache path because no
        /// cache location was configured.
        /// </summary>
        private bool usesDefaultCacheLocation = false;
        private XmlElementNode lastInfo = null;
        /// <summary>
        /// Starts empty and is first built in InitializeConnection from the sorted cache-key
        /// properties. SetSettingValue rebuilds it after later changes, so it also names the shared
        /// memory cache used for schema results.
        /// </summary>
        private string cacheKey = "";
        private kR activeContext = null;
        /// <summary>
        /// Keys are stored lowercased with all whitespace removed. Every reader lowercases the name
        /// it asks for, so lookups ignore case but not spaces.
        /// </summary>
        private LookupTable<string, string> settings = new LookupTable<string, string>();
        private ItemList<XmlElementNode> lastResults = null;
        /// <summary>
        /// Per-instance schema cache. It is read and written only when schemaCacheDuration is 0,
        /// and its entries are always judged against a fixed 7200.
        /// </summary>
        internal YR memoryCache = new YR();
        public string lastQuery = null;
        public YY currentCommand = null;
        public YN requestFilter = null;
        public Yk requestHandler = null;
        /// <summary>
        /// -1 means no row limit. When a limit is set, ExecuteRequest sets hasNextPage for query
        /// requests that return more rows than the limit.
        /// </summary>
        public int rowLimit = -1;
        public bool hasNextPage = false;
        /// <summary>
        /// Start of the whole operation. LogPageProgress uses it for the final summary, while
        /// requestStartTime is reset on every request for the per-page timings.
        /// </summary>
        public long operationStartTime = 0;
        public long requestStartTime = 0;
        public long totalRowCount = 0;
        public int defaultFetchMode = 2;
        private string replicationLogName = "";
        /// <summary>
        /// Stays null until MapIgnoredType first needs it, and is then filled once from the
        /// ignoretypes setting.
        /// </summary>
        private ItemList<string> ignoredTypes = null;
        /// <summary>
        /// -1 means the maxprecision setting has not been read yet. After the first read, 0 means
        /// no limit is configured.
        /// </summary>
        private int maxPrecision = -1;
        private string userConnectionId = null;
        private string edition = null;
        /// <summary>
        /// Filled by LoadOutputParameters. Keys are uppercased so GetProcedureParameter finds names
        /// in any case.
        /// </summary>
        private LookupTable<string, eq> parameterBindings = new LookupTable<string, eq>();
        private LookupTable<string, vf> outputValues = new LookupTable<string, vf>();
        /// <summary>
        /// Created on first use by GetProvider and cleared by ReleaseResources. A schema change
        /// after the first call does not change it until then.
        /// </summary>
        private Nv provider = null;
        internal ex functionRegistry = null;
        internal YB emptyValueMode = YB.l;
        internal YB nullValueMode = YB.V;
        internal string connectionKey = Ye.k();
        internal hq oauthManager = null;
        private string logName = null;
        private bool hasQueryOption = false;
        /// <summary>
        /// Stays -1 unless the querycache setting is given. A positive value makes
        /// InitializeConnection attach a query cache named by cacheKey.
        /// </summary>
        internal int queryCacheDuration = -1;
        /// <summary>
        /// Defaults to 3600 and can be overridden by schemacacheduration. 0 switches schema reads
        /// to the per-instance memoryCache, while any other value is handed to the shared cache for
        /// the cache key.
        /// </summary>
        internal int schemaCacheDuration = 3600;
        internal bool autoCacheEnabled = false;
        private YZ logListener = null;
        private mUB logSink = null;
        /// <summary>
        /// Falls back to 15 when the timeout setting is missing or cannot be converted, because
        /// every exception from the conversion is swallowed.
        /// </summary>
        public int GetTimeout() {
            int timeout = 15;
            try {
                timeout = mjD.q(this.GetSetting("timeout"));
            } catch (Exception) {
            }
            return timeout;
        }
        /// <summary>
        /// Cached after the first non-null read. While the setting is absent, the field stays null
        /// and the lookup repeats on every call.
        /// </summary>
        private string GetUserConnectionId() {
            if (userConnectionId == null) {
                userConnectionId = this.GetSetting("_userconnection");
            }
            return userConnectionId;
        }
        public bool IsUpperCaseIdentifiers() {
            return GetBooleanSetting("UpperCaseIdentifiers", false);
        }
        /// <summary>
        /// Decides which settings feed the cache key. When the provider lists CacheKeyProperties, a
        /// name counts if its lowercase form occurs anywhere in that list string, so this is a
        /// substring test and not a match on whole items. Without such a list, every property
        /// counts except schemacacheduration and other.
        /// </summary>
        private bool IsCacheKeyProperty(string name) {
            string keyProperties = CommandRegistry.Configuration.c("CacheKeyProperties");
            if (!XmlUtil.te(keyProperties)) {
                return keyProperties.IndexOf(name.ToLower()) != -1;
            }
            return !(name.ToLower().Equals("schemacacheduration") || name.ToLower().Equals("other"));
        }
        /// <summary>
        /// Returns null unless both scale and size are present and the type is decimal, double or
        /// float. A scale larger than the size is clamped to one less than the size; for example,
        /// size "8" with scale "10" gives "7". Non-numeric values raise InvalidConnectionProperty.
        /// </summary>
        private string NormalizeScale(string size, string scale, string dataType) {
            if (scale == null || scale.Equals("") || size == null || size.Equals("")) {
                return null;
            }
            dataType = dataType.ToLower();
            if (!dataType.Equals("decimal") && !dataType.Equals("double") && !dataType.Equals("float")) {
                return null;
            }
            try {
                int scaleValue = mjD.q(scale);
                int sizeValue = mjD.q(size);
                if (scaleValue > sizeValue) {
                    return (sizeValue - 1).ToString();
                }
                return scale;
            } catch (Exception) {
                throw eO.D("InvalidConnectionProperty", "Invalid schema configuration: The scale and size (precision) must be numeric.", new object[0]);
            }
        }
        /// <summary>
        /// For string types, a missing or non-positive size becomes the default column size; for
        /// example, "" or "0" with type "string" gives "2000" unless defaultcolumnsize is set. A
        /// size that int.Parse rejects is kept unchanged, because the exception is swallowed before
        /// the substitution.
        /// </summary>
        private string NormalizeColumnSize(string size, string dataType) {
            string result = size;
            try {
                int sizeValue = 0;
                if (size != null && size.Length > 0) {
                    sizeValue = int.Parse(result);
                }
                if (sizeValue <= 0 && TextSlice.a(dataType, "string")) {
                    result = GetDefaultColumnSize().ToString();
                }
            } catch (Exception) {
            }
            // maxprecision is read only once per instance. It is set to 0 before parsing so that
            // an absent setting is remembered as having no limit.
            if (maxPrecision == -1) {
                string configured = this.GetSetting("maxprecision");
                maxPrecision = 0;
                if (configured != null && !configured.Equals("")) {
                    try {
                        maxPrecision = mjD.q(configured);
                    } catch (Exception) {
                        throw eO.D("InvalidConnectionProperty", "Incorrect value for the connection property Max Precision. It requires an integer. The following value was provided: {0}.", new object[] { configured });
                    }
                }
            }
            // A positive maximum precision replaces the size of every decimal, double and float
            // column. For example, maxprecision 10 turns size "18" into "10", and NormalizeScale
            // then clamps a scale of 12 to "9".
            if (maxPrecision > 0) {
                dataType = dataType.ToLower();
                if (dataType.Equals("decimal") || dataType.Equals("double") || dataType.Equals("float")) {
                    result = maxPrecision.ToString();
                }
            }
            return result;
        }
        /// <summary>
        /// Types named in the comma-separated ignoretypes setting are reported as "string". For
        /// example, with "date,time", a column of type "DATE" comes back as "string", since both
        /// sides are compared in lowercase.
        /// </summary>
        private string MapIgnoredType(string dataType) {
            if (ignoredTypes == null) {
                ignoredTypes = new ItemList<string>();
                string configured = this.GetSetting("ignoretypes");
                if (configured != null && !configured.Equals("")) {
                    configured = configured.ToLower();
                    try {
                        string[] types = XmlUtil.Fx(configured, ',');
                        for (int i = 0; i < types.Length; i++) {
                            ignoredTypes.Add(types[i]);
                        }
                    } catch (Exception) {
                        throw eO.D("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", new object[] { configured });
                    }
                }
            }
            // When the list is empty, the type passes through unchanged without checking its
            // membership.
            if (ignoredTypes.h() > 0 && ignoredTypes.Contains(dataType.ToLower())) {
                return "string";
            }
            return dataType;
        }
        /// <summary>
        /// Keys are lowercased, so cache keys that differ only in case share one cache. The cache
        /// is created on first request under syncRoot, so concurrent callers with the same key
        /// always get the same instance.
        /// </summary>
        private static YR GetMemoryCache(string key) {
            string normalizedKey = key.ToLower();
            lock (syncRoot) {
                YR cache = memoryCachesByKey.h(normalizedKey);
                if (cache == null) {
                    cache = new YR();
                    memoryCachesByKey.u(normalizedKey, cache);
                }
                return cache;
            }
        }
        /// <summary>
        /// The whole pass runs under syncRoot. Each shared cache receives the duration only when it
        /// is positive, while the per-instance cache always receives 7200.
        /// </summary>
        private void ExpireCaches(int duration) {
            lock (syncRoot) {
                if (duration > 0) {
                    foreach (string key in memoryCachesByKey.j()) {
                        memoryCachesByKey.h(key).M(duration);
                    }
                }
                this.memoryCache.M(7200);
            }
        }
        /// <summary>
        /// The read path mirrors CacheColumns. A duration of 0 reads the instance cache with 7200;
        /// any other duration reads the shared cache for the key. Table names are uppercased, so
        /// lookups ignore case.
        /// </summary>
        private ItemList<XmlElementNode> GetCachedColumns(string key, string table, int duration) {
            ItemList<XmlElementNode> columns;
            if (duration != 0) {
                columns = GetMemoryCache(key).I(table.ToUpper(), duration);
            }
            else {
                columns = this.memoryCache.I(table.ToUpper(), 7200);
            }
            if (columns != null) {
                // A hit is passed through hS.ek before it is returned and logged at level 5.
                columns = hS.ek(columns);
                Log("Retrieved " + columns.h() + " cached columns of the table " + table + ".", 5);
            }
            return columns;
        }
        /// <summary>
        /// Only Table and View kinds are looked up, each in its own part of the cache. Any other
        /// kind, a null name or an empty name gives null, which makes the caller query the scripts.
        /// </summary>
        private XmlElementNode GetCachedSchemaObject(string key, string name, YS kind, int duration) {
            if (name == null || name.Length <= 0) {
                return null;
            }
            XmlElementNode item = null;
            if (kind == YS.Table) {
                if (duration != 0) {
                    item = GetMemoryCache(key).R(name.ToUpper(), duration);
                }
                else {
                    item = this.memoryCache.R(name.ToUpper(), 7200);
                }
            }
            else if (kind == YS.View) {
                if (duration != 0) {
                    item = GetMemoryCache(key).j(name.ToUpper(), duration);
                }
                else {
                    item = this.memoryCache.j(name.ToUpper(), 7200);
                }
            }
            if (item != null) {
                // A hit is rebuilt into a new mOU node from the stored one before it goes back to
                // the caller.
                item = new mOU(mAN.c(((mOU)item).G(), false));
            }
            return item;
        }
        /// <summary>
        /// Null or empty column lists and missing table names are ignored, so a failed lookup is
        /// never cached. The shared cache is always written; the instance cache is written too when
        /// the duration is 0, which is where GetCachedColumns reads in that case.
        /// </summary>
        private void CacheColumns(string key, string table, ItemList<XmlElementNode> columns, int duration) {
            if (columns == null || columns.h() == 0 || table == null || table.Length == 0) {
                return;
            }
            GetMemoryCache(key).q(table.ToUpper(), columns);
            if (duration == 0) {
                this.memoryCache.q(table.ToUpper(), columns);
            }
            Log("Caching " + columns.h() + " columns of the table " + table + ".", 5);
        }
        /// <summary>
        /// Tables and views go to separate stores, matching GetCachedSchemaObject. Items of any
        /// other kind are not cached at all.
        /// </summary>
        private void CacheSchemaObject(string key, string name, XmlElementNode item, YS kind, int duration) {
            if (item == null || name.Length == 0) {
                return;
            }
            YR cache = GetMemoryCache(key);
            if (kind == YS.Table) {
                cache.k(name.ToUpper(), item);
                if (duration == 0) {
                    this.memoryCache.k(name.ToUpper(), item);
                }
            }
            else if (kind == YS.View) {
                cache.D(name.ToUpper(), item);
                if (duration == 0) {
                    this.memoryCache.D(name.ToUpper(), item);
                }
            }
        }
        /// <summary>
        /// jA.n is chosen only when both the open and the close identifier quote configured by the
        /// provider compare equal to a backtick. Every other setup gets jA.J.
        /// </summary>
        public jA GetIdentifierQuoteStyle() {
            string openQuote = CommandRegistry.Configuration.c("IdentifierOpenQuote");
            string closeQuote = CommandRegistry.Configuration.c("IdentifierCloseQuote");
            if (XmlUtil.Fp("`", openQuote) && XmlUtil.Fp("`", closeQuote)) {
                return jA.n;
            }
            return jA.J;
        }
        /// <summary>
        /// Never returns null; an unset location becomes "" after any home-path handling.
        /// </summary>
        public string GetLocation() {
            string location = this.ResolveHomePath(this.GetSetting("location"));
            return location == null ? "" : location;
        }
        /// <summary>
        /// When the schema name matches the built-in default schema name, the same literal that
        /// GetProvider and EnsureSchema fall back to, the location itself is used. Any other schema
        /// is combined with the location as a subpath.
        /// </summary>
        public string GetSchemaLocation() {
            string schema = GetSchemaName();
            if (TextSlice.a(schema, "EvdezaCRM")) {
                return this.GetLocation();
            }
            return XmlUtil.x(this.GetLocation(), schema);
        }
        public string GetLogFile() {
            string logFile = this.ResolveHomePath(this.GetSetting("logfile"));
            return logFile == null ? "" : logFile;
        }
        /// <summary>
        /// Stays false unless normalizeschema is given, in which case its value is read with a
        /// default of false.
        /// </summary>
        public bool IsNormalizeSchema() {
            bool normalize = false;
            if (!XmlUtil.te(this.GetSetting("normalizeschema"))) {
                normalize = XmlUtil.z(this.GetSetting("normalizeschema"), false);
            }
            return normalize;
        }
        public string GetPseudoColumns() {
            return this.GetSetting("PseudoColumns");
        }
        private string ExpandHomePath(string path) {
            return null;
        }
        /// <summary>
        /// Only paths starting with '~' go through home expansion, and the path is kept when the
        /// expansion gives null. Null and empty paths come back unchanged.
        /// </summary>
        private string ResolveHomePath(string path) {
            if (path == null || path.Length <= 0) {
                return path;
            }
            if (path[0] == '~') {
                string expanded = ExpandHomePath(path);
                if (expanded != null) {
                    path = expanded;
                }
            }
            return path;
        }
        internal string GetWorkingDirectory() {
            string location = this.GetLocation();
            if (location != null) {
                return location;
            }
            return Directory.GetCurrentDirectory();
        }
        /// <summary>
        /// Tries, in order: returning the path untouched after two XmlUtil checks, home expansion,
        /// then a candidate under the current directory. That candidate is accepted by XmlUtil.a
        /// only when mustExist is true, or by XmlUtil.tt otherwise. Last comes the path under the
        /// executing assembly's folder. Any exception gives null.
        /// </summary>
        internal string ResolveFilePath(string path, bool mustExist) {
            try {
                if (XmlUtil.te(path)) {
                    return path;
                }
                if (XmlUtil.tw(path)) {
                    return path;
                }
                string expanded = ExpandHomePath(path);
                if (expanded != null) {
                    return expanded;
                }
                string candidate = XmlUtil.x(Directory.GetCurrentDirectory(), path);
                if (mustExist && XmlUtil.a(candidate)) {
                    return candidate;
                }
                if (XmlUtil.tt(candidate)) {
                    return candidate;
                }
                return Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), path);
            } catch (Exception) {
                return null;
            }
        }
        /// <summary>
        /// Individual settings are applied first, then every name in the cacheoptions list switches
        /// its flag on. A list entry therefore wins over an explicit false; for example,
        /// storesuppercaseidentifiers=false with cacheoptions "AutoCommit,
        /// StoresUppercaseIdentifiers" ends with the flag on. Unknown names are ignored, bad
        /// integers become 0 and bad booleans become false.
        /// </summary>
        private vD BuildCacheOptions() {
            vD options = new vD();
            string value = GetStoreUpperCase();
            if (value != null && value.Length > 0) {
                options.O(ParseBoolean(value));
            }
            value = GetStoreLowerCase();
            if (value != null && value.Length > 0) {
                options.S(ParseBoolean(value));
            }
            value = GetCacheTransactionSize();
            if (value != null && value.Length > 0) {
                options.OQ(ParseInt(value, 0));
            }
            value = GetCacheCommandTimeout();
            if (value != null && value.Length > 0) {
                options.Oe(ParseInt(value, 0));
            }
            // EnforcePrimaryKeys falls back to the provider configuration only when the connection
            // setting is absent.
            value = GetEnforcePrimaryKeys();
            if (value != null && value.Length > 0) {
                options.z(ParseBoolean(value));
            }
            else {
                value = CommandRegistry.Configuration.c("EnforcePrimaryKeys");
                if (value != null && value.Length > 0) {
                    options.z(ParseBoolean(value));
                }
            }
            string cacheOptions = settings.h("cacheoptions");
            if (cacheOptions != null && cacheOptions.Length > 0) {
                // Whitespace is removed before the split, so "AutoCommit, TEMP" and
                // "AutoCommit,TEMP" give the same option names.
                cacheOptions = XmlUtil.V(cacheOptions, "\\s+", "");
                string[] names = TextSlice.u(cacheOptions, ",");
                for (int i = 0; i < names.Length; i++) {
                    string option = names[i];
                    if (TextSlice.a(option, "AutoCommit")) {
                        options.M(true);
                    }
                    else if (TextSlice.a(option, "AutoTruncateStrings")) {
                        options.b(true);
                    }
                    else if (TextSlice.a(option, "AlterSchema")) {
                        options.R(true);
                    }
                    else if (TextSlice.a(option, "WithTruncate")) {
                        options.D(true);
                    }
                    else if (TextSlice.a(option, "DropExisting")) {
                        options.G(true);
                    }
                    else if (TextSlice.a(option, "EnforcePrimaryKeys")) {
                        options.z(true);
                    }
                    else if (TextSlice.a(option, "ReplaceInvalidDatesWithNull")) {
                        options.k(true);
                    }
                    else if (TextSlice.a(option, "StoresUppercaseIdentifiers")) {
                        options.O(true);
                    }
                    else if (TextSlice.a(option, "StoresLowercaseIdentifiers")) {
                        options.S(true);
                    }
                    else if (TextSlice.a(option, "ContinueOnError")) {
                        options.OV(true);
                    }
                    else if (TextSlice.a(option, "TEMP") || TextSlice.a(option, "TEMPORARY")) {
                        options.OO(true);
                    }
                }
            }
            return options;
        }
        /// <summary>
        /// Public entry point that delegates unchanged to SetSettingValue.
        /// </summary>
        public void SetConnectionProperty(string name, string value) {
            this.SetSettingValue(name, value);
        }
        /// <summary>
        /// Normalizes the key by lowercasing it and removing whitespace, so "Cache Location" is
        /// stored as "cachelocation". A null value stores nothing and leaves any earlier value in
        /// place. When the key equals the provider's CatalogProperty or SchemaProperty, the value
        /// is also stored as "catalog" or "schema". The uid and pwd mirrors test the name exactly
        /// as passed, so only lowercase "uid" and "pwd" are copied to "user" and "password".
        /// </summary>
        public void SetSettingValue(string name, string value) {
            string key = name.ToLower();
            key = XmlUtil.V(key, "\\s+", "");
            if (settings == null) {
                settings = new LookupTable<string, string>();
            }
            if (value != null) {
                string catalogProperty = CommandRegistry.Configuration.c("CatalogProperty");
                string schemaProperty = CommandRegistry.Configuration.c("SchemaProperty");
                if (!XmlUtil.te(catalogProperty) && XmlUtil.Fp(key, catalogProperty)) {
                    settings.u("catalog", value);
                }
                else if (!XmlUtil.te(schemaProperty) && XmlUtil.Fp(key, schemaProperty)) {
                    settings.u("schema", value);
                }
                settings.u(key, value);
                if (name.Equals("uid")) {
                    settings.u("user", value);
                }
                if (name.Equals("pwd")) {
                    settings.u("password", value);
                }
            }
            // Once a cache key exists, every later change rebuilds it. Properties set after
            // InitializeConnection therefore move the connection to another shared memory cache.
            if (!XmlUtil.te(cacheKey)) {
                cacheKey = BuildConnectionString(true);
            }
        }
        /// <summary>
        /// Lowercases the name but does not remove whitespace, so callers must pass names without
        /// spaces to match the stored keys.
        /// </summary>
        public string GetSetting(string name) {
            return settings.h(name.ToLower());
        }
        /// <summary>
        /// The three grouped settings are expanded in the fixed order other, applicationsettings,
        /// profilesettings. A property that appears in more than one group ends with the value from
        /// the last group.
        /// </summary>
        public void LoadSettingGroups() {
            if (settings.ContainsKey("other")) {
                this.LoadSettingsString(settings.h("other"));
            }
            if (settings.ContainsKey("applicationsettings")) {
                this.LoadSettingsString(settings.h("applicationsettings"));
            }
            if (settings.ContainsKey("profilesettings")) {
                this.LoadSettingsString(settings.h("profilesettings"));
            }
        }
        /// <summary>
        /// Every pair goes through SetSettingValue, so keys are normalized and the catalog, schema,
        /// uid and pwd aliases apply just as for individually set properties.
        /// </summary>
        public void LoadSettingsString(string value) {
            ValueMap parsed = Yg.W(value);
            MapCursor cursor = parsed.R();
            while (cursor.vU()) {
                string key = (string) cursor.vr();
                this.SetSettingValue(key, (string) parsed.O(key));
            }
        }
        /// <summary>
        /// Reads the file named by runtimesettings and fails with ConnectionException if it does
        /// not exist. The two scans skip leading and trailing whitespace. Each line then becomes
        /// one property, because line breaks turn into ';'; for example, "a=1\r\nb=2\n" is parsed
        /// as "a=1;b=2".
        /// </summary>
        public void LoadRuntimeSettings() {
            string path = settings.h("runtimesettings");
            if (path != null && path.Length > 0) {
                mff file = new mff(path);
                if (!file.R()) {
                    throw eO.D("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[] { path });
                }
                string content = XmlUtil.D(path);
                int start;
                for (start = 0; start < content.Length; start++) {
                    if (!Char.IsWhiteSpace(content[start])) {
                        break;
                    }
                }
                int end;
                for (end = content.Length - 1; end > start; end--) {
                    if (!Char.IsWhiteSpace(content[end])) {
                        break;
                    }
                }
                content = TextSlice.t(content, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
                ValueMap parsed = Yg.W(content);
                MapCursor cursor = parsed.R();
                while (cursor.vU()) {
                    string key = (string) cursor.vr();
                    this.SetConnectionProperty(key, (string) parsed.O(key));
                }
            }
        }
        /// <summary>
        /// Runs only when the provider declares HasDynamicProperty. Each input declared by the
        /// sys_connect script gets its default value, or "" when it has none, but only if the user
        /// has not already set that property, so explicit values are never overwritten.
        /// </summary>
        public void LoadDynamicProperties() {
            if (CommandRegistry.Configuration.p("HasDynamicProperty")) {
                ItemList<XmlElementNode> inputs = GetInputProperties();
                using (ListCursor<XmlElementNode> cursor = inputs.q()) {
                    while (cursor.MoveNext()) {
                        XmlElementNode input = cursor.Current;
                        string name = input.TB("info:name");
                        if (name != null) {
                            name = XmlUtil.V(name.ToLower(), "\\s+", "");
                            if (!settings.ContainsKey(name)) {
                                string defaultValue = input.TB("info:default");
                                settings.u(name, defaultValue == null ? "" : defaultValue);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns an empty list when neither the schema location nor the provider has
        /// sys_connect.rsd. Otherwise it runs that script in info mode and keeps the items whose
        /// info:type matches "input".
        /// </summary>
        public ItemList<XmlElementNode> GetInputProperties() {
            ItemList<XmlElementNode> inputs = new ItemList<XmlElementNode>();
            string scriptName = "sys_connect.rsd";
            if (XmlUtil.a(XmlUtil.x(GetSchemaLocation(), scriptName)) || GetProvider().R(scriptName)) {
                ItemList<XmlElementNode> items = this.GetTablesForSchema("sys_connect", true);
                using (ListCursor<XmlElementNode> cursor = items.q()) {
                    while (cursor.MoveNext()) {
                        XmlElementNode item = cursor.Current;
                        string type = item.TB("info:type");
                        if (type != null && TextSlice.a(type, "input")) {
                            inputs.Add(item);
                        }
                    }
                }
            }
            return inputs;
        }
        /// <summary>
        /// Without a cacheprovider setting, the SQLite connection class named here is used.
        /// </summary>
        public string GetCacheProvider() {
            string cacheProvider = this.GetSetting("cacheprovider");
            if (cacheProvider != null && cacheProvider.Length > 0) {
                return cacheProvider;
            }
            return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
        }
        /// <summary>
        /// An explicit cacheconnection is returned as is. Only for the SQLite provider is a missing
        /// one built from cachelocation or from the default cache path, which is then stored back
        /// as cachelocation for later calls. An existing directory gets the cache file name
        /// appended, and the result is prefixed; for example, directory C:\data gives "data
        /// source=file:C:\data\cache.db".
        /// </summary>
        public string GetCacheConnectionString() {
            string connection = this.GetSetting("cacheconnection");
            if (XmlUtil.te(connection) && GetCacheProvider().ToLower().Equals("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToLower())) {
                connection = GetCacheLocation();
                if (XmlUtil.te(connection)) {
                    usesDefaultCacheLocation = true;
                    connection = GetCacheFilePath();
                    this.SetSettingValue("cachelocation", connection);
                }
                if (Directory.Exists(connection)) {
                    connection = connection + "\\" + cacheFileName;
                }
                connection = "data source=file:" + connection;
            }
            return connection;
        }
        /// <summary>
        /// When a location is configured, the folder derived from it must exist; otherwise
        /// ConnectionException is raised with the location in the message.
        /// </summary>
        private void ValidateLocation() {
            string location = this.GetLocation();
            if (!XmlUtil.te(location)) {
                string directory = XmlUtil.tG(location);
                if (!XmlUtil.a(directory)) {
                    throw eO.D("ConnectionException", "The file or the folder provided in the connection string does not exist. Location: {0}", new object[] { location });
                }
            }
        }
        /// <summary>
        /// Tries the folder of the configured location and then the resolved location, each joined
        /// with the cache file name. Without a location, it uses "&lt;assembly name&gt;.db" beside
        /// the resolved path if that file can be opened for reading and writing. Failing that, it
        /// uses a folder under the user's application data, created on demand, and "" if even that
        /// fails.
        /// </summary>
        internal string GetCacheFilePath() {
            ValidateLocation();
            string path = "";
            string directory = XmlUtil.tG(this.GetLocation());
            string resolved = ResolveFilePath(this.GetLocation(), false);
            if (!XmlUtil.te(directory)) {
                return XmlUtil.x(directory, cacheFileName);
            }
            if (!XmlUtil.te(resolved)) {
                return XmlUtil.x(resolved, cacheFileName);
            }
            string fileName = "cache.db";
            bool writable = false;
            FileStream probe = null;
            bool fileCreated = false;
            try {
                Assembly assembly = Assembly.GetExecutingAssembly();
                fileName = assembly.GetName().Name + ".db";
                // Assemblies loaded from the global assembly cache skip the writability probe and
                // go straight to the application data folder.
                if (!assembly.GlobalAssemblyCache) {
                    path = ResolveFilePath(fileName, true);
                    fileCreated = !File.Exists(path);
                    probe = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    writable = true;
                }
            } catch (Exception) {
            } finally {
                if (probe != null) {
                    probe.Close();
                    try {
                        // The probe deletes only a file it created itself, so an existing database
                        // file is left alone and a new one leaves no trace.
                        if (fileCreated) {
                            File.Delete(path);
                        }
                    } catch {
                    }
                }
            }
            if (!writable) {
                try {
                    string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvdeFen");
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
            return this.ResolveHomePath(this.GetSetting("cachelocation"));
        }
        /// <summary>
        /// Any value the parser rejects, including null, gives false, so callers use this for
        /// optional flags.
        /// </summary>
        private bool ParseBoolean(string value) {
            bool result = false;
            try {
                result = mjD.l(value);
            } catch (Exception) {
            }
            return result;
        }
        /// <summary>
        /// Returns defaultValue for null or non-integer text, since int.Parse exceptions are
        /// swallowed.
        /// </summary>
        private int ParseInt(string value, int defaultValue) {
            int result = defaultValue;
            try {
                result = int.Parse(value);
            } catch (Exception) {
            }
            return result;
        }
        public bool IsCacheMetadataEnabled() {
            return GetBooleanSetting("cachemetadata", false);
        }
        public bool IsReplaceInvalidDates() {
            try {
                GetBooleanSetting("replaceinvaliddateswithnull", false);
            } catch (Exception) {
            }
            return false;
        }
        /// <summary>
        /// Defaults to true; only a non-empty enablemultiplesyncs value can turn it off.
        /// </summary>
        public bool IsMultipleSyncsEnabled() {
            string value = this.GetSetting("enablemultiplesyncs");
            bool enabled = true;
            if (value != null && value.Length > 0) {
                enabled = ParseBoolean(value);
            }
            return enabled;
        }
        public string GetStoreUpperCase() {
            return settings.h("storesuppercaseidentifiers");
        }
        public string GetStoreLowerCase() {
            return settings.h("storeslowercaseidentifiers");
        }
        public string GetEnforcePrimaryKeys() {
            return settings.h("enforceprimarykeys");
        }
        public string GetCacheTransactionSize() {
            return settings.h("cachetransactionsize");
        }
        public string GetCacheCommandTimeout() {
            return settings.h("cachecommandtimeout");
        }
        /// <summary>
        /// A missing or empty defaultcolumnsize falls back to "2000" before conversion.
        /// </summary>
        public int GetDefaultColumnSize() {
            string value = settings.h("defaultcolumnsize");
            if (value == null || value.Length <= 0) {
                value = "2000";
            }
            return Yg.G(value);
        }
        /// <summary>
        /// A missing offline setting reads as false, because ParseBoolean swallows the parse
        /// failure.
        /// </summary>
        public bool IsOffline() {
            return ParseBoolean(this.GetSetting("offline"));
        }
        internal ItemList<XmlElementNode> GetColumnSchema(string table) {
            return GetColumnInfo(table);
        }
        /// <summary>
        /// Reads the provider's CatalogProperty name when one is configured, otherwise the
        /// "catalog" key. Missing values become "", and the result is uppercased when
        /// UpperCaseIdentifiers is on.
        /// </summary>
        public string GetCatalogName() {
            string catalog;
            string catalogProperty = CommandRegistry.Configuration.c("CatalogProperty");
            if (XmlUtil.te(catalogProperty)) {
                catalog = this.GetSetting("catalog");
            }
            else {
                catalog = this.GetSetting(catalogProperty);
            }
            if (XmlUtil.te(catalog)) {
                catalog = "";
            }
            if (IsUpperCaseIdentifiers()) {
                catalog = catalog.ToUpper();
            }
            return catalog;
        }
        /// <summary>
        /// A profile schema, available only when the provider allows multiple schemas, takes
        /// precedence over the schema property. The result is "" when nothing is set and is
        /// uppercased with UpperCaseIdentifiers.
        /// </summary>
        public string GetSchemaName() {
            string schema = GetProfileSchema();
            if (schema == null || schema.Length <= 0) {
                string schemaProperty = CommandRegistry.Configuration.c("SchemaProperty");
                if (XmlUtil.te(schemaProperty)) {
                    schema = this.GetSetting("schema");
                }
                else {
                    schema = this.GetSetting(schemaProperty);
                }
            }
            if (XmlUtil.te(schema)) {
                schema = "";
            }
            if (IsUpperCaseIdentifiers()) {
                schema = schema.ToUpper();
            }
            return schema;
        }
        /// <summary>
        /// Gives "" unless the provider sets AllowMultipleSchemas. It then prefers the schema
        /// setting and falls back to profile.
        /// </summary>
        private string GetProfileSchema() {
            if (!CommandRegistry.Configuration.p("AllowMultipleSchemas")) {
                return "";
            }
            string schema = this.GetSetting("schema");
            if (schema == null || schema.Length <= 0) {
                schema = this.GetSetting("profile");
            }
            return schema;
        }
        /// <summary>
        /// The provider is created from the schema name on the first call, or from the built-in
        /// default name when the schema is empty, and reused afterwards.
        /// </summary>
        public Nv GetProvider() {
            if (provider == null) {
                string schema = GetSchemaName();
                if (XmlUtil.te(schema)) {
                    schema = "EvdezaCRM";
                }
                provider = Nv.c(schema);
            }
            return provider;
        }
        /// <summary>
        /// Defaults to 1, and resets to 1 if reading the verbosity setting raises
        /// XmlBuildException.
        /// </summary>
        public int GetVerbosity() {
            int verbosity = 1;
            try {
                string value = this.GetSetting("verbosity");
                if (value != null && !value.Equals("")) {
                    verbosity = XmlUtil.a(this.GetSetting("verbosity"), 1);
                }
            } catch (XmlBuildException) {
                verbosity = 1;
            }
            return verbosity;
        }
        public string GetMaxLogFileSize() {
            return this.GetSetting("maxlogfilesize");
        }
        /// <summary>
        /// Delegates to the edition constructor with no edition, so the open and close log messages
        /// omit the edition part.
        /// </summary>
        public CacheConnection() : this((string) null) {
        }
        /// <summary>
        /// Every instance receives a fresh _userconnection id at construction, which Log puts in
        /// front of each message.
        /// </summary>
        public CacheConnection(string edition) {
            this.SetConnectionProperty("_userconnection", NextConnectionId());
            this.edition = edition;
        }
        /// <summary>
        /// The counter starts at 1 and is advanced under syncRoot, so ids are unique across
        /// instances in the process and are never reused.
        /// </summary>
        private string NextConnectionId() {
            lock (syncRoot) {
                long id = connectionCounter;
                connectionCounter = id + 1;
                return id.ToString();
            }
        }
        /// <summary>
        /// One lock object per uppercased table name, created on demand under syncRoot and shared
        /// by all instances. Entries are never removed. LoadColumnSchema locks on it, so concurrent
        /// loads of the same table run one at a time while different tables proceed in parallel.
        /// </summary>
        private object GetTableLock(string table) {
            lock (syncRoot) {
                string key = table.ToUpper();
                object tableLock;
                if (tableLocks.ContainsKey(key)) {
                    tableLock = tableLocks.h(key);
                }
                else {
                    tableLock = new object();
                    tableLocks.u(key, tableLock);
                }
                return tableLock;
            }
        }
        /// <summary>
        /// Uses the PseudoColumns setting as the filter pattern for input columns.
        /// </summary>
        public ItemList<XmlElementNode> GetColumns(string table) {
            return GetColumnsWithPattern(table, this.GetPseudoColumns());
        }
        /// <summary>
        /// Runs the table's script in info mode and hands the returned items to FilterColumns.
        /// </summary>
        public ItemList<XmlElementNode> GetColumnsWithPattern(string table, string pattern) {
            ItemList<XmlElementNode> items = this.GetTablesForSchema(table, true);
            return this.FilterColumns(table, items, pattern);
        }
        /// <summary>
        /// Turns script info items into column descriptions. OUTPUT and DATA items are always kept,
        /// while INPUT items are kept only when hS.t accepts them against the filters parsed from
        /// the pattern. Ordinals advance only for kept columns. When more than one key column is
        /// found, each key is marked IsUnique false, since none of them alone identifies a row.
        /// </summary>
        public ItemList<XmlElementNode> FilterColumns(string table, ItemList<XmlElementNode> items, string pattern) {
            ItemList<hO> filters = hS.u(pattern, table);
            ItemList<XmlElementNode> columns = new ItemList<XmlElementNode>();
            ItemList<XmlElementNode> keys = new ItemList<XmlElementNode>();
            int ordinal = 0;
            bool normalize = this.IsNormalizeSchema();
            for (int i = 0; i < items.h(); i++) {
                string isList = "false";
                XmlElementNode item = items.t(i);
                string type = item.TB("info:type").ToUpper();
                if (!(type.Equals("OUTPUT") || type.Equals("DATA"))) {
                    if (!(type.Equals("INPUT") && hS.t(filters, item))) {
                        continue;
                    }
                }
                string name = item.TB("info:name");
                // Wildcard names are dropped unless the pattern is exactly "*=*", the form
                // GetParameterSchema passes to get every input.
                if (name.Contains("*") && !"*=*".Equals(pattern)) {
                    continue;
                }
                // A trailing '#' marks a list column; for example, "Tags#" becomes column "Tags"
                // with islist "true".
                if (name.EndsWith("#")) {
                    name = TextSlice.t(name, 0, name.Length - 1);
                    isList = "true";
                }
                string dataType = item.TB("info:datatype");
                if (dataType == null || dataType.Equals("")) {
                    dataType = "string";
                }
                dataType = MapIgnoredType(dataType);
                bool isKey = XmlUtil.z(item.TB("info:iskey"), false);
                bool isReadOnly = XmlUtil.z(item.TB("info:isreadonly"), false);
                string isNullable = item.TB("info:isnullable");
                string description = item.TB("info:description");
                if (description == null || description.Length <= 0) {
                    description = name;
                }
                string properties = item.TB("info:properties");
                string columnSize = item.TB("info:columnsize");
                // Size must be normalized before scale, because NormalizeScale compares the scale
                // against the already adjusted size.
                columnSize = NormalizeColumnSize(columnSize, dataType);
                string scale = item.TB("info:scale");
                scale = NormalizeScale(columnSize, scale, dataType);
                string ownedByDb = item.TB("IsOwnedByDB");
                bool hidden = XmlUtil.z(item.TB("IsHidden"), false);
                // With normalizeschema on, an item is hidden when info:normalized is given and not
                // accepted as true. Items already marked IsHidden stay hidden either way.
                if (!hidden && normalize) {
                    string normalized = item.TB("info:normalized");
                    if (!(XmlUtil.te(normalized) || XmlUtil.z(normalized, true))) {
                        hidden = true;
                    }
                }
                if (hidden) {
                    continue;
                }
                // The table variable is uppercased in place, so every later column also uses the
                // uppercase table name.
                if (IsUpperCaseIdentifiers()) {
                    table = table.ToUpper();
                    name = name.ToUpper();
                }
                XmlElementNode column = hS.o(GetCatalogName(), GetSchemaName(), table, name, columnSize, ordinal++, dataType, isKey, isReadOnly, isNullable, description, properties, scale, false, ownedByDb, hidden);
                column.HZ("islist", isList);
                column.HZ("info:type", type);
                if (isKey) {
                    keys.Add(column);
                }
                string other = item.TB("info:other");
                if (other != null) {
                    column.HZ("other", other);
                }
                string alias = item.TB("info:alias");
                if (alias != null) {
                    column.HZ("alias", alias);
                }
                string required = item.TB("info:required");
                if (required != null) {
                    column.HZ("required", required);
                }
                string references = item.TB("info:references");
                if (references != null) {
                    column.HZ("references", references);
                }
                // Every attribute matching "other:*" is copied to the column under its own name.
                string[] otherAttributes = item.Td("other:*");
                for (int j = 0; j < otherAttributes.Length; j++) {
                    column.HZ(otherAttributes[j], item.TB(otherAttributes[j]));
                }
                columns.Add(column);
            }
            if (keys.h() > 1) {
                using (ListCursor<XmlElementNode> cursor = keys.q()) {
                    while (cursor.MoveNext()) {
                        cursor.Current.HZ("IsUnique", "false");
                    }
                }
            }
            return columns;
        }
        /// <summary>
        /// Lists every object of kind All, which covers the .rsb scripts and not the .rsd tables.
        /// </summary>
        public ItemList<XmlElementNode> GetAllTables() {
            return GetAllSchemaObjects(YS.All);
        }
        public ItemList<XmlElementNode> GetTablesForSchema(string name, bool isData) {
            ValueMap parameters = new ValueMap();
            parameters.l("@info", "1");
            string path = GetFilePath(name, isData);
            return ExecuteQuery(path, parameters, 1, YT.Info);
        }
        /// <summary>
        /// Same info-mode request as GetTablesForSchema, but the caller supplies the script path
        /// directly.
        /// </summary>
        public ItemList<XmlElementNode> GetTableSet(string path) {
            ValueMap parameters = new ValueMap();
            parameters.l("@info", "1");
            return ExecuteQuery(path, parameters, 1, YT.Info);
        }
        /// <summary>
        /// The result is also reported through usesDataScript[0], so callers must pass an array
        /// with at least one element. When no script named after the object exists and isData is
        /// true, it falls back to sys_data.rsd if hS.q allows it for this location and provider.
        /// </summary>
        public string GetSchemaFileName(string name, bool isData, bool[] usesDataScript) {
            string fileName = name + ".rsd";
            string fullPath = XmlUtil.x(GetSchemaLocation(), fileName);
            bool exists = new mff(fullPath).R() || GetProvider().R(fileName);
            if (!exists && isData && hS.q(GetSchemaLocation(), GetProvider())) {
                usesDataScript[0] = true;
                return XmlUtil.x(GetSchemaLocation(), "sys_data.rsd");
            }
            usesDataScript[0] = false;
            return GetFilePath(name, isData);
        }
        /// <summary>
        /// Reparses the query when it has no parsed form and its text is accepted. It parses again
        /// from query.lo() when the select part carries n. A failed reparse throws the error the
        /// parser stored, or a generic SQLParser error when there is none.
        /// </summary>
        public vA ParseQuery(vA query) {
            if (query.j == null && XmlUtil.I(query.V())) {
                query = vA.p(query.V());
            }
            bool hasSelect = query.I() != null;
            if (hasSelect && query.I().n != null) {
                query = vA.p(query.lo());
                if (query.j == null) {
                    if (query.M() != null) {
                        throw query.M();
                    }
                    throw new XmlBuildException("SQLParser", "The query could not be processed.");
                }
            }
            return query;
        }
        /// <summary>
        /// Both tables are cleared first, so bindings from the previous query never leak into this
        /// one. Items come from the select part or, failing that, from the J part of y(). The
        /// column schema is fetched at most once, lazily, and only when a je item appears and the
        /// table name is non-empty.
        /// </summary>
        public void LoadOutputParameters(vA query) {
            this.parameterBindings.Clear();
            this.outputValues.Clear();
            ItemList<jR> items = null;
            string table = "";
            if (query.I() != null) {
                items = query.I().bcf;
                table = query.I().bch;
            }
            else if (query.y() != null && query.y().J != null) {
                items = query.y().J.bcf;
                table = query.y().J.bch;
            }
            if (items != null) {
                ItemList<XmlElementNode> columns = null;
                using (ListCursor<jR> cursor = items.q()) {
                    while (cursor.MoveNext()) {
                        jR item = cursor.Current;
                        if (item is je) {
                            if (columns == null && !XmlUtil.te(table)) {
                                columns = this.GetColumnSchemaCached(table, hA.JS.Raw);
                            }
                            this.parameterBindings.u(item.K.ToUpper(), eq.b((je) item, this.functionRegistry, table, columns));
                        }
                        else if (item.V == jU.Output) {
                            this.outputValues.u(item.K.ToUpper(), item.q);
                        }
                    }
                }
            }
            if (query.I() != null && query.I().bci != null) {
                query.I().bci.FL(this.functionRegistry);
            }
        }
        /// <summary>
        /// The lookup is case-insensitive because keys are uppercased. An unknown name gives null.
        /// </summary>
        public eq GetProcedureParameter(string name) {
            string key = name.ToUpper();
            if (this.parameterBindings.ContainsKey(key)) {
                return this.parameterBindings.h(key);
            }
            return null;
        }
        /// <summary>
        /// The lookup is case-insensitive like GetProcedureParameter, and an unknown name gives
        /// null.
        /// </summary>
        public vf GetOutputValue(string name) {
            string key = name.ToUpper();
            if (this.outputValues.ContainsKey(key)) {
                return this.outputValues.h(key);
            }
            return null;
        }
        /// <summary>
        /// A name that already has a dot is used as is. Otherwise an extension is appended; for
        /// example, "Accounts" with isData true gives "&lt;schema location&gt;/Accounts.rsd".
        /// </summary>
        public string GetFilePath(string name, bool isData) {
            if (name.IndexOf('.') >= 0) {
                return CombinePath(GetSchemaLocation(), name);
            }
            return CombinePath(GetSchemaLocation(), name) + (isData ? ".rsd" : ".rsb");
        }
        /// <summary>
        /// Removes one trailing '/' and then a trailing "db.rsc" from the directory before joining
        /// with '/'. For example, "C:/schemas/" and "Accounts.rsd" give "C:/schemas/Accounts.rsd".
        /// A name starting with '/' is appended without another separator, and an empty directory
        /// returns the name alone.
        /// </summary>
        public static string CombinePath(string directory, string name) {
            if (directory.EndsWith("/")) {
                directory = TextSlice.t(directory, 0, directory.Length - 1);
            }
            if (directory.EndsWith("db.rsc")) {
                directory = TextSlice.t(directory, 0, directory.Length - "db.rsc".Length);
            }
            if (name.StartsWith("/")) {
                return directory + name;
            }
            if (!XmlUtil.te(directory)) {
                return directory + "/" + name;
            }
            return name;
        }
        /// <summary>
        /// Looks for assemblies beside the location first, then in its bin subfolder, and passes
        /// the first folder holding *.dll files to the session. Any error while probing leaves
        /// binPath null, and the session is still created.
        /// </summary>
        internal void InitializeSession() {
            string binPath = null;
            try {
                string directory = XmlUtil.tG(this.GetLocation());
                if (!XmlUtil.te(directory)) {
                    string binDirectory = XmlUtil.x(directory, "bin");
                    if (XmlUtil.M(directory, "*.dll").Length != 0) {
                        binPath = directory;
                    }
                    else if (XmlUtil.tt(binDirectory) && XmlUtil.M(binDirectory, "*.dll").Length != 0) {
                        binPath = binDirectory;
                    }
                }
            } catch (Exception) {
            }
            this.Session = new mYf((string) null, binPath, CreateEnvironment());
        }
        /// <summary>
        /// Does anything only when replicationlogfolder is set. The file name comes from the
        /// current time down to milliseconds and gets a .log.tmp suffix, so an unfinished change
        /// set never looks like a finished log. The writer opens in append mode.
        /// </summary>
        public void BeginChangeSet(string table, hI changeSet, bool isNew) {
            if (this.IsReplicationLogEnabled()) {
                this.replicationLogName = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff");
                string folder = this.GetStringSetting("replicationlogfolder", "");
                new mff(folder).x();
                string path = XmlUtil.x(folder, this.replicationLogName + ".log.tmp");
                try {
                    this.replicationWriter = new StreamWriter(path, true);
                } catch (Exception ex) {
                    throw new XmlBuildException("fireBeginChangeSet", XmlUtil.Ge(ex));
                }
            }
        }
        /// <summary>
        /// On commit the temporary file is renamed to .log; otherwise it is handed to XmlUtil.tx.
        /// Errors are logged rather than thrown. The writer is always cleared, so later log calls
        /// for this change set do nothing.
        /// </summary>
        public void EndChangeSet(string table, bool commit) {
            if (this.IsReplicationLogEnabled() && this.replicationWriter != null) {
                try {
                    this.replicationWriter.Close();
                    string tempPath = XmlUtil.x(this.GetStringSetting("replicationlogfolder", ""), this.replicationLogName + ".log.tmp");
                    string finalPath = XmlUtil.x(this.GetStringSetting("replicationlogfolder", ""), this.replicationLogName + ".log");
                    if (commit) {
                        File.Move(tempPath, finalPath);
                    }
                    else {
                        XmlUtil.tx(tempPath);
                    }
                } catch (Exception ex) {
                    Log("FireEndChangeSet: " + XmlUtil.Ge(ex), 0);
                } finally {
                    this.replicationWriter = null;
                }
            }
        }
        /// <summary>
        /// Inserts and updates both become INSERT OR REPLACE statements in the replication log.
        /// </summary>
        public void LogInsert(string table, kT row) {
            this.LogUpsert(table, row);
        }
        public void LogUpdate(string table, kT row) {
            this.LogUpsert(table, row);
        }
        /// <summary>
        /// Emits one statement per row, listing every schema column in order. For example, columns
        /// Id and Name give "INSERT OR REPLACE INTO [T] (Id,Name) VALUES (v1,v2);" followed by the
        /// line ending from XmlUtil.cda. Each value is rendered by FormatSqlValue from the column's
        /// system type.
        /// </summary>
        private void LogUpsert(string table, kT row) {
            if (this.IsReplicationLogEnabled() && this.replicationWriter != null) {
                TextBuilder columns = new TextBuilder();
                TextBuilder values = new TextBuilder();
                DataTable schema = row.dn();
                for (int i = 0; i < schema.Rows.Count; i++) {
                    if (i > 0) {
                        values.TX(",");
                        columns.TX(",");
                    }
                    DataRow column = schema.Rows[i];
                    columns.TX(column["ColumnName"] as string);
                    values.TX(this.FormatSqlValue(row.Fn(i), Yg.f(column["SystemDataType"] as Type)));
                }
                try {
                    this.replicationWriter.Write("INSERT OR REPLACE INTO [" + table + "] (" + columns.ToString() + ") VALUES (" + values.ToString() + ");" + XmlUtil.cda);
                } catch (Exception ex) {
                    throw new XmlBuildException("fireInsertOrUpdate", XmlUtil.Ge(ex));
                }
            }
        }
        /// <summary>
        /// Only the first schema column and its value form the WHERE clause, so that column is
        /// treated as the row's key.
        /// </summary>
        public void LogDelete(string table, kT row) {
            if (this.IsReplicationLogEnabled() && this.replicationWriter != null) {
                DataRow column = row.dn().Rows[0];
                string columnName = column["ColumnName"] as string;
                string value = this.FormatSqlValue(row.Fn(0), Yg.f(column["SystemDataType"] as Type));
                try {
                    this.replicationWriter.Write("DELETE FROM [" + table + "] WHERE " + columnName + "=" + value + ";" + XmlUtil.cda);
                } catch (Exception ex) {
                    throw new XmlBuildException("fireDelete", XmlUtil.Ge(ex));
                }
            }
        }
        /// <summary>
        /// Only messages at level 3 reach the replication log, and only while a change set is open.
        /// </summary>
        public void LogInfo(int level, string message) {
            if (level == 3 && this.replicationWriter != null && this.IsReplicationLogEnabled()) {
                try {
                    this.replicationWriter.Write(message + ";" + XmlUtil.cda);
                } catch (Exception ex) {
                    throw new XmlBuildException("fireInfo", XmlUtil.Ge(ex));
                }
            }
        }
        /// <summary>
        /// Null becomes NULL, and empty text or text equal to NULL is left untouched. Booleans true
        /// and false become 1 and 0, datetimes are reformatted and quoted, and strings are quoted.
        /// Every other type is written raw, and a missing type is treated as string.
        /// </summary>
        private string FormatSqlValue(object value, string dataType) {
            string text = value == null ? "NULL" : value.ToString();
            if (!XmlUtil.te(text) && !TextSlice.a(text, "NULL")) {
                if (XmlUtil.te(dataType)) {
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
                        // A trailing Z is taken as UTC and passed to the datetime parser.
                        bool isUtc = text.EndsWith("Z");
                        text = QuoteSqlString(mxA.W(text, isUtc, true).z(""));
                    } catch (Exception ex) {
                        throw new XmlBuildException("normalizeValue", XmlUtil.Ge(ex));
                    }
                }
                else if (dataType.Equals("string")) {
                    text = QuoteSqlString(text);
                }
            }
            return text;
        }
        /// <summary>
        /// Builds the literal from quoted runs and hex literals joined with "||". Tabs, line
        /// breaks, quotes and semicolons therefore never appear raw inside quotes. For example,
        /// "a;b" gives "'a' || x'3B' || 'b'". An empty input gives "" with no quotes.
        /// </summary>
        private string QuoteSqlString(string text) {
            string separator = "||";
            string result = "";
            bool inLiteral = false;
            for (int i = 0; i < text.Length; i++) {
                char current = text[i];
                switch (current) {
                case '\t':
                case '\n':
                case '\r':
                case '\'':
                case ';':
                    // A special character closes any open quoted run before its hex literal is
                    // added.
                    if (inLiteral) {
                        result += "' ";
                        inLiteral = false;
                    }
                    if (result.Length > 0) {
                        result = result + separator + " ";
                    }
                    result = result + this.ToHexLiteral(current) + " ";
                    break;
                default:
                    // A normal character opens a new quoted run, preceded by the separator if
                    // anything came before.
                    if (!inLiteral) {
                        if (result.Length > 0) {
                            result = result + separator + " ";
                        }
                        result += "'";
                        inLiteral = true;
                    }
                    result = result + current;
                    break;
                }
            }
            if (inLiteral) {
                result += "'";
            }
            return result;
        }
        /// <summary>
        /// The character is cut to its low byte and written as two hex digits, high nibble first;
        /// for example, ';' (59) gives x'3B'. Only the five characters QuoteSqlString escapes reach
        /// this method, and all of them are below 128.
        /// </summary>
        private string ToHexLiteral(char value) {
            byte code = (byte) value;
            return "x'" + HexDigits[code >> 4 & 15] + HexDigits[code & 15] + "'";
        }
        /// <summary>
        /// The extension comparison ignores case, so both .rsd and .RSD count as schema files.
        /// </summary>
        protected internal bool IsSchemaFile(string fileName) {
            return this.GetExtensionLower(fileName).Equals(".rsd");
        }
        /// <summary>
        /// Views matching the pattern, converted rather than raw, and without hidden entries.
        /// </summary>
        public ItemList<XmlElementNode> GetViews(string pattern) {
            return this.GetSchemaObjects(YS.View, pattern, false, false);
        }
        /// <summary>
        /// Tables matching the pattern, converted rather than raw, and without hidden entries.
        /// </summary>
        public ItemList<XmlElementNode> GetTables(string pattern) {
            return this.GetSchemaObjects(YS.Table, pattern, false, false);
        }
        /// <summary>
        /// Runs only while this.b is null. It executes sys_connect as a connect request, preferring
        /// a command type registered for that path, and throws when neither the location nor the
        /// provider has the script.
        /// </summary>
        public void TestConnection() {
            if (b == null) {
                string scriptName = "sys_connect.rsd";
                if (XmlUtil.a(XmlUtil.x(GetSchemaLocation(), scriptName)) || GetProvider().R(scriptName)) {
                    string scriptPath = XmlUtil.x(GetSchemaLocation(), scriptName);
                    Nl statement = null;
                    if (CommandRegistry.LegacyCommandTypes != null && CommandRegistry.LegacyCommandTypes.ContainsKey(scriptPath)) {
                        statement = (Nl) mUm.O(CommandRegistry.LegacyCommandTypes.h(scriptPath));
                    }
                    if (statement == null) {
                        ExecuteQuery(scriptPath, null, 0, YT.Connect);
                    }
                    else {
                        ExecuteStatement(statement, null, 0, YT.Connect);
                    }
                }
                else {
                    throw eO.D("ConnectionException", "This provider does not support testing connections.", new object[0]);
                }
            }
        }
        private string GetExtensionLower(string fileName) {
            string extension = GetExtension(fileName);
            return extension != null ? extension.ToLower() : extension;
        }
        /// <summary>
        /// The extension runs from the last dot to the end and keeps the dot; for example,
        /// "a.b.RSD" gives ".RSD". No dot gives "", and null gives null.
        /// </summary>
        private string GetExtension(string fileName) {
            if (fileName == null) {
                return null;
            }
            int index = fileName.LastIndexOf('.');
            if (index == -1) {
                return "";
            }
            return TextSlice.t(fileName, index, fileName.Length);
        }
        /// <summary>
        /// Enabled exactly when replicationlogfolder is set, and any error while reading it counts
        /// as disabled.
        /// </summary>
        private bool IsReplicationLogEnabled() {
            bool enabled = false;
            try {
                enabled = !XmlUtil.te(this.GetStringSetting("replicationlogfolder", ""));
            } catch (Exception) {
            }
            return enabled;
        }
        /// <summary>
        /// A missing or empty value gives defaultValue, and so does a value the parser rejects.
        /// </summary>
        public bool GetBooleanSetting(string name, bool defaultValue) {
            try {
                string value = settings.h(name.ToLower());
                return value == null || value.Length <= 0 ? defaultValue : mjD.l(value);
            } catch (Exception) {
                return defaultValue;
            }
        }
        /// <summary>
        /// Only a missing key gives defaultValue; an empty string is returned as is.
        /// </summary>
        public string GetStringSetting(string name, string defaultValue) {
            string value = settings.h(name.ToLower());
            return value == null ? defaultValue : value;
        }
        public string GetProviderProperty(string name) {
            return CommandRegistry.Configuration.c(name);
        }
        /// <summary>
        /// Returns the stored keys, which are lowercased and free of whitespace.
        /// </summary>
        public ItemList<string> GetSettingKeys() {
            ItemList<string> keys = new ItemList<string>();
            MapCursor cursor = settings.c();
            while (cursor.vU()) {
                keys.Add((string) cursor.vr());
            }
            return keys;
        }
        /// <summary>
        /// Refreshes OAuth when the request type needs it, passes the parameters to the active
        /// command, then runs the script path.
        /// </summary>
        public ItemList<XmlElementNode> ExecuteQuery(string script, ValueMap parameters, int method, YT requestType) {
            RefreshOAuthIfNeeded(requestType);
            if (currentCommand != null) {
                currentCommand.E(parameters);
            }
            return this.ExecuteRequest(script, parameters, method, requestType);
        }
        /// <summary>
        /// Same preparation as ExecuteQuery, but runs an already built statement object.
        /// </summary>
        public ItemList<XmlElementNode> ExecuteStatement(Nl statement, ValueMap parameters, int method, YT requestType) {
            RefreshOAuthIfNeeded(requestType);
            if (currentCommand != null) {
                currentCommand.E(parameters);
            }
            return this.ExecuteRequest(statement, parameters, method, requestType);
        }
        /// <summary>
        /// Info and disconnect requests never refresh, and schema requests refresh only when the
        /// provider sets UseOAuthForSchemaQuery. The log line masks the token values and shows only
        /// the timestamp and expiry settings.
        /// </summary>
        private void RefreshOAuthIfNeeded(YT requestType) {
            bool useOAuthForSchema = CommandRegistry.Configuration.p("UseOAuthForSchemaQuery");
            bool isSchema = requestType == YT.Schema;
            bool isInfo = requestType == YT.Info;
            bool isDisconnect = requestType == YT.Disconnect;
            bool skip = isInfo || (isSchema && !useOAuthForSchema) || isDisconnect;
            if (!skip && oauthManager != null && oauthManager.q()) {
                oauthManager.W();
                Log("_persist_oauthaccesstoken: [*****], _persist_oauthaccesstokensecret: [*****], _persist_token_timestamp: [" + this.GetSetting("_persist_token_timestamp") + "], _persist_oauthexpiresin: [" + this.GetSetting("_persist_oauthexpiresin") + "], _persist_oauthrefreshtoken: [*****]", 5);
            }
        }
        /// <summary>
        /// Runs one script or statement and returns the rows it produced. It starts the connection
        /// if needed, attaches a collector and a chain of handlers, and turns the method number
        /// into an HTTP verb parameter. It copies pseudo: settings into the session input, applies
        /// any constant filter and column definitions for queries, and loads the script from a file
        /// or from the provider. Afterwards it may apply a client-side filter and sets hasNextPage.
        /// </summary>
        internal ItemList<XmlElementNode> ExecuteRequest(object script, ValueMap parameters, int method, YT requestType) {
            if (parameters == null) {
                parameters = new ValueMap();
            }
            if (Session == null) {
                InitializeConnection();
            }
            Session.D();
            ((mAT) Session.t()).h().P.k = true;
            ((mAT) Session.t()).h().P.H = true;
            bool infoOnly = false;
            requestStartTime = mfO.t();
            // Any "@info" parameter makes the collector work in info-only mode, whatever its
            // value.
            if (parameters.Contains("@info")) {
                infoOnly = true;
            }
            Yc collector = new Yc(Session.t(), infoOnly);
            Session.O(collector);
            if (settings != null) {
                // Connect requests receive every setting as a parameter, so the connect script
                // sees all connection properties.
                if (requestType == YT.Connect) {
                    XmlElementNode info = Session.l();
                    info.Tv(Session.p());
                    MapCursor cursor = settings.c();
                    while (cursor.vU()) {
                        string key = (string) cursor.vr();
                        parameters.l(key, settings.h(key));
                    }
                }
                // The handler array is sized first and then filled in a fixed order: the
                // connection handler, then the current command, the request filter and the request
                // handler.
                int handlerCount = 1;
                if (currentCommand != null) {
                    vA query = currentCommand.V();
                    if (query.lp() != null) {
                        hasQueryOption = true;
                    }
                    handlerCount++;
                }
                if (requestFilter != null) {
                    handlerCount++;
                }
                if (requestHandler != null) {
                    handlerCount++;
                }
                YD[] handlers = new YD[handlerCount];
                handlerCount = 0;
                handlers[handlerCount++] = new YI(this);
                if (currentCommand != null) {
                    handlers[handlerCount++] = currentCommand;
                }
                if (requestFilter != null) {
                    handlers[handlerCount++] = requestFilter;
                }
                if (requestHandler != null) {
                    handlers[handlerCount++] = requestHandler;
                }
                Session.t(handlers);
            }
            // Method numbers map to GET, POST, MERGE, DELETE and GETDELETED. Any other number sets
            // no method parameter.
            switch (method) {
            case 0:
                parameters.l("@x-http-method", "GET");
                break;
            case 1:
                parameters.l("@x-http-method", "POST");
                break;
            case 2:
                parameters.l("@x-http-method", "MERGE");
                break;
            case 3:
                parameters.l("@x-http-method", "DELETE");
                break;
            case 4:
                parameters.l("@x-http-method", "GETDELETED");
                break;
            }
            Session.c(parameters);
            MapCursor settingCursor = settings.c();
            ((mOU) Session.p()).G(true);
            while (settingCursor.vU()) {
                string key = (string) settingCursor.vr();
                // Settings named "pseudo:<name>" become session input attributes without the
                // prefix; for example, "pseudo:region" sets attribute "region".
                if (key.ToLower().StartsWith("pseudo:")) {
                    string pseudoName = TextSlice.t(key, "pseudo:".Length);
                    Session.p().HZ(pseudoName, settings.h(key));
                }
            }
            if (requestType == YT.Query && currentCommand != null) {
                vA query = currentCommand.V();
                if (query.I() != null && query.I().bci != null) {
                    // A constant condition is evaluated up front. False marks the command and
                    // returns an empty list unless the provider sets ResultsIncludeSchema. True
                    // removes the condition so it is not applied again.
                    object evaluated = query.I().bci.FU(functionRegistry);
                    if (evaluated != null) {
                        if (evaluated.Equals(false)) {
                            currentCommand.I(2);
                            if (CommandRegistry.Configuration.p("ResultsIncludeSchema", (string) null) == null) {
                                return new ItemList<XmlElementNode>();
                            }
                        }
                        else if (evaluated.Equals(true)) {
                            query.I().bci = null;
                        }
                    }
                }
                // Every column definition is added under the same '#'-suffixed attribute names, so
                // the script receives them as parallel lists.
                if (query.t() != null) {
                    XmlElementNode input = Session.p();
                    ((mOU) input).G(true);
                    using (ListCursor<jq> cursor = query.t().E.q()) {
                        while (cursor.MoveNext()) {
                            jq column = cursor.Current;
                            input.HZ("columnname#", column.v);
                            input.HZ("datatype#", column.u);
                            input.HZ("rsbdatatype#", column.k());
                            input.HZ("iskey#", "" + column.l);
                            input.HZ("columnsize#", column.m ?? "");
                            input.HZ("isnullable#", "" + column.bct);
                            input.HZ("columndefault#", column.w ?? "");
                            input.HZ("autoincrement#", column.C ?? "");
                        }
                    }
                }
            }
            if (script is Nl) {
                Session.l((Nl) script);
            }
            else {
                string path = (string) script;
                // Default requests and paths that exist are loaded directly. Other paths are
                // looked up by file name in the resolved schema folder, then in the provider's
                // embedded scripts, and otherwise raise "Invalid object name", prefixed with the
                // profile schema when there is one.
                if (requestType == YT.Default || new mff(path).R()) {
                    LoadScriptFile(path);
                }
                else {
                    string schemaDirectory = ResolveFilePath(GetSchemaLocation(), false);
                    string fileName = XmlUtil.p(Session.t(), path);
                    string objectName = XmlUtil.N(Session.t(), path);
                    string localPath = XmlUtil.x(schemaDirectory, fileName);
                    if (XmlUtil.a(localPath)) {
                        LoadScriptFile(localPath);
                    }
                    else {
                        string embedded = GetProvider().W(fileName);
                        if (XmlUtil.te(embedded)) {
                            string displayName = objectName;
                            string profileSchema = GetProfileSchema();
                            if (profileSchema != null && profileSchema.Length > 0) {
                                displayName = profileSchema + "." + displayName;
                            }
                            throw eO.D("ConnectionException", "Invalid object name '{0}'.", new object[] { displayName });
                        }
                        LoadEmbeddedScript(embedded, fileName, schemaDirectory);
                    }
                }
            }
            lastInfo = collector.q();
            ItemList<XmlElementNode> results = collector.x();
            // A client filter applies only to GET runs of a script path whose last row carries
            // filter@client and whose command names a table. If the filter fails, the unfiltered
            // rows are returned.
            if (method == 0 && results.h() > 0 && !XmlUtil.te(results.t(results.h() - 1).TB("filter@client")) && !XmlUtil.te(currentCommand.FH("Table")) && script is string) {
                try {
                    results = this.ApplyClientFilter(results, parameters, (string) script);
                } catch (Exception) {
                }
            }
            collector.V();
            Session.D();
            hasNextPage = false;
            if (rowLimit != -1 && results.h() > rowLimit && requestType == YT.Query) {
                hasNextPage = true;
            }
            return results;
        }
        /// <summary>
        /// Filters rows with a temporary second connection that has its own session and a single
        /// connection handler, and releases it in the finally block. When no row survives and the
        /// last row has a next-page token, the next page is fetched through ExecutePage, which also
        /// updates currentPage.
        /// </summary>
        private ItemList<XmlElementNode> ApplyClientFilter(ItemList<XmlElementNode> rows, ValueMap parameters, string script) {
            CacheConnection helper = new CacheConnection();
            try {
                helper.InitializeConnection();
                if (parameters == null) {
                    parameters = new ValueMap();
                }
                mYf session = new mYf((string) null, (string) null, CreateEnvironment());
                YD[] handlers = new YD[] { new YI(helper) };
                session.t(handlers);
                hB filter = new hB(session.t());
                hR page = new hR();
                page.j = rows.t(rows.h() - 1).TB("rows@next");
                if (page.j == null) {
                    page.j = "";
                }
                // The next-page token is written into the shared parameters, so the follow-up
                // request continues from the right page.
                parameters.l("rows@next", page.j);
                page.K = parameters;
                page.g = script;
                page.S = currentCommand;
                ItemList<XmlElementNode> filtered = FilterRows(rows, filter, currentCommand.FH("Table"));
                if ((filtered == null || filtered.h() == 0) && !XmlUtil.te(page.j)) {
                    filtered = ExecutePage(page);
                }
                return filtered;
            } finally {
                helper.ReleaseResources();
            }
        }
        /// <summary>
        /// The filter expression is read from the last row's filter@client and applied against the
        /// table's column info.
        /// </summary>
        private ItemList<XmlElementNode> FilterRows(ItemList<XmlElementNode> rows, hB filter, string table) {
            rows = filter.x(rows, GetColumnInfo(table), table, rows.t(rows.h() - 1).TB("filter@client"), Database.b());
            filter.a(table);
            return rows;
        }
        /// <summary>
        /// The embedded content is registered under the schema folder and file name, and the
        /// context is pointed at the connection location before the script runs.
        /// </summary>
        private void LoadEmbeddedScript(string content, string fileName, string directory) {
            NodeFactory factory = Session.t();
            mOO context = ((mAT) factory).h();
            mSx script = new mSx((string) null);
            context.Ay().bfl = true;
            context.Ay().x = this.GetLocation();
            script.U(directory, fileName, content, (string) null, (string) null);
            script.D(context);
        }
        private void LoadScriptFile(string path) {
            NodeFactory factory = Session.t();
            ((mAT) factory).vQ(path);
        }
        public void ClearPagingState() {
            currentPage = null;
        }
        /// <summary>
        /// Without masking, the string is meant for comparing settings; with forCacheKey true it
        /// also drops internal and non-key properties.
        /// </summary>
        internal string BuildConnectionString(bool forCacheKey) {
            return this.BuildSettingsString(forCacheKey, false);
        }
        /// <summary>
        /// Keys are sorted, so the same settings always give the same string whatever order they
        /// were set in. Empty values and the connectionobject entry are skipped. For the cache key,
        /// names starting with '_' and properties rejected by IsCacheKeyProperty are skipped too.
        /// Values are quoted with embedded quotes doubled; for example, user a"b becomes
        /// user="a""b". Pairs are joined with ';'.
        /// </summary>
        internal string BuildSettingsString(bool forCacheKey, bool maskSecrets) {
            TextBuilder builder = new TextBuilder();
            ObjectList keys = new ObjectList();
            MapCursor cursor = settings.c();
            while (cursor.vU()) {
                keys.Add((string) cursor.vr());
            }
            keys.Sort();
            for (int i = 0; i < keys.W(); i++) {
                string key = (string) keys.M(i);
                string value = settings.h(key);
                if (value.Equals("") || key.Equals(ConnectionObjectSetting)) {
                    continue;
                }
                if (forCacheKey && key.StartsWith("_")) {
                    continue;
                }
                if (forCacheKey && !this.IsCacheKeyProperty(key)) {
                    continue;
                }
                if (maskSecrets) {
                    value = XmlUtil.FK(key, value);
                }
                value = "\"" + value.Replace("\"", "\"\"") + "\"";
                if (builder.b() > 0) {
                    builder.TX(";");
                }
                builder.TX(XmlUtil.Fj("{0}={1}", new string[] { key, value }));
            }
            return builder.ToString();
        }
        /// <summary>
        /// Ends paging when the last row has no next-page token, or when the token equals the
        /// current page's. The second case stops a source that keeps returning the same token from
        /// looping forever. Otherwise it records a new page and writes the token into the passed
        /// parameters, which the new page shares.
        /// </summary>
        public void SavePagingState(XmlElementNode lastRow, ValueMap parameters, string script, YY command) {
            string next = lastRow.TB("rows@next");
            if (next == null || next.Equals("") || currentPage != null && next.Equals(currentPage.j)) {
                currentPage = null;
            }
            else {
                parameters.l("rows@next", next);
                hR page = new hR();
                page.j = next;
                page.K = parameters;
                page.S = command;
                page.g = script;
                currentPage = page;
            }
        }
        /// <summary>
        /// Converted rows of the given kind, without hidden entries.
        /// </summary>
        public ItemList<XmlElementNode> GetTablesPattern(YS kind, string pattern) {
            return GetSchemaObjects(kind, pattern, false, false);
        }
        /// <summary>
        /// Always logs the query, unlike QuerySchemaObjects, which lets callers turn logging off.
        /// </summary>
        public ItemList<XmlElementNode> GetSchemaObjects(YS kind, string pattern, bool returnRaw, bool includeHidden) {
            return this.QuerySchemaObjects(kind, pattern, returnRaw, true, includeHidden);
        }
        /// <summary>
        /// Runs entirely under the static syncRoot, so schema listings from all instances are
        /// serialized. Order of sources: an exact cache hit for the pattern, then local and
        /// embedded scripts, each cached as found. When no pattern match turned up, it runs the
        /// sys_views or sys_tables script, optionally through the metadata cache database. Results
        /// are emitted one per name, sorted unless SortTables is false, and with a pattern only the
        /// first match is returned.
        /// </summary>
        public ItemList<XmlElementNode> QuerySchemaObjects(YS kind, string pattern, bool returnRaw, bool logQuery, bool includeHidden) {
            lock (syncRoot) {
                TextBuilder message = new TextBuilder();
                message.TX("Executed table schema query: Table Pattern: [" + pattern + "], ");
                long startTime = mfO.t();
                bool hasPattern = !XmlUtil.te(pattern);
                ItemList<XmlElementNode> results = new ItemList<XmlElementNode>();
                try {
                    ValueMap parameters = new ValueMap();
                    ItemList<XmlElementNode> found = new ItemList<XmlElementNode>();
                    List<string> names = new List<string>();
                    // A null or empty pattern skips the cache, because GetCachedSchemaObject
                    // returns null for it.
                    XmlElementNode cached = this.GetCachedSchemaObject(cacheKey, pattern, kind, schemaCacheDuration);
                    if (cached != null) {
                        bool hidden = mjD.l(cached.TB("IsHidden"));
                        if (!hidden || includeHidden) {
                            found.Add(cached);
                            names.Add(pattern.ToUpper());
                        }
                    }
                    if (found.h() <= 0) {
                        string scriptName;
                        string cacheTable;
                        if (kind == YS.View) {
                            scriptName = "sys_views.rsd";
                            cacheTable = "sys_views";
                        }
                        else {
                            scriptName = "sys_tables.rsd";
                            cacheTable = "sys_tables";
                        }
                        bool matched = false;
                        ItemList<XmlElementNode> local = this.FindSchemaObjects(kind, pattern);
                        using (ListCursor<XmlElementNode> cursor = local.q()) {
                            while (cursor.MoveNext()) {
                                XmlElementNode item = cursor.Current;
                                string name = item.TB("TableName");
                                bool hidden = mjD.l(item.TB("IsHidden"));
                                // Every object found is cached, hidden ones included, so later
                                // lookups can still serve callers that ask for hidden objects.
                                this.CacheSchemaObject(cacheKey, name, item, kind, schemaCacheDuration);
                                if (!hidden || includeHidden) {
                                    if (name != null && name.Length > 0) {
                                        found.Add(item);
                                        names.Add(name.ToUpper());
                                    }
                                }
                            }
                        }
                        // With a pattern, a local or embedded match makes the sys_ script
                        // unnecessary. Without a pattern, the script always runs to complete the
                        // list.
                        if (hasPattern) {
                            matched = names.Count > 0;
                        }
                        if (!matched && (XmlUtil.a(XmlUtil.x(GetSchemaLocation(), scriptName)) || GetProvider().R(scriptName))) {
                            string scriptPath = XmlUtil.x(GetSchemaLocation(), scriptName);
                            if (hasPattern) {
                                parameters.l("TableName", pattern);
                            }
                            ItemList<XmlElementNode> scriptResults = null;
                            Bw cache = null;
                            try {
                                if (this.IsCacheMetadataEnabled()) {
                                    cache = this.OpenCache(this.GetCacheProvider(), this.GetCacheConnectionString());
                                    try {
                                        scriptResults = this.LoadTableData(cache, cacheTable, pattern);
                                    } catch (Exception) {
                                        scriptResults = null;
                                    }
                                }
                                // An empty or failed read from the metadata cache falls through to
                                // the script. Its rows are then appended to the cache table
                                // without deleting earlier rows first.
                                if (scriptResults == null || scriptResults.h() < 1) {
                                    Nl statement = null;
                                    if (CommandRegistry.LegacyCommandTypes != null && CommandRegistry.LegacyCommandTypes.ContainsKey(scriptPath)) {
                                        statement = (Nl) mUm.O(CommandRegistry.LegacyCommandTypes.h(scriptPath));
                                    }
                                    if (statement == null) {
                                        scriptResults = ExecuteQuery(scriptPath, parameters, 0, YT.Schema);
                                    }
                                    else {
                                        scriptResults = ExecuteStatement(statement, parameters, 0, YT.Schema);
                                    }
                                    if (this.IsCacheMetadataEnabled()) {
                                        try {
                                            this.InsertTableData(cache, cacheTable, scriptResults);
                                        } catch (Exception) {
                                        }
                                    }
                                }
                            } finally {
                                this.CloseCache(cache);
                            }
                            using (ListCursor<XmlElementNode> cursor = scriptResults.q()) {
                                while (cursor.MoveNext()) {
                                    XmlElementNode item = cursor.Current;
                                    string name = item.TB("TableName");
                                    // Names already taken from local or embedded scripts are
                                    // skipped, so those definitions win over the script's rows.
                                    if (name != null && name.Length > 0 && !names.Contains(name.ToUpper())) {
                                        bool hidden = mjD.l(item.TB("IsHidden"));
                                        this.CacheSchemaObject(cacheKey, name, item, kind, schemaCacheDuration);
                                        if (!hidden || includeHidden) {
                                            names.Add(name);
                                            found.Add(item);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Sorting is on by default and can be turned off with the provider's
                    // SortTables flag.
                    if (CommandRegistry.Configuration.y("SortTables", true) && names.Count > 1) {
                        names.Sort();
                    }
                    string nameKey = "TableName";
                    foreach (string name in names) {
                        using (ListCursor<XmlElementNode> cursor = found.q()) {
                            while (cursor.MoveNext()) {
                                XmlElementNode item = cursor.Current;
                                string itemName = item.TB(nameKey);
                                if (!XmlUtil.Fp(itemName, name)) {
                                    continue;
                                }
                                // With a pattern, only items whose name also matches the pattern
                                // are emitted.
                                if (hasPattern && !XmlUtil.Fp(itemName, pattern)) {
                                    continue;
                                }
                                // Raw mode returns the source items; otherwise each becomes a
                                // standard table row with catalog, schema and properties,
                                // uppercased as configured.
                                if (returnRaw) {
                                    results.Add(item);
                                }
                                else {
                                    string schema = GetSchemaName();
                                    if (IsUpperCaseIdentifiers()) {
                                        if (itemName != null) {
                                            itemName = itemName.ToUpper();
                                        }
                                        if (schema != null) {
                                            schema = schema.ToUpper();
                                        }
                                    }
                                    results.Add(hS.O(GetCatalogName(), schema, itemName, kind, item.TB("Properties")));
                                }
                                break;
                            }
                        }
                        // With a pattern, the loop stops after the first name that produced a
                        // result.
                        if (hasPattern && results.h() > 0) {
                            break;
                        }
                    }
                } catch (Exception ex) {
                    message.TX("Error: " + XmlUtil.Ge(ex));
                    if (logQuery) {
                        Log(message.ToString(), 0);
                    }
                    throw;
                }
                long endTime = mfO.t();
                message.TX("Success: " + results.h() + " results (" + (endTime - startTime) + " ms)");
                if (logQuery) {
                    Log(message.ToString(), 1);
                }
                return results;
            }
        }
        public ItemList<XmlElementNode> GetAllSchemaObjects(YS kind) {
            return this.FindSchemaObjects(kind, null);
        }
        /// <summary>
        /// Kind All collects .rsb scripts; other kinds collect .rsd scripts whose methods map to
        /// that kind. Local files are read only when a location is set. Embedded provider scripts
        /// are added only when no local file matched the pattern, and names already found and SYS_
        /// scripts are skipped.
        /// </summary>
        public ItemList<XmlElementNode> FindSchemaObjects(YS kind, string pattern) {
            bool filterKind = kind != YS.All;
            ItemList<string> names = new ItemList<string>();
            ItemList<XmlElementNode> found = new ItemList<XmlElementNode>();
            ItemList<XmlElementNode> files = new ItemList<XmlElementNode>();
            if (this.GetLocation() != null && this.GetLocation() != "") {
                files = GetScriptFiles();
            }
            bool matched = false;
            bool hasPattern = !XmlUtil.te(pattern);
            for (int i = 0; i < files.h(); i++) {
                XmlElementNode file = files.t(i);
                string name = GetBaseName(file.TB("rsb:filename"));
                // Patterns match the file's base name exactly, ignoring case; for example, pattern
                // "accounts" matches Accounts.rsd.
                if (hasPattern && !name.ToLower().Equals(pattern.ToLower())) {
                    continue;
                }
                if (name != null && IsUpperCaseIdentifiers()) {
                    name = name.ToUpper();
                }
                bool isData = IsSchemaFile(file.TB("rsb:filename"));
                if (filterKind && isData) {
                    YS fileKind = ParseMethods(file.TB("rsb:methods"));
                    XmlElementNode entry = hk.b();
                    if (kind == fileKind) {
                        names.Add(name.ToUpper());
                        entry.HZ("TableName", name);
                        entry.HZ("Properties", file.TB("rsb:properties"));
                        found.Add(entry);
                    }
                }
                else if (!filterKind && !isData) {
                    XmlElementNode entry = hk.b();
                    names.Add(name.ToUpper());
                    entry.HZ("TableName", name);
                    entry.HZ("Properties", file.TB("rsb:properties"));
                    found.Add(entry);
                }
                // The first file matching the pattern ends the search, even when its kind did not
                // fit, which also suppresses the embedded search.
                if (hasPattern) {
                    matched = true;
                    break;
                }
            }
            if (!matched) {
                ItemList<XmlElementNode> embedded = GetEmbeddedScriptInfo(pattern);
                for (int i = 0; i < embedded.h(); i++) {
                    string embeddedName = embedded.t(i).TB("embeddedname");
                    string name = GetBaseName(embeddedName);
                    if (name != null && IsUpperCaseIdentifiers()) {
                        name = name.ToUpper();
                    }
                    if (names.Contains(GetBaseName(embeddedName.ToUpper()))) {
                        continue;
                    }
                    if (embeddedName.ToUpper().StartsWith("SYS_")) {
                        continue;
                    }
                    // The extension test is case-sensitive, relying on GetEmbeddedScriptInfo
                    // adding ".RSD" or ".RSB" in uppercase.
                    if (filterKind && embeddedName.EndsWith(".RSD")) {
                        XmlElementNode entry = hk.b();
                        YS scriptKind = ParseMethods(embedded.t(i).TB("info:methods"));
                        if (kind == scriptKind) {
                            names.Add(GetBaseName(embeddedName).ToUpper());
                            entry.HZ("TableName", name);
                            entry.HZ("Properties", embedded.t(i).TB("info:properties"));
                            found.Add(entry);
                        }
                    }
                    else if (!filterKind && !embeddedName.EndsWith(".RSD")) {
                        XmlElementNode entry = hk.b();
                        names.Add(GetBaseName(embeddedName).ToUpper());
                        entry.HZ("TableName", name);
                        entry.HZ("Properties", embedded.t(i).TB("info:properties"));
                        found.Add(entry);
                    }
                }
            }
            return found;
        }
        /// <summary>
        /// Runs each embedded script in info mode and tags the first info item with an embedded
        /// name. The name is info:name without spaces plus an uppercase extension that follows the
        /// script name; for example, info name "Sales Orders" from a script ending in ".RSD" gives
        /// "SalesOrders.RSD". A script that yields no info item raises ConnectionException, and
        /// with a pattern only the first matching script runs.
        /// </summary>
        private ItemList<XmlElementNode> GetEmbeddedScriptInfo(string pattern) {
            ValueMap parameters = new ValueMap();
            Nv scriptProvider = GetProvider();
            ItemList<XmlElementNode> infos = new ItemList<XmlElementNode>();
            string[] scripts = scriptProvider.l();
            parameters.l("@info", "1");
            bool hasPattern = !XmlUtil.te(pattern);
            for (int i = 0; i < scripts.Length; i++) {
                string script = scripts[i];
                string name = GetBaseName(script);
                if (hasPattern && !name.ToLower().Equals(pattern.ToLower())) {
                    continue;
                }
                ItemList<XmlElementNode> items = ExecuteQuery(script, parameters, 1, YT.Info);
                if (items.h() <= 0) {
                    throw eO.D("ConnectionException", "Unable to get the info item.", new object[0]);
                }
                XmlElementNode info = items.t(0);
                string embeddedName = info.TB("info:name");
                embeddedName = embeddedName.Replace(" ", "");
                if (script.EndsWith(".RSD")) {
                    embeddedName += ".RSD";
                }
                else {
                    embeddedName += ".RSB";
                }
                info.HZ("embeddedname", embeddedName);
                infos.Add(info);
                if (hasPattern) {
                    break;
                }
            }
            return infos;
        }
        private string GetBaseName(string fileName) {
            return Path.GetFileNameWithoutExtension(fileName);
        }
        /// <summary>
        /// No methods means View, and a single method must be GET, which also means View. A list
        /// must contain GET, and any list with more than one entry means Table; for example, "GET,
        /// POST" gives Table. A lone "POST" or a list without GET raises ConnectionException.
        /// </summary>
        private YS ParseMethods(string value) {
            ObjectList methods = new ObjectList();
            if (value == null || value == "") {
                return YS.View;
            }
            if (!value.Contains(",")) {
                if (TextSlice.a(value, "GET")) {
                    return YS.View;
                }
                throw eO.D("ConnectionException", "Invalid method {0} found in the script.", new object[] { value });
            }
            string[] parts = XmlUtil.R(value, true, ", ");
            for (int i = 0; i < parts.Length; i++) {
                methods.Add(parts[i].ToUpper());
            }
            if (!methods.Contains("GET")) {
                throw eO.D("ConnectionException", "Invalid method {0} found in the script.", new object[] { value });
            }
            if (methods.W() > 1) {
                return YS.Table;
            }
            return YS.View;
        }
        /// <summary>
        /// Uses the schema location's folder when a profile schema is active, otherwise the
        /// location's folder. Only .rsb and .rsd files not starting with sys_ are collected. Each
        /// one is then parsed so its header methods and properties can be attached for
        /// FindSchemaObjects.
        /// </summary>
        private ItemList<XmlElementNode> GetScriptFiles() {
            string profileSchema = GetProfileSchema();
            string directory;
            if (!XmlUtil.te(profileSchema)) {
                directory = XmlUtil.tG(this.GetSchemaLocation());
            }
            else {
                directory = XmlUtil.tG(this.GetLocation());
            }
            ItemList<XmlElementNode> files = new ItemList<XmlElementNode>();
            if (directory != null && !directory.Equals("")) {
                DirectoryInfo directoryInfo = new DirectoryInfo(directory);
                FileInfo[] entries = directoryInfo.GetFiles("*.*");
                for (int i = 0; i < entries.Length; i++) {
                    FileInfo entry = entries[i];
                    string lowerName = entry.Name.ToLower();
                    if ((lowerName.EndsWith(".rsb") || lowerName.EndsWith(".rsd")) && !lowerName.StartsWith("sys_")) {
                        XmlElementNode file = hk.b();
                        file.HZ("rsb:fullpath", entry.FullName);
                        file.HZ("rsb:filename", entry.Name);
                        files.Add(file);
                    }
                }
                using (ListCursor<XmlElementNode> cursor = files.q()) {
                    while (cursor.MoveNext()) {
                        XmlElementNode file = cursor.Current;
                        string path = file.TB("rsb:fullpath");
                        mSx script = new mSx(path);
                        script.l();
                        mOP header = script.N.D();
                        if (header != null) {
                            file.HZ("rsb:methods", header.F);
                            file.HZ("rsb:properties", header.bjo);
                        }
                    }
                }
            }
            return files;
        }
        /// <summary>
        /// Column schema in default mode, normalized for dynamic tables.
        /// </summary>
        public ItemList<XmlElementNode> GetColumnInfo(string table) {
            return this.GetColumnSchemaCached(table, hA.JS.Default);
        }
        /// <summary>
        /// Script-backed tables yield their INPUT columns, read with the "*=*" pattern so wildcard
        /// inputs are included. Dynamic tables yield one string parameter for each name in the
        /// provider's PseudoColumns list. Any other kind gives an empty list.
        /// </summary>
        public ItemList<XmlElementNode> GetParameterSchema(string table) {
            hf scriptKind = hS.I(this.GetSchemaLocation(), this.GetProvider(), table);
            ItemList<XmlElementNode> parameters = new ItemList<XmlElementNode>();
            if (scriptKind == hf.Script) {
                ItemList<XmlElementNode> columns = GetColumnsWithPattern(table, "*=*");
                using (ListCursor<XmlElementNode> cursor = columns.q()) {
                    while (cursor.MoveNext()) {
                        XmlElementNode column = cursor.Current;
                        string type = column.TB("info:type");
                        if ("INPUT".Equals(type.ToUpper())) {
                            parameters.Add(column);
                        }
                    }
                }
            }
            else if (scriptKind == hf.Dynamic) {
                if (table != null && this.IsUpperCaseIdentifiers()) {
                    table = table.ToUpper();
                }
                string pseudoColumns = CommandRegistry.Configuration.c("PseudoColumns");
                string[] names = XmlUtil.b(pseudoColumns, true, ',');
                for (int i = 0; i < names.Length; i++) {
                    string columnName = names[i];
                    if (columnName != null && this.IsUpperCaseIdentifiers()) {
                        columnName = columnName.ToUpper();
                    }
                    parameters.Add(hS.S(this.GetCatalogName(), this.GetSchemaName(), table, columnName, 0, "string", false, false));
                }
            }
            return parameters;
        }
        /// <summary>
        /// Mode 1 selects the raw column schema. Mode 0 and every other number select the default
        /// mode.
        /// </summary>
        public ItemList<XmlElementNode> GetColumnsForMode(string table, int mode) {
            hA.JS columnMode = hA.JS.Default;
            if (mode == 0) {
                columnMode = hA.JS.Default;
            }
            else if (mode == 1) {
                columnMode = hA.JS.Raw;
            }
            return this.GetColumnSchemaCached(table, columnMode);
        }
        /// <summary>
        /// Excludes hidden columns and logs the query.
        /// </summary>
        public ItemList<XmlElementNode> GetColumnSchemaCached(string table, hA.JS mode) {
            return LoadColumnSchema(table, mode, false, true);
        }
        /// <summary>
        /// Serialized per table through GetTableLock. Cached raw columns are used when present.
        /// Otherwise they come from sys_tablecolumns for dynamic tables or from the table script,
        /// and are cached. Raw mode returns them unchanged, while default mode rebuilds dynamic
        /// columns on every call and returns script columns as they are. An empty result raises
        /// ConnectionException, which is logged and rethrown.
        /// </summary>
        public ItemList<XmlElementNode> LoadColumnSchema(string table, hA.JS mode, bool includeHidden, bool logQuery) {
            object tableLock = this.GetTableLock(table);
            lock (tableLock) {
                TextBuilder message = new TextBuilder();
                message.TX("Executed column schema query: [" + table + "]. ");
                long startTime = mfO.t();
                ItemList<XmlElementNode> result = null;
                ItemList<XmlElementNode> normalized = new ItemList<XmlElementNode>();
                ItemList<XmlElementNode> columns = new ItemList<XmlElementNode>();
                try {
                    hf scriptKind = hS.I(this.GetSchemaLocation(), this.GetProvider(), table);
                    // The shared caches are handed 7200 before each lookup, whatever the
                    // configured schema cache duration is.
                    this.ExpireCaches(7200);
                    columns = this.GetCachedColumns(cacheKey, table, schemaCacheDuration);
                    if (columns != null) {
                        normalized = columns;
                    }
                    else {
                        if (scriptKind == hf.Dynamic) {
                            columns = GetTableColumns(table);
                        }
                        else if (scriptKind == hf.Script) {
                            columns = this.GetColumns(table);
                        }
                        this.CacheColumns(cacheKey, table, columns, schemaCacheDuration);
                    }
                    if (mode == hA.JS.Raw) {
                        result = columns;
                    }
                    else {
                        if (scriptKind == hf.Dynamic) {
                            normalized = this.BuildColumnSchema(table, columns, includeHidden);
                        }
                        else if (scriptKind == hf.Script) {
                            normalized = columns;
                        }
                        result = normalized;
                    }
                    // The raw columns are also recorded on the active command under the lowercased
                    // table name.
                    if (this.currentCommand != null) {
                        this.currentCommand.o.u(table.ToLower(), columns);
                    }
                    if (result.h() <= 0) {
                        throw eO.D("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[] { table });
                    }
                } catch (Exception ex) {
                    message.TX("Error: " + XmlUtil.Ge(ex));
                    if (logQuery) {
                        Log(message.ToString(), 0);
                    }
                    throw;
                }
                long endTime = mfO.t();
                message.TX("Success: " + result.h() + " results (" + (endTime - startTime) + " ms)");
                if (logQuery) {
                    Log(message.ToString(), 1);
                }
                return result;
            }
        }
        /// <summary>
        /// Returns one row per column that is a key or has a reference. A reference must have the
        /// form "table.column"; for example, "Accounts.Id" gives ReferencedTableName "Accounts" and
        /// ReferencedColumnName "Id". The form is checked before columns are skipped, so a
        /// malformed reference fails even on a non-key column.
        /// </summary>
        public ItemList<XmlElementNode> GetForeignKeys(string table, hA.JS mode) {
            ItemList<XmlElementNode> columns = this.GetColumnSchemaCached(table, mode);
            ItemList<XmlElementNode> keys = new ItemList<XmlElementNode>();
            for (int i = 0; i < columns.h(); i++) {
                XmlElementNode column = columns.t(i);
                bool isKey = XmlUtil.z(column.TB("IsKey"), false);
                string reference = column.TB("References");
                bool hasReference = !XmlUtil.te(reference);
                if (hasReference && reference.IndexOf('.') == -1) {
                    throw eO.D("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[] { reference });
                }
                if (!isKey && !hasReference) {
                    continue;
                }
                XmlElementNode key = hk.b();
                key.HZ("BaseCatalogName", column.TB("BaseCatalogName"));
                key.HZ("BaseSchemaName", column.TB("BaseSchemaName"));
                key.HZ("TableName", column.TB("TableName"));
                key.HZ("ColumnName", column.TB("ColumnName"));
                key.HZ("IsKey", column.TB("IsKey"));
                if (hasReference) {
                    key.HZ("IsForeignKey", "True");
                    key.HZ("References", reference);
                    key.HZ("ReferencedTableName", XmlUtil.Fx(reference, '.')[0]);
                    key.HZ("ReferencedColumnName", XmlUtil.Fx(reference, '.')[1]);
                }
                keys.Add(key);
            }
            return keys;
        }
        /// <summary>
        /// Builds standard column rows from raw dynamic columns. Scale is read from DECIMAL_DIGITS,
        /// then NumericScale, then scale, and nullability from IsNullable, then IS_NULLABLE. The
        /// per-column table name and base attributes are used only when the provider supports
        /// multiple schemas. Hidden columns, including those hidden by normalizeschema, are dropped
        /// unless includeHidden is true.
        /// </summary>
        public ItemList<XmlElementNode> BuildColumnSchema(string table, ItemList<XmlElementNode> columns, bool includeHidden) {
            ItemList<XmlElementNode> result = new ItemList<XmlElementNode>();
            int ordinal = 0;
            bool multipleSchemas = CommandRegistry.Configuration.p("SupportsMultipleSchemas");
            bool normalize = this.IsNormalizeSchema();
            for (int i = 0; i < columns.h(); i++) {
                XmlElementNode column = columns.t(i);
                string dataType = column.TB("SystemDataType");
                dataType = MapIgnoredType(dataType);
                string scale = column.TB("DECIMAL_DIGITS");
                if (scale == null) {
                    scale = column.TB("NumericScale");
                }
                if (scale == null) {
                    scale = column.TB("scale");
                }
                string size = column.TB("ColumnSize");
                size = NormalizeColumnSize(size, dataType);
                scale = NormalizeScale(size, scale, dataType);
                string nullable = column.TB("IsNullable");
                if (nullable == null) {
                    nullable = column.TB("IS_NULLABLE");
                }
                string tableName;
                if (multipleSchemas) {
                    tableName = column.TB("TableName");
                    if (XmlUtil.te(tableName)) {
                        tableName = table;
                    }
                }
                else {
                    tableName = table;
                }
                string ownedByDb = column.TB("IsOwnedByDB");
                bool hidden = XmlUtil.z(column.TB("IsHidden"), false);
                if (!hidden && normalize) {
                    string normalizedFlag = column.TB("Normalized");
                    if (!(XmlUtil.te(normalizedFlag) || XmlUtil.z(normalizedFlag, true))) {
                        hidden = true;
                    }
                }
                if (!includeHidden && hidden) {
                    continue;
                }
                string columnName = column.TB("ColumnName");
                if (this.IsUpperCaseIdentifiers()) {
                    if (columnName != null) {
                        columnName = columnName.ToUpper();
                    }
                    if (tableName != null) {
                        tableName = tableName.ToUpper();
                    }
                }
                XmlElementNode schemaColumn = hS.o(GetCatalogName(), GetSchemaName(), tableName, columnName, size, ordinal++, dataType, XmlUtil.z(column.TB("IsKey"), false), XmlUtil.z(column.TB("IsReadOnly"), false), nullable, column.TB("Description"), column.TB("Properties"), scale, XmlUtil.z(column.TB("IsDBGenerated"), false), ownedByDb, hidden);
                if (multipleSchemas) {
                    CopyAttribute(column, schemaColumn, "TableName");
                    CopyAttribute(column, schemaColumn, "BaseColumnName");
                    CopyAttribute(column, schemaColumn, "BaseCatalogName");
                    CopyAttribute(column, schemaColumn, "BaseSchemaName");
                    CopyAttribute(column, schemaColumn, "BaseTableName");
                }
                schemaColumn.HZ("References", column.TB("References"));
                result.Add(schemaColumn);
            }
            return result;
        }
        /// <summary>
        /// Copies the attribute only when the source has it, so a missing value never overwrites
        /// the target.
        /// </summary>
        private static void CopyAttribute(XmlElementNode source, XmlElementNode target, string name) {
            string value = source.TB(name);
            if (value != null) {
                target.HZ(name, value);
            }
        }
        /// <summary>
        /// Reads cached rows for the table from the metadata cache database first, when that is
        /// enabled. If nothing is cached and the connection is not offline, it runs
        /// sys_tablecolumns with the TableName parameter. Offline with an empty cache gives an
        /// empty list, which makes LoadColumnSchema fail.
        /// </summary>
        public ItemList<XmlElementNode> GetTableColumns(string table) {
            ItemList<XmlElementNode> columns = new ItemList<XmlElementNode>();
            string scriptName = "sys_tablecolumns.rsd";
            string scriptPath = XmlUtil.x(GetSchemaLocation(), scriptName);
            ValueMap parameters = new ValueMap();
            parameters.l("TableName", table);
            Bw cache = null;
            try {
                if (this.IsCacheMetadataEnabled()) {
                    cache = this.OpenCache(this.GetCacheProvider(), this.GetCacheConnectionString());
                    try {
                        columns = this.LoadTableData(cache, "sys_tablecolumns", table);
                    } catch (Exception) {
                    }
                    if (columns == null) {
                        columns = new ItemList<XmlElementNode>();
                    }
                }
                if (columns.h() == 0 && !this.IsOffline()) {
                    Nl statement = null;
                    if (CommandRegistry.LegacyCommandTypes != null && CommandRegistry.LegacyCommandTypes.ContainsKey(scriptPath)) {
                        statement = (Nl) mUm.O(CommandRegistry.LegacyCommandTypes.h(scriptPath));
                    }
                    if (statement == null) {
                        columns = ExecuteQuery(scriptPath, parameters, 0, YT.Schema);
                    }
                    else {
                        columns = ExecuteStatement(statement, parameters, 0, YT.Schema);
                    }
                    // Each row is stamped with a tablename attribute so that LoadTableData can
                    // later select this table's rows, and the earlier rows are replaced.
                    if (this.IsCacheMetadataEnabled()) {
                        using (ListCursor<XmlElementNode> cursor = columns.q()) {
                            while (cursor.MoveNext()) {
                                cursor.Current.HZ("tablename", table);
                            }
                        }
                        try {
                            this.SaveTableData(cache, "sys_tablecolumns", columns, table);
                        } catch (Exception) {
                        }
                    }
                }
            } finally {
                this.CloseCache(cache);
            }
            return columns;
        }
        /// <summary>
        /// Runs sys_disconnect when available. A failure is logged at level 0 and swallowed, and
        /// the method returns before the success message. Without a script, only the success line
        /// is logged, at level 4.
        /// </summary>
        private void RunDisconnectScript() {
            TextBuilder message = new TextBuilder();
            message.TX("Executed sys_disconnect: ");
            long startTime = mfO.t();
            string scriptName = "sys_disconnect.rsd";
            Nv scriptProvider = this.GetProvider();
            if (XmlUtil.a(XmlUtil.x(GetSchemaLocation(), scriptName)) || scriptProvider.R(scriptName)) {
                string scriptPath = XmlUtil.x(GetSchemaLocation(), scriptName);
                ValueMap parameters = new ValueMap();
                Nl statement = null;
                if (CommandRegistry.LegacyCommandTypes != null && CommandRegistry.LegacyCommandTypes.ContainsKey(scriptPath)) {
                    statement = (Nl) mUm.O(CommandRegistry.LegacyCommandTypes.h(scriptPath));
                }
                try {
                    if (statement == null) {
                        ExecuteQuery(scriptPath, parameters, 0, YT.Disconnect);
                    }
                    else {
                        ExecuteStatement(statement, parameters, 0, YT.Disconnect);
                    }
                } catch (Exception ex) {
                    message.TX(" Error: " + XmlUtil.Ge(ex));
                    Log(message.ToString(), 0);
                    return;
                }
            }
            long endTime = mfO.t();
            message.TX("Success: (" + (endTime - startTime) + " ms)");
            Log(message.ToString(), 4);
        }
        /// <summary>
        /// Accepts null, since OpenCache returns null on failure.
        /// </summary>
        private void CloseCache(Bw cache) {
            if (cache != null) {
                cache.c();
            }
        }
        /// <summary>
        /// Returns false for a missing cache, table name or row list. The table name is cased like
        /// the stored identifiers and its quotes are doubled. If the cache table exists, that
        /// table's old rows are deleted before InsertTableData adds the new ones. Any failure gives
        /// false.
        /// </summary>
        protected internal bool SaveTableData(Bw cache, string cacheTable, ItemList<XmlElementNode> rows, string table) {
            bool saved = false;
            if (cache == null || rows == null || rows.h() == 0 || cacheTable == null || cacheTable.Equals("")) {
                return saved;
            }
            if (GetBooleanSetting("storesuppercaseidentifiers", false)) {
                table = table.ToUpper();
            }
            if (GetBooleanSetting("storeslowercaseidentifiers", false)) {
                table = table.ToLower();
            }
            try {
                if (BA.h(cache, cacheTable)) {
                    if (table != null && table.Length > 0) {
                        table = "tablename = '" + table.Replace("'", "''") + "'";
                    }
                    string statement = XmlUtil.Fj("DELETE FROM {0} WHERE ({1})", new string[] { cache.t(cacheTable), table });
                    BA.O(cache, statement);
                }
                saved = this.InsertTableData(cache, cacheTable, rows);
            } catch (Exception) {
                saved = false;
            }
            return saved;
        }
        /// <summary>
        /// The columns come from the first row's attributes, each declared as a string of size
        /// 2000. Numbered parameters use the cache's prefix; for example, attributes TableName and
        /// IsHidden with prefix P give "INSERT INTO t (TableName,IsHidden) VALUES (Pp1,Pp2)". The
        /// table is created when missing, and each row's values are bound in the same attribute
        /// order. Returns true only when every row was inserted.
        /// </summary>
        private bool InsertTableData(Bw cache, string cacheTable, ItemList<XmlElementNode> rows) {
            if (GetBooleanSetting("storesuppercaseidentifiers", false)) {
                cacheTable = cacheTable.ToUpper();
            }
            else if (GetBooleanSetting("storeslowercaseidentifiers", false)) {
                cacheTable = cacheTable.ToLower();
            }
            bool inserted = false;
            string parameterPrefix = cache.qn();
            int parameterIndex = 1;
            if (cache == null || rows == null || rows.h() == 0 || cacheTable == null || cacheTable.Equals("")) {
                return inserted;
            }
            try {
                string columnDefinitions = "";
                string columnNames = "";
                string parameterNames = "";
                ObjectList names = new ObjectList();
                string[] attributes = rows.t(0).vC();
                for (int i = 0; i < attributes.Length; i++) {
                    string attribute = attributes[i];
                    if (!columnNames.Equals("")) {
                        columnDefinitions += ",";
                        columnNames += ",";
                        parameterNames += ",";
                    }
                    names.Add(attribute);
                    columnDefinitions = columnDefinitions + cache.t(attribute) + " " + cache.f("string", 2000);
                    columnNames += cache.t(attribute);
                    parameterNames = parameterNames + parameterPrefix + "p" + parameterIndex++;
                }
                string insert = "INSERT INTO " + cache.t(cacheTable) + " (" + columnNames + ") VALUES (" + parameterNames + ")";
                string create = "CREATE TABLE " + cache.t(cacheTable) + " (" + columnDefinitions + ")";
                if (!BA.h(cache, cacheTable)) {
                    BA.O(cache, create);
                }
                using (ListCursor<XmlElementNode> cursor = rows.q()) {
                    while (cursor.MoveNext()) {
                        XmlElementNode row = cursor.Current;
                        ObjectList values = new ObjectList();
                        for (int j = 0; j < names.W(); j++) {
                            string name = (string) names.t(j);
                            values.Add(row.TB(name));
                        }
                        BA.G(cache, insert, values);
                    }
                }
                inserted = true;
            } catch (Exception) {
                if (cache != null) {
                    BA.c(cache, cacheTable);
                }
            }
            return inserted;
        }
        /// <summary>
        /// Returns null, which callers treat as a cache miss, when the cache or the cache table
        /// name is missing. Names are cased like the stored identifiers. A table name limits the
        /// read to rows whose tablename equals it. Null and DBNull values become "". Any failure
        /// gives an empty list and passes the table to BA.c.
        /// </summary>
        private ItemList<XmlElementNode> LoadTableData(Bw cache, string cacheTable, string table) {
            ItemList<XmlElementNode> rows = new ItemList<XmlElementNode>();
            if (cacheTable == null || cacheTable.Length == 0 || cache == null) {
                return null;
            }
            if (table == null) {
                table = "";
            }
            if (GetBooleanSetting("storesuppercaseidentifiers", false)) {
                cacheTable = cacheTable.ToUpper();
                table = table.ToUpper();
            }
            else if (GetBooleanSetting("storeslowercaseidentifiers", false)) {
                cacheTable = cacheTable.ToLower();
                table = table.ToLower();
            }
            try {
                if (BA.h(cache, cacheTable)) {
                    if (table.Length > 0) {
                        table = cache.t("tablename") + "= '" + table.Replace("'", "''") + "'";
                    }
                    string query = BA.c(cache, cacheTable, table);
                    cache.I(query, false);
                    cache.qA();
                    while (cache.qg()) {
                        mAN data = new mAN();
                        mOU row = new mOU(data);
                        row.G(true);
                        XmlElementNode node = row;
                        int count = cache.qD();
                        for (int i = 0; i < count; i++) {
                            object value = cache.x(i);
                            if (value == null || value == DBNull.Value) {
                                value = "";
                            }
                            node.HZ(cache.N(i), value.ToString());
                        }
                        rows.Add(row);
                    }
                }
            } catch (Exception) {
                rows.Clear();
                try {
                    BA.c(cache, cacheTable);
                } catch (Exception) {
                }
            }
            return rows;
        }
        /// <summary>
        /// Any failure to open gives null, and every caller falls back to running the script.
        /// </summary>
        private Bw OpenCache(string cacheProvider, string connection) {
            Bw cache = null;
            try {
                cache = BA.k(cacheProvider, connection, BuildCacheOptions());
            } catch (Exception) {
                cache = null;
            }
            return cache;
        }
        /// <summary>
        /// Logs the outcome at level 0 on failure and level 1 on success, followed by the
        /// connection string with secret values masked. The original exception is rethrown.
        /// </summary>
        public void OpenConnection() {
            TextBuilder message = new TextBuilder();
            try {
                this.InitializeConnection();
            } catch (Exception) {
                message.TX("Failed to open EvdezaCRM connection. Version: [15.0.5816.0].");
                if (!XmlUtil.te(edition)) {
                    message.TX(" Edition: [" + this.edition + "].");
                }
                Log(message.ToString(), 0);
                Log("Connection String: " + this.BuildSettingsString(false, true), 0);
                throw;
            }
            message.TX("Opened EvdezaCRM connection. Version: [15.0.5816.0].");
            if (!XmlUtil.te(edition)) {
                message.TX(" Edition: [" + this.edition + "].");
            }
            Log(message.ToString(), 1);
            Log("Connection String: " + this.BuildSettingsString(false, true), 1);
        }
        /// <summary>
        /// The order of steps matters. Setting groups load before logging, so log settings inside
        /// them take effect, while the runtime settings file loads after logging and cannot change
        /// it. The session exists before dynamic properties, whose sys_connect query needs it. The
        /// cache key is built only once all settings are in. The connection registers itself, is
        /// marked open and makes sure a user connection id is set.
        /// </summary>
        public void InitializeConnection() {
            this.ValidateLocation();
            this.contextFactory = new hA(this);
            this.oauthManager = new hq(this);
            this.LoadSettingGroups();
            XmlUtil.x(this.GetStringSetting("ClientCulture", ""));
            this.InitializeLogging();
            this.LoadRuntimeSettings();
            this.InitializeSession();
            this.LoadDynamicProperties();
            string cacheProvider = GetCacheProvider();
            string cacheConnection = GetCacheConnectionString();
            // A provider other than SQLite has no derived default, so an explicit cache connection
            // is required.
            if (!TextSlice.a(cacheProvider, "Community.CsharpSqlite.SQLiteClient.SqliteConnection") && XmlUtil.te(cacheConnection)) {
                throw eO.D("ConnectionException", "The Cache Connection property was not set.", new object[0]);
            }
            if (!XmlUtil.te(cacheConnection)) {
                this.Database = CreateDatabase();
            }
            cacheKey = this.BuildConnectionString(true);
            this.Processor = new hw(this);
            string queryProcessor = CommandRegistry.Configuration.c("QueryProcessor");
            if (!queryProcessor.Equals("")) {
                this.b = Bf.R().M(settings);
                this.b.V(this);
                this.b.beb = this;
                this.b.c();
            }
            // A failed pooled connect is ignored only when OpenConnectionInQuiet is set.
            if (CommandRegistry.Configuration.p("UseConnectionPooling")) {
                try {
                    this.OpenPooledConnection();
                } catch (Exception) {
                    if (!this.GetBooleanSetting("OpenConnectionInQuiet", false)) {
                        throw;
                    }
                }
            }
            this.EnsureCatalog();
            this.EnsureSchema();
            // querycache must be an integer; only a positive value attaches a query cache, reusing
            // an existing one for the same cache key.
            string queryCacheValue = this.GetSetting("querycache");
            if (queryCacheValue != null && queryCacheValue.Length > 0) {
                this.queryCacheDuration = 0;
                try {
                    this.queryCacheDuration = int.Parse(queryCacheValue);
                } catch (Exception) {
                    throw eO.D("ConnectionException", "The QueryCache property requires a numeric value.", new object[0]);
                }
                if (queryCacheDuration > 0) {
                    this.QueryCache = Yh.S(cacheKey);
                    if (this.QueryCache == null) {
                        this.QueryCache = Yh.O(this.cacheKey);
                    }
                }
            }
            string schemaCacheValue = this.GetSetting("schemacacheduration");
            if (schemaCacheValue != null && schemaCacheValue.Length > 0) {
                this.schemaCacheDuration = 0;
                try {
                    this.schemaCacheDuration = int.Parse(schemaCacheValue);
                } catch (Exception) {
                    throw eO.D("ConnectionException", "The SchemaCacheDuration property requires an integer value.", new object[0]);
                }
            }
            // The empty- and null-value modes keep their field defaults unless the settings name
            // them.
            if (this.settings.ContainsKey("emptyvaluemode")) {
                this.emptyValueMode = YB.t(settings.h("emptyvaluemode"));
            }
            if (this.settings.ContainsKey("nullvaluemode")) {
                this.nullValueMode = YB.R(settings.h("nullvaluemode"));
            }
            string maxConnections = settings.h("maxconnections");
            if (maxConnections != null && maxConnections.Length > 0) {
                try {
                    int limit = int.Parse(maxConnections);
                    eg.D(limit);
                } catch (Exception) {
                    throw eO.D("ConnectionException", "The MaxConnections property requires an integer value.", new object[0]);
                }
            }
            this.RegisterFunctions();
            bool useOAuthForSchema = CommandRegistry.Configuration.p("UseOAuthForSchemaQuery");
            if (this.oauthManager.q() && useOAuthForSchema) {
                this.oauthManager.W();
                Log("_persist_oauthaccesstoken: [*****], _persist_oauthaccesstokensecret: [*****], _persist_token_timestamp: [" + this.GetSetting("_persist_token_timestamp") + "], _persist_oauthexpiresin: [" + this.GetSetting("_persist_oauthexpiresin") + "], _persist_oauthrefreshtoken: [*****]", 5);
            }
            eg.W().c(this.connectionKey, this);
            isOpen = true;
            // ResetState replaces the settings table, so a connection opened again after release
            // needs a new id.
            if (this.GetSetting("_userconnection") == null) {
                this.SetConnectionProperty("_userconnection", NextConnectionId());
            }
        }
        /// <summary>
        /// Acts only when no catalog is set. It takes the first row's name from sys_catalogs,
        /// ignoring any failure, or a built-in default, and stores it under the provider's
        /// CatalogProperty name or "catalog".
        /// </summary>
        private void EnsureCatalog() {
            string catalog = null;
            if (XmlUtil.te(GetCatalogName())) {
                ItemList<XmlElementNode> catalogs = null;
                try {
                    catalogs = RunSysScript("sys_catalogs.rsd", null);
                } catch (Exception) {
                }
                if (catalogs != null && catalogs.h() > 0) {
                    catalog = catalogs.t(0).TB("name");
                }
                else {
                    catalog = "EvdeFen";
                }
            }
            if (catalog != null) {
                string propertyName = "catalog";
                string catalogProperty = CommandRegistry.Configuration.c("CatalogProperty");
                if (!XmlUtil.te(catalogProperty)) {
                    propertyName = catalogProperty;
                }
                this.SetConnectionProperty(propertyName.ToLower(), catalog);
            }
        }
        /// <summary>
        /// Acts only when no schema is set. It takes the first row's name from sys_schemas,
        /// ignoring any failure, or the same built-in default GetProvider uses, and stores it under
        /// the provider's SchemaProperty name or "schema".
        /// </summary>
        private void EnsureSchema() {
            string schema = null;
            if (XmlUtil.te(this.GetSchemaName())) {
                ItemList<XmlElementNode> schemas = null;
                try {
                    schemas = this.RunSysScript("sys_schemas.rsd", null);
                } catch (Exception) {
                }
                if (schemas != null && schemas.h() > 0) {
                    schema = schemas.t(0).TB("name");
                }
                else {
                    schema = "EvdezaCRM";
                }
            }
            if (schema != null) {
                string propertyName = "schema";
                string schemaProperty = CommandRegistry.Configuration.c("SchemaProperty");
                if (!XmlUtil.te(schemaProperty)) {
                    propertyName = schemaProperty;
                }
                this.SetConnectionProperty(propertyName.ToLower(), schema);
            }
        }
        /// <summary>
        /// A missing cachedbtype means Generic, and an unrecognized value raises
        /// ConnectionException listing the accepted names.
        /// </summary>
        private vI GetCacheDbType() {
            string value = settings.h("cachedbtype");
            if (value == null || value.Length <= 0) {
                return vI.Generic;
            }
            if (TextSlice.a(value, "MySQL")) {
                return vI.MySQL;
            }
            if (TextSlice.a(value, "SQLServer")) {
                return vI.SQLServer;
            }
            if (TextSlice.a(value, "Oracle")) {
                return vI.Oracle;
            }
            if (TextSlice.a(value, "PostgreSQL")) {
                return vI.PostgreSQL;
            }
            if (TextSlice.a(value, "Generic")) {
                return vI.Generic;
            }
            throw eO.D("ConnectionException", "The value for Cache DB Type was not recognized: [{0}]. Possible values are 'MySQL', 'SQLServer', 'Oracle' and 'Generic'.", new object[] { value });
        }
        /// <summary>
        /// Without tempdblocation, the database lives in memory at ":memory:". The options turn off
        /// the flag that BuildCacheOptions sets from EnforcePrimaryKeys. Failures are logged at
        /// level 3 and raised as ConnectionException.
        /// </summary>
        internal BS CreateTempDatabase() {
            string location = this.GetSetting("tempdblocation");
            try {
                if (location == null || location.Length <= 0) {
                    location = ":memory:";
                }
                this.TempDatabase = new BS("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + location);
                vD options = new vD();
                options.z(false);
                this.TempDatabase.V(options);
                this.TempDatabase.c();
            } catch (Exception ex) {
                Log("Temp database creation failed. Error: " + XmlUtil.Ge(ex), 3);
                throw eO.D("ConnectionException", "Temp database creation failed. Error: {0}", new object[] { XmlUtil.Ge(ex) });
            }
            Log("Temp database created successfully.", 3);
            return this.TempDatabase;
        }
        /// <summary>
        /// SCOPE_IDENTITY is always registered; the extra registration runs only when
        /// supportenhancedsql is on.
        /// </summary>
        private void RegisterFunctions() {
            this.functionRegistry = new ex(this);
            this.functionRegistry.t("SCOPE_IDENTITY", new eI(this));
            if (IsEnhancedSqlSupported()) {
                this.functionRegistry.t();
            }
        }
        /// <summary>
        /// The connection is removed from the global registry in the finally block, even if
        /// resetting its state throws.
        /// </summary>
        public void ReleaseResources() {
            try {
                this.provider = null;
                this.ResetState();
                this.isOpen = false;
            } finally {
                eg.W().h(this.connectionKey);
            }
        }
        /// <summary>
        /// Disconnects and releases only an open connection; a failure is logged and rethrown. The
        /// closing message is logged even when the connection was not open. The file log is then
        /// closed and logName cleared, so later Log calls skip the file.
        /// </summary>
        public void CloseConnection() {
            try {
                if (isOpen) {
                    this.RunDisconnectScript();
                    this.ReleaseResources();
                }
            } catch (Exception ex) {
                Log("Failed to close EvdezaCRM connection. " + XmlUtil.Ge(ex), 0);
                throw;
            }
            Log("Closed EvdezaCRM connection.", 1);
            mUc.j(logName);
            logName = null;
        }
        /// <summary>
        /// Replacing the settings table means a released connection loses every property, including
        /// the catalog, schema and cache settings.
        /// </summary>
        protected internal virtual void ResetState() {
            this.CloseResources();
            if (this.b != null) {
                this.b.O();
            }
            this.settings = new LookupTable<string, string>();
        }
        /// <summary>
        /// Closes the active context, the server database, the cache database, the processor and
        /// the temp database in that order. A temp database that fails to close is logged at level
        /// 3 and rethrown as a plain Exception.
        /// </summary>
        protected internal void CloseResources() {
            if (this.activeContext != null) {
                this.activeContext.dd();
                this.activeContext = null;
            }
            if (ServerDatabase != null) {
                ServerDatabase.O();
            }
            if (Database != null) {
                Database.j();
            }
            if (Processor != null) {
                Processor.D();
            }
            if (TempDatabase != null) {
                try {
                    TempDatabase.O();
                } catch (Exception ex) {
                    Log("Temp database failed to close. Error: " + XmlUtil.Ge(ex), 3);
                    throw new Exception(eO.O("Temp database creation failed. Error: {0}", new object[] { XmlUtil.Ge(ex) }));
                }
                Log("Temp database closed successfully.", 3);
            }
        }
        public void SetContext(kR context) {
            this.activeContext = context;
        }
        /// <summary>
        /// Returns an empty list when there is no last query or no last results. When the query is
        /// empty or matches the last one, verbosity is 5 or more and a log file is set, the
        /// attributes of the last row are logged as a summary before returning.
        /// </summary>
        public ItemList<XmlElementNode> GetRecentResults(string query) {
            if (XmlUtil.te(lastQuery) || lastResults == null || lastResults.h() <= 0) {
                return new ItemList<XmlElementNode>();
            }
            bool differentQuery = query != null && !query.Equals("") && !TextSlice.a(query, lastQuery);
            if (!differentQuery && GetVerbosity() >= 5 && !XmlUtil.te(this.GetLogFile())) {
                try {
                    string summary = "";
                    XmlElementNode last = lastResults.t(lastResults.h() - 1);
                    string[] names = last.vC();
                    for (int i = 0; i < names.Length; i++) {
                        if (summary.Length > 0) {
                            summary += " ; ";
                        }
                        summary = summary + names[i] + " : " + last.HK(names[i], 0);
                    }
                    Log("[LastResults] " + summary + "\r\n", 5);
                } catch (XmlBuildException) {
                }
            }
            return lastResults;
        }
        public ItemList<XmlElementNode> GetLastResults() {
            return lastResults;
        }
        public void SetLastResults(string query, ItemList<XmlElementNode> results) {
            this.lastQuery = query;
            this.lastResults = results;
        }
        /// <summary>
        /// context.m holds the page to fetch. After the fetch it takes the new currentPage, which
        /// is null when no further page exists.
        /// </summary>
        public ItemList<XmlElementNode> FetchPage(kR context) {
            ItemList<XmlElementNode> results = new ItemList<XmlElementNode>();
            if (context.m != null) {
                results = ExecutePage(context.m);
                context.m = this.currentPage;
            }
            return results;
        }
        /// <summary>
        /// Makes the page and its command current, then runs the page script as a query. GETDELETED
        /// is used when the command's query carries lV(). Afterwards the paging state is saved from
        /// the last row or cleared when the result is empty, and progress is logged. Errors are
        /// logged at level 0 and rethrown.
        /// </summary>
        public ItemList<XmlElementNode> ExecutePage(hR page) {
            if (page == null) {
                return new ItemList<XmlElementNode>();
            }
            this.currentPage = page;
            this.currentCommand = this.currentPage.S;
            TextBuilder message = new TextBuilder();
            ItemList<XmlElementNode> results = null;
            try {
                int method = 0;
                if (this.currentPage.S != null && this.currentPage.S.V() != null && this.currentPage.S.V().lV() != null) {
                    method = 4;
                }
                results = ExecuteQuery(this.currentPage.g, this.currentPage.K, method, YT.Query);
                if (results.h() > 0) {
                    XmlElementNode lastRow = results.t(results.h() - 1);
                    this.SavePagingState(lastRow, this.currentPage.K, this.currentPage.g, this.currentPage.S);
                }
                else {
                    this.ClearPagingState();
                }
            } catch (Exception ex) {
                message.TX("Error: " + XmlUtil.Ge(ex));
                Log(message.ToString(), 0);
                throw;
            }
            this.LogPageProgress(0, results.h());
            return results;
        }
        internal kR CreateContext(vA query, ItemList<Ym> parameters) {
            return this.contextFactory.D(query, parameters);
        }
        /// <summary>
        /// Creates the metadata folder if needed. A cache.db last accessed more than 30 minutes ago
        /// is deleted, with the open database closed first so it does not hold the file; for
        /// example, a file last accessed 45 minutes ago is removed and recreated. Its access time
        /// is then refreshed.
        /// </summary>
        internal void EnsureMetadataFile() {
            string directory = Yg.b();
            DirectoryInfo directoryInfo = new DirectoryInfo(directory);
            if (!directoryInfo.Exists) {
                try {
                    directoryInfo.Create();
                } catch (Exception ex) {
                    throw eO.D("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { ex.Message });
                }
            }
            string path = Path.Combine(directory, "cache.db");
            FileInfo file = new FileInfo(path);
            if (file.Exists && DateTime.Now.Subtract(file.LastAccessTime).TotalMinutes > 30) {
                if (MetadataDatabase != null) {
                    MetadataDatabase.O();
                    MetadataDatabase = null;
                }
                try {
                    file.Delete();
                } catch (Exception ex) {
                    throw eO.D("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { ex.Message });
                }
            }
            if (MetadataDatabase == null) {
                MetadataDatabase = new BS(vN.W.l(), "data source=file:" + path);
            }
            file = new FileInfo(path);
            if (file.Exists) {
                file.LastAccessTime = DateTime.Now;
            }
        }
        /// <summary>
        /// Does nothing without a metadata database or when its t() check is true. It stores column
        /// schemas for every table with flag false and every view with flag true, then the
        /// parameters of every object from GetAllTables. Names are collected before the column
        /// queries run.
        /// </summary>
        internal void RefreshMetadata() {
            if (this.MetadataDatabase == null || this.MetadataDatabase.t()) {
                return;
            }
            this.MetadataDatabase.z();
            ItemList<string> tableNames = new ItemList<string>();
            ItemList<XmlElementNode> tables = this.GetTables(null);
            using (ListCursor<XmlElementNode> cursor = tables.q()) {
                while (cursor.MoveNext()) {
                    tableNames.Add(hS.V(cursor.Current));
                }
            }
            using (ListCursor<string> cursor = tableNames.q()) {
                while (cursor.MoveNext()) {
                    string name = cursor.Current;
                    ItemList<XmlElementNode> columns = this.GetColumnSchema(name);
                    this.MetadataDatabase.K(name, false, columns);
                }
            }
            ItemList<string> viewNames = new ItemList<string>();
            ItemList<XmlElementNode> views = this.GetViews(null);
            using (ListCursor<XmlElementNode> cursor = views.q()) {
                while (cursor.MoveNext()) {
                    viewNames.Add(hS.V(cursor.Current));
                }
            }
            using (ListCursor<string> cursor = viewNames.q()) {
                while (cursor.MoveNext()) {
                    string name = cursor.Current;
                    ItemList<XmlElementNode> columns = this.GetColumnSchema(name);
                    this.MetadataDatabase.K(name, true, columns);
                }
            }
            ItemList<XmlElementNode> objects = this.GetAllTables();
            using (ListCursor<XmlElementNode> cursor = objects.q()) {
                while (cursor.MoveNext()) {
                    string name = cursor.Current.TB("TableName");
                    ItemList<XmlElementNode> parameters = this.GetProcedureParameters(name);
                    this.MetadataDatabase.R(name, parameters);
                }
            }
        }
        public bool IsCacheLoaded() {
            return cacheLoaded;
        }
        /// <summary>
        /// Candidates are all local and embedded scripts of kind All, plus the rows of sys_sps when
        /// that script exists, read through the metadata cache when enabled. A name comes from
        /// TableName, or ProcedureName when that is missing. An empty pattern keeps every
        /// candidate.
        /// </summary>
        public ItemList<XmlElementNode> GetStoredProcedures(string pattern) {
            ItemList<XmlElementNode> procedures = new ItemList<XmlElementNode>();
            ItemList<XmlElementNode> candidates = this.GetAllSchemaObjects(YS.All);
            ValueMap parameters = new ValueMap();
            string scriptName = "sys_sps.rsd";
            string cacheTable = "sys_sps";
            if (XmlUtil.a(XmlUtil.x(GetSchemaLocation(), scriptName)) || GetProvider().R(scriptName)) {
                string scriptPath = XmlUtil.x(GetSchemaLocation(), scriptName);
                ItemList<XmlElementNode> scriptResults = null;
                Bw cache = null;
                try {
                    if (this.IsCacheMetadataEnabled()) {
                        cache = this.OpenCache(this.GetCacheProvider(), this.GetCacheConnectionString());
                        try {
                            scriptResults = this.LoadTableData(cache, cacheTable, pattern);
                        } catch (Exception) {
                            scriptResults = null;
                        }
                    }
                    if (scriptResults == null || scriptResults.h() < 1) {
                        Nl statement = null;
                        if (CommandRegistry.LegacyCommandTypes != null && CommandRegistry.LegacyCommandTypes.ContainsKey(scriptPath)) {
                            statement = (Nl) mUm.O(CommandRegistry.LegacyCommandTypes.h(scriptPath));
                        }
                        if (statement == null) {
                            scriptResults = ExecuteQuery(scriptPath, parameters, 0, YT.Schema);
                        }
                        else {
                            scriptResults = ExecuteStatement(statement, parameters, 0, YT.Schema);
                        }
                        if (this.IsCacheMetadataEnabled()) {
                            try {
                                this.InsertTableData(cache, cacheTable, scriptResults);
                            } catch (Exception) {
                            }
                        }
                    }
                    if (scriptResults != null) {
                        candidates.l(scriptResults);
                    }
                } finally {
                    this.CloseCache(cache);
                }
            }
            for (int i = 0; i < candidates.h(); i++) {
                XmlElementNode candidate = candidates.t(i);
                string name = candidate.TB("TableName");
                if (name == null) {
                    name = candidate.TB("ProcedureName");
                }
                if (IsUpperCaseIdentifiers() && name != null) {
                    name = name.ToUpper();
                }
                if (XmlUtil.te(pattern) || TextSlice.a(pattern, name)) {
                    procedures.Add(hS.D(this.GetCatalogName(), this.GetSchemaName(), name));
                }
            }
            return procedures;
        }
        public ItemList<XmlElementNode> GetProcedureParameters(string procedure) {
            ItemList<XmlElementNode> parameters = new ItemList<XmlElementNode>();
            ItemList<XmlElementNode> items = this.GetProcedureInfo(procedure);
            int ordinal = 0;
            for (int i = 0; i < items.h(); i++) {
                XmlElementNode item = items.t(i);
                string type = item.TB("info:type");
                if (type == null || !TextSlice.a(type, "INPUT")) {
                    continue;
                }
                string name = item.TB("info:name");
                if (name != null && name.Contains("*")) {
                    continue;
                }
                if (name == null) {
                    name = item.TB("ParameterName");
                }
                string dataType = item.TB("xs:type");
                if (name == null) {
                    continue;
                }
                if (IsUpperCaseIdentifiers()) {
                    name = name.ToUpper();
                    if (procedure != null) {
                        procedure = procedure.ToUpper();
                    }
                }
                XmlElementNode parameter = hk.b();
                parameter.HZ("Id", "[" + procedure + "][@" + name + "]");
                parameter.HZ("ProcedureName", procedure);
                parameter.HZ("ParameterName", "@" + name);
                parameter.HZ("DataType", dataType == null || dataType.Equals("") ? "string" : dataType);
                parameter.HZ("SystemDataType", dataType == null || dataType.Equals("") ? "string" : dataType);
                parameter.HZ("Description", item.TB("info:description"));
                parameter.HZ("Direction", "IN");
                parameter.HZ("Ordinal", (ordinal++).ToString());
                parameter.HZ("Scale", "" + hS.ex(parameter));
                parameters.Add(parameter);
            }
            return parameters;
        }
        /// <summary>
        /// With sys_sps, it runs the script with the sp parameter and places a description item at
        /// index 0. Each item's ParameterName, Direction and SystemDataType are copied into the
        /// info: and xs: names GetProcedureParameters reads. Without sys_sps, a procedure matching
        /// a listed object name reads its .rsb script info, and anything else is treated as a
        /// script path.
        /// </summary>
        public ItemList<XmlElementNode> GetProcedureInfo(string procedure) {
            ItemList<XmlElementNode> items;
            string scriptName = "sys_sps.rsd";
            if (XmlUtil.a(XmlUtil.x(GetSchemaLocation(), scriptName)) || GetProvider().R(scriptName)) {
                ValueMap parameters = new ValueMap();
                XmlElementNode info = Session.l();
                info.HZ("description", "Stored procedure listing from sys script.");
                string scriptPath = XmlUtil.x(GetSchemaLocation(), scriptName);
                parameters.l("sp", procedure);
                Nl statement = null;
                if (CommandRegistry.LegacyCommandTypes != null && CommandRegistry.LegacyCommandTypes.ContainsKey(scriptPath)) {
                    statement = (Nl) mUm.O(CommandRegistry.LegacyCommandTypes.h(scriptPath));
                }
                if (statement == null) {
                    items = ExecuteQuery(scriptPath, parameters, 0, YT.Query);
                }
                else {
                    items = ExecuteStatement(statement, parameters, 0, YT.Query);
                }
                items.u(0, info);
                using (ListCursor<XmlElementNode> cursor = items.q()) {
                    while (cursor.MoveNext()) {
                        XmlElementNode item = cursor.Current;
                        item.HZ("info:name", item.TB("ParameterName"));
                        item.HZ("info:type", item.TB("Direction"));
                        item.HZ("xs:type", item.TB("SystemDataType"));
                    }
                }
            }
            else {
                ItemList<XmlElementNode> objects = GetAllSchemaObjects(YS.All);
                ItemList<string> names = new ItemList<string>();
                for (int i = 0; i < objects.h(); i++) {
                    XmlElementNode item = objects.t(i);
                    string name = item.TB("ParameterName");
                    if (name == null) {
                        name = item.TB("TableName");
                    }
                    names.Add(name.ToUpper());
                }
                if (names.Contains(procedure.ToUpper())) {
                    items = GetTablesForSchema(procedure, false);
                }
                else {
                    items = GetTableSet(procedure);
                }
            }
            return items;
        }
        /// <summary>
        /// Passthrough is on when QueryPassthrough is true or when the provider turns ParseSql off.
        /// </summary>
        public bool IsQueryPassthrough() {
            bool passthrough = ParseBoolean(this.GetSetting("QueryPassthrough"));
            if (!passthrough) {
                passthrough = !CommandRegistry.Configuration.y("ParseSql", true);
            }
            return passthrough;
        }
        /// <summary>
        /// Defaults to true unless NormalizeQuery is set.
        /// </summary>
        public bool IsNormalizeQuery() {
            string value = this.GetSetting("NormalizeQuery");
            if (value == null || value.Length <= 0) {
                return true;
            }
            return ParseBoolean(value);
        }
        /// <summary>
        /// An empty value or "invariant", in any case, gives the invariant culture. Any other name
        /// goes to CultureInfo.GetCultureInfo, which throws CultureNotFoundException for unknown
        /// names.
        /// </summary>
        public CultureInfo GetCulture() {
            string value = this.GetSetting("culture");
            CultureInfo culture = CultureInfo.InvariantCulture;
            if (!(string.IsNullOrEmpty(value) || value.ToLowerInvariant().Equals("invariant"))) {
                culture = CultureInfo.GetCultureInfo(value);
            }
            return culture;
        }
        public bool IsAutoCache() {
            return ParseBoolean(this.GetSetting("AutoCache"));
        }
        public bool IsEnhancedSqlSupported() {
            try {
                return GetBooleanSetting("supportenhancedsql", false);
            } catch (Exception) {
                return false;
            }
        }
        public string GetPreloadLocation() {
            return this.GetSetting("preloaddatalocation");
        }
        public bool IsConnectionOpen() {
            return isOpen;
        }
        /// <summary>
        /// The file log receives every message regardless of level. The listener is skipped for
        /// levels above the verbosity, except level -1, which always passes. Any exception is
        /// swallowed so logging cannot break the caller.
        /// </summary>
        public void Log(string message, int level) {
            try {
                if (logName != null) {
                    mUc.k(logName).c(level, "[Connection: {0}]\t{1}", new string[] { GetUserConnectionId(), message });
                }
                if (logListener != null) {
                    if (level != -1 && level > this.GetVerbosity()) {
                        return;
                    }
                    logListener.n(message);
                }
            } catch (Exception) {
            }
        }
        /// <summary>
        /// When a sink is attached but no log file is set, a file named
        /// "&lt;catalog&gt;.&lt;schema&gt;.LogSink.log" is used. The logger's name is kept for Log
        /// and CloseConnection, and any setup error leaves logging to the file off.
        /// </summary>
        private void InitializeLogging() {
            try {
                string logFile = this.GetLogFilePath();
                if (XmlUtil.te(logFile) && logSink != null) {
                    logFile = this.GetCatalogName() + "." + this.GetSchemaName() + ".LogSink.log";
                }
                if (logFile != null && logFile.Length > 0) {
                    mUc logger = mUc.S(logFile, GetVerbosity(), this.GetMaxLogFileSize());
                    if (this.logSink != null) {
                        logger.G(this.logSink);
                    }
                    this.logName = logger.W();
                }
            } catch (Exception) {
            }
        }
        /// <summary>
        /// A relative log file is placed under the working directory.
        /// </summary>
        private string GetLogFilePath() {
            string logFile = GetLogFile();
            if (logFile != null && logFile.Length > 0) {
                string directory = this.GetWorkingDirectory();
                if (!Path.IsPathRooted(logFile)) {
                    logFile = XmlUtil.x(directory, logFile);
                }
            }
            return logFile;
        }
        /// <summary>
        /// Uses the cache provider, connection string, database type and options derived from the
        /// settings, and links the database back to this connection.
        /// </summary>
        internal BS CreateDatabase() {
            BS database = new BS(GetCacheProvider(), GetCacheConnectionString(), GetCacheDbType(), BuildCacheOptions());
            database.beb = this;
            return database;
        }
        /// <summary>
        /// Runs sys_connect as a connect request when it is available; unlike TestConnection, it
        /// does nothing when the script is missing.
        /// </summary>
        internal void OpenPooledConnection() {
            string scriptName = "sys_connect.rsd";
            if (XmlUtil.a(XmlUtil.x(GetSchemaLocation(), scriptName)) || GetProvider().R(scriptName)) {
                string scriptPath = XmlUtil.x(GetSchemaLocation(), scriptName);
                Nl statement = null;
                if (CommandRegistry.LegacyCommandTypes != null && CommandRegistry.LegacyCommandTypes.ContainsKey(scriptPath)) {
                    statement = (Nl) mUm.O(CommandRegistry.LegacyCommandTypes.h(scriptPath));
                }
                if (statement == null) {
                    ExecuteQuery(scriptPath, null, 0, YT.Connect);
                }
                else {
                    ExecuteStatement(statement, null, 0, YT.Connect);
                }
            }
        }
        private static eZ CreateEnvironment() {
            return hg.b();
        }
        /// <summary>
        /// Returns null when the script is in neither the schema location nor the provider.
        /// Otherwise it runs the script as a schema request, preferring a command type registered
        /// for its path.
        /// </summary>
        private ItemList<XmlElementNode> RunSysScript(string scriptName, ValueMap parameters) {
            if (!XmlUtil.a(XmlUtil.x(GetSchemaLocation(), scriptName)) && !GetProvider().R(scriptName)) {
                return null;
            }
            string scriptPath = XmlUtil.x(GetSchemaLocation(), scriptName);
            Nl statement = null;
            if (CommandRegistry.LegacyCommandTypes != null && CommandRegistry.LegacyCommandTypes.ContainsKey(scriptPath)) {
                statement = (Nl) mUm.O(CommandRegistry.LegacyCommandTypes.h(scriptPath));
            }
            if (statement == null) {
                return ExecuteQuery(scriptPath, parameters, 0, YT.Schema);
            }
            return ExecuteStatement(statement, parameters, 0, YT.Schema);
        }
        /// <summary>
        /// Adds the page's rows to a running total. A page line is logged while more pages follow
        /// or when earlier pages existed, and the summary is logged once no next page remains. For
        /// example, pages of 100, 100 and 40 log three page lines and then "240 results", while a
        /// single page of 50 logs only the summary.
        /// </summary>
        public void LogPageProgress(int mode, int rowCount) {
            TextBuilder message = new TextBuilder();
            vA query = this.currentCommand.V();
            this.totalRowCount = this.totalRowCount + rowCount;
            if (this.currentPage != null || rowCount < this.totalRowCount) {
                message.TX("Page successful: " + rowCount + " results (" + (mfO.t() - this.requestStartTime) + " ms) ");
                if (this.currentPage != null) {
                    message.TX("NextPage: [" + this.currentPage.j + "]. ");
                }
                Log(message.ToString(), 2);
                message.G(0);
            }
            if (this.currentPage == null) {
                message.TX("Executed query: [" + query.V() + "].");
                if (mode == 2) {
                    message.TX(" Mode: [Schema Only].");
                }
                message.TX(" Success: ");
                if (query.I() != null) {
                    message.TX(this.totalRowCount + " results ");
                }
                message.TX("(").TX(mfO.t() - this.operationStartTime).TX(" ms)");
                Log(message.ToString(), 1);
            }
        }
        /// <summary>
        /// Shared lock for the connection counter, the table-lock map, the memory caches and the
        /// schema listing queries.
        /// </summary>
        private static object syncRoot = new Object();
        /// <summary>
        /// Map from uppercased table name to its lock object; it grows with every table loaded and
        /// is never pruned.
        /// </summary>
        private static LookupTable<string, object> tableLocks = new LookupTable<string, object>();
        /// <summary>
        /// Next user connection id; the first connection in the process gets "1".
        /// </summary>
        private static long connectionCounter = 1;
        /// <summary>
        /// Schema caches keyed by lowercased cache key, so connections with identical key settings
        /// share cached tables and columns.
        /// </summary>
        internal static LookupTable<string, YR> memoryCachesByKey = new LookupTable<string, YR>();
        /// <summary>
        /// Name of the setting that BuildSettingsString always leaves out of generated strings.
        /// </summary>
        public static string ConnectionObjectSetting = "connectionobject";
        public static string ConnectionUidSetting = "connectionuid";
        /// <summary>
        /// Hex digits indexed by nibble value for ToHexLiteral.
        /// </summary>
        private static char[] HexDigits = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
    }
}
