/*
 * Provides the default rewrite walk over expression trees. The ConditionOperand entry point splits
 * column expressions from conditions. The ColumnExpr overload dispatches by concrete kind. The
 * function, wrapped-expression and condition overloads recurse into children and build a new node
 * only when a child comes back as a different instance, so subclasses can override single
 * overloads and have changes propagate upward. TryRewrite stores the input in Current and the
 * output in result, which GetResult returns afterwards.
 */
using System;

namespace BigQueryConnector
{
	/// <summary>
	/// Base visitor for rewriting expressions. Each visit method returns the
	/// original node when nothing below it changed, and a new node built from
	/// the rewritten children otherwise.
	/// </summary>
	internal abstract partial class ExpressionTransformer
	{
		protected internal ConditionOperand Current;
		/// <summary>
		/// Starts at None and is fixed to Operand or Condition by the first operand visited;
		/// function calls switch it to FunctionArgument only while their arguments are visited.
		/// </summary>
		protected internal ExpressionTransformer.RewriteState State;
		private ConditionOperand result;
		protected internal ExpressionTransformer()
		{
			State = ExpressionTransformer.RewriteState.None;
		}
		protected internal bool TryRewrite(ConditionOperand b)
		{
			Current = b;
			result = this.Rewrite(Current);
			// Reports a change when the result is not the input node; a walk where every overload
			// returns its argument gives false.
			return result != Current;
		}
		protected internal ConditionOperand GetResult()
		{
			return result;
		}
		protected internal virtual ConditionOperand Rewrite(ConditionOperand b)
		{
			ConditionOperand c = b;
			// Operands that are neither column expressions nor conditions are returned unchanged.
			if (b is ColumnExpr)
			{
				if (State == ExpressionTransformer.RewriteState.None)
				{
					State = ExpressionTransformer.RewriteState.Operand;
				}
				c = this.Rewrite((ColumnExpr) b);
			}
			else if (b is Condition)
			{
				if (State == ExpressionTransformer.RewriteState.None)
				{
					State = ExpressionTransformer.RewriteState.Condition;
				}
				c = this.Rewrite((Condition) b);
			}
			ConditionOperand e = c;
			return e;
		}
		protected internal virtual ColumnExpr Rewrite(ColumnExpr b)
		{
			ColumnExpr c = b;
			if (b is ColumnRef)
			{
				c = this.Rewrite((ColumnRef) b);
			}
			else if (b is FunctionCall)
			{
				c = this.Rewrite((FunctionCall) b);
			}
			else if (b is WrappedExpr)
			{
				c = this.Rewrite((WrappedExpr) b);
			}
			else if (b is ValueExpr)
			{
				c = this.Rewrite((ValueExpr) b);
			}
			else if (b is TypedExpr)
			{
				// Column expressions of any other kind fall through and come back unchanged.
				c = this.Rewrite((TypedExpr) b);
			}
			ColumnExpr e = c;
			return e;
		}
		protected internal virtual ColumnExpr Rewrite(ColumnRef b)
		{
			ColumnExpr c = b;
			return c;
		}
		protected internal virtual ColumnExpr Rewrite(FunctionCall b)
		{
			ExpressionList<ConditionOperand> c = new ExpressionList<ConditionOperand>();
			bool changed = false;
			// The caller's state is saved here and restored after the loop, so arguments are
			// visited with FunctionArgument while the nodes around the call keep the outer state.
			ExpressionTransformer.RewriteState e = State;
			State = ExpressionTransformer.RewriteState.FunctionArgument;
			Cursor2<ConditionOperand> k = b.GetArguments().GetCursor();
			try
			{
				while (k.MoveNext())
				{
					ConditionOperand f = k.Current;
					ConditionOperand g = this.Rewrite(f);
					if (g != f)
					{
						changed = true;
					}
					c.Add(g);
				}
			}
			finally
			{
				if (k != null)
				{
					((IDisposable)k).Dispose();
				}
			}
			State = e;
			// A new call is built only when an argument changed, which keeps the original
			// instance when nothing changed.
			if (!changed)
			{
				return b;
			}
			if (b is AliasedFunctionCall)
			{
				// The rebuilt call keeps name, alias, alias flag, owner and, for aliased calls,
				// the window; only the argument list differs.
				return new AliasedFunctionCall(b.GetName(), b.GetAlias(), c, b.HasAlias(), b.GetOwner(), ((AliasedFunctionCall)b).GetWindow());
			}
			else
			{
				return new FunctionCall(b.GetName(), b.GetAlias(), c, b.HasAlias(), b.GetOwner());
			}
		}
		protected internal virtual ColumnExpr Rewrite(WrappedExpr b)
		{
			BinaryExpr c = (BinaryExpr) b.GetBinaryExpression();
			BinaryExpr e = c;
			ConditionOperand f = c.GetLeft();
			ConditionOperand g = c.GetRight();
			ConditionOperand j = this.Rewrite(f);
			ConditionOperand k = this.Rewrite(g);
			// Example: if only the right operand of a + b is rewritten to c, a new BinaryExpr a +
			// c is built and wrapped with the original alias and alias flag.
			if (j != f || k != g)
			{
				e = new BinaryExpr(c.GetOperator(), j, k);
			}
			if (e != c)
			{
				return new WrappedExpr(b.GetAlias(), e, b.HasAlias());
			}
			else
			{
				return b;
			}
		}
		protected internal virtual ColumnExpr Rewrite(TypedExpr b)
		{
			ColumnExpr c = b;
			return c;
		}
		protected internal virtual ColumnExpr Rewrite(ValueExpr b)
		{
			ColumnExpr c = b;
			return c;
		}
		protected internal virtual Condition Rewrite(Condition b)
		{
			ConditionOperand e;
			ConditionOperand f;
			ConditionOperand g;
			ConditionOperand j;
			if (b is CompositeCondition)
			{
				CompositeCondition c = (CompositeCondition) b;
				e = c.GetLeft();
				f = this.Rewrite(e);
				g = c.GetRight();
				j = this.Rewrite(g);
				if (f != e || j != g)
				{
					return new CompositeCondition(f, c.GetOperator(), j);
				}
			}
			else if (b is Comparison)
			{
				Comparison k = (Comparison) b;
				e = k.GetLeft();
				f = this.Rewrite(e);
				g = k.GetRight();
				j = this.Rewrite(g);
				if (f != e || j != g)
				{
					return new Comparison(f, k.GetOperator(), k.GetOperatorText(), j, k.GetModifier());
				}
			}
			else if (b is NotExpr)
			{
				NotExpr m = (NotExpr) b;
				ConditionOperand n = this.Rewrite(m.GetOperand());
				if (n != m.GetOperand())
				{
					return new NotExpr(n);
				}
			}
			// Other condition kinds, and composites, comparisons or negations whose children did
			// not change, return the same instance.
			return b;
		}
	}
}
