/*
 * Walks a flat string array of property rows as consecutive 19-value records, giving per-column
 * access to the current record and a boolean read of column 8.
 */
using System;

namespace Archiving
{
    internal class ColumnReader
    {
        private string[] values;

        private int offset;

        public ColumnReader(ConnectionPropertyBase source)
        {
            this.values = source.GetPropertyRows();
            // Starting one record before zero makes the first MoveNext land on offset 0; with 40
            // values, moves reach 0 and 19, then stop since 38 + 19 exceeds 40.
            this.offset = -19;
        }

        public bool MoveNext()
        {
            if (this.values == null)
            {
                return false;
            }
            int next = this.offset + 19;
            // A partial trailing record is never entered: moving needs next + 19 <= length.
            if (next + 19 > this.values.Length)
            {
                return false;
            }
            this.offset = next;
            return true;
        }

        public bool ReadFlag()
        {
            try
            {
                string value = this.GetValue(8);
                return StringUtil.ParseBool(value, true);
            }
            catch (System.Exception)
            {
                return true;
            }
        }

        public string GetValue(int index)
        {
            if (-1 < index && index < 19)
            {
                return this.values[this.offset + index];
            }
            return null;
        }
    }
}
