/*
 * VAR aggregate; its result typing comes from StatisticalAggregate.
 */
namespace DataProviderSettings
{
    internal sealed class VarianceAggregate : StatisticalAggregate
    {
        public VarianceAggregate() : base(AggregateFunction.VarianceFunctionName)
        {
        }
    }
}
