/*
 * Holds fixed cell bounds set once by the constructor: W first column, M last column, c first row,
 * T last row.
 */
namespace EvdeFen.Raldebex.Excel
{
    internal sealed class CellRange
    {
        public readonly int W;

        public readonly int M;

        public readonly int c;

        public readonly int T;
        
        public CellRange(int firstColumn, int lastColumn, int firstRow, int lastRow)
        {
            this.W = firstColumn;
            this.M = lastColumn;
            this.c = firstRow;
            this.T = lastRow;
        }
        
        public static CellRange b = new CellRange(1, 255, 1, 0);
    }
}
