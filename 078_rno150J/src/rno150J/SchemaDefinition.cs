/*
 * Wraps an array of column definitions, held by reference, with a count and a bounds-checked
 * accessor; a null array makes both throw NullReferenceException.
 */
namespace rno150J
{
    internal sealed class SchemaDefinition
    {
        private ColumnDefinition[] columns;

        public SchemaDefinition(ColumnDefinition[] columns)
        {
            this.columns = columns;
        }

        public int GetColumnCount()
        {
            int count = columns.Length;
            return count;
        }

        public ColumnDefinition GetColumn(int index)
        {
            ColumnDefinition column;
            // Indexes outside 0 to count minus one raise XZS with code 3 and the index in the
            // message.
            bool outOfRange = index <= -1 || !(index < GetColumnCount());
            if (!outOfRange)
            {
                column = columns[index];
            }
            else
            {
                int errorCode = 3;
                string message = "The index '{0}' is out of range.";
                object[] args = new object[1];
                args[0] = index;
                throw new XZS(errorCode, XSY.p(message, args));
            }
            return column;
        }
    }
}
