/*
 * Reads rows from the shared context into a buffer that is kept for the reader's whole life, so
 * currentRow indexes the buffer directly. The first SkipRows selects the sheet and fills rows
 * through MoveNext. Later calls only move the index, replaying rows already buffered, and Reset
 * rewinds without discarding them.
 */
namespace App.Failures
{
    sealed class StreamingRowReader : RowReaderBase
    {
        private readonly CellList<object[]> rows = new CellList<object[]>();

        public StreamingRowReader(string name, QueryOptions options, SheetReader2 reader) : base(name, options, reader)
        {
            this.currentRow = -1;
        }

        public override void AddRow(object[] row)
        {
            rows.Add(row);
        }

        public override object[] GetCurrentRow()
        {
            object[] row = rows.GetAt(currentRow);
            return row;
        }

        public override void SkipRows()
        {
            // An empty buffer means the sheet has not been read yet, so the sheet is selected on
            // the context with this reader as the target.
            if (0 == rows.GetCount())
            {
                Context.SelectSheet(Name, this);

                for (int skip = Options.SkipRows;
                     skip > 0 && MoveNext();
                     skip--)
                {
                }
            }
            else
            {
                // With rows already buffered, positioning just before the first unskipped row is
                // enough; the next MoveNext returns row SkipRows.
                currentRow = Options.SkipRows - 1;
            }
        }

        public override bool MoveNext()
        {
            // Same limit rule as the buffered reader. With SkipRows 2 and MaxRows 3, only buffer
            // indexes 2, 3 and 4 are returned.
            if (Options.MaxRows != -1 && (currentRow + 1 - Options.SkipRows) >= Options.MaxRows)
            {
                return false;
            }

            bool hasRow = (currentRow + 1) < rows.GetCount();
            if (!hasRow)
            {
                FillBuffer();
                hasRow = (currentRow + 1) < rows.GetCount();
            }

            if (hasRow)
            {
                currentRow++;
            }

            return hasRow;
        }

        private void FillBuffer()
        {
            int count = 0;
            // HasMoreRows is called until it returns false or until it has returned true BatchSize
            // times. Unlike the buffered reader, earlier rows are never cleared.
            while (Context.HasMoreRows())
            {
                count++;
                if (count >= Options.BatchSize)
                {
                    break;
                }
            }
        }

        public override void Reset()
        {
            // Only the index rewinds. The buffer stays until ClearBuffer, which
            // QueryCacheBase.CloseAll calls.
            currentRow = -1;
        }

        public void ClearBuffer()
        {
            rows.Clear();
        }
    }
}
