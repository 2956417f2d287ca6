/*
 * Streams a sheet's rows through a buffer of at most BatchSize rows. The buffer is emptied and
 * refilled from the workbook each time it runs out. position indexes the current buffer, while
 * RowIndex counts rows across the whole sheet so that MaxRows works across refills. vx registers
 * the reader with the workbook, then skips Offset rows.
 */
namespace rxo200P
{
    internal sealed class XlsxSequentialReader : XlsxSheetReader
    {

        public XlsxSequentialReader(string sheetName, XlsxReadOptions options, WXB workbook)
          : base(sheetName, options, workbook)
        {
        }

        public override object[] vT()
        {
            return this.rows.GD(this.position);
        }

        /// <summary>
        /// The loop has no body. It ends on the size check only if rows arrive through vi during
        /// the W calls; otherwise it ends when W returns false.
        /// </summary>
        private void FillBuffer()
        {
            this.position = -1;
            this.rows.Clear();
            while (this.rows.EL() < this.Options.BatchSize && this.Workbook.W())
            {
            }
        }

        private void SkipRows(int count)
        {
            while ((count > 0) && this.vS())
            {
                count--;
            }
        }

        public override void vx()
        {
            this.Workbook.s(this.SheetName, this);
            // Skipping goes through vS, so skipped rows advance RowIndex, and the MaxRows check
            // counts only the rows after them.
            this.SkipRows(this.Options.Offset);
        }

        public override bool vS()
        {
            // Same window as the cached reader: rows after the offset are counted against MaxRows,
            // and MaxRows -1 means no limit.
            bool withinLimit = (this.Options.MaxRows == -1) || ((this.RowIndex + 1) - this.Options.Offset) < this.Options.MaxRows;
            if (!withinLimit)
            {
                return false;
            }
            bool hasRow = (this.position + 1) < this.rows.EL();
            if (!hasRow)
            {
                this.FillBuffer();
                hasRow = (this.position + 1) < this.rows.EL();
            }
            if (hasRow)
            {
                // The two counters move together, but position goes back to -1 on every refill
                // while RowIndex keeps rising.
                this.position++;
                this.RowIndex++;
            }
            return hasRow;
        }

        public override void vj()
        {
            this.rows.Clear();
            this.Workbook.k();
        }

        public override void vi(object[] row)
        {
            this.rows.Add(row);
        }

        private readonly ked<object[]> rows = new ked<object[]>();

        private int position = -1;
    }
}
