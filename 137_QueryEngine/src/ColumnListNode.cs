/*
 * Schema node for a plain column list, with unique, keyed and descending all false.
 */
namespace QueryEngine {
	internal sealed class ColumnListNode : SchemaNode2 {
		public ColumnListNode(NodeList<ColumnDefinition> columns) : base(ColumnCategory.ColumnList, columns, false, false, false) {
		}
	}
}
