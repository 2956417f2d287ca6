/*
 * Lays out three colour bytes and a 16-byte inline palette in sequence, a 19-byte native block.
 */
using System.Runtime.InteropServices;

namespace AccessDataProvider {
    [StructLayout(LayoutKind.Sequential)]
    internal struct ColorEntry {
        public byte Red;

        public byte Green;

        public byte Blue;

        /// <summary>
        /// ByValArray embeds the 16 bytes in the struct itself, not a pointer; default(ColorEntry)
        /// leaves Palette null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Palette;
    }
}
