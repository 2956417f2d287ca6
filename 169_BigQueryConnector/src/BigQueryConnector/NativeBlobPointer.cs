/*
 * Pairs a raw byte pointer and length with a pointer to a CRYPT_BLOB.
 */
using nsoftware.Sys.Internal.Public;

namespace BigQueryConnector
{
    internal unsafe struct NativeBlobPointer
    {
        internal byte* Data;
        internal int Length;
        internal CRYPT_BLOB* Blob;
    }
}
