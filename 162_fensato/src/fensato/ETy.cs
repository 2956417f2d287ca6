/*
 * Static query helpers. h counts a table's rows: it builds a COUNT query from the given
 * properties, renders it with ETO.L and reads the first value through an ETK reader. n reports
 * whether any VdM column in tr.dy() is known to etm.
 */
using System;
using System.Security.Cryptography;
namespace fensato
{
    internal sealed class ETy
    {
        /// <summary>
        /// Returns the number of rows in a table.
        /// </summary>
        /// <param name="bCacheMetadata">should be set to false to avoid caching</param>
        public static int h(global::fensato.EUW theTable,
        global::fensato.VTh theEtProps,
        bool bLateBinding, bool bCacheMetadata)
        {
            // Stays 0 if the query fails or returns no row, and PP.xM is given 0 as its default
            // when parsing. A result of 0 therefore also covers errors.
            int cardinality = 0;
            global::fensato.VMQ tableQuery = new global::fensato.VMQ((global::fensato.TW)null);
            global::fensato.VTI<global::fensato.VTf> projectedColumns = new global::fensato.VTI<global::fensato.VTf>();
            global::fensato.VTI<global::fensato.VTM> funcArgs = new global::fensato.VTI<global::fensato.VTM>();
            // COUNT gets a single VMz argument, and the query takes dG() and dq() from theEtProps.
            funcArgs.Add(new global::fensato.VMz());
            projectedColumns.Add(new global::fensato.Vdd("COUNT", "COUNT", funcArgs));
            tableQuery.Bu(projectedColumns);
            tableQuery.BJ(theEtProps.dG());
            tableQuery.Bt(theEtProps.dq());
            global::fensato.ETK dataReader = null;
            try
            {
                string cardinalityQuery = global::fensato.ETO.L(tableQuery, null, bLateBinding, bCacheMetadata);
                dataReader = new global::fensato.ETK(theTable, cardinalityQuery, false);
                if (dataReader.JA())
                {
                    cardinality = global::fensato.PP.xM(dataReader.yx(0).ToString(), 0);
                }
            }
            catch (global::System.Exception x)
            {
            }
            finally
            {
                // Closing with JB is attempted even after a failure. An error while closing is
                // ignored, so the count already read is still returned.
                try
                {
                    if (dataReader != null)
                    {
                        dataReader.JB();
                    }
                }
                catch (global::System.Exception x)
                {
                }
            }
            return cardinality;
        }
        public static bool n(global::fensato.ETC etm, global::fensato.VMV tr)
        {
            global::fensato.VTd<global::fensato.VTf> tables = tr.dy().a();
            try
            {
                // Returns true at the first match. The finally block disposes the enumerator on
                // every path.
                while (tables.MoveNext())
                {
                    global::fensato.VTf tf = tables.Current;
                    if ((tf is global::fensato.VdM) && etm.U(((global::fensato.VdM)tf).S()))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                if (tables != null)
                {
                    ((global::System.IDisposable)tables).Dispose();
                }
            }
            return false;
        }
    }
}
