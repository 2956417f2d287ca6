/*
 * VARP aggregate typed by AverageFunction's rule: 7 stays, others become 8.
 */
namespace Aggregates
{
	internal sealed class VarPFunction : AverageFunction
	{
		public VarPFunction() : base(AggregateFunction.VarianceP)
		{
		}
	}
}
