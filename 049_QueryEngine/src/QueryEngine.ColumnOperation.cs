/*
 * Holds one target expression as a Scope.Column node operation and passes no column list to the
 * base.
 */
namespace QueryEngine {
	internal class ColumnOperation : NodeOperation {
		private ExpressionBase target;

		public ColumnOperation(ExpressionBase target) : base(Scope.Column, null) {
			this.target = target;
		}

		public ExpressionBase GetTarget() {
			ExpressionBase result = this.target;
			return result;
		}
	}
}
