/*
 * RANK aggregate whose typed results use fixed type code 12.
 */
namespace Aggregates
{
	internal sealed class RankFunction : AggregateFunction
	{
		public RankFunction() : base(AggregateFunction.Rank, 12)
		{
		}
	}
}
