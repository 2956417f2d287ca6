/*
 * Two ints, an IntPtr, an embedded CRYPT_ALGORITHM_IDENTIFIER, a void pointer and two more ints.
 * With default sequential layout, C starts at offset 16 on 64-bit and at 12 on 32-bit.
 */
namespace rxo220u
{
    using nsoftware.Sys.Internal.Public;
    using System;

    internal struct WuM
    {
        internal int o;
        internal int q;
        internal IntPtr n;
        internal CRYPT_ALGORITHM_IDENTIFIER C;
        internal unsafe void* H;
        internal int B;
        internal int d;
    }
}
