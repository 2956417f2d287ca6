/*
 * Foreign key schema node that starts with an empty column list and records an owning table.
 */
namespace QueryEngine {
	internal class ForeignKeyNode : SchemaNode2 {
		private readonly TableInfo table;

		public ForeignKeyNode(TableInfo table) : base(ColumnCategory.ForeignKey) {
			this.table = table;
		}

		public TableInfo GetOwner() {
			TableInfo result = this.table;
			return result;
		}
	}
}
