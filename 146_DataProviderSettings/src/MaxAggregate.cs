/*
 * MAX aggregate; its result column keeps the argument column's type.
 */
namespace DataProviderSettings
{
    internal sealed class MaxAggregate : AggregateFunction
    {
        public MaxAggregate() : base(AggregateFunction.MaxFunctionName)
        {
        }
    }
}
