/*
 * Holds a cell block's bounds as four integers set once by the constructor, which takes start row,
 * start column, end row and end column in that order; the getters only return them, and nothing
 * checks start against end.
 */
namespace App.Failures
{
    internal class CellRange
    {
        private int firstColumn;
        private int lastRow;
        private int lastColumn;
        private int firstRow;
        public CellRange(int startRow, int startColumn, int endRow, int endColumn)
        {
            firstRow = startRow;
            firstColumn = startColumn;
            lastRow = endRow;
            lastColumn = endColumn;
        }
        public int GetFirstColumn()
        {
            return firstColumn;
        }
        public int GetLastRow()
        {
            return lastRow;
        }
        public int GetLastColumn()
        {
            return lastColumn;
        }
        public int GetFirstRow()
        {
            return firstRow;
        }
    }
}
