/*
 * Rewrites epoch-typed fields of data records. WP collects the lowercased names of query-table
 * columns whose type is Q._Epoch, and WN then parses each such field as a long and stores back the
 * string form of Ux.A(value, true). WP must run first, because WN only visits names that WP has
 * already collected.
 */
using JSON;
using System;

namespace jwo220B
{

    internal class MCN : MCY
    {
        public override void WP(JGI formatter)
        {
            qIC queryTable = jwo220B.WP.F(formatter, formatter.aM("query:table"));

            qIC[] columns = queryTable.Q();
            for (int i = 0; i < columns.Length; i++)
            {
                qIC columnObj = columns[i];

                string columnName = columnObj.y();
                if (columnObj.T() == Q._Epoch)
                {
                    // Uses the output name unless tx.hB holds for it, and otherwise falls back to
                    // the column name.
                    epochColumns.Add(tx.hB(columnObj.SE("other:OutputName")) ? columnName.ToLower() : columnObj.SE("other:OutputName").ToLower());
                }
            }
        }

        public override void WN(JID data)
        {
            foreach (string item in epochColumns)
            {
                string dtStr = data.aN(item);

                if (!tx.hB(dtStr))
                {
                    long num = long.Parse(dtStr);

                    Ux dt = Ux.A(num, true);


                    dtStr = dt.ToString();
                }

                data.YD(item, dtStr); 
            }
        }

        private JhS<string> epochColumns = new JhS<string>();

    }
}
