/*
 * Caches metadata for one schema-level source in three groups: items per table type in CacheEntry
 * objects, a rows store and a viewItems store, each with its own CacheState. AddItem routes an
 * item by ChangeKind (Table, Procedure or Function), and GetItems reads it back through FindItems
 * or the entries. SetState marks a group as loaded, and ApplyFilter drops one key or a whole
 * group. A lookup returns null rather than an empty list when the group is not Complete and the
 * answer is a full listing or a miss.
 */
using System;
using System.Collections;

namespace App.Counters
{
  internal sealed class CacheView
    {
        /// <summary>
        /// State of the rows store, which holds Procedure kind items.
        /// </summary>
        private CacheState rowState;
        /// <summary>
        /// State of the viewItems store, which holds Function kind items.
        /// </summary>
        private CacheState viewState;
        private RecordSource source;
        private CacheSettings settings;
        private KeyedStore rows;
        private KeyedStore viewItems;
        /// <summary>
        /// One CacheEntry per configured table or view type, keyed by the upper-cased name and
        /// filled at construction; AddItem throws for any type not present here.
        /// </summary>
        private KeyedStore entries;
        internal CacheView(RecordSource relInfo, CacheSettings cacheSettings)
        {
            this.source = relInfo;
            this.settings = cacheSettings;
            this.rowState = CacheState.Empty;
            this.viewState = CacheState.Empty;
            this.rows = new KeyedStore();
            this.viewItems = new KeyedStore();
            this.entries = new KeyedStore();
            SchemaInfo impOps = this.settings.Schema;
            // Type names must be distinct across both lists once upper-cased, because
            // OrderedDictionary.Add throws on a duplicate key.
            String[] fTypes = impOps.GetTableTypes();
            for (int i = 0; i < fTypes.Length; i++)
            {
                // Each CacheEntry keeps the original spelling as its name; only the key is
                // upper-cased.
                this.entries.AddEntry(fTypes[i].ToUpper(), new CacheEntry(fTypes[i], this.settings));
            }
            fTypes = impOps.GetViewTypes();
            for (int i = 0; i < fTypes.Length; i++)
            {
                this.entries.AddEntry(fTypes[i].ToUpper(), new CacheEntry(fTypes[i], this.settings));
            }
        }

        /// <summary>
        /// Shared by the rows and viewItems lookups: a null name lists every value under the store
        /// lock, and a name returns its match. Example: with state Partial and name "X" absent, the
        /// result is null, meaning the data must be loaded. With state Complete the same lookup
        /// gives an empty list.
        /// </summary>
        private static ItemList<object> FindItems(CacheState state, string columnName, KeyedStore list)
        {
            ItemList<object> metaDataObjs = new ItemList<object>();
            if (columnName == null)
            {
                lock (list)
                {
                    System.Collections.IDictionaryEnumerator enumerator = list.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        metaDataObjs.Add(enumerator.Value);
                    }
                }
            }
            else
            {
                string columnNameStr = NameUtil.Normalize(columnName);
                if (list.ContainsKey(columnNameStr))
                {
                    metaDataObjs.Add(list.GetValue(columnNameStr));
                }
            }
            if ((columnName == null) && (state != CacheState.Complete))
            {
                return null;
            }
            else
            {
                if ((metaDataObjs.GetCount() == 0) && (state != CacheState.Complete))
                {
                    return null;
                }
            }
            return metaDataObjs;
        }

        public RecordSource GetSource()
        {
            RecordSource r = this.source;
            return r;
        }

