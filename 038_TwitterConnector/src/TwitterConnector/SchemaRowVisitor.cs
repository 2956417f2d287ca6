/*
 * Builds one column configuration per visited column node, pairing nodes with column mappings in
 * visit order through a shared index; other visits do nothing.
 */
namespace TwitterConnector {
	internal sealed class SchemaRowVisitor : ISchemaVisitor {
		private ConnectionBase connection;
		private ColumnMapping[] columnMappings;
		private int index;

		public SchemaRowVisitor(ConnectionBase connection, ColumnMapping[] columnMappings) {
			this.connection = connection;
			this.columnMappings = columnMappings;
			index = 0;
		}
		public void VisitUnsupported(IQueryNode node) {
		}
		public void VisitColumn(INodeItem node) {
			// The returned sizes must hold at least three entries.
			int[] sizes = SchemaBuilder.parseFiles(columnMappings[index].TypeName, "0", "0");
			var config = new ColumnNode(new ColumnDefinition(-1, "", "", "", "", columnMappings[index].Name, columnMappings[index].TypeName, sizes[0], sizes[1], sizes[2], SchemaBuilder.getTypeDefault(columnMappings[index].TypeName, ""), false, false, false, true, true, false, false, (string)null, (string)null, (ConnectionPropertySet)null));
			node.accept(config);
			config.IsReadOnly = false;
			config.HasFormula = false;
			config.ColumnName = columnMappings[index].Name;
			// Aliased items are read-only only when their mapping has no expression.
			if(node is IAliasedItem) {
				config.SourceValue = ((IAliasedItem)node).GetSourceValue();
				config.IsReadOnly = columnMappings[index].Expression == null;
			}
			if(node is IFilterFunction) {
				config.Formula = FilterTranslator.Translate(connection, null, (IFilterFunction)node, null, null, "Disable");
				config.HasFormula = true;
			}
			// Runs after the filter branch, so a mapping expression replaces any translated filter
			// formula.
			if(columnMappings[index].Expression != null) {
				config.Formula = columnMappings[index].Expression;
				config.HasFormula = true;
			}
			// Each visited column consumes one mapping, so the array needs at least as many
			// entries as columns.
			index++;
		}
		public void VisitIndex(MetadataQueryContext context) {
		}
		public void VisitForeignKey(ITableNameRef tableName) {
		}
	}
}
