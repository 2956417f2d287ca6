/*
 * Lists ABAP queries from the global catalog, the local catalog, or both, as read-only VIEW rows,
 * depending on the QueryMode property. Restart points the block request at a catalog table and
 * runs it. The executor calls resultSetData back for each row, which records the query name in
 * htcontainer and a QueryTableInfo in queryTableInfoList. handleQueries then fires one row per
 * recorded name. Because resultSetData reads dataType, that field must be set before each block
 * request runs.
 */
using System;
using System.Collections;

namespace rys250J
{
    /// <summary>
    /// Catalog for ABAP Queries.
    /// </summary>
    class QueryCatalogue : SAPCatalogIterator, ResultSetIterator
    {
        public void Restart(Request request)
        {
            init(request);

            // Both collections are replaced here so names from an earlier Restart cannot appear in
            // this run's rows.
            htcontainer = new ItemList<string>();
            queryTableInfoList = new MapLike<string, QueryCatalogue.QueryTableInfo>();

            baseCatalogName = props.GetCatalogName();
            baseSchemaName = props.GetSchemaName();

            String viewfilter = props.GetProperty("QueryMode");

            blockReq.setBlockProperty("Cols", "NUM,QNUM");

            // An empty QueryMode, "None", or any unmatched value leaves arr empty, so
            // handleQueries fires no rows.
            Object[] arr = new String[0];
            if (Util.IsEmpty(viewfilter)) 
            {
                // Do nothing.
            }
            else if (StringHelper.EqualsIgnoreCase(viewfilter, "None"))
            {
                // Do nothing.
            }
            else if (Util.EqualsSimple("Global", viewfilter))
            {
                // resultSetData copies dataType into each QueryTableInfo, where it ends up as the
                // workspace value.
                dataType = "Global";
                blockReq.setBlockProperty("Table", "AQGQCAT");
                ((IBlockExecutor)request).executeBlockRequest(new SAPConnectionWorker(), blockReq, this);
                arr = htcontainer.toArray();
            }
            else if (Util.EqualsSimple("Local", viewfilter)) 
            {
                dataType = "Local";
                blockReq.setBlockProperty("Table", "AQLQCAT");
                if (Util.GetBool(blockReq.getProperty("SupportMANDTFilter"), true))
                {
                  // The client value is inlined into the WHERE text, so escapeLiteral doubles any
                  // single quote first.
                  blockReq.setBlockProperty("Query", "MANDT = '" + escapeLiteral(props.GetProperty("Client")) + "'");
                }
                ((IBlockExecutor)request).executeBlockRequest(new SAPConnectionWorker(), blockReq, this);
                arr = htcontainer.toArray();
            }
            else if (Util.EqualsSimple("All", viewfilter)) 
            {
                dataType = "Global";
                blockReq.setBlockProperty("Table", "AQGQCAT");
                ((IBlockExecutor)request).executeBlockRequest(new SAPConnectionWorker(), blockReq, this);

                // The global pass has already run without a Query filter, so the MANDT filter set
                // next applies only to the local pass.
                dataType = "Local";
                if (Util.GetBool(blockReq.getProperty("SupportMANDTFilter"), true))
                {
                  blockReq.setBlockProperty("Query", "MANDT = '" + escapeLiteral(props.GetProperty("Client")) + "'");
                }
                blockReq.setBlockProperty("Table", "AQLQCAT");
                ((IBlockExecutor)request).executeBlockRequest(new SAPConnectionWorker(), blockReq, this);

                // Names from both passes are sorted together; the single-catalog modes keep the
                // order in which rows arrived.
                arr = Util.Sort(htcontainer.toArray(), new SoComparer());
            }
            
            handleQueries(arr);
        }

