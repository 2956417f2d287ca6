/*
 * Offset, count and capacity over a native array of pointers.
 */
namespace BigQueryConnector
{
    internal struct ReadState
    {
        internal int Offset;
        internal int Count;
        internal int Capacity;
        internal unsafe void** Buffer;
    }
}
