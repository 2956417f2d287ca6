/*
 * Rewrites numeric timestamp columns as date strings. Start lists the columns of the "query:table"
 * table whose T() is 6. Each is keyed by its lowercase "other:OutputName" when that is set, and by
 * its lowercase name otherwise. ProcessRow parses each non-empty value of those columns as a long,
 * builds EvdeFenDateTime.i(value, true), and writes that object's string form back.
 */
using System;

namespace QueryRewriting
{
    internal class OutputNameProcessor : RowProcessorBase
    {
        private RecordList<string> timestampColumns = new RecordList<string>();

        public OutputNameProcessor()
        {
        }

        public override void Start(ImportRequest request)
        {
            ProcedureInfo[] columns = DbTypeConverter.y(request, request.WG("query:table")).K();
            foreach (ProcedureInfo column in columns)
            {
                string name = column.K();
                if (column.T() == 6)
                {
                    // The output name takes priority, so rows are looked up under the name they
                    // carry on output.
                    this.timestampColumns.Add(ImportHelpers.dG(column.NV("other:OutputName")) ? name.ToLower() : column.NV("other:OutputName").ToLower());
                }
            }
        }

        public override void ProcessRow(ImportRecord row)
        {
            foreach (string column in this.timestampColumns)
            {
                string value = row.pq(column);
                if (!ImportHelpers.dG(value))
                {
                    // long.Parse throws on non-numeric or out-of-range text, and nothing here
                    // catches it.
                    long milliseconds = long.Parse(value);
                    EvdeFenDateTime date = EvdeFenDateTime.i(milliseconds, true);
                    value = date.ToString();
                }
                // Empty values are written back unchanged through the same call.
                row.tY(column, value);
            }
        }
    }
}
