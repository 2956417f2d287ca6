/*
 * Turns a pivot aggregate into a table-like source with one column per pivot value. The
 * constructor reads the pivot values and the count flag from the term's V() list. LoadColumns
 * builds the columns from the column of the first base key. SetContext creates a single
 * PivotRowCursor over those columns, and OpenCursor refills it from the last value of each row and
 * returns that same cursor every time.
 */
using System;

namespace QueryEngine {
    internal sealed class PivotAggregation : TableFunctionSource {
        private bool isCountAggregation;

        private ItemList<string> pivotValues;

        private PivotRowCursor cursor;

        public PivotAggregation(AggregateTerm pivot, IExpression pivotParent, ItemList<TableInfo> tables) : base(pivot.n(), pivotParent) {
            LoadPivotValues(pivot);
        }

        /// <summary>
        /// Entry 0 of V() selects the mode and entries 1 onward are the pivot values, so at least
        /// two entries are required. For example, three entries give two pivot values and later two
        /// columns.
        /// </summary>
        private void LoadPivotValues(AggregateTerm pivot) {
            if (pivot.V() == null || pivot.V()
                .fv() < 2) {
                throw new Exception("Wrong pivot data.");
            }
            pivotValues = new ItemList<string>();
            for (int i = 1; i < pivot.V()
                .fv(); i++) {
                Expression expression = (Expression)pivot.V()
                    .A(i);
                string text = expression.e();
                pivotValues.Add(text);
            }
            string text2 = ((Expression)pivot.V()
                .A(0)).e();
            // A marker name in entry 0 marks a count aggregation. The cursor then fills pivot
            // values absent from the map with RowFlags.j instead of RowFlags.x.
            isCountAggregation = IdentifierUtil.NamesEqual(text2, "_@@@PIVOT_COUNT_AGGREGATION@@@_");
        }

        public override void Swap(ExpressionNode2 parent, ExpressionNode2 child) {
            // A child named like one of the pivot values is ignored instead of being passed to the
            // base Swap.
            if (child != null) {
                foreach (string item in pivotValues.CreateEnumerator()) {
                    if (IdentifierUtil.NamesEqual(child.GetName(), item)) {
                        return;
                    }
                }
            }
            base.Swap(parent, child);
        }

        public override void SetContext(IQueryContext processInfo) {
            base.SetContext(processInfo);
            // The cursor pairs column i with pivot value i, so it takes GetColumns() together with
            // pivotValues in the same order.
            cursor = new PivotRowCursor(GetColumns(), pivotValues, isCountAggregation);
        }

        protected override void DescribeSchema(IQueryContext processInfo) {
        }

        protected override IColumnInfo[] LoadColumns() {
            IExpression[] aggregateParents = GetBaseKeys();
            if (aggregateParents == null || aggregateParents.Length < 1) {
                throw new Exception("Pivot column should be specified.");
            }
            // The first base key, read at its own weight, supplies the template column. Each pivot
            // value then gets a copy of its type and attributes, renamed to that value and placed
            // under this node's level and name.
            IColumnInfo pivotColumn = aggregateParents[0].GetRange(aggregateParents[0].GetWeight(), 0);
            IColumnInfo[] array = new IColumnInfo[pivotValues.CountItems()];
            int num = 0;
            foreach (string item in pivotValues.CreateEnumerator()) {
                IColumnInfo column = new ColumnDefinition3(GetLevel(), pivotColumn.mw(), pivotColumn.mK(), GetName(), GetName(), item, item, pivotColumn.mm(), pivotColumn.mX(), pivotColumn.mr(), pivotColumn.mv(), pivotColumn.mG(), pivotColumn.mN(), pivotColumn.mZ(), pivotColumn.Xa(), pivotColumn.XE(), pivotColumn.Xl(), pivotColumn.Xy(), pivotColumn.Xi(), null, null, null);
                array[num++] = column;
            }
            return array;
        }

        protected override DataReader OpenCursor(IRow row) {
            // The row's last entry is loaded into the one shared cursor, so a reader returned by
            // an earlier call now sees the new values.
            cursor.LoadRow(row.GetAt(row.Count - 1));
            DataReader result = cursor;
            return result;
        }

        protected override IValueNode ReadValue(DataReader dataReader, int columnNdx) {
            IValueNode value = (IValueNode)dataReader.GetValue(columnNdx);
            return value;
        }
    }
}
