/*
 * Holds the state of one connection to the HubSpot schema scripts and answers its property,
 * schema, query and logging calls. Settings enter through StoreProperty, which normalizes names
 * into the properties store; OpenConnection then reads them in a fixed order to build the request
 * executor, the cache database and the default catalog and schema. Table, view, column and
 * procedure listings come from schema files, embedded scripts, optional cache-database tables and
 * sys_* scripts, each run through ExecuteRequest. Column and table rows are kept in ColumnCache
 * instances that connections share when their cacheKey matches. The static SyncRoot guards that
 * registry, the per-table lock map and the connection id counter. When a replication log folder is
 * set, the Fire* methods write change sets as SQL text.
 */
namespace Formatters {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    internal class HubSpotConnection : ConnectionBase, IConnection {
        internal CacheDatabase CacheDb;
        internal CacheDatabase SecondaryDb;
        internal CacheDatabase MetadataDb;
        internal CacheDatabase TempDb;
        internal TransactionTracker Transactions;
        /// <summary>
        /// Open only between FireBeginChangeSet and FireEndChangeSet; while it is null, FireInsert,
        /// FireUpdate, FireDelete and FireInfo write nothing.
        /// </summary>
        private TextWriter replicationWriter;
        internal QueryCacheStore QueryCache;
        /// <summary>
        /// File name appended when the cache location turns out to be a directory, or when the
        /// cache file is placed beside the connection location.
        /// </summary>
        private string cacheFileName;
        /// <summary>
        /// Binding for the next page of the current query. UpdatePaging replaces it and ClearPaging
        /// sets it to null; ContinuePaging and LogPageProgress read it to tell whether more pages
        /// follow.
        /// </summary>
        internal ColumnBinding pagingState;
        private SchemaTableProvider schemaTableProvider;
        internal RequestExecutor2 RequestExecutor;
        /// <summary>
        /// Set at the end of OpenConnection and cleared by Reset; Close runs the disconnect script
        /// and Reset only while it is true.
        /// </summary>
        private bool isOpen;
        private bool isPrepared;
        private bool usesDefaultCacheLocation;
        private ConnectorAttributes lastRequestItem;
        /// <summary>
        /// Connection string made only of the properties that IsCacheKeyProperty accepts. It keys
        /// the shared column caches and QueryCacheStore, so connections with equal cache-relevant
        /// settings share those caches.
        /// </summary>
        private string cacheKey;
        private QueryCursor cursor;
        /// <summary>
        /// Keys are lowercased and stripped of whitespace by StoreProperty. ResetState swaps in a
        /// new empty store, so every setting has to be supplied again before the next open.
        /// </summary>
        private KeyValueStore<string, string> properties;
        private ResultSet<ConnectorAttributes> lastResults;
        /// <summary>
        /// Per-instance cache. The schema cache methods use it in place of the registry lookup when
        /// schemaCacheSeconds is 0, reading it with a fixed 7200.
        /// </summary>
        internal ColumnCache sharedCache;
        public string LastQueryPattern;
        public IQueryObserver QueryObserver;
        public SecondaryObserver SecondaryObserver;
        public ThirdObserver ThirdObserver;
        /// <summary>
        /// -1 turns the row limit off; otherwise ExecuteRequest sets RowLimitReached when a Query
        /// run returns more rows than this.
        /// </summary>
        public int RowLimit;
        public bool RowLimitReached;
        public long StartTime;
        /// <summary>
        /// Stamped at the start of every ExecuteRequest; LogPageProgress measures the per-page time
        /// from it.
        /// </summary>
        public long ExecutionStart;
        /// <summary>
        /// Running total that LogPageProgress adds each page's count to; nothing in this class
        /// resets it between queries.
        /// </summary>
        public long RowsReturned;
        public int ResultMode;
        /// <summary>
        /// Timestamp text naming the current replication log file; FireBeginChangeSet sets it and
        /// FireEndChangeSet rebuilds both paths from it.
        /// </summary>
        private string replicationFileStamp;
        /// <summary>
        /// Null until ApplyIgnoreTypes first runs and parses the ignoretypes property; after that
        /// the parsed list is reused for the life of the instance.
        /// </summary>
        private ResultSet<string> ignoredTypes;
        /// <summary>
        /// -1 means the maxprecision property has not been read yet; NormalizeColumnSize replaces
        /// it with 0 or the parsed value on its first call.
        /// </summary>
        private int maxPrecision;
        private string userConnectionId;
        private string edition;
        /// <summary>
        /// Column metadata for the most recent query, keyed by upper-cased field name;
        /// CacheQueryMetadata clears and refills it.
        /// </summary>
        private KeyValueStore<string, ColumnMetadata> columnMetadata;
        private KeyValueStore<string, ParameterMetadata> parameterMetadata;
        private SchemaProvider schemaProvider;
        internal IdentityTracker IdentityTracker;
        internal ValueMode emptyValueMode;
        internal ValueMode nullValueMode;
        /// <summary>
        /// Key under which OpenConnection registers this instance in ConnectionPool and under which
        /// Reset removes it.
        /// </summary>
        internal string SessionId;
        internal OAuthManager oauthSession;
        private string logSinkId;
        private bool hasQueryTarget;
        /// <summary>
        /// Stays -1 unless OpenConnection finds a querycache property; a parsed value above 0
        /// attaches a QueryCacheStore for cacheKey.
        /// </summary>
        internal int queryCacheSize;
        /// <summary>
        /// Schema cache age in seconds, default 3600; OpenConnection overrides it from
        /// schemacacheduration, and 0 also routes caching through sharedCache.
        /// </summary>
        internal int schemaCacheSeconds;
        internal bool isRunning;
        private TraceListener traceListener;
        private LogWriter logWriter;

        /// <summary>
        /// Falls back to 15 seconds when the timeout property is absent or ValueParser.Q throws on
        /// it, because every exception from the conversion is swallowed.
        /// </summary>
        public int GetTimeout() {
            int timeout = 15;
            try {
                timeout = ValueParser.Q(this.GetConnectionProperty("timeout"));
            } catch (Exception) {
            }
            return timeout;
        }

        private string GetUserConnectionId() {
            // Caches the first non-null value read; if the property is missing, for instance after
            // Reset has replaced the store, the field stays null and the next call reads again.
            if (userConnectionId == null) {
                userConnectionId = this.GetConnectionProperty("_userconnection");
            }
            return userConnectionId;
        }

        public bool UsesUpperCaseIdentifiers() {
            return GetBoolProperty("UpperCaseIdentifiers", false);
        }

        /// <summary>
        /// When HttpUtil.To rejects the registry's CacheKeyProperties list, membership is an
        /// IndexOf substring search of the lowercased name in that list, so a name contained inside
        /// a longer listed name also counts. Otherwise every property except schemacacheduration
        /// and other takes part in the cache key.
        /// </summary>
        private bool IsCacheKeyProperty(string name) {
            string keyProperties = HubSpotRegistry.ConnectionProperties.j("CacheKeyProperties");
            if (!HttpUtil.To(keyProperties)) {
                return keyProperties.IndexOf(name.ToLower()) != -1;
            }
            string lower = name.ToLower();
            return !lower.Equals("schemacacheduration") && !lower.Equals("other");
        }

