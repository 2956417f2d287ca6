/*
 * Read-only record of four bounds, in the order first column, last column, first row, last row. B
 * is a shared default with columns 1 to 255, first row 1 and last row 0.
 */
namespace rxo200P
{
    internal sealed class SheetDimension
    {
        public readonly int h;
        public readonly int U;
        public readonly int K;
        public readonly int y;

        public SheetDimension(int firstColumn, int lastColumn, int firstRow, int lastRow)
        {
            this.h = firstColumn;
            this.U = lastColumn;
            this.K = firstRow;
            this.y = lastRow;
        }

        public static SheetDimension B = new SheetDimension(1, 255, 1, 0);
    }
}
