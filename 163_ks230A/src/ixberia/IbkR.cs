/*
 * Two filters take the column list their base class returns, from BV and from Bf respectively.
 * They keep every column whose j() value OG.i does not match against "uniqid", preserving order.
 * CancellationFlag only sets its flag.
 */
namespace ixberia
{
    internal class UniqueIdColumnFilter : GGX
    {
        public override GBL<GFB> BV(BU table, GFH results)
        {
            GBL<GFB> columns = base.BV(table, results);

            // A new list receives the kept columns, so the base list is not modified here.
            GBL<GFB> filtered = new GBL<GFB>();

            using (GBV<GFB> enumerator = columns.S())
            {
                while (enumerator.MoveNext())
                {
                    GFB column = enumerator.Current;
                    if (!OG.i(column.j(), "uniqid", true))
                    {
                        filtered.Add(column);
                    }
                }
            }
            return filtered;
        }
    }

    internal class UniqueIdResultFilter : GWR
    {
        public override GBL<GFB> Bf(BU table, GFH results)
        {
            GBL<GFB> columns = base.Bf(table, results);

            GBL<GFB> filtered = new GBL<GFB>();

            using (GBV<GFB> enumerator = columns.S())
            {
                while (enumerator.MoveNext())
                {
                    GFB column = enumerator.Current;
                    if (!OG.i(column.j(), "uniqid", true))
                    {
                        filtered.Add(column);
                    }
                }
            }
            return filtered;
        }
    }

    class CancellationFlag
    {
        public void Cancel()
        {
            this._cancelled = true;
        }

        /// <summary>
        /// volatile makes a write from one thread visible to reads on other threads without a lock.
        /// </summary>
        private volatile bool _cancelled = false;
    }
}
