/*
 * Two ints then a void pointer: 16 bytes on 64-bit with no padding, and 12 on 32-bit.
 */
namespace rxo220u
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SecurityBuffer
    {
        public int R;
        public int m;
        public void* n;
    }
}
