/*
 * Reads the rows of a parsed range by wrapping an XlsxSequentialReader for the same sheet. The
 * inner reader gets only the batch size, so this class applies the offset and the row count
 * itself. vx starts the inner reader, skips from the sheet's first row to the range's first row,
 * then skips Offset more rows. vS stops once the range's row count is used up. Rows reach the
 * inner reader, which is the one vx registers with the workbook, so vi here stores nothing.
 */
namespace rxo200P
{
    internal sealed class XlsxRangeReader : XlsxSheetReader
    {
        public XlsxRangeReader(XlsxRange range, XlsxReadOptions options, WXB workbook)
          : base(range.SheetName, options, workbook)
        {
            this.range = range;
            XlsxReadOptions innerOptions = new XlsxReadOptions();
            innerOptions.BatchSize = options.BatchSize;
            // When t is not -1, rowCount is t - w + 1; for example, t 10 and w 3 give 8. Otherwise
            // rowCount stays -1 and vS applies no count limit.
            if (range.Bounds.t != -1)
            {
                this.rowCount = (range.Bounds.t - range.Bounds.w) + 1;
            }
            this.firstRow = range.Bounds.w;
            this.inner = new XlsxSequentialReader(range.SheetName, innerOptions, workbook);
        }

        public override object[] vT()
        {
            return this.inner.vT();
        }

        public override void vx()
        {
            this.inner.vx();
            int sheetFirstRow = this.inner.vu().K;
            // With a range starting at row 5 and K at 1, four rows are skipped. A zero or negative
            // difference skips nothing.
            int skip = this.firstRow - sheetFirstRow;
            while ((skip > 0) && this.inner.vS())
            {
                skip--;
            }
            if (this.Options.Offset > 0)
            {
                int offset = this.Options.Offset;
                while ((offset > 0) && this.inner.vS())
                {
                    offset--;
                }
            }
            // Resetting the counter here keeps the skipped rows out of the range's row count.
            this.rowsRead = 0;
        }

        public override bool vS()
        {
            // The counter goes up before the check, so with rowCount 8 the ninth call returns
            // false without reaching the inner reader.
            this.rowsRead++;
            if ((this.rowCount != -1) && (this.rowsRead > this.rowCount))
            {
                return false;
            }
            return this.inner.vS();
        }

        public override void vj()
        {
            this.inner.vj();
        }

        public override void vi(object[] row)
        {

        }

        public override SheetDimension vu()
        {
            return this.inner.vu();
        }

        public override XlsxColumn[] vv()
        {
            return this.inner.vv();
        }

        private readonly XlsxRange range;

        private readonly XlsxSequentialReader inner;

        private int rowCount = -1;

        private int firstRow = 0;

        private int rowsRead = 0;
    }
}
