/*
 * Top of a nested metadata cache: keeps one CacheTable per normalized catalog name and routes
 * stores, lookups and invalidations down to it, and from there to CacheView and CacheEntry
 * objects. StoreValue fills the tree and starts the age timer. Query reads it and returns null
 * whenever a level's CacheState cannot confirm that the answer is whole. Notify drops entries by
 * swapping in pruned copies of stores. IsStale and ResetTimer measure age from the first store
 * after a reset, and one CacheSettings object is shared by every level.
 */
using System;
using System.Collections;

namespace App.Counters
{
  internal sealed class CacheManager
    {
        /// <summary>
        /// Milliseconds of the first StoreValue since creation or ResetTimer; -1 means nothing has
        /// been loaded yet.
        /// </summary>
        private long loadedAt;
        private CacheSettings settings;
        private KeyedStore tables;
        /// <summary>
        /// Complete here is what lets Query answer for all catalogs or confirm a missing one; this
        /// class itself only sets Empty or Partial.
        /// </summary>
        public CacheState Status;
        public CacheManager(CacheSettings cacheSettings)
        {
            this.Status = CacheState.Empty;
            this.settings = cacheSettings;
            this.loadedAt = -1;
            this.tables = new KeyedStore();
        }
        public void Notify(ChangeKind catalogType, string catalogName, string schemaName, string tableName)
        {
            // Non-catalog changes go to the named CacheTable, or to every one when catalogName is
            // null; an unknown name is ignored.
            if (catalogType != ChangeKind.Catalog)
            {
                if (catalogName == null)
                {
                    using (ItemEnumerator<CacheTable> tableEnumerator = this.GetAllTables().GetIterator())
                    {
                        while (tableEnumerator.MoveNext())
                        {
                            tableEnumerator.Current.Apply(catalogType, schemaName, tableName);
                        }
                    }
                }
                else
                {
                    CacheTable v = this.FindTable(catalogName);
                    if (v != null)
                    {
                        v.Apply(catalogType, schemaName, tableName);
                    }
                }
            }
            else
            {
                if (catalogName == null)
                {
                    // A full catalog reset also empties the per-kind states, because the settings
                    // object is shared by every level.
                    this.settings.ResetStates();
                    this.tables = new KeyedStore();
                    this.Status = CacheState.Empty;
                }
                else
                {
                    string upper = NameUtil.Normalize(catalogName);
                    if (this.tables.ContainsKey(upper))
                    {
                        // Pruning a copy and swapping the reference leaves the old store object
                        // unchanged; Status becomes Partial because a catalog is now missing.
                        KeyedStore toKeep = this.tables.Clone();
                        toKeep.RemoveKey(upper);
                        this.tables = toKeep;
                        this.Status = CacheState.Partial;
                    }
                }
            }
        }
        public void ResetTimer()
        {
            this.loadedAt = -1;
        }
        public CacheTable FindTable(string catalogName)
        {
            // Returns null for an unknown name, which callers treat as a cache miss.
            CacheTable catalog = null;
            string upper = NameUtil.Normalize(catalogName);
            if (this.tables.ContainsKey(upper))
            {
                catalog = (CacheTable)this.tables.GetValue(upper);
            }
            return catalog;
        }

        public ItemList<CacheTable> GetAllTables()
        {
            ItemList<CacheTable> allTables = new ItemList<CacheTable>();
            // Values are copied under the store lock, so callers iterate a snapshot without
            // holding the lock.
            lock (this.tables)
            {
                IDictionaryEnumerator enumerator = this.tables.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    allTables.Add((CacheTable)enumerator.Value);
                }
            }
            return allTables;
        }

