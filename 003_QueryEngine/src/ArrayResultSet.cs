/*
 * Holds in-memory rows with one shared column description and a cursor index that starts at -1.
 * IsAtEnd moves the cursor forward and HasRows moves it back, and each refuses to pass its
 * boundary. The value getters read the row at the cursor, so a move must succeed before a read
 * lands on a row.
 */
using System;

namespace QueryEngine
{
    class ArrayResultSet : IRowSet
    {
        private ColumnInfo[] columns;
        private ValueConverter converter;
        private ResultList<ObjectKindList> rows = new ResultList<ObjectKindList>();
        /// <summary>
        /// -1 is before the first row; a read at this point hands -1 to rows.Ru.
        /// </summary>
        private int position = -1;
        public ArrayResultSet(ColumnInfo[] a)
        {
            columns = a;
            converter = ValueConverter.Default;
        }
        public void AddRow(ObjectKindList a)
        {
            rows.Add(a);
        }
        public bool HasRows()
        {
            bool result;
            // At position 0 returns false without moving; otherwise the cursor steps back one,
            // e.g. 3 becomes 2 and true is returned.
            bool flag = position == 0;
            if (flag)
            {
                result = false;
            }
            else
            {
                position--;
                result = true;
            }
            return result;
        }
        public bool IsAtEnd()
        {
            bool result;
            // Stops when position equals rows.h() - 1; if that is 2, positions -1 through 1
            // advance by one and return true.
            bool flag = position == rows.h() - 1;
            if (flag)
            {
                result = false;
            }
            else
            {
                position++;
                result = true;
            }
            return result;
        }
        public bool MoveToIndex(int a)
        {
            // Only checks that a lies in 0 to position-1 and leaves position as it is, e.g. with
            // position 3, a=2 gives true and a=3 gives false.
            bool result = (a >= 0 && a < position);
            return result;
        }
        public void Reset()
        {
            // Discards the added rows as well as rewinding the cursor.
            position = -1;
            rows = new ResultList<ObjectKindList>();
        }
        public ColumnInfo[] GetColumns()
        {
            ColumnInfo[] result = columns;
            return result;
        }
        public object GetValue(int a)
        {
            object result = rows.Ru(position).I(a);
            return result;
        }
        public object GetValueAt(int a, int c)
        {
            object obj = rows.Ru(position).I(a);
            bool flag = obj == null;
            object result;
            int width;
            if (flag)
            {
                result = obj;
            }
            else
            {
                // A non-null value is converted only when the requested type c differs from the
                // column's Size(); it goes to the converter as a string along with the column's
                // Width().
                flag = (c != columns[a].Size());
                if (flag)
                {
                    width = columns[a].Width();
                    result = converter.ConvertValue(System.Convert.ToString(obj), c, width);
                }
                else
                {
                    result = obj;
                }
            }
            return result;
        }
        public int GetRowCount()
        {
            int result = rows.Ru(position).q();
            return result;
        }
        public int GetColumnCount()
        {
            // Always -1, whatever columns are held.
            int result = -1;
            return result;
        }
        public void Accept(ICompletable a)
        {
        }
    }
}
