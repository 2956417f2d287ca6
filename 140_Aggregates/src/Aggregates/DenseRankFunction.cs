/*
 * DENSE_RANK aggregate whose typed results use fixed type code 12.
 */
namespace Aggregates
{
	internal sealed class DenseRankFunction : AggregateFunction
	{
		public DenseRankFunction() : base(AggregateFunction.DenseRank, 12)
		{
		}
	}
}
