/*
 * Rewrites a condition tree so that a comparison with a ColumnRef on the left and a ResultColumn
 * on the right is mirrored, which puts the ResultColumn first and reverses the operator's
 * direction. Binary nodes are walked recursively and rebuilt, and any other expression is returned
 * as it is.
 */
using System.Web;

namespace QueryEngine
{
	internal sealed class ComparisonFlipper : SqlTreeRewriter
	{

	#region 'Methods'

		protected override Expression Rewrite(Expression expression)
		{
			Expression result = Flip(expression);
			return result;
		}

		private static Expression Flip(Expression expression)
		{
			Expression result = expression;

			if (expression is BinaryExpression)
			{
				BinaryExpression binary = (BinaryExpression)expression;
				var left = binary.GetLeft();
				var right = binary.GetRight();

				if (left is Expression)
				{
					left = Flip((Expression)left);
				}

				if (right is Expression)
				{
					right = Flip((Expression)right);
				}
				// A new node is built even when neither side changed, so reference equality cannot
				// show whether anything was flipped.
				result = new BinaryExpression(left, binary.GetConnective(), right);
			}
			else if (expression is LeafExpression)
			{
				LeafExpression comparison = (LeafExpression)expression;

				if (comparison.GetRight() is ResultColumn && comparison.GetLeft() is ColumnRef)
				{
					// For example c < r becomes r > c and c >= r becomes r <= c. Equal and
					// NotEqual keep their operator, and any other operator leaves the comparison
					// unchanged.
					switch (comparison.GetOperator())
					{
					case AtomKind.Equal:
						result = new LeafExpression(comparison.GetRight(), AtomKind.Equal, comparison.GetLeft());
						break;
					case AtomKind.LessThan:
						result = new LeafExpression(comparison.GetRight(), AtomKind.GreaterThan, comparison.GetLeft());
						break;
					case AtomKind.LessOrEqual:
						result = new LeafExpression(comparison.GetRight(), AtomKind.GreaterOrEqual, comparison.GetLeft());
						break;
					case AtomKind.GreaterThan:
						result = new LeafExpression(comparison.GetRight(), AtomKind.LessThan, comparison.GetLeft());
						break;
					case AtomKind.GreaterOrEqual:
						result = new LeafExpression(comparison.GetRight(), AtomKind.LessOrEqual, comparison.GetLeft());
						break;
					case AtomKind.NotEqual:
						result = new LeafExpression(comparison.GetRight(), AtomKind.NotEqual, comparison.GetLeft());
						break;
					}
				}
			}

			return result;
		}

	#endregion
	}
}
