/*
 * ROW_NUMBER aggregate whose typed results use fixed type code 12.
 */
namespace Aggregates
{
	internal sealed class RowNumberFunction : AggregateFunction
	{
		public RowNumberFunction() : base(AggregateFunction.RowNumber, 12)
		{
		}
	}
}
