/*
 * Base for parse-tree nodes, requiring value access, cloning and copying node state.
 */
namespace QueryRewriting {
	public abstract class SchemaNode : ColumnTarget {
		public abstract bool HasValue();

		public abstract LiteralValue GetSqlValue();

		public abstract object Clone();

		protected abstract void CopyNodeFrom(SchemaNode node);

		protected SchemaNode() {
		}
	}
}
