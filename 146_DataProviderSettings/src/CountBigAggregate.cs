/*
 * COUNT_BIG aggregate whose result column uses fixed kind 12; it also declares a static
 * EncodedName byte array.
 */
namespace DataProviderSettings
{
    internal sealed class CountBigAggregate : AggregateFunction
    {
        public CountBigAggregate() : base(AggregateFunction.CountBigFunctionName, 12)
        {
        }

        internal static byte[] EncodedName;
    }
}
