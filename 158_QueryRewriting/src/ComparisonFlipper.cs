/*
 * Normalizes conditions so that a column compared with a literal ends up on the left. It walks
 * LogicalExpression trees and rebuilds each comparison whose D() side is a RowMatch and whose L()
 * side is a NamedExpression, swapping the operands and mirroring the operator.
 */
using System.Data.Common;

namespace QueryRewriting
{
	internal sealed class ComparisonFlipper : BaseRewriter
	{
		protected override TableRef Rewrite(TableRef condition)
		{
			return Flip(condition);
		}

		private static TableRef Flip(TableRef condition)
		{
			TableRef result = condition;
			if (condition is LogicalExpression)
			{
				LogicalExpression logical = (LogicalExpression)condition;
				SchemaNode left = logical.o();
				SchemaNode right = logical.s();
				if (left is TableRef)
					left = Flip((TableRef)left);
				if (right is TableRef)
					right = Flip((TableRef)right);
				// The LogicalExpression is rebuilt even when neither side changed; sides that are
				// not TableRef are kept as they are.
				result = new LogicalExpression(left, logical.F(), right);
			}
			else if (condition is ComparisonExpression)
			{
				ComparisonExpression comparison = (ComparisonExpression)condition;
				if (comparison.L() is NamedExpression && comparison.D() is RowMatch)
				{
					// The constructor takes the D() operand first, so passing L() first swaps the
					// sides: 5 <= x becomes x >= 5, while EQ and NE keep their operator. Other
					// operators such as IN fall through and the condition is returned unchanged.
					switch (comparison.W())
					{
					case ComparisonOp.EQ:
						return new ComparisonExpression(comparison.L(), ComparisonOp.EQ, comparison.D());
					case ComparisonOp.LE:
						return new ComparisonExpression(comparison.L(), ComparisonOp.GE, comparison.D());
					case ComparisonOp.LT:
						return new ComparisonExpression(comparison.L(), ComparisonOp.GT, comparison.D());
					case ComparisonOp.GE:
						return new ComparisonExpression(comparison.L(), ComparisonOp.LE, comparison.D());
					case ComparisonOp.GT:
						return new ComparisonExpression(comparison.L(), ComparisonOp.LT, comparison.D());
					case ComparisonOp.NE:
						return new ComparisonExpression(comparison.L(), ComparisonOp.NE, comparison.D());
					}
				}
			}
			return result;
		}
	}
}
