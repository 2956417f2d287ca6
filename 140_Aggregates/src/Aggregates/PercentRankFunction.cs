/*
 * PERCENT_RANK aggregate whose typed results use fixed type code 8.
 */
namespace Aggregates
{
	internal sealed class PercentRankFunction : AggregateFunction
	{
		public PercentRankFunction() : base(AggregateFunction.PercentRank, 8)
		{
		}
	}
}
