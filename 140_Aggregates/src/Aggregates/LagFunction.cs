namespace Aggregates
{
	internal sealed class LagFunction : AggregateFunction
	{
		/// <summary>
		/// Declared to take one to three arguments, though ComputeAggregate accepts exactly one.
		/// </summary>
		public LagFunction() : base(AggregateFunction.Lag, 1, 3)
		{
		}
	}
}
