/*
 * Base visitor that rebuilds SQL expression trees. Apply stores the input, dispatches it through
 * VisitNode by node kind, and keeps the result for GetResult. Subclasses override leaf hooks such
 * as VisitColumn or VisitCondition, which by default return their node unchanged. State records
 * the context of the first node visited and switches to Argument while function arguments are
 * visited, so overrides can treat arguments differently.
 */
using System;

namespace QueryEngine
{
	internal abstract partial class SqlExpressionRewriter
	{

		protected internal SqlExpression Input;
		/// <summary>
		/// State is set on the first visit and is not reset by Apply, so a reused instance keeps
		/// the context of its first input.
		/// </summary>
		protected internal SqlExpressionRewriter.VisitState State = VisitState.None;
		private SqlExpression result;

		protected internal SqlExpressionRewriter()
		{
		}

		/// <summary>
		/// Returns true when the rewrite produced a different object. The check is by reference, so
		/// it relies on visitors returning the same node when nothing changed.
		/// </summary>
		protected internal bool Apply(SqlExpression input)
		{
			Input = input;
			result = VisitNode(Input);
			return result != Input;
		}

		protected internal SqlExpression GetResult()
		{
			return result;
		}

		/// <summary>
		/// Named expressions and conditions are dispatched; any other node is returned as is.
		/// </summary>
		protected internal virtual SqlExpression VisitNode(SqlExpression node)
		{
			SqlExpression rewritten = node;
			if (node is NamedExpression)
			{
				if (State == VisitState.None)
				{
					State = VisitState.Expression;
				}
				rewritten = VisitExpression((NamedExpression)node);
			}
			else if (node is Condition)
			{
				if (State == VisitState.None)
				{
					State = VisitState.Condition;
				}
				rewritten = VisitCondition((Condition)node);
			}
			return rewritten;
		}

		protected internal virtual NamedExpression VisitExpression(NamedExpression node)
		{
			NamedExpression rewritten = node;
			if (node is CommandType)
			{
				rewritten = VisitColumn((CommandType)node);
			}
			else if (node is FunctionCall2)
			{
				rewritten = VisitList((FunctionCall2)node);
			}
			else if (node is BinaryExpression)
			{
				rewritten = VisitBinary((BinaryExpression)node);
			}
			else if (node is ColumnExpression)
			{
				rewritten = VisitAggregate((ColumnExpression)node);
			}
			else if (node is ExpressionReference)
			{
				rewritten = VisitSubquery((ExpressionReference)node);
			}
			return rewritten;
		}

		protected internal virtual NamedExpression VisitColumn(CommandType node)
		{
			NamedExpression rewritten = node;
			return rewritten;
		}

		protected internal virtual NamedExpression VisitList(FunctionCall2 node)
		{
			ExpressionList<SqlExpression> args = new ExpressionList<SqlExpression>();
			// The previous state is restored after the arguments, so an enclosing expression
			// returns to its own state, and nested function arguments stay in Argument.
			VisitState savedState = State;
			State = VisitState.Argument;
			bool changed = false;
			ListEnumerator<SqlExpression> iter = node.GetArguments().CreateEnumerator();
			try
			{
				while (iter.MoveNext())
				{
					SqlExpression arg = iter.Current;
					SqlExpression rewrittenArg = VisitNode(arg);
					if (rewrittenArg != arg)
					{
						changed = true;
					}
					args.Add(rewrittenArg);
				}
			}
			finally
			{
				if (iter != null)
				{
					((IDisposable)iter).Dispose();
				}
			}
			State = savedState;
			// A new FunctionCall2 is built only when an argument changed, so reference comparison in
			// Apply reports a change only then.
			if (!changed)
			{
				return node;
			}
			FunctionCall2 rewritten = new FunctionCall2(node.Name(), node.Alias(), args);
			return rewritten;
		}

		protected internal virtual NamedExpression VisitBinary(BinaryExpression node)
		{
			BinaryOperands operands = (BinaryOperands)node.Inner();
			BinaryOperands newOperands = operands;
			SqlExpression left = operands.GetLeft();
			SqlExpression right = operands.GetRight();
			SqlExpression newLeft = VisitNode(left);
			SqlExpression newRight = VisitNode(right);
			// New operands are built only when a side changed; otherwise the node keeps its
			// identity, so Apply reports no change.
			if (newLeft != left || newRight != right)
			{
				newOperands = new BinaryOperands(operands.GetOperator(), newLeft, newRight);
			}
			NamedExpression rewritten;
			if (newOperands != operands)
			{
				rewritten = new BinaryExpression(node.Alias(), newOperands);
			}
			else
			{
				rewritten = node;
			}
			return rewritten;
		}

		protected internal virtual NamedExpression VisitSubquery(ExpressionReference node)
		{
			NamedExpression rewritten = node;
			return rewritten;
		}

		protected internal virtual NamedExpression VisitAggregate(ColumnExpression node)
		{
			NamedExpression rewritten = node;
			return rewritten;
		}

		protected internal virtual Condition VisitCondition(Condition node)
		{
			Condition rewritten = node;
			return rewritten;
		}
	}
}
