/*
 * Pairs a 32-bit size with a pointer-sized handle.
 */
namespace BigQueryConnector
{
    internal struct NativeSizedHandle
    {
        public uint Size;
        public nint Handle;
    }
}
