/*
 * Rewrites the values of currency columns in each row. Start lists the columns of the table named
 * by request.WG("tablename") whose "iscurrency" attribute passes ImportHelpers.CN (with false as
 * the second argument). ProcessRow then replaces each non-empty value in those columns with the
 * result of ImportHelpers.dq on that value. Start must run before ProcessRow, because Start
 * creates the list that ProcessRow walks.
 */
using System;

namespace QueryRewriting
{
    internal class ColumnCopyProcessor : RowProcessorBase
    {
        private ItemList<string> currencyColumns;
        private string tableName;

        public override void Start(ImportRequest request)
        {
            tableName = request.WG("tablename");
            currencyColumns = new ItemList<string>();
            ProcedureInfo[] columns = DbTypeConverter.U(request, tableName);
            foreach (ProcedureInfo column in columns)
            {
                // A column qualifies only through its own "iscurrency" attribute, so a table with
                // no such columns leaves every row untouched.
                if (ImportHelpers.CN(column.NV("iscurrency"), false))
                {
                    currencyColumns.Add(column.K());
                }
            }
        }

        public override void ProcessRow(ImportRecord row)
        {
            ItemEnumerator<string> columns = currencyColumns.m();
            try
            {
                while (columns.MoveNext())
                {
                    string column = columns.Current;
                    string value = row.pq(column);
                    // Empty values are skipped, so ImportHelpers.dq is only ever given a non-empty
                    // string.
                    if (!ImportHelpers.dG(value))
                    {
                        // The cell is read again with row.pq instead of reusing value; both reads
                        // are of the same column.
                        row.tY(column, ImportHelpers.dq(row.pq(column)));
                    }
                }
            }
            finally
            {
                if (columns != null)
                {
                    ((IDisposable) columns).Dispose();
                }
            }
        }
    }
}
