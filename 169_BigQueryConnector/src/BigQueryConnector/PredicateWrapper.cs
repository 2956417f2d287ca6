using System;

namespace BigQueryConnector
{
	/// <summary>
	/// Wraps every operand of AND/OR and NOT conditions that is not itself a
	/// condition into a "PREDICT TRUE" comparison.
	/// </summary>
	internal sealed class PredicateWrapper : ExpressionTransformer
	{
		protected internal override Condition Rewrite(Condition b)
		{
			if (b is CompositeCondition)
			{
				CompositeCondition c = (CompositeCondition) b;
				ConditionOperand e = c.GetLeft();
				// Condition operands are rewritten recursively; other operands, such as a bare
				// column or call, become "IS PREDICT TRUE" comparisons against TRUE.
				if (e is Condition)
				{
					e = this.Rewrite((Condition) e);
				}
				else
				{
					e = new Comparison(e, ComparisonOp.Is, "PREDICT TRUE" , new Literal(LiteralData.True()));
				}
				ConditionOperand f = c.GetRight();
				if (f is Condition)
				{
					f = this.Rewrite((Condition) f);
				}
				else
				{
					f = new Comparison(f, ComparisonOp.Is, "PREDICT TRUE" , new Literal(LiteralData.True()));
				}
				if (e != c.GetLeft() || f != c.GetRight())
				{
					return new CompositeCondition(e, c.GetOperator(), f);
				}
			}
			else if (b is NotExpr)
			{
				NotExpr g = (NotExpr) b;
				ConditionOperand j = g.GetOperand();
				// A NOT over a condition has that condition rewritten.
				if (!(j is Condition))
				{
					LiteralData k = new LiteralData(LiteralKind.Boolean, "TRUE" );
					return new NotExpr(new Comparison(j, ComparisonOp.Is, "PREDICT TRUE" , new Literal(k)));
				}
				Condition inner = this.Rewrite((Condition) j);
				if (inner != j)
				{
					return new NotExpr(inner);
				}
			}
			else
			{
				// Plain comparisons and other conditions go through the default traversal.
				return base.Rewrite(b);
			}
			return b;
		}
	}
}
