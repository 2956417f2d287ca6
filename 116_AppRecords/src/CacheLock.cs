namespace App.Records
{
    /// <summary>
    /// A cached item that knows when it was created.
    /// </summary>
    internal abstract class CacheNode
    {
        /// <summary>
        /// These keys are compared upper-case, so lookups ignore case.
        /// </summary>
        protected internal string key;

        protected internal IConnectionContext session;

        private long createdAt;

        protected internal CacheNode(IConnectionContext session)
        {
            this.session = session;
            this.createdAt = ByteArrayUtility.CurrentTimeMillis();
        }

        /// <summary>
        /// True if the item is older than the given time to live (in seconds).
        /// </summary>
        public bool IsStale(int timeToLive)
        {
            // A negative creation time never goes stale. The constructor always sets the current
            // time, so this guard cannot fire from shown code.
            if (this.createdAt < 0L)
            {
                return false;
            }
            long lifeTime = ByteArrayUtility.CurrentTimeMillis() - this.createdAt;
            // Seconds become milliseconds. For example, a TTL of 30 means stale after 30000 ms.
            // The product is an int.
            return lifeTime > timeToLive * 1000;
        }
    }

    /// <summary>
    /// The list of tables known to a connection.
    /// </summary>
    internal sealed class TableCollection : CacheNode
    {
        /* The current load state. */
        private int loadState;

        /// <summary>
        /// Entries are matched by upper-case key through IndexOf, so names that differ only in case
        /// count as one table.
        /// </summary>
        private ItemList<TableEntry> tables;

        public TableCollection(IConnectionContext session)
            : base(session)
        {
            tables = new ItemList<TableEntry>();
        }

        ///<summary>
        ///Clear the tables if stale, otherwise refresh each of them.
        ///</summary>
        public void RefreshTables(int timeToLive)
        {
            // A stale list throws away every table. Otherwise each table refreshes its own
            // queries. Either way the state drops back to 1.
            if (this.IsStale(timeToLive))
            {
                tables.Clear();
            }
            else
            {
                for (int i = 0; i < tables.GetCount(); i++)
                {
                    tables.Get(i).RefreshQueries(timeToLive);
                }
            }
            loadState = 1;
        }

        public ItemList<TableEntry> GetTables()
        {
            return tables;
        }

        ///<summary>
        ///Get the names of the tables.
        ///</summary>
        ///<param name="timeToLive">TTL for the cache.</param>
        ///<returns>The table names, or null if the list is stale,
        ///incomplete or empty.</returns>
        public string[] GetTableNames(int timeToLive)
        {
            // Names are returned only when a full list was loaded (state 3) and is still fresh. An
            // empty list also gives null, so the caller reloads.
            if (this.IsStale(timeToLive) || loadState != 3)
            {
                return null;
            }

            ItemList<string> names = new ItemList<string>();
            for (int i = 0; i < tables.GetCount(); i++)
            {
                names.Add(tables.Get(i).GetName());
            }
            return names.GetCount() == 0 ? null : names.ToArray();
        }

        public int IndexOf(TableEntry entry)
        {
            if (entry == null || entry.key == null)
            {
                return -1;
            }
            for (int i = 0; i < tables.GetCount(); i++)
            {
                if (entry.key.Equals(tables.Get(i).key))
                {
                    return i;
                }
            }
            return -1;
        }

        public TableEntry FindTable(string tableName)
        {
            // A temporary entry is built just to get the upper-case key. It also takes a new
            // creation time that is never used.
            int index = IndexOf(new TableEntry(tableName, session));
            if (index > -1)
            {
                return tables.Get(index);
            }
            return null;
        }

        ///<summary>
        ///Flag the state of the list of tables.
        ///</summary>
        public void SetLoadState(string atom)
        {
            // State 3 means "complete" and is never downgraded here. A null atom marks the list
            // complete, and any other value marks it partial (2).
            if (loadState != 3)
            {
                loadState = (atom == null ? 3 : 2);
            }
        }

        public int GetLoadState()
        {
            return loadState;
        }

        /// <summary>
        /// Replace the tables with the given names.
        /// </summary>
        /// <param name="names">An array of table names.</param>
        public void LoadTableNames(string[] names)
        {
            tables.Clear();
            // Loading the full name list marks the collection complete.
            loadState = 3;
            for (int i = 0; i < names.Length; i++)
            {
                tables.Add(new TableEntry(names[i], session));
            }
        }

        ///<summary>
        ///Add a table, replacing one of the same name.
        ///</summary>
        public TableEntry AddOrGetTable(string tableName)
        {
            TableEntry newTable = new TableEntry(tableName, session);
            int index = IndexOf(newTable);
            if (index > -1)
            {
                // Replacing an entry discards the old entry's queries and gives the table a new
                // creation time.
                tables.Set(index, newTable);
            }
            else
            {
                tables.Add(newTable);
            }
            return newTable;
        }
    }

    /// <summary>
    /// A table and the queries cached for it.
    /// </summary>
    internal sealed class TableEntry : CacheNode
    {
        private int loadState;

        private string name;

        private ItemList<QueryEntry> queries;

        public TableEntry(string tableName, IConnectionContext session)
            : base(session)
        {
            name = tableName;
            // The key is upper-case, while the name keeps its original case for display.
            key = tableName.ToUpper();
            this.queries = new ItemList<QueryEntry>();
        }

        /// <summary>
        /// Clear the queries if stale, otherwise drop their stale data.
        /// </summary>
        /// <param name="timeToLive">Number of seconds to cache results.</param>
        public void RefreshQueries(int timeToLive)
        {
            // A stale table drops all its queries. A fresh one only lets each query expire its own
            // parts.
            if (this.IsStale(timeToLive))
            {
                this.queries.Clear();
            }
            else
            {
                for (int i = 0; i < this.queries.GetCount(); i++)
                {
                    this.queries.Get(i).ClearStale(timeToLive);
                }
            }
            loadState = 1;
        }

        /// <summary>
        /// Get the name of the table.
        /// </summary>
        public string GetName()
        {
            return name;
        }

        public ItemList<QueryEntry> GetQueries()
        {
            return this.queries;
        }

        public int IndexOfQuery(string queryName)
        {
            if (queryName == null)
            {
                return -1;
            }
            // Null is not mapped to the session default here, unlike in AddQuery and the
            // QueryEntry constructor.
            queryName = queryName.ToUpper();
            for (int i = 0; i < this.queries.GetCount(); i++)
            {
                if (queryName.Equals(this.queries.Get(i).key))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Set the load state of the table.
        /// </summary>
        public void SetLoadState(string state)
        {
            // Same rule as TableCollection.SetLoadState: once complete (3), the state stays
            // complete.
            if (loadState != 3)
            {
                loadState = (state == null ? 3 : 2);
            }
        }

        public int GetLoadState()
        {
            return loadState;
        }

        public QueryEntry FindQuery(string queryName)
        {
            int index = this.IndexOfQuery(queryName);
            if (index > -1)
            {
                return this.queries.Get(index);
            }
            return null;
        }

        internal ItemList<IndexDescriptor> GetDefinitions(int timeToLive)
        {
            // A stale table gives null, not an empty list, so the caller can tell "unknown" from
            // "none".
            if (this.IsStale(timeToLive) || loadState != 3)
            {
                return null;
            }
            ItemList<IndexDescriptor> definitions = new ItemList<IndexDescriptor>();
            for (int i = 0; i < this.queries.GetCount(); i++)
            {
                definitions.Add(this.queries.Get(i).GetDefinition());
            }
            return definitions;
        }

        /// <summary>
        /// Replace the queries with the given definitions.
        /// </summary>
        public void LoadDefinitions(IndexDescriptor[] definitions)
        {
            this.queries.Clear();
            // A full load of definitions marks the table complete.
            loadState = 3;
            for (int i = 0; i < definitions.Length; i++)
            {
                this.queries.Add(new QueryEntry(definitions[i], session));
            }
        }

        /// <summary>
        /// Add a query, replacing one of the same name.
        /// </summary>
        public QueryEntry AddQuery(string queryName)
        {
            int index = -1;
            // The descriptor keeps the name as passed, possibly null. The QueryEntry constructor
            // applies the session default for the key itself.
            QueryEntry newQuery = new QueryEntry(
                new IndexDescriptor(name, queryName, null), session);

            // A null name is matched against the session default name, the same key the new entry
            // gets.
            if (queryName == null)
            {
                queryName = session.GetDefaultName();
            }
            queryName = queryName.ToUpper();
            for (int i = 0; i < this.queries.GetCount(); i++)
            {
                if (queryName.Equals(this.queries.Get(i).key))
                {
                    index = i;
                    break;
                }
            }
            // Adding a single query makes an incomplete table partial (2), but never lowers a
            // complete one (3).
            if (loadState != 3)
            {
                loadState = 2;
            }
            if (index >= 0)
            {
                // An existing query with the same key is replaced, which drops all its cached
                // rows, aliases and metadata.
                this.queries.Set(index, newQuery);
            }
            else
            {
                this.queries.Add(newQuery);
            }
            return newQuery;
        }
    }

    /// <summary>
    /// The rows, aliases and column metadata cached for one query.
    /// </summary>
    ///<remarks>
    /// Each kind of data expires on its own. Names that were asked for
    /// but not found are remembered, so that a later lookup can answer
    /// with an empty list instead of going to the back end.
    ///</remarks>
    internal sealed class QueryEntry : CacheNode
    {
        private IndexDescriptor definition;

        /// <summary>
        /// Each state is 1 (unloaded), 2 (some names loaded) or 3 (complete). Only 3 lets a lookup
        /// of a missing name answer with an empty list.
        /// </summary>
        private int dataState;
        private int aliasState;
        private int metaState;

        /// <summary>
        /// Keys are upper-case requested names whose lookup found nothing. These entries are never
        /// cleared when their data expires, only when a later SetData finds the name.
        /// </summary>
        private AccessDictionary<string, string> missingData;
        private AccessDictionary<string, string> missingAliases;
        private AccessDictionary<string, string> missingMeta;

        public AccessDictionary<string, TableInfo> DataByName;
        public AccessDictionary<string, TableInfo> AliasByName;
        public AccessDictionary<string, ColumnInfo> MetaByName;

        /// <summary>
        /// A time of 0 counts as loaded at epoch, so each kind of data reads as expired until it is
        /// first set.
        /// </summary>
        private long dataTime = 0L;
        private long aliasTime = 0L;
        private long metaTime = 0L;

        public QueryEntry(IndexDescriptor definition, IConnectionContext session)
            : base(session)
        {
            this.definition = definition;
            if (definition.GetName() == null)
            {
                key = this.session.GetDefaultName().ToUpper();
            }
            else
            {
                key = definition.GetName().ToUpper();
            }
            dataState = 1;
            aliasState = 1;
            metaState = 1;
            DataByName = new AccessDictionary<string, TableInfo>();
            AliasByName = new AccessDictionary<string, TableInfo>();
            MetaByName = new AccessDictionary<string, ColumnInfo>();
            missingData = new AccessDictionary<string, string>();
            missingAliases = new AccessDictionary<string, string>();
            missingMeta = new AccessDictionary<string, string>();
        }

        /// <summary>
        /// Drop the cached data whose time to live has passed.
        /// </summary>
        public void ClearStale(int timeToLive)
        {
            // The three kinds expire on their own clocks. Clearing one resets its state to 1 but
            // leaves its missing-name entries in place.
            if (this.IsExpired(dataTime, timeToLive))
            {
                dataState = 1;
                DataByName.Clear();
            }
            if (this.IsExpired(aliasTime, timeToLive))
            {
                aliasState = 1;
                AliasByName.Clear();
            }
            if (this.IsExpired(metaTime, timeToLive))
            {
                metaState = 1;
                MetaByName.Clear();
            }
        }

        public IndexDescriptor GetDefinition()
        {
            return this.definition;
        }

        public void SetDataState(string name)
        {
            // A null name means the whole set was requested, so the data becomes complete (3).
            // Otherwise it is partial (2).
            dataState = name == null ? 3 : 2;
        }

        /// <summary>
        /// Update the cache with rows from the back end.
        /// </summary>
        /// <param name="name">The name that was asked for, or null.</param>
        /// <param name="items">The rows.</param>
        public void SetData(string name, TableInfo[] items)
        {
            // Every update restarts the data clock, including an update with no items, which only
            // records a missing name.
            dataTime = ByteArrayUtility.CurrentTimeMillis();
            for (int i = 0; i < items.Length; i++)
            {
                string itemKey = items[i].GetName().ToUpper();
                // Names that differ only in case overwrite each other, and the last one wins.
                if (DataByName.ContainsKey(itemKey))
                {
                    DataByName.Remove(itemKey);
                }
                DataByName.Put(itemKey, items[i]);
            }
            // The requested name is remembered as missing only if this batch and earlier ones did
            // not supply it. A later hit clears the mark.
            if (name != null)
            {
                if (!DataByName.ContainsKey(name.ToUpper()))
                {
                    missingData.Put(name.ToUpper(), name);
                }
                else
                {
                    missingData.Remove(name.ToUpper());
                }
            }
        }

        /// <summary>
        /// Get cached rows.
        /// </summary>
        /// <param name="name">The name to look up, or null for all.</param>
        /// <param name="timeToLive">The time to live of the cache.</param>
        /// <returns>The cached rows, or null if the cache cannot answer.</returns>
        public ItemList<TableInfo> GetData(string name, int timeToLive)
        {
            // Expired data always gives null, even for names marked missing, so the caller
            // reloads.
            if (this.IsExpired(dataTime, timeToLive))
            {
                return null;
            }
            if (name == null)
            {
                // A request for everything is answered only once a complete load has happened.
                if (dataState != 3)
                {
                    return null;
                }
                ItemList<TableInfo> all = new ItemList<TableInfo>();
                ObjectEnumerator keys = DataByName.GetKeys();
                while (keys.MoveNext())
                {
                    all.Add(DataByName.Get((string)keys.GetCurrent()));
                }
                return all;
            }
            name = name.ToUpper();
            // A name known to be absent gives an empty list instead of null, which keeps the
            // caller from going back to the source.
            if (missingData.ContainsKey(name))
            {
                return new ItemList<TableInfo>();
            }
            if (DataByName.ContainsKey(name))
            {
                ItemList<TableInfo> found = new ItemList<TableInfo>();
                found.Add(DataByName.Get(name));
                return found;
            }
            // When the set is complete, a name not found is treated as absent.
            if (dataState == 3)
            {
                return new ItemList<TableInfo>();
            }
            return null;
        }

        public void SetAliasState(string name)
        {
            // Same states as the data kind: null makes it complete (3), anything else makes it
            // partial (2).
            aliasState = name == null ? 3 : 2;
        }

        /// <summary>
        /// Update the cache with aliases from the back end.
        /// </summary>
        /// <param name="name">The name that was asked for, or null.</param>
        /// <param name="items">The aliases.</param>
        public void SetAliasData(string name, TableInfo[] items)
        {
            // Same rules as SetData, but for aliases, with their own clock and missing-name set.
            aliasTime = ByteArrayUtility.CurrentTimeMillis();
            for (int i = 0; i < items.Length; i++)
            {
                string itemKey = items[i].GetName().ToUpper();
                if (AliasByName.ContainsKey(itemKey))
                {
                    AliasByName.Remove(itemKey);
                }
                AliasByName.Put(itemKey, items[i]);
            }
            if (name != null)
            {
                if (!AliasByName.ContainsKey(name.ToUpper()))
                {
                    missingAliases.Put(name.ToUpper(), name);
                }
                else
                {
                    missingAliases.Remove(name.ToUpper());
                }
            }
        }

        /// <summary>
        /// Get cached aliases.
        /// </summary>
        /// <param name="name">The name to look up, or null for all.</param>
        /// <param name="timeToLive">The time to live of the cache.</param>
        /// <returns>The cached aliases, or null if the cache cannot answer.</returns>
        public ItemList<TableInfo> GetAliasData(string name, int timeToLive)
        {
            // Same lookup order as GetData: expiry, then everything, then missing, then hit, then
            // complete.
            if (this.IsExpired(aliasTime, timeToLive))
            {
                return null;
            }
            if (name == null)
            {
                if (aliasState != 3)
                {
                    return null;
                }
                ItemList<TableInfo> all = new ItemList<TableInfo>();
                ObjectEnumerator keys = AliasByName.GetKeys();
                while (keys.MoveNext())
                {
                    all.Add(AliasByName.Get((string)keys.GetCurrent()));
                }
                return all;
            }
            name = name.ToUpper();
            if (missingAliases.ContainsKey(name))
            {
                return new ItemList<TableInfo>();
            }
            if (AliasByName.ContainsKey(name))
            {
                ItemList<TableInfo> found = new ItemList<TableInfo>();
                found.Add(AliasByName.Get(name));
                return found;
            }
            if (aliasState == 3)
            {
                return new ItemList<TableInfo>();
            }
            return null;
        }

        public void SetMetaState(string name)
        {
            // Same states as the data kind, for column metadata.
            metaState = name == null ? 3 : 2;
        }

        /// <summary>
        /// Update the cache with column metadata from the back end.
        /// </summary>
        /// <param name="name">The name that was asked for, or null.</param>
        /// <param name="columns">The columns.</param>
        public void SetMetaData(string name, ColumnInfo[] columns)
        {
            // Same rules as SetData, but for columns, with their own clock and missing-name set.
            metaTime = ByteArrayUtility.CurrentTimeMillis();
            for (int i = 0; i < columns.Length; i++)
            {
                string itemKey = columns[i].GetName().ToUpper();
                if (MetaByName.ContainsKey(itemKey))
                {
                    MetaByName.Remove(itemKey);
                }
                MetaByName.Put(itemKey, columns[i]);
            }
            if (name != null)
            {
                if (!MetaByName.ContainsKey(name.ToUpper()))
                {
                    missingMeta.Put(name.ToUpper(), name);
                }
                else
                {
                    missingMeta.Remove(name.ToUpper());
                }
            }
        }

        ///<summary>
        ///Get cached column metadata.
        ///</summary>
        ///<param name="name">The name to look up, or null for all.</param>
        ///<param name="timeToLive">The time to live of the cache.</param>
        ///<returns>The cached columns, or null if the cache cannot answer.</returns>
        public ItemList<ColumnInfo> GetMetaData(string name, int timeToLive)
        {
            // Same lookup order as GetData, for column metadata.
            if (this.IsExpired(metaTime, timeToLive))
            {
                return null;
            }
            if (name == null)
            {
                if (metaState != 3)
                {
                    return null;
                }
                ItemList<ColumnInfo> all = new ItemList<ColumnInfo>();
                ObjectEnumerator keys = MetaByName.GetKeys();
                while (keys.MoveNext())
                {
                    all.Add(MetaByName.Get((string)keys.GetCurrent()));
                }
                return all;
            }
            name = name.ToUpper();
            if (missingMeta.ContainsKey(name))
            {
                return new ItemList<ColumnInfo>();
            }
            if (MetaByName.ContainsKey(name))
            {
                ItemList<ColumnInfo> found = new ItemList<ColumnInfo>();
                found.Add(MetaByName.Get(name));
                return found;
            }
            if (metaState == 3)
            {
                return new ItemList<ColumnInfo>();
            }
            return null;
        }

        /// <summary>
        /// Determine if data loaded at a given time has expired.
        /// </summary>
        /// <param name="startTime">
        /// The time of the last cache load in milliseconds.
        /// </param>
        /// <param name="timeToLive">
        /// The time to live in seconds.
        /// </param>
        /// <returns>True if the cache should be expired.</returns>
        private bool IsExpired(long startTime, int timeToLive)
        {
            // A negative start time never expires. The fields start at 0 and are only ever set to
            // the current time.
            if (startTime < 0L)
            {
                return false;
            }
            long lifeTime = ByteArrayUtility.CurrentTimeMillis() - startTime;
            // The TTL is in seconds. For example, 120 gives expiry after more than 120000 ms since
            // the last load.
            return lifeTime > timeToLive * 1000;
        }
    }
}
