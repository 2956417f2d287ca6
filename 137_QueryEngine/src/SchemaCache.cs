/*
 * Holds database metadata fetched for one connection and answers later lookups from memory.
 * Routines, parameters, tables and columns go through a RequestTracker that shares this instance's
 * LoadOptions. Views, procedures, functions, triggers, and imported and exported keys live in
 * their own tables, keyed by BuildKey strings and holding time-stamped arrays. The Set methods
 * store fetched results, including empty arrays for names that have none, and some of them record
 * a full unrestricted load in a completeness flag. The Get methods return null when nothing is
 * cached, so a caller can tell an unknown name from a known empty one; when a pattern or a full
 * load allows it, they fall back to scanning keys by prefix or suffix. HasEntry reports expiry,
 * LoadCache drops one entry or hands tracker kinds to the tracker under the access lock, and
 * GetValue hands out lock objects per key.
 */
namespace QueryEngine {
    using System;
    using System.Collections.Generic;
    /// <summary>
    /// One instance comes from the public constructor per connection, and further instances come
    /// from CreateScope. A scope gets its own tables and tracker but shares the two lock objects
    /// with the instance that created it.
    /// </summary>
    internal sealed class SchemaCache {
        /// <summary>
        /// Default schema and catalog, read from the connection once at construction. They fill in
        /// for a null catalog or schema argument in the Get methods, in ResolveKeyParts and in the
        /// Resolve helpers.
        /// </summary>
        private string schemaName;
        private string catalogName;
        private RequestTracker tracker;
        /// <summary>
        /// Starts at 1 in the constructor and is changed only by IncrementRefCount and
        /// DecrementRefCount.
        /// </summary>
        private int refCount;
        /// <summary>
        /// Passed unchanged to TimedEntry.IsExpired and to tracker.M in HasEntry; this class does
        /// not interpret the number itself.
        /// </summary>
        private int expiry;

        /// <summary>
        /// Handed to the new instance by CreateScope, so every scope made from one cache returns
        /// the same object from GetValue(CacheKind.Shared).
        /// </summary>
        private object createLock;      // lock object returned for shared access
        /// <summary>
        /// Returned by GetDefault for every kind, so LoadCache serialises all its removals across
        /// this cache and its scopes on this single object.
        /// </summary>
        private object accessLock;      // lock object used while invalidating entries

        /// <summary>
        /// Lock objects created on demand by GetValue, one per key built from ResolveKeyParts. The
        /// table belongs to this instance and is not copied into scopes.
        /// </summary>
        private SyncHashtable<string, object> lockObjects;
        /// <summary>
        /// Each table below maps a BuildKey string to a TimedEntry whose Value is an array of the
        /// element type that the matching Get method casts to. LoadCache replaces a whole table
        /// field with a modified clone, so a reference taken earlier keeps the old contents.
        /// </summary>
        private SyncHashtable<string, TimedEntry> procedureEntries;
        private SyncHashtable<string, TimedEntry> viewEntries;
        private SyncHashtable<string, TimedEntry> functionEntries;
        private SyncHashtable<string, TimedEntry> triggerEntries;
        /// <summary>
        /// The imported and exported tables are chosen by the int kind 1 or 2 in SetIndexes and
        /// PutKeys, and by CacheKind.ImportedKeys or ExportedKeys in GetIndexes and HasEntry.
        /// </summary>
        private SyncHashtable<string, TimedEntry> importedKeyEntries;
        private SyncHashtable<string, TimedEntry> exportedKeyEntries;

        /// <summary>
        /// Set true only by SetViews after an unrestricted load whose options.E passes the
        /// "Columns" check; nothing here sets it back to false. While true, GetViews answers a
        /// missing name with an empty array instead of null.
        /// </summary>
        private bool viewsComplete;

        /// <summary>
        /// Also the shared home of the load states written by SetTriggers (f), SetIndexes (Y, ekg)
        /// and SetLoadState (ekf), and read back by the matching Get methods.
        /// </summary>
        private LoadOptions options;   // shared cache properties

        public SchemaCache(DataConnection connection, int expiry) {
            // The connection is read only here; later calls use the copied names and options, so
            // changes on the connection after construction are not seen.
            this.catalogName = connection.GetCatalogName();
            this.schemaName = connection.GetSchemaName();
            this.expiry = expiry;
            this.refCount = 1;
            this.options = new LoadOptions();
            this.options.y = connection.GetMetadataProvider();
            // The raw setting is cast straight to string[], so it must be stored as a string
            // array, or be null, for construction to succeed.
            this.options.E = (string[])connection.GetRawSetting(ConnectionOption.CachedMetadata);
            this.options.J = connection.GetOptionBool(ConnectionOption.SupportsSchemas, false);
            this.options.G = connection.GetOptionBool(ConnectionOption.SupportsCatalogs, false);
            // The tracker receives the already filled options object, the same instance this class
            // keeps writing load states into.
            this.tracker = new RequestTracker(this.options);
            this.createLock = new object();
            this.accessLock = new object();
            this.lockObjects = new SyncHashtable<string, object>();
            this.procedureEntries = new SyncHashtable<string, TimedEntry>();
            this.viewEntries = new SyncHashtable<string, TimedEntry>();
            this.functionEntries = new SyncHashtable<string, TimedEntry>();
            this.triggerEntries = new SyncHashtable<string, TimedEntry>();
            this.importedKeyEntries = new SyncHashtable<string, TimedEntry>();
            this.exportedKeyEntries = new SyncHashtable<string, TimedEntry>();
            // Every table starts empty and no completeness flag is set, so each Get method returns
            // null until the matching Set method has run.
            this.viewsComplete = false;
        }

        // private constructor is used when cloning
        private SchemaCache(DataConnection connection, int expiry, object createLock, object accessLock) : this(connection, expiry) {
            // The chained constructor has already built fresh lock objects and copied the
            // connection settings; these two assignments then swap in the shared locks, so only
            // the locks are shared and the tables stay separate.
            this.createLock = createLock;
            this.accessLock = accessLock;
        }

        // public method for duplication sharing the lock objects
        public SchemaCache CreateScope(DataConnection connection, int expiry) {
            // The new scope reads catalog, schema and options from the connection passed here, not
            // from this instance, and takes the lock objects from this instance.
            SchemaCache scope = new SchemaCache(connection, expiry, this.createLock, this.accessLock);

            return scope;
        }

        // *******************************************
        // compose cache keys
        // *******************************************
        // format: 
        // <catalog>\0<schema>\0<target>\0
        public static string ToUpperOrEmpty(string value) {
            // Turns null into "" and uppercases anything else. For example, null gives "" and
            // "orders" gives "ORDERS".
            string
                result = ((value == null) ? "" : value.ToUpper());

            return result;
        }

        /// <summary>
        /// Joins the three parts with a "\0" after each, writing a null part as an empty segment,
        /// and uppercases the result. For example, BuildKey("sales", null, "orders") gives
        /// "SALES\0\0ORDERS\0", and three nulls give "\0\0\0", length 3.
        /// </summary>
        public static string BuildKey(string catalog, string schema, string name) {
            string
                key = null,
                result;

            if (catalog != null) {
                if (schema != null) {
                    if (name != null) {
                        key = string.Concat(catalog, "\0", schema, "\0", name, "\0");
                    }
                    else {
                        key = catalog + "\0" + schema + "\0" + "\0";
                    }
                }
                else {
                    if (name != null) {
                        key = catalog + "\0" + "\0" + name + "\0";
                    }
                    else {
                        key = catalog + "\0" + "\0" + "\0";
                    }
                }
            }
            else {
                if (schema != null) {
                    if (name != null) {
                        key = string.Concat("\0", schema, "\0", name, "\0");
                    }
                    else {
                        key = "\0" + schema + "\0" + "\0";
                    }
                }
                else {
                    if (name != null) {
                        key = "\0" + "\0" + name + "\0";
                    }
                    else {
                        key = "\0" + "\0" + "\0";
                    }
                }
            }

            // Uppercasing the whole key makes "Orders" and "ORDERS" share one entry. It also means
            // every stored key is uppercase, which the prefix and suffix scans rely on when they
            // build their patterns with this same method.
            result = key.ToUpper();

            return result;
        }

