/*
 * Groups incoming two-column rows by key while aggregating. TrackingCollector plugs a
 * TrackingEntry accumulator into the AggregateExpression machinery. CreateState attaches a
 * RowDictionary to the per-group state. AccumulateValue then files each row's second item under an
 * index built from its first item. Equal keys share one ValueList2 entry in that dictionary.
 */
using System.Data;
using System.Resources;
using System.Xml.Serialization;
using System.Management;

namespace QueryEngine
{
    internal sealed class TrackingCollector : AggregateExpression
    {
        public TrackingCollector(RoutineReference routine, IRelation relation) : base(routine, relation)
        {
        }
        protected override AggregateExpression.Accumulator CreateAccumulator(ColumnRef2 column, ComparerSource comparer)
        {
            AggregateExpression.Accumulator accumulator = new TrackingCollector.TrackingEntry(column.GetMetadata(-1, 1), comparer);
            return accumulator;
        }
        private sealed class TrackingEntry : AggregateExpression.Accumulator
        {
            public TrackingEntry(ColumnMetadata metadata, ComparerSource comparer) : base(metadata, comparer)
            {
            }
            public override CountingValue CreateState(IRowVisitor visitor, int index, bool flag)
            {
                CountingValue state = base.CreateState(visitor, index, flag);
                RowDictionary dictionary;
                CountingValue result;
                // AccumulateValue casts the state to RowDictionary. A dictionary is attached here
                // only when visitor.Count is at most index; otherwise the base state is returned
                // unchanged.
                bool hasEntry = visitor.Count > index;
                if (!hasEntry)
                {
                    dictionary = new RowDictionary(this.GetContext());
                    state.SetState(dictionary);
                }

                result = state;
                return result;
            }
            public override IValue AccumulateValue(CountingValue state, IValue value)
            {
                // Each value must be a RowSet, or the cast throws. Item 0 is the grouping key and
                // item 1 is the value to collect.
                RowSet row = (RowSet) value;
                IValue keyValue = row.GetItem(0);
                IValue itemValue = row.GetItem(1);
                IRowSetView key = PivotResultSet.CreateIndex(keyValue);
                RowDictionary dictionary = (RowDictionary) state.GetState();
                IRowKey entry;
                IValue result;
                // The first row with a key creates its list, seeded with the key. So rows (a,1)
                // and (a,3) both add to the single entry for a.
                bool found = dictionary.ContainsKey(key);
                if (!found)
                {
                    entry = new ValueList2(0, true, key);
                    dictionary.AddIfAbsent(key, entry);
                }
                else
                {
                    entry = dictionary.GetValue(key);
                }

                entry.Add(itemValue);
                // The same state object is returned, so later calls keep adding to this
                // dictionary.
                result = state;
                return result;
            }
        }
    }
}
