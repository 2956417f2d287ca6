/*
 * Rewrites each select-list column whose expression is a chain of additions into a CONCAT function
 * call, and leaves other statements unchanged. ConcatenateTransform walks set operations branch by
 * branch and hands each column to QueryRewriteUtil.Transform along with a ConcatenationRewriter.
 * That rewriter's CanRewrite makes a dry run of IsConcatenation with no operand list. Rewrite then
 * runs IsConcatenation again with a list, which collects the leaf operands from left to right, and
 * passes each collected operand back through Transform with the same rewriter.
 */
using System;
using System.Collections.Generic;

namespace EvdeFen.ODBCm.Dynamics365 {

	/// <summary>
	/// Rewrites additions in the select list as CONCAT function calls.
	/// </summary>
	internal sealed class ConcatenateTransform : TranslationRewriter {
		private readonly ConcatenationRewriter concatenation = new ConcatenationRewriter();

		public ConcatenateTransform(TranslationRewriter next, IList<Exception> exceptions) : base(next, exceptions) {
		}

        ///<inheritdoc/>
        public override void Rewrite(QueryStatement statement, RewriteContext context) {
			if (!(statement is QueryExpression)) {
				return;
			}
			// A set operation is not rewritten at its own level: its left part and its next part
			// are each rewritten on their own, and the method then returns.
			if (statement is SetOperation) {
				Rewrite(((SetOperation)statement).GetLeft(), context);
				Rewrite(((SetOperation)statement).GetNext(), context);
				return;
			}
			QueryList<SelectColumn> columns = statement.GetColumns();
			for (int i = 0; i < columns.Size(); i++) {
				SelectColumn column = statement.GetColumns().Get(i);
				SelectColumn rewritten = (SelectColumn)QueryRewriteUtil.Transform(column, null, concatenation);
				// A column is replaced only when Transform returned a different object, so columns
				// that were not rewritten keep their identity in the list.
				if (!ReferenceEquals(column, rewritten)) {
					columns.Set(i, rewritten);
				}
			}
			statement.SetColumns(columns);
		}

	}

	/// <summary>
	/// Turns a chain of additions into a single CONCAT call over its operands.
	/// </summary>
	internal sealed class ConcatenationRewriter : INodeRewriter {

		public bool CanRewrite(QueryNode node, QueryNode parent) {
			return IsConcatenation(node, null);
		}

		/// <summary>
		/// Returns true only when the node, or the expression inside an ExpressionColumn, is an Add
		/// whose arithmetic children are Add chains too. Non-arithmetic leaves are appended to
		/// operands unless it is null, so passing null makes this a pure check. Both sides are
		/// always evaluated. Example: (a + b) + c gives true and operands a, b, c; a + (b * c)
		/// gives false because the right child's operator is not Add.
		/// </summary>
		private bool IsConcatenation(QueryNode node, QueryList<QueryNode> operands) {
			ArithmeticExpression expression;
			if (node is ExpressionColumn && ((ExpressionColumn)node).GetExpression() is ArithmeticExpression) {
				expression = (ArithmeticExpression)((ExpressionColumn)node).GetExpression();
			} else if (node is ArithmeticExpression) {
				expression = (ArithmeticExpression)node;
			} else {
				return false;
			}

			if (expression.GetOperator() != ArithmeticOperator.Add) {
				return false;
			}

			bool left = true;
			if (expression.GetLeft() is ArithmeticExpression) {
				left = IsConcatenation(expression.GetLeft(), operands);
			} else if (operands != null) {
				operands.Add(expression.GetLeft());
			}

			bool right = true;
			if (expression.GetRight() is ArithmeticExpression) {
				right = IsConcatenation(expression.GetRight(), operands);
			} else if (operands != null) {
				operands.Add(expression.GetRight());
			}

			return left && right;
		}

		/// <summary>
		/// An ExpressionColumn is handled by rewriting its arithmetic expression with the column as
		/// parent. If nothing changed, the original column comes back. If a FunctionCall came back
		/// and the column has an alias, the call is rebuilt with that alias so the output name is
		/// kept.
		/// </summary>
		public QueryNode Rewrite(QueryNode node, QueryNode parent) {
			if (node is ExpressionColumn) {
				SelectColumn column = (SelectColumn)node;
				// The cast relies on CanRewrite having accepted this column, which requires an
				// arithmetic expression inside it.
				ArithmeticExpression expression = (ArithmeticExpression)column.GetExpression();
				QueryNode rewritten = Rewrite(expression, column);
				if (ReferenceEquals(rewritten, expression)) {
					return column;
				}
				if (column.HasAlias() && rewritten is FunctionCall) {
					FunctionCall function = (FunctionCall)rewritten;
					return new FunctionCall(function.GetName(), column.GetAlias(), function.GetArguments());
				}
				return rewritten;
			}

			// Any other node has its operands collected. A node that is not a complete Add chain
			// is returned unchanged, and a partly filled operand list is then discarded.
			QueryList<QueryNode> operands = new QueryList<QueryNode>();
			if (!IsConcatenation(node, operands)) {
				return node;
			}
			for (int i = 0; i < operands.Size(); i++) {
				QueryNode operand = operands.Get(i);
				QueryNode transformed = QueryRewriteUtil.Transform(operand, node, this);
				if (!ReferenceEquals(transformed, operand)) {
					operands.Set(i, transformed);
				}
			}
			// The CONCAT call has no alias of its own; when there is an alias, the
			// ExpressionColumn branch above adds it.
			return new FunctionCall("CONCAT", operands);
		}
	}
}