        public void AddRoutines(DataTypeEntry[] entries) {
            // Each entry is wrapped in a RequestItem that shares this cache's options, and
            // entries[i].F() goes in the argument position other tracker callers use for the
            // catalog. A null array throws before anything is stored.
            for (int i = 0; i < entries.Length; i++) this.tracker.Eb(CacheKind.Routines, entries[i].F(), null, null, new RequestItem(entries[i], this.options));
        }

        public DataTypeEntry[] GetRoutines() {
            ItemList<object>
                items = tracker.ED(CacheKind.Routines, null, null, null, null);

            DataTypeEntry[]
                entries,
                result;

            // Null from the tracker is passed through unchanged; otherwise the items are copied in
            // order into a typed array, which may be empty.
            if (items != null) {
                entries = new DataTypeEntry[items.CountItems()];

                for (int i = 0; i < entries.Length; i++)
                    entries[i] = (DataTypeEntry)items.GetAt(i);
                result = entries;
            }
            else
                result = null;

            return result;
        }

        public void SetParameters(string catalog, IIndexInfo[] entries) {
            // Each entry is stored under a catalog from ResolveCatalog, preferring the entry's own
            // R() value, with no schema and with p() as the name.
            for (int i = 0; i < entries.Length; i++) {
                IIndexInfo
                    entry = entries[i];

                string
                    entryCatalog = this.ResolveCatalog(catalog, entry.R()),
                    name = entry.p();

                tracker.Eb(CacheKind.Parameters, entryCatalog, null, name, entry);
            }
        }

        public IIndexInfo[] GetParameters(string catalog) {
            // Unlike GetTables and GetColumns, the catalog argument is passed as given, without
            // defaulting to the connection's catalog.
            ItemList<object>
                items = tracker.ED(CacheKind.Parameters, catalog, null, null, null);

            IIndexInfo[]
                entries,
                result;

            if (items != null) {
                entries = new IIndexInfo[items.CountItems()];

                for (int i = 0; i < entries.Length; i++)
                    entries[i] = (IIndexInfo)items.GetAt(i);
                result = entries;
            }
            else
                result = null;

            return result;
        }

        public void SetTables(string catalog, string schema, ITableEntry[] entries) {
            // The catalog and schema stored for each entry come from the entry's own M() and V()
            // values first, then the arguments, then the connection defaults.
            for (int i = 0; i < entries.Length; i++) {
                ITableEntry
                    entry = entries[i];

                string
                    entryCatalog = this.ResolveCatalog(catalog, entry.M()),
                    entrySchema = this.ResolveSchema(schema, entry.V());

                tracker.Eb(CacheKind.Tables, entryCatalog, entrySchema, entry.W(), entry);
            }
        }

        /// <summary>
        /// Asks the tracker with the types filter and then filters again in this method, keeping an
        /// entry only when types is null or StringUtil.AH accepts the types array and the entry's
        /// B() value.
        /// </summary>
        public ITableEntry[] GetTables(string catalog, string schema, string name, string[] types) {
            ItemList<object>
                items;

            ItemList<ITableEntry>
                matches;

            int
                i;

            ITableEntry
                entry;

            ITableEntry[]
                result;

            // When catalogs or schemas are unsupported, the caller's argument is replaced outright
            // by the connection's value, even when the caller passed one.
            if (!this.options.G) catalog = this.catalogName;
            if (!this.options.J) schema = this.schemaName;

            items = tracker.ED(CacheKind.Tables, catalog, schema, name, types);

            if (items != null) {
                matches = new ItemList<ITableEntry>(items.CountItems());

                for (i = 0; i < items.CountItems(); i++) {
                    entry = (ITableEntry)items.GetAt(i);

                    if (types == null || StringUtil.AH(types, entry.B())) matches.Add(entry);
                }
                // A tracker result in which no entry passes the filter gives an empty array, not
                // null.
                result = matches.ToArray();
            }
            else
                result = null;

            return result;
        }

        public void SetColumns(string catalog, string schema, IProcedureInfo[] entries) {
            // Works like SetTables, using Q() and A() for the entry's own catalog and schema and
            // e() as the stored name.
            for (int i = 0; i < entries.Length; i++) {
                IProcedureInfo
                    entry = entries[i];

                string
                    entryCatalog = this.ResolveCatalog(catalog, entry.Q()),
                    entrySchema = this.ResolveSchema(schema, entry.A());

                tracker.Eb(CacheKind.Columns, entryCatalog, entrySchema, entry.e(), entry);
            }
        }

        public IProcedureInfo[] GetColumns(string catalog, string schema, string name) {
            ItemList<object>
                items;

            IProcedureInfo[]
                entries,
                result;

            // Same defaulting as GetTables; the tracker lookup has no types filter and its result
            // is copied without further filtering.
            if (!this.options.G) catalog = this.catalogName;
            if (!this.options.J) schema = this.schemaName;

            items = tracker.ED(CacheKind.Columns, catalog, schema, name, null);

            if (items != null) {
                entries = new IProcedureInfo[items.CountItems()];

                for (int i = 0; i < entries.Length; i++)
                    entries[i] = (IProcedureInfo)items.GetAt(i);
                result = entries;
            }
            else
                result = null;

            return result;
        }

        /// <summary>
        /// With a name, this is an exact key lookup. Without one, it concatenates the arrays of
        /// every stored view whose key matches a prefix built from catalog and schema.
        /// </summary>
        public IColumnInfo[] GetViews(string catalog, string schema, string name) {
            string
                key;

            TimedEntry
                entry;

            ItemList<IColumnInfo>
                matches = null;

            string
                prefix;

            KeyEnumerator
                keys;

            string
                current;

            IColumnInfo
                column;

            IColumnInfo[]
                result;

            // Defaulting before BuildKey makes a null catalog or schema match keys that SetViews
            // stored through the Resolve helpers, which fall back to the same connection values.
            if (catalog == null) catalog = this.catalogName;
            if (schema == null) schema = this.schemaName;

            key = SchemaCache.BuildKey(catalog, schema, name);

            if (name != null) {
                // A stored entry is returned even when it holds an empty array. That is how
                // SetViews records "looked up, nothing found".
                if (this.viewEntries.ContainsKey(key)) {
                    entry = (TimedEntry)this.viewEntries.Get(key);
                    result = (IColumnInfo[])entry.Value;
                }
                else if (this.viewsComplete) {
                    result = new IColumnInfo[0];
                }
                else
                    result = null;
            }
            else {
                // The prefix is cut from a BuildKey result at a length that depends on which parts
                // pass StringUtil.wF. With catalog "A" and schema "B" the key "A\0B\0\0" has
                // length 6, so 5 is passed. With catalog only, "A\0\0\0" has length 4, so 2 is
                // passed. For a null catalog, "\0\0\0" has length 3, so 0 is passed.
                if (!StringUtil.wF(catalog)) {
                    if (!StringUtil.wF(schema)) {
                        prefix = SchemaCache.BuildKey(catalog, schema, null);
                        prefix = LikeMatcher.R(prefix, 0, prefix.Length - 1);
                    }
                    else {
                        prefix = SchemaCache.BuildKey(catalog, null, null);
                        prefix = LikeMatcher.R(prefix, 0, prefix.Length - 2);
                    }
                }
                else {
                    prefix = SchemaCache.BuildKey(catalog, null, null);
                    prefix = LikeMatcher.R(prefix, 0, prefix.Length - 3);
                }

                // Each stored key that StringUtil.Y matches against the prefix contributes its
                // whole array, in snapshot order; the arrays are not merged or deduplicated.
                keys = this.viewEntries.GetKeySnapshot();
                while (keys.NN()) {
                    current = (string)keys.NP();
                    if (StringUtil.Y(current, prefix, false)) {
                        if (matches == null) matches = new ItemList<IColumnInfo>();
                        IColumnInfo[]
                            columns = (IColumnInfo[])this.viewEntries.Get(current).Value;

                        for (int i = 0; i < columns.Length; i++) {
                            column = columns[i];
                            matches.Add(column);
                        }
                    }
                }
                // Null means no key matched. A matched key holding an empty array still yields an
                // empty, non-null result.
                result = (matches == null) ? null : matches.ToArray();
            }

            return result;
        }

