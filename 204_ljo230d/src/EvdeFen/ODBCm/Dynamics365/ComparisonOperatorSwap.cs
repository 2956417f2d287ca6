/*
 * Normalizes conditions so that a literal compared with a column is written with the column first,
 * flipping the operator so the meaning stays the same. Visit hands each condition to Swap. Swap
 * rebuilds compound conditions around their recursively swapped sides and rebuilds matching
 * comparisons; any other condition is returned as is.
 */
namespace EvdeFen.ODBCm.Dynamics365
{
	/// <summary>
	/// Rewrites comparisons of the form "literal op column" as "column op' literal".
	/// </summary>
	internal sealed class ComparisonOperatorSwap : ExpressionVisitor
	{
		protected override Condition Visit(Condition condition)
		{
			return Swap(condition);
		}

		private static Condition Swap(Condition condition)
		{
			Condition result = condition;
			// Every compound condition is rebuilt as a new object, even when neither side changed.
			// Sides that are not conditions are kept as they are.
			if (condition is CompoundCondition)
			{
				CompoundCondition compound = (CompoundCondition)condition;
				QueryNode left = compound.GetLeft();
				QueryNode right = compound.GetRight();
				if (left is Condition)
				{
					left = Swap((Condition)left);
				}
				if (right is Condition)
				{
					right = Swap((Condition)right);
				}
				result = new CompoundCondition(left, compound.GetOperator(), right);
			}
			else if (condition is Comparison)
			{
				Comparison comparison = (Comparison)condition;
				// Only a literal on the left with a column on the right is swapped; comparisons of
				// two columns or two literals stay as they are. Example: 5 < price becomes price >
				// 5.
				if (comparison.GetRightOperand() is ColumnReference && comparison.GetLeftOperand() is Literal)
				{
					// An operator with no case here leaves the comparison unchanged. Equal and
					// NotEqual only trade their operands.
					switch (comparison.GetOperator())
					{
						case ComparisonOperator.Equal:
							result = new Comparison(comparison.GetRightOperand(), ComparisonOperator.Equal, comparison.GetLeftOperand());
							break;
						case ComparisonOperator.LessThan:
							result = new Comparison(comparison.GetRightOperand(), ComparisonOperator.GreaterThan, comparison.GetLeftOperand());
							break;
						case ComparisonOperator.LessThanOrEqual:
							result = new Comparison(comparison.GetRightOperand(), ComparisonOperator.GreaterThanOrEqual, comparison.GetLeftOperand());
							break;
						case ComparisonOperator.GreaterThan:
							result = new Comparison(comparison.GetRightOperand(), ComparisonOperator.LessThan, comparison.GetLeftOperand());
							break;
						case ComparisonOperator.GreaterThanOrEqual:
							result = new Comparison(comparison.GetRightOperand(), ComparisonOperator.LessThanOrEqual, comparison.GetLeftOperand());
							break;
						case ComparisonOperator.NotEqual:
							result = new Comparison(comparison.GetRightOperand(), ComparisonOperator.NotEqual, comparison.GetLeftOperand());
							break;
					}
				}
			}
			return result;
		}
	}
}
