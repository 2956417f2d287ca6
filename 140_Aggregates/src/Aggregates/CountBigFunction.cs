/*
 * COUNT_BIG aggregate; typed results carry code 12, not the argument's.
 */
namespace Aggregates
{
	internal sealed class CountBigFunction : AggregateFunction
	{
		public CountBigFunction() : base(AggregateFunction.CountBig, 12)
		{
		}
	}
}
