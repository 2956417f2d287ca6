/*
 * Wraps a source cursor with a row sink. GetColumns runs the sink's Transform once and caches its
 * column array, falling back to the source columns when W stays null. MoveNext copies each source
 * row into a reused buffer and calls TransformFirst. It then returns that row, or the rows the
 * sink put in Context.p one at a time, before reading the next source row; an empty array drops
 * the source row. Only forward movement is supported, since MovePrevious and MoveAbsolute always
 * return false.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// Transform class
    /// </summary>
    internal sealed class TransformResultSet : IRecordCursor
    {
        private CommandText statement;
        private IRowSink Transform { get; set; }
        private IRecordCursor Source { get; set; }
        private ColumnInfo[] Columns { get; set; }
        private Xh[] PendingRows { get; set; }
        private Xd Context { get; set; }
        /// <summary>
        /// A single array sized to the source column count. ReadRow overwrites it for every row, so
        /// values must be read before the next MoveNext.
        /// </summary>
        private object[] rowValues = null;
        private int pendingIndex;
        private Xh CurrentRow { get; set; }

        /// <summary>
        /// Initializes a new instance of the TransformResultSet class.
        /// </summary>
        public TransformResultSet(IRowSink p0, CommandText p1, IRecordCursor p2)
        {
            statement = p1;
            Transform = p0;
            Source = p2;
            Context = new Xd(statement, Source.GetColumns());
            rowValues = new object[Source.GetColumns().Length];
        }

        public bool MovePrevious() { bool val = false; return val; }

        public bool MoveNext()
        {
            CurrentRow = null;

            if (PendingRows != null)
            {
                // The index is incremented before the test. With three pending rows, index 0 was
                // served when the array was set, the next calls serve 1 and 2, and the fourth call
                // clears the array and reads the source.
                if ((pendingIndex = pendingIndex + 1) < PendingRows.Length)
                {
                    CurrentRow = PendingRows[pendingIndex];
                    return true;
                }
                PendingRows = null;
                pendingIndex = -1;
            }

            if (Source.MoveNext())
            {
                // The Xh is created once, then refilled for each row.
                if (Context.P == null)
                {
                    Context.P = new Xh(ReadRow());
                }
                else
                {
                    Context.P.N = ReadRow();
                }

                Transform.TransformFirst(Context);
                // A null p means the sink left the row as is, so the buffered row itself is
                // returned.
                if (Context.p == null)
                {
                    CurrentRow = Context.P;
                    return true;
                }

                // An empty array skips this source row and moves to the next one.
                if (Context.p.Length == 0)
                {
                    return this.MoveNext();
                }

                PendingRows = Context.p;
                pendingIndex = 0;
                CurrentRow = PendingRows[0];
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool MoveAbsolute(int p0) { bool val = false; return val; }

        public void Close()
        {
            Source.Close();
        }

        public ColumnInfo[] GetColumns()
        {
            ColumnInfo[] val;
            if (this.Columns == null)
            {
                // Transform runs only on the first call, and every later call returns the cached
                // array.
                Transform.Transform(Context);
                this.Columns = Context.W == null ? Source.GetColumns() : Context.W;
            }
            val = this.Columns;

            return val;
        }

        /// <summary>
        /// CurrentRow is null before the first MoveNext and after MoveNext returns false.
        /// </summary>
        public object GetValue(int p0)
        {
            object val = CurrentRow.N[p0];
            return val;
        }

        public object GetTypedValue(int p0, int p1)
        {
            throw new System.Exception("Not support in transform.");
        }

        public int GetColumnCount()
        {
            // Any failure while resolving the columns is reported as a count of 0.
            try
            {
                return this.GetColumns().Length;
            }
            catch (System.Exception exce)
            {
                return 0;
            }
        }

        public int GetResultIndex()
        {
            int val = Source.GetResultIndex();
            return val;
        }

        public void SetOptions(FilterSpec p0) { }

        private object[] ReadRow()
        {
            int len = rowValues.Length;
            for (var i = 0; i < len; i++)
            {
                this.rowValues[i] = Source.GetValue(i);
            }
            var val = rowValues;
            return val;
        }

    }
}