        public void ApplyFilter(ChangeKind catalogType, string tableType)
        {
            if (catalogType == ChangeKind.Table)
            {
                // Table and View kinds act only on the entry stored under the fixed key TABLE or
                // VIEW; if that type was not configured, nothing happens.
                if (this.entries.ContainsKey("TABLE"))
                {
                    CacheEntry fTables = (CacheEntry)this.entries.GetValue("TABLE");
                    fTables.SetKey(tableType);
                }
            }
            else if (catalogType == ChangeKind.View)
            {
                if (this.entries.ContainsKey("VIEW"))
                {
                    CacheEntry fTables = (CacheEntry)this.entries.GetValue("VIEW");
                    fTables.SetKey(tableType);
                }
            }
            else if (catalogType == ChangeKind.Procedure)
            {
                // A name is removed from a copy that replaces the store, leaving the old store
                // object unchanged, and the group is marked Partial; null clears the group and
                // marks it Empty.
                if (tableType != null)
                {
                    string key = NameUtil.Normalize(tableType);
                    KeyedStore toModify = this.rows.Clone();
                    toModify.RemoveKey(key);
                    this.rows = toModify;
                    this.rowState = CacheState.Partial;
                }
                else
                {
                    this.rows = new KeyedStore();
                    this.rowState = CacheState.Empty;
                }
            }
            else if (catalogType == ChangeKind.Function)
            {
                if (tableType != null)
                {
                    string key = NameUtil.Normalize(tableType);
                    KeyedStore toModify = this.viewItems.Clone();
                    toModify.RemoveKey(key);
                    this.viewItems = toModify;
                    this.viewState = CacheState.Partial;
                }
                else
                {
                    this.viewItems = new KeyedStore();
                    this.viewState = CacheState.Empty;
                }
            }
        }

        public void SetState(ChangeKind catalogType, CacheState state, string[] typeNames)
        {
            // Table kind applies to each entry chosen by typeNames. A state already Complete is
            // never overwritten by this method; ApplyFilter is what lowers it.
            if (catalogType == ChangeKind.Table)
            {
                CacheEntry type;
                ItemList<CacheEntry> methods = this.GetEntries(typeNames);
                using (ItemEnumerator<CacheEntry> _enum = methods.GetIterator())
                {
                    while (_enum.MoveNext())
                    {
                        type = _enum.Current;
                        if (type.State != CacheState.Complete)
                        {
                            type.State = state;
                        }
                    }
                }
            }
            else if (catalogType == ChangeKind.Procedure)
            {
                if (this.rowState != CacheState.Complete)
                {
                    this.rowState = state;
                }
            }
            else if (catalogType == ChangeKind.Function)
            {
                if (this.viewState != CacheState.Complete)
                {
                    this.viewState = state;
                }
            }
        }
        public void AddItem(ChangeKind catalogType, string columnName, object metaData)
        {
            if (catalogType == ChangeKind.Table)
            {
                CacheEntry type = null;
                // The entry is chosen by the item's own table type, upper-cased, and defaults to
                // TABLE when the item has none; metaData must be an EntityDefinition. Example:
                // type "view" selects the VIEW entry if it is configured, and an unconfigured type
                // throws ArgumentException.
                String fType = ((EntityDefinition)metaData).GetTableType();
                if (fType == null)
                {
                    fType = "TABLE";
                }
                else
                {
                    fType = fType.ToUpper();
                }
                if (this.entries.ContainsKey(fType))
                {
                    type = (CacheEntry)this.entries.GetValue(fType);
                }
                else
                {
                    throw new ArgumentException("The table type '" + fType + "' is not supported!");
                }
                type.AddRecord(columnName, metaData);
            }
            else if (catalogType == ChangeKind.Procedure)
            {
                string columnNameStr = NameUtil.Normalize(columnName);
                // Procedure items replace any earlier item with the same normalized name under the
                // store lock; replacing moves the key to the end of the store's order.
                KeyedStore locked = this.rows;
                lock (locked)
                {
                    if (locked.ContainsKey(columnNameStr))
                    {
                        locked.RemoveKey(columnNameStr);
                        locked.AddEntry(columnNameStr, metaData);
                    }
                    else
                    {
                        locked.AddEntry(columnNameStr, metaData);
                    }
                }
            }
            else if (catalogType == ChangeKind.Function)
            {
                string columnNameStr = NameUtil.Normalize(columnName);
                // Function items follow the same replace logic without taking the store lock.
                if (this.viewItems.ContainsKey(columnNameStr))
                {
                    this.viewItems.RemoveKey(columnNameStr);
                    this.viewItems.AddEntry(columnNameStr, metaData);
                }
                else
                {
                    this.viewItems.AddEntry(columnNameStr, metaData);
                }
            }
        }

