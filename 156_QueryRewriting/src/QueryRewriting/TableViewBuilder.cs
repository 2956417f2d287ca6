/*
 * Lists change-document tables as read-only view rows. ApplyKey seeds the name set with TCDOB,
 * CDHDR and CDPOS, then adds every TABNAME found in TCDOB while collectingNames is true. It then
 * looks the names up in DD02L in batches, and Visit writes one row per DD02L result with its
 * TABCLASS. The flag must be cleared between the two phases because Visit uses it to tell them
 * apart.
 */
namespace QueryRewriting {
using System;
using System.Collections.Generic;
using System.Data.Common;

internal class TableViewBuilder
    : SapMetadataBase, IKeyProvider2, IReportVisitor {

    #region Public string method

    public System.String GetKeyText() {
        System.String keyText = "";

        return keyText;
    }

    #endregion

    #region Public void statement methods

    public void ApplyKey(RequestContext context) {
        Initialize(context);
        tableNames.Add("TCDOB");
        tableNames.Add("CDHDR");
        tableNames.Add("CDPOS");
        RequestContext.sf("Cols", "TABNAME");
        RequestContext.sf("Table", "TCDOB");
        context.oM(new SapTableRowReader(), RequestContext, this);
        collectingNames = false;

        // The HashSet drops duplicates, so a table listed several times in TCDOB is looked up
        // once.
        System.String[] names = System.Linq.Enumerable.ToArray(tableNames);
        // BuildTableBatchQuery moves lastIndex to the last name it used, so each pass starts after
        // the previous batch and the loop ends once the final name is included.
        while (lastIndex < names.Length - 1) {
            System.String batchQuery = BuildTableBatchQuery(names, lastIndex + 1);
            RequestContext.sf("Cols", "TABNAME,TABCLASS");
            RequestContext.sf("Table", "DD02L");
            RequestContext.sf("Query", batchQuery);
            context.oM(new SapTableRowReader(), RequestContext, this);
        }
    }

    #endregion

    #region Public void Visit statement methods

    public void Visit(ResultRow row) {
        System.String tableName = row.Br("TABNAME").Trim();

        if (collectingNames) {
            tableNames.Add(tableName);
        } else {
            System.String tableClass = row.Br("TABCLASS").Trim();
            Command.rw("TableName", tableName);
            Command.rw("other:saptabletype", "SAPTable");
            Command.rw("TableType", "VIEW");
            Command.rw("other:tableClass", tableClass);
            Command.rw("IsInsertable", "false");
            Command.rw("IsUpdateable", "false");
            Command.rw("IsDeletable", "false");
            Command.rw("IsStandardTable", IsSapStandardName(tableName) ? "true" : "false");
            Command.ew();
        }
    }

    #endregion

    #region Public string BuildTableBatchQuery method

    public System.String BuildTableBatchQuery(System.String[] names, System.Int32 startIndex) {
        System.Text.StringBuilder query = new System.Text.StringBuilder("AS4LOCAL = 'A' AND ( ");
        // A batch takes up to 2001 names, or stops once the query text passes 50000 characters.
        // For example, 4500 names are covered by batches starting at 0, 2001 and 4002.
        for (System.Int32 index = startIndex; index < names.Length && index - startIndex <= 2000 && query.Length <= 50000; index = index + 1) {
            query.Append(index > startIndex ? " OR " : "").Append("TABNAME = '").Append(names[index]).Append("'");
            this.lastIndex = index;
        }

        query.Append(" ) ");
        System.String result = query.ToString();
        return result;
    }

    #endregion

    private HashSet<System.String> tableNames = new HashSet<System.String>();

    private System.Boolean collectingNames = true;

    private System.Int32 lastIndex = -1; //init to -1 so initial comparison check does not skip.

}
}
