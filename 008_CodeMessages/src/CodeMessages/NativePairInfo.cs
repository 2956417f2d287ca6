/*
 * Holds two pointer-sized integers (nint) side by side, in declaration order.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Runtime.CompilerServices;
using System.Security;
namespace CodeMessages
{
    internal struct NativePairInfo
    {
        public nint First;
        public nint Second;
    }
}