        public ItemList<object> GetItems(ChangeKind catalogType, string columnName, string[] typeNames)
        {
            ItemList<object> metaDataObjs;
            if (catalogType == ChangeKind.Procedure)
            {
                metaDataObjs = this.GetRowItems(columnName);
            }
            else if (catalogType == ChangeKind.Function)
            {
                metaDataObjs = this.GetViewItems(columnName);
            }
            else if (catalogType == ChangeKind.Table)
            {
                metaDataObjs = this.GetTypedItems(columnName, typeNames);
            }
            else
            {
                // Other kinds are not held here, and null tells callers the answer is unknown.
                metaDataObjs = null;
            }
            return metaDataObjs;
        }

        private ItemList<CacheEntry> GetEntries(string[] types)
        {
            ItemList<CacheEntry> typeNames = new ItemList<CacheEntry>();
            // Null, or a null first element, selects every entry; otherwise names are upper-cased
            // and unknown ones are skipped.
            if ((types == null) || (types[0] == null))
            {
                lock (this.entries)
                {
                    IDictionaryEnumerator entryEnumerator = this.entries.GetEnumerator();
                    while (entryEnumerator.MoveNext())
                    {
                        typeNames.Add((CacheEntry)entryEnumerator.Value);
                    }
                }
            }
            else
            {
                for (int i = 0; i < types.Length; i++)
                {
                    String typeName = types[i].ToUpper();
                    if (this.entries.ContainsKey(typeName))
                    {
                        typeNames.Add((CacheEntry)this.entries.GetValue(typeName));
                    }
                }
            }
            return typeNames;
        }
        private ItemList<object> GetRowItems(string tableName)
        {
            ItemList<object> allMetaDataObjs = FindItems(this.rowState, tableName, this.rows);
            return allMetaDataObjs;
        }
        private ItemList<object> GetViewItems(string columnName)
        {
            ItemList<object> allMetaDataObjs = FindItems(this.viewState, columnName, this.viewItems);
            return allMetaDataObjs;
        }
        private ItemList<object> GetTypedItems(string columnName, string[] typeNames)
        {
            ItemList<object> allMetaDataObjs = new ItemList<object>();
            ItemList<string> typeNameAry = new ItemList<string>();
            // Example: null types lists every configured entry, and {"table"} reads only the TABLE
            // entry. An empty array selects nothing and yields an empty list.
            if (typeNames == null || (typeNames.Length > 0 && typeNames[0] == null))
            {
                lock (this.entries)
                {
                    IDictionaryEnumerator e = this.entries.GetEnumerator();
                    while (e.MoveNext())
                    {
                        typeNameAry.Add((String)e.Key);
                    }
                }
            }
            else
            {
                for (int i = 0; i < typeNames.Length; i++)
                {
                    typeNameAry.Add(typeNames[i].ToUpper());
                }
            }
            for (int i = 0; i < typeNameAry.GetCount(); i++)
            {
                String currentTypeName = typeNameAry.ItemAt(i);
                if (this.entries.ContainsKey(currentTypeName))
                {
                    CacheEntry type = (CacheEntry)this.entries.GetValue(currentTypeName);
                    // A null from any entry means that type cannot confirm its records, so the
                    // combined result is null.
                    ItemList<object> metaDataObjs = type.GetRecords(columnName);
                    if (metaDataObjs == null)
                    {
                        return null;
                    }
                    allMetaDataObjs.AddRange(metaDataObjs);
                }
            }
            return allMetaDataObjs;
        }
    }
}
