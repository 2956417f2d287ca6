/*
 * Wraps a result set and appends one extra column of type 3 that always reads false and is never
 * null. The marker's ordinal is the wrapped set's field count, so every lower ordinal passes
 * straight through to the wrapped set. GetColumns caches the extended descriptor array until
 * Reset.
 */
using System.Data;

namespace DataProvider
{
    internal class DeletedMarkerColumnAdapter : ResultSet
    {
        private ResultSet inner;
        private ConnectionSettings5[] columns;

        public DeletedMarkerColumnAdapter(ResultSet inner)
        {
            this.inner = inner;
        }

        public bool IsClosed()
        {
            bool result = inner.IsClosed();
            return result;
        }

        public bool Read()
        {
            bool result = inner.Read();
            return result;
        }

        public bool IsNullAt(int ordinal)
        {
            bool result;
            // For example, with 5 wrapped fields, ordinal 5 is the marker.
            bool isMarker = ordinal == inner.GetFieldCount();
            if (isMarker)
            {
                result = false;
            }
            else
            {
                result = inner.IsNullAt(ordinal);
            }
            return result;
        }

        public void Reset()
        {
            inner.Reset();
            this.columns = null;
        }

        public ConnectionSettings5[] GetColumns()
        {
            bool cached = !(this.columns == null);
            if (!cached)
            {
                ConnectionSettings5[] source = inner.GetColumns();
                int count = source.Length;
                // The wrapped descriptors are copied in order so their ordinals stay the same,
                // with one slot left at the end for the marker.
                ConnectionSettings5[] extended = new ConnectionSettings5[count + 1];

                for (int index = 0; index < count; index++)
                {
                    extended[index] = source[index];
                }

                // The marker's id equals its ordinal, count, both its name slots carry the same
                // fixed name, and its size-related values are 0.
                ConnectionSettings5 marker = new ExtendedSettings(
                    count,
                    "",
                    "",
                    "",
                    "",
                    "_cdatasync_deleted",
                    "_cdatasync_deleted",
                    3,
                    0, 0,
                    0,
                    0,
                    false, false, false, true, false, false, false, null, null, null
                );
                extended[count] = marker;
                this.columns = extended;
            }

            ConnectionSettings5[] result = this.columns;
            return result;
        }

        /// <summary>
        /// The marker check asks the wrapped set for its field count on every call, so it works
        /// even before GetColumns has run.
        /// </summary>
        public object GetValue(int ordinal)
        {
            object value;
            bool isMarker = ordinal == inner.GetFieldCount();
            if (isMarker)
            {
                value = false;
            }
            else
            {
                value = inner.GetValue(ordinal);
            }

            return value;
        }

        public object GetValueAt(int ordinal, int dataType)
        {
            object value;
            bool isMarker = ordinal == inner.GetFieldCount();
            if (isMarker)
            {
                value = false;
            }
            else
            {
                value = inner.GetValueAt(ordinal, dataType);
            }

            return value;
        }

        /// <summary>
        /// Always one more than the wrapped count, whether or not GetColumns has run; 5 wrapped
        /// fields give 6.
        /// </summary>
        public int GetFieldCount()
        {
            int result = inner.GetFieldCount() + 1;
            return result;
        }

        public int GetRecordCount()
        {
            int result = inner.GetRecordCount();
            return result;
        }

        public void SetCallback(IConnectionHandler handler)
        {
            inner.SetCallback(handler);
        }
    }
}
