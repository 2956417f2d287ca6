/*
 * STDEVP aggregate; its result typing comes from StatisticalAggregate.
 */
namespace DataProviderSettings
{
    internal sealed class StdDevPopAggregate : StatisticalAggregate
    {
        public StdDevPopAggregate() : base(AggregateFunction.StdDevPopFunctionName)
        {
        }
    }
}
