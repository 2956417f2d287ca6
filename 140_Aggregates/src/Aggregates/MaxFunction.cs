/*
 * MAX aggregate; typed results keep the argument's own type code.
 */
namespace Aggregates
{
	internal sealed class MaxFunction : AggregateFunction
	{
		public MaxFunction() : base(AggregateFunction.Max)
		{
		}
	}
}
