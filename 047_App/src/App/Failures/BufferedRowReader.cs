/*
 * Serves a sheet's rows to callers through a fixed-size buffer that is refilled from the shared
 * SheetReader2 context whenever it runs dry. SkipRows must run first, because it selects the sheet
 * on the context and passes this reader in. Only AddRow grows the buffer. MoveNext then steps
 * through the buffer while currentRow keeps the count across refills, and GetCurrentRow reads the
 * row at the buffer position.
 */
namespace App.Failures
{
    sealed class BufferedRowReader : RowReaderBase
    {
        /// <summary>
        /// Index into the current buffer, not into the sheet. A value of -1 means no row of the
        /// batch has been consumed yet.
        /// </summary>
        private int position = -1;

        private readonly CellList<object[]> rows = new CellList<object[]>();

        public BufferedRowReader(string name, QueryOptions options, SheetReader2 reader) : base(name, options, reader)
        {
        }

        public override object[] GetCurrentRow()
        {
            object[] row = rows.GetAt(position);
            return row;
        }

        private void FillBuffer()
        {
            // Each refill discards the previous batch, so rows already read cannot be revisited
            // without calling Reset.
            position = -1;
            rows.Clear();
            // The loop has no body, so the count can only grow through AddRow calls made while
            // HasMoreRows runs. It stops at BatchSize rows (1024 by default) or when the context
            // has no more rows.
            while (rows.GetCount() < Options.BatchSize && Context.HasMoreRows())
            {
            }
        }

        private void Advance(int count)
        {
            // Stops early if the sheet ends, so asking for more rows than exist simply consumes
            // them all.
            while (count > 0 && MoveNext())
            {
                count--;
            }
        }

        public override void SkipRows()
        {
            Context.SelectSheet(Name, this);
            // The skip goes through MoveNext, so the skipped rows still advance currentRow, and
            // the MaxRows check counts from after them.
            Advance(Options.SkipRows);
        }

        public override bool MoveNext()
        {
            // Example: with SkipRows 2 and MaxRows 3, currentRow reaches 1 after skipping. Moves
            // continue while currentRow + 1 - 2 < 3, so only rows 2, 3 and 4 are returned. A
            // MaxRows of -1 disables the check.
            if (Options.MaxRows != -1 &&
                (currentRow + 1 - Options.SkipRows) >= Options.MaxRows)
            {
                return false;
            }

            // A refill is attempted only when the buffer is exhausted. If the refill also yields
            // nothing, the sheet is finished.
            bool hasRow = (position + 1) < rows.GetCount();
            if (!hasRow)
            {
                FillBuffer();
                hasRow = (position + 1) < rows.GetCount();
            }

            if (hasRow)
            {
                position++;
                currentRow++;
            }

            return hasRow;
        }

        public override void Reset()
        {
            rows.Clear();
            Context.Reset();
        }

        public override void AddRow(object[] row)
        {
            rows.Add(row);
        }
    }
}
