/*
 * A byte pointer, an int and a CRYPT_BLOB pointer. On 64-bit, padding after V places esr at offset
 * 16 for 24 bytes; on 32-bit the struct is 12 bytes.
 */
namespace rxo220u
{
    using nsoftware.Sys.Internal.Public;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CryptAttribute
    {
        internal byte* g;
        internal int V;
        internal CRYPT_BLOB* esr;
    }
}
