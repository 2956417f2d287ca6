/*
 * Holds the old and new column of a rename-column action; the base is built with the RenameColumn
 * kind, an empty definition list and all flags false.
 */
namespace QueryEngine {

	sealed class RenameColumnSpec : QueryNode {

		private readonly ColumnBase oldColumn;
		private readonly ColumnBase newColumn;

		public RenameColumnSpec(ColumnBase oldName,
								ColumnBase newName) : base(ActionKind.RenameColumn, new ColumnList<ColumnDefinition2>(), false, false, false) {
			oldColumn = oldName;
			newColumn = newName;
		}

		public ColumnBase GetOldColumn() {
			return oldColumn;
		}

		public ColumnBase GetNewColumn() {
			return newColumn;
		}
	}
}
