/*
 * Two IntPtr fields, blittable: 16 bytes on 64-bit and 8 on 32-bit.
 */
namespace rxo220u
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal struct HandlePair
    {
        public IntPtr d;
        public IntPtr s;
    }
}
