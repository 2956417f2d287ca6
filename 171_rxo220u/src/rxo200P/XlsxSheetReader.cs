/*
 * Base for sheet readers, holding the options, the workbook, the sheet name, the sheet dimension,
 * the column descriptors and the current row index. The subclasses supply the row iteration
 * through the abstract members. wy must run before EM, because EM reads the Columns array that wy
 * creates. EM turns the format labels "date", "n" and "s", which XlsxUtils.GetFormatType produces,
 * into column type codes.
 */
using System;

namespace rxo200P
{
    internal abstract class XlsxSheetReader : WXA
    {
        protected readonly XlsxReadOptions Options;

        protected readonly WXB Workbook;

        protected readonly string SheetName;

        protected SheetDimension Dimension;

        protected XlsxColumn[] Columns;

        /// <summary>
        /// -1 means no row has been returned yet; every successful vS in the subclasses increments
        /// it first.
        /// </summary>
        protected int RowIndex;

        protected XlsxSheetReader(string sheetName, XlsxReadOptions options, WXB workbook)
        {
            this.RowIndex = -1;
            this.SheetName = sheetName;
            this.Options = options;
            this.Workbook = workbook;
        }

        public abstract void vi(object[] row);
        public abstract object[] vT();
        public abstract void vx();
        public abstract bool vS();
        public abstract void vj();

        public void wy(int firstColumn, int lastColumn, int firstRow, int lastRow)
        {
            this.Dimension = new SheetDimension(firstColumn, lastColumn, firstRow, lastRow);
            // The array has lastColumn + 1 entries so that column numbers index it directly, with
            // slot 0 for the RowId column; lastColumn 3 gives RowId, A, B and C.
            this.Columns = new XlsxColumn[lastColumn + 1];
            for (int i = 0; i <= lastColumn; i++)
            {
                this.Columns[i] = new XlsxColumn(i);
            }
        }

        public void EM(int column, object format)
        {
            // Column numbers past the array are ignored instead of throwing.
            if (column < this.Columns.Length)
            {
                if ("date".Equals(format))
                {
                    this.Columns[column].SetDataType(6);
                }
                else if ("n".Equals(format))
                {
                    this.Columns[column].SetDataType(8);
                }
                else
                {
                    this.Columns[column].SetDataType(16);
                }
            }
        }

        public virtual XlsxColumn[] vv()
        {
            return this.Columns;
        }

        public virtual SheetDimension vu()
        {
            return this.Dimension;
        }
    }
}
