/*
 * Primary key node: always keyed, never unique, with descending order set by the caller.
 */
namespace QueryEngine {
	internal sealed class PrimaryKeyNode : SchemaNode2 {
		public PrimaryKeyNode(NodeList<ColumnDefinition> columns, bool descending) : base(ColumnCategory.PrimaryKey, columns, false, true, descending) {
		}
	}
}
