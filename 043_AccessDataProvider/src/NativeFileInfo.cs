/*
 * Lays out file details for native interop: names, paths, version, owner and provider as UTF-16
 * string pointers, plus attributes, a class GUID and a size. Its marshalled size is 48 bytes in
 * 32-bit processes and 80 in 64-bit ones, since the GUID aligns to 4 and the pointers to 8.
 */
using System;
using System.Runtime.InteropServices;

namespace AccessDataProvider {
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeFileInfo {
        /// <summary>
        /// LPWStr marshals each string as a pointer to null-terminated UTF-16 text, not an inline
        /// buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string FileName;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string FullPath;

        public uint Attributes;

        public Guid ClassId;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string DisplayName;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string Version;

        public uint Size;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string Owner;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string Provider;
    }
}
