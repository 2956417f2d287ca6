/*
 * Wraps a fixed array of column definitions and hands them out by position, rejecting positions
 * outside the array with a remoting error.
 */
namespace App.Keyed
{
    internal sealed class ColumnList
    {
        private ColumnDefinition[] columns;

        public ColumnList(ColumnDefinition[] columns)
        {
            this.columns = columns;
        }

        public int GetCount()
        {
            int count = columns.Length;
            return count;
        }

        /// <summary>
        /// Valid indexes run from 0 to GetCount() minus 1; for a three-column list, index 3 or -1
        /// throws RemotingException with code 3 and the index in its message.
        /// </summary>
        public ColumnDefinition GetColumn(int index)
        {
            ColumnDefinition column;
            if (index > -1 && index < GetCount())
            {
                column = columns[index];
            }
            else
            {
                int code = 3;
                string message = "The index '{0}' is out of range.";
                object[] args = new object[1];
                args[0] = index;
                throw new RemotingException(code, ErrorMessages2.FormatMessage(message, args));
            }
            return column;
        }
    }
}
