/*
 * STDEV aggregate; its result typing comes from StatisticalAggregate.
 */
namespace DataProviderSettings
{
    internal sealed class StdDevAggregate : StatisticalAggregate
    {
        public StdDevAggregate() : base(AggregateFunction.StdDevFunctionName)
        {
        }
    }
}