        /// <summary>
        /// Fires one row for each of the cached queries.
        /// </summary>
        /// <param name="arr"></param>
        private void handleQueries(Object[] arr)
        {
          int i = 0;
          while (i < arr.Length)
          {
            Object letemp = arr[i];
            // Every entry in arr came from htcontainer, and resultSetData always puts info under
            // the same key, so this lookup finds a value.
            QueryTableInfo qinfo = this.queryTableInfoList.get((String)letemp);

            rowData.setProperty("TableName", qinfo.tableName);
            rowData.setProperty("TableType", "VIEW");
            // These other: keys match the ones QueryColumnIterator.Restart reads from the table
            // schema to build its query block request.
            rowData.setProperty("other:internaltablename", qinfo.querytableName);
            rowData.setProperty("other:usergroup", qinfo.userGroup);
            rowData.setProperty("other:workspace", qinfo.workspace);
            rowData.setProperty("other:saptabletype", "SAPQuery");
            rowData.setProperty("BaseCatalogName", baseCatalogName);
            rowData.setProperty("BaseSchemaName", baseSchemaName);
            rowData.setProperty("IsInsertable", "false");
            rowData.setProperty("IsUpdateable", "false");
            rowData.setProperty("IsDeletable", "false");
            rowData.fireRowEvent();

            i++;
          }
        }

     
        public void  resultSetData(ResultSetIf resultset)
        {
            // Cols was set to "NUM,QNUM", so value 0 is NUM and value 1 is QNUM; Trim strips
            // padding from the fixed-width fields.
            SimpleData data = (SimpleData)resultset.getValues();

            String ltable = ((String) data.getValue(0)).Trim();
            String lname = ((String) data.getValue(1)).Trim();

            String letablesimp = lname;
            QueryCatalogue.QueryTableInfo le_info;

            // Example: the global pass stores "Q1"; when the local pass returns "Q1" again,
            // querytableName becomes "Q1_LOCAL" while the key and tableName stay "Q1".
            if (queryTableInfoList.ContainsKey(letablesimp))
            {
                lname = lname + "_LOCAL";
            }
            else
            {
                // A name is listed once; handleQueries fires one row for it with the last info.
                htcontainer.Add(letablesimp);
            }

            // The arguments map as userGroup = NUM, querytableName = lname, tableName = the
            // unsuffixed name, and workspace = "Global" or "Local".
            le_info = new QueryCatalogue.QueryTableInfo(ltable, lname, letablesimp
                , dataType);

            queryTableInfoList.put(letablesimp, le_info);
        }

        /// <summary>
        /// Doubles single quotes so the value stays one SQL literal, for example O'X becomes O''X;
        /// null is returned unchanged.
        /// </summary>
        private static string escapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Holds each distinct query name once, in the order it was first seen.
        /// </summary>
        private ItemList<string> htcontainer = new ItemList<string>();

        private string dataType = "";
        private MapLike<string, QueryCatalogue.QueryTableInfo> queryTableInfoList
            = new MapLike<string,QueryCatalogue.QueryTableInfo>();

        private string baseCatalogName = null;
        private string baseSchemaName = null;

        public QueryCatalogue()
        {
        }

        /// <summary>Class to cache data from each ABAP Query.</summary>
        internal sealed class QueryTableInfo
        {
          public string userGroup = "";
          public string querytableName = "";
          public string workspace = "";
          public string tableName = "";

          public QueryTableInfo(string lusergroup, string lquery, string finaltable, string
              lworkspace)
          {
            userGroup = lusergroup;
            querytableName = lquery;
            workspace = lworkspace;
            tableName = finaltable;
          }
        }
    }

    /// <summary>
    /// Compares two Objects by casting them each as a String and calling 
    /// String.CompareTo().
    /// </summary>
    internal sealed class SoComparer : IComparer
    {
        /// <summary>
        /// Used to sort the merged names in All mode; both objects must be strings, or the casts
        /// throw.
        /// </summary>
        public int Compare(Object o_obj1, Object o_obj2)
        {
            String letemp1 = (String)o_obj1;
            String letemp2 = (String)o_obj2;
            int le_value = letemp1.CompareTo(letemp2);
            return le_value;
        }

        public SoComparer()
        {
        }
    }
}
