/*
 * Cleans values in columns whose T() is 7, 8 or 15 for the "tablename" table. Start collects those
 * column names. ProcessRow replaces each non-empty value in them with ImportHelpers.bi(value, "%",
 * ""). Start must run first to fill the list.
 */
using System;

namespace QueryRewriting
{
    internal class PercentStripProcessor : RowProcessorBase
    {
        private ItemList<string> percentColumns = new ItemList<string>();

        public PercentStripProcessor()
        {
        }

        public override void Start(ImportRequest request)
        {
            ProcedureInfo[] columns = DbTypeConverter.U(request, request.WG("tablename"));
            foreach (ProcedureInfo column in columns)
            {
                int type = column.T();
                if (type == 7 || type == 8 || type == 15)
                {
                    percentColumns.Add(column.K());
                }
            }
        }

        public override void ProcessRow(ImportRecord row)
        {
            ItemEnumerator<string> columns = percentColumns.m();
            try
            {
                while (columns.MoveNext())
                {
                    string column = columns.Current;
                    string value = row.pq(column);
                    // Empty values are left as they are.
                    if (!ImportHelpers.dG(value))
                    {
                        row.tY(column, ImportHelpers.bi(value, "%", ""));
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
