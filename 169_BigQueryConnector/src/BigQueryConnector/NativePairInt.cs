/*
 * Two integers kept in declaration order, which sequential layout preserves.
 */
namespace BigQueryConnector
{
    internal struct NativePairInt
    {
        internal int First;
        internal int Second;
    }
}
