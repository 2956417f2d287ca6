/*
 * Rewrites routine calls whose name StringUtil.nk matches with "CASE". In the Aal step, such a
 * routine gets two KCK literals, "1" and "0", appended to its arguments. In logical expressions
 * and Is comparisons, a bare CASE operand is replaced by an Equal comparison against a KCK literal
 * "1". Both overrides hand the possibly replaced node to the base Rewrite, so the base class still
 * processes the result.
 */
namespace QueryRewriting {
	internal sealed class CaseRewriter : BaseRewriter {
		
		protected override NamedReference Rewrite(NamedReference a) {
			RoutineReference routine;
			ColumnCollection<SchemaNode> arguments;
			SchemaNode lastArgument;
			if (((currentStep == BindingContext.Aal) 
						&& IsCaseExpression(a))) {
				routine = ((RoutineReference)(a));
				arguments = routine.GetArguments();
				// The literals are appended only when j() is positive and even and N(j() - 1), the
				// last argument, is a ComparisonExpression. For example, four arguments ending in
				// a comparison gain "1" and "0".
				if (((arguments.j() > 0) 
							&& ((arguments.j() % 2) == 0))) {
					lastArgument = arguments.N((arguments.j() - 1));
					if ((lastArgument is ComparisonExpression)) {
						arguments.Add(new RowMatch(LiteralKind.KCK, "1"));
						arguments.Add(new RowMatch(LiteralKind.KCK, "0"));
					}
				}
			}
			return base.Rewrite(a);
		}
		
		protected override TableRef Rewrite(TableRef a) {
			LogicalExpression logical;
			SchemaNode left;
			SchemaNode right;
			ComparisonExpression comparison;
			// Each side is wrapped on its own. A new LogicalExpression with the same F() is built
			// only when a side was replaced; otherwise the original node is kept.
			if ((a is LogicalExpression)) {
				logical = ((LogicalExpression)(a));
				left = WrapCase(logical.o());
				right = WrapCase(logical.s());
				if (((left != logical.o()) 
							|| (right != logical.s()))) {
					a = (new LogicalExpression(left, logical.F(), right));
				}
			}
			else {
				if ((a is ComparisonExpression)) {
					comparison = ((ComparisonExpression)(a));
					// This applies only when D() is a CASE routine compared with Is against
					// RowMatch.E().
					if ((IsCaseExpression(comparison.D()) 
								&& ((comparison.W() == ComparisonOp.Is) 
								&& (comparison.L() == RowMatch.E())))) {
						a = (new ComparisonExpression(comparison.D(), ComparisonOp.Equal, new RowMatch(LiteralKind.KCK, "1")));
					}
				}
			}
			return base.Rewrite(a);
		}

		private SchemaNode WrapCase(SchemaNode a)
		{
			if (IsCaseExpression(a)) {
				return (new ComparisonExpression(a, ComparisonOp.Equal, new RowMatch(LiteralKind.KCK, "1")));
			}
			return a;
		}
		
		/// <summary>
		/// Only a RoutineReference can qualify, and its name is tested against "CASE" with
		/// StringUtil.nk.
		/// </summary>
		private bool IsCaseExpression(SchemaNode a)
		{
			RoutineReference routine;
			if ((a is RoutineReference)) {
				routine = ((RoutineReference)(a));
				if (StringUtil.nk("CASE", ((NamedReference)(routine)).GetName())) {
					return true;
				}
			}
			return false;
		}
	}
}
