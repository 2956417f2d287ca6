/*
 * Defines a sealed SinkException subtype whose constructor passes both strings, in order, to the
 * base constructor.
 */
namespace QueryEngine
{
    internal sealed class PairItem : SinkException
    {
        public PairItem(string first, string second) : base(first, second)
        {
        }
    }
}
