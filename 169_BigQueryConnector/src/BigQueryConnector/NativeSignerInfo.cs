/*
 * Unmanaged signer description: key spec, provider handle, hash algorithm identifier with
 * auxiliary info, attribute count and flags.
 */
using nsoftware.Sys.Internal.Public;

namespace BigQueryConnector
{
    internal unsafe struct NativeSignerInfo
    {
        internal int Size;
        internal int KeySpec;
        internal nint Provider;
        internal CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
        internal void* HashAuxInfo;
        internal int AttributeCount;
        internal int Flags;
    }
}
