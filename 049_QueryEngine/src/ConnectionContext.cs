/*
 * Holds a column's ColumnMetadata and ColumnMeta, both fixed at construction, and returns them
 * unchanged through GetItem and GetHandle.
 */
namespace QueryEngine
{
    internal class ConnectionContext : IProvider
    {
        private ColumnMetadata column;
        private ColumnMeta meta;

        public ConnectionContext(ColumnMetadata column, ColumnMeta meta)
        {
            this.column = column;
            this.meta = meta;
        }

        public ColumnMetadata GetItem()
        {
            ColumnMetadata result = column;
            return result;
        }

        public ColumnMeta GetHandle()
        {
            ColumnMeta result = meta;
            return result;
        }
    }
}
