/*
 * Base for schema nodes: a category plus unique, keyed and descending flags, all fixed at
 * construction, and a column list that SetColumns can replace later.
 */
namespace QueryEngine {
	internal abstract class SchemaNode2 : NodeBase {
		protected readonly ColumnCategory kind;
		protected readonly bool unique;
		protected readonly bool keyed;
		protected readonly bool descending;
		protected NodeList<ColumnDefinition> columns;

		protected SchemaNode2(ColumnCategory kind, NodeList<ColumnDefinition> columns, bool unique, bool keyed, bool descending) {
			this.kind = kind;
			this.columns = columns;
			this.unique = unique;
			this.keyed = keyed;
			this.descending = descending;
		}

		/// <summary>
		/// Used by nodes that carry other data: they get an empty column list and all flags false.
		/// </summary>
		protected SchemaNode2(ColumnCategory kind) : this(kind, new NodeList<ColumnDefinition>(), false, false, false) {
		}

		public NodeList<ColumnDefinition> GetColumns() {
			NodeList<ColumnDefinition> result = this.columns;
			return result;
		}

		public bool IsUnique() {
			bool result = this.unique;
			return result;
		}

		public bool IsDescending() {
			bool result = this.descending;
			return result;
		}

		public bool IsKeyed() {
			bool result = this.keyed;
			return result;
		}

		public ColumnCategory GetKind() {
			ColumnCategory result = this.kind;
			return result;
		}

		/// <summary>
		/// Replaces the list reference; kind and flags stay unchanged.
		/// </summary>
		public void SetColumns(NodeList<ColumnDefinition> columns) {
			this.columns = columns;
		}
	}
}
