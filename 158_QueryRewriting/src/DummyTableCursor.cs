/*
 * Serves a fixed virtual table named "#dummy" with one "id" column and a single row holding "1".
 * The table, columns and row are built once in the static constructor and shared by all instances,
 * while each instance keeps its own position. MoveNext yields the row once, Seek(-1) rewinds, and
 * backward movement is not supported.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// Virtual one-row table named #dummy with a single id column.
    /// </summary>
    internal class DummyTableCursor : DataReaderWrapper
    {
        private static TableInfo table;
        private static ColumnDescriptor[] columns;
        private static object[] rows;

        public static DummyTableCursor Create() { return new DummyTableCursor(); }
        public static TableInfo GetDummyTable() { return table; }
        static DummyTableCursor()
        {
            table = new TableInfo(null, null, "#dummy", "VIRTUAL TABLE", null, null, true, null);
            columns = new ColumnDescriptor[] { ErrorInfo.FromErrorData(0, "#dummy", "#dummy", "id", "id", new ColumnDescriptor("id", 16, 0)) };
            rows = new object[] { new object[] { "1" } };
        }

        public static bool IsDummyRef(MappingSpec a) { return IsDummyName(a.M()); }
        /// <summary>
        /// A name counts as a dummy reference when SqlHelpers.StartsWithHash accepts it.
        /// </summary>
        public static bool IsDummyName(String a) { return SqlHelpers.StartsWithHash(a); }

        public static DataReaderWrapper CreateCursor() { return Create(); }
        private int position = -1;
        public bool CanSeekBack() { return false; } // can't go back
        /// <summary>
        /// The first call moves position from -1 to 0 and is the only one that returns true. Later
        /// calls move it to 1, 2 and so on and return false until Seek(-1).
        /// </summary>
        public bool MoveNext() { return (position = position + 1) == 0; }
        public bool Seek(int dir)
        {
            if (dir == -1)
            {
                position = -1;
                return true;
            }
            return false;
        }
        public void Close() { return; }
        public ColumnDescriptor[] GetColumns() { return columns; }
        /// <summary>
        /// Ignores position: any index in range returns the single row's value, and any other index
        /// returns null.
        /// </summary>
        public object GetValue(int ndx) { return (ndx >= 0 && ndx < GetColumnCount()) ? ((object[])rows[0])[ndx] : null; }

        public object GetValueAt(int ndx, int index)
        {
            return (ndx >= 0 && ndx < GetColumnCount()) ? ((object[])rows[0])[ndx] : null;
        }

        public int GetColumnCount() { return columns.Length; }

        public int GetRowCount() { return -1; } // not in a set

        public void BindParameters(IHashSink cancel) { }
    }
}
