/*
 * Packs a signed year and an unsigned month and day into six sequential bytes for interop.
 */
using System.Runtime.InteropServices;

namespace AccessDataProvider {
    [StructLayout(LayoutKind.Sequential)]
    internal struct FileTimeEntry {
        public short Year;

        public ushort Month;

        public ushort Day;
    }
}
