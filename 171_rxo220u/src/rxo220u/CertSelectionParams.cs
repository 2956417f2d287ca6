/*
 * Native-layout struct of fourteen fields mixing uints, ints and pointers, so field order and
 * types fix every offset.
 */
namespace rxo220u
{
    using nsoftware.Sys.Internal.Public;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CertSelectionParams
    {
        public uint m;
        public uint l;
        /// <summary>
        /// On 64-bit, padding after w and after y puts j at offset 32 and C at 48, for 80 bytes in
        /// all; on 32-bit every field is 4 bytes, giving 56.
        /// </summary>
        public CERT_CONTEXT** W;
        public void* J;
        public uint w;
        public void** j;
        public uint y;
        public uint* C;
        public int A;
        public int f;
        public int O;
        public uint q;
        public uint S;
        public uint U;
    }
}
