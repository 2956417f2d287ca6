/*
 * Groups incoming pairs by key: each pair's first element becomes a group key and its second
 * element goes to that key's accumulator. The accumulators live in a GroupTable that
 * AppendMissingGroup attaches to a batch, and AccumulateValue then reads that table back from the
 * batch.
 */
namespace SalesforceConnector {
    internal sealed class GroupByOperator : StreamOperator {
        
        public GroupByOperator(ColumnRef column, ComponentOptions options) : 
                base(column, options) {
        }
        
        protected override StreamOperator.OperatorState CreateState(RowSource source, ExecutionScope scope) {
            // The state receives the descriptor obtained from the source, together with the
            // execution scope.
            StreamOperator.OperatorState re = new GroupByState(source.hN(-1, 1), scope);
            return re;
        }
        
        private sealed class GroupByState : StreamOperator.OperatorState {
            
            public GroupByState(ColumnDescriptor descriptor, ExecutionScope scope) : 
                    base(descriptor, scope) {
            }
            
            public override RowBatch AppendMissingGroup(RowCollection rows, int index, bool isFinal) {
                RowBatch batch = base.AppendMissingGroup(rows, index, isFinal);
                GroupTable table;
                RowBatch result;
                // A new GroupTable is attached only when index has reached the end of rows, for
                // example 3 rows with index 3; with index 1 the batch is returned unchanged.
                bool hasMoreRows = (rows.Count > index);
                if ((hasMoreRows == false)) {
                    table = new GroupTable(this.p());
                    batch.FC(table);
                }
                result = batch;
                return result;
            }
            
            public override Value AccumulateValue(RowBatch batch, Value value) {
                // The cast assumes every accumulated value is a two-element pair.
                PairRecord pair = ((PairRecord)((object)(value)));
                Value keyValue = pair.lM(0);
                Value itemValue = pair.lM(1);
                GroupKey key = KeyExtractor.U(keyValue);
                GroupTable table = ((GroupTable)(batch.DC()));
                GroupAccumulator accumulator;
                Value result;
                // The first item seen for a key creates and registers its accumulator, and later
                // items with an equal key reuse it.
                bool hasKey = table.ContainsKey(key);
                if ((hasKey == false)) {
                    accumulator = new KeyedAccumulator(0, true, key);
                    table.MY(key, accumulator);
                }
                else {
                    accumulator = table.rh(key);
                }
                accumulator.PN(itemValue);
                // The batch itself is returned, so the table carries forward to the next call.
                result = batch;
                return result;
            }
        }
    }
}
