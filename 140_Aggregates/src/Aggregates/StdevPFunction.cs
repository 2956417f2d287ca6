/*
 * STDEVP aggregate typed by AverageFunction's rule: 7 stays, others become 8.
 */
namespace Aggregates
{
	internal sealed class StdevPFunction : AverageFunction
	{
		public StdevPFunction() : base(AggregateFunction.StandardDeviationP)
		{
		}
	}
}
