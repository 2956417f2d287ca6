/*
 * Under the stage and condition checks in wB, drops PTR entries from a list unless a flag keeps
 * them. If nothing survives, it picks one column to stand in. The column comes from metadata's
 * column list for the statement's table, from the first column of the table's source, or is a
 * literal COLUMN0 entry.
 */
namespace dgp230B
{
    internal sealed class PvN : uQ
    {
        private MH metadata;

        private bool keepLiterals;

        private Pcu statement;

        private bool keepConstants;

        /// <summary>
        /// Returns the input list itself when no PTR was dropped and the list was non-empty, so
        /// callers get the same instance when nothing changes. An empty input still falls through
        /// to the fallback selection.
        /// </summary>
        protected override PTk<T> wB<T>(PTk<T> items)
        {
            if (baq != (PMQ) 1)
            {
                return items;
            }

            // Runs only when bas.h() is true or bas.D().H equals (PMQ) 0; otherwise the list is
            // left as is.
            if (!(bas.h() || bas.D().H == (PMQ) 0))
            {
                return items;
            }

            PTk<T> result = new PTk<T>();
            bool dropped = false;
            foreach (T current in items.o())
            {
                T item = current;
                if (item is PTR)
                {
                    if (!this.keepLiterals && !keepConstants)
                    {
                        dropped = true;
                        continue;
                    }
                }

                result.Add(item);
            }

            if (!dropped && items.m() != 0)
            {
                return items;
            }

            // Reaching the fallback below means every entry was a dropped PTR or the input was
            // empty. For example, a list of only two PTR entries with both flags off ends here
            // with result empty.
            if (result.m() > 0)
            {
                return result;
            }

            PcF table = statement.X().AY();
            if (null == metadata)
            {
                result.Add((T) (object) new PTR("COLUMN0", new PNe((PNO) 4, "1")));
                return result;
            }

            if (null == table)
            {
                result.Add((T) (object) new PTR("COLUMN0", new PNe((PNO) 4, "1")));
                return result;
            }

            // When table.cD() is true, the column comes from metadata.uC. It is the first entry
            // whose wR() is true, else the first entry, else the COLUMN0 literal when the lookup
            // returns no columns.
            if (table.cD())
            {
                jWj[] tableColumns = metadata.uC(table.k(), table.c(), table.D());
                PTG column = null;
                foreach (jWj current in tableColumns)
                {
                    jWj candidate = current;
                    if (candidate.wR())
                    {
                        column = new PLX(table, candidate.a(), candidate.a());
                        break;
                    }
                }

                if (column == null)
                {
                    if (tableColumns.Length > 0)
                    {
                        column = new PLX(table, tableColumns[0].a(), tableColumns[0].a());
                    }
                    else
                    {
                        column = new PTR("COLUMN0", new PNe((PNO) 4, "1"));
                    }
                }

                result.Add((T) (object) column);
                return result;
            }

            // Otherwise the first entry of the table source's Al() list is referenced through a
            // PLX on this table. When that list is null or empty, the method returns an empty
            // result.
            Hs source = table.X();
            PTk<PTG> sourceColumns = source.Al();
            if (sourceColumns != null && sourceColumns.m() > 0)
            {
                PTG first = sourceColumns.f(0);
                PLX reference = new PLX(table, first.X());
                result.Add((T) (object) reference);
            }

            return result;
        }
    }
}
