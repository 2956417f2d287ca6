/*
 * Rewrites binary expressions into EXPR calls: the first argument is a string literal of the
 * operator text, and the next two are the left and right operands, each rewritten recursively. Any
 * other operand goes to the base transformer. Wrapped expressions and single-argument EXPR calls
 * reuse this conversion and keep their own alias and owner.
 */
using System;

namespace BigQueryConnector
{
	/// <summary>
	/// Turns binary expressions into EXPR function calls whose first argument
	/// is the operator text, followed by the rewritten operands.
	/// </summary>
	internal sealed class ExprTagger : ExpressionTransformer
	{
		protected internal override ConditionOperand Rewrite(ConditionOperand b)
		{
			if (b is BinaryExpr)
			{
				BinaryExpr c = (BinaryExpr) b;
				ConditionOperand e = c.GetLeft();
				ConditionOperand f = c.GetRight();
				ExpressionList<ConditionOperand> g = new ExpressionList<ConditionOperand>();
				g.Add(new Literal(LiteralKind.String, c.GetOperatorText()));
				g.Add(this.Rewrite(e));
				g.Add(this.Rewrite(f));
				FunctionCall j = new FunctionCall("EXPR" , g);
				ConditionOperand k = j;
				return k;
			}
			else
			{
				return base.Rewrite(b);
			}
		}
		protected internal override ColumnExpr Rewrite(WrappedExpr b)
		{
			BinaryExpr c = (BinaryExpr) b.GetBinaryExpression();
			// The cast to FunctionCall holds because the ConditionOperand overload above returns
			// an EXPR call for every BinaryExpr.
			FunctionCall e = (FunctionCall) this.Rewrite((ConditionOperand) c);
			ColumnExpr f;
			if (b.HasAlias())
			{
				f = new FunctionCall(e.GetName(), b.GetAlias(), e.GetArguments(), e.GetOwner());
			}
			else
			{
				f = new FunctionCall(e.GetName(), e.GetArguments(), e.GetOwner());
			}
			return f;
		}
		protected internal override ColumnExpr Rewrite(FunctionCall b)
		{
			if (StringUtils.EqualsIgnoreCase("EXPR" , b.GetName()))
			{
				// Example: EXPR(a + b) with one binary argument becomes EXPR('+', a, b) under the
				// original call's name, alias and owner.
				if (b.GetArguments().Count() == 1 && b.GetArguments().Get(0) is BinaryExpr)
				{
					FunctionCall c = (FunctionCall) this.Rewrite(b.GetArguments().Get(0));
					ColumnExpr e = new FunctionCall(b.GetName(), b.GetAlias(), c.GetArguments(), b.GetOwner());
					return e;
				}
			}
			return base.Rewrite(b);
		}
	}
}