        public void StoreValue(ChangeKind catalogType, string catalogName, string schemaName, string tableName, object metaData)
        {
            string upperCatalogName = NameUtil.Normalize(catalogName);
            // Only the first store after a reset records the time, so age counts from the start of
            // loading.
            if (this.loadedAt < 0)
            {
                this.loadedAt = Clock.GetMilliseconds();
            }
            if (catalogType == ChangeKind.Catalog)
            {
                // For Catalog kind, metaData itself must be a CacheTable. An existing one is
                // replaced and moves to the end of the store's order.
                if (this.tables.ContainsKey(upperCatalogName))
                {
                    this.tables.RemoveKey(upperCatalogName);
                }
                this.tables.AddEntry(upperCatalogName, (CacheTable)metaData);
            }
            else
            {
                if (this.tables.ContainsKey(upperCatalogName))
                {
                    CacheTable catalog = (CacheTable)this.tables.GetValue(upperCatalogName);
                    catalog.Store(catalogType, schemaName, tableName, metaData);
                }
                else
                {
                    // An unknown catalog gets a new CacheTable carrying only the catalog name, so
                    // the item can be stored beneath it.
                    CacheTable catalog = new CacheTable(new TableInfo(catalogName, null), this.settings);
                    catalog.Store(catalogType, schemaName, tableName, metaData);
                    this.tables.AddEntry(upperCatalogName, catalog);
                }
            }
        }

        public ItemList<object> Query(ChangeKind catalogType, string catalogName, string schemaName, string tableName, string[] columnNames)
        {
            ItemList<object> metaDataObjs;
            ItemList<CacheTable> catalogs = new ItemList<CacheTable>();
            if (catalogName == null)
            {
                catalogs.AddRange(this.GetAllTables());
            }
            else
            {
                CacheTable catalog = this.FindTable(catalogName);
                if (catalog != null)
                {
                    catalogs.Add(catalog);
                }
            }
            // Catalog kind returns TableInfo values. Without a name it needs Status Complete. With
            // a name that misses, it returns an empty list only when Status is Complete, and null
            // otherwise.
            if (ChangeKind.Catalog == catalogType)
            {
                if ((catalogName != null) || (this.Status == CacheState.Complete))
                {
                    if ((catalogs.GetCount() != 0) || (this.Status == CacheState.Complete))
                    {
                        metaDataObjs = new ItemList<object>();
                        using (ItemEnumerator<CacheTable> catalogEnumerator = catalogs.GetIterator())
                        {
                            while (catalogEnumerator.MoveNext())
                            {
                                metaDataObjs.Add(catalogEnumerator.Current.GetTableInfo());
                            }
                        }
                    }
                    else
                    {
                        metaDataObjs = null;
                    }
                }
                else
                {
                    metaDataObjs = null;
                }
            }
            else
            {
                // When the settings' SchemaState is Complete and the kind is Table, both guards
                // are skipped, so an empty catalog selection yields an empty list rather than
                // null.
                if ((this.settings.SchemaState != CacheState.Complete) || (catalogType != ChangeKind.Table))
                {
                    if ((catalogName == null) && (this.Status != CacheState.Complete))
                    {
                        return null;
                    }
                    // Example: a named catalog that is not cached gives null here, whatever Status
                    // is.
                    if (catalogs.GetCount() == 0)
                    {
                        return null;
                    }
                }
                metaDataObjs = new ItemList<object>();
                using (ItemEnumerator<CacheTable> catalogEnumerator = catalogs.GetIterator())
                {
                    while (catalogEnumerator.MoveNext())
                    {
                        ItemList<object> getResults = catalogEnumerator.Current.Fetch(catalogType, schemaName, tableName, columnNames);
                        if (getResults == null)
                        {
                            // One null from any catalog makes the whole answer null, so a partial
                            // union is never returned as if complete.
                            return null;
                        }
                        metaDataObjs.AddRange(getResults);
                    }
                }
            }
            return metaDataObjs;
        }

        public bool IsStale(int cacheAgeInSeconds)
        {
            bool isExpired;
            // Example: loadedAt 1000, now 4500, cacheAgeInSeconds 3: age 3500 exceeds 3000, so the
            // cache is stale. With no load yet, or a negative limit, the cache is never stale.
            if ((this.loadedAt >= 0) && (cacheAgeInSeconds >= 0))
            {
                long age = Clock.GetMilliseconds() - this.loadedAt;
                isExpired = (age > (cacheAgeInSeconds * 1000L));
            }
            else
            {
                isExpired = false;
            }
            return isExpired;
        }
    }
}
