/*
 * An int size, int flags and an untyped pointer to extra data.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Runtime.CompilerServices;
using System.Security;
namespace CodeMessages
{
    internal struct NativeVersionInfo
    {
        public int Size;
        public int Flags;
        public unsafe void* ExtraData;
    }
}
