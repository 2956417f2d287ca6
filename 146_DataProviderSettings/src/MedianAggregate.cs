/*
 * MEDIAN aggregate; its result typing comes from StatisticalAggregate.
 */
namespace DataProviderSettings
{
    internal sealed class MedianAggregate : StatisticalAggregate
    {
        public MedianAggregate() : base(AggregateFunction.MedianFunctionName)
        {
        }
    }
}
