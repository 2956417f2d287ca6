/*
 * A Scan-kind query node; reversed and outer pass through, and final is always false.
 */
namespace QueryEngine {
	internal sealed class ScanNode : QueryNode {
		public ScanNode(ColumnList<ColumnDefinition2> items, bool reversed, bool outer) : base(ActionKind.Scan, items, outer, reversed, false) {
		}
	}
}
