/*
 * An IQueryResult that holds no rows and no columns: MoveNext, IsClosed and IsNullAt always return
 * false, values are null, the field count is zero, and Close and SetReporter do nothing. The only
 * state is the depth given to the constructor, which GetDepth hands back.
 */
namespace App.Networking
{
    internal class EmptyRecordCursor : IQueryResult
    {
        public EmptyRecordCursor(int depth)
        {
            this.depth = depth;
        }

        public bool IsClosed()
        {
            bool isOk = false;

            return isOk;
        }

        public bool MoveNext()
        {
            bool isOk = false;

            return isOk;
        }

        public bool IsNullAt(int index)
        {
            bool isOk = false;

            return isOk;
        }

        public void Close()
        {
        }

        /// <summary>
        /// A new zero-length array is returned on every call, so callers can loop over it without a
        /// null check.
        /// </summary>
        public ColumnInfo[] GetFieldReaders()
        {
            ColumnInfo[] data = new ColumnInfo[0];

            return data;
        }

        public object GetValue(int columnIndex)
        {
            object data = null;

            return data;
        }

        public object ConvertValue(int columnIndex, int targetType)
        {
            object data = null;

            return data;
        }

        public int GetFieldCount()
        {
            int columnsCount = 0;

            return columnsCount;
        }

        public int GetDepth()
        {
            int rowsCount = depth;

            return rowsCount;
        }

        public void SetReporter(ProgressSink reporter)
        {
        }

        private int depth;
    }
}
