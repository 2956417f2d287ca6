/*
 * Holds a size and the requested usage as a NativeIdentifier.
 */
namespace BigQueryConnector
{
    internal struct NativeChainElement
    {
        public int Size;
        public NativeIdentifier RequestedUsage;
    }
}
