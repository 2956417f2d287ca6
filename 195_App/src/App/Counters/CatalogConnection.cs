/*
 * Reshapes table listings from the inner provider; it sits outermost in the provider chain.
 * Depending on isN1ql, fixed in the constructor, GetTables either answers with an empty array or
 * merges two inner GetTables calls, one for views and one for tables. The merge drops duplicates
 * by lower-cased F() key and gives every result one type label.
 */
using System;

namespace App.Counters
{
    class CatalogConnection :
        DataProviderBase
    {
        /// <summary>
        /// Shared empty result returned whenever the caller's type filter leaves out the one type
        /// this connection reports, so every such call gets the same instance.
        /// </summary>
        private static TableInfo2[] NoTables = { };
        private static String[] TableTypes;
        private static String[] ViewTypes;

        /// <summary>
        /// Chosen once from the service setting. True makes GetTables require a TABLE filter and
        /// label results TABLE; false does the same with VIEW.
        /// </summary>
        private bool isN1ql;

        public CatalogConnection(ConnectionSettings2 settings, IDataProvider inner)
            : base(settings, inner)
        {
            String service = settings.hi("CouchbaseService");
            this.isN1ql = StringHelper.tw(service, "n1ql");
        }

        /// <summary>
        /// A null filter means no restriction and counts as including views. Otherwise one entry
        /// for which StringHelper.tw(t, "VIEW") holds is enough.
        /// </summary>
        private bool IncludesViews(String[] r)
        {
            if(r == null)
            {
                return(true);
            }
            foreach(String t in r)
            {
                if(StringHelper.tw(t, "VIEW"))
                {
                    return(true);
                }
            }
            return(false);
        }

        private bool IncludesTables(String[] r)
        {
            if(r == null)
            {
                return(true);
            }
            foreach(String t in r)
            {
                if(StringHelper.tw(t, "TABLE"))
                {
                    return(true);
                }
            }
            return(false);
        }

        /// <summary>
        /// Returns the same instance when StringHelper.tw(origTable.u(), origType) holds, so no
        /// copy is made. Otherwise TableInfo2.g builds a new entry from origTable and its accessor
        /// values, with origType passed as the fifth value.
        /// </summary>
        private TableInfo2 WithTableType(TableInfo2 origTable, String origType)
        {
            if(StringHelper.tw(origTable.u(), origType))
            {
                return(origTable);
            }
            else
            {
                return(TableInfo2.g(origTable, origTable.r(), origTable.y(), origTable.F(), origType, origTable.g(), origTable.S(), origTable.L()));
            }
        }
        /// <summary>
        /// Views are read first, so when a view and a table share a key the view wins, e.g. views
        /// [Orders] and tables [orders, Items] give [Orders, Items]. The caller's filter is not
        /// forwarded: the inner provider always gets ViewTypes or TableTypes.
        /// </summary>
        private TableInfo2[] MergeTables(String restCatalog, String restSchema, String restTable, String tableType)
        {
            TableInfo2[] views = base.GetTables(restCatalog, restSchema, restTable, ViewTypes);
            TableInfo2[] tables = base.GetTables(restCatalog, restSchema, restTable, TableTypes);
            KeyValueMap<String, TableInfo2> dups = new KeyValueMap<String, TableInfo2>();
            ItemList<TableInfo2> results = new ItemList<TableInfo2>();
            foreach(TableInfo2 view in views)
            {
                // Keys are lower-cased F() values, so entries differing only in case count as
                // duplicates, within the views list as well.
                String viewKey = view.F().ToLower();
                if(dups.ContainsKey(viewKey))
                {
                    continue;
                }
                dups.g(viewKey, view);
                results.Add(WithTableType(view, tableType));
            }
            foreach(TableInfo2 tbl in tables)
            {
                String tableKey = tbl.F().ToLower();
                if(dups.ContainsKey(tableKey))
                {
                    continue;
                }
                dups.g(tableKey, tbl);
                results.Add(WithTableType(tbl, tableType));
            }
            return(results.ToArray());
        }
        
        /// <summary>
        /// Both guards run before any inner call, so a filter without the reported type costs no
        /// work in the inner provider.
        /// </summary>
        public override TableInfo2[] GetTables(String catalog, String schema, String tableName, String[] tableType)
        {
            if(this.isN1ql && !IncludesTables(tableType))
            {
                return(CatalogConnection.NoTables);
            }
            if(!(this.isN1ql) && !IncludesViews(tableType))
            {
                return(CatalogConnection.NoTables);
            }
            if(this.isN1ql)
            {
                return(MergeTables(catalog, schema, tableName, "TABLE"));
            }
            else
            {
                return(MergeTables(catalog, schema, tableName, "VIEW"));
            }
        }

        static CatalogConnection()
        {
            TableTypes = new string[1];
            TableTypes[0] = "TABLE";
            ViewTypes = new string[1];
            ViewTypes[0] = "VIEW";
        }
    }
}
