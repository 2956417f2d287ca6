/*
 * Unmanaged descriptor of named, typed data.
 */
using System.Runtime.InteropServices;

namespace BigQueryConnector
{
    /// <summary>
    /// Size = 512 fixes the struct at 512 bytes, far more than its fields take, and sizeof reports
    /// that full size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 512)]
    internal unsafe struct NativeBuffer
    {
        public char* Name;
        public char* Description;
        public uint Type;
        public uint Flags;
        public uint Length;
        public void* Data;
        public uint Reserved;
    }
}
