/*
 * Schema node of kind UniqueKey that stores two column expression lists and a table.
 */
namespace QueryEngine {
	internal class UniqueKeyNode : SchemaNode2 {
		private readonly TableInfo table;
		private readonly NodeList<Expression> leftColumns;
		private readonly NodeList<Expression> rightColumns;

		/// <summary>
		/// The parameter order is left columns, table, right columns; the base column list stays
		/// empty.
		/// </summary>
		public UniqueKeyNode(NodeList<Expression> leftColumns, TableInfo table, NodeList<Expression> rightColumns) : base(ColumnCategory.UniqueKey) {
			this.leftColumns = leftColumns;
			this.table = table;
			this.rightColumns = rightColumns;
		}

		public NodeList<Expression> GetLeftColumns() {
			NodeList<Expression> result = this.leftColumns;
			return result;
		}

		public TableInfo GetTable() {
			TableInfo result = this.table;
			return result;
		}

		public NodeList<Expression> GetRightColumns() {
			NodeList<Expression> result = this.rightColumns;
			return result;
		}
	}
}
