/*
 * Wraps one IntPtr, so its size is exactly pointer size: 8 or 4 bytes.
 */
namespace rxo220u
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal struct WGf
    {
        public IntPtr D;
    }
}
