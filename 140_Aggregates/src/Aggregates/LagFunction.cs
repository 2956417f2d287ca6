namespace Aggregates
{
	internal sealed class LagFunction : AggregateFunction
	{
		/// <summary>
		/// Declared to take one to three arguments, which ComputeAggregate accepts.
		/// </summary>
		public LagFunction() : base(AggregateFunction.Lag, 1, 3)
		{
		}
	}
}
