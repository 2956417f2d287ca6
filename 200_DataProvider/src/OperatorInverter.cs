/*
 * Puts the column operand first in comparisons written as value against column. Normalize recurses
 * through BinaryPredicate nodes. Where C() is a ColumnExpression and r() is a ValueExpression, it
 * swaps the two operands and mirrors the operator so the meaning holds.
 */
namespace DataProvider;

using System;

internal sealed class OperatorInverter : QueryRewriterBase
{
	protected override Predicate RewriteCondition(Predicate condition)
	{
		Predicate result = Normalize(condition);
		return result;
	}

	private static Predicate Normalize(Predicate condition)
	{
		Predicate result = condition;
		BinaryPredicate binary;
		Expression left;
		Expression right;
		ComparePredicate comparison;
		Predicate normalized;
		if (condition is BinaryPredicate)
		{
			binary = (BinaryPredicate)condition;
			left = binary.GetLeft();
			right = binary.GetRight();
			// Non-predicate operands are kept, and the BinaryPredicate is always rebuilt.
			if (left is Predicate)
			{
				left = Normalize((Predicate)left);
			}
			if (right is Predicate)
			{
				right = Normalize((Predicate)right);
			}
			result = new BinaryPredicate(left, binary.GetOperator(), right);
		}
		else if (condition is ComparePredicate)
		{
			comparison = (ComparePredicate)condition;
			if (comparison.C() is ColumnExpression && comparison.r() is ValueExpression)
			{
				// Example: 5 < col becomes col > 5. Equal and NotEqual are symmetric, so only the
				// operands swap. Kinds without a case, such as Like or In, leave the comparison as
				// it was.
				switch (comparison.d())
				{
				case ComparisonKind.Equal:
					result = new ComparePredicate(comparison.C(), ComparisonKind.Equal, comparison.r());
					break;
				case ComparisonKind.LessThan:
					result = new ComparePredicate(comparison.C(), ComparisonKind.GreaterThan, comparison.r());
					break;
				case ComparisonKind.LessThanOrEqual:
					result = new ComparePredicate(comparison.C(), ComparisonKind.GreaterThanOrEqual, comparison.r());
					break;
				case ComparisonKind.GreaterThan:
					result = new ComparePredicate(comparison.C(), ComparisonKind.LessThan, comparison.r());
					break;
				case ComparisonKind.GreaterThanOrEqual:
					result = new ComparePredicate(comparison.C(), ComparisonKind.LessThanOrEqual, comparison.r());
					break;
				case ComparisonKind.NotEqual:
					result = new ComparePredicate(comparison.C(), ComparisonKind.NotEqual, comparison.r());
					break;
				}
			}
		}
		normalized = result;
		return normalized;
	}
}
