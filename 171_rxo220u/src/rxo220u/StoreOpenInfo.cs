/*
 * An int, two uints and a char pointer: 24 bytes on 64-bit after 4 padding bytes, and 16 on
 * 32-bit.
 */
namespace rxo220u
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct StoreOpenInfo
    {
        public int v;
        public uint s;
        public uint h;
        public char* H;
    }
}
