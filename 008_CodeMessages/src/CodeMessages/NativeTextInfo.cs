/*
 * Three char pointers, each followed by an int length field, plus an int Flags field; the pointers
 * require an unsafe context.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Runtime.CompilerServices;
using System.Security;
namespace CodeMessages
{
    internal struct NativeTextInfo
    {
        public unsafe char* User;
        public int UserLength;
        public unsafe char* Domain;
        public int DomainLength;
        public unsafe char* Password;
        public int PasswordLength;
        public int Flags;
    }
}
