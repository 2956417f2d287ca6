/*
 * Leaves the first rows of a result untouched and, once that allowance is used up, replaces string
 * values of columns without the AllowBatch flag with a fixed trial notice cut to the column's
 * size.
 */
using System;

namespace DataProvider
{
    internal sealed class TrialVersionAdapter : ForwardingAccessor
    {
        private int freeRows;

        public TrialVersionAdapter(ResultSet inner, int rows) : base(inner)
        {
            freeRows = rows;
        }

        /// <summary>
        /// Each call uses up one free row until the count reaches 0; the row movement itself is
        /// always delegated.
        /// </summary>
        public override bool HasPreviousRow()
        {
            bool remaining = freeRows > 0;
            if (remaining)
            {
                freeRows--;
            }

            bool result = base.HasPreviousRow();
            return result;
        }

        public override object GetRawValue(int ordinal)
        {
            object value = base.GetRawValue(ordinal);
            bool skip = freeRows != 0 || !(value is string);

            if (!skip)
            {
                ConnectionSettings5[] columns = base.GetColumns();
                skip = columns == null || !(ordinal < columns.Length);
                if (!skip)
                {
                    ConnectionSettings5 column = columns[ordinal];
                    skip = column.AllowBatch();
                    if (!skip)
                    {
                        value = "N/A-Trial Version";
                        // The notice is 17 characters, so a column whose GetRetryCount is 10 gets
                        // its first 10 characters, and columns of 17 or more get it whole.
                        skip = column.GetRetryCount() >= "N/A-Trial Version".Length;
                        if (!skip)
                        {
                            value = "N/A-Trial Version".Substring(0, column.GetRetryCount());
                        }
                    }
                }
            }

            object result = value;

            return result;
        }
    }
}
