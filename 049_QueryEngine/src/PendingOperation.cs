/*
 * Immutable record of one batched statement: its index in the inner batch and its target table,
 * which may be null.
 */
namespace QueryEngine
{
    internal sealed class PendingOperation
    {
        public readonly QueryField Table;
        public readonly int RowIndex;

        internal PendingOperation(int rowIndex, QueryField table)
        {
            RowIndex = rowIndex;
            this.Table = table;
        }
    }
}
