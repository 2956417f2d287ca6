/*
 * Pointer-based name and value record whose StructLayout fixes the size at 512 bytes. The declared
 * fields take the start of the struct and the rest is padding.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
namespace CodeMessages
{
    [StructLayout(LayoutKind.Sequential, Size = 512)]
    internal struct NativeStringBufferInfo
    {
        public unsafe char* Name;
        public unsafe char* Value;
        public uint Type;
        public uint Length;
        public uint Flags;
        public unsafe void* Data;
        public uint Reserved;
    }
}
