/*
 * Chains several row sets into one cursor, keeping the list of sets, the index of the current set
 * and a running row index. A forward or backward move is first tried on the current set. When that
 * set cannot move, the cursor walks to the neighbouring set and tries again until one moves or the
 * list runs out. Reads, column info and counts all go to the current set, and value reads are
 * refused until a move has succeeded. Failures inside the wrapped sets are mostly rethrown as
 * MetadataException with a mapped message.
 */
using System;
using System.Linq;

namespace QueryEngine
{
    class MultiResultSet : IRowSet
    {
        public void AddResultSet(IRowSet a)
        {
            // Null sets are rejected, so every entry the other methods index into is non-null.
            bool flag = (a == null);
            if (flag)
            {
                throw new MetadataException("MultipleResultSet", "The result set can be null");
            }
            resultSets.Add(a);
        }

        private IRowSet NextResultSet()
        {
            IRowSet result;
            // At the last set returns null without moving; otherwise ref_obj advances and the set
            // at the new index is returned, e.g. with r() at 3 and ref_obj 1, ref_obj becomes 2
            // and set 2 is returned.
            bool flag = (ref_obj + 1 >= resultSets.r());
            if (!flag)
            {
                SequenceView<IRowSet> view = this.resultSets;
                int num;
                ref_obj = (num = ref_obj) + 1;
                result = view.T(num + 1);
            }
            else
            {
                result = null;
            }
            return result;
        }

        private IRowSet PreviousResultSet()
        {
            IRowSet result;
            // At index 0 returns null; otherwise ref_obj drops by one and the set at the new index
            // is returned.
            bool flag = (ref_obj - 1 < 0);
            if (!flag)
            {
                SequenceView<IRowSet> view = this.resultSets;
                int num;
                ref_obj = (num = ref_obj) - 1;
                result = view.T(num - 1);
            }
            else
            {
                result = null;
            }
            return result;
        }
        public bool HasRows()
        {
            bool result;
            try
            {
                bool flag = resultSets.T(ref_obj).HasRows();
                // When the current set cannot step back, the previous set becomes current and is
                // asked instead, until one succeeds or none is left.
                while (!flag)
                {
                    IRowSet rowSet = PreviousResultSet();
                    if (rowSet == null)
                    {
                        break;
                    }
                    flag = rowSet.HasRows();
                }
                if (flag)
                {
                    // rowIndex changes only when some set actually moved.
                    rowIndex--;
                }
                result = flag;
            }
            catch (System.Exception exception)
            {
                throw new MetadataException("MultipleResultSet", ExceptionMapper.n(exception));
            }
            return result;
        }

        public bool IsAtEnd()
        {
            bool result;
            try
            {
                // With r() at 0 no set is touched; NextResultSet then returns null, so the result
                // is false.
                bool flag = resultSets.r() > 0 && resultSets.T(ref_obj).IsAtEnd();
                while (!flag)
                {
                    // ref_obj stays on the last set tried, even if that set could not advance
                    // either.
                    IRowSet rowSet = this.NextResultSet();
                    if (rowSet == null)
                    {
                        break;
                    }
                    flag = rowSet.IsAtEnd();
                }
                if (flag)
                {
                    rowIndex++;
                }
                result = flag;
            }
            catch (System.Exception exception)
            {
                throw new MetadataException("MultipleResultSet", ExceptionMapper.n(exception));
            }
            return result;
        }

        public bool MoveToIndex(int initial_ref_obj)
        {
            bool result;
            try
            {
                bool flag = resultSets.T(this.ref_obj).MoveToIndex(initial_ref_obj);
                bool flag2 = flag;
                if (flag2)
                {
                    // Only the current set judged the index; rowIndex takes the requested value as
                    // given.
                    rowIndex = initial_ref_obj;
                }
                result = flag;
            }
            catch (System.Exception exception)
            {
                throw new MetadataException("WrapperResultSet", ExceptionMapper.n(exception));
            }
            return result;
        }

        public void Reset()
        {
            try
            {
                // Each set is reset, but ref_obj and rowIndex keep their values.
                foreach (IRowSet rowSet in this.resultSets)
                {
                    rowSet.Reset();
                }
            }
            catch (System.Exception exception)
            {
                throw new MetadataException("WrapperResultSet", ExceptionMapper.n(exception));
            }
        }

        public ColumnInfo[] GetColumns()
        {
            ColumnInfo[] result;
            try
            {
                bool flag = resultSets.r() <= 0;
                if (flag)
                {
                    result = new ColumnInfo[0];
                }
                else
                {
                    result = this.resultSets.T(this.ref_obj).GetColumns();
                }
            }
            catch (System.Exception exception)
            {
                throw new MetadataException("WrapperResultSet", ExceptionMapper.n(exception));
            }
            return result;
        }

        public object GetValue(int initial_ref_obj)
        {
            // rowIndex is -1 before any successful move, so a read at that point is refused.
            bool flag = rowIndex == -1;
            if (flag) {
                throw new MetadataException("WrapperResultSet", ErrorFactory.G("You must iterate through the result set and check for the next row before reading from it."));
            }
            object result;
            try
            {
                result = this.resultSets.T(this.ref_obj).GetValue(initial_ref_obj);
            }
            catch (System.Exception exception)
            {
                throw new MetadataException("WrapperResultSet", ExceptionMapper.n(exception));
            }
            return result;
        }
        public object GetValueAt(int ordinal, int column_type)
        {
            bool flag = rowIndex == -1;
            if (flag)
            {
                throw new MetadataException("WrapperResultSet", ErrorFactory.G("You must iterate through the result set and check for the next row before reading from it."));
            }
            object result;
            try
            {
                result = resultSets.T(ref_obj).GetValueAt(ordinal, column_type);
            }
            catch (System.Exception exception)
            {
                throw new MetadataException("WrapperResultSet", ExceptionMapper.n(exception));
            }
            return result;
        }

        public int GetRowCount()
        {
            // The counts are not wrapped in try/catch, so failures from the current set propagate
            // unchanged.
            int result = resultSets.T(ref_obj).GetRowCount();
            return result;
        }

        public int GetColumnCount()
        {
            int result = resultSets.T(ref_obj).GetColumnCount();
            return result;
        }

        public void Accept(ICompletable context)
        {
        }

        private SequenceView<IRowSet> resultSets = new SequenceView<IRowSet>();
        /// <summary>
        /// Raised by IsAtEnd, lowered by HasRows and overwritten by MoveToIndex.
        /// </summary>
        private int rowIndex = -1;
        /// <summary>
        /// Index of the current set; it starts at 0 and changes only through NextResultSet and
        /// PreviousResultSet.
        /// </summary>
        private int ref_obj = 0;
    }
}
