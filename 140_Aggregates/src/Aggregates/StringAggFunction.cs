/*
 * STRING_AGG aggregate whose typed results use fixed type code 16.
 */
namespace Aggregates
{
	internal sealed class StringAggFunction : AggregateFunction
	{
		public StringAggFunction() : base(AggregateFunction.StringAgg, 16)
		{
		}
	}
}
