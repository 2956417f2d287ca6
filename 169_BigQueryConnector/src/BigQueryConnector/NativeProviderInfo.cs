/*
 * Provider description for marshaling, with names and paths held as managed strings.
 */
using System;
using System.Runtime.InteropServices;

namespace BigQueryConnector
{
    internal struct NativeProviderInfo
    {
        /// <summary>
        /// LPWStr marshals each string field as a pointer to a null-terminated UTF-16 string, so
        /// the struct is copied, not pinned, when passed to native code.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)] public string Name;
        [MarshalAs(UnmanagedType.LPWStr)] public string Comment;
        public uint Type;
        public Guid Id;
        [MarshalAs(UnmanagedType.LPWStr)] public string ImagePath;
        [MarshalAs(UnmanagedType.LPWStr)] public string DisplayName;
        public uint Flags;
        [MarshalAs(UnmanagedType.LPWStr)] public string Vendor;
        [MarshalAs(UnmanagedType.LPWStr)] public string Version;
    }
}
