/*
 * Struct of names, a version, a Guid, a path, a publisher, flags, a description and a location.
 * Each string field carries MarshalAs LPWStr, so when marshalled to native code it travels as a
 * pointer to a null-terminated UTF-16 string rather than as inline text.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
namespace CodeMessages
{
    internal struct NativeCatalogInfo
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Name;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string DisplayName;
        public uint Version;
        public Guid Id;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Path;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Publisher;
        public uint Flags;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Description;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Location;
    }
}