        /// <summary>
        /// Returns null unless both size and scale are present and the type is decimal, double or
        /// float in any case. A scale larger than the size is clamped to size minus one: size "10"
        /// with scale "12" gives "9", while size "10" with scale "2" returns "2" unchanged. A value
        /// that fails to parse raises InvalidConnectionProperty.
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
                int scaleValue = ValueParser.Q(scale);
                int sizeValue = ValueParser.Q(size);
                if (scaleValue > sizeValue) {
                    return (sizeValue - 1).ToString();
                }
                return scale;
            } catch (Exception) {
                throw ErrorFactory.L("InvalidConnectionProperty", "Invalid schema configuration: The scale and size (precision) must be numeric.", new object[0]);
            }
        }

        /// <summary>
        /// A missing, unparsable or non-positive size for a type passing StringUtil.s against
        /// "string" becomes GetDefaultColumnSize, which is 2000 unless defaultcolumnsize is set; a
        /// parse failure is swallowed and keeps the original text. When maxprecision is above 0,
        /// every decimal, double or float column reports that value as its size, so maxprecision=18
        /// turns a source size of 38 into "18".
        /// </summary>
        private string NormalizeColumnSize(string size, string dataType) {
            string result = size;
            try {
                int parsed = 0;
                if (size != null && size.Length > 0) {
                    parsed = int.Parse(result);
                }
                if (parsed <= 0 && StringUtil.s(dataType, "string")) {
                    result = GetDefaultColumnSize().ToString();
                }
            } catch (Exception) {
            }
            // The property is read on the first call only; the field is set to 0 before parsing so
            // that an absent or empty value also counts as read.
            if (maxPrecision == -1) {
                string value = this.GetConnectionProperty("maxprecision");
                maxPrecision = 0;
                if (value != null && !value.Equals("")) {
                    try {
                        maxPrecision = ValueParser.Q(value);
                    } catch (Exception) {
                        throw ErrorFactory.L("InvalidConnectionProperty", "Incorrect value for the connection property Max Precision. It requires an integer. The following value was provided: {0}.", new object[] { value });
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
        /// Types listed in ignoretypes are reported as "string": with ignoretypes "Datetime,Int", a
        /// column typed datetime comes back as string. The list is lowercased before being split by
        /// HttpUtil.YX on ',', and the incoming type is lowercased for the comparison.
        /// </summary>
        private string ApplyIgnoreTypes(string dataType) {
            string result = dataType;
            if (ignoredTypes == null) {
                ignoredTypes = new ResultSet<string>();
                string types = this.GetConnectionProperty("ignoretypes");
                if (types != null && !types.Equals("")) {
                    types = types.ToLower();
                    try {
                        string[] parts = HttpUtil.YX(types, ',');
                        for (int i = 0; i < parts.Length; i++) {
                            ignoredTypes.Add(parts[i]);
                        }
                    } catch (Exception) {
                        throw ErrorFactory.L("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", new object[] { types });
                    }
                }
            }
            // The type is returned unchanged when the list is empty or does not hold its
            // lowercased form.
            if (ignoredTypes.Y() > 0 && ignoredTypes.Contains(dataType.ToLower())) {
                result = "string";
            }
            return result;
        }

        /// <summary>
        /// Creates the registry entry on first use under the static SyncRoot, so two connections
        /// asking for the same key at once get one shared ColumnCache. The key is lowercased, which
        /// makes keys that differ only in case share an entry.
        /// </summary>
        private static ColumnCache GetColumnCache(string key) {
            string lower = key.ToLower();
            lock (SyncRoot) {
                ColumnCache cache = CacheRegistry.K(lower);
                if (cache == null) {
                    cache = new ColumnCache();
                    CacheRegistry.h(lower, cache);
                }
                return cache;
            }
        }

        /// <summary>
        /// Called by GetColumnsCore with 7200. A positive value is handed through F to every cache
        /// in the static registry; sharedCache always receives 7200, whatever the argument.
        /// </summary>
        private void ExpireCaches(int seconds) {
            lock (SyncRoot) {
                if (seconds > 0) {
                    foreach (string key in CacheRegistry.m()) {
                        CacheRegistry.K(key).F(seconds);
                    }
                }
                sharedCache.F(7200);
            }
        }

        /// <summary>
        /// A non-zero age reads the registry cache for the key with that age; zero reads the
        /// instance sharedCache with 7200. Table names are upper-cased on both read and write, so
        /// "Deals" and "DEALS" hit the same entry. A hit is passed through SchemaHelper.CloneRows,
        /// and the result of that call is what gets returned.
        /// </summary>
        private ResultSet<ConnectorAttributes> GetCachedColumns(string key, string table, int seconds) {
            ResultSet<ConnectorAttributes> columns;
            if (seconds != 0) {
                columns = GetColumnCache(key).O(table.ToUpper(), seconds);
            } else {
                columns = sharedCache.O(table.ToUpper(), 7200);
            }
            if (columns != null) {
                columns = SchemaHelper.CloneRows(columns);
                Log("Retrieved " + columns.Y() + " cached columns of the table " + table + ".", 5);
            }
            return columns;
        }

        private ConnectorAttributes GetCachedTable(string key, string table, SchemaScope scope, int seconds) {
            if (table == null || table.Length <= 0) {
                return null;
            }
            ConnectorAttributes row = null;
            if (scope == SchemaScope.Tables) {
                if (seconds != 0) {
                    row = GetColumnCache(key).I(table.ToUpper(), seconds);
                } else {
                    row = sharedCache.I(table.ToUpper(), 7200);
                }
            } else if (scope == SchemaScope.Views) {
                if (seconds != 0) {
                    row = GetColumnCache(key).W(table.ToUpper(), seconds);
                } else {
                    row = sharedCache.W(table.ToUpper(), 7200);
                }
            }
            if (row != null) {
                row = new MutableRecord(RecordBase.U(((MutableRecord)row).K(), false));
            }
            return row;
        }

        /// <summary>
        /// Does nothing for a null, zero-length or unnamed column set. Rows always go to the
        /// registry cache for the key, and also to sharedCache when seconds is 0, matching where
        /// GetCachedColumns looks for them.
        /// </summary>
        private void CacheColumns(string key, string table, ResultSet<ConnectorAttributes> columns, int seconds) {
            if (columns == null || columns.Y() == 0 || table == null || table.Length == 0) {
                return;
            }
            ColumnCache cache = GetColumnCache(key);
            cache.R(table.ToUpper(), columns);
            if (seconds == 0) {
                sharedCache.R(table.ToUpper(), columns);
            }
            Log("Caching " + columns.Y() + " columns of the table " + table + ".", 5);
        }

        /// <summary>
        /// Tables are stored through L and views through j, under the upper-cased name; any other
        /// scope stores nothing. sharedCache also receives the row when seconds is 0.
        /// </summary>
        private void CacheTable(string key, string table, ConnectorAttributes row, SchemaScope scope, int seconds) {
            if (row == null || table == null || table.Length == 0) {
                return;
            }
            ColumnCache cache = GetColumnCache(key);
            if (scope == SchemaScope.Tables) {
                cache.L(table.ToUpper(), row);
                if (seconds == 0) {
                    sharedCache.L(table.ToUpper(), row);
                }
            } else if (scope == SchemaScope.Views) {
                cache.j(table.ToUpper(), row);
                if (seconds == 0) {
                    sharedCache.j(table.ToUpper(), row);
                }
            }
        }

        /// <summary>
        /// Backtick quoting is chosen only when both the open and the close quote settings pass
        /// HttpUtil.YS against "`"; any other pairing gives the standard style.
        /// </summary>
        public QuoteStyle GetIdentifierQuoteStyle() {
            string openQuote = HubSpotRegistry.ConnectionProperties.j("IdentifierOpenQuote");
            string closeQuote = HubSpotRegistry.ConnectionProperties.j("IdentifierCloseQuote");
            if (HttpUtil.YS("`", openQuote) && HttpUtil.YS("`", closeQuote)) {
                return QuoteStyle.Backtick;
            }
            return QuoteStyle.Standard;
        }

        public void SetTimeout(int timeout) {
            StoreProperty("timeout", timeout.ToString());
        }

        /// <summary>
        /// An unset location comes back as "" rather than null, and callers test that value.
        /// </summary>
        public string GetLocation() {
            string location = this.ResolvePath(this.GetConnectionProperty("location"));
            return location == null ? "" : location;
        }

        /// <summary>
        /// When the schema name passes StringUtil.s against "HubSpot", the location itself is the
        /// schema folder; any other schema is combined with the location through HttpUtil.I.
        /// </summary>
        public string GetSchemaLocation() {
            string schema = GetSchemaName();
            if (StringUtil.s(schema, "HubSpot")) {
                return GetLocation();
            }
            return HttpUtil.I(GetLocation(), schema);
        }

        public string GetLogFile() {
            string logFile = this.ResolvePath(this.GetConnectionProperty("logfile"));
            return logFile == null ? "" : logFile;
        }

        /// <summary>
        /// False unless normalizeschema is set; a set value is read through HttpUtil.C with false
        /// as its fallback.
        /// </summary>
        public bool ShouldNormalizeSchema() {
            bool normalize = false;
            if (!HttpUtil.To(this.GetConnectionProperty("normalizeschema"))) {
                normalize = HttpUtil.C(this.GetConnectionProperty("normalizeschema"), false);
            }
            return normalize;
        }

        public string GetPseudoColumns() {
            return this.GetConnectionProperty("PseudoColumns");
        }

        private string ResolveSpecialPath(string path) {
            return null;
        }

        /// <summary>
        /// A null or empty path is returned as given. ResolveSpecialPath returns null, so a path
        /// starting with '~' also comes back unchanged.
        /// </summary>
        private string ResolvePath(string path) {
            if (path == null || path.Length <= 0) {
                return path;
            }
            if (path[0] == '~') {
                string resolved = this.ResolveSpecialPath(path);
                if (resolved != null) {
                    path = resolved;
                }
            }
            return path;
        }

        internal string GetLocationOrCurrentDirectory() {
            string location = GetLocation();
            return location != null ? location : Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// Tries in order: the path as given when HttpUtil.To or HttpUtil.TG accepts it;
        /// ResolveSpecialPath; the path under the current directory when mustExist is set and
        /// HttpUtil.F accepts it; that same candidate when HttpUtil.Td accepts it; and finally the
        /// path beside the executing assembly. Any exception on the way yields null.
        /// </summary>
        internal string FindFile(string path, bool mustExist) {
            try {
                if (HttpUtil.To(path)) {
                    return path;
                }
                if (HttpUtil.TG(path)) {
                    return path;
                }
                string resolved = this.ResolveSpecialPath(path);
                if (resolved != null) {
                    return resolved;
                }
                string candidate = HttpUtil.I(Directory.GetCurrentDirectory(), path);
                if (mustExist && HttpUtil.F(candidate)) {
                    return candidate;
                }
                if (HttpUtil.Td(candidate)) {
                    return candidate;
                }
                return Path.Combine(Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location).ToString(), path);
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Sets options from the individual properties first; EnforcePrimaryKeys falls back to the
        /// registry setting when its property is empty. The cacheoptions list can only switch flags
        /// on, so storesuppercaseidentifiers=false together with the StoresUppercaseIdentifiers
        /// option ends up on.
        /// </summary>
        private ConnectionOptions BuildCacheOptions() {
            ConnectionOptions options = new ConnectionOptions();
            string value = GetStoresUppercase();
            if (value != null && value.Length > 0) {
                options.A(ParseBool(value));
            }
            value = GetStoresLowercase();
            if (value != null && value.Length > 0) {
                options.I(ParseBool(value));
            }
            value = GetCacheTransactionSize();
            if (value != null && value.Length > 0) {
                options.z(ParseInt(value, 0));
            }
            value = GetCacheCommandTimeout();
            if (value != null && value.Length > 0) {
                options.ty(ParseInt(value, 0));
            }
            value = GetEnforcePrimaryKeys();
            if (value != null && value.Length > 0) {
                options.v(ParseBool(value));
            } else {
                value = HubSpotRegistry.ConnectionProperties.j("EnforcePrimaryKeys");
                if (value != null && value.Length > 0) {
                    options.v(ParseBool(value));
                }
            }
            // Whitespace is removed with HttpUtil.D and the list is split on ','. Each name is
            // tested with StringUtil.s, unknown names are ignored, and TEMP and TEMPORARY set the
            // same flag.
            string cacheOptions = properties.K("cacheoptions");
            if (cacheOptions != null && cacheOptions.Length > 0) {
                cacheOptions = HttpUtil.D(cacheOptions, "\\s+", "");
                string[] optionNames = StringUtil.P(cacheOptions, ",");
                foreach (string option in optionNames) {
                    if (StringUtil.s(option, "AutoCommit")) {
                        options.K(true);
                    } else if (StringUtil.s(option, "AutoTruncateStrings")) {
                        options.G(true);
                    } else if (StringUtil.s(option, "AlterSchema")) {
                        options.D(true);
                    } else if (StringUtil.s(option, "WithTruncate")) {
                        options.F(true);
                    } else if (StringUtil.s(option, "DropExisting")) {
                        options.e(true);
                    } else if (StringUtil.s(option, "EnforcePrimaryKeys")) {
                        options.v(true);
                    } else if (StringUtil.s(option, "ReplaceInvalidDatesWithNull")) {
                        options.R(true);
                    } else if (StringUtil.s(option, "StoresUppercaseIdentifiers")) {
                        options.A(true);
                    } else if (StringUtil.s(option, "StoresLowercaseIdentifiers")) {
                        options.I(true);
                    } else if (StringUtil.s(option, "ContinueOnError")) {
                        options.s(true);
                    } else if (StringUtil.s(option, "TEMP") || StringUtil.s(option, "TEMPORARY")) {
                        options.P(true);
                    }
                }
            }
            return options;
        }

        public void SetProperty(string name, string value) {
            StoreProperty(name, value);
        }

        /// <summary>
        /// The name is lowercased and its whitespace removed first, so "Cache Location" is stored
        /// as "cachelocation". A null value stores nothing and removes nothing.
        /// </summary>
        public void StoreProperty(string name, string value) {
            string key = name.ToLower();
            key = HttpUtil.D(key, "\\s+", "");
            if (properties == null) {
                properties = new KeyValueStore<string, string>();
            }
            // When the key equals the registry's CatalogProperty or SchemaProperty, the value is
            // also written under "catalog" or "schema"; the else-if means only the catalog alias
            // applies if both names match. GetCatalogName and GetSchemaName read these keys.
            if (value != null) {
                string catalogProperty = HubSpotRegistry.ConnectionProperties.j("CatalogProperty");
                string schemaProperty = HubSpotRegistry.ConnectionProperties.j("SchemaProperty");
                if (!HttpUtil.To(catalogProperty) && HttpUtil.YS(key, catalogProperty)) {
                    properties.h("catalog", value);
                } else if (!HttpUtil.To(schemaProperty) && HttpUtil.YS(key, schemaProperty)) {
                    properties.h("schema", value);
                }
                properties.h(key, value);
                // The uid and pwd aliases compare the original, unnormalized name
                // case-sensitively, so "UID" is stored only under "uid" and gets no "user" entry.
                if (name.Equals("uid")) {
                    properties.h("user", value);
                }
                if (name.Equals("pwd")) {
                    properties.h("password", value);
                }
            }
            // Rebuilds cacheKey from the cache-relevant properties so later changes move the
            // connection to the matching shared caches; whether this runs depends on HttpUtil.To
            // applied to cacheKey's current value.
            if (!HttpUtil.To(cacheKey)) {
                cacheKey = this.GetConnectionString(true);
            }
        }

        /// <summary>
        /// Lowercases the name but does not strip whitespace, so callers must pass names without
        /// spaces; "QueryPassthrough" is read from "querypassthrough".
        /// </summary>
        public string GetConnectionProperty(string name) {
            return properties.K(name.ToLower());
        }

        /// <summary>
        /// Applies the settings strings held in other, applicationsettings and profilesettings, in
        /// that order, each through ApplySettings.
        /// </summary>
        public void LoadDefaultSettings() {
            if (properties.ContainsKey("other")) {
                ApplySettings(properties.K("other"));
            }
            if (properties.ContainsKey("applicationsettings")) {
                ApplySettings(properties.K("applicationsettings"));
            }
            if (properties.ContainsKey("profilesettings")) {
                ApplySettings(properties.K("profilesettings"));
            }
        }

        /// <summary>
        /// Parses the settings text with ConfigReader.R and stores every pair through
        /// StoreProperty, so the names get the same normalization and uid/pwd aliasing as
        /// connection-string values.
        /// </summary>
        public void ApplySettings(string settings) {
            NameMap values = ConfigReader.R(settings);
            KeyCursor keys = values.j();
            while (keys.br()) {
                string key = (string)keys.bf();
                StoreProperty(key, (string)values.h(key));
            }
        }

        /// <summary>
        /// Nothing happens without a runtimesettings file name; a name whose SettingsFile fails B
        /// raises ConnectionException. The text is trimmed of surrounding whitespace and its line
        /// breaks become ';', so a file holding "a=1", CRLF, "b=2" is parsed as "a=1;b=2". An
        /// all-whitespace file leaves start at the text length, which gives an empty range.
        /// </summary>
        public void LoadRuntimeSettings() {
            string file = properties.K("runtimesettings");
            if (file == null || file.Length <= 0) {
                return;
            }
            SettingsFile settingsFile = new SettingsFile(file);
            if (!settingsFile.B()) {
                throw ErrorFactory.L("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[] { file });
            }
            string text = HttpUtil.L(file);
            int start = 0;
            while (start < text.Length && char.IsWhiteSpace(text[start])) {
                start++;
            }
            int end = text.Length - 1;
            while (end > start && char.IsWhiteSpace(text[end])) {
                end--;
            }
            text = StringUtil.Q(text, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
            NameMap values = ConfigReader.R(text);
            KeyCursor keys = values.j();
            while (keys.br()) {
                string key = (string)keys.bf();
                // Goes through SetProperty, so these values follow the same normalization and may
                // replace values set earlier.
                SetProperty(key, (string)values.h(key));
            }
        }

        /// <summary>
        /// Runs only when the registry sets HasDynamicProperty. Each named input parameter of
        /// sys_connect is written with its default, or "" when it has none, but only if the
        /// normalized name is not yet present, so user-supplied values win. The value goes straight
        /// to properties.h, which skips StoreProperty's alias handling and its cacheKey rebuild.
        /// </summary>
        public void LoadDynamicProperties() {
            if (!HubSpotRegistry.ConnectionProperties.e("HasDynamicProperty")) {
                return;
            }
            ResultSet<ConnectorAttributes> parameters = GetConnectParameters();
            using (Enumerator<ConnectorAttributes> items = parameters.X()) {
                while (items.MoveNext()) {
                    ConnectorAttributes item = items.Current;
                    string name = item.GetAttr("info:name");
                    if (name != null) {
                        name = HttpUtil.D(name.ToLower(), "\\s+", "");
                        if (!properties.ContainsKey(name)) {
                            string defaultValue = item.GetAttr("info:default");
                            properties.h(name, defaultValue == null ? "" : defaultValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stays empty unless sys_connect.rsd exists in the schema location or in the schema
        /// provider. The script runs in info mode, and only the items whose info:type passes
        /// StringUtil.s against "input" are kept.
        /// </summary>
        public ResultSet<ConnectorAttributes> GetConnectParameters() {
            ResultSet<ConnectorAttributes> parameters = new ResultSet<ConnectorAttributes>();
            string script = "sys_connect.rsd";
            if (HttpUtil.F(HttpUtil.I(this.GetSchemaLocation(), script)) || GetSchemaProvider().A(script)) {
                ResultSet<ConnectorAttributes> info = QuerySchemaInfo("sys_connect", true);
                using (Enumerator<ConnectorAttributes> items = info.X()) {
                    while (items.MoveNext()) {
                        ConnectorAttributes item = items.Current;
                        string type = item.GetAttr("info:type");
                        if (type != null && StringUtil.s(type, "input")) {
                            parameters.Add(item);
                        }
                    }
                }
            }
            return parameters;
        }

        /// <summary>
        /// Without a cacheprovider property, the built-in SQLite client type name is used;
        /// GetCacheConnectionString and OpenConnection compare against that same name.
        /// </summary>
        public string GetCacheProvider() {
            string provider = this.GetConnectionProperty("cacheprovider");
            if (provider != null && provider.Length > 0) {
                return provider;
            }
            return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
        }

        /// <summary>
        /// Builds a connection string only for the default SQLite provider when cacheconnection is
        /// missing. An empty cache location is replaced by GetCacheFilePath, marked as default, and
        /// written back as cachelocation. An existing directory gets "\" plus cacheFileName
        /// appended, so a cachelocation of C:\data gives "data source=file:C:\data\cache.db". With
        /// any other provider, cacheconnection is returned as it is.
        /// </summary>
        public string GetCacheConnectionString() {
            string connection = this.GetConnectionProperty("cacheconnection");
            if (HttpUtil.To(connection) && GetCacheProvider().ToLower().Equals("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToLower())) {
                connection = GetCacheLocation();
                if (HttpUtil.To(connection)) {
                    usesDefaultCacheLocation = true;
                    connection = GetCacheFilePath();
                    StoreProperty("cachelocation", connection);
                }
                if (Directory.Exists(connection)) {
                    connection = connection + "\\" + cacheFileName;
                }
                connection = "data source=file:" + connection;
            }
            return connection;
        }

        /// <summary>
        /// Raises ConnectionException when a location is set but the path HttpUtil.TM derives from
        /// it fails HttpUtil.F; an unset location passes.
        /// </summary>
        private void ValidateLocation() {
            string location = GetLocation();
            if (!HttpUtil.To(location)) {
                string path = HttpUtil.TM(location);
                if (!HttpUtil.F(path)) {
                    throw ErrorFactory.L("ConnectionException", "The file or the folder provided in the connection string does not exist. Location: {0}", new object[] { location });
                }
            }
        }

        /// <summary>
        /// Runs ValidateLocation first. A usable value from HttpUtil.TM on the location yields that
        /// path joined with cacheFileName. Otherwise the file is named after the executing
        /// assembly, so an assembly called MyApp gives "MyApp.db".
        /// </summary>
        internal string GetCacheFilePath() {
            ValidateLocation();
            string path = "";
            string directory = HttpUtil.TM(GetLocation());
            if (!HttpUtil.To(directory)) {
                return HttpUtil.I(directory, cacheFileName);
            }
            string fileName = "cache.db";
            bool writable = false;
            FileStream stream = null;
            try {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                fileName = assembly.GetName().Name + ".db";
                // Outside the global assembly cache, opening the file read/write is a writability
                // probe: success sets writable, and the finally block closes the stream and
                // deletes the probe file at that path.
                if (!assembly.GlobalAssemblyCache) {
                    path = this.FindFile(fileName, true);
                    stream = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    writable = true;
                }
            } catch (Exception) {
            } finally {
                if (stream != null) {
                    stream.Close();
                    try {
                        File.Delete(path);
                    } catch {
                    }
                }
            }
            // When the probe failed or the assembly is in the global assembly cache, the file goes
            // into a folder under the user's application-data directory, created if missing; any
            // error there returns "".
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
            return this.ResolvePath(this.GetConnectionProperty("cachelocation"));
        }

        /// <summary>
        /// Every exception from ValueParser.X is swallowed, so a missing or unreadable value counts
        /// as false.
        /// </summary>
        private bool ParseBool(string value) {
            bool result = false;
            try {
                result = ValueParser.X(value);
            } catch (Exception) {
            }
            return result;
        }

        /// <summary>
        /// Uses int.Parse, so "", null and non-numeric text all return the given default instead of
        /// throwing.
        /// </summary>
        private int ParseInt(string value, int defaultValue) {
            int result = defaultValue;
            try {
                result = int.Parse(value);
            } catch (Exception) {
            }
            return result;
        }

        public bool GetCacheMetadataEnabled() {
            return GetBoolProperty("cachemetadata", false);
        }

        public bool ShouldReplaceInvalidDates() {
            return GetBoolProperty("replaceinvaliddateswithnull", false);
        }

        /// <summary>
        /// Defaults to true; only a non-empty enablemultiplesyncs property can turn it off.
        /// </summary>
        public bool AreMultipleSyncsEnabled() {
            string value = this.GetConnectionProperty("enablemultiplesyncs");
            bool enabled = true;
            if (value != null && value.Length > 0) {
                enabled = ParseBool(value);
            }
            return enabled;
        }

        /// <summary>
        /// Returns the raw text, or whatever the store gives for a missing key; BuildCacheOptions
        /// applies only non-empty values.
        /// </summary>
        public string GetStoresUppercase() {
            return properties.K("storesuppercaseidentifiers");
        }

        public string GetStoresLowercase() {
            return properties.K("storeslowercaseidentifiers");
        }

        public string GetEnforcePrimaryKeys() {
            return properties.K("enforceprimarykeys");
        }

        public string GetCacheTransactionSize() {
            return properties.K("cachetransactionsize");
        }

        public string GetCacheCommandTimeout() {
            return properties.K("cachecommandtimeout");
        }

        /// <summary>
        /// A missing or empty defaultcolumnsize falls back to "2000" before ConfigReader.P converts
        /// it.
        /// </summary>
        public int GetDefaultColumnSize() {
            string size = properties.K("defaultcolumnsize");
            if (size == null || size.Length <= 0) {
                size = "2000";
            }
            return ConfigReader.P(size);
        }

        public bool IsOffline() {
            return ParseBool(this.GetConnectionProperty("offline"));
        }

        internal ResultSet<ConnectorAttributes> GetTableColumns(string table) {
            return GetColumns(table);
        }

        /// <summary>
        /// Reads the property named by the registry's CatalogProperty, or "catalog" when
        /// HttpUtil.To rejects that name. A rejected value becomes "", and UpperCaseIdentifiers
        /// upper-cases the result; StoreProperty also mirrors the custom property into "catalog".
        /// </summary>
        public string GetCatalogName() {
            string catalog;
            string catalogProperty = HubSpotRegistry.ConnectionProperties.j("CatalogProperty");
            if (HttpUtil.To(catalogProperty)) {
                catalog = this.GetConnectionProperty("catalog");
            } else {
                catalog = this.GetConnectionProperty(catalogProperty);
            }
            if (HttpUtil.To(catalog)) {
                catalog = "";
            }
            if (UsesUpperCaseIdentifiers()) {
                catalog = catalog.ToUpper();
            }
            return catalog;
        }

        /// <summary>
        /// A profile schema takes precedence; without one, the property named by SchemaProperty, or
        /// "schema", is read. The result follows the same ""-fallback and upper-casing rules as
        /// GetCatalogName.
        /// </summary>
        public string GetSchemaName() {
            string schema = GetProfileSchema();
            if (schema == null || schema.Length <= 0) {
                string schemaProperty = HubSpotRegistry.ConnectionProperties.j("SchemaProperty");
                if (HttpUtil.To(schemaProperty)) {
                    schema = this.GetConnectionProperty("schema");
                } else {
                    schema = this.GetConnectionProperty(schemaProperty);
                }
            }
            if (HttpUtil.To(schema)) {
                schema = "";
            }
            if (UsesUpperCaseIdentifiers()) {
                schema = schema.ToUpper();
            }
            return schema;
        }

        /// <summary>
        /// Returns "" unless the registry allows multiple schemas; in that case schema is used,
        /// with profile as the fallback when schema is empty.
        /// </summary>
        private string GetProfileSchema() {
            if (!HubSpotRegistry.ConnectionProperties.e("AllowMultipleSchemas")) {
                return "";
            }
            string schema = this.GetConnectionProperty("schema");
            if (schema == null || schema.Length <= 0) {
                schema = this.GetConnectionProperty("profile");
            }
            return schema;
        }

        /// <summary>
        /// Built once and kept until Reset clears it, so changing the schema property afterwards
        /// does not change the provider. A schema rejected by HttpUtil.To selects the "HubSpot"
        /// provider.
        /// </summary>
        public SchemaProvider GetSchemaProvider() {
            if (schemaProvider == null) {
                string schema = GetSchemaName();
                if (HttpUtil.To(schema)) {
                    schema = "HubSpot";
                }
                schemaProvider = SchemaProvider.I(schema);
            }
            return schemaProvider;
        }

        /// <summary>
        /// Defaults to 1 when verbosity is missing or empty, or when HttpUtil.P raises
        /// ConfigException.
        /// </summary>
        public int GetVerbosity() {
            int verbosity = 1;
            try {
                string value = this.GetConnectionProperty("verbosity");
                if (value != null && !value.Equals("")) {
                    verbosity = HttpUtil.P(this.GetConnectionProperty("verbosity"), 1);
                }
            } catch (ConfigException) {
                verbosity = 1;
            }
            return verbosity;
        }

        public string GetMaxLogFileSize() {
            return this.GetConnectionProperty("maxlogfilesize");
        }

        public HubSpotConnection() : this((string)null) {
        }

        /// <summary>
        /// Each instance gets a new SessionId and a _userconnection id from the shared counter. The
        /// edition argument is stored last, replacing the null written earlier in the list.
        /// </summary>
        public HubSpotConnection(string edition) {
            CacheDb = null;
            SecondaryDb = null;
            MetadataDb = null;
            TempDb = null;
            Transactions = null;
            replicationWriter = null;
            ayh = null;
            QueryCache = null;
            cacheFileName = "cache.db";
            this.pagingState = null;
            schemaTableProvider = null;
            isOpen = false;
            isPrepared = false;
            usesDefaultCacheLocation = false;
            lastRequestItem = null;
            cacheKey = "";
            cursor = null;
            properties = new KeyValueStore<string, string>();
            lastResults = null;
            sharedCache = new ColumnCache();
            LastQueryPattern = null;
            RowLimit = -1;
            RowLimitReached = false;
            RowsReturned = 0L;
            ResultMode = 2;
            replicationFileStamp = "";
            ignoredTypes = null;
            maxPrecision = -1;
            userConnectionId = null;
            this.edition = null;
            columnMetadata = new KeyValueStore<string, ColumnMetadata>();
            parameterMetadata = new KeyValueStore<string, ParameterMetadata>();
            IdentityTracker = null;
            emptyValueMode = ValueMode.h;
            nullValueMode = ValueMode.f;
            SessionId = SessionIdFactory.B();
            oauthSession = null;
            logSinkId = null;
            hasQueryTarget = false;
            queryCacheSize = -1;
            schemaCacheSeconds = 3600;
            isRunning = false;
            traceListener = null;
            logWriter = null;
            SetProperty("_userconnection", NextConnectionId());
            this.edition = edition;
        }

        /// <summary>
        /// Takes the current counter value and advances it under SyncRoot, so concurrent
        /// constructors get distinct ids: the first connection is "1", the next "2".
        /// </summary>
        private string NextConnectionId() {
            lock (SyncRoot) {
                long id = nextConnectionId;
                nextConnectionId = id + 1L;
                return id.ToString();
            }
        }

        /// <summary>
        /// One lock object per upper-cased table name, shared by every connection, so column loads
        /// for "Contacts" and "CONTACTS" run one at a time. Entries are never removed from
        /// TableLocks.
        /// </summary>
        private object GetTableLock(string table) {
            lock (SyncRoot) {
                string key = table.ToUpper();
                object tableLock;
                if (TableLocks.ContainsKey(key)) {
                    tableLock = TableLocks.K(key);
                } else {
                    tableLock = new object();
                    TableLocks.h(key, tableLock);
                }
                return tableLock;
            }
        }

        /// <summary>
        /// Uses the PseudoColumns connection property to decide which input items count as columns.
        /// </summary>
        public ResultSet<ConnectorAttributes> GetTableSchema(string table) {
            return this.GetTableSchemaFor(table, this.GetPseudoColumns());
        }

        public ResultSet<ConnectorAttributes> GetTableSchemaFor(string table, string pseudoColumns) {
            ResultSet<ConnectorAttributes> info = QuerySchemaInfo(table, true);
            return FilterTableSchema(table, info, pseudoColumns);
        }

        /// <summary>
        /// Keeps OUTPUT and DATA items, and INPUT items only when they match the pseudo-column
        /// rules; every other type is dropped. Names containing '*' are skipped unless
        /// pseudoColumns is exactly "*=*". A trailing '#' is removed and marks a list column, so
        /// "Tags#" becomes column "Tags" with islist "true".
        /// </summary>
        public ResultSet<ConnectorAttributes> FilterTableSchema(string table, ResultSet<ConnectorAttributes> items, string pseudoColumns) {
            ResultSet<ColumnSpec> rules = SchemaHelper.FilterColumnRules(pseudoColumns, table);
            ResultSet<ConnectorAttributes> columns = new ResultSet<ConnectorAttributes>();
            ResultSet<ConnectorAttributes> keys = new ResultSet<ConnectorAttributes>();
            int ordinal = 0;
            bool normalize = ShouldNormalizeSchema();
            for (int i = 0; i < items.Y(); i++) {
                string isList = "false";
                ConnectorAttributes item = items.O(i);
                string type = item.GetAttr("info:type").ToUpper();
                if (!type.Equals("OUTPUT") && !type.Equals("DATA")) {
                    if (!(type.Equals("INPUT") && SchemaHelper.MatchesColumnRule(rules, item))) {
                        continue;
                    }
                }
                string name = item.GetAttr("info:name");
                if (name.Contains("*") && !"*=*".Equals(pseudoColumns)) {
                    continue;
                }
                if (name.EndsWith("#")) {
                    name = StringUtil.Q(name, 0, name.Length - 1);
                    isList = "true";
                }
                // The type defaults to "string" before ApplyIgnoreTypes. The size is normalized
                // before the scale because NormalizeScale clamps against the final size.
                string dataType = item.GetAttr("info:datatype");
                if (dataType == null || dataType.Equals("")) {
                    dataType = "string";
                }
                dataType = this.ApplyIgnoreTypes(dataType);
                bool isKey = HttpUtil.C(item.GetAttr("info:iskey"), false);
                bool isReadOnly = HttpUtil.C(item.GetAttr("info:isreadonly"), false);
                string isNullable = item.GetAttr("info:isnullable");
                string description = item.GetAttr("info:description");
                if (description == null || description.Length <= 0) {
                    description = name;
                }
                string columnProperties = item.GetAttr("info:properties");
                string columnSize = item.GetAttr("info:columnsize");
                columnSize = this.NormalizeColumnSize(columnSize, dataType);
                string scale = item.GetAttr("info:scale");
                scale = this.NormalizeScale(columnSize, scale, dataType);
                string ownedByDb = item.GetAttr("IsOwnedByDB");
                bool isHidden = HttpUtil.C(item.GetAttr("IsHidden"), false);
                // With normalizeschema on, an explicit info:normalized that HttpUtil.C reads as
                // false hides the column as well. Hidden columns are skipped before an ordinal is
                // assigned, so the ordinals of kept columns run without gaps from 0.
                if (!isHidden && normalize) {
                    string normalized = item.GetAttr("info:normalized");
                    if (!HttpUtil.To(normalized) && !HttpUtil.C(normalized, true)) {
                        isHidden = true;
                    }
                }
                if (isHidden) {
                    continue;
                }
                if (UsesUpperCaseIdentifiers()) {
                    table = table.ToUpper();
                    name = name.ToUpper();
                }
                ConnectorAttributes column = SchemaHelper.BuildColumnRow(GetCatalogName(), GetSchemaName(), table, name, columnSize, ordinal++, dataType, isKey, isReadOnly, isNullable, description, columnProperties, scale, false, ownedByDb, isHidden);
                column.SetAttr("islist", isList);
                column.SetAttr("info:type", type);
                if (isKey) {
                    keys.Add(column);
                }
                string other = item.GetAttr("info:other");
                if (other != null) {
                    column.SetAttr("other", other);
                }
                string alias = item.GetAttr("info:alias");
                if (alias != null) {
                    column.SetAttr("alias", alias);
                }
                string required = item.GetAttr("info:required");
                if (required != null) {
                    column.SetAttr("required", required);
                }
                string references = item.GetAttr("info:references");
                if (references != null) {
                    column.SetAttr("references", references);
                }
                // Every attribute named under other:* is copied to the column as it stands.
                string[] otherAttributes = item.ListAttrs("other:*");
                for (int j = 0; j < otherAttributes.Length; j++) {
                    column.SetAttr(otherAttributes[j], item.GetAttr(otherAttributes[j]));
                }
                columns.Add(column);
            }
            // When more than one key column exists, the key is composite, so each key column is
            // marked IsUnique "false".
            if (keys.Y() > 1) {
                using (Enumerator<ConnectorAttributes> items2 = keys.X()) {
                    while (items2.MoveNext()) {
                        items2.Current.SetAttr("IsUnique", "false");
                    }
                }
            }
            return columns;
        }

        /// <summary>
        /// Uses SchemaScope.Procedures, which makes ListTables return the script files that are not
        /// .rsd descriptors.
        /// </summary>
        public ResultSet<ConnectorAttributes> GetAllTables() {
            return this.ListAllTables(SchemaScope.Procedures);
        }

        public ResultSet<ConnectorAttributes> QuerySchemaInfo(string table, bool isDescriptor) {
            NameMap input = new NameMap();
            input.K("@info", "1");
            string path = this.GetSchemaFilePath(table, isDescriptor);
            return ExecuteQuery(path, input, 1, OperationKind.Info);
        }

        public ResultSet<ConnectorAttributes> QueryInfo(string script) {
            NameMap input = new NameMap();
            input.K("@info", "1");
            return ExecuteQuery(script, input, 1, OperationKind.Info);
        }

        /// <summary>
        /// Uses the table's own .rsd when it exists on disk or in the provider. Otherwise, for a
        /// descriptor request where schema data exists, it returns sys_data.rsd and sets
        /// usesDataScript[0] to true. The caller must pass an array with at least one element.
        /// </summary>
        public string ResolveSchemaFile(string table, bool isDescriptor, bool[] usesDataScript) {
            string fileName = table + ".rsd";
            string path = HttpUtil.I(this.GetSchemaLocation(), fileName);
            bool exists = new SettingsFile(path).B() || GetSchemaProvider().A(fileName);
            if (!exists && isDescriptor && SchemaHelper.SchemaDataExists(this.GetSchemaLocation(), GetSchemaProvider())) {
                usesDataScript[0] = true;
                return HttpUtil.I(this.GetSchemaLocation(), "sys_data.rsd");
            }
            usesDataScript[0] = false;
            return this.GetSchemaFilePath(table, isDescriptor);
        }

        /// <summary>
        /// Reparses the query text in two cases decided by ParsedQuery members. If the second
        /// reparse leaves O null, the parser's stored exception is thrown when there is one, and a
        /// ConfigException otherwise.
        /// </summary>
        public ParsedQuery NormalizeQuery(ParsedQuery query) {
            if (query.O == null && HttpUtil.z(query.C())) {
                query = ParsedQuery.F(query.C());
            }
            bool hasStatement = query.s() != null;
            if (hasStatement && query.s().c != null) {
                query = ParsedQuery.F(query.op());
                if (query.O == null) {
                    if (query.Y() != null) {
                        throw query.Y();
                    }
                    throw new ConfigException("SQLParser", "The query could not be processed.");
                }
            }
            return query;
        }

        /// <summary>
        /// Both metadata maps are cleared first, so lookups reflect only the latest query. Fields
        /// come from the statement or from the nested statement. The table's raw columns are loaded
        /// at most once, and only when a column reference appears and the table name passes
        /// HttpUtil.To. Entries are keyed by upper-cased field name, which lets GetColumnMetadata
        /// and GetParameterMetadata match regardless of case.
        /// </summary>
        public void CacheQueryMetadata(ParsedQuery query) {
            columnMetadata.Clear();
            parameterMetadata.Clear();
            ResultSet<FieldInfo> fields = null;
            string table = "";
            if (query.s() != null) {
                fields = query.s().bdu;
                table = query.s().bdw;
            } else if (query.j() != null && query.j().bej != null) {
                fields = query.j().bej.bdu;
                table = query.j().bej.bdw;
            }
            if (fields != null) {
                ResultSet<ConnectorAttributes> columns = null;
                using (Enumerator<FieldInfo> items = fields.X()) {
                    while (items.MoveNext()) {
                        FieldInfo field = items.Current;
                        if (field is ColumnReference) {
                            if (columns == null && !HttpUtil.To(table)) {
                                columns = this.GetColumnsWithMode(table, SchemaTableProvider.LoadMode.Raw);
                            }
                            columnMetadata.h(field.U.ToUpper(), ColumnMetadata.R((ColumnReference)field, IdentityTracker, table, columns));
                        } else if (field.m == FieldKind.Parameter) {
                            parameterMetadata.h(field.U.ToUpper(), field.M);
                        }
                    }
                }
            }
            if (query.s() != null && query.s().bdy != null) {
                query.s().bdy.yS(IdentityTracker);
            }
        }

        /// <summary>
        /// Upper-cases the lookup name to match the keys written by CacheQueryMetadata; an unknown
        /// name returns null.
        /// </summary>
        public ColumnMetadata GetColumnMetadata(string column) {
            string key = column.ToUpper();
            if (columnMetadata.ContainsKey(key)) {
                return columnMetadata.K(key);
            }
            return null;
        }

        public ParameterMetadata GetParameterMetadata(string name) {
            string key = name.ToUpper();
            if (parameterMetadata.ContainsKey(key)) {
                return parameterMetadata.K(key);
            }
            return null;
        }

        /// <summary>
        /// A name containing '.' is taken to carry its own extension and is used as is, such as
        /// "sys_connect.rsd". Otherwise descriptors get ".rsd" and other scripts ".rsb", so "Deals"
        /// becomes ".../Deals.rsd" or ".../Deals.rsb".
        /// </summary>
        public string GetSchemaFilePath(string table, bool isDescriptor) {
            if (table.IndexOf('.') >= 0) {
                return CombineSchemaPath(this.GetSchemaLocation(), table);
            }
            return CombineSchemaPath(this.GetSchemaLocation(), table) + (isDescriptor ? ".rsd" : ".rsb");
        }

        /** Combines the schema location with a file name, making sure there is exactly one "/" between them. */
        public static string CombineSchemaPath(string location, string file) {
            // One trailing "/" is removed, so "C:/schema/" and "Deals.rsd" give
            // "C:/schema/Deals.rsd".
            if (location.EndsWith("/")) {
                location = StringUtil.Q(location, 0, location.Length - 1);
            }
            // A location ending in db.rsc has that suffix removed, leaving the folder part of the
            // path.
            if (location.EndsWith("db.rsc")) {
                location = StringUtil.Q(location, 0, location.Length - "db.rsc".Length);
            }
            // A file that already starts with "/" is appended directly; a location rejected by
            // HttpUtil.To leaves the file name alone.
            if (file.StartsWith("/")) {
                return location + file;
            }
            if (!HttpUtil.To(location)) {
                return location + "/" + file;
            }
            return file;
        }

        /// <summary>
        /// Searches for compiled extensions: the location's directory when HttpUtil.U finds "*.dll"
        /// entries in it, else its bin subfolder when that passes HttpUtil.Td and holds such
        /// entries. Failures are ignored and leave the folder null. The executor is created either
        /// way, so ExecuteRequest can run afterwards.
        /// </summary>
        internal void InitializeRequestExecutor() {
            string assemblyFolder = null;
            try {
                string directory = HttpUtil.TM(GetLocation());
                if (!HttpUtil.To(directory)) {
                    string binFolder = HttpUtil.I(directory, "bin");
                    if (HttpUtil.U(directory, "*.dll").Length != 0) {
                        assemblyFolder = directory;
                    } else if (HttpUtil.Td(binFolder) && HttpUtil.U(binFolder, "*.dll").Length != 0) {
                        assemblyFolder = binFolder;
                    }
                }
            } catch (Exception) {
            }
            RequestExecutor = new RequestExecutor2((string)null, assemblyFolder, GetProviderOptions());
        }

        /// <summary>
        /// Does nothing without a replication log folder. Each change set writes to
        /// "&lt;stamp&gt;.log.tmp", with the stamp formatted down to milliseconds, and the writer
        /// appends, so two change sets started in the same millisecond share one file. A failure to
        /// open the writer becomes a ConfigException.
        /// </summary>
        public void FireBeginChangeSet(string table, ChangeSet changes, bool flag) {
            if (!IsReplicationLogEnabled()) {
                return;
            }
            replicationFileStamp = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff");
            string folder = GetPropertyOrDefault("replicationlogfolder", "");
            new SettingsFile(folder).UH();
            string path = HttpUtil.I(folder, replicationFileStamp + ".log.tmp");
            try {
                replicationWriter = new StreamWriter(path, true);
            } catch (Exception ex) {
                throw new ConfigException("fireBeginChangeSet", HttpUtil.pI(ex));
            }
        }

        /// <summary>
        /// A commit renames the .tmp file to .log; otherwise the temp path is handed to
        /// HttpUtil.Tn. Both paths are rebuilt from the folder property, so that property must not
        /// change between begin and end. Errors are logged at level 0 instead of thrown, and the
        /// writer field is cleared in every case.
        /// </summary>
        public void FireEndChangeSet(string table, bool commit) {
            if (!IsReplicationLogEnabled() || replicationWriter == null) {
                return;
            }
            try {
                replicationWriter.Close();
                string tempPath = HttpUtil.I(GetPropertyOrDefault("replicationlogfolder", ""), replicationFileStamp + ".log.tmp");
                string finalPath = HttpUtil.I(GetPropertyOrDefault("replicationlogfolder", ""), replicationFileStamp + ".log");
                if (commit) {
                    File.Move(tempPath, finalPath);
                } else {
                    HttpUtil.Tn(tempPath);
                }
            } catch (Exception ex) {
                Log("FireEndChangeSet: " + HttpUtil.pI(ex), 0);
            } finally {
                replicationWriter = null;
            }
        }

        /// <summary>
        /// Inserts and updates produce the same INSERT OR REPLACE text, so the log's replay does
        /// not depend on whether the row already existed.
        /// </summary>
        public void FireInsert(string table, ChangeRecord record) {
            this.WriteInsertOrUpdate(table, record);
        }

        public void FireUpdate(string table, ChangeRecord record) {
            this.WriteInsertOrUpdate(table, record);
        }

        /** Writes an INSERT OR REPLACE statement for the record to the replication log when logging is enabled. */
        private void WriteInsertOrUpdate(string table, ChangeRecord record) {
            // Column names and formatted values are built side by side from the script schema
            // rows, with a comma before every entry after the first. A value O'Neil whose type
            // maps to "string" gives "INSERT OR REPLACE INTO [Contacts] (Name) VALUES ('O' ||
            // x'27' || 'Neil');". A write failure becomes a ConfigException.
            if (!IsReplicationLogEnabled() || replicationWriter == null) {
                return;
            }
            LogBuilder columns = new LogBuilder();
            LogBuilder values = new LogBuilder();
            System.Data.DataTable schema = record.GetScriptSchema();
            for (int i = 0; i < schema.Rows.Count; i++) {
                if (i > 0) {
                    values.xa(",");
                    columns.xa(",");
                }
                System.Data.DataRow row = schema.Rows[i];
                columns.xa(row["ColumnName"] as string);
                values.xa(this.FormatSqlValue(record.GetValue(i), ConfigReader.W(row["SystemDataType"] as Type)));
            }
            try {
                replicationWriter.Write("INSERT OR REPLACE INTO [" + table + "] (" + columns.ToString() + ") VALUES (" + values.ToString() + ");" + HttpUtil.T);
            } catch (Exception ex) {
                throw new ConfigException("fireInsertOrUpdate", HttpUtil.pI(ex));
            }
        }

        /** Writes a DELETE statement for the record to the replication log when logging is enabled. */
        public void FireDelete(string table, ChangeRecord record) {
            // Uses only the first schema column and value as the key, giving for example "DELETE
            // FROM [Contacts] WHERE Id=5;". The column name is not bracketed, unlike the table.
            if (!IsReplicationLogEnabled() || replicationWriter == null) {
                return;
            }
            System.Data.DataRow row = record.GetScriptSchema().Rows[0];
            string column = row["ColumnName"] as string;
            string value = this.FormatSqlValue(record.GetValue(0), ConfigReader.W(row["SystemDataType"] as Type));
            try {
                replicationWriter.Write("DELETE FROM [" + table + "] WHERE " + column + "=" + value + ";" + HttpUtil.T);
            } catch (Exception ex) {
                throw new ConfigException("fireDelete", HttpUtil.pI(ex));
            }
        }

        /// <summary>
        /// Only kind 3 is logged; the SQL text is written unchanged, followed by ';' and a line
        /// break.
        /// </summary>
        public void FireInfo(int kind, string sql) {
            if (kind != 3 || replicationWriter == null || !IsReplicationLogEnabled()) {
                return;
            }
            try {
                replicationWriter.Write(sql + ";" + HttpUtil.T);
            } catch (Exception ex) {
                throw new ConfigException("fireInfo", HttpUtil.pI(ex));
            }
        }

        /// <summary>
        /// A null value becomes NULL, and NULL or text rejected by HttpUtil.To passes through
        /// unformatted. A missing type counts as string. Boolean true and false, in any case,
        /// become 1 and 0. Datetime text is normalized, treated as UTC when it ends in 'Z', then
        /// quoted. Strings are quoted, and every other type is written bare.
        /// </summary>
        private string FormatSqlValue(object value, string dataType) {
            string text = value == null ? "NULL" : value.ToString();
            if (!HttpUtil.To(text) && !StringUtil.s(text, "NULL")) {
                if (HttpUtil.To(dataType)) {
                    dataType = "string";
                } else {
                    dataType = dataType.ToLower();
                }
                if (dataType.Equals("boolean")) {
                    if (text.ToLower().Equals("true")) {
                        text = "1";
                    } else if (text.ToLower().Equals("false")) {
                        text = "0";
                    }
                } else if (dataType.Equals("datetime")) {
                    try {
                        bool isUtc = text.EndsWith("Z");
                        text = this.QuoteSqlString(ValueNormalizer.F(text, isUtc, true).sT(""));
                    } catch (Exception ex) {
                        throw new ConfigException("normalizeValue", HttpUtil.pI(ex));
                    }
                } else if (dataType.Equals("string")) {
                    text = this.QuoteSqlString(text);
                }
            }
            return text;
        }

        /// <summary>
        /// Builds a SQL string expression in which tab, CR, LF, single quote and semicolon become
        /// hex literals and every other run of characters sits inside quotes, all joined by "||".
        /// Tracing "O'Neil": 'O' opens "'O"; the quote closes it to "'O' " and adds "|| x'27' ";
        /// 'N' opens "|| 'N"; the end closes with "'", giving 'O' || x'27' || 'Neil'.
        /// </summary>
        private string QuoteSqlString(string text) {
            string concat = "||";
            string result = "";
            bool inQuote = false;
            for (int i = 0; i < text.Length; i++) {
                char c = text[i];
                switch (c) {
                case '\t':
                case '\n':
                case '\r':
                case '\'':
                case ';':
                    if (inQuote) {
                        result += "' ";
                        inQuote = false;
                    }
                    if (result.Length > 0) {
                        result = result + concat + " ";
                    }
                    result = result + this.HexLiteral(c) + " ";
                    break;
                default:
                    if (!inQuote) {
                        if (result.Length > 0) {
                            result = result + concat + " ";
                        }
                        result += "'";
                        inQuote = true;
                    }
                    result = result + c;
                    break;
                }
            }
            if (inQuote) {
                result += "'";
            }
            return result;
        }

        /// <summary>
        /// Keeps only the low byte of the character as two hex digits, so ';' becomes x'3B' and a
        /// line feed x'0A'.
        /// </summary>
        private string HexLiteral(char c) {
            byte code = (byte)c;
            return "x'" + HexDigits[code >> 4 & 15] + HexDigits[code & 15] + "'";
        }

        /** Returns true if the file has an rsd extension. */
        protected internal bool IsDescriptorFile(string path) {
            // Compares the lowercased extension, so "Deals.RSD" counts as a descriptor and "Deals"
            // with no extension does not.
            return this.GetExtensionLower(path).Equals(".rsd");
        }

        /// <summary>
        /// Goes through the same path as GetTables with rawRows and includeHidden off, so built
        /// rows come back and hidden views are left out.
        /// </summary>
        public ResultSet<ConnectorAttributes> GetViews(string pattern) {
            return GetSchemaRowsFor(SchemaScope.Views, pattern, false, false);
        }

        public ResultSet<ConnectorAttributes> GetTables(string pattern) {
            return GetSchemaRowsFor(SchemaScope.Tables, pattern, false, false);
        }

        public void TestConnection() {
            // Returns at once when OpenConnection has set up a query processor in ayh.
            if (ayh != null) {
                return;
            }
            string script = "sys_connect.rsd";
            // Without sys_connect.rsd on disk or in the provider, the test fails with
            // ConnectionException. A compiled fallback command registered for the full path runs
            // instead of the script. Kind Connect makes ExecuteRequest pass every connection
            // property as input.
            if (!HttpUtil.F(HttpUtil.I(this.GetSchemaLocation(), script)) && !GetSchemaProvider().A(script)) {
                throw ErrorFactory.L("ConnectionException", "This provider does not support testing connections.", new object[0]);
            }
            string path = HttpUtil.I(this.GetSchemaLocation(), script);
            ICommand command = null;
            if (HubSpotRegistry.FallbackTypes != null && HubSpotRegistry.FallbackTypes.ContainsKey(path)) {
                command = (ICommand)ScriptLoader.xl(HubSpotRegistry.FallbackTypes.K(path));
            }
            if (command == null) {
                ExecuteQuery(path, (NameMap)null, 0, OperationKind.Connect);
            } else {
                ExecuteScript(command, (NameMap)null, 0, OperationKind.Connect);
            }
        }

        private string GetExtensionLower(string path) {
            string extension = this.GetExtension(path);
            return extension != null ? extension.ToLower() : extension;
        }

        /// <summary>
        /// Returns everything from the last '.' onward, so "a.b.rsd" gives ".rsd"; no dot gives ""
        /// and null gives null.
        /// </summary>
        private string GetExtension(string path) {
            if (path == null) {
                return null;
            }
            int dot = path.LastIndexOf('.');
            if (dot == -1) {
                return "";
            }
            return StringUtil.Q(path, dot, path.Length);
        }

        /// <summary>
        /// Enabled exactly when HttpUtil.To rejects the replicationlogfolder value; any exception
        /// counts as disabled.
        /// </summary>
        private bool IsReplicationLogEnabled() {
            bool enabled = false;
            try {
                enabled = !HttpUtil.To(GetPropertyOrDefault("replicationlogfolder", ""));
            } catch (Exception) {
            }
            return enabled;
        }

        /// <summary>
        /// A missing or empty value returns the default, and so does a value ValueParser.X throws
        /// on.
        /// </summary>
        public bool GetBoolProperty(string name, bool defaultValue) {
            try {
                string value = properties.K(name.ToLower());
                return value == null || value.Length <= 0 ? defaultValue : ValueParser.X(value);
            } catch (Exception) {
                return defaultValue;
            }
        }

        /// <summary>
        /// Only a null lookup is replaced by the default; an empty stored string is returned as it
        /// is, unlike GetBoolProperty.
        /// </summary>
        public string GetPropertyOrDefault(string name, string defaultValue) {
            string value = properties.K(name.ToLower());
            return value == null ? defaultValue : value;
        }

        /// <summary>
        /// Reads the registry-wide connection settings, not this connection's properties.
        /// </summary>
        public string GetAppSetting(string name) {
            return HubSpotRegistry.ConnectionProperties.j(name);
        }

        /// <summary>
        /// Returns the normalized keys, including the catalog, schema, user and password aliases
        /// and the internal names starting with "_".
        /// </summary>
        public ResultSet<string> GetPropertyNames() {
            ResultSet<string> names = new ResultSet<string>();
            KeyCursor keys = properties.A();
            while (keys.br()) {
                names.Add((string)keys.bf());
            }
            return names;
        }

        /// <summary>
        /// Handles the OAuth step first and hands the input to QueryObserver before the run, so the
        /// observer sees the input before ExecuteRequest adds the method header and, for Connect
        /// runs, the connection properties.
        /// </summary>
        public ResultSet<ConnectorAttributes> ExecuteQuery(string script, NameMap input, int method, OperationKind kind) {
            this.EnsureOAuth(kind);
            if (QueryObserver != null) {
                QueryObserver.h(input);
            }
            return ExecuteRequest((object)script, input, method, kind);
        }

        /// <summary>
        /// Does the same as ExecuteQuery for a compiled command in place of a script path.
        /// </summary>
        public ResultSet<ConnectorAttributes> ExecuteScript(ICommand command, NameMap input, int method, OperationKind kind) {
            this.EnsureOAuth(kind);
            if (QueryObserver != null) {
                QueryObserver.h(input);
            }
            return ExecuteRequest((object)command, input, method, kind);
        }

        /// <summary>
        /// Skips Info and Disconnect runs, and Schema runs unless the registry sets
        /// UseOAuthForSchemaQuery. It also does nothing before OpenConnection creates oauthSession,
        /// or when the session reports OAuth is not in use. After authenticating it logs the token
        /// timestamp and expiry at level 5 with the token values masked.
        /// </summary>
        private void EnsureOAuth(OperationKind kind) {
            bool oauthForSchema = HubSpotRegistry.ConnectionProperties.e("UseOAuthForSchemaQuery");
            bool isSchema = kind == OperationKind.Schema;
            bool isInfo = kind == OperationKind.Info;
            bool isDisconnect = kind == OperationKind.Disconnect;
            bool skip = isInfo || (isSchema && !oauthForSchema) || isDisconnect;
            if (skip || oauthSession == null || !oauthSession.ShouldUseOAuth()) {
                return;
            }
            oauthSession.Authenticate();
            Log("_persist_oauthaccesstoken: [*****], _persist_oauthaccesstokensecret: [*****], _persist_token_timestamp: [" + this.GetConnectionProperty("_persist_token_timestamp") + "], _persist_oauthexpiresin: [" + this.GetConnectionProperty("_persist_oauthexpiresin") + "], _persist_oauthrefreshtoken: [*****]", 5);
        }

        /** Runs the script or command and returns its results. */
        internal ResultSet<ConnectorAttributes> ExecuteRequest(object script, NameMap input, int method, OperationKind kind) {
            // A null input is replaced so the method header and Connect properties below have
            // somewhere to go.
            if (input == null) {
                input = new NameMap();
            }
            // Opens the connection lazily; OpenConnection builds RequestExecutor before it runs
            // any script, so this does not recurse.
            if (RequestExecutor == null) {
                OpenConnection();
            }
            // RequestExecutor.s() is called here and again after the results are collected,
            // bracketing the run.
            RequestExecutor.s();
            ((ConnectionAccessor)RequestExecutor.j()).Y().blp.L = true;
            ((ConnectionAccessor)RequestExecutor.j()).Y().blp.F = true;
            ExecutionStart = Clock.O();
            // A request whose input holds @info, as sent by QuerySchemaInfo and QueryInfo, gets an
            // info-only context.
            bool infoOnly = input.Contains("@info");
            RequestContext context = new RequestContext(RequestExecutor.j(), infoOnly);
            RequestExecutor.m(context);
            if (properties != null) {
                // Connect runs receive every connection property as input, including the internal
                // ones starting with "_".
                if (kind == OperationKind.Connect) {
                    ConnectorAttributes target = RequestExecutor.e();
                    target.CopyFrom(RequestExecutor.A());
                    KeyCursor keys = properties.A();
                    while (keys.br()) {
                        string key = (string)keys.bf();
                        input.K(key, properties.K(key));
                    }
                }
                // The handler array is sized to exactly the handlers present: SessionHandler
                // always comes first, followed by QueryObserver, SecondaryObserver and
                // ThirdObserver in that order when set.
                int handlerCount = 1;
                if (QueryObserver != null) {
                    ParsedQuery query = QueryObserver.t();
                    if (query.ok() != null) {
                        hasQueryTarget = true;
                    }
                    handlerCount++;
                }
                if (SecondaryObserver != null) {
                    handlerCount++;
                }
                if (ThirdObserver != null) {
                    handlerCount++;
                }
                IRequestHandler[] handlers = new IRequestHandler[handlerCount];
                int index = 0;
                handlers[index++] = new SessionHandler(this);
                if (QueryObserver != null) {
                    handlers[index++] = QueryObserver;
                }
                if (SecondaryObserver != null) {
                    handlers[index++] = SecondaryObserver;
                }
                if (ThirdObserver != null) {
                    handlers[index++] = ThirdObserver;
                }
                RequestExecutor.t(handlers);
            }
            // Maps the method code to @x-http-method: 0 GET, 1 POST, 2 MERGE, 3 DELETE, 4
            // GETDELETED; any other code sets no header.
            switch (method) {
            case 0:
                input.K("@x-http-method", "GET");
                break;
            case 1:
                input.K("@x-http-method", "POST");
                break;
            case 2:
                input.K("@x-http-method", "MERGE");
                break;
            case 3:
                input.K("@x-http-method", "DELETE");
                break;
            case 4:
                input.K("@x-http-method", "GETDELETED");
                break;
            }
            RequestExecutor.U(input);
            // Properties named "pseudo:X" are copied onto the executor item as attribute X, so
            // "pseudo:limit" becomes "limit"; keys are already lowercased, so the prefix test is
            // effectively case-blind.
            KeyCursor propertyKeys = properties.A();
            ((MutableRecord)RequestExecutor.A()).N(true);
            while (propertyKeys.br()) {
                string key = (string)propertyKeys.bf();
                if (key.ToLower().StartsWith("pseudo:")) {
                    string attribute = StringUtil.N(key, "pseudo:".Length);
                    RequestExecutor.A().SetAttr(attribute, properties.K(key));
                }
            }
            // For Query runs, the statement's bdy member is evaluated against IdentityTracker. A
            // false result sets mode 2 on the observer and, unless ResultsIncludeSchema is
            // configured, returns an empty set without running the script. A true result clears
            // bdy before the script runs.
            if (kind == OperationKind.Query && QueryObserver != null) {
                ParsedQuery query = QueryObserver.t();
                if (query.s() != null && query.s().bdy != null) {
                    object evaluated = query.s().bdy.yr(IdentityTracker);
                    if (evaluated != null) {
                        if (evaluated.Equals(false)) {
                            QueryObserver.P(2);
                            if (HubSpotRegistry.ConnectionProperties.v("ResultsIncludeSchema", null) == null) {
                                return new ResultSet<ConnectorAttributes>();
                            }
                        } else if (evaluated.Equals(true)) {
                            query.s().bdy = null;
                        }
                    }
                }
                // Column definitions from the observer's query are written onto the executor item
                // under '#'-suffixed names, one set per column.
                if (query.h() != null) {
                    ConnectorAttributes target = RequestExecutor.A();
                    ((MutableRecord)target).N(true);
                    using (Enumerator<ColumnInfo> columns = query.h().o.X()) {
                        while (columns.MoveNext()) {
                            ColumnInfo column = columns.Current;
                            target.SetAttr("columnname#", column.P);
                            target.SetAttr("datatype#", column.Y);
                            target.SetAttr("rsbdatatype#", column.X());
                            target.SetAttr("iskey#", "" + column.F);
                            target.SetAttr("columnsize#", column.J ?? "");
                            target.SetAttr("isnullable#", "" + column.q);
                            target.SetAttr("columndefault#", column.r ?? "");
                            target.SetAttr("autoincrement#", column.T ?? "");
                        }
                    }
                }
            }
            // A compiled command runs directly. A path is loaded as a file when kind is None or
            // the file exists; otherwise its file name is looked up under the schema location,
            // then in the provider's embedded scripts. When neither has it, "Invalid object name"
            // is raised with the profile prefixed, so profile "Sales" and object "Deals" report
            // 'Sales.Deals'.
            if (script is ICommand) {
                RequestExecutor.D((ICommand)script);
            } else {
                string path = (string)script;
                if (kind == OperationKind.None || new SettingsFile(path).B()) {
                    LoadScript(path);
                } else {
                    string location = this.FindFile(this.GetSchemaLocation(), false);
                    string fileName = HttpUtil.Y(RequestExecutor.j(), path);
                    string objectName = HttpUtil.t(RequestExecutor.j(), path);
                    string fullPath = HttpUtil.I(location, fileName);
                    if (HttpUtil.F(fullPath)) {
                        LoadScript(fullPath);
                    } else {
                        string embedded = GetSchemaProvider().t(fileName);
                        if (HttpUtil.To(embedded)) {
                            string name = objectName;
                            string profile = GetProfileSchema();
                            if (profile != null && profile.Length > 0) {
                                name = profile + "." + name;
                            }
                            throw ErrorFactory.L("ConnectionException", "Invalid object name '{0}'.", new object[] { name });
                        }
                        this.LoadEmbeddedScript(embedded, fileName, location);
                    }
                }
            }
            lastRequestItem = context.A();
            ResultSet<ConnectorAttributes> results = context.D();
            // Client-side filtering applies only to GET runs of a script path when the last row
            // carries filter@client and the observer names a Table. If filtering throws, the
            // unfiltered results are kept.
            if (method == 0 && results.Y() > 0 && !HttpUtil.To(results.O(results.Y() - 1).GetAttr("filter@client")) && !HttpUtil.To(QueryObserver.yy("Table")) && script is string) {
                try {
                    results = this.ApplyClientFilter(results, input, (string)script);
                } catch (Exception) {
                }
            }
            context.L();
            RequestExecutor.s();
            // Recomputed on every run and set only for Query runs: with RowLimit 100, a run
            // returning 101 rows sets it, while -1 never does.
            RowLimitReached = false;
            if (RowLimit != -1 && results.Y() > RowLimit && kind == OperationKind.Query) {
                RowLimitReached = true;
            }
            return results;
        }

        /// <summary>
        /// Filters through a separate temporary connection whose SessionHandler is bound to that
        /// connection, then resets the temporary connection in finally. When no rows survive and
        /// the last row names a next page, that page is fetched through ExecutePagedQuery, which
        /// moves this connection's pagingState.
        /// </summary>
        private ResultSet<ConnectorAttributes> ApplyClientFilter(ResultSet<ConnectorAttributes> results, NameMap input, string script) {
            HubSpotConnection connection = new HubSpotConnection();
            try {
                connection.OpenConnection();
                if (input == null) {
                    input = new NameMap();
                }
                RequestExecutor2 executor = new RequestExecutor2((string)null, (string)null, GetProviderOptions());
                SessionHandler[] handlers = new SessionHandler[] { new SessionHandler(connection) };
                executor.t(handlers);
                ResultFilter filter = new ResultFilter(executor.j());
                ColumnBinding paging = new ColumnBinding();
                paging.TargetName = results.O(results.Y() - 1).GetAttr("rows@next");
                if (paging.TargetName == null) {
                    paging.TargetName = "";
                }
                input.K("rows@next", paging.TargetName);
                paging.Values = input;
                paging.SourceName = script;
                paging.Reader = QueryObserver;
                ResultSet<ConnectorAttributes> filtered = this.FilterResults(results, filter, QueryObserver.yy("Table"));
                if ((filtered == null || filtered.Y() == 0) && !HttpUtil.To(paging.TargetName)) {
                    filtered = this.ExecutePagedQuery(paging);
                }
                return filtered;
            } finally {
                connection.Reset();
            }
        }

        /// <summary>
        /// Uses the table's columns, the last row's filter@client value and CacheDb.t(), so CacheDb
        /// must already exist; filter.v is then called with the table.
        /// </summary>
        private ResultSet<ConnectorAttributes> FilterResults(ResultSet<ConnectorAttributes> results, ResultFilter filter, string table) {
            results = filter.R(results, GetColumns(table), table, results.O(results.Y() - 1).GetAttr("filter@client"), CacheDb.t());
            filter.v(table);
            return results;
        }

        /// <summary>
        /// Sets X to true and the connection location on the state returned by dt(), then the
        /// loader takes the embedded content under the schema folder and file name and applies it
        /// to the connection state.
        /// </summary>
        private void LoadEmbeddedScript(string content, string fileName, string location) {
            ConnectionHandle handle = RequestExecutor.j();
            ConnectionState state = ((ConnectionAccessor)handle).Y();
            MetadataLoader loader = new MetadataLoader((string)null);
            state.dt().X = true;
            state.dt().n = GetLocation();
            loader.O(location, fileName, content, (string)null, (string)null);
            loader.h(state);
        }

        private void LoadScript(string path) {
            ConnectionHandle handle = RequestExecutor.j();
            ((ConnectionAccessor)handle).O(path);
        }

        public void ClearPaging() {
            this.pagingState = null;
        }

        internal string GetConnectionString(bool forCacheKey) {
            return this.BuildConnectionString(forCacheKey, false);
        }

        /// <summary>
        /// Names pass through ObjectList.Sort before joining, so the same property set gives the
        /// same string; this matters because the result serves as cacheKey and as the QueryCache
        /// key. Empty values and connectionobject are left out, and cache-key mode also drops "_"
        /// names and names IsCacheKeyProperty rejects. Values are quoted with inner quotes doubled,
        /// giving for example timeout="30";user="a".
        /// </summary>
        internal string BuildConnectionString(bool forCacheKey, bool maskSecrets) {
            LogBuilder builder = new LogBuilder();
            ObjectList names = new ObjectList();
            KeyCursor keys = properties.A();
            while (keys.br()) {
                names.Add(keys.bf());
            }
            names.Sort();
            for (int i = 0; i < names.O(); i++) {
                string name = (string)names.h(i);
                string value = properties.K(name);
                if (value.Equals("") || name.Equals(ConnectionObjectKey)) {
                    continue;
                }
                if (forCacheKey && name.StartsWith("_")) {
                    continue;
                }
                if (forCacheKey && !this.IsCacheKeyProperty(name)) {
                    continue;
                }
                // In the masked form, each value goes through HttpUtil.YP with its name before
                // quoting; OpenConnectionLogged logs this form.
                if (maskSecrets) {
                    value = HttpUtil.YP(name, value);
                }
                value = "\"" + value.Replace("\"", "\"\"") + "\"";
                if (builder.Q() > 0) {
                    builder.xa(";");
                }
                builder.xa(HttpUtil.YU("{0}={1}", new string[] { name, value }));
            }
            return builder.ToString();
        }

        /// <summary>
        /// A missing next token, or the same token as the current page, ends paging, since
        /// requesting the same token would fetch the same page again. Otherwise rows@next is
        /// written into the input and a new binding keeps the input, script and observer for the
        /// next call.
        /// </summary>
        public void UpdatePaging(ConnectorAttributes last, NameMap input, string script, IQueryObserver observer) {
            string next = last.GetAttr("rows@next");
            if (next == null || next.Equals("") || this.pagingState != null && next.Equals(this.pagingState.TargetName)) {
                this.pagingState = null;
                return;
            }
            input.K("rows@next", next);
            ColumnBinding binding = new ColumnBinding();
            binding.TargetName = next;
            binding.Values = input;
            binding.Reader = observer;
            binding.SourceName = script;
            this.pagingState = binding;
        }

        public ResultSet<ConnectorAttributes> GetSchemaRows(SchemaScope scope, string pattern) {
            return GetSchemaRowsFor(scope, pattern, false, false);
        }

        public ResultSet<ConnectorAttributes> GetSchemaRowsFor(SchemaScope scope, string pattern, bool rawRows, bool includeHidden) {
            return QuerySchema(scope, pattern, rawRows, true, includeHidden);
        }

        /// <summary>
        /// Runs under the static SyncRoot, so schema listings from all connections run one at a
        /// time. A pattern is first looked up in the table cache. On a miss, ListTables is
        /// consulted, and the sys_views.rsd script (for views) or sys_tables.rsd (for any other
        /// scope) runs only when no file or embedded script matched. Rows come back in name order,
        /// or built as table rows unless rawRows is set.
        /// </summary>
        public ResultSet<ConnectorAttributes> QuerySchema(SchemaScope scope, string pattern, bool rawRows, bool logResult, bool includeHidden) {
            lock (SyncRoot) {
                LogBuilder message = new LogBuilder();
                message.xa("Executed table schema query: Table Pattern: [" + pattern + "], ");
                long start = Clock.O();
                bool hasPattern = !HttpUtil.To(pattern);
                ResultSet<ConnectorAttributes> results = new ResultSet<ConnectorAttributes>();
                try {
                    NameMap input = new NameMap();
                    ResultSet<ConnectorAttributes> found = new ResultSet<ConnectorAttributes>();
                    List<string> names = new List<string>();
                    // GetCachedTable returns null for an empty pattern, so unfiltered listings
                    // always go to the sources.
                    ConnectorAttributes cached = GetCachedTable(cacheKey, pattern, scope, schemaCacheSeconds);
                    if (cached != null) {
                        bool hidden = ValueParser.X(cached.GetAttr("IsHidden"));
                        if (!hidden || includeHidden) {
                            found.Add(cached);
                            names.Add(pattern.ToUpper());
                        }
                    }
                    if (found.Y() <= 0) {
                        string script;
                        string cacheTable;
                        switch (scope) {
                        case SchemaScope.Views:
                            script = "sys_views.rsd";
                            cacheTable = "sys_views";
                            break;
                        default:
                            script = "sys_tables.rsd";
                            cacheTable = "sys_tables";
                            break;
                        }
                        bool matched = false;
                        ResultSet<ConnectorAttributes> listed = this.ListTables(scope, pattern);
                        using (Enumerator<ConnectorAttributes> items = listed.X()) {
                            while (items.MoveNext()) {
                                ConnectorAttributes item = items.Current;
                                string name = item.GetAttr("TableName");
                                bool hidden = ValueParser.X(item.GetAttr("IsHidden"));
                                // Every listed item is cached, hidden ones included; includeHidden
                                // only decides whether it is returned.
                                this.CacheTable(cacheKey, name, item, scope, schemaCacheSeconds);
                                if ((!hidden || includeHidden) && name != null && name.Length > 0) {
                                    found.Add(item);
                                    names.Add(name.ToUpper());
                                }
                            }
                        }
                        // With a pattern, any match from files or embedded scripts makes the
                        // script query unnecessary.
                        if (hasPattern) {
                            matched = names.Count > 0;
                        }
                        if (!matched && (HttpUtil.F(HttpUtil.I(this.GetSchemaLocation(), script)) || GetSchemaProvider().A(script))) {
                            string path = HttpUtil.I(this.GetSchemaLocation(), script);
                            if (hasPattern) {
                                input.K("TableName", pattern);
                            }
                            ResultSet<ConnectorAttributes> rows = null;
                            DbConnection cacheConnection = null;
                            try {
                                // With cachemetadata on, rows are read from the cache table first;
                                // a read failure or an empty read falls through to the script,
                                // whose rows are then written back, ignoring write failures. The
                                // cache connection is closed in finally.
                                if (GetCacheMetadataEnabled()) {
                                    cacheConnection = OpenCacheDb(GetCacheProvider(), GetCacheConnectionString());
                                    try {
                                        rows = ReadRows(cacheConnection, cacheTable, pattern);
                                    } catch (Exception) {
                                        rows = null;
                                    }
                                }
                                if (rows == null || rows.Y() < 1) {
                                    ICommand command = null;
                                    if (HubSpotRegistry.FallbackTypes != null && HubSpotRegistry.FallbackTypes.ContainsKey(path)) {
                                        command = (ICommand)ScriptLoader.xl(HubSpotRegistry.FallbackTypes.K(path));
                                    }
                                    if (command == null) {
                                        rows = ExecuteQuery(path, input, 0, OperationKind.Schema);
                                    } else {
                                        rows = ExecuteScript(command, input, 0, OperationKind.Schema);
                                    }
                                    if (GetCacheMetadataEnabled()) {
                                        try {
                                            InsertRows(cacheConnection, cacheTable, rows);
                                        } catch (Exception) {
                                        }
                                    }
                                }
                            } finally {
                                CloseDb(cacheConnection);
                            }
                            using (Enumerator<ConnectorAttributes> items = rows.X()) {
                                while (items.MoveNext()) {
                                    ConnectorAttributes item = items.Current;
                                    string name = item.GetAttr("TableName");
                                    // Rows without a name, or whose upper-cased name is already
                                    // listed, are skipped, so file and embedded entries take
                                    // precedence over script rows.
                                    if (name == null || name.Length <= 0 || names.Contains(name.ToUpper())) {
                                        continue;
                                    }
                                    string tableName = item.GetAttr("TableName");
                                    bool hidden = ValueParser.X(item.GetAttr("IsHidden"));
                                    this.CacheTable(cacheKey, name, item, scope, schemaCacheSeconds);
                                    if (hidden && !includeHidden) {
                                        continue;
                                    }
                                    names.Add(tableName);
                                    found.Add(item);
                                }
                            }
                        }
                    }
                    // Names are sorted unless the registry turns SortTables off.
                    if (HubSpotRegistry.ConnectionProperties.W("SortTables", true) && names.Count > 1) {
                        names.Sort();
                    }
                    string nameAttribute = "TableName";
                    // For each name, only the first found row with that name is used. With a
                    // pattern, the search stops after the first name that yields a result.
                    foreach (string name in names) {
                        using (Enumerator<ConnectorAttributes> items = found.X()) {
                            while (items.MoveNext()) {
                                ConnectorAttributes item = items.Current;
                                string tableName = item.GetAttr(nameAttribute);
                                if (!HttpUtil.YS(tableName, name)) {
                                    continue;
                                }
                                if (hasPattern && !HttpUtil.YS(tableName, pattern)) {
                                    continue;
                                }
                                if (rawRows) {
                                    results.Add(item);
                                } else {
                                    string schema = GetSchemaName();
                                    if (UsesUpperCaseIdentifiers()) {
                                        if (tableName != null) {
                                            tableName = tableName.ToUpper();
                                        }
                                        if (schema != null) {
                                            schema = schema.ToUpper();
                                        }
                                    }
                                    ConnectorAttributes row = SchemaHelper.BuildTableRow(GetCatalogName(), schema, tableName, scope, item.GetAttr("Properties"));
                                    results.Add(row);
                                }
                                break;
                            }
                        }
                        if (hasPattern && results.Y() > 0) {
                            break;
                        }
                    }
                } catch (Exception ex) {
                    // Errors are logged at level 0 when logResult is set and then rethrown;
                    // success is logged at level 1 with the row count and elapsed milliseconds.
                    message.xa("Error: " + HttpUtil.pI(ex));
                    if (logResult) {
                        Log(message.ToString(), 0);
                    }
                    throw;
                }
                long end = Clock.O();
                message.xa("Success: " + results.Y() + " results (" + (end - start) + " ms)");
                if (logResult) {
                    Log(message.ToString(), 1);
                }
                return results;
            }
        }

        public ResultSet<ConnectorAttributes> ListAllTables(SchemaScope scope) {
            return this.ListTables(scope, null);
        }

        /** Lists the objects of the given scope found in the schema location and the embedded scripts, optionally filtered by name. */
        public ResultSet<ConnectorAttributes> ListTables(SchemaScope scope, string pattern) {
            // Tables and Views keep .rsd files whose methods map to the requested scope;
            // Procedures keeps files that are not .rsd.
            bool filterByMethods = scope != SchemaScope.Procedures;
            ResultSet<string> names = new ResultSet<string>();
            ResultSet<ConnectorAttributes> tables = new ResultSet<ConnectorAttributes>();
            ResultSet<ConnectorAttributes> files = new ResultSet<ConnectorAttributes>();
            if (GetLocation() != null && GetLocation() != "") {
                files = ListSchemaFiles();
            }
            bool found = false;
            bool hasPattern = !HttpUtil.To(pattern);
            for (int i = 0; i < files.Y(); i++) {
                ConnectorAttributes file = files.O(i);
                string name = GetBaseName(file.GetAttr("rsb:filename"));
                // The pattern is compared case-insensitively with the file's base name, so "deals"
                // matches Deals.rsd.
                if (hasPattern && !name.ToLower().Equals(pattern.ToLower())) {
                    continue;
                }
                if (name != null && UsesUpperCaseIdentifiers()) {
                    name = name.ToUpper();
                }
                bool isDescriptor = this.IsDescriptorFile(file.GetAttr("rsb:filename"));
                if (filterByMethods && isDescriptor) {
                    SchemaScope fileScope = this.GetScopeFromMethods(file.GetAttr("rsb:methods"));
                    ConnectorAttributes row = RecordFactory.L();
                    if (scope == fileScope) {
                        names.Add(name.ToUpper());
                        row.SetAttr("TableName", name);
                        row.SetAttr("Properties", file.GetAttr("rsb:properties"));
                        tables.Add(row);
                    }
                } else if (!filterByMethods && !isDescriptor) {
                    ConnectorAttributes row = RecordFactory.L();
                    names.Add(name.ToUpper());
                    row.SetAttr("TableName", name);
                    row.SetAttr("Properties", file.GetAttr("rsb:properties"));
                    tables.Add(row);
                }
                // With a pattern, the first file with a matching name ends the search, even when
                // its kind did not fit the scope, and embedded scripts are then not consulted.
                if (hasPattern) {
                    found = true;
                    break;
                }
            }
            if (!found) {
                ResultSet<ConnectorAttributes> embedded = this.QueryEmbeddedScripts(pattern);
                for (int i = 0; i < embedded.Y(); i++) {
                    string embeddedName = embedded.O(i).GetAttr("embeddedname");
                    string name = GetBaseName(embeddedName);
                    if (name != null && UsesUpperCaseIdentifiers()) {
                        name = name.ToUpper();
                    }
                    // Embedded scripts whose name is already listed from disk are skipped, so a
                    // file overrides an embedded script of the same name; SYS_ scripts are never
                    // listed.
                    if (names.Contains(GetBaseName(embeddedName.ToUpper()))) {
                        continue;
                    }
                    if (embeddedName.ToUpper().StartsWith("SYS_")) {
                        continue;
                    }
                    // The upper-case ".RSD" test works because QueryEmbeddedScripts always appends
                    // ".RSD" or ".RSB".
                    if (filterByMethods && embeddedName.EndsWith(".RSD")) {
                        ConnectorAttributes row = RecordFactory.L();
                        SchemaScope fileScope = this.GetScopeFromMethods(embedded.O(i).GetAttr("info:methods"));
                        if (scope == fileScope) {
                            names.Add(GetBaseName(embeddedName).ToUpper());
                            row.SetAttr("TableName", name);
                            row.SetAttr("Properties", embedded.O(i).GetAttr("info:properties"));
                            tables.Add(row);
                        }
                    } else if (!filterByMethods && !embeddedName.EndsWith(".RSD")) {
                        ConnectorAttributes row = RecordFactory.L();
                        names.Add(GetBaseName(embeddedName).ToUpper());
                        row.SetAttr("TableName", name);
                        row.SetAttr("Properties", embedded.O(i).GetAttr("info:properties"));
                        tables.Add(row);
                    }
                }
            }
            return tables;
        }

        /** Runs the embedded scripts and returns their info items. */
        private ResultSet<ConnectorAttributes> QueryEmbeddedScripts(string pattern) {
            // Each provider script passing the optional name filter runs in info mode. An empty
            // info result raises ConnectionException. The embedded name is info:name without
            // spaces, plus ".RSD" when the script name ends in ".RSD" and ".RSB" otherwise, so
            // "Deal Stages" from DEALSTAGES.RSD becomes "DealStages.RSD". With a pattern, only the
            // first match runs.
            NameMap input = new NameMap();
            SchemaProvider provider = GetSchemaProvider();
            ResultSet<ConnectorAttributes> results = new ResultSet<ConnectorAttributes>();
            string[] scripts = provider.N();
            input.K("@info", "1");
            bool hasPattern = !HttpUtil.To(pattern);
            foreach (string script in scripts) {
                string name = GetBaseName(script);
                if (hasPattern && !name.ToLower().Equals(pattern.ToLower())) {
                    continue;
                }
                ResultSet<ConnectorAttributes> info = ExecuteQuery(script, input, 1, OperationKind.Info);
                if (info.Y() <= 0) {
                    throw ErrorFactory.L("ConnectionException", "Unable to get the info item.", new object[0]);
                }
                ConnectorAttributes item = info.O(0);
                string embeddedName = item.GetAttr("info:name");
                embeddedName = embeddedName.Replace(" ", "");
                if (script.EndsWith(".RSD")) {
                    embeddedName += ".RSD";
                } else {
                    embeddedName += ".RSB";
                }
                item.SetAttr("embeddedname", embeddedName);
                results.Add(item);
                if (hasPattern) {
                    break;
                }
            }
            return results;
        }

        /// <summary>
        /// Drops the folder and the last extension only, so "a.b.rsd" gives "a.b".
        /// </summary>
        private string GetBaseName(string path) {
            return Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>
        /// No methods means a read-only Views entry, and a single method must be GET. A comma list
        /// must include GET; it maps to Tables when methodNames.O() exceeds 1 and to Views
        /// otherwise. Any other method list raises ConnectionException.
        /// </summary>
        private SchemaScope GetScopeFromMethods(string methods) {
            if (methods == null || methods == "") {
                return SchemaScope.Views;
            }
            if (!methods.Contains(",")) {
                if (StringUtil.s(methods, "GET")) {
                    return SchemaScope.Views;
                }
                throw ErrorFactory.L("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods });
            }
            ObjectList methodNames = new ObjectList();
            string[] parts = HttpUtil.X(methods, true, ", ");
            foreach (string method in parts) {
                methodNames.Add(method.ToUpper());
            }
            if (!methodNames.Contains("GET")) {
                throw ErrorFactory.L("ConnectionException", "Invalid method {0} found in the script.", new object[] { methods });
            }
            return methodNames.O() > 1 ? SchemaScope.Tables : SchemaScope.Views;
        }

        /// <summary>
        /// Lists the top folder of the schema location when a profile schema is set, and of the
        /// connection location otherwise. Files ending in .rsb or .rsd that do not start with sys_
        /// are kept, in any case. Each file is parsed for its methods and properties; a file
        /// without info keeps no methods, which GetScopeFromMethods treats as Views.
        /// </summary>
        private ResultSet<ConnectorAttributes> ListSchemaFiles() {
            string profile = GetProfileSchema();
            string folder;
            if (!HttpUtil.To(profile)) {
                folder = HttpUtil.TM(this.GetSchemaLocation());
            } else {
                folder = HttpUtil.TM(GetLocation());
            }
            ResultSet<ConnectorAttributes> files = new ResultSet<ConnectorAttributes>();
            if (folder != null && !folder.Equals("")) {
                DirectoryInfo directory = new DirectoryInfo(folder);
                foreach (FileInfo file in directory.GetFiles("*.*")) {
                    string lower = file.Name.ToLower();
                    if ((lower.EndsWith(".rsb") || lower.EndsWith(".rsd")) && !lower.StartsWith("sys_")) {
                        ConnectorAttributes row = RecordFactory.L();
                        row.SetAttr("rsb:fullpath", file.FullName);
                        row.SetAttr("rsb:filename", file.Name);
                        files.Add(row);
                    }
                }
                using (Enumerator<ConnectorAttributes> items = files.X()) {
                    while (items.MoveNext()) {
                        ConnectorAttributes row = items.Current;
                        string fullPath = row.GetAttr("rsb:fullpath");
                        MetadataLoader loader = new MetadataLoader(fullPath);
                        loader.O();
                        MetadataInfo info = loader.r.L();
                        if (info != null) {
                            row.SetAttr("rsb:methods", info.blj);
                            row.SetAttr("rsb:properties", info.V);
                        }
                    }
                }
            }
            return files;
        }

        public ResultSet<ConnectorAttributes> GetColumns(string table) {
            return this.GetColumnsWithMode(table, SchemaTableProvider.LoadMode.Metadata);
        }

        /// <summary>
        /// Script tables return their INPUT items, read with the "*=*" rule so wildcard names
        /// survive filtering. Dynamic tables return one string column, at ordinal 0, for each entry
        /// in the registry's PseudoColumns. Any other kind returns an empty set.
        /// </summary>
        public ResultSet<ConnectorAttributes> GetProcedureColumns(string name) {
            TableKind kind = SchemaHelper.ResolveSchemaSource(this.GetSchemaLocation(), GetSchemaProvider(), name);
            ResultSet<ConnectorAttributes> columns = new ResultSet<ConnectorAttributes>();
            if (kind == TableKind.Script) {
                ResultSet<ConnectorAttributes> schema = this.GetTableSchemaFor(name, "*=*");
                using (Enumerator<ConnectorAttributes> items = schema.X()) {
                    while (items.MoveNext()) {
                        ConnectorAttributes item = items.Current;
                        string type = item.GetAttr("info:type");
                        if ("INPUT".Equals(type.ToUpper())) {
                            columns.Add(item);
                        }
                    }
                }
            } else if (kind == TableKind.Dynamic) {
                if (name != null && UsesUpperCaseIdentifiers()) {
                    name = name.ToUpper();
                }
                string pseudoColumns = HubSpotRegistry.ConnectionProperties.j("PseudoColumns");
                string[] pseudoNames = HttpUtil.I(pseudoColumns, true, ',');
                foreach (string pseudoName in pseudoNames) {
                    string columnName = pseudoName;
                    if (columnName != null && UsesUpperCaseIdentifiers()) {
                        columnName = columnName.ToUpper();
                    }
                    columns.Add(SchemaHelper.CreateColumn(GetCatalogName(), GetSchemaName(), name, columnName, 0, "string", false, false));
                }
            }
            return columns;
        }

        /// <summary>
        /// Flag 1 selects raw rows; 0 and every other value select built metadata.
        /// </summary>
        public ResultSet<ConnectorAttributes> GetColumnsByFlag(string table, int flag) {
            SchemaTableProvider.LoadMode mode = SchemaTableProvider.LoadMode.Metadata;
            if (flag == 0) {
                mode = SchemaTableProvider.LoadMode.Metadata;
            } else if (flag == 1) {
                mode = SchemaTableProvider.LoadMode.Raw;
            }
            return this.GetColumnsWithMode(table, mode);
        }

        public ResultSet<ConnectorAttributes> GetColumnsWithMode(string table, SchemaTableProvider.LoadMode mode) {
            return GetColumnsCore(table, mode, false, true);
        }

        /// <summary>
        /// Holds the per-table lock for the whole load. Caches are aged with 7200 first, then the
        /// raw rows come from the cache or are fetched and cached: sys_tablecolumns for dynamic
        /// tables, GetTableSchema for script tables. Raw mode returns those rows. Metadata mode
        /// builds them for dynamic tables, while script rows are already built. An empty result
        /// raises ConnectionException, and failures are logged and rethrown.
        /// </summary>
        public ResultSet<ConnectorAttributes> GetColumnsCore(string table, SchemaTableProvider.LoadMode mode, bool includeHidden, bool logResult) {
            object tableLock = GetTableLock(table);
            lock (tableLock) {
                LogBuilder message = new LogBuilder();
                message.xa("Executed column schema query: [" + table + "]. ");
                long start = Clock.O();
                ResultSet<ConnectorAttributes> result = null;
                ResultSet<ConnectorAttributes> columns = new ResultSet<ConnectorAttributes>();
                ResultSet<ConnectorAttributes> raw = new ResultSet<ConnectorAttributes>();
                try {
                    TableKind kind = SchemaHelper.ResolveSchemaSource(this.GetSchemaLocation(), GetSchemaProvider(), table);
                    ExpireCaches(7200);
                    raw = GetCachedColumns(cacheKey, table, schemaCacheSeconds);
                    if (raw != null) {
                        columns = raw;
                    } else {
                        if (kind == TableKind.Dynamic) {
                            raw = GetTableColumnsFromDb(table);
                        } else if (kind == TableKind.Script) {
                            raw = GetTableSchema(table);
                        }
                        CacheColumns(cacheKey, table, raw, schemaCacheSeconds);
                    }
                    if (mode == SchemaTableProvider.LoadMode.Raw) {
                        result = raw;
                    } else {
                        if (kind == TableKind.Dynamic) {
                            columns = BuildColumnMetadata(table, raw, includeHidden);
                        } else if (kind == TableKind.Script) {
                            columns = raw;
                        }
                        result = columns;
                    }
                    // The observer receives the raw rows under the lowercased table name,
                    // whichever mode was asked for.
                    if (QueryObserver != null) {
                        QueryObserver.bad.h(table.ToLower(), raw);
                    }
                    if (result.Y() <= 0) {
                        throw ErrorFactory.L("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[] { table });
                    }
                } catch (Exception ex) {
                    message.xa("Error: " + HttpUtil.pI(ex));
                    if (logResult) {
                        Log(message.ToString(), 0);
                    }
                    throw;
                }
                long end = Clock.O();
                message.xa("Success: " + result.Y() + " results (" + (end - start) + " ms)");
                if (logResult) {
                    Log(message.ToString(), 1);
                }
                return result;
            }
        }

        /// <summary>
        /// Keeps key columns and referencing columns. A References value must contain '.',
        /// otherwise ConnectionException is raised. Its first two pieces from HttpUtil.YX on '.'
        /// become ReferencedTableName and ReferencedColumnName.
        /// </summary>
        public ResultSet<ConnectorAttributes> GetForeignKeys(string table, SchemaTableProvider.LoadMode mode) {
            ResultSet<ConnectorAttributes> columns = this.GetColumnsWithMode(table, mode);
            ResultSet<ConnectorAttributes> keys = new ResultSet<ConnectorAttributes>();
            for (int i = 0; i < columns.Y(); i++) {
                ConnectorAttributes column = columns.O(i);
                bool isKey = HttpUtil.C(column.GetAttr("IsKey"), false);
                string references = column.GetAttr("References");
                bool hasReference = !HttpUtil.To(references);
                if (hasReference && references.IndexOf('.') == -1) {
                    throw ErrorFactory.L("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[] { references });
                }
                if (isKey || hasReference) {
                    ConnectorAttributes key = RecordFactory.L();
                    key.SetAttr("BaseCatalogName", column.GetAttr("BaseCatalogName"));
                    key.SetAttr("BaseSchemaName", column.GetAttr("BaseSchemaName"));
                    key.SetAttr("TableName", column.GetAttr("TableName"));
                    key.SetAttr("ColumnName", column.GetAttr("ColumnName"));
                    key.SetAttr("IsKey", column.GetAttr("IsKey"));
                    if (hasReference) {
                        key.SetAttr("IsForeignKey", "True");
                        key.SetAttr("References", references);
                        key.SetAttr("ReferencedTableName", HttpUtil.YX(references, '.')[0]);
                        key.SetAttr("ReferencedColumnName", HttpUtil.YX(references, '.')[1]);
                    }
                    keys.Add(key);
                }
            }
            return keys;
        }

        /// <summary>
        /// Turns sys_tablecolumns rows into column rows. The scale is taken from DECIMAL_DIGITS,
        /// then NumericScale, then scale; nullability from IsNullable, then IS_NULLABLE. The table
        /// name comes from the row only when the registry supports multiple schemas and the row has
        /// one. Hidden rows follow FilterTableSchema's rules but are kept when includeHidden is
        /// set. Ordinals count kept rows only.
        /// </summary>
        public ResultSet<ConnectorAttributes> BuildColumnMetadata(string table, ResultSet<ConnectorAttributes> raw, bool includeHidden) {
            ResultSet<ConnectorAttributes> columns = new ResultSet<ConnectorAttributes>();
            int ordinal = 0;
            bool multipleSchemas = HubSpotRegistry.ConnectionProperties.e("SupportsMultipleSchemas");
            bool normalize = ShouldNormalizeSchema();
            for (int i = 0; i < raw.Y(); i++) {
                ConnectorAttributes item = raw.O(i);
                string dataType = item.GetAttr("SystemDataType");
                dataType = this.ApplyIgnoreTypes(dataType);
                string scale = item.GetAttr("DECIMAL_DIGITS");
                if (scale == null) {
                    scale = item.GetAttr("NumericScale");
                }
                if (scale == null) {
                    scale = item.GetAttr("scale");
                }
                string columnSize = item.GetAttr("ColumnSize");
                columnSize = this.NormalizeColumnSize(columnSize, dataType);
                scale = this.NormalizeScale(columnSize, scale, dataType);
                string isNullable = item.GetAttr("IsNullable");
                if (isNullable == null) {
                    isNullable = item.GetAttr("IS_NULLABLE");
                }
                string tableName;
                if (multipleSchemas) {
                    tableName = item.GetAttr("TableName");
                    if (HttpUtil.To(tableName)) {
                        tableName = table;
                    }
                } else {
                    tableName = table;
                }
                string ownedByDb = item.GetAttr("IsOwnedByDB");
                bool isHidden = HttpUtil.C(item.GetAttr("IsHidden"), false);
                if (!isHidden && normalize) {
                    string normalized = item.GetAttr("Normalized");
                    if (!HttpUtil.To(normalized) && !HttpUtil.C(normalized, true)) {
                        isHidden = true;
                    }
                }
                if (!includeHidden && isHidden) {
                    continue;
                }
                string columnName = item.GetAttr("ColumnName");
                if (UsesUpperCaseIdentifiers()) {
                    if (columnName != null) {
                        columnName = columnName.ToUpper();
                    }
                    if (tableName != null) {
                        tableName = tableName.ToUpper();
                    }
                }
                ConnectorAttributes column = SchemaHelper.BuildColumnRow(GetCatalogName(), GetSchemaName(), tableName, columnName, columnSize, ordinal++, dataType, HttpUtil.C(item.GetAttr("IsKey"), false), HttpUtil.C(item.GetAttr("IsReadOnly"), false), isNullable, item.GetAttr("Description"), item.GetAttr("Properties"), scale, HttpUtil.C(item.GetAttr("IsDBGenerated"), false), ownedByDb, isHidden);
                if (multipleSchemas) {
                    CopyAttr(item, column, "TableName");
                    CopyAttr(item, column, "BaseColumnName");
                    CopyAttr(item, column, "BaseCatalogName");
                    CopyAttr(item, column, "BaseSchemaName");
                    CopyAttr(item, column, "BaseTableName");
                }
                column.SetAttr("References", item.GetAttr("References"));
                columns.Add(column);
            }
            return columns;
        }

        /// <summary>
        /// A null source value is skipped, so the target keeps whatever it already had.
        /// </summary>
        private static void CopyAttr(ConnectorAttributes source, ConnectorAttributes target, string name) {
            string value = source.GetAttr(name);
            if (value != null) {
                target.SetAttr(name, value);
            }
        }

        /** Returns the result of a sys_tablecolumns call for the given object. */
        public ResultSet<ConnectorAttributes> GetTableColumnsFromDb(string table) {
            // With cachemetadata on, rows are first read from the sys_tablecolumns cache table
            // filtered by table name, with read errors ignored. The live script runs only when
            // nothing was read and the connection is not offline, so offline with an empty cache
            // yields no rows and GetColumnsCore then raises an error.
            ResultSet<ConnectorAttributes> columns = new ResultSet<ConnectorAttributes>();
            string script = "sys_tablecolumns.rsd";
            string path = HttpUtil.I(this.GetSchemaLocation(), script);
            NameMap input = new NameMap();
            input.K("TableName", table);
            DbConnection cacheConnection = null;
            try {
                if (GetCacheMetadataEnabled()) {
                    cacheConnection = OpenCacheDb(GetCacheProvider(), GetCacheConnectionString());
                    try {
                        columns = ReadRows(cacheConnection, "sys_tablecolumns", table);
                    } catch (Exception) {
                    }
                    if (columns == null) {
                        columns = new ResultSet<ConnectorAttributes>();
                    }
                }
                if (columns.Y() == 0 && !IsOffline()) {
                    ICommand command = null;
                    if (HubSpotRegistry.FallbackTypes != null && HubSpotRegistry.FallbackTypes.ContainsKey(path)) {
                        command = (ICommand)ScriptLoader.xl(HubSpotRegistry.FallbackTypes.K(path));
                    }
                    if (command == null) {
                        columns = ExecuteQuery(path, input, 0, OperationKind.Schema);
                    } else {
                        columns = ExecuteScript(command, input, 0, OperationKind.Schema);
                    }
                    // Each row is tagged with its table name so that ReplaceTableRows and ReadRows
                    // can filter the shared cache table by the tablename column; cache write
                    // failures are ignored.
                    if (GetCacheMetadataEnabled()) {
                        using (Enumerator<ConnectorAttributes> items = columns.X()) {
                            while (items.MoveNext()) {
                                items.Current.SetAttr("tablename", table);
                            }
                        }
                        try {
                            ReplaceTableRows(cacheConnection, "sys_tablecolumns", columns, table);
                        } catch (Exception) {
                        }
                    }
                }
            } finally {
                CloseDb(cacheConnection);
            }
            return columns;
        }

        /** Runs sys_disconnect.rsd when the schema provides it. */
        private void RunDisconnectScript() {
            // Runs sys_disconnect.rsd, or its compiled fallback, when present. Errors are logged
            // at level 0 and swallowed, so Close still resets the connection. Success is logged at
            // level 4 even when no script exists.
            LogBuilder message = new LogBuilder();
            message.xa("Executed sys_disconnect: ");
            long start = Clock.O();
            string script = "sys_disconnect.rsd";
            SchemaProvider provider = GetSchemaProvider();
            if (HttpUtil.F(HttpUtil.I(this.GetSchemaLocation(), script)) || provider.A(script)) {
                string path = HttpUtil.I(this.GetSchemaLocation(), script);
                NameMap input = new NameMap();
                ICommand command = null;
                if (HubSpotRegistry.FallbackTypes != null && HubSpotRegistry.FallbackTypes.ContainsKey(path)) {
                    command = (ICommand)ScriptLoader.xl(HubSpotRegistry.FallbackTypes.K(path));
                }
                try {
                    if (command == null) {
                        ExecuteQuery(path, input, 0, OperationKind.Disconnect);
                    } else {
                        ExecuteScript(command, input, 0, OperationKind.Disconnect);
                    }
                } catch (Exception ex) {
                    message.xa(" Error: " + HttpUtil.pI(ex));
                    Log(message.ToString(), 0);
                    return;
                }
            }
            long end = Clock.O();
            message.xa("Success: (" + (end - start) + " ms)");
            Log(message.ToString(), 4);
        }

        private void CloseDb(DbConnection connection) {
            if (connection != null) {
                connection.Y();
            }
        }

        /// <summary>
        /// Returns false without a connection, rows or table. The tablename value is upper-cased
        /// and then lowercased when both flags are set, so lowercase wins. Existing rows for that
        /// name are deleted, with quotes doubled so O'Brien becomes 'O''Brien', before InsertRows
        /// runs. Any exception returns false.
        /// </summary>
        protected internal bool ReplaceTableRows(DbConnection connection, string table, ResultSet<ConnectorAttributes> rows, string tableName) {
            bool replaced = false;
            if (connection == null || rows == null || rows.Y() == 0 || table == null || table.Equals("")) {
                return replaced;
            }
            if (GetBoolProperty("storesuppercaseidentifiers", false)) {
                tableName = tableName.ToUpper();
            }
            if (GetBoolProperty("storeslowercaseidentifiers", false)) {
                tableName = tableName.ToLower();
            }
            try {
                if (DbCommands.D(connection, table)) {
                    if (tableName != null && tableName.Length > 0) {
                        tableName = "tablename = '" + tableName.Replace("'", "''") + "'";
                    }
                    string sql = HttpUtil.YU("DELETE FROM {0} WHERE ({1})", new string[] { connection.Qy(table), tableName });
                    DbCommands.h(connection, sql);
                }
                replaced = InsertRows(connection, table, rows);
            } catch (Exception) {
                replaced = false;
            }
            return replaced;
        }

        /// <summary>
        /// For the table name, uppercase takes priority over lowercase when both flags are set.
        /// Columns come from the first row's attribute names, each declared through
        /// connection.G("string", 2000). Parameters are named from connection.am() plus p1, p2 and
        /// so on, in that order. The table is created when DbCommands.D reports it absent. On any
        /// failure the table goes to DbCommands.O and false is returned.
        /// </summary>
        private bool InsertRows(DbConnection connection, string table, ResultSet<ConnectorAttributes> rows) {
            if (GetBoolProperty("storesuppercaseidentifiers", false)) {
                table = table.ToUpper();
            } else if (GetBoolProperty("storeslowercaseidentifiers", false)) {
                table = table.ToLower();
            }
            bool inserted = false;
            string parameterPrefix = connection.am();
            int parameterIndex = 1;
            if (connection == null || rows == null || rows.Y() == 0 || table == null || table.Equals("")) {
                return inserted;
            }
            try {
                string columnDefinitions = "";
                string columnNames = "";
                string parameterNames = "";
                ObjectList attributes = new ObjectList();
                string[] attributeNames = rows.O(0).ListAttrs();
                foreach (string attribute in attributeNames) {
                    if (!columnNames.Equals("")) {
                        columnDefinitions += ",";
                        columnNames += ",";
                        parameterNames += ",";
                    }
                    attributes.Add(attribute);
                    columnDefinitions = columnDefinitions + connection.Qy(attribute) + " " + connection.G("string", 2000);
                    columnNames += connection.Qy(attribute);
                    parameterNames = parameterNames + parameterPrefix + "p" + parameterIndex++;
                }
                string insertSql = "INSERT INTO " + connection.Qy(table) + " (" + columnNames + ") VALUES (" + parameterNames + ")";
                string createSql = "CREATE TABLE " + connection.Qy(table) + " (" + columnDefinitions + ")";
                if (!DbCommands.D(connection, table)) {
                    DbCommands.h(connection, createSql);
                }
                using (Enumerator<ConnectorAttributes> items = rows.X()) {
                    while (items.MoveNext()) {
                        ConnectorAttributes row = items.Current;
                        ObjectList values = new ObjectList();
                        // Values are taken in the first row's attribute order, so every row is
                        // written with that column layout.
                        for (int i = 0; i < attributes.O(); i++) {
                            string attribute = (string)attributes.e(i);
                            values.Add(row.GetAttr(attribute));
                        }
                        DbCommands.m(connection, insertSql, values);
                    }
                }
                inserted = true;
            } catch (Exception) {
                if (connection != null) {
                    DbCommands.O(connection, table);
                }
            }
            return inserted;
        }

        /// <summary>
        /// Returns null without a table name or connection, and an empty set when the table is
        /// absent. With a table name given, only rows whose tablename column equals it, with quotes
        /// doubled, are read. Database nulls become "". On failure the rows are cleared and the
        /// table is passed to DbCommands.O. Callers treat both null and an empty result as a cache
        /// miss.
        /// </summary>
        private ResultSet<ConnectorAttributes> ReadRows(DbConnection connection, string table, string tableName) {
            ResultSet<ConnectorAttributes> rows = new ResultSet<ConnectorAttributes>();
            if (table == null || table.Length == 0 || connection == null) {
                return null;
            }
            if (tableName == null) {
                tableName = "";
            }
            if (GetBoolProperty("storesuppercaseidentifiers", false)) {
                table = table.ToUpper();
                tableName = tableName.ToUpper();
            } else if (GetBoolProperty("storeslowercaseidentifiers", false)) {
                table = table.ToLower();
                tableName = tableName.ToLower();
            }
            try {
                if (DbCommands.D(connection, table)) {
                    if (tableName != null && tableName.Length > 0) {
                        tableName = connection.Qy("tablename") + "= '" + tableName.Replace("'", "''") + "'";
                    }
                    string sql = DbCommands.U(connection, table, tableName);
                    connection.Q(sql, false);
                    connection.D();
                    while (connection.aX()) {
                        MutableRecord record = new MutableRecord(new RecordBase());
                        record.N(true);
                        ConnectorAttributes row = record;
                        int count = connection.B();
                        for (int i = 0; i < count; i++) {
                            object value = connection.W(i);
                            if (value == null || value == DBNull.Value) {
                                value = "";
                            }
                            row.SetAttr(connection.F(i), value.ToString());
                        }
                        rows.Add(row);
                    }
                }
            } catch (Exception) {
                rows.Clear();
                try {
                    DbCommands.O(connection, table);
                } catch (Exception) {
                }
            }
            return rows;
        }

        /// <summary>
        /// Any failure to open returns null, so metadata caching degrades to running the scripts.
        /// </summary>
        private DbConnection OpenCacheDb(string provider, string connectionString) {
            try {
                return DbCommands.K(provider, connectionString, this.BuildCacheOptions());
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// On failure, the error line and the masked connection string are logged at level 0 before
        /// the exception is rethrown; on success the same lines go out at level 1. The edition is
        /// added when one was given.
        /// </summary>
        public void OpenConnectionLogged() {
            LogBuilder message = new LogBuilder();
            try {
                OpenConnection();
            } catch (Exception) {
                message.xa("Failed to open HubSpot connection. Version: [15.0.5816.0].");
                if (!HttpUtil.To(edition)) {
                    message.xa(" Edition: [" + edition + "].");
                }
                Log(message.ToString(), 0);
                Log("Connection String: " + this.BuildConnectionString(false, true), 0);
                throw;
            }
            message.xa("Opened HubSpot connection. Version: [15.0.5816.0].");
            if (!HttpUtil.To(edition)) {
                message.xa(" Edition: [" + edition + "].");
            }
            Log(message.ToString(), 1);
            Log("Connection String: " + this.BuildConnectionString(false, true), 1);
        }

        /** Establishes the connection with the current connection properties. */
        public void OpenConnection() {
            // The order matters: default settings are loaded before logging starts, so settings
            // strings can set the log file and verbosity. Runtime settings are read after logging
            // starts. The executor exists before LoadDynamicProperties runs sys_connect, so
            // ExecuteRequest does not call OpenConnection again.
            ValidateLocation();
            schemaTableProvider = new SchemaTableProvider(this);
            oauthSession = new OAuthManager(this);
            LoadDefaultSettings();
            HttpUtil.K(GetPropertyOrDefault("ClientCulture", ""));
            InitializeLogging();
            LoadRuntimeSettings();
            InitializeRequestExecutor();
            LoadDynamicProperties();
            string provider = GetCacheProvider();
            string cacheConnection = GetCacheConnectionString();
            // A provider other than the default SQLite client needs an explicit cacheconnection.
            // CacheDb is created only when a connection string exists, and cacheKey is computed
            // after GetCacheConnectionString may have stored a default cachelocation.
            if (!StringUtil.s(provider, "Community.CsharpSqlite.SQLiteClient.SqliteConnection") && HttpUtil.To(cacheConnection)) {
                throw ErrorFactory.L("ConnectionException", "The Cache Connection property was not set.", new object[0]);
            }
            if (!HttpUtil.To(cacheConnection)) {
                CacheDb = CreateCacheDatabase();
            }
            cacheKey = this.GetConnectionString(true);
            Transactions = new TransactionTracker(this);
            // A non-empty QueryProcessor registry setting creates the query processor from the
            // current properties; TestConnection then skips its script check.
            string queryProcessor = HubSpotRegistry.ConnectionProperties.j("QueryProcessor");
            if (!queryProcessor.Equals("")) {
                ayh = QueryProcessorFactory.F().O(properties);
                ayh.t(this);
                ayh.bfs = this;
                ayh.A();
            }
            // With pooling enabled, the connect script runs now; a failure is rethrown unless
            // OpenConnectionInQuiet is set.
            if (HubSpotRegistry.ConnectionProperties.e("UseConnectionPooling")) {
                try {
                    RunConnectScript();
                } catch (Exception) {
                    if (!GetBoolProperty("OpenConnectionInQuiet", false)) {
                        throw;
                    }
                }
            }
            EnsureCatalog();
            EnsureSchema();
            // A querycache value must be an integer; a positive one attaches the QueryCacheStore
            // for cacheKey, creating it when absent, so connections with the same cache key share
            // it.
            string value = this.GetConnectionProperty("querycache");
            if (value != null && value.Length > 0) {
                queryCacheSize = 0;
                try {
                    queryCacheSize = int.Parse(value);
                } catch (Exception) {
                    throw ErrorFactory.L("ConnectionException", "The QueryCache property requires a numeric value.", new object[0]);
                }
                if (queryCacheSize > 0) {
                    QueryCache = QueryCacheStore.U(cacheKey);
                    if (QueryCache == null) {
                        QueryCache = QueryCacheStore.v(cacheKey);
                    }
                }
            }
            // An integer schemacacheduration replaces the 3600 default. 0 also sends cache reads
            // and writes through sharedCache.
            value = this.GetConnectionProperty("schemacacheduration");
            if (value != null && value.Length > 0) {
                schemaCacheSeconds = 0;
                try {
                    schemaCacheSeconds = int.Parse(value);
                } catch (Exception) {
                    throw ErrorFactory.L("ConnectionException", "The SchemaCacheDuration property requires an integer value.", new object[0]);
                }
            }
            if (properties.ContainsKey("emptyvaluemode")) {
                emptyValueMode = ValueMode.U(properties.K("emptyvaluemode"));
            }
            if (properties.ContainsKey("nullvaluemode")) {
                nullValueMode = ValueMode.G(properties.K("nullvaluemode"));
            }
            string maxConnections = properties.K("maxconnections");
            if (maxConnections != null && maxConnections.Length > 0) {
                try {
                    int max = int.Parse(maxConnections);
                    ConnectionPool.Q(max);
                } catch (Exception) {
                    throw ErrorFactory.L("ConnectionException", "The MaxConnections property requires an integer value.", new object[0]);
                }
            }
            // The identity tracker is built after all settings are read, because
            // SupportsEnhancedSql depends on them. When schema queries use OAuth, authentication
            // happens here instead of at the first request.
            CreateIdentityTracker();
            bool oauthForSchema = HubSpotRegistry.ConnectionProperties.e("UseOAuthForSchemaQuery");
            if (oauthSession.ShouldUseOAuth() && oauthForSchema) {
                oauthSession.Authenticate();
                Log("_persist_oauthaccesstoken: [*****], _persist_oauthaccesstokensecret: [*****], _persist_token_timestamp: [" + this.GetConnectionProperty("_persist_token_timestamp") + "], _persist_oauthexpiresin: [" + this.GetConnectionProperty("_persist_oauthexpiresin") + "], _persist_oauthrefreshtoken: [*****]", 5);
            }
            // The connection is registered under SessionId; the id check restores _userconnection
            // when the property store no longer holds one.
            ConnectionPool.U().F(SessionId, this);
            isOpen = true;
            if (this.GetConnectionProperty("_userconnection") == null) {
                SetProperty("_userconnection", NextConnectionId());
            }
        }

        /// <summary>
        /// Only when no catalog is set: the name column of the first sys_catalogs.rsd row is used,
        /// script errors are ignored, and a built-in default applies when nothing comes back. The
        /// value is stored under the registry's CatalogProperty name, or "catalog".
        /// </summary>
        private void EnsureCatalog() {
            string catalog = null;
            if (HttpUtil.To(GetCatalogName())) {
                ResultSet<ConnectorAttributes> catalogs = null;
                try {
                    catalogs = RunSysScript("sys_catalogs.rsd", null);
                } catch (Exception) {
                }
                if (catalogs != null && catalogs.Y() > 0) {
                    catalog = catalogs.O(0).GetAttr("name");
                } else {
                    catalog = "EvdeFen";
                }
            }
            if (catalog != null) {
                string propertyName = "catalog";
                string catalogProperty = HubSpotRegistry.ConnectionProperties.j("CatalogProperty");
                if (!HttpUtil.To(catalogProperty)) {
                    propertyName = catalogProperty;
                }
                SetProperty(propertyName.ToLower(), catalog);
            }
        }

        /// <summary>
        /// Mirrors EnsureCatalog with sys_schemas.rsd and "HubSpot" as the fallback. GetSchemaName
        /// counts a profile schema, so a profile prevents this lookup.
        /// </summary>
        private void EnsureSchema() {
            string schema = null;
            if (HttpUtil.To(GetSchemaName())) {
                ResultSet<ConnectorAttributes> schemas = null;
                try {
                    schemas = RunSysScript("sys_schemas.rsd", null);
                } catch (Exception) {
                }
                if (schemas != null && schemas.Y() > 0) {
                    schema = schemas.O(0).GetAttr("name");
                } else {
                    schema = "HubSpot";
                }
            }
            if (schema != null) {
                string propertyName = "schema";
                string schemaProperty = HubSpotRegistry.ConnectionProperties.j("SchemaProperty");
                if (!HttpUtil.To(schemaProperty)) {
                    propertyName = schemaProperty;
                }
                SetProperty(propertyName.ToLower(), schema);
            }
        }

        /// <summary>
        /// No cachedbtype means Generic. Each supported name is tested with StringUtil.s, and an
        /// unrecognized value raises ConnectionException.
        /// </summary>
        private CacheDbKind GetCacheDbKind() {
            string type = properties.K("cachedbtype");
            if (type == null || type.Length <= 0) {
                return CacheDbKind.Generic;
            }
            if (StringUtil.s(type, "MySQL")) {
                return CacheDbKind.MySQL;
            }
            if (StringUtil.s(type, "SQLServer")) {
                return CacheDbKind.SQLServer;
            }
            if (StringUtil.s(type, "Oracle")) {
                return CacheDbKind.Oracle;
            }
            if (StringUtil.s(type, "PostgreSQL")) {
                return CacheDbKind.PostgreSQL;
            }
            if (StringUtil.s(type, "Generic")) {
                return CacheDbKind.Generic;
            }
            throw ErrorFactory.L("ConnectionException", "The value for Cache DB Type was not recognized: [{0}]. Possible values are 'MySQL', 'SQLServer', 'Oracle' and 'Generic'.", new object[] { type });
        }

        /// <summary>
        /// Without tempdblocation, the SQLite data source is ":memory:". The options are applied
        /// and the database opened; on failure the error is logged at level 3 and raised as
        /// ConnectionException. TempDb keeps the instance so CloseDatabases can close it.
        /// </summary>
        internal CacheDatabase CreateTempDatabase() {
            string location = this.GetConnectionProperty("tempdblocation");
            try {
                if (location == null || location.Length <= 0) {
                    location = ":memory:";
                }
                TempDb = new CacheDatabase("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + location);
                ConnectionOptions options = new ConnectionOptions();
                options.v(false);
                TempDb.h(options);
                TempDb.A();
            } catch (Exception ex) {
                Log("Temp database creation failed. Error: " + HttpUtil.pI(ex), 3);
                throw ErrorFactory.L("ConnectionException", "Temp database creation failed. Error: {0}", new object[] { HttpUtil.pI(ex) });
            }
            Log("Temp database created successfully.", 3);
            return TempDb;
        }

        /** Creates the identity tracker for the connection. */
        private void CreateIdentityTracker() {
            // Registers the SCOPE_IDENTITY callback and, when supportenhancedsql is on, calls B on
            // the tracker.
            IdentityTracker = new IdentityTracker(this);
            IdentityTracker.L("SCOPE_IDENTITY", new IdentityCallback(this));
            if (SupportsEnhancedSql()) {
                IdentityTracker.B();
            }
        }

        /** Resets the connection state; the connection should no longer be used afterwards. */
        public void Reset() {
            // The pool entry is removed in finally, so the session is released even if ResetState
            // throws, for example while closing the temp database. Clearing schemaProvider makes
            // the next open build it for the then-current schema.
            try {
                schemaProvider = null;
                ResetState();
                isOpen = false;
            } finally {
                ConnectionPool.U().s(SessionId);
            }
        }

        /// <summary>
        /// The disconnect script and Reset run only on an open connection; a failure is logged at
        /// level 0 and rethrown. The closing line is logged after Reset has replaced the
        /// properties, and the log sink is released afterwards.
        /// </summary>
        public void Close() {
            try {
                if (isOpen) {
                    RunDisconnectScript();
                    Reset();
                }
            } catch (Exception ex) {
                Log("Failed to close HubSpot connection. " + HttpUtil.pI(ex), 0);
                throw;
            }
            Log("Closed HubSpot connection.", 1);
            LogSink.B(logSinkId);
            logSinkId = null;
        }

        /// <summary>
        /// After closing databases and the query processor, the property store is replaced with an
        /// empty one, so every setting, including the catalog and schema defaults, has to be set
        /// again before reopening.
        /// </summary>
        protected internal virtual void ResetState() {
            CloseDatabases();
            if (ayh != null) {
                ayh.O();
            }
            properties = new KeyValueStore<string, string>();
        }

        /// <summary>
        /// Closes the cursor, then the secondary database, the cache database, the transaction
        /// tracker and the temp database, in that order. Only the cursor field is set to null. A
        /// temp-database close failure is logged at level 3 and rethrown as an Exception.
        /// </summary>
        protected internal void CloseDatabases() {
            if (cursor != null) {
                cursor.Close();
                cursor = null;
            }
            if (SecondaryDb != null) {
                SecondaryDb.O();
            }
            if (CacheDb != null) {
                CacheDb.j();
            }
            if (Transactions != null) {
                Transactions.B();
            }
            if (TempDb != null) {
                try {
                    TempDb.O();
                } catch (Exception ex) {
                    Log("Temp database failed to close. Error: " + HttpUtil.pI(ex), 3);
                    throw new Exception(ErrorFactory.P("Temp database creation failed. Error: {0}", new object[] { HttpUtil.pI(ex) }));
                }
                Log("Temp database closed successfully.", 3);
            }
        }

        /// <summary>
        /// The previous cursor is not closed here; CloseDatabases closes whichever cursor is
        /// current.
        /// </summary>
        public void SetCursor(QueryCursor cursor) {
            this.cursor = cursor;
        }

        /// <summary>
        /// Returns an empty set when there is no last pattern or no rows. Logging needs the table
        /// to be empty or to pass StringUtil.s against LastQueryPattern, verbosity of at least 5
        /// and a log file; it then writes the last row's attributes as "name : value" pairs joined
        /// by " ; ".
        /// </summary>
        public ResultSet<ConnectorAttributes> LogLastResults(string table) {
            if (HttpUtil.To(LastQueryPattern) || lastResults == null || lastResults.Y() <= 0) {
                return new ResultSet<ConnectorAttributes>();
            }
            if ((table == null || table.Equals("") || StringUtil.s(table, LastQueryPattern)) && GetVerbosity() >= 5 && !HttpUtil.To(GetLogFile())) {
                try {
                    string text = "";
                    ConnectorAttributes last = lastResults.O(lastResults.Y() - 1);
                    string[] attributes = last.ListAttrs();
                    foreach (string attribute in attributes) {
                        if (text.Length > 0) {
                            text += " ; ";
                        }
                        text = text + attribute + " : " + last.GetAttr(attribute, 0);
                    }
                    Log("[LastResults] " + text + "\r\n", 5);
                } catch (ConfigException) {
                }
            }
            return lastResults;
        }

        public ResultSet<ConnectorAttributes> GetLastResults() {
            return lastResults;
        }

        public void SetLastResults(string pattern, ResultSet<ConnectorAttributes> results) {
            LastQueryPattern = pattern;
            lastResults = results;
        }

        /// <summary>
        /// A cursor without a binding gets an empty set. After the page runs, the cursor takes the
        /// updated pagingState, which is null on the last page, so the next call ends the paging.
        /// </summary>
        public ResultSet<ConnectorAttributes> ContinuePaging(QueryCursor cursor) {
            if (cursor.i == null) {
                return new ResultSet<ConnectorAttributes>();
            }
            ResultSet<ConnectorAttributes> results = this.ExecutePagedQuery(cursor.i);
            cursor.i = this.pagingState;
            return results;
        }

        /// <summary>
        /// Adopts the binding and its observer. The method is 4 (GETDELETED) when the observer's
        /// query has R() set, and 0 (GET) otherwise. A non-empty page updates paging from its last
        /// row, and an empty page clears it. Errors are logged at level 0 and rethrown before
        /// progress is logged.
        /// </summary>
        public ResultSet<ConnectorAttributes> ExecutePagedQuery(ColumnBinding binding) {
            if (binding == null) {
                return new ResultSet<ConnectorAttributes>();
            }
            this.pagingState = binding;
            QueryObserver = this.pagingState.Reader;
            LogBuilder message = new LogBuilder();
            ResultSet<ConnectorAttributes> results = null;
            try {
                int method = 0;
                if (this.pagingState.Reader != null && this.pagingState.Reader.t() != null && this.pagingState.Reader.t().R() != null) {
                    method = 4;
                }
                results = ExecuteQuery(this.pagingState.SourceName, this.pagingState.Values, method, OperationKind.Query);
                if (results.Y() > 0) {
                    ConnectorAttributes last = results.O(results.Y() - 1);
                    UpdatePaging(last, this.pagingState.Values, this.pagingState.SourceName, this.pagingState.Reader);
                } else {
                    ClearPaging();
                }
            } catch (Exception ex) {
                message.xa("Error: " + HttpUtil.pI(ex));
                Log(message.ToString(), 0);
                throw;
            }
            this.LogPageProgress(0, results.Y());
            return results;
        }

        /// <summary>
        /// Depends on schemaTableProvider, which only OpenConnection creates.
        /// </summary>
        internal QueryCursor GetCursor(ParsedQuery query, ResultSet<NamedValue2> parameters) {
            return schemaTableProvider.GetMetadataResult(query, parameters);
        }

        internal void EnsureMetadataDatabase() {
            // Keeps cache.db in the metadata folder, creating the folder when needed. A file last
            // accessed more than 30 minutes ago is deleted, closing the open database first, so
            // with 45 minutes idle it is rebuilt. The access time is updated on every call, so
            // regular use keeps the file.
            string folder = ConfigReader.P();
            DirectoryInfo directory = new DirectoryInfo(folder);
            if (!directory.Exists) {
                try {
                    directory.Create();
                } catch (Exception ex) {
                    throw ErrorFactory.L("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { ex.Message });
                }
            }
            string path = Path.Combine(folder, "cache.db");
            FileInfo file = new FileInfo(path);
            if (file.Exists && DateTime.Now.Subtract(file.LastAccessTime).TotalMinutes > 30d) {
                if (MetadataDb != null) {
                    MetadataDb.O();
                    MetadataDb = null;
                }
                try {
                    file.Delete();
                } catch (Exception ex) {
                    throw ErrorFactory.L("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { ex.Message });
                }
            }
            if (MetadataDb == null) {
                MetadataDb = new CacheDatabase(SettingsProvider.bex.F(), "data source=file:" + path);
            }
            file = new FileInfo(path);
            if (file.Exists) {
                file.LastAccessTime = DateTime.Now;
            }
        }

        /** Refreshes the metadata database with the tables, views and procedures of the connection. */
        internal void RefreshMetadata() {
            // Returns when there is no metadata database or its B() is true. Table names and view
            // names are gathered in full before their columns are loaded, and each set is stored
            // with a view flag: false for tables, true for views. Procedures come from the
            // procedure-scope listing, with their parameters.
            if (MetadataDb == null || MetadataDb.B()) {
                return;
            }
            MetadataDb.e();
            ResultSet<string> tableNames = new ResultSet<string>();
            ResultSet<ConnectorAttributes> tables = GetTables(null);
            using (Enumerator<ConnectorAttributes> items = tables.X()) {
                while (items.MoveNext()) {
                    tableNames.Add(SchemaHelper.GetTableName(items.Current));
                }
            }
            using (Enumerator<string> names = tableNames.X()) {
                while (names.MoveNext()) {
                    string name = names.Current;
                    ResultSet<ConnectorAttributes> columns = GetTableColumns(name);
                    MetadataDb.U(name, false, columns);
                }
            }
            ResultSet<string> viewNames = new ResultSet<string>();
            ResultSet<ConnectorAttributes> views = this.GetViews(null);
            using (Enumerator<ConnectorAttributes> items = views.X()) {
                while (items.MoveNext()) {
                    viewNames.Add(SchemaHelper.GetTableName(items.Current));
                }
            }
            using (Enumerator<string> names = viewNames.X()) {
                while (names.MoveNext()) {
                    string name = names.Current;
                    ResultSet<ConnectorAttributes> columns = GetTableColumns(name);
                    MetadataDb.U(name, true, columns);
                }
            }
            ResultSet<ConnectorAttributes> procedures = GetAllTables();
            using (Enumerator<ConnectorAttributes> items = procedures.X()) {
                while (items.MoveNext()) {
                    string name = items.Current.GetAttr("TableName");
                    ResultSet<ConnectorAttributes> parameters = GetProcedureParameters(name);
                    MetadataDb.RR(name, parameters);
                }
            }
        }

        public bool IsPrepared() {
            return isPrepared;
        }

        /** Returns the stored procedures of the connection, optionally filtered by name. */
        public ResultSet<ConnectorAttributes> GetStoredProcedures(string pattern) {
            // Starts from the procedure-scope files and adds sys_sps.rsd rows, read first from the
            // sys_views cache table when cachemetadata is on, then from the script with the rows
            // written back. Names come from TableName, or ProcedureName when that is missing. A
            // pattern keeps only names passing StringUtil.s with it, after upper-casing when that
            // is configured.
            ResultSet<ConnectorAttributes> procedures = new ResultSet<ConnectorAttributes>();
            ResultSet<ConnectorAttributes> listed = this.ListAllTables(SchemaScope.Procedures);
            NameMap input = new NameMap();
            string script = "sys_sps.rsd";
            string cacheTable = "sys_views";
            if (HttpUtil.F(HttpUtil.I(this.GetSchemaLocation(), script)) || GetSchemaProvider().A(script)) {
                string path = HttpUtil.I(this.GetSchemaLocation(), script);
                ResultSet<ConnectorAttributes> rows = null;
                DbConnection cacheConnection = null;
                try {
                    if (GetCacheMetadataEnabled()) {
                        cacheConnection = OpenCacheDb(GetCacheProvider(), GetCacheConnectionString());
                        try {
                            rows = ReadRows(cacheConnection, cacheTable, pattern);
                        } catch (Exception) {
                            rows = null;
                        }
                    }
                    if (rows == null || rows.Y() < 1) {
                        ICommand command = null;
                        if (HubSpotRegistry.FallbackTypes != null && HubSpotRegistry.FallbackTypes.ContainsKey(path)) {
                            command = (ICommand)ScriptLoader.xl(HubSpotRegistry.FallbackTypes.K(path));
                        }
                        if (command == null) {
                            rows = ExecuteQuery(path, input, 0, OperationKind.Schema);
                        } else {
                            rows = ExecuteScript(command, input, 0, OperationKind.Schema);
                        }
                        if (GetCacheMetadataEnabled()) {
                            try {
                                InsertRows(cacheConnection, cacheTable, rows);
                            } catch (Exception) {
                            }
                        }
                    }
                    if (rows != null) {
                        listed.R(rows);
                    }
                } finally {
                    CloseDb(cacheConnection);
                }
            }
            for (int i = 0; i < listed.Y(); i++) {
                ConnectorAttributes item = listed.O(i);
                string name = item.GetAttr("TableName");
                if (name == null) {
                    name = item.GetAttr("ProcedureName");
                }
                if (UsesUpperCaseIdentifiers() && name != null) {
                    name = name.ToUpper();
                }
                if (HttpUtil.To(pattern) || StringUtil.s(pattern, name)) {
                    ConnectorAttributes row = SchemaHelper.CreateProcedureRow(GetCatalogName(), GetSchemaName(), name);
                    procedures.Add(row);
                }
            }
            return procedures;
        }

        public ResultSet<ConnectorAttributes> GetProcedureParameters(string procedure) {
            ResultSet<ConnectorAttributes> parameters = new ResultSet<ConnectorAttributes>();
            ResultSet<ConnectorAttributes> schema = this.GetProcedureSchema(procedure);
            int ordinal = 0;
            for (int i = 0; i < schema.Y(); i++) {
                ConnectorAttributes item = schema.O(i);
                string type = item.GetAttr("info:type");
                if (type == null || !StringUtil.s(type, "INPUT")) {
                    continue;
                }
                string name = item.GetAttr("info:name");
                if (name != null && name.Contains("*")) {
                    continue;
                }
                if (name == null) {
                    name = item.GetAttr("ParameterName");
                }
                string dataType = item.GetAttr("xs:type");
                if (name == null) {
                    continue;
                }
                if (UsesUpperCaseIdentifiers()) {
                    name = name.ToUpper();
                    if (procedure != null) {
                        procedure = procedure.ToUpper();
                    }
                }
                ConnectorAttributes parameter = RecordFactory.L();
                parameter.SetAttr("Id", "[" + procedure + "][@" + name + "]");
                parameter.SetAttr("ProcedureName", procedure);
                parameter.SetAttr("ParameterName", "@" + name);
                parameter.SetAttr("DataType", dataType == null || dataType.Equals("") ? "string" : dataType);
                parameter.SetAttr("SystemDataType", dataType == null || dataType.Equals("") ? "string" : dataType);
                parameter.SetAttr("Description", item.GetAttr("info:description"));
                parameter.SetAttr("Direction", "IN");
                parameter.SetAttr("Ordinal", (ordinal++).ToString());
                parameter.SetAttr("Scale", "" + SchemaHelper.GetDecimalScale(parameter));
                parameters.Add(parameter);
            }
            return parameters;
        }

        /// <summary>
        /// With sys_sps.rsd, the script runs with sp set to the procedure, and a header item from
        /// RequestExecutor.e() is placed through rows.O at index 0. Each row's ParameterName,
        /// Direction and SystemDataType are copied to info:name, info:type and xs:type, so
        /// GetProcedureParameters reads the same keys from either source. RequestExecutor must
        /// already exist.
        /// </summary>
        public ResultSet<ConnectorAttributes> GetProcedureSchema(string procedure) {
            string script = "sys_sps.rsd";
            if (HttpUtil.F(HttpUtil.I(this.GetSchemaLocation(), script)) || GetSchemaProvider().A(script)) {
                NameMap input = new NameMap();
                ConnectorAttributes header = RequestExecutor.e();
                header.SetAttr("description", "Stored procedure listing from sys script.");
                string path = HttpUtil.I(this.GetSchemaLocation(), script);
                input.K("sp", procedure);
                ICommand command = null;
                if (HubSpotRegistry.FallbackTypes != null && HubSpotRegistry.FallbackTypes.ContainsKey(path)) {
                    command = (ICommand)ScriptLoader.xl(HubSpotRegistry.FallbackTypes.K(path));
                }
                ResultSet<ConnectorAttributes> rows;
                if (command == null) {
                    rows = ExecuteQuery(path, input, 0, OperationKind.Query);
                } else {
                    rows = ExecuteScript(command, input, 0, OperationKind.Query);
                }
                rows.O(0, header);
                using (Enumerator<ConnectorAttributes> items = rows.X()) {
                    while (items.MoveNext()) {
                        ConnectorAttributes item = items.Current;
                        item.SetAttr("info:name", item.GetAttr("ParameterName"));
                        item.SetAttr("info:type", item.GetAttr("Direction"));
                        item.SetAttr("xs:type", item.GetAttr("SystemDataType"));
                    }
                }
                return rows;
            }
            // Without sys_sps.rsd, a procedure found among the procedure-scope files (compared
            // upper-cased) is read from its .rsb file; any other name is run as a script in info
            // mode.
            ResultSet<ConnectorAttributes> all = this.ListAllTables(SchemaScope.Procedures);
            ResultSet<string> names = new ResultSet<string>();
            for (int i = 0; i < all.Y(); i++) {
                ConnectorAttributes item = all.O(i);
                string name = item.GetAttr("ParameterName");
                if (name == null) {
                    name = item.GetAttr("TableName");
                }
                names.Add(name.ToUpper());
            }
            if (names.Contains(procedure.ToUpper())) {
                return QuerySchemaInfo(procedure, false);
            }
            return QueryInfo(procedure);
        }

        /// <summary>
        /// Passthrough is on when QueryPassthrough parses true, or when the registry turns ParseSql
        /// off.
        /// </summary>
        public bool IsQueryPassthrough() {
            bool passthrough = ParseBool(this.GetConnectionProperty("QueryPassthrough"));
            if (!passthrough) {
                passthrough = !HubSpotRegistry.ConnectionProperties.W("ParseSql", true);
            }
            return passthrough;
        }

        public bool ShouldNormalizeQuery() {
            string value = this.GetConnectionProperty("NormalizeQuery");
            if (value == null || value.Length <= 0) {
                return false;
            }
            return ParseBool(value);
        }

        /// <summary>
        /// An empty value or "invariant" in any case gives the invariant culture; any other name
        /// goes to CultureInfo.GetCultureInfo, which throws for names it does not know.
        /// </summary>
        public CultureInfo GetCulture() {
            string name = this.GetConnectionProperty("culture");
            CultureInfo culture = CultureInfo.InvariantCulture;
            if (!string.IsNullOrEmpty(name) && !name.ToLowerInvariant().Equals("invariant")) {
                culture = CultureInfo.GetCultureInfo(name);
            }
            return culture;
        }

        public bool IsAutoCache() {
            return ParseBool(this.GetConnectionProperty("AutoCache"));
        }

        public bool SupportsEnhancedSql() {
            try {
                return GetBoolProperty("supportenhancedsql", false);
            } catch (Exception) {
                return false;
            }
        }

        public string GetPreloadDataLocation() {
            return this.GetConnectionProperty("preloaddatalocation");
        }

        public bool IsOpen() {
            return isOpen;
        }

        /** Adds the message to the log if the verbosity level is appropriate. */
        public void Log(string message, int level) {
            try {
                if (logSinkId != null) {
                    // The sink receives every message with its level, prefixed with the connection
                    // id; the level check below applies only to the trace listener.
                    LogSink sink = LogSink.L(logSinkId);
                    sink.K(level, "[Connection: {0}]\t{1}", new string[] { GetUserConnectionId(), message });
                }
                if (traceListener != null) {
                    // The trace listener gets a message when its level is -1 or at most the
                    // verbosity, so with verbosity 1 a level 5 message is written to the sink
                    // only. Every exception in logging is swallowed.
                    if (level != -1 && level > GetVerbosity()) {
                        return;
                    }
                    traceListener.m(message);
                }
            } catch (Exception) {
            }
        }

        /** Initializes the logging mechanism. */
        private void InitializeLogging() {
            try {
                // When no log file is configured but a log writer is present, the file name is
                // built as "<catalog>.<schema>.LogSink.log". The sink's id is kept for Log; any
                // failure leaves logging to the sink off.
                string logFile = GetLogFilePath();
                if (HttpUtil.To(logFile) && logWriter != null) {
                    logFile = GetCatalogName() + "." + GetSchemaName() + ".LogSink.log";
                }
                if (logFile != null && logFile.Length > 0) {
                    LogSink sink = LogSink.P(logFile, GetVerbosity(), GetMaxLogFileSize());
                    if (logWriter != null) {
                        sink.U(logWriter);
                    }
                    logSinkId = sink.F();
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// A relative logfile is joined with the location, or the current directory when there is
        /// none; a rooted path is kept as it is.
        /// </summary>
        private string GetLogFilePath() {
            string logFile = GetLogFile();
            if (logFile != null && logFile.Length > 0) {
                string folder = GetLocationOrCurrentDirectory();
                if (!Path.IsPathRooted(logFile)) {
                    logFile = HttpUtil.I(folder, logFile);
                }
            }
            return logFile;
        }

        /** Returns the database used for retrieving and updating the schema cache. */
        internal CacheDatabase CreateCacheDatabase() {
            // bfs is pointed back at this connection on the cache database.
            CacheDatabase database = new CacheDatabase(GetCacheProvider(), GetCacheConnectionString(), GetCacheDbKind(), this.BuildCacheOptions());
            database.bfs = this;
            return database;
        }

        /// <summary>
        /// Does nothing when sys_connect.rsd is absent. Kind Connect passes every property as
        /// input, and a registered compiled fallback runs in place of the script.
        /// </summary>
        internal void RunConnectScript() {
            string script = "sys_connect.rsd";
            if (HttpUtil.F(HttpUtil.I(this.GetSchemaLocation(), script)) || GetSchemaProvider().A(script)) {
                string path = HttpUtil.I(this.GetSchemaLocation(), script);
                ICommand command = null;
                if (HubSpotRegistry.FallbackTypes != null && HubSpotRegistry.FallbackTypes.ContainsKey(path)) {
                    command = (ICommand)ScriptLoader.xl(HubSpotRegistry.FallbackTypes.K(path));
                }
                if (command == null) {
                    ExecuteQuery(path, (NameMap)null, 0, OperationKind.Connect);
                } else {
                    ExecuteScript(command, (NameMap)null, 0, OperationKind.Connect);
                }
            }
        }

        private static OptionsHolder GetProviderOptions() {
            return ProviderOptions.F();
        }

        /** Runs a system script from the schema location, such as sys_catalogs.rsd or sys_schemas.rsd; returns null if it does not exist. */
        private ResultSet<ConnectorAttributes> RunSysScript(string script, NameMap input) {
            // Returns null when the script is absent, so callers can tell a missing script from an
            // empty result; schema-kind runs skip OAuth unless schema queries use it.
            if (!HttpUtil.F(HttpUtil.I(this.GetSchemaLocation(), script)) && !GetSchemaProvider().A(script)) {
                return null;
            }
            string path = HttpUtil.I(this.GetSchemaLocation(), script);
            ICommand command = null;
            if (HubSpotRegistry.FallbackTypes != null && HubSpotRegistry.FallbackTypes.ContainsKey(path)) {
                command = (ICommand)ScriptLoader.xl(HubSpotRegistry.FallbackTypes.K(path));
            }
            if (command == null) {
                return ExecuteQuery(path, input, 0, OperationKind.Schema);
            }
            return ExecuteScript(command, input, 0, OperationKind.Schema);
        }

        /** Logs the number of records retrieved by the most recent page and, on the last page, the query summary. */
        public void LogPageProgress(int mode, int count) {
            // RowsReturned accumulates across pages. A page line is logged while more pages
            // follow, or when this page is smaller than the running total. With pages of 100 and
            // then 40: the first call logs a page line; the second logs a page line and then a
            // summary of 140. A single page of 50 logs only the summary. The summary's elapsed
            // time runs from StartTime, and mode 2 adds "Schema Only".
            LogBuilder message = new LogBuilder();
            ParsedQuery query = QueryObserver.t();
            RowsReturned += count;
            if (this.pagingState != null || count < RowsReturned) {
                message.xa("Page successful: " + count + " results (" + (Clock.O() - ExecutionStart) + " ms) ");
                if (this.pagingState != null) {
                    message.xa("NextPage: [" + this.pagingState.TargetName + "]. ");
                }
                Log(message.ToString(), 2);
                message.X(0);
            }
            if (this.pagingState == null) {
                message.xa("Executed query: [" + query.C() + "].");
                if (mode == 2) {
                    message.xa(" Mode: [Schema Only].");
                }
                message.xa(" Success: ");
                if (query.s() != null) {
                    message.xa(RowsReturned + " results ");
                }
                message.xa("(").xa(Clock.O() - StartTime).xa(" ms)");
                Log(message.ToString(), 1);
            }
        }

        /// <summary>
        /// Lock shared by all connections for the cache registry, the table lock map, the id
        /// counter and schema listings.
        /// </summary>
        private static object SyncRoot = new object();
        private static KeyValueStore<string, object> TableLocks = new KeyValueStore<string, object>();
        /// <summary>
        /// Next value handed out by NextConnectionId, starting at 1 and shared by all instances.
        /// </summary>
        private static long nextConnectionId = 1L;
        internal static KeyValueStore<string, ColumnCache> CacheRegistry = new KeyValueStore<string, ColumnCache>();
        /// <summary>
        /// Property key that BuildConnectionString always leaves out.
        /// </summary>
        public static string ConnectionObjectKey = "connectionobject";
        public static string ConnectionUidKey = "connectionuid";
        private static char[] HexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
    }
}
