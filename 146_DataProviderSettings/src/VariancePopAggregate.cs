/*
 * VARP aggregate; its result typing comes from StatisticalAggregate.
 */
namespace DataProviderSettings
{
    internal sealed class VariancePopAggregate : StatisticalAggregate
    {
        public VariancePopAggregate() : base(AggregateFunction.VariancePopFunctionName)
        {
        }
    }
}
