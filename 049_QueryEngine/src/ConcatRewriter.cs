/*
 * Turns sums built only from Add binary expressions into a single CONCAT routine call over their
 * flattened operands. CollectOperands serves as both the test and the collector: IsSimpleOperand
 * runs it with no list, while RewriteConcat runs it with a list and, on success, passes each
 * operand back through TreeRewriter.ReplaceSubtree with this matcher and the whole sum as parent.
 */
using System;
using System.Web;

namespace QueryEngine
{
	internal sealed class ConcatRewriter : IColumnMatcher
	{
		public bool IsSimpleOperand(ExpressionBase expression, ExpressionBase other)
		{
			bool result = this.CollectOperands(expression, null);
			return result;
		}
		/// <summary>
		/// Only sides that are binary expressions are recursed into, and any operator other than
		/// Add among them makes the whole result false. Leaves are appended left before right, so
		/// (a + b) + c yields a, b, c.
		/// </summary>
		private bool CollectOperands(ExpressionBase expression, ColumnList<ExpressionBase> operands)
		{
			global::BinaryExpression binary = null;

			if (expression is SchemaNode && ((SchemaNode) expression).GetTarget() is global::BinaryExpression)
			{
				binary = (global::BinaryExpression) ((SchemaNode) expression).GetTarget();
			}
			else if (expression is global::BinaryExpression)
			{
				binary = (global::BinaryExpression) expression;
			}
			else
			{
				return false;
			}

			if (binary.GetOperator() != BinaryOperator.Add)
			{
				return false;
			}

			bool leftResult = true;
			if (binary.GetLeft() is global::BinaryExpression)
			{
				leftResult = this.CollectOperands(binary.GetLeft(), operands);
			}
			else
			{
				if (operands != null)
				{
					operands.Add(binary.GetLeft());
				}
			}

			bool rightResult = true;
			if (binary.GetRight() is global::BinaryExpression)
			{
				rightResult = this.CollectOperands(binary.GetRight(), operands);
			}
			else
			{
				if (operands != null)
				{
					operands.Add(binary.GetRight());
				}
			}

			return leftResult && rightResult;
		}
		public ExpressionBase RewriteConcat(ExpressionBase expression, ExpressionBase parent)
		{
			if (expression is SchemaNode)
			{
				ColumnBase column = (ColumnBase) expression;
				global::BinaryExpression binary = (global::BinaryExpression) column.GetTarget();
				var rewritten = this.RewriteConcat(binary, column);

				// The inner call returns its own input when the target is not an all-Add sum, so
				// the original column is kept. When the column has an explicit alias, that alias
				// is carried onto a new CONCAT call.
				if (rewritten == binary)
				{
					return column;
				}
				else if (column.HasExplicitAlias() && rewritten is RoutineReference)
				{
					return new RoutineReference(((RoutineReference)rewritten).GetName(), column.GetAlias(), ((RoutineReference)rewritten).GetArguments());
				}
				else
				{
					return rewritten;
				}
			}
			else
			{
				ColumnList<ExpressionBase> operands = new ColumnList<ExpressionBase>();
				if (this.CollectOperands(expression, operands))
				{
					int y = 0;
					while (y < operands.Count())
					{
						var operand = operands.Get(y);
						var replaced = TreeRewriter.ReplaceSubtree(operand, expression, this);

						if (operand != replaced)
						{
							operands.Set(y, replaced);
						}

						y++;
					}

					return new RoutineReference("CONCAT", operands);
				}
				else
				{
					return expression;
				}
			}
		}
	}
}
