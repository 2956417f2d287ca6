/*
 * Abstract base for node operations. Each one keeps a Scope code and an optional column list, both
 * set once through the subclass constructor.
 */
namespace QueryEngine {
	internal abstract class NodeOperation {
		private readonly Scope code;
		private readonly ColumnList<ColumnBase> items;

		protected NodeOperation(Scope code, ColumnList<ColumnBase> items) {
			this.code = code;
			this.items = items;
		}

		public Scope GetCode() {
			Scope result = code;
			return result;
		}

		public ColumnList<ColumnBase> GetItems() {
			ColumnList<ColumnBase> result = items;
			return result;
		}
	}
}