        /// <summary>
        /// Only an exact key is looked up here. A null name still builds a key with an empty name
        /// segment, which matches only what SetFunctions stored under a null name.
        /// </summary>
        public IProcedureParameter[] GetFunctions(string catalog, string schema, string name) {
            string
                key;

            TimedEntry
                entry;

            IProcedureParameter[]
                result;

            if (catalog == null) catalog = this.catalogName;
            if (schema == null) schema = this.schemaName;

            // BuildKey uppercases the key, so lookups ignore the case of the arguments as far as
            // ToUpper folds it.
            key = SchemaCache.BuildKey(catalog, schema, name);

            if (this.functionEntries.ContainsKey(key)) {
                entry = (TimedEntry)this.functionEntries.Get(key);
                result = (IProcedureParameter[])entry.Value;
            }
            else
                result = null;

            return result;
        }

        /// <summary>
        /// Same exact-key lookup as GetFunctions, against the table filled by SetProcedures.
        /// </summary>
        public IIndexEntry[] GetProcedures(string catalog, string schema, string name) {
            string
                key;

            TimedEntry
                entry;

            IIndexEntry[]
                result;

            if (catalog == null) catalog = this.catalogName;
            if (schema == null) schema = this.schemaName;

            key = SchemaCache.BuildKey(catalog, schema, name);

            if (this.procedureEntries.ContainsKey(key)) {
                entry = (TimedEntry)this.procedureEntries.Get(key);
                result = (IIndexEntry[])entry.Value;
            }
            else
                result = null;

            return result;
        }

        /// <summary>
        /// With a name, this tries the exact key first and then, after a full load, scans stored
        /// keys by suffix. Without a name, it scans by prefix, but only after a full load.
        /// </summary>
        public ColumnRef[] GetTriggers(string catalog, string schema, string name) {
            string
                key;

            TimedEntry
                entry;

            string
                suffix = null;

            ItemList<ColumnRef>
                matches = null;

            KeyEnumerator
                keys;

            string
                current;

            ColumnRef
                reference;

            string
                prefix;

            ColumnRef[]
                result;

            if (catalog == null) catalog = this.catalogName;
            if (schema == null) schema = this.schemaName;

            if (name != null) {
                key = SchemaCache.BuildKey(catalog, schema, name);

                // An exact hit is returned as stored, including an empty array saved for a name
                // with no triggers.
                if (this.triggerEntries.ContainsKey(key)) {
                    entry = (TimedEntry)this.triggerEntries.Get(key);
                    result = (ColumnRef[])entry.Value;
                }
                else {
                    // options.f is set to Complete only by SetTriggers after an unrestricted
                    // grouped load. Before that, a miss returns null rather than a possibly
                    // partial scan.
                    if (this.options.f == LoadState.Complete) {
                        // The suffix comes from a BuildKey result with the catalog segment and
                        // maybe the schema segment left empty. It is then passed to LikeMatcher.F
                        // with 1 when a schema is used and 2 when only the name is.
                        if (!StringUtil.wF(schema)) {
                            if (StringUtil.wF(catalog)) {
                                suffix = SchemaCache.BuildKey(null, schema, name);
                                suffix = LikeMatcher.F(suffix, 1);
                            }
                        }
                        else {
                            suffix = SchemaCache.BuildKey(null, null, name);
                            suffix = LikeMatcher.F(suffix, 2);
                        }

                        keys = this.triggerEntries.GetKeySnapshot();
                        while (keys.NN()) {
                            current = (string)keys.NP();
                            // StringUtil.e compares each stored key with the suffix. Every match
                            // contributes its whole array, so one name stored under several
                            // catalogs yields all of them.
                            if (StringUtil.e(current, suffix, false)) {
                                if (matches == null) matches = new ItemList<ColumnRef>();
                                ColumnRef[]
                                    references = (ColumnRef[])this.triggerEntries.Get(current).Value;

                                for (int i = 0; i < references.Length; i++) {
                                    reference = references[i];
                                    matches.Add(reference);
                                }
                            }
                        }
                        result = (matches == null) ? null : matches.ToArray();
                    }
                    else
                        result = null;
                }
            }
            else {
                // The prefix scan without a name has the same full-load precondition as the suffix
                // scan; it builds the prefix the same way as GetViews.
                if (this.options.f == LoadState.Complete) {
                    if (!StringUtil.wF(catalog)) {
                        if (!StringUtil.wF(schema)) {
                            prefix = SchemaCache.BuildKey(catalog, schema, null);
                            prefix = LikeMatcher.R(prefix, 0, prefix.Length - 1);
                        }
                        else {
                            prefix = SchemaCache.BuildKey(catalog, null, null);
                            prefix = LikeMatcher.R(prefix, 0, prefix.Length - 2);
                        }
                    }
                    else {
                        prefix = SchemaCache.BuildKey(catalog, null, null);
                        prefix = LikeMatcher.R(prefix, 0, prefix.Length - 3);
                    }

                    keys = this.triggerEntries.GetKeySnapshot();
                    while (keys.NN()) {
                        current = (string)keys.NP();
                        if (StringUtil.Y(current, prefix, false)) {
                            if (matches == null) matches = new ItemList<ColumnRef>();
                            ColumnRef[]
                                references = (ColumnRef[])this.triggerEntries.Get(current).Value;

                            for (int i = 0; i < references.Length; i++) {
                                reference = references[i];
                                matches.Add(reference);
                            }
                        }
                    }
                    result = (matches == null) ? null : matches.ToArray();
                }
                else
                    result = null;
            }

            return result;
        }

