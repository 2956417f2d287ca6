/*
 * COUNT aggregate whose result column uses fixed kind 11 instead of the argument's type.
 */
namespace DataProviderSettings
{
    internal sealed class CountAggregate : AggregateFunction
    {
        public CountAggregate() : base(AggregateFunction.CountFunctionName, 11)
        {
        }
    }
}
