/*
 * Base for constraints: it stores a value kind and the constraint's column expressions, both fixed
 * at construction and exposed through getters.
 */
namespace QueryEngine {
	internal abstract class ConstraintDefinition {
		private readonly ValueKind valueKind;
		/// <summary>
		/// May be null: DefaultConstraint passes null here.
		/// </summary>
		private readonly NodeList<Expression> columns;

		protected ConstraintDefinition(ValueKind valueKind, NodeList<Expression> columns) {
			this.valueKind = valueKind;
			this.columns = columns;
		}

		public ValueKind GetValueKind() {
			ValueKind result = this.valueKind;
			return result;
		}

		public NodeList<Expression> GetConstraintColumns() {
			NodeList<Expression> result = this.columns;
			return result;
		}
	}
}
