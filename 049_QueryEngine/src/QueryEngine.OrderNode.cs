/*
 * An Order-kind query node over the given column list, with all flags false.
 */
namespace QueryEngine {
	internal sealed class OrderNode : QueryNode {
		public OrderNode(ColumnList<ColumnDefinition2> items) : base(ActionKind.Order, items, false, false, false) {
		}
	}
}
