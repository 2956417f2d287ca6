/*
 * Lays out one 4-byte field, two 2-byte fields and an 8-byte inline array, 16 bytes with no
 * padding.
 */
using System.Runtime.InteropServices;

namespace AccessDataProvider {
    [StructLayout(LayoutKind.Sequential)]
    internal struct HeaderEntry {
        public uint Data1;

        public ushort Data2;

        public ushort Data3;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Data4;
    }
}
