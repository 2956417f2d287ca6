/*
 * Holds a hashtable of RowData keyed by int, created empty in the constructor.
 */
namespace QueryEngine
{
    class RowCache
    {
        public RowCache()
        {
            this.rows = new TypedHashtable<int, RowData>();
        }
        private TypedHashtable<int, RowData> rows;
    }
}
