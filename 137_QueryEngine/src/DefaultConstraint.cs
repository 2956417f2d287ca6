/*
 * Constraint of kind Default carrying an expression; it passes no column list, so
 * GetConstraintColumns returns null.
 */
namespace QueryEngine {
	internal class DefaultConstraint : ConstraintDefinition {
		private Expr expression;

		public DefaultConstraint(Expr expression) : base(ValueKind.Default, null) {
			this.expression = expression;
		}

		public Expr GetExpression() {
			Expr result = this.expression;
			return result;
		}
	}
}
