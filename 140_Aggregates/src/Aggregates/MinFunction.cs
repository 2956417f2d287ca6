/*
 * MIN aggregate; typed results keep the argument's own type code.
 */
namespace Aggregates
{
	internal sealed class MinFunction : AggregateFunction
	{
		public MinFunction() : base(AggregateFunction.Min)
		{
		}
	}
}
