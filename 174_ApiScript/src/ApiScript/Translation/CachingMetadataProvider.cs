/*
 * Wraps an IMetadataSource and keeps in-memory caches for column and key lookups; every other
 * query and every Store call goes straight to the source. GetColumns and GetKeys look in their
 * cache under syncRoot, ask the source on a miss and store what it returns. CacheColumn and
 * CacheKeys let callers put entries into the caches directly, then pass the same call on to the
 * source. Refresh, ClearCache, InvalidateEntry, Disconnect and the cache and option calls reach
 * the source only when it is itself a MetadataProvider (a SchemaProvider for GetSessionOption).
 * Both caches share the one syncRoot lock.
 */
namespace ApiScript.Translation
{
    internal sealed class CachingMetadataProvider : MetadataProvider
    {
        /// <summary>
        /// Receives every call that the caches do not answer; the lifecycle, option and cache calls
        /// check whether it is also a MetadataProvider and do nothing on it otherwise.
        /// </summary>
        private IMetadataSource source;

        /// <summary>
        /// Keyed by CacheKeys.K(catalog, schema, table), with StringHelper.kV("\0", columnNames)
        /// appended when column names are given, so the same table gives different entries for
        /// different column lists.
        /// </summary>
        private ColumnMap<string, CollectionInfo[]> columnCache;

        /// <summary>
        /// Keyed by CacheKeys.K(catalog, schema, table) alone, with no column suffix.
        /// </summary>
        private ColumnMap<string, ColumnDefinition[]> keyCache;

        /// <summary>
        /// The single lock for both caches. Monitor locks are reentrant, so AddColumnsToCache and
        /// AddKeysToCache can take it again while GetColumns or GetKeys already hold it. GetOption
        /// and GetSessionOption also return this object when the source cannot answer.
        /// </summary>
        private object syncRoot = new object();

        /// <summary>
        /// Both caches start empty; the properties go to the base class only.
        /// </summary>
        public CachingMetadataProvider(IMetadataSource source, ConnectionProperties properties) : base(properties)
        {
            this.source = source;
            this.columnCache = new ColumnMap<string, CollectionInfo[]>();
            this.keyCache = new ColumnMap<string, ColumnDefinition[]>();
        }

        public override void Refresh()
        {
            // When the source is a plain IMetadataSource, Refresh does nothing.
            if (this.source is MetadataProvider)
            {
                ((MetadataProvider)this.source).Refresh();
            }
        }

        /// <summary>
        /// Clears both the column cache and the key cache.
        /// </summary>
        public override void ClearCache()
        {
            bool flag = false;
            object obj = null;
            try
            {
                // The ref flag becomes true only once the lock is actually taken, so the finally
                // block releases it only when it was acquired. Every locked method in this class
                // follows this pattern.
                System.Threading.Monitor.Enter(obj = this.syncRoot, ref flag);
                this.columnCache.Clear();
                this.keyCache.Clear();
                // The source's own cache is cleared while this lock is still held, so no
                // GetColumns or GetKeys call here can refill the local caches in between.
                if (this.source is MetadataProvider)
                {
                    ((MetadataProvider)this.source).ClearCache();
                }
            }
            finally
            {
                if (flag)
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }
        }

        /// <summary>
        /// Only forwarded; this method removes nothing from columnCache or keyCache, so ClearCache
        /// is what drops local entries.
        /// </summary>
        public override void InvalidateEntry(string catalog, string schema, string table, string type, string name)
        {
            if (this.source is MetadataProvider)
            {
                ((MetadataProvider)this.source).InvalidateEntry(catalog, schema, table, type, name);
            }
        }

        public override void Disconnect()
        {
            if (this.source is MetadataProvider)
            {
                ((MetadataProvider)this.source).Disconnect();
            }
        }

        /// <summary>
        /// Catalogs are not cached; each call reaches the source.
        /// </summary>
        public override CatalogInfo[] GetCatalogs()
        {
            CatalogInfo[] result = this.source.GetCatalogs();
            return result;
        }

        public override DatabaseInfo[] GetRoutines(string catalog)
        {
            DatabaseInfo[] result = this.source.GetRoutines(catalog);
            return result;
        }

        /// <summary>
        /// The lookup, the source fetch and the store all run inside one lock. A second caller
        /// asking for the same key waits and then finds the stored entry. Every other column or key
        /// lookup also waits while a source fetch is running.
        /// </summary>
        public override CollectionInfo[] GetColumns(string catalog, string schema, string table, string[] columnNames)
        {
            CollectionInfo[] array = null;
            bool flag = false;
            CollectionInfo[] result;
            object obj = null;
            try
            {
                System.Threading.Monitor.Enter(obj = this.syncRoot, ref flag);
                array = this.FindCachedColumns(catalog, schema, table, columnNames);
                // Only null counts as a miss here, so a cached empty array is returned as a hit.
                // AddColumnsToCache skips null results, so a null from the source is fetched again
                // on the next call.
                if (array == null)
                {
                    array = this.source.GetColumns(catalog, schema, table, columnNames);
                    this.AddColumnsToCache(catalog, schema, table, columnNames, array);
                }
            }
            finally
            {
                if (flag)
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }
            result = array;
            return result;
        }

