/*
 * Unmanaged header giving a size, flags and a pointer to data.
 */
namespace BigQueryConnector
{
    internal unsafe struct NativeBlobHeader
    {
        public int Size;
        public int Flags;
        public void* Data;
    }
}
