/*
 * An int, an sbyte pointer, a char pointer, two ints and an embedded CRYPT_BLOB. With sequential
 * layout esq starts at offset 32 on 64-bit and at 20 on 32-bit.
 */
namespace rxo220u
{
    using nsoftware.Sys.Internal.Public;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct OidInfo
    {
        public int H;
        public sbyte* u;
        public char* i;
        public int r;
        public int G;
        public CRYPT_BLOB esq;
    }
}
