/*
 * Holds a target reference set through SetTargetReference; IsBareColumn accepts ColumnRef nodes
 * whose ig() is null, and SubstituteColumn rebuilds a ColumnRef bound to that target.
 */
namespace BigQueryConnector {
	/// <summary>
	/// Replaces unqualified column references with copies bound to a target
	/// table reference.
	/// </summary>
	internal sealed class ColumnSubstitutor : ExpressionSubstitutor {
		private DatasetReference target;

		/// <summary>
		/// Returns this, so the target can be set and the instance passed on in one expression.
		/// </summary>
		public ExpressionSubstitutor SetTargetReference(DatasetReference newTab) {
			target = newTab;
			return this;
		}

		public bool IsBareColumn(ConditionOperand node, ConditionOperand parent) {
			bool result = node is ColumnRef && ((ColumnRef)node).ig() == null;
			return result;
		}
		
		public ConditionOperand SubstituteColumn(ConditionOperand s1, ConditionOperand s2) {
			ColumnRef seg = (ColumnRef) s1;
			ConditionOperand result;
			// When y() holds, f() is kept as the alias, and WithAlias also sets the alias flag to
			// true.
			if(seg.y()) {
				result = new ExpressionRebuilder().WithExpression(seg).WithReference(target).WithAlias(seg.f()).Build();
			} else {
				result = new ExpressionRebuilder().WithExpression(seg).WithReference(target).Build();
			}
			return result;
		}
	}
}
