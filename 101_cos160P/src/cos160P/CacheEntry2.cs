/*
 * Holds one in-memory table as an optional column list and a list of rows. Both getters copy the
 * items into a new list, so callers can filter it without changing the stored list. GetSnapshot
 * returns null when the table was given no columns.
 */
namespace cos160P
{
    sealed class CacheEntry2
    {
        private RowList<HOT> columns;
        private RowList<HOT> rows;

        public CacheEntry2(RowList<HOT> columns, RowList<HOT> rows)
        {
            this.columns = columns;
            this.rows = rows;
        }

        public RowList<HOT> GetSnapshot()
        {
            if (columns != null)
            {
                RowList<HOT> clone = new RowList<HOT>();

                foreach (HOT o in columns)
                {
                    clone.Add(o);
                }

                return clone;
            }

            return null;
        }

        public RowList<HOT> GetPending()
        {
            RowList<HOT> clone = new RowList<HOT>();

            foreach (HOT o in rows)
            {
                clone.Add(o);
            }

            return clone;
        }

        public void AddRow(HOT o)
        {
            rows.Add(o);
        }
    }
}