        /// <summary>
        /// Uses the same lookup scheme as GetTriggers, applied to the imported or exported table
        /// chosen by kind. Any other kind returns null.
        /// </summary>
        public IForeignKeyInfo[] GetIndexes(string catalog, string schema, string name, CacheKind kind) {
            string
                key;

            TimedEntry
                entry;

            string
                suffix = null;

            ItemList<IForeignKeyInfo>
                matches = null;

            KeyEnumerator
                keys;

            string
                current;

            IForeignKeyInfo
                info;

            string
                prefix;

            IForeignKeyInfo[]
                result = null;

            if (catalog == null) catalog = this.catalogName;
            if (schema == null) schema = this.schemaName;

            if (name != null) {
                key = SchemaCache.BuildKey(catalog, schema, name);

                // The exact-key lookup and the suffix fallback below are written once per table. A
                // change to one branch usually needs the same change in the other.
                if (kind == CacheKind.ImportedKeys) {
                    if (this.importedKeyEntries.ContainsKey(key)) {
                        entry = (TimedEntry)this.importedKeyEntries.Get(key);
                        result = (IForeignKeyInfo[])entry.Value;
                    }
                    else if (this.options.Y == LoadState.Complete) {
                        if (!StringUtil.wF(schema)) {
                            if (StringUtil.wF(catalog)) {
                                suffix = SchemaCache.BuildKey(null, schema, name);
                                suffix = LikeMatcher.F(suffix, 1);
                            }
                        }
                        else {
                            suffix = SchemaCache.BuildKey(null, null, name);
                            suffix = LikeMatcher.F(suffix, 2);
                        }

                        keys = this.importedKeyEntries.GetKeySnapshot();
                        while (keys.NN()) {
                            current = (string)keys.NP();
                            if (StringUtil.e(current, suffix, false)) {
                                if (matches == null) matches = new ItemList<IForeignKeyInfo>();
                                IForeignKeyInfo[]
                                    infos = (IForeignKeyInfo[])this.importedKeyEntries.Get(current).Value;

                                for (int i = 0; i < infos.Length; i++) {
                                    info = infos[i];
                                    matches.Add(info);
                                }
                            }
                        }
                        result = (matches == null) ? null : matches.ToArray();
                    }
                    else
                        result = null;
                }
                else if (kind == CacheKind.ExportedKeys) {
                    if (this.exportedKeyEntries.ContainsKey(key)) {
                        entry = (TimedEntry)this.exportedKeyEntries.Get(key);
                        result = (IForeignKeyInfo[])entry.Value;
                    }
                    else if (this.options.ekg == LoadState.Complete) {
                        if (!StringUtil.wF(schema)) {
                            if (StringUtil.wF(catalog)) {
                                suffix = SchemaCache.BuildKey(null, schema, name);
                                suffix = LikeMatcher.F(suffix, 1);
                            }
                        }
                        else {
                            suffix = SchemaCache.BuildKey(null, null, name);
                            suffix = LikeMatcher.F(suffix, 2);
                        }

                        keys = this.exportedKeyEntries.GetKeySnapshot();
                        while (keys.NN()) {
                            current = (string)keys.NP();
                            if (StringUtil.e(current, suffix, false)) {
                                if (matches == null) matches = new ItemList<IForeignKeyInfo>();
                                IForeignKeyInfo[]
                                    infos = (IForeignKeyInfo[])this.exportedKeyEntries.Get(current).Value;

                                for (int i = 0; i < infos.Length; i++) {
                                    info = infos[i];
                                    matches.Add(info);
                                }
                            }
                        }
                        result = (matches == null) ? null : matches.ToArray();
                    }
                    else
                        result = null;
                }
                else
                    result = null;
            }
            else {
                matches = null;

                // The prefix is built before the kind and load-state checks, so it is computed
                // even when the method then returns null.
                if (!StringUtil.wF(catalog)) {
                    if (!StringUtil.wF(schema)) {
                        prefix = SchemaCache.BuildKey(catalog, schema, null);
                        prefix = LikeMatcher.R(prefix, 0, prefix.Length - 1);
                    }
                    else {
                        prefix = SchemaCache.BuildKey(catalog, null, null);
                        prefix = LikeMatcher.R(prefix, 0, prefix.Length - 2);
                    }
                }
                else {
                    prefix = SchemaCache.BuildKey(catalog, null, null);
                    prefix = LikeMatcher.R(prefix, 0, prefix.Length - 3);
                }

                // Without a name, the scan runs only when the chosen kind's full load is recorded;
                // otherwise null is returned, even if matching keys exist.
                if (kind == CacheKind.ImportedKeys && this.options.Y == LoadState.Complete) {
                    keys = this.importedKeyEntries.GetKeySnapshot();
                    while (keys.NN()) {
                        current = (string)keys.NP();
                        if (StringUtil.Y(current, prefix, false)) {
                            if (matches == null) matches = new ItemList<IForeignKeyInfo>();
                            IForeignKeyInfo[]
                                infos = (IForeignKeyInfo[])this.importedKeyEntries.Get(current).Value;

                            for (int i = 0; i < infos.Length; i++) {
                                info = infos[i];
                                matches.Add(info);
                            }
                        }
                    }
                    result = (matches == null) ? null : matches.ToArray();
                }
                else if (kind == CacheKind.ExportedKeys && this.options.ekg == LoadState.Complete) {
                    keys = this.exportedKeyEntries.GetKeySnapshot();
                    while (keys.NN()) {
                        current = (string)keys.NP();
                        if (StringUtil.Y(current, prefix, false)) {
                            if (matches == null) matches = new ItemList<IForeignKeyInfo>();
                            IForeignKeyInfo[]
                                infos = (IForeignKeyInfo[])this.exportedKeyEntries.Get(current).Value;

                            for (int i = 0; i < infos.Length; i++) {
                                info = infos[i];
                                matches.Add(info);
                            }
                        }
                    }
                    result = (matches == null) ? null : matches.ToArray();
                }
                else
                    result = null;
            }

            return result;
        }

        /// <summary>
        /// The key always uses the requested name. The catalog and schema come from the first entry
        /// when there is one, so all entries are stored together under that single key.
        /// </summary>
        public void SetProcedures(string catalog, string schema, string name, IIndexEntry[] entries) {
            string
                key;

            // An empty or null result is still stored, as an empty array. A later GetProcedures
            // for the same key then returns an empty array instead of null.
            if (entries == null || entries.Length == 0) {
                key = SchemaCache.BuildKey(this.ResolveCatalog(catalog, null), this.ResolveSchema(schema, null), name);
                this.PutProcedure(key, new IIndexEntry[0]);
            }
            else {
                key = SchemaCache.BuildKey(this.ResolveCatalog(catalog, entries[0].U()), this.ResolveSchema(schema, entries[0].x()), name);
                this.PutProcedure(key, entries);
            }
        }

