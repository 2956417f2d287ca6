/*
 * Changes only how Hj merges the staging table into the target. tO picks among H's merge calls
 * using options.bdm and options.l, and OK returning true makes Hj bracket the merge step with true
 * instead of false.
 */
using evdefen;
using evdefen.alfa;

namespace dds240O
{
    internal sealed class HH : Hj
    {
        public HH(HO owner, kX logger, int mode)
            : base(owner, logger, mode)
        {
        }

        /// <summary>
        /// With options.bdm, the staging table's columns are read back and the first one is chosen
        /// whose name matches options.bdn by jd.We and for which Z() holds or options.v is 1. That
        /// column is passed to each merge call, and when none matches kR is thrown. Without bdm, l
        /// selects H.pG alone, otherwise H.w then H.Q.
        /// </summary>
        protected internal override void tO(gtt tempTable, gtt table, UR options)
        {
            if (options.bdm)
            {
                ggg[] tempColumns = H.S(tempTable.P(), tempTable.Y(), tempTable.m(), null);
                string keyColumn = null;
                foreach (ggg column in tempColumns)
                {
                    if ((column.Z() || options.v == 1) && jd.We(column.d(), options.bdn))
                    {
                        keyColumn = column.d();
                        break;
                    }
                }
                if (keyColumn == null)
                {
                    throw new kR("[CDC Destination]", "Cannot find the column: " + options.bdn);
                }
                if (options.l)
                {
                    H.g(tempTable, tempColumns, keyColumn, table, options);
                }
                else
                {
                    H.y(tempTable, tempColumns, keyColumn, table, options);
                    H.c(tempTable, tempColumns, keyColumn, table, options);
                }
            }
            else
            {
                if (options.l)
                {
                    H.pG(tempTable, table, options);
                }
                else
                {
                    H.w(tempTable, table, options);
                    H.Q(tempTable, table, options);
                }
            }
        }

        protected internal override bool OK(UR options)
        {
            return true;
        }
    }
}
