/*
 * MIN aggregate; its result column keeps the argument column's type.
 */
namespace DataProviderSettings
{
    internal sealed class MinAggregate : AggregateFunction
    {
        public MinAggregate() : base(AggregateFunction.MinFunctionName)
        {
        }
    }
}
