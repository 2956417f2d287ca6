/*
 * Pairs two pointer-sized handles in sequence: 8 bytes in 32-bit processes and 16 in 64-bit ones.
 */
using System;
using System.Runtime.InteropServices;

namespace AccessDataProvider {
    [StructLayout(LayoutKind.Sequential)]
    internal struct CursorPosition {
        public IntPtr Handle;
        public IntPtr Data;
    }
}
