/*
 * Wraps a reader so its column list is reported after a mapper has renamed it, while values, row
 * counts, HasRows and Close are delegated to the inner reader.
 */
using System;

namespace QueryEngine
{
    internal sealed class MappedResultSet : DataReader
    {
        private CommandParameter statement;

        private IStatusListener mapper;

        private DataReader inner;

        private IColumnInfo[] columns;

        private StatusMessage message;

        public MappedResultSet(IStatusListener a, CommandParameter b, DataReader d)
        {
            statement = b;
            mapper = a;
            inner = d;
            // The message captures the inner reader's columns at construction, so the mapper works
            // on that list.
            message = new StatusMessage(statement, inner.GetColumns());
        }

        public bool Read()
        {
            bool flag = false;
            return flag;
        }

        public bool HasRows()
        {
            bool flag = inner.HasRows();
            return flag;
        }

        public bool IsNull(int a)
        {
            bool flag = false;
            return flag;
        }

        public void Close()
        {
            inner.Close();
        }

        /// <summary>
        /// The mapper runs only on the first call and the result is cached. If the mapper leaves G
        /// null, the inner reader's columns are used instead.
        /// </summary>
        public IColumnInfo[] GetColumns()
        {
            bool flag = columns == null;
            if (flag)
            {
                mapper.qm(message);
                columns = ((message.G == null) ? inner.GetColumns() : message.G);
            }
            return columns;
        }

        public object GetValue(int a)
        {
            object result = inner.GetValue(a);
            return result;
        }

        public object GetMappedValue(int a, int b)
        {
            object result = inner.GetMappedValue(a, b);
            return result;
        }

        /// <summary>
        /// Errors from the mapper during the first GetColumns call are reported as zero fields
        /// instead of being thrown.
        /// </summary>
        public int FieldCount()
        {
            try
            {
                return GetColumns().Length;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public int RowCount()
        {
            int result = inner.RowCount();
            return result;
        }

        public void ApplyFilter(IVisitor2 a)
        {
        }
    }
}
