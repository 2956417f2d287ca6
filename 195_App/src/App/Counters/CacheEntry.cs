/*
 * Holds metadata records for one table type, keyed by normalized column name, with a CacheState
 * that tells readers whether the set is Complete. AddRecord inserts or replaces a record.
 * GetRecords answers a lookup, or returns null when the state cannot confirm a listing or a miss.
 * SetKey drops one key or every record. CacheView creates one per configured type and sets State
 * directly.
 */
using System;
using System.Collections;

namespace App.Counters
{
    internal sealed class CacheEntry
    {
        /// <summary>
        /// Set from outside this class as well as by SetKey; only Complete lets GetRecords return a
        /// full listing or an empty list instead of null.
        /// </summary>
        public CacheState State;
        private string name;
        private CacheSettings settings;
        private KeyedStore records;
        public CacheEntry(string fType, CacheSettings cacheSettings)
        {
            this.name = fType;
            this.records = new KeyedStore();
            this.settings = cacheSettings;
            this.State = CacheState.Empty;
        }
        public void AddRecord(string columnName, object metaData)
        {
            string upperColumnName = NameUtil.Normalize(columnName);
            KeyedStore store = this.records;
            lock (store)
            {
                // Replacing by remove then add moves the key to the end of the store's insertion
                // order.
                if (store.ContainsKey(upperColumnName))
                {
                    store.RemoveKey(upperColumnName);
                    store.AddEntry(upperColumnName, metaData);
                }
                else
                {
                    store.AddEntry(upperColumnName, metaData);
                }
            }
        }

        public ItemList<object> GetRecords(string columnName)
        {
            ItemList<object> metaDataObjs = new ItemList<object>();
            // A null name means all records, copied under the store lock so the returned list is a
            // snapshot.
            if (columnName == null)
            {
                lock (this.records)
                {
                    IDictionaryEnumerator enumerator = this.records.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        metaDataObjs.Add(enumerator.Value);
                    }
                }
            }
            else
            {
                string upperColumnName = NameUtil.Normalize(columnName);
                if (this.records.ContainsKey(upperColumnName))
                {
                    metaDataObjs.Add(this.records.GetValue(upperColumnName));
                }
            }
            // Example: with State Partial, a null name gives null even when records exist, because
            // the set may be incomplete. A named miss under Partial also gives null, while under
            // Complete it gives an empty list.
            if ((columnName == null) && (this.State != CacheState.Complete))
            {
                return null;
            }
            else
            {
                if ((metaDataObjs.GetCount() == 0) && (this.State != CacheState.Complete))
                {
                    return null;
                }
            }
            return metaDataObjs;
        }

        public void SetKey(string tableName)
        {
            // Null clears all records and marks Empty. A name is removed from a copy that replaces
            // the store, leaving the old store object unchanged, and marks Partial even if the key
            // was absent.
            if (tableName == null)
            {
                this.records = new KeyedStore();
                this.State = CacheState.Empty;
            }
            else
            {
                string upperTableName = NameUtil.Normalize(tableName);
                KeyedStore toKeep = this.records.Clone();
                toKeep.RemoveKey(upperTableName);
                this.records = toKeep;
                this.State = CacheState.Partial;
            }
        }
    }
}
