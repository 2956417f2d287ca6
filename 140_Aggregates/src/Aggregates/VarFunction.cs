/*
 * VAR aggregate typed by AverageFunction's rule: 7 stays, others become 8.
 */
namespace Aggregates
{
	internal sealed class VarFunction : AverageFunction
	{
		public VarFunction() : base(AggregateFunction.Variance)
		{
		}
	}
}
