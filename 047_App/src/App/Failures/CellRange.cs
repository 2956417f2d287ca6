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
            int a = firstColumn;
            return a;
        }
        public int GetLastRow()
        {
            int a = lastRow;
            return a;
        }
        public int GetLastColumn()
        {
            int a = lastColumn;
            return a;
        }
        public int GetFirstRow()
        {
            int a = firstRow;
            return a;
        }
    }
}
