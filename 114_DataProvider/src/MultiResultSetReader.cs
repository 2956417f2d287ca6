/*
 * Cursor over the results of a CompositeStatement that passes each call to the cursor of the
 * statement now running. AdvanceResultSet moves the composite to its next statement, executes it
 * with the stored arguments and swaps in the new cursor. Once the sequence is exhausted, the
 * current cursor stays null. Most calls rewrap any exception as a MultipleResultSet
 * DataAccessException.
 */
namespace DataProvider
{
    using System;

    internal class MultiResultSetReader : IRecordCursor, IFlagged
    {
        private CompositeStatement statement;
        private IRecordCursor current;
        public MultiResultSetReader(CompositeStatement b, IRecordCursor d)
        {
            this.statement = b;
            this.current = d;
        }
        public bool AdvanceResultSet()
        {
            try
            {
                // Cleared first, so after the last statement or a failed step, MoveNext,
                // MoveAbsolute and MovePrevious return false. GetColumns then returns null,
                // GetColumnCount 0 and GetResultIndex -1.
                this.current = null;
                bool g = this.statement.ComputeCacheKey();
                if (!g) return false;
                StatementBase b = this.statement.GetSession();
                if (b == null)
                {
                    throw new DataAccessException("EvdeFenStatement", CacheErrors.T("No statement to execute."));
                }
                // Runs the next statement with the arguments stored on the composite; a null
                // cursor ends the sequence.
                IRecordCursor d = b.Execute(this.statement.GetArguments());
                if (d == null) return false;
                this.current = d;
                return true;
            }
            catch (System.Exception e)
            {
                // Every exception is rewrapped here, including the one raised above for a missing
                // statement.
                throw new DataAccessException("MultipleResultSet", ErrorMessages2.Y(e));
            }
        }
        public bool MovePrevious()
        {
            try
            {
                if (this.current != null)
                {
                    return this.current.MovePrevious();
                }
            }
            catch (System.Exception b)
            {
                throw new DataAccessException("MultipleResultSet", ErrorMessages2.Y(b));
            }
            return false;
        }
        public bool MoveNext()
        {
            try
            {
                if (this.current != null)
                {
                    return this.current.MoveNext();
                }
            }
            catch (System.Exception b)
            {
                throw new DataAccessException("MultipleResultSet", ErrorMessages2.Y(b));
            }
            return false;
        }
        public bool MoveAbsolute(int b)
        {
            try
            {
                if (this.current != null)
                {
                    return this.current.MoveAbsolute(b);
                }
            }
            catch (System.Exception d)
            {
                throw new DataAccessException("MultipleResultSet", ErrorMessages2.Y(d));
            }
            return false;
        }
        public void Close()
        {
            try
            {
                if (this.current != null)
                {
                    this.current.Close();
                }
            }
            catch (System.Exception b)
            {
                throw new DataAccessException("MultipleResultSet", ErrorMessages2.Y(b));
            }
        }
        public ColumnInfo[] GetColumns()
        {
            try
            {
                if (this.current != null)
                {
                    return this.current.GetColumns();
                }
            }
            catch (System.Exception b)
            {
                throw new DataAccessException("MultipleResultSet", ErrorMessages2.Y(b));
            }
            return null;
        }
        public object GetValue(int b)
        {
            try
            {
                return this.current.GetValue(b);
            }
            catch (System.Exception d)
            {
                throw new DataAccessException("MultipleResultSet", ErrorMessages2.Y(d));
            }
        }
        public object GetTypedValue(int b, int d)
        {
            try
            {
                return this.current.GetTypedValue(b, d);
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("MultipleResultSet", ErrorMessages2.Y(e));
            }
        }
        public int GetColumnCount()
        {
            if (this.current != null)
            {
                return this.current.GetColumnCount();
            }
            return 0;
        }
        public int GetResultIndex()
        {
            if (this.current != null)
            {
                return this.current.GetResultIndex();
            }
            return -1;
        }
        public void SetOptions(FilterSpec b)
        {
            this.current.SetOptions(b);
        }
        /// <summary>
        /// Returns the cursor of the statement now running, or null once the sequence has ended.
        /// </summary>
        public IRecordCursor GetInnerResult()
        {
            return this.current;
        }
    }
}
