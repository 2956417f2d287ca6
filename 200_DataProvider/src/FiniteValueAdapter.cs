/*
 * Wraps a result set and turns infinite and NaN floating-point values into null, both when values
 * are read and when nullness is tested; columns, counts and row movement pass through unchanged.
 */
using System.Data;

namespace DataProvider
{
    internal sealed class FiniteValueAdapter : ResultSet
    {
        private ResultSet inner;

        public FiniteValueAdapter(ResultSet inner)
        {
            this.inner = inner;
        }

        public bool IsClosed()
        {
            bool result = this.inner.IsClosed();
            return result;
        }

        public bool Read()
        {
            bool result = this.inner.Read();
            return result;
        }

        public bool IsNullAt(int ordinal)
        {
            // A value that is present but not finite also counts as null; the test reads it with
            // GetValue, not with a requested type.
            bool result = this.inner.IsNullAt(ordinal) || this.ToFiniteValue(this.inner.GetValue(ordinal)) == null;
            return result;
        }

        public void Reset()
        {
            this.inner.Reset();
        }

        public ConnectionSettings5[] GetColumns()
        {
            ConnectionSettings5[] result = this.inner.GetColumns();
            return result;
        }

        public object GetValue(int ordinal)
        {
            object value = this.inner.GetValue(ordinal);
            object result = this.ToFiniteValue(value);
            return result;
        }

        public object GetValueAt(int ordinal, int dataType)
        {
            object value = this.inner.GetValueAt(ordinal, dataType);
            // The requested type is applied by the wrapped set first, so only a double or float it
            // returns is filtered.
            object result = this.ToFiniteValue(value);
            return result;
        }

        public int GetFieldCount()
        {
            int result = this.inner.GetFieldCount();
            return result;
        }

        public int GetRecordCount()
        {
            int result = this.inner.GetRecordCount();
            return result;
        }

        public void SetCallback(IConnectionHandler handler)
        {
            this.inner.SetCallback(handler);
        }

        /// <summary>
        /// Only boxed double and float are checked; for example double.PositiveInfinity and
        /// float.NaN give null, 1.5 is returned as is, and null or any other type passes through
        /// unchanged.
        /// </summary>
        private object ToFiniteValue(object value)
        {
            if (value is double)
            {
                double number = (double)value;
                if (double.IsInfinity(number) || double.IsNaN(number))
                {
                    return null;
                }
            }
            else if (value is float)
            {
                float number = (float)value;
                if (float.IsInfinity(number) || float.IsNaN(number))
                {
                    return null;
                }
            }

            object result = value;
            return result;
        }
    }
}
