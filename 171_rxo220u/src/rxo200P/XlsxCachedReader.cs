/*
 * Reads a sheet's rows into a cache that keeps every row it has read, so a rewound reader can
 * replay them without going back to the workbook. The first vx registers the reader with the
 * workbook and skips Offset rows by calling vS. Later passes jump straight past the offset in the
 * cache. Each vS enforces MaxRows, then fetches another batch from the workbook whenever the cache
 * has no next row. The cache grows only through vi.
 */
namespace rxo200P
{
    internal sealed class XlsxCachedReader : XlsxSheetReader
    {
        public XlsxCachedReader(string sheetName, XlsxReadOptions options, WXB workbook)
          : base(sheetName, options, workbook)
        {
            this.RowIndex = -1;
        }

        public override void vi(object[] row)
        {
            this.rows.Add(row);
        }

        public override object[] vT()
        {
            return this.rows.GD(this.RowIndex);
        }

        public override void vx()
        {
            // An empty cache means this is the first pass, so the sheet must be registered and
            // read from the workbook.
            if (this.rows.EL() == 0)
            {
                this.Workbook.s(this.SheetName, this);
                int skip = this.Options.Offset;
                while ((skip > 0) && this.vS())
                {
                    skip--;
                }
            }
            else
            {
                // With rows already cached, setting RowIndex to Offset - 1 makes the next vS
                // return the row at Offset. For example, Offset 3 gives RowIndex 2, and the next
                // vS returns cached row 3.
                this.RowIndex = this.Options.Offset - 1;
            }
        }

        public override bool vS()
        {
            // Only rows after the offset count towards MaxRows. With Offset 2 and MaxRows 3, the
            // check passes while RowIndex + 1 is 2, 3 or 4. During the skip in vx, RowIndex + 1 -
            // Offset is negative, so skipped rows never hit the limit.
            bool withinLimit = (this.Options.MaxRows == -1) || ((this.RowIndex + 1) - this.Options.Offset) < this.Options.MaxRows;
            if (!withinLimit)
            {
                return false;
            }
            bool hasRow = (this.RowIndex + 1) < this.rows.EL();
            if (!hasRow)
            {
                this.FillCache();
                hasRow = (this.RowIndex + 1) < this.rows.EL();
            }
            if (hasRow)
            {
                this.RowIndex++;
            }
            return hasRow;
        }

        /// <summary>
        /// Calls W until it returns false or has returned true BatchSize times; with the default of
        /// 1024, that is at most 1024 successful calls per fill.
        /// </summary>
        private void FillCache()
        {
            int count = 0;
            while (this.Workbook.W())
            {
                count++;
                if (count >= this.Options.BatchSize)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Only the position is rewound. The cache is kept, so the next pass replays the stored
        /// rows.
        /// </summary>
        public override void vj()
        {
            this.RowIndex = -1;
        }

        /// <summary>
        /// Emptying the cache makes the next vx register the sheet again and reread it from the
        /// workbook.
        /// </summary>
        public void ClearCache()
        {
            this.rows.Clear();
        }

        private readonly ked<object[]> rows = new ked<object[]>();
    }
}
