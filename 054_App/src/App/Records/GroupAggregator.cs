/*
 * Groups values by key. GroupAggregator creates a GroupState accumulator for each frame.
 * GroupState.UpdateGroup splits each incoming pair into a key and an item, creates an
 * AggregateSlot the first time a key appears, and feeds the item to that key's slot. BuildRow
 * attaches a new GroupMap to the group only when index is not below rows.Count.
 */
namespace App.Records
{
    internal sealed class GroupAggregator
        : AggregatorBase
    {

        public GroupAggregator(SystemColumn column, ExecutionOptions options)
          : base(column, options)
        {
        }

        protected override Accumulator CreateAccumulator(Frame frame, Projection projection)
        {
            Accumulator accumulator = new GroupState(frame.Rw(-1, 1), projection);
            return accumulator;
        }

        private sealed class GroupState : Accumulator
        {

            public GroupState(ColumnInfo column, Projection projection)
              : base(column, projection)
            {
            }

            public override Group BuildRow(RowSet2 rows, int index, bool flag)
            {
                Group group = base.BuildRow(rows, index, flag);

                // With rows.Count 3, index 3 gives false, so a new GroupMap is attached; index 2
                // leaves the group as the base built it.
                bool hasMore = rows.Count > index;
                if (!hasMore)
                {
                    GroupMap map = new GroupMap(this.x());
                    group.Bd(map);
                }

                return group;
            }

            public override Value UpdateGroup(Group group, Value value)
            {
                // Throws InvalidCastException unless value is a ValuePair; element 0 is the key
                // and element 1 the item.
                ValuePair pair = (ValuePair)value;

                Value keyValue = pair.LL(0);
                Value item = pair.LL(1);

                GroupKey key = KeyFactory.b(keyValue);

                GroupMap map = (GroupMap)group.fy();

                IAggregate aggregate;
                // A repeated key reuses its existing slot instead of replacing it.
                if (!map.ContainsKey(key))
                {
                    aggregate = new AggregateSlot(0, true, key);
                    map.yk(key, aggregate);
                }
                else
                {
                    aggregate = map.fV(key);
                }

                aggregate.jQ(item);

                // Returns the group itself, not the slot.
                Value result = group;
                return result;
            }
        }
    }
}