        /// <summary>
        /// A targeted request stores all entries under one key. A broad request splits the entries
        /// by each entry's own catalog, schema and name so that later exact lookups can find them.
        /// </summary>
        public void SetTriggers(string catalog, string schema, string name, ColumnRef[] entries) {
            string
                key;

            bool
                grouped;

            // Stores the empty answer under the requested key, so a later GetTriggers hit returns
            // an empty array, and HasEntry can check this entry's expiry.
            if (entries == null || entries.Length == 0) {
                key = SchemaCache.BuildKey(this.ResolveCatalog(catalog, null), this.ResolveSchema(schema, null), name);
                this.PutTrigger(key, new ColumnRef[0]);
            }
            else {
                // The load counts as broad when no name was given, or when catalog or schema was
                // left null while the connection supports it. In those cases the entries may
                // belong to several keys.
                grouped = name == null || (catalog == null && this.options.G) || (schema == null && this.options.J);

                if (grouped) {
                    SyncHashtable<string, ItemList<ColumnRef>>
                        groups = new SyncHashtable<string, ItemList<ColumnRef>>();

                    for (int i = 0, count = entries.Length; i < count; i++) {
                        ColumnRef
                            entry = entries[i];

                        string
                            entryCatalog = this.ResolveCatalog(catalog, entry.F()),
                            entrySchema = this.ResolveSchema(schema, entry.L()),
                            entryName = entry.g();

                        // Entries are grouped by the key they will be stored under; each group is
                        // later written with one PutTrigger call, replacing any earlier array
                        // under that key.
                        key = SchemaCache.BuildKey(entryCatalog, entrySchema, SchemaCache.ToUpperOrEmpty(entryName));

                        ItemList<ColumnRef> group;
                        if (groups.ContainsKey(key)) {
                            group = (ItemList<ColumnRef>)groups.Get(key);
                        }
                        else {
                            group = new ItemList<ColumnRef>();
                            groups.Put(key, group);
                        }
                        group.Add(entry);
                    }

                    KeyEnumerator keys = groups.GetKeySnapshot();
                    while (keys.NN()) {
                        key = (string)keys.NP();
                        ItemList<ColumnRef>
                            group = (ItemList<ColumnRef>)groups.Get(key);

                        this.PutTrigger(key, group.ToArray());
                    }

                    // The completeness flag needs name null, plus catalog null when catalogs are
                    // supported and schema null when schemas are supported. For example, with
                    // catalogs supported and schemas not, SetTriggers(null, "dbo", null, entries)
                    // still sets it, because the schema test is skipped.
                    if ((name == null) && (this.options.G ? (catalog == null) : true) && (this.options.J ? (schema == null) : true)) this.options.f = LoadState.Complete;
                }
                else {
                    // This branch runs only for a named, fully qualified request, so every entry
                    // is stored under the requested name.
                    key = SchemaCache.BuildKey(this.ResolveCatalog(catalog, entries[0].F()), this.ResolveSchema(schema, entries[0].L()), name);
                    this.PutTrigger(key, entries);
                }
            }
        }

        /// <summary>
        /// The int kind picks the target table in PutKeys: 1 for imported, 2 for exported. Any
        /// other value stores nothing.
        /// </summary>
        public void SetIndexes(string catalog, string schema, string name, int kind, IForeignKeyInfo[] entries) {
            string
                key;

            bool
                grouped;

            if (entries == null || entries.Length == 0) {
                key = SchemaCache.BuildKey(this.ResolveCatalog(catalog, null), this.ResolveSchema(schema, null), name);
                // The empty answer is routed through PutKeys as well, so it is recorded only for
                // kind 1 or 2.
                this.PutKeys(key, kind, new IForeignKeyInfo[0]);
            }
            else {
                grouped = name == null || (catalog == null && this.options.G) || (schema == null && this.options.J);

                if (grouped) {
                    SyncHashtable<string, ItemList<IForeignKeyInfo>>
                        groups = new SyncHashtable<string, ItemList<IForeignKeyInfo>>();

                    for (int i = 0; i < entries.Length; i++) {
                        IForeignKeyInfo
                            entry = entries[i];

                        // For kind 1 the entry's catalog, schema and name come from x(), d() and
                        // H(); for any other kind they come from M() and I().
                        string
                            entryCatalog = this.ResolveCatalog(catalog, kind == 1 ? entry.x() : entry.M()),
                            entrySchema = this.ResolveSchema(schema, kind == 1 ? entry.d() : entry.M()),
                            entryName = kind == 1 ? entry.H() : entry.I();

                        key = SchemaCache.BuildKey(entryCatalog, entrySchema, SchemaCache.ToUpperOrEmpty(entryName));

                        ItemList<IForeignKeyInfo> group;
                        if (groups.ContainsKey(key)) {
                            group = (ItemList<IForeignKeyInfo>)groups.Get(key);
                        }
                        else {
                            group = new ItemList<IForeignKeyInfo>();
                            groups.Put(key, group);
                        }
                        group.Add(entry);
                    }

                    KeyEnumerator keys = groups.GetKeySnapshot();
                    while (keys.NN()) {
                        key = (string)keys.NP();
                        ItemList<IForeignKeyInfo>
                            group = (ItemList<IForeignKeyInfo>)groups.Get(key);

                        this.PutKeys(key, kind, group.ToArray());
                    }

                    // Uses the same unrestricted-load test as SetTriggers, but the flag it sets
                    // depends on kind: Y for 1 and ekg for 2.
                    bool complete = (name == null) && (this.options.G ? (catalog == null) : true) && (this.options.J ? (schema == null) : true);
                    if (complete) {
                        if (kind == 1)
                            this.options.Y = LoadState.Complete;
                        else if (kind == 2)
                            this.options.ekg = LoadState.Complete;
                    }
                }
                else {
                    // The non-grouped key takes catalog and schema from the first entry, using the
                    // same kind-dependent accessors as the grouped path.
                    key = SchemaCache.BuildKey(this.ResolveCatalog(catalog, kind == 1 ? entries[0].x() : entries[0].M()), this.ResolveSchema(schema, kind == 1 ? entries[0].d() : entries[0].M()), name);
                    this.PutKeys(key, kind, entries);
                }
            }
        }

        /// <summary>
        /// Follows the same empty, grouped and single-key paths as SetTriggers. Unlike SetTriggers,
        /// its completeness check runs after either storing path, not only after grouping.
        /// </summary>
        public void SetViews(string catalog, string schema, string name, IColumnInfo[] entries) {
            string
                key;

            bool
                grouped;

            if (entries == null || entries.Length == 0) {
                key = SchemaCache.BuildKey(this.ResolveCatalog(catalog, null), this.ResolveSchema(schema, null), name);
                this.PutView(key, new IColumnInfo[0]);
            }
            else {
                grouped = name == null || (catalog == null && this.options.G) || (schema == null && this.options.J);

                if (grouped) {
                    SyncHashtable<string, ItemList<IColumnInfo>>
                        groups = new SyncHashtable<string, ItemList<IColumnInfo>>();

                    for (int i = 0, count = entries == null ? 0 : entries.Length; i < count; i++) {
                        IColumnInfo
                            entry = entries[i];

                        string
                            entryCatalog = this.ResolveCatalog(catalog, entry.mw()),
                            entrySchema = this.ResolveSchema(schema, entry.mK()),
                            entryName = entry.mc();

                        // Each entry's own mw(), mK() and mc() values pick its group, with the
                        // arguments and connection defaults as fallbacks through the Resolve
                        // helpers.
                        string
                            groupKey = SchemaCache.BuildKey(entryCatalog, entrySchema, SchemaCache.ToUpperOrEmpty(entryName));

                        ItemList<IColumnInfo> group;
                        if (groups.ContainsKey(groupKey)) {
                            group = (ItemList<IColumnInfo>)groups.Get(groupKey);
                        }
                        else {
                            group = new ItemList<IColumnInfo>();
                            groups.Put(groupKey, group);
                        }
                        group.Add(entry);
                    }

                    KeyEnumerator keys;
                    keys = groups.GetKeySnapshot();
                    while (keys.NN()) {
                        key = (string)keys.NP();
                        ItemList<IColumnInfo>
                            group = (ItemList<IColumnInfo>)groups.Get(key);

                        this.PutView(key, group.ToArray());
                    }
                }
                else {
                    key = SchemaCache.BuildKey(this.ResolveCatalog(catalog, entries[0].mw()), this.ResolveSchema(schema, entries[0].mK()), name);
                    this.PutView(key, entries);
                }

                // viewsComplete is set only when StringUtil.AB finds "Columns" in options.E above
                // -1 and the call was unrestricted in the same sense as in SetTriggers. An empty
                // result returns early above, so it never sets the flag.
                if (StringUtil.AB(this.options.E, "Columns") > -1 && name == null
                    && (this.options.G ? (catalog == null) : true)
                    && (this.options.J ? (schema == null) : true)) this.viewsComplete = true;
            }
        }

