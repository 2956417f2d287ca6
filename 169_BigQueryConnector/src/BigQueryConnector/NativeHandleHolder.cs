/*
 * Wraps a single pointer-sized handle value.
 */
namespace BigQueryConnector
{
    internal struct NativeHandleHolder
    {
        public nint Handle;
    }
}
