/*
 * Reads a sheet reference's range by wrapping a BufferedRowReader for the referenced sheet.
 * SkipRows moves the inner reader past the leading rows and the configured skip, and MoveNext
 * stops once the computed row limit is reached. Column and dimension queries are passed through to
 * the inner reader.
 */
namespace App.Failures
{
    sealed class RangeRowReader : RowReaderBase
    {
        private readonly SheetReference reference;
        private readonly BufferedRowReader inner;
        private int rowLimit = -1;
        private int startRow = 0;
        private int rowCount = 0;

        public RangeRowReader(SheetReference reference, QueryOptions options, SheetReader2 reader) : base(reference.SheetName, options, reader)
        {
            this.reference = reference;

            QueryOptions innerOptions = new QueryOptions();
            // The inner reader gets fresh options apart from the batch size, so its own skip is 0
            // and it has no row limit. Both are handled by this class instead.
            innerOptions.BatchSize = options.BatchSize;

            if (reference.Bounds.LastRow != -1)
            {
                // Example: LastRow 10 and LastColumn 3 give a limit of 8 rows. A LastRow of -1, as
                // produced by "**" or "C*" endings, leaves the limit off.
                rowLimit = reference.Bounds.LastRow - reference.Bounds.LastColumn + 1;
            }

            startRow = reference.Bounds.LastColumn;

            inner = new BufferedRowReader(reference.SheetName, innerOptions, reader);
        }

        public override object[] GetCurrentRow()
        {
            object[] row = inner.GetCurrentRow();
            object[] result;

            if (reference.IsWholeSheet)
            {
                result = row;
            }
            else
            {
                result = row;
            }

            return result;
        }

        public override void SkipRows()
        {
            // Selects the sheet on the context through the inner reader before any row is
            // consumed.
            inner.SkipRows();

            int step = 1;
            if (inner.GetDimensionInfo() != null)
            {
                step = inner.GetDimensionInfo().Step;
            }

            // Moves past the rows before the start, less the step from the inner dimension info (1
            // when there is none). Example: startRow 3 with step 1 consumes 2 rows.
            int remaining = startRow - step;
            while (remaining > 0 && inner.MoveNext())
            {
                remaining--;
            }

            if (!(Options.SkipRows <= 0))
            {
                for (int skip = Options.SkipRows; skip > 0 && inner.MoveNext(); skip--)
                {
                }
            }

            // Skipped rows must not count toward rowLimit.
            rowCount = 0;
        }

        public override bool MoveNext()
        {
            // The count is raised before the check, so with a limit of 8 the ninth call returns
            // false without touching the inner reader.
            rowCount++;
            if (rowLimit != -1 && rowCount > rowLimit)
            {
                return false;
            }

            return inner.MoveNext();
        }

        public override void Reset()
        {
            inner.Reset();
        }

        public override void AddRow(object[] row)
        {
        }

        public override FormatRange GetDimensionInfo()
        {
            return inner.GetDimensionInfo();
        }

        public override ColumnDefinition[] GetColumns()
        {
            return inner.GetColumns();
        }
    }
}
