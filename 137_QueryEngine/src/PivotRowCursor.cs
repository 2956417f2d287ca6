/*
 * Presents one pivoted row as a single-row reader. The constructor builds one lookup key per
 * column from the pivot values. LoadRow fills the column values from a map of keys to result rows
 * and rewinds. HasRows then reports one row, and GetValue returns the loaded values by column.
 */
namespace QueryEngine {
    internal sealed class PivotRowCursor : DataReader {
        private IColumnInfo[] columns;

        private IValueNode[] values;

        private IExpressionKey[] keys;

        private bool isCount;

        /// <summary>
        /// Used both here and by SecondaryJoinNode when it fills the map, so lookups and stored
        /// entries go through keys of the same shape.
        /// </summary>
        public static IExpressionKey WrapValue(IValueNode value) {
            IExpressionKey key = IJoinRowSet.n(true, "", null, new int[1]
            {
                1
            }, new int[1]
            {
                1
            });
            key.fb(value);
            IExpressionKey result = key;
            return result;
        }

        private int position = -1;

        public PivotRowCursor(IColumnInfo[] iterationColumnsArrayList, ItemList<string> pivotValues, bool isPivotCount) {
            columns = iterationColumnsArrayList;
            values = new IValueNode[columns.Length];
            keys = new IExpressionKey[columns.Length];
            // Column i pairs with pivot value i, so pivotValues must hold at least as many entries
            // as there are columns.
            for (int i = 0; i < columns.Length; i++) {
                keys[i] = WrapValue(new IntegerConstant((object)pivotValues.GetAt(i), 16, false));
            }
            isCount = isPivotCount;
        }

        public void LoadRow(IValueNode point) {
            ExpressionValueMap map = (ExpressionValueMap)point.GetValue();
            for (int i = 0; i < columns.Length; i++) {
                // A pivot value present in the map gets entry 0 of its result row; an absent one
                // gets RowFlags.j in count mode and RowFlags.x otherwise.
                if (map.ContainsKey(keys[i])) {
                    values[i] = map.Get(keys[i])
                        .Kb(0);
                } else {
                    values[i] = (isCount ? ((IValueNode)RowFlags.j) : ((IValueNode)RowFlags.x));
                }
            }
            // Rewinding lets HasRows report the newly loaded row.
            position = -1;
        }

        /// <summary>
        /// Always reports no further rows; the single row is exposed through HasRows instead.
        /// </summary>
        public bool Read() {
            return false;
        }

        /// <summary>
        /// Returns true once after each LoadRow or IsNull(-1), moving position from -1 to 0, and
        /// false after that.
        /// </summary>
        public bool HasRows() {
            if (position + 1 > 0) {
                return false;
            }
            position++;
            return true;
        }

        public bool IsNull(int index) {
            // Index -1 also serves as a rewind request; any other index is never reported as null.
            if (index == -1) {
                position = -1;
                return true;
            }
            return false;
        }

        public void Close() {
        }

        public IColumnInfo[] GetColumns() {
            IColumnInfo[] result = columns;
            return result;
        }

        public object GetValue(int columnNdx) {
            // An out-of-range index gives null instead of throwing.
            if (columnNdx < 0 || columnNdx >= columns.Length) {
                return null;
            }
            return values[columnNdx];
        }

        public object GetMappedValue(int columnNdx, int mappedIndex) {
            object result = GetValue(columnNdx);
            return result;
        }

        public int FieldCount() {
            int result = columns.Length;
            return result;
        }

        public int RowCount() {
            return 0;
        }

        public void ApplyFilter(IVisitor2 selectListBuilder) {
        }
    }
}
