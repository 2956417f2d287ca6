/*
 * Carries the new table name for a RenameTable action. The string constructor wraps the name in a
 * QueryField, and SetNewTable can replace the name after construction.
 */
namespace QueryEngine {

	sealed class RenameTableAction : QueryNode {

		private QueryField newTable;

		public RenameTableAction(QueryField newName)
					: base(ActionKind.RenameTable, new ColumnList<ColumnDefinition2>(), false, false, false) {
			this.newTable = newName;
		}

		public RenameTableAction(string newName)
					: base(ActionKind.RenameTable, new ColumnList<ColumnDefinition2>(), false, false, false) {
			this.newTable = new QueryField(newName);
		}

		public QueryField GetNewTable() {
			return newTable;
		}

		public void SetNewTable(QueryField newName) {
			this.newTable = newName;
		}
	}
}
