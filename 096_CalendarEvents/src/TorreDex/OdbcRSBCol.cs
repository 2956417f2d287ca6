/*
 * Describes one column of a catalog result: its 1-based number, the type used to convert its
 * values, and the item attribute name that supplies the value. An empty attribute name means the
 * column reads as empty text.
 */
namespace TorreDex
{
    internal sealed class OdbcRSBCol
    {
        private int columnNumber;
        private ColumnType columnType;
        private string rsbCol;

        public OdbcRSBCol(
            int columnNumber,
            ColumnType columnType,
            string rsbCol)
        {
            this.columnNumber = columnNumber;
            this.columnType = columnType;
            this.rsbCol = rsbCol;
        }

        public int ColumnNumber
        {
            get { return this.columnNumber; }
        }

        public ColumnType ColumnType
        {
            get { return this.columnType; }
        }

        public string RsbCol
        {
            get { return this.rsbCol; }
        }
    }
}
