/*
 * Supplies row containers used during query evaluation. ValueRow is a value list with a lock flag
 * and an owning node sequence, and CloneRow copies both. RowSet is a hash set of rows built from
 * query results, with each value typed from its column and collated by the binder. Whether a row
 * is new is judged by the set's equality, seen as a change in Count. NoOpPolicy gives fixed
 * answers to every policy question.
 */
using System.Collections;
using System.Collections.Generic;



namespace ConnectionProperties {
    internal class ValueRow : ValueRowBase, INodeListWithFlags, IRowValue, IList<IValueNode>
	{
        private INodeSequence owner;
        private bool locked;


        public ValueRow(int capacity, bool isLocked, INodeSequence rowOwner) : base(capacity) { locked = isLocked; owner = rowOwner; }
        private ValueRow(ValueRow other) : base(other) { locked = other.locked; owner = other.owner; }

        
        public bool IsLocked()
        {
            return locked;
        }


        public void Unlock()
        {
            locked = false;
        }


        public INodeSequence GetOwner()
        {
            return owner;
        }


        protected override ValueRowBase CloneRow()
        {
            return new ValueRow(this);
        }
    }


	internal sealed class RowSet : HashSet<IRowValue>
	{
        private IBinder binder;


        public RowSet(IBinder value) {
            binder = value;
        }


        private RowValues BuildRow(QueryResult queryResult, int[] mask) {

            ColumnInfo[] columns = queryResult.GetColumns();
            RowValues row = new RowValues(binder);
            // Capacity is reserved up front only without a mask, because a mask may drop columns.
            if (mask == null) { row.EnsureCapacity(columns.Length); }

            for (int i = 0; i < columns.Length; i++) {
                // A zero in the mask drops that column; columns beyond the mask's length are kept.
                // For example, mask {1,0} on three columns keeps columns 0 and 2.
                if (mask != null && i < mask.Length && mask[i] == 0) { continue; }

                IValueNode value = new ScalarValue(queryResult.GetValue(i), columns[i].GetDataType(), binder.GetCollation());
                row.Append(value);
            }

            return row;
        }


        //append and return if insertion passed
        private bool TryAppend(RowValues row)
        {
            // Count grows only when no equal row was already in the set, so the comparison reports
            // whether the add took place.
            int before = Count;
            Add(row);
            return before < Count;
        }


        // create and append, no care about duplicates
        internal IRowValue CreateRow(QueryResult queryResult)
        {
            // The row is only built, with every column; it is not added to this set.
            return BuildRow(queryResult, null);
        }


        // create and append if not duplicate
        internal IRowValue CreateRowIfNew(QueryResult queryResult, int[] mask)
        {
            RowValues row = BuildRow(queryResult, mask);
            // Duplicates are judged on the masked projection, and that projection is what the set
            // stores. When a mask is given, the caller gets a freshly built full row; on a
            // duplicate it gets null. For example, with mask {1,0}, two results that share column
            // 0 but differ in column 1 give null on the second.
            return TryAppend(row) ? mask == null ? row : BuildRow(queryResult, null) : null;
        }


        // append if not duplicate
        internal bool AddRowValues(IRowValue values)
        {
            RowValues row;
            // Rows of any other IRowValue type are first copied into a RowValues, so they are
            // compared with the same row type as existing entries.
            if (values is RowValues) { row = (RowValues)values; }
            else { row = new RowValues(binder); foreach (IValueNode value in values) { row.Add(value); } }

            return TryAppend(row);
        }
    }


    internal class NoOpPolicy : IPolicy
    {
        public bool IsTrue()
        {
            return true;
        }

        public IRowValue GetNull()
        {
            return null;
        }

        public bool Accepts(IRowValue row, bool strict, bool skip)
        {
            return false;
        }

        public bool IsEnabled()
        {
            return true;
        }
    }

}
