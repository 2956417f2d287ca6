/*
 * Pairs column definitions, held in Rows, with the BatchItem list that ResultCursor walks one
 * entry per row.
 */
namespace ApiScript.Translation
{
    internal sealed class ResultBatch
    {
        public readonly ColumnDefinition[] Rows;
        public ChunkList<BatchItem> Segments = new ChunkList<BatchItem>();

        protected internal ResultBatch(ColumnDefinition[] c)
        {
            Rows = c;
        }
    }
}