        /// <summary>
        /// Indexes, privileges, procedures, super types, super tables and version columns are not
        /// cached and reach the source on each call.
        /// </summary>
        public override ColumnInfo[] GetIndexes(string catalog, string schema, string table)
        {
            ColumnInfo[] result = this.source.GetIndexes(catalog, schema, table);
            return result;
        }

        public override ColumnInfo[] GetTablePrivileges(string catalog, string schema, string table)
        {
            ColumnInfo[] result = this.source.GetTablePrivileges(catalog, schema, table);
            return result;
        }

        public override ColumnDefinition[] GetKeys(string catalog, string schema, string table)
        {
            ColumnDefinition[] array = null;
            bool flag = false;
            ColumnDefinition[] result;
            object obj = null;
            try
            {
                System.Threading.Monitor.Enter(obj = this.syncRoot, ref flag);
                array = this.FindCachedKeys(catalog, schema, table);
                // Unlike columns, an empty cached key array counts as a miss, so a table with no
                // keys goes to the source on every call.
                if (array == null || array.Length == 0)
                {
                    array = this.source.GetKeys(catalog, schema, table);
                    this.AddKeysToCache(catalog, schema, table, array);
                }
            }
            finally
            {
                if (flag)
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }
            result = array;
            return result;
        }

        public override IndexInfo[] GetProcedures(string catalog, string schema, string table)
        {
            IndexInfo[] result = this.source.GetProcedures(catalog, schema, table);
            return result;
        }

        public override IndexInfo[] GetProcedureColumns(string catalog, string schema, string table)
        {
            IndexInfo[] result = this.source.GetProcedureColumns(catalog, schema, table);
            return result;
        }

        public override ForeignKeyInfo[] GetSuperTypes(string catalog, string schema, string table)
        {
            ForeignKeyInfo[] result = this.source.GetSuperTypes(catalog, schema, table);
            return result;
        }

        public override ForeignKeyInfo2[] GetSuperTables(string catalog, string schema, string table)
        {
            ForeignKeyInfo2[] result = this.source.GetSuperTables(catalog, schema, table);
            return result;
        }

        public override ColumnMetadata[] GetVersionColumns(string catalog, string schema, string table, int scope)
        {
            ColumnMetadata[] result = this.source.GetVersionColumns(catalog, schema, table, scope);
            return result;
        }

        /// <summary>
        /// The Store methods write through to the source and do not touch columnCache or keyCache.
        /// </summary>
        public override void StoreCatalogs(CatalogInfo[] catalogs)
        {
            this.source.StoreCatalogs(catalogs);
        }

        public override void StoreRoutines(string catalog, DatabaseInfo[] routines)
        {
            this.source.StoreRoutines(catalog, routines);
        }

        public override void StoreColumns(string catalog, string schema, string table, string[] columnNames, CollectionInfo[] columns)
        {
            this.source.StoreColumns(catalog, schema, table, columnNames, columns);
        }

        public override void StoreIndexes(string catalog, string schema, string table, ColumnInfo[] indexes)
        {
            this.source.StoreIndexes(catalog, schema, table, indexes);
        }

        public override void StoreTablePrivileges(string catalog, string schema, string table, ColumnInfo[] privileges)
        {
            this.source.StoreTablePrivileges(catalog, schema, table, privileges);
        }

        public override void StoreKeys(string catalog, string schema, string table, ColumnDefinition[] keys)
        {
            this.source.StoreKeys(catalog, schema, table, keys);
        }

        public override void StoreProcedures(string catalog, string schema, string table, IndexInfo[] procedures)
        {
            this.source.StoreProcedures(catalog, schema, table, procedures);
        }

        public override void StoreProcedureColumns(string catalog, string schema, string table, IndexInfo[] columns)
        {
            this.source.StoreProcedureColumns(catalog, schema, table, columns);
        }

        public override void StoreSuperTypes(string catalog, string schema, string table, ForeignKeyInfo[] superTypes)
        {
            this.source.StoreSuperTypes(catalog, schema, table, superTypes);
        }

        public override void StoreSuperTables(string catalog, string schema, string table, ForeignKeyInfo2[] superTables)
        {
            this.source.StoreSuperTables(catalog, schema, table, superTables);
        }

        public override void StoreVersionColumns(string catalog, string schema, string table, int scope, ColumnMetadata[] columns)
        {
            this.source.StoreVersionColumns(catalog, schema, table, scope, columns);
        }

