/*
 * Interop struct that holds sbyte and char data pointers, a length, flags and a CRYPT_BLOB by
 * value; its pointer fields need unsafe code.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Runtime.CompilerServices;
using System.Security;
namespace CodeMessages
{
    internal struct NativeBlobInfo
    {
        public int Size;
        public unsafe sbyte* AnsiData;
        public unsafe char* WideData;
        public int Length;
        public int Flags;
        public CRYPT_BLOB Blob;
    }
}
