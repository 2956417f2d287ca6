/*
 * Holds four read-only integer bounds of a cell range, set once at construction.
 */
namespace App.Failures
{
    internal sealed class CellRange3
    {
        public readonly int FirstColumn;
        public readonly int LastColumn;
        public readonly int LastRow;
        public readonly int FirstRow;

        /// <summary>
        /// The argument order (first column, first row, last column, last row) differs from the
        /// field order, so callers must pass values positionally in this order.
        /// </summary>
        public CellRange3(int firstColumn, int firstRow, int lastColumn, int lastRow)
        {
            FirstColumn = firstColumn;
            FirstRow = firstRow;
            LastColumn = lastColumn;
            LastRow = lastRow;
        }
    }
}
