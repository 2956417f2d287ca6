/*
 * Packs hour, minute and second as three unsigned shorts, six bytes in all.
 */
using System.Runtime.InteropServices;

namespace AccessDataProvider {
    [StructLayout(LayoutKind.Sequential)]
    internal struct TimeZoneEntry {
        public ushort Hour;

        public ushort Minute;

        public ushort Second;
    }
}
