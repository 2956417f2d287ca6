/*
 * A uint followed by an sbyte double pointer: 16 bytes on 64-bit after 4 padding bytes, and 8 on
 * 32-bit.
 */
namespace rxo220u
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct EnhancedKeyUsage
    {
        public uint x;
        public sbyte** V;
    }
}