        public override void CacheColumn(CollectionInfo column)
        {
            // The key is CacheKeys.K over three values of the column. When StringHelper.JJ returns
            // false for column.L(), that value is appended straight after it with no "\0"
            // separator, unlike the keys built in AddColumnsToCache.
            string text = global::CacheKeys.K(column.P(), column.K(), column.j());
            bool flag;
            if (!StringHelper.JJ(column.L()))
            {
                text += column.L();
            }
            flag = false;
            object obj = null;
            try
            {
                System.Threading.Monitor.Enter(obj = this.syncRoot, ref flag);
                // The single column is stored under that key as a one-element array.
                this.columnCache.j(text, new CollectionInfo[]
                {
                    column
                });
            }
            finally
            {
                if (flag)
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }
            // The source is called after this lock has been released.
            if (this.source is MetadataProvider)
            {
                ((MetadataProvider)this.source).CacheColumn(column);
            }
        }

        public override void CacheKeys(QueryShape shape, ColumnDefinition[] keys)
        {
            // The key comes from three values of the shape, with no column suffix, in the same
            // form as AddKeysToCache's key.
            string text = global::CacheKeys.K(shape.K(), shape.n(), shape.E());
            bool flag;
            flag = false;
            object obj = null;
            try
            {
                System.Threading.Monitor.Enter(obj = this.syncRoot, ref flag);
                this.keyCache.j(text, keys);
            }
            finally
            {
                if (flag)
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }
            if (this.source is MetadataProvider)
            {
                ((MetadataProvider)this.source).CacheKeys(shape, keys);
            }
        }

        /// <summary>
        /// Without a MetadataProvider source, the caller gets the syncRoot object back rather than
        /// an option value.
        /// </summary>
        public override object GetOption(string catalog, string schema, string table, string name)
        {
            object result;
            if (this.source is MetadataProvider)
            {
                result = ((MetadataProvider)this.source).GetOption(catalog, schema, table, name);
            }
            else
            {
                result = this.syncRoot;
            }
            return result;
        }

        public override object GetSessionOption(string catalog, string schema, string table, string name)
        {
            object result;
            // Checks SchemaProvider, not MetadataProvider, before forwarding; otherwise it also
            // returns syncRoot.
            if (this.source is SchemaProvider)
            {
                result = ((SchemaProvider)this.source).GetSessionOption(catalog, schema, table, name);
            }
            else
            {
                result = this.syncRoot;
            }
            return result;
        }

        /// <summary>
        /// Returns the source's row count when the source is a provider; otherwise 0.
        /// </summary>
        public override long GetRowCount()
        {
            long result;
            if (this.source is MetadataProvider)
            {
                result = ((MetadataProvider)this.source).GetRowCount();
            }
            else
            {
                result = 0L;
            }
            return result;
        }

        /// <summary>
        /// Takes the lock even though GetColumns already holds it. Its key must be built exactly as
        /// in FindCachedColumns, or a stored entry is never found.
        /// </summary>
        private void AddColumnsToCache(string catalog, string schema, string table, string[] columnNames, CollectionInfo[] columns)
        {
            bool flag = false;
            object obj = null;
            try
            {
                System.Threading.Monitor.Enter(obj = this.syncRoot, ref flag);
                // A null result is not stored, so the next GetColumns for that key asks the source
                // again.
                if (columns != null)
                {
                    string text = global::CacheKeys.K(catalog, schema, table);
                    // A null or empty column-name array gives the bare table key, so the two cases
                    // share one entry.
                    if (columnNames != null && columnNames.Length > 0)
                    {
                        text += StringHelper.kV("\0", columnNames);
                    }
                    this.columnCache.j(text, columns);
                }
            }
            finally
            {
                if (flag)
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }
        }

        /// <summary>
        /// Null keys are skipped; an empty array is stored, but GetKeys treats it as a miss anyway.
        /// </summary>
        private void AddKeysToCache(string catalog, string schema, string table, ColumnDefinition[] keys)
        {
            bool flag = false;
            object obj = null;
            try
            {
                System.Threading.Monitor.Enter(obj = this.syncRoot, ref flag);
                if (keys != null)
                {
                    string text = global::CacheKeys.K(catalog, schema, table);
                    this.keyCache.j(text, keys);
                }
            }
            finally
            {
                if (flag)
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }
        }

        /// <summary>
        /// Called with syncRoot held by GetColumns; ContainsKey and U run under that same lock.
        /// Returns null when the key is absent.
        /// </summary>
        private CollectionInfo[] FindCachedColumns(string catalog, string schema, string table, string[] columnNames)
        {
            string text = global::CacheKeys.K(catalog, schema, table);
            if (columnNames != null && columnNames.Length > 0)
            {
                text += StringHelper.kV("\0", columnNames);
            }
            CollectionInfo[] result;
            if (this.columnCache.ContainsKey(text))
            {
                result = this.columnCache.U(text);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Same lookup as FindCachedColumns, but over keyCache and without a column-name suffix.
        /// </summary>
        private ColumnDefinition[] FindCachedKeys(string catalog, string schema, string table)
        {
            string key = global::CacheKeys.K(catalog, schema, table);
            ColumnDefinition[] result;
            if (this.keyCache.ContainsKey(key))
            {
                result = this.keyCache.U(key);
            }
            else
            {
                result = null;
            }
            return result;
        }
    }
}
