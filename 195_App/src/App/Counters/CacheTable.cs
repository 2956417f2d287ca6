/*
 * Represents one catalog in the metadata cache: it wraps the catalog's TableInfo and keeps one
 * CacheView per normalized key, with its own CacheState for that set of views. CacheManager calls
 * Store, Fetch and Apply on it. Store creates views on demand. Fetch gathers results from the
 * selected views and returns null when completeness cannot be shown. Apply either prunes views or
 * passes the change down to them. SetTableState, SetRowState and SetViewState set the state of
 * loaded groups through UpdateState.
 */
using System;
using System.Collections;

namespace App.Counters
{
  internal sealed class CacheTable
    {
        /// <summary>
        /// Complete means every view of this catalog is cached, which lets Fetch answer for all
        /// views or confirm that a named one is absent.
        /// </summary>
        public CacheState State;
        private CacheSettings settings;
        private TableInfo tableInfo;
        private KeyedStore views;
        public CacheTable(TableInfo metaDataInfo, CacheSettings cacheSettings)
        {
            this.tableInfo = metaDataInfo;
            this.settings = cacheSettings;
            this.State = CacheState.Empty;
            this.views = new KeyedStore();
        }
        public TableInfo GetTableInfo()
        {
            TableInfo r = this.tableInfo;
            return r;
        }
        public void Apply(ChangeKind catalogType, string schemaName, string tableName)
        {
            // Schema kind acts on the views themselves. Null clears them and marks Empty, a known
            // name is removed from a copy and marks Partial, and an unknown name changes nothing.
            if (catalogType == ChangeKind.Schema)
            {
                if (schemaName == null)
                {
                    this.views = new KeyedStore();
                    this.State = CacheState.Empty;
                }
                else
                {
                    string upper = NameUtil.Normalize(schemaName);
                    if (this.views.ContainsKey(upper))
                    {
                        KeyedStore toKeep = this.views.Clone();
                        toKeep.RemoveKey(upper);
                        this.views = toKeep;
                        this.State = CacheState.Partial;
                    }
                }
            }
            else
            {
                // Other kinds pass to the named view, or to every view when schemaName is null,
                // through ApplyFilter.
                if (schemaName == null)
                {
                    using (ItemEnumerator<CacheView> schemaEnumerator = this.GetViews().GetIterator())
                    {
                        while (schemaEnumerator.MoveNext())
                        {
                            schemaEnumerator.Current.ApplyFilter(catalogType, tableName);
                        }
                    }
                }
                else
                {
                    CacheView schema = this.FindColumn(schemaName);
                    if (schema != null)
                    {
                        schema.ApplyFilter(catalogType, tableName);
                    }
                }
            }
        }
        public CacheView FindColumn(string schemaName)
        {
            CacheView schema = null;
            // Uses the same NameUtil.Normalize call as Store, so a lookup matches the key that a
            // store produced; no match returns null.
            string upper = NameUtil.Normalize(schemaName);
            if (this.views.ContainsKey(upper))
            {
                schema = (CacheView)this.views.GetValue(upper);
            }
            return schema;
        }
        private ItemList<CacheView> GetViews()
        {
            ItemList<CacheView> schemas = new ItemList<CacheView>();
            // Copies the views under the store lock so callers can iterate and call into them
            // without holding it.
            lock (this.views)
            {
                IDictionaryEnumerator enumerator = this.views.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    schemas.Add((CacheView)enumerator.Value);
                }
            }
            return schemas;
        }
        /// <summary>
        /// Table kind state is set per type through each view's entries; columnNames selects the
        /// types, and null means all of them.
        /// </summary>
        public void SetTableState(string tableName, string[] columnNames, CacheState columnState)
        {
            this.UpdateState(ChangeKind.Table, columnState, tableName, columnNames);
        }
        /// <summary>
        /// Maps to Procedure kind, which each view keeps in its rows store.
        /// </summary>
        public void SetRowState(string tableName, CacheState columnState)
        {
            this.UpdateState(ChangeKind.Procedure, columnState, tableName, null);
        }
        /// <summary>
        /// Maps to Function kind, which each view keeps in its viewItems store.
        /// </summary>
        public void SetViewState(string tableName, CacheState columnState)
        {
            this.UpdateState(ChangeKind.Function, columnState, tableName, null);
        }
        public void Store(ChangeKind catalogType, string schemaName, string tableName, object metaData)
        {
            // For Schema kind the key comes from tableName and metaData must be a RecordSource. An
            // existing view is replaced by a new, empty view with that source, so anything it held
            // is dropped.
            if (catalogType == ChangeKind.Schema)
            {
                string upperTableName = NameUtil.Normalize(tableName);
                if (this.views.ContainsKey(upperTableName))
                {
                    this.views.RemoveKey(upperTableName);
                    this.views.AddEntry(upperTableName, new CacheView((RecordSource)metaData, this.settings));
                }
                else
                {
                    this.views.AddEntry(upperTableName, new CacheView((RecordSource)metaData, this.settings));
                }
            }
            else
            {
                CacheView schemaResult = null;
                string upperSchemaName = NameUtil.Normalize(schemaName);
                // Other kinds go into the view keyed by schemaName. A missing view is created with
                // a RecordSource built from this catalog's name, or null, and schemaName.
                if (this.views.ContainsKey(upperSchemaName))
                {
                    schemaResult = (CacheView)this.views.GetValue(upperSchemaName);
                    schemaResult.AddItem(catalogType, tableName, metaData);
                }
                else
                {
                    schemaResult = new CacheView(new RecordSource(this.tableInfo == null ? null : this.tableInfo.GetName(), schemaName, null), this.settings);
                    schemaResult.AddItem(catalogType, tableName, metaData);
                    this.views.AddEntry(upperSchemaName, schemaResult);
                }
            }
        }
        public ItemList<object> Fetch(ChangeKind catalogType, string schemaName, string tableName, string[] columnNames)
        {
            ItemList<object> metaDataObjs;
            ItemList<CacheView> schemas = new ItemList<CacheView>();
            if (schemaName == null)
            {
                schemas.AddRange(this.GetViews());
            }
            else
            {
                CacheView schema = this.FindColumn(schemaName);
                if (schema != null)
                {
                    schemas.Add(schema);
                }
            }
            // Schema kind returns each view's RecordSource. It needs a name or State Complete, and
            // a named miss gives an empty list only when State is Complete, otherwise null.
            if (ChangeKind.Schema == catalogType)
            {
                if ((schemaName != null) || (this.State == CacheState.Complete))
                {
                    if ((schemas.GetCount() != 0) || (this.State == CacheState.Complete))
                    {
                        metaDataObjs = new ItemList<object>();
                        using (ItemEnumerator<CacheView> schemaEnumerator = schemas.GetIterator())
                        {
                            while (schemaEnumerator.MoveNext())
                            {
                                metaDataObjs.Add(schemaEnumerator.Current.GetSource());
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
                // Unlike CacheManager.Query, an absent named view still yields an empty list when
                // State is Complete, since a complete catalog shows that no such view exists. With
                // SchemaState Complete and Table kind, both guards are skipped.
                if ((this.settings.SchemaState != CacheState.Complete) || (catalogType != ChangeKind.Table))
                {
                    if ((schemaName == null) && (this.State != CacheState.Complete))
                    {
                        return null;
                    }
                    if ((schemas.GetCount() == 0) && (this.State != CacheState.Complete))
                    {
                        return null;
                    }
                }
                metaDataObjs = new ItemList<object>();
                using (ItemEnumerator<CacheView> schemaEnumerator = schemas.GetIterator())
                {
                    while (schemaEnumerator.MoveNext())
                    {
                        ItemList<object> getResults = schemaEnumerator.Current.GetItems(catalogType, tableName, columnNames);
                        if (getResults == null)
                        {
                            // A null from any view means it cannot confirm its part, so the whole
                            // answer becomes null.
                            return null;
                        }
                        metaDataObjs.AddRange(getResults);
                    }
                }
            }
            return metaDataObjs;
        }
        private void UpdateState(ChangeKind catalogType, CacheState state, string schemaName, string[] typeNames)
        {
            // A null schemaName updates every view; an unknown name is ignored.
            if (schemaName == null)
            {
                using (ItemEnumerator<CacheView> schemaEnumerator = this.GetViews().GetIterator())
                {
                    while (schemaEnumerator.MoveNext())
                    {
                        schemaEnumerator.Current.SetState(catalogType, state, typeNames);
                    }
                }
            }
            else
            {
                CacheView schema = this.FindColumn(schemaName);
                if (schema != null)
                {
                    schema.SetState(catalogType, state, typeNames);
                }
            }
        }
    }
}
