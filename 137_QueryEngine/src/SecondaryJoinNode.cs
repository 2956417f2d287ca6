/*
 * Window aggregate that gathers pivot input into a map keyed by pivot value. Its accumulator gives
 * a group state a new ExpressionValueMap when the state's position lies at or past the row's end.
 * Each accumulated item is a pair of pivot value and value, and the value is appended to the
 * result row stored under that pivot value's key. PivotRowCursor.LoadRow reads maps of this shape.
 */
using System;

namespace QueryEngine {
    internal sealed class SecondaryJoinNode : WindowAggregate {
        public SecondaryJoinNode(AggregateTerm dataEngine, IExpression aggregationParent) : base(dataEngine, aggregationParent) {
        }

        protected override WindowAggregate.Accumulator CreateAccumulator(ExpressionNode2 n, IQueryContext processInfo) {
            WindowAggregate.Accumulator result = new SecondaryJoinIterator(n.GetRange(-1, 1), processInfo);
            return result;
        }

        private sealed class SecondaryJoinIterator : WindowAggregate.Accumulator {
            public SecondaryJoinIterator(IColumnInfo lookupTable, IQueryContext processInfo) : base(lookupTable, processInfo) {
            }

            public override CounterValue CreateState(IRow point, int position, bool isRequired) {
                CounterValue counter = base.CreateState(point, position, isRequired);
                // Only a state at or past the row's end gets a new map; otherwise the value from
                // the base state is kept.
                if (position >= point.Count) {
                    ExpressionValueMap map = new ExpressionValueMap(GetContext());
                    counter.SetValue(map);
                }
                CounterValue result = counter;
                return result;
            }

            public override IValueNode Accumulate(CounterValue groupPoint, IValueNode item, ItemList<IValueNode> items, int position, bool isRequired, int totalVisibleRowsCount) {
                // Entry 0 of the pair is the pivot value and entry 1 the value. The first value
                // for a pivot value creates its result row, and later values are added to the same
                // row. The state itself is returned, so the map remains the accumulated value.
                ExpressionKey pair = (ExpressionKey)item;
                IValueNode pivotValue = pair.Kb(0);
                IValueNode value = pair.Kb(1);
                IExpressionKey key = PivotRowCursor.WrapValue(pivotValue);
                ExpressionValueMap map = (ExpressionValueMap)groupPoint.GetValue();
                IExpressionValue subResult = map.Get(key);
                if (subResult == null) {
                    subResult = new ResultRow(0, true, key);
                    map.Put(key, subResult);
                }
                subResult.fb(value);
                IValueNode result = groupPoint;
                return result;
            }
        }
    }
}
