/*
 * MEDIAN aggregate typed by AverageFunction's rule: 7 stays, others become 8.
 */
namespace Aggregates
{
	internal sealed class MedianFunction : AverageFunction
	{
		public MedianFunction() : base(AggregateFunction.Median)
		{
		}
	}
}
