/*
 * Rewrites a query so that binary arithmetic is turned into EXPR calls by ExprTagger. For calls
 * that ExpressionInspector.IsVolatileExpression accepts, a MIN or MAX over NEGATE is turned inside
 * out. HasBinaryExpression and ConditionHasBinaryExpression scan an operand for wrapped or bare
 * binary expressions. They descend through function arguments and through comparison and AND/OR
 * operands, and their answer decides whether a column expression goes to the tagger. Dataset
 * references are walked through subqueries, nested references and joins, with each subquery
 * handled by a fresh instance.
 */
using System;

namespace BigQueryConnector
{
	/// <summary>
	/// Turns binary expressions into EXPR function calls and moves NEGATE out of
	/// MIN and MAX, so that MIN(NEGATE(x)) becomes NEGATE(MAX(x)) and the reverse.
	/// </summary>
	internal sealed class MinMaxNegationRewriter : ExpressionRewriter
	{
		private static bool HasBinaryExpression(ConditionOperand d)
		{
			bool e = false;
			if (d is WrappedExpr)
			{
				e = true;
			}
			else if (d is BinaryExpr)
			{
				e = true;
			}
			else if (d is FunctionCall)
			{
				FunctionCall f = (FunctionCall) d;
				Cursor2<ConditionOperand> k = f.GetArguments().GetCursor();
				try
				{
					while (k.MoveNext())
					{
						ConditionOperand g = k.Current;
						// Null arguments are skipped, so they neither match nor end the scan.
						if (g == null)
						{
							continue;
						}
						// The first argument that holds a binary expression stops the loop, so a
						// later plain argument cannot reset the result to false.
						e = HasBinaryExpression(g);
						if (e)
						{
							break;
						}
					}
				}
				finally
				{
					if (k != null)
					{
						((IDisposable)k).Dispose();
					}
				}
			}
			else if (d is Condition)
			{
				e = ConditionHasBinaryExpression((Condition) d);
			}
			return e;
		}
		private static bool ConditionHasBinaryExpression(Condition d)
		{
			bool e = false;
			if (d is Comparison)
			{
				Comparison f = (Comparison) d;
				ConditionOperand g = f.GetLeft();
				ConditionOperand i = f.GetRight();
				if (HasBinaryExpression(g) || HasBinaryExpression(i))
				{
					e = true;
				}
			}
			else if (d is CompositeCondition)
			{
				CompositeCondition j = (CompositeCondition) d;
				// Composite operands that are neither conditions nor function calls are not
				// scanned, so a bare binary operand of AND/OR yields false here.
				if (j.GetLeft() is Condition)
				{
					e = ConditionHasBinaryExpression((Condition) j.GetLeft());
				}
				if (!e && j.GetLeft() is FunctionCall)
				{
					e = HasBinaryExpression(j.GetLeft());
				}
				if (!e && j.GetRight() is Condition)
				{
					e = ConditionHasBinaryExpression((Condition) j.GetRight());
				}
				if (!e && j.GetRight() is FunctionCall)
				{
					e = HasBinaryExpression(j.GetRight());
				}
			}
			return e;
		}
		protected override DatasetReference Rewrite(DatasetReference d)
		{
			QueryNode e = d.GetSubquery();
			DatasetReference f = d.GetNested();
			JoinDescriptor g = d.GetJoin();
			bool i = false;
			if (e != null)
			{
				ExpressionRewriter j = new MinMaxNegationRewriter();
				// The subquery node e is reused as is when the reference is rebuilt, so whether it
				// changed is known only from the bool this call returns.
				i = j.RewriteQuery(new SqlParser((CommandSource)e));
			}
			if (f != null)
			{
				DatasetReference k = this.Rewrite(f);
				if (k != f)
				{
					f = k;
					i = true;
				}
			}
			if (g != null)
			{
				DatasetReference m = this.Rewrite(g.GetTable());
				Condition n = this.Rewrite(g.GetCondition());
				if (m != g.GetTable() || n != g.GetCondition())
				{
					g = new JoinDescriptor(g.GetKind(), m, n, g.GetUsing(), g.GetHint());
					i = true;
				}
			}
			if (i)
			{
				// The reference is rebuilt from catalog, schema and name with every other part
				// copied, carrying the possibly replaced nested reference and join.
				d = DatasetReference.ForTable(d.GetCatalog(), d.GetSchema(), d.GetName()).WithAlias(d.GetAlias()).WithJoin(g).WithNested(f).WithSubquery(e).WithTarget(d.GetTarget()).WithHints(d.GetHints()).WithOptions(d.GetOptions()).Build();
			}
			DatasetReference o = d;
			return o;
		}
		protected override ColumnExpr Rewrite(ColumnExpr d)
		{
			if (HasBinaryExpression(d))
			{
				ExprTagger e = new ExprTagger();
				e.TryRewrite(d);
				return (ColumnExpr) e.GetResult();
			}
			// A column whose aliased expression holds binary arithmetic is replaced by a ColumnRef
			// built from the column's name and the tagged expression.
			if (d.GetAliasedExpression() != null && HasBinaryExpression(d.GetAliasedExpression()))
			{
				ExprTagger e = new ExprTagger();
				e.TryRewrite(d.GetAliasedExpression());
				return new ColumnRef(d.GetName(), e.GetResult());
			}
			if (ExpressionInspector.IsVolatileExpression (d))
			{
				FunctionCall f = (FunctionCall) d;
				// Only a call with exactly one argument that is itself a call is examined; other
				// shapes go to the base rewriter.
				if (1 == f.GetArguments().Count() && f.GetArguments().Get(0) is FunctionCall)
				{
					FunctionCall g = (FunctionCall) f.GetArguments().Get(0);
					if (StringUtils.EqualsIgnoreCase("NEGATE", g.GetName()))
					{
						// Example: MIN(NEGATE(x)) takes x and builds MAX over the argument list
						// with x in slot 0. That MAX then goes into NEGATE's slot 0, giving
						// NEGATE(MAX(x)) under the outer call's alias. Any other name F gives
						// NEGATE(F(x)).
						ConditionOperand i = g.GetArguments().Get(0);
						if (StringUtils.EqualsIgnoreCase ("MIN", f.GetName()))
						{
							f = new FunctionCall("MAX", f.GetAlias(), f.GetArguments());
							f.GetArguments().Set(0, i);
						}
						else if (StringUtils.EqualsIgnoreCase("MAX", f.GetName()))
						{
							f = new FunctionCall("MIN", f.GetAlias(), f.GetArguments());
							f.GetArguments().Set(0, i);
						}
						else
						{
							f.GetArguments().Set(0, i);
						}
						g.GetArguments().Set(0, f);
						g = new FunctionCall("NEGATE", f.GetAlias(), g.GetArguments());
						return g;
					}
					return base.Rewrite(d);
				}
			}
			return base.Rewrite(d);
		}
		protected override ConditionOperand Rewrite(ConditionOperand d)
		{
			if (d is BinaryExpr)
			{
				// Bare binary expressions at operand level become EXPR calls directly, without the
				// scan used for column expressions.
				ExprTagger e = new ExprTagger();
				e.TryRewrite(d);
				return e.GetResult();
			}
			return base.Rewrite(d);
		}
	}
}
