/*
 * Abstract base for the scan, order, join and expression nodes. It keeps the node's ActionKind, a
 * column list, and the outer, reversed and final flags. The kind and the flags are fixed at
 * construction, while SetItems can replace the item list later. The short constructor starts with
 * an empty list and all flags false.
 */
namespace QueryEngine {
	internal abstract class QueryNode : QueryNodeBase {
		protected readonly ActionKind kind;
		protected readonly bool isOuter;
		protected readonly bool isReversed;
		protected readonly bool isFinal;

		protected ColumnList<ColumnDefinition2> items;

		protected QueryNode(ActionKind kind, ColumnList<ColumnDefinition2> items, bool outer, bool reversed, bool final) {
			this.kind = kind;
			this.items = items;
			isOuter = outer;
			isReversed = reversed;
			isFinal = final;
		}

		protected QueryNode(ActionKind kind) : this(kind, new ColumnList<ColumnDefinition2>(), false, false, false) {
		}

		public ColumnList<ColumnDefinition2> GetItems() {
			ColumnList<ColumnDefinition2> result = items;
			return result;
		}

		public bool IsOuter() {
			bool result = isOuter;
			return result;
		}

		public bool IsFinal() {
			bool result = isFinal;
			return result;
		}

		public bool IsReversed() {
			bool result = isReversed;
			return result;
		}

		public ActionKind GetKind() {
			ActionKind result = kind;
			return result;
		}

		public void SetItems(ColumnList<ColumnDefinition2> items) {
			this.items = items;
		}
	}
}
