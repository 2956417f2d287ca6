/*
 * Holds one batch method's fields as three parallel lists (ids, values, names) that share one
 * cursor. AddRow appends to all three lists, SetCursor picks a row, and the getters and setters
 * then act on that row.
 */
using System;

namespace DataProvider {
    internal class BatchMethodEntry: System.ICloneable {
        private ValueList ids = new ValueList();
        private ValueList values = new ValueList();
        private ValueList names = new ValueList();
        private int cursor;

        public BatchMethodEntry() {
            cursor = 0;
        }

        public int GetFieldCount() {
            int result = ids.GetCount();

            return result;
        }

        public string GetIdValue() {
            string result = ids.GetItem(cursor);

            return result;
        }

        public string GetValueText() {
            string result = values.GetItem(cursor);

            return result;
        }

        public string GetNameText() {
            string result = this.names.GetItem(cursor);

            return result;
        }

        /// <summary>
        /// Appends to all three lists together so they keep the same length and one cursor index is
        /// valid in each.
        /// </summary>
        public void AddRow(int row) {
            ids.AddNumber(row);
            values.AddNumber(row);
            this.names.AddNumber(row);
        }

        /// <summary>
        /// The position is not range-checked here; it must fall within the rows added by AddRow
        /// before any getter or setter uses it.
        /// </summary>
        public void SetCursor(int position) {
            cursor = position;
        }

        public void SetId(string id) {
            ids.SetItem(cursor, id);
        }

        public void SetValue(string value) {
            values.SetItem(cursor, value);
        }

        /// <summary>
        /// MemberwiseClone copies the cursor but shares the three list objects, so rows added or
        /// set through the clone also appear in the original.
        /// </summary>
        public object Clone() {
            object result = this.MemberwiseClone();

            return result;
        }
    }
}
