/*
 * Reads rows for a query, using the settings built by IHA.q. A 'Services' query is sent to baseurl
 * through Isp. Any other query runs through X(context), optionally with a direct v2 BaqSvc
 * address. When a ServerOffset property is present, bx collects the query's Edm.DateTime columns.
 * hx then appends that offset to their midnight values in each row before handing the row on.
 */
namespace ue240u {
using EvdeFen.Core;
using EvdeFen.Core.Exceptions;
using EvdeFen.Data;
    using System;

    internal class IHg : IAZ, Ht {
        /// <summary>
        /// Stays empty unless ServerOffset is set, so hx changes nothing by default.
        /// </summary>
        private string[] dateTimeColumns = new string[0];
        private string serverOffset = null;
        /// <summary>
        /// One builder is reused for every rewritten value, across all rows.
        /// </summary>
        private Ieu buffer = new Ieu();

        public void bx(Iol context) {
            K(context);
            IHA.q(dmi, dmd);
            serverOffset = dmi.Sd("ServerOffset");
            m = true;
            dnz = true;
            NtD query = (NtD)context.Ni("query");
            // A 'Services' query skips date columns and X(context) entirely.
            if(jj.lE(query.X().K(), "Services"))
            {
                dmd.oc("url", dmd.Gd("baseurl"));
                dmc.ox(new Isp(), dmd);
            }
            else
            {
                if(!jj.Yd(serverOffset))
                {
                    dateTimeColumns = GetDateTimeColumns(query, dmi);
                }
                // Example: url 'U/E/api/v2/odata/C/BaqSvc/' and query name Q give directurl
                // 'U/E/api/v2/odata/C/BaqSvc/Q/Data'.
                if(jj.lE(dmd.Gd("apiversion"),"v2") && jj.lE(dmd.Gd("service"), "BaqSvc"))
                {
                    dmd.oc("directurl", dmd.Gd("url")+query.X().K() + "/Data");
                }
                X(context);
            }
           
        }

        /// <summary>
        /// Collects lower-cased names of selected columns whose 'other:internaldatatype' is exactly
        /// 'Edm.DateTime'. The check is case-sensitive, and names are not de-duplicated.
        /// </summary>
        private static string[] GetDateTimeColumns(NtD query, pb connectionProps) {
            Cvb<string> columns = new Cvb<string>();
            NCv table = query.X().Th();
            bool selectAll = false;
            Hx schema = De.j(connectionProps, table.U(), table.H(), table.a());
            int i = 0;
            while (i < query.z().To().a())
            {
                CHF column = query.z().To().D(i);
                // The first NCZ item stops the scan, and every schema column is used instead.
                if (column is NCZ)
                {
                    selectAll = true;
                    break;
                }
                // Only CZq items that the schema knows through R are checked; other selected items
                // are ignored.
                if ((column is CZq) && schema.R(column.W()))
                {
                    NIl columnInfo = schema.t(column.W());
                    string dataType = columnInfo.Vr("other:internaldatatype");
                    if ("Edm.DateTime".Equals(dataType))
                    {
                        columns.Add(columnInfo.D().ToLower());
                    }
                }
                i++;
            }
            if (selectAll)
            {
                columns.Clear();
                NIl[] allColumns = schema.g();
                foreach (NIl columnInfo in allColumns)
                {
                    string dataType = columnInfo.Vr("other:internaldatatype");
                    if ("Edm.DateTime".Equals(dataType))
                    {
                        columns.Add(columnInfo.D().ToLower());
                    }
                }
            }
            string[] result = new string[columns.wb()];
            for (i = 0; i < result.Length; i++)
            {
                result[i] = columns.oM(i);
            }
            return result;
        }

        /// <summary>
        /// Rewrites each listed column only if it has an index, that index is below values.B(), and
        /// its value is non-null and ends with '00:00:00'. base.hx is called for every row.
        /// </summary>
        public override void hx(IMg row) {
            Ier columnIndexes = (Ier)row.Mr();
            IFZ values = (IFZ)row.ME();

            for (int i = 0; i < dateTimeColumns.Length; i++)
            {
                if (columnIndexes.ContainsKey(dateTimeColumns[i]))
                {
                    int index = (int)columnIndexes.m(dateTimeColumns[i]);
                    if (values.B() > index)
                    {
                        string value = (string)values.j(index);
                        if (value != null && value.EndsWith("00:00:00"))
                        {
                            // The value is followed directly by serverOffset. j(0) is called after
                            // each use, before the next value goes into the buffer.
                            buffer.Gc(value).Gc(serverOffset);
                            values.wS(buffer.ToString(), index);
                            buffer.j(0);
                        }
                    }
                }
            }
            base.hx(row);
        }
    }
}