        /// <summary>
        /// Same single-key scheme as SetProcedures, taking catalog and schema from the first
        /// entry's C() and e() and storing under the requested name.
        /// </summary>
        public void SetFunctions(string catalog, string schema, string name, IProcedureParameter[] entries) {
            string
                key;

            if (entries == null || entries.Length == 0) {
                key = SchemaCache.BuildKey(this.ResolveCatalog(catalog, null), this.ResolveSchema(schema, null), name);
                this.PutFunction(key, new IProcedureParameter[0]);
            }
            else {
                key = SchemaCache.BuildKey(this.ResolveCatalog(catalog, entries[0].C()), this.ResolveSchema(schema, entries[0].e()), name);
                this.PutFunction(key, entries);
            }
        }

        /// <summary>
        /// Only the four tracker-backed kinds are handled; any other kind is ignored without error.
        /// </summary>
        public void ApplyState(CacheKind kind, string catalog, string schema, string[] types, LoadState state) {
            if (kind == CacheKind.Routines) {
                this.SetTrackerState(state);
            }
            else if (kind == CacheKind.Parameters) {
                this.SetItemState(catalog, state);
            }
            else if (kind == CacheKind.Tables) {
                this.SetStateFor(catalog, schema, types, state);
            }
            else if (kind == CacheKind.Columns) {
                this.SetItemColumnState(catalog, schema, state);
            }
        }

