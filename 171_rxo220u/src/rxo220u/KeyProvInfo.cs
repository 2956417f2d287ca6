/*
 * Pointer, uint and void-pointer fields inside a fixed 512-byte struct.
 */
namespace rxo220u
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Size=0x200 forces sizeof and marshaling to 512 bytes, although the fields end at offset 44
    /// on 64-bit (M at 32, e at 40).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=0x200)]
    internal unsafe struct KeyProvInfo
    {
        public char* F;
        public char* p;
        public uint o;
        public uint S;
        public uint q;
        public void* M;
        public uint e;
    }
}
