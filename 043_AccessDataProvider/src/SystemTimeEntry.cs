/*
 * Lays out date, time and a fraction as six 2-byte fields and one 4-byte field, which needs no
 * padding and totals 16 bytes.
 */
using System.Runtime.InteropServices;

namespace AccessDataProvider {
    [StructLayout(LayoutKind.Sequential)]
    internal struct SystemTimeEntry {
        public short Year;

        public ushort Month;

        public ushort Day;

        public ushort Hour;

        public ushort Minute;

        public ushort Second;

        public uint Fraction;
    }
}