        /// <summary>
        /// Returns true when the matching cached data is reported expired. A key that is not
        /// present, or a kind not listed, falls through to false.
        /// </summary>
        public bool HasEntry(CacheKind kind, string catalog, string schema, string name) {
            string
                resolvedSchema,
                key,
                suffix;

            KeyEnumerator
                keys;

            string
                current,
                prefix;

            // Tracker-backed kinds ignore the name and arguments and ask the tracker as a whole
            // whether it has passed the expiry.
            if (kind == CacheKind.Routines || kind == CacheKind.Parameters || kind == CacheKind.Tables || kind == CacheKind.Schemas || kind == CacheKind.Columns) {
                return this.tracker.M(this.expiry);
            }

            if (name != null) {
                // With a catalog given, only the schema is defaulted. A null catalog takes the
                // suffix path below instead of being defaulted, unlike in the Get methods.
                if (catalog != null) {
                    resolvedSchema = schema == null ? this.schemaName : schema;
                    key = SchemaCache.BuildKey(catalog, resolvedSchema, name);

                    if (kind == CacheKind.Views) {
                        if (this.viewEntries.ContainsKey(key)) {
                            // Only the exact key is examined, and the answer is that entry's
                            // IsExpired result.
                            return this.viewEntries.Get(key).IsExpired(this.expiry);
                        }
                    }
                    else if (kind == CacheKind.Procedures) {
                        if (this.procedureEntries.ContainsKey(key)) {
                            return this.procedureEntries.Get(key).IsExpired(this.expiry);
                        }
                    }
                    else if (kind == CacheKind.Functions) {
                        if (this.functionEntries.ContainsKey(key)) {
                            return this.functionEntries.Get(key).IsExpired(this.expiry);
                        }
                    }
                    else if (kind == CacheKind.Triggers) {
                        if (this.triggerEntries.ContainsKey(key)) {
                            return this.triggerEntries.Get(key).IsExpired(this.expiry);
                        }
                    }
                    else if (kind == CacheKind.ImportedKeys) {
                        if (this.importedKeyEntries.ContainsKey(key)) {
                            return this.importedKeyEntries.Get(key).IsExpired(this.expiry);
                        }
                    }
                    else if (kind == CacheKind.ExportedKeys) {
                        if (this.exportedKeyEntries.ContainsKey(key)) {
                            return this.exportedKeyEntries.Get(key).IsExpired(this.expiry);
                        }
                    }
                }
                else {
                    // Without a catalog, the suffix is built as in GetTriggers. Any matching key
                    // whose entry is expired makes the whole answer true at once.
                    if (schema == null) {
                        suffix = SchemaCache.BuildKey(null, null, name);
                        suffix = LikeMatcher.F(suffix, 2);
                    }
                    else {
                        suffix = SchemaCache.BuildKey(null, schema, name);
                        suffix = LikeMatcher.F(suffix, 1);
                    }

                    if (kind == CacheKind.Views) {
                        keys = this.viewEntries.GetKeySnapshot();
                        while (keys.NN()) {
                            current = (string)keys.NP();
                            if (StringUtil.e(current, suffix, false)) {
                                if (this.viewEntries.Get(current).IsExpired(this.expiry)) {
                                    return true;
                                }
                            }
                        }
                    }
                    else if (kind == CacheKind.Procedures) {
                        keys = this.procedureEntries.GetKeySnapshot();
                        while (keys.NN()) {
                            current = (string)keys.NP();
                            if (StringUtil.e(current, suffix, false)) {
                                if (this.procedureEntries.Get(current).IsExpired(this.expiry)) {
                                    return true;
                                }
                            }
                        }
                    }
                    else if (kind == CacheKind.Functions) {
                        keys = this.functionEntries.GetKeySnapshot();
                        while (keys.NN()) {
                            current = (string)keys.NP();
                            if (StringUtil.e(current, suffix, false)) {
                                if (this.functionEntries.Get(current).IsExpired(this.expiry)) {
                                    return true;
                                }
                            }
                        }
                    }
                    else if (kind == CacheKind.Triggers) {
                        keys = this.triggerEntries.GetKeySnapshot();
                        while (keys.NN()) {
                            current = (string)keys.NP();
                            if (StringUtil.e(current, suffix, false)) {
                                if (this.triggerEntries.Get(current).IsExpired(this.expiry)) {
                                    return true;
                                }
                            }
                        }
                    }
                    else if (kind == CacheKind.ImportedKeys) {
                        keys = this.importedKeyEntries.GetKeySnapshot();
                        while (keys.NN()) {
                            current = (string)keys.NP();
                            if (StringUtil.e(current, suffix, false)) {
                                if (this.importedKeyEntries.Get(current).IsExpired(this.expiry)) {
                                    return true;
                                }
                            }
                        }
                    }
                    else if (kind == CacheKind.ExportedKeys) {
                        keys = this.exportedKeyEntries.GetKeySnapshot();
                        while (keys.NN()) {
                            current = (string)keys.NP();
                            if (StringUtil.e(current, suffix, false)) {
                                if (this.exportedKeyEntries.Get(current).IsExpired(this.expiry)) {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            else {
                // Without a name, the prefix is built as in GetViews, but the choice between the
                // cases depends on null tests rather than StringUtil.wF.
                if (catalog != null) {
                    if (schema != null) {
                        prefix = SchemaCache.BuildKey(catalog, schema, null);
                        prefix = LikeMatcher.R(prefix, 0, prefix.Length - 1);
                    }
                    else {
                        prefix = SchemaCache.BuildKey(catalog, null, null);
                        prefix = LikeMatcher.R(prefix, 0, prefix.Length - 2);
                    }
                }
                else {
                    prefix = SchemaCache.BuildKey(catalog, null, null);
                    prefix = LikeMatcher.R(prefix, 0, prefix.Length - 3);
                }

                if (kind == CacheKind.Views) {
                    keys = this.viewEntries.GetKeySnapshot();
                    while (keys.NN()) {
                        current = (string)keys.NP();
                        if (StringUtil.Y(current, prefix, false)) {
                            if (this.viewEntries.Get(current).IsExpired(this.expiry)) {
                                return true;
                            }
                        }
                    }
                }
                else if (kind == CacheKind.Procedures) {
                    keys = this.procedureEntries.GetKeySnapshot();
                    while (keys.NN()) {
                        current = (string)keys.NP();
                        if (StringUtil.Y(current, prefix, false)) {
                            if (this.procedureEntries.Get(current).IsExpired(this.expiry)) {
                                return true;
                            }
                        }
                    }
                }
                else if (kind == CacheKind.Functions) {
                    keys = this.functionEntries.GetKeySnapshot();
                    while (keys.NN()) {
                        current = (string)keys.NP();
                        if (StringUtil.Y(current, prefix, false)) {
                            if (this.functionEntries.Get(current).IsExpired(this.expiry)) {
                                return true;
                            }
                        }
                    }
                }
                else if (kind == CacheKind.Triggers) {
                    keys = this.triggerEntries.GetKeySnapshot();
                    while (keys.NN()) {
                        current = (string)keys.NP();
                        if (StringUtil.Y(current, prefix, false)) {
                            if (this.triggerEntries.Get(current).IsExpired(this.expiry)) {
                                return true;
                            }
                        }
                    }
                }
                else if (kind == CacheKind.ImportedKeys) {
                    keys = this.importedKeyEntries.GetKeySnapshot();
                    while (keys.NN()) {
                        current = (string)keys.NP();
                        if (StringUtil.Y(current, prefix, false)) {
                            if (this.importedKeyEntries.Get(current).IsExpired(this.expiry)) {
                                return true;
                            }
                        }
                    }
                }
                else if (kind == CacheKind.ExportedKeys) {
                    keys = this.exportedKeyEntries.GetKeySnapshot();
                    while (keys.NN()) {
                        current = (string)keys.NP();
                        if (StringUtil.Y(current, prefix, false)) {
                            if (this.exportedKeyEntries.Get(current).IsExpired(this.expiry)) {
                                return true;
                            }
                        }
                    }
                }
            }

            // Reached when nothing matched or no matched entry was expired, so an empty table or
            // an absent key reports false.
            return false;
        }

        /// <summary>
        /// Despite its name, for the table-backed kinds this removes one cached entry so the next
        /// Get misses. For the tracker kinds it calls tracker.W and options.O while holding the
        /// lock.
        /// </summary>
        public void LoadCache(CacheKind kind, string catalog, string schema, string name) {
            // ResolveKeyParts defaults the parts per kind. The removed key therefore matches what
            // GetValue builds, but only where the Set methods stored under the same defaults.
            string[]
                parts = this.ResolveKeyParts(kind, catalog, schema, name);

            // GetDefault always returns accessLock, so all removals, in this cache and in its
            // scopes, take turns on one lock.
            object
                sync = this.GetDefault(kind, catalog, schema, name);

            switch (kind) {
                case CacheKind.Routines:
                case CacheKind.Parameters:
                case CacheKind.Tables:
                case CacheKind.Columns:
                    lock (sync) {
                        this.tracker.W(kind, parts[0], parts[1], parts[2]);
                        this.options.O();
                    }
                    break;
                case CacheKind.Views: {
                        string
                            key = SchemaCache.BuildKey(parts[0], parts[1], parts[2]);

                        // The first ContainsKey skips locking when there is nothing to remove. The
                        // second, inside the lock, skips cloning when another thread removed the
                        // key in the meantime.
                        if (this.viewEntries.ContainsKey(key)) {
                            lock (sync) {
                                if (this.viewEntries.ContainsKey(key)) {
                                    SyncHashtable<string, TimedEntry>
                                        copy = (SyncHashtable<string, TimedEntry>)this.viewEntries.Clone();

                                    copy.Remove(key);
                                    this.viewEntries = copy;
                                }
                            }
                        }
                        break;
                    }
                case CacheKind.Procedures: {
                        string
                            key = SchemaCache.BuildKey(parts[0], parts[1], parts[2]);

                        if (this.procedureEntries.ContainsKey(key)) {
                            lock (sync) {
                                if (this.procedureEntries.ContainsKey(key)) {
                                    SyncHashtable<string, TimedEntry>
                                        copy = (SyncHashtable<string, TimedEntry>)this.procedureEntries.Clone();

                                    copy.Remove(key);
                                    this.procedureEntries = copy;
                                }
                            }
                        }
                        break;
                    }
                case CacheKind.Functions: {
                        string
                            key = SchemaCache.BuildKey(parts[0], parts[1], parts[2]);

                        if (this.functionEntries.ContainsKey(key)) {
                            lock (sync) {
                                if (this.functionEntries.ContainsKey(key)) {
                                    SyncHashtable<string, TimedEntry>
                                        copy = (SyncHashtable<string, TimedEntry>)this.functionEntries.Clone();

                                    copy.Remove(key);
                                    this.functionEntries = copy;
                                }
                            }
                        }
                        break;
                    }
                case CacheKind.Triggers: {
                        string
                            key = SchemaCache.BuildKey(parts[0], parts[1], parts[2]);

                        if (this.triggerEntries.ContainsKey(key)) {
                            lock (sync) {
                                if (this.triggerEntries.ContainsKey(key)) {
                                    SyncHashtable<string, TimedEntry>
                                        copy = (SyncHashtable<string, TimedEntry>)this.triggerEntries.Clone();

                                    copy.Remove(key);
                                    this.triggerEntries = copy;
                                }
                            }
                        }
                        break;
                    }
                case CacheKind.ImportedKeys: {
                        string
                            key = SchemaCache.BuildKey(parts[0], parts[1], parts[2]);

                        if (this.importedKeyEntries.ContainsKey(key)) {
                            lock (sync) {
                                if (this.importedKeyEntries.ContainsKey(key)) {
                                    SyncHashtable<string, TimedEntry>
                                        copy = (SyncHashtable<string, TimedEntry>)this.importedKeyEntries.Clone();

                                    copy.Remove(key);
                                    this.importedKeyEntries = copy;
                                }
                            }
                        }
                        break;
                    }
                case CacheKind.ExportedKeys: {
                        string
                            key = SchemaCache.BuildKey(parts[0], parts[1], parts[2]);

                        if (this.exportedKeyEntries.ContainsKey(key)) {
                            lock (sync) {
                                if (this.exportedKeyEntries.ContainsKey(key)) {
                                    SyncHashtable<string, TimedEntry>
                                        copy = (SyncHashtable<string, TimedEntry>)this.exportedKeyEntries.Clone();

                                    copy.Remove(key);
                                    this.exportedKeyEntries = copy;
                                }
                            }
                        }
                        break;
                    }
            }
        }

        public void Reset() {
            // Only the tracker is reset; the view, procedure, function, trigger and key tables and
            // the completeness flags keep their contents.
            tracker.F();
        }

        // *******************************************
        // shared object methods
        // *******************************************
        public object GetValue(CacheKind kind, string catalog, string schema, string name) {
            // Returns a lock object for the request. CacheKind.Shared gets the scope-wide
            // createLock, and every other kind gets an object keyed by ResolveKeyParts, so all
            // Tables requests for one catalog and schema share a lock whatever their name.
            string[]
                parts;

            string
                key;

            object
                result;

            if (kind == CacheKind.Shared) {
                result = this.createLock;
            }
            else {
                // For example, Tables with a null catalog, schema "dbo" and name "orders", on a
                // connection whose catalog is "SALES", gives parts SALES, dbo, null and the key
                // "SALES\0DBO\0\0".
                parts = this.ResolveKeyParts(kind, catalog, schema, name);
                key = SchemaCache.BuildKey(parts[0], parts[1], parts[2]);

                // Double-checked creation: the unlocked test avoids locking on the common hit, and
                // the locked re-test ensures two threads racing on a new key end up with the same
                // object.
                if (!this.lockObjects.ContainsKey(key)) {
                    lock (this.lockObjects) {
                        if (!this.lockObjects.ContainsKey(key)) this.lockObjects.Put(key, new object());
                    }
                }
                result = (object)this.lockObjects.Get(key);
            }

            return result;
        }

        public object GetDefault(CacheKind kind, string catalog, string schema, string name) {
            // All arguments are ignored; the same accessLock is returned for every kind and key.
            object
                result = this.accessLock;

            return result;
        }

        public void SetLoadState(CacheKind kind, LoadState state) {
            // Only Tables is recorded, in options.ekf; other kinds are ignored.
            if (kind == CacheKind.Tables) {
                this.options.ekf = state;
            }
        }

        // *******************************************
        // utility methods
        // *******************************************
        public void IncrementRefCount() {
            // A plain increment and decrement, nothing more; this class never compares the count
            // with zero or acts on it.
            refCount++;
        }

        public void DecrementRefCount() {
            refCount--;
        }

        // *******************************************
        // cache setter methods
        // *******************************************

        private void PutView(string key, IColumnInfo[] values) {
            // Each Put method stamps a new TimedEntry with ByteCopy.R() and replaces any earlier
            // entry under the same key. Expiry checks in HasEntry therefore count from the most
            // recent store.
            TimedEntry
                entry = new TimedEntry();

            entry.Value = values;
            entry.Timestamp = ByteCopy.R();

            this.viewEntries.Put(key, entry);
        }

        /// <summary>
        /// Writes straight into the current procedure table. A LoadCache swap running at the same
        /// moment works on a clone taken before or after this Put, depending on timing.
        /// </summary>
        private void PutProcedure(string key, IIndexEntry[] values) {
            TimedEntry
                entry = new TimedEntry();

            entry.Value = values;
            entry.Timestamp = ByteCopy.R();
            this.procedureEntries.Put(key, entry);
        }

        private void PutFunction(string key, IProcedureParameter[] values) {
            TimedEntry
                entry = new TimedEntry();

            entry.Value = values;
            entry.Timestamp = ByteCopy.R();

            this.functionEntries.Put(key, entry);
        }

        private void PutTrigger(string key, ColumnRef[] values) {
            TimedEntry
                entry = new TimedEntry();

            entry.Value = values;
            entry.Timestamp = ByteCopy.R();

            this.triggerEntries.Put(key, entry);
        }

        /// <summary>
        /// Kind 1 writes the imported table and kind 2 the exported one; any other value builds the
        /// entry and discards it.
        /// </summary>
        private void PutKeys(string key, int kind, IForeignKeyInfo[] values) {
            TimedEntry
                entry = new TimedEntry();

            entry.Value = values;
            entry.Timestamp = ByteCopy.R();

            if (kind == 1)
                this.importedKeyEntries.Put(key, entry);
            else if (kind == 2)
                this.exportedKeyEntries.Put(key, entry);
        }

        private void SetTrackerState(LoadState state) {
            // A Complete state is never overwritten, so a later call with any other state cannot
            // downgrade the tracker.
            if (this.tracker.ejy != LoadState.Complete) {
                this.tracker.ejy = state;
            }
        }

        private void SetItemState(string catalog, LoadState state) {
            // A null catalog applies the state to every RequestItem from tracker.j(). A named
            // catalog touches only the item tracker.A returns, and does nothing when that is null.
            // In both cases Complete is kept.
            if (catalog == null) {
                ItemList<RequestItem>
                    items = tracker.j();

                for (int i = 0; i < items.CountItems(); i++) {
                    RequestItem
                        item = items.GetAt(i);

                    if (item.g != LoadState.Complete) {
                        item.g = state;
                    }
                }
            }
            else {
                RequestItem
                    item = tracker.A(catalog);

                if (item != null && item.g != LoadState.Complete) {
                    item.g = state;
                }
            }
        }

        public void SetStateFor(string catalog, string schema, string[] types, LoadState state) {
            // Same null-catalog fan-out as SetItemState, but the decision about Complete is left
            // to RequestItem.B, which also gets the schema and types.
            if (catalog == null) {
                ItemList<RequestItem>
                    items = tracker.j();

                for (int i = 0; i < items.CountItems(); i++) {
                    RequestItem
                        item = items.GetAt(i);

                    item.B(schema, types, state);
                }
            }
            else {
                RequestItem
                    item = tracker.A(catalog);

                if (item != null) item.B(schema, types, state);
            }
        }

        private void SetItemColumnState(string catalog, string schema, LoadState state) {
            // Same fan-out again, passing schema and state to RequestItem.O for each selected
            // item.
            if (catalog == null) {
                ItemList<RequestItem>
                    items = tracker.j();

                for (int i = 0; i < items.CountItems(); i++) {
                    RequestItem
                        item = items.GetAt(i);

                    item.O(schema, state);
                }
            }
            else {
                RequestItem
                    item = tracker.A(catalog);

                if (item != null) item.O(schema, state);
            }
        }

        /// <summary>
        /// Precedence is the entry's own value, then the caller's argument, then the connection's
        /// catalog. Each step is taken when StringUtil.wF holds for the current candidate.
        /// </summary>
        private string ResolveCatalog(string catalog, string value) {
            string
                resolved = value,
                result;

            if (StringUtil.wF(value)) resolved = catalog;
            if (StringUtil.wF(resolved)) resolved = this.catalogName;

            result = resolved;

            return result;
        }

        /// <summary>
        /// Same three-step precedence for the schema, ending at the connection's schema name.
        /// </summary>
        private string ResolveSchema(string schema, string value) {
            string
                resolved = value,
                result;

            if (StringUtil.wF(value)) resolved = schema;
            if (StringUtil.wF(resolved)) resolved = this.schemaName;

            result = resolved;

            return result;
        }

        /// <summary>
        /// Normalises the parts into the key scope that each kind is cached at, so the lock and
        /// removal keys built from them line up with that scope.
        /// </summary>
        private string[] ResolveKeyParts(CacheKind kind, string catalog, string schema, string name) {
            string[]
                parts;

            switch (kind) {
                case CacheKind.Routines:
                    // Routines are cached as one set, so every routine request maps to the key
                    // "\0\0\0".
                    name = null;
                    schema = null;
                    catalog = null;
                    break;

                case CacheKind.Parameters:
                    // Parameters are scoped by catalog alone, defaulting to the connection's
                    // catalog.
                    catalog = catalog != null ? catalog : this.catalogName;
                    name = null;
                    schema = null;
                    break;

                case CacheKind.Tables:
                case CacheKind.Columns:
                    // Tables and columns are scoped by catalog and schema; the name is dropped, so
                    // one key covers every name in that schema.
                    catalog = catalog != null ? catalog : this.catalogName;
                    schema = schema != null ? schema : this.schemaName;
                    name = null;
                    break;

                default:
                    // The remaining kinds, views through exported keys and also Shared, keep the
                    // name and default only catalog and schema.
                    catalog = catalog != null ? catalog : this.catalogName;
                    schema = schema != null ? schema : this.schemaName;
                    break;
            }

            parts = new string[3];
            parts[0] = catalog;
            parts[1] = schema;
            parts[2] = name;

            return parts;
        }
    }
}
