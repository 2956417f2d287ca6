/*
 * NTILE aggregate whose typed results use fixed type code 12.
 */
namespace Aggregates
{
	internal sealed class NtileFunction : AggregateFunction
	{
		public NtileFunction() : base(AggregateFunction.Ntile, 12)
		{
		}
	}
}
