/*
 * A Join-kind query node that keeps left and right column lists and a reference field. It starts
 * with an empty item list and all three base flags false.
 */
namespace QueryEngine {
	internal class JoinNode : QueryNode {
		public JoinNode(ColumnList<ColumnBase> left, QueryField reference, ColumnList<ColumnBase> right) : base(ActionKind.Join, new ColumnList<ColumnDefinition2>(), false, false, false) {
			this.left = left;
			this.reference = reference;
			this.right = right;
		}

		public ColumnList<ColumnBase> GetLeft() {
			ColumnList<ColumnBase> result = left;
			return result;
		}

		public QueryField GetReference() {
			QueryField result = this.reference;
			return result;
		}

		/// <summary>
		/// Hides the inherited boolean IsReversed and returns the right column list instead.
		/// </summary>
		public new ColumnList<ColumnBase> IsReversed() {
			ColumnList<ColumnBase> result = right;
			return result;
		}

		private readonly QueryField reference;
		private readonly ColumnList<ColumnBase> left;
		private readonly ColumnList<ColumnBase> right;
	}
}
