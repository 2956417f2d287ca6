/*
 * Folds the constant parts of conditions. AND and OR nodes with a constant side are reduced,
 * constant comparisons become literal values, and routine arguments are simplified. Within
 * Simplify, a null result stands for a condition dropped as always true, and FalseCondition stands
 * for one that can never hold. Rewrite(Expression) turns whatever Simplify leaves into one of
 * those two results or into a remaining Expression.
 */
using System.Web;

namespace QueryEngine
{
	internal sealed class ExpressionSimplifier : SqlTreeRewriter
	{

	#region 'Methods'

		protected override ExpressionBase Rewrite(ExpressionBase expression)
		{
			ExpressionBase result;
			if (expression is Expression)
			{
				result = Simplify(expression);
			}
			else
			{
				result = base.Rewrite(expression);
			}
			return result;
		}

		/// <summary>
		/// A routine call is rebuilt, keeping its name, alias, flags and options, only when some
		/// argument came back as a different non-null object; otherwise the same column is
		/// returned.
		/// </summary>
		protected override ColumnBase Rewrite(ColumnBase column)
		{
			ColumnBase result;

			if (column is RoutineReference)
			{
				RoutineReference routine = (RoutineReference)column;
				var arguments = routine.GetArguments();

				ColumnList<ExpressionBase> rewritten = new ColumnList<ExpressionBase>();

				bool changed = false;
				foreach (ExpressionBase argument in arguments)
				{
					var simplified = Rewrite(argument);
					if (simplified != argument && simplified != null)
					{
						changed = true;
					}

					rewritten.Add(simplified);
				}

				if (changed)
				{
					result = new RoutineReference(routine.GetName(), routine.GetAlias(), rewritten, routine.HasExplicitName(), routine.GetOptions());
				}
				else
				{
					result = column;
				}
			}
			else
			{
				result = base.Rewrite(column);
			}

			return result;
		}
		protected override Expression Rewrite(Expression expression)
		{
			ExpressionBase simplified = Simplify(expression);
			Expression result;
			if (simplified is Expression)
			{
				result = (Expression)simplified;
			}
			else
			{
				// Simplify can return a non-Expression, such as the ColumnRef made from a constant
				// comparison. Such a value that reads false becomes FalseCondition, while one that
				// reads true, or a null result, means no condition at all.
				if (simplified != null && !simplified.Evaluate().AsBoolean(true))
				{
					result = FalseCondition;
				}
				else
				{
					result = null;
				}
			}
			return result;
		}

		private ExpressionBase Simplify(ExpressionBase expression)
		{
			ExpressionBase result = expression;
			if (expression is BinaryExpression)
			{
				BinaryExpression binary = (BinaryExpression)expression;
				ExpressionBase left = binary.GetLeft();
				ExpressionBase right = binary.GetRight();
				// For AND, a constant side that reads true is dropped and the other side is
				// simplified, while one that reads false makes the whole node false; for example,
				// x > 1 AND a true constant gives x > 1. With no constant side, a side that
				// simplifies to null is dropped, and if both sides do, the result is null.
				if (Connective.And == binary.GetConnective())
				{
					if (left.IsConstant())
					{
						var value = left.Evaluate();
						var isTrue = value.AsBoolean(true);
						if (isTrue)
						{
							result = this.Simplify(right);
						}
						else
						{
							result = FalseCondition;
						}
					}
					else if (right.IsConstant())
					{
						var value = right.Evaluate();
						var isTrue = value.AsBoolean(true);
						if (isTrue)
						{
							result = this.Simplify(left);
						}
						else
						{
							result = FalseCondition;
						}
					}
					else
					{
						var simplifiedLeft = this.Simplify(left);
						var simplifiedRight = this.Simplify(right);
						if (simplifiedLeft != null && simplifiedRight != null)
						{
							result = new BinaryExpression(simplifiedLeft, Connective.And, simplifiedRight);
						}
						else if (simplifiedLeft != null)
						{
							result = simplifiedLeft;
						}
						else
						{
							result = simplifiedRight;
						}
					}
				}
				else if (Connective.Or == binary.GetConnective())
				{
					if (left.IsConstant())
					{
						var value = left.Evaluate();
						var isTrue = value.AsBoolean(false);
						if (isTrue)
						{
							result = null;
						}
						else
						{
							result = this.Simplify(right);
						}
					}
					else if (right.IsConstant())
					{
						var value = right.Evaluate();
						var isTrue = value.AsBoolean(false);
						if (isTrue)
						{
							result = null;
						}
						else
						{
							result = this.Simplify(left);
						}
					}
					else
					{
						var simplifiedLeft = this.Simplify(left);
						var simplifiedRight = this.Simplify(right);
						if (simplifiedLeft != null && simplifiedRight != null)
						{
							result = new BinaryExpression(simplifiedLeft, Connective.Or, simplifiedRight);
						}
						else if (simplifiedLeft != null)
						{
							result = null;
						}
						else if (simplifiedRight != null)
						{
							result = null;
						}
						else
						{
							result = null;
						}
					}
				}
			}
			else if (expression is ConditionWrapper)
			{
				ConditionWrapper wrapper = (ConditionWrapper)expression;
				ExpressionBase inner = wrapper.GetInner();
				// A constant inner value is inverted: true gives FalseCondition and false gives
				// null. When a non-constant inner simplifies to null, the wrapper is kept as it
				// was.
				if (inner.IsConstant())
				{
					var value = inner.Evaluate();
					var isTrue = value.AsBoolean(true);
					if (isTrue)
					{
						result = FalseCondition;
					}
					else
					{
						result = null;
					}
				}
				else
				{
					ExpressionBase simplifiedInner = this.Simplify(inner);
					if (simplifiedInner != inner)
					{
						if (simplifiedInner != null)
						{
							result = new ConditionWrapper(simplifiedInner);
						}
					}
				}
			}
			else if (expression is LeafExpression)
			{
				LeafExpression comparison = (LeafExpression)expression;

				ExpressionBase left = comparison.GetLeft();
				ExpressionBase right = comparison.GetRight();

				// Both sides go through Rewrite(ExpressionBase), so sides that are Expression
				// nodes are simplified first. A comparison that is constant after that is replaced
				// by a ColumnRef holding its evaluated value.
				var rewrittenLeft = this.Rewrite(left);
				var rewrittenRight = this.Rewrite(right);
				if (left != rewrittenLeft || right != rewrittenRight)
				{
					comparison = new LeafExpression(rewrittenLeft, comparison.GetOperator(), rewrittenRight);
					result = comparison;
				}

				if (comparison.IsConstant())
				{
					var value = comparison.Evaluate();
					result = new ColumnRef(value);
				}
			}

			return result;
		}

	#endregion

		private static Expression FalseCondition = new LeafExpression(null, AtomKind.False, null);
	}
}
