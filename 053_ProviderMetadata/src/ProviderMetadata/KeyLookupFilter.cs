/*
 * Walks filter comparisons in one of two modes, chosen by the constructor. Built with a KeyedList,
 * it records each comparison that names a column under the lowercase column name. Built with a key
 * column and a value list, it replaces an IN comparison on that column with a filter parsed from
 * generated SQL. Every other node, and every node in recording mode, goes on to
 * base.ResolveFilter.
 */
namespace ProviderMetadata {
	internal sealed class KeyLookupFilter : FilterResolverBase {
		private string keyColumn;

		private string keyValues;

		private int keyCount;

		private KeyedList<string, FieldMapping> userKeyMap;

		public KeyLookupFilter(KeyedList<string, FieldMapping> userKeyMap) {
			this.userKeyMap = userKeyMap;
		}

		public KeyLookupFilter(string key, string keyValueList, int keyCount) {
			this.keyColumn = key;
			this.keyValues = keyValueList;
			this.keyCount = keyCount;
		}

		protected override FilterNode ResolveFilter(FilterNode node) {
			if (node is ComparisonNode) {
				ComparisonNode comparisonNode = (ComparisonNode) node;
				ColumnDataType comparison = comparisonNode.V();
				string columnName = null;
				string value = null;
				// Three shapes yield a column: a column on the left with a non-ValueNode right
				// side, the mirror of that, and a column on the left with a ValueNode right side.
				// In the last shape a value is kept only when ConnectorUtil.i collects exactly
				// one; in the first two, only when the operand's pH() is true.
				if (comparisonNode.t() is ColumnRefNode && !(comparisonNode.B() is ValueNode)) {
					columnName = ((ColumnRefNode) comparisonNode.t()).g();
					var operand = comparisonNode.B();
					if (operand.pH()) {
						value = operand.pc().i(null);
					}
				} else if (comparisonNode.B() is ColumnRefNode && !(comparisonNode.t() is ValueNode)) {
					columnName = ((ColumnRefNode) comparisonNode.B()).g();
					var operand = comparisonNode.t();
					if (operand.pH()) {
						value = operand.pc().i(null);
					}
				} else if (comparisonNode.t() is ColumnRefNode && comparisonNode.B() is ValueNode) {
					columnName = ((ColumnRefNode) comparisonNode.t()).g();

                    var values = new ItemList<string>();
                    ConnectorUtil.i(comparisonNode, values, columnName, -1);

                    if (values.IE() == 1) {
                        value = values.rL(0);
                    }
				}

				if (userKeyMap != null) {
					if (columnName != null) {
						FieldMapping mapping = new FieldMapping();
						mapping.SetName(columnName);
						mapping.SetValue(value);
						mapping.SetOperator(comparison);

						// The value may still be null here, so an entry can carry only a column
						// name and an operator.
						userKeyMap.A(columnName.ToLower(), mapping);
					}
				} else {
					if (comparison == ColumnDataType.IN && StringHelper.hJ(columnName, keyColumn)) {
						if (keyCount > 0) {
							// With keyCount above 0, keyValues goes inside IN (...) as given.
							return SqlQuery.X("select * from t where [" + keyColumn + "] IN (" + keyValues + ")").K().pv();
						} else {
							// Otherwise the filter is a single equality, with single quotes
							// doubled and a null keyValues taken as empty; for example, key Id
							// with O'Neil gives select * from t where [Id]='O''Neil'.
							return SqlQuery.X("select * from t where [" + keyColumn + "]='" + (keyValues ?? "").Replace("'", "''") + "'").K().pv();
						}
					}
				}
			}

			return base.ResolveFilter(node);
		}
	}
}
