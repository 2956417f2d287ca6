/*
 * Reads enumeration values from one native table and writes one output entry per column that has
 * values. ps runs the sD service to find the table named by the tablename input, requires exactly
 * one non-custom match, then runs Uj on that table and copies each column's values. Both service
 * runs deliver their items through pz, which appends them to i, so i is cleared before each run.
 * When Pcg.IY accepts the tablename input, ps does nothing after d.
 */
namespace dno150U
{
    internal class PgF : Pgb, Um, TX
    {
        public void ps(PnY operation)
        {
            d(operation);
            string tableName = operation.GE("tablename");
            if (!Pcg.IY(tableName))
            {
                byu.@is("tablename", tableName);
                byu.@is("connectionobject", PgI.T(operation));
                // The clear matters because pz only appends, so a leftover item would distort the
                // one-match checks below.
                i.Clear();
                ((PnK)(object)operation).bG((Um)new sD(), byu, (TX)this);
                if (i.e() == 0)
                {
                    throw PrL.X("EnumerationValues", "A table could not be found that matches {0}.", new object[] { operation.GE("tablename") });
                }
                if (i.e() > 1)
                {
                    throw PrL.X("EnumerationValues", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { operation.GE("tablename") });
                }
                PbT tableInfo = (PbT)i.W(0);
                if (Pcg.L(tableInfo.Gz("iscustomtable"), false))
                {
                    throw PrL.X("EnumerationValues", "Enumeration values can only be retrieved from native tables in NetSuite. Enumeration information is not available for custom tables.", new object[0]);
                }
                byu.@is("query:table", tableName);
                i.Clear();
                ((PnK)(object)operation).bG((Um)new Uj(), byu, (TX)this);
                // Only columns whose values field Pcg.IY rejects produce output. The tablename
                // written comes from the looked-up table record rather than the caller's input, so
                // it carries the name as stored there. byt.Gi is called once per such column.
                for (int index = 0; index < i.e(); index++)
                {
                    PbT column = (PbT)i.W(index);
                    if (!Pcg.IY(column.Gz("values")))
                    {
                        byt.ii("values", column.Gz("values"));
                        byt.ii("tablename", tableInfo.Gz("tablename"));
                        byt.ii("columnname", column.Gz("columnname"));
                        byt.Gi();
                    }
                }
            }
        }
        /// <summary>
        /// Returns the description as rsb:info markup, with one tablename input plus wildcard
        /// inputs and outputs.
        /// </summary>
        public string @is()
        {
            PHU info = new PHU();
            info.ac("<rsb:info                     desc='Retrieves enumeration values from a given table.'>");
            info.ac("<input name='tablename'       desc='The name of the table to retrieve enumeration value information from.' />");
            info.ac("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.ac("<output name='*'              desc='Outputs may be returned with many values.' />");
            info.ac("</rsb:info>");
            string text = info.ToString();
            return text;
        }
        public void pz(PbT item)
        {
            i.Add((object)item);
        }
        public PgF()
        {
        }
    }
}
