/*
 * Foreign key constraint node: its columns go to the NodeOperation base under Scope.ForeignKey,
 * and the owner QueryField is kept and returned by GetTable.
 */
namespace QueryEngine {
	class ReferenceConstraint : NodeOperation {

		private ColumnList<ColumnBase> columns;
		private readonly QueryField table;

		public ReferenceConstraint(ColumnList<ColumnBase> columns, QueryField owner) : base(Scope.ForeignKey, columns) {
			this.table = owner;
		}

		public void SetColumns(ColumnList<ColumnBase> column) {
			columns = column;
		}

		public ColumnList<ColumnBase> GetColumns() {
			return columns;
		}

		public QueryField GetTable() {
			return table;
		}
	}
}
