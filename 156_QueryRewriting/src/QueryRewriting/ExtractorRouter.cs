/*
 * Resolves the table named in the request. It hands the context to TableColumnReader when the
 * table's "other:saptabletype" is "SAPTable" or StringUtil2.CZ holds for it, and to
 * QueryColumnReader otherwise. Errors are converted with SapMessages.ToDriverException, and
 * GetKeyText returns an empty string.
 */
namespace QueryRewriting {
using System;

internal class ExtractorRouter
        : SapMetadataBase, IKeyProvider2 {

    #region Public string method

    public System.String GetKeyText() {

        System.String keyText = "";

        return keyText;
    }

    #endregion

    #region Public void statement methods

    public void ApplyKey(RequestContext context) {
        this.Initialize(context);
        System.String tableName = (System.String) null;
        try {
            tableName = context.aa("tablename");
            TableInfo table = ColumnMapRewriter.X(Connection, (System.String) null, (System.String) null, tableName);
            System.String tableType = table.ResolveText("other:saptabletype");
            if (StringUtil2.CZ(tableType) || "SAPTable".Equals(table.ResolveText("other:saptabletype"))) {
                new TableColumnReader().Initialize(context);
            } else {
                new QueryColumnReader().Initialize(context);
            }
        } catch (System.Exception ex) {
            throw SapMessages.ToDriverException(ex);
        }
    }

    #endregion

}
}
