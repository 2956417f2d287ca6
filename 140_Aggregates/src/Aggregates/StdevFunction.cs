/*
 * STDEV aggregate typed by AverageFunction's rule: 7 stays, others become 8.
 */
namespace Aggregates
{
	internal sealed class StdevFunction : AverageFunction
	{
		public StdevFunction() : base(AggregateFunction.StandardDeviation)
		{
		}
	}
}
