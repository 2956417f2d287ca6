/*
 * A count paired with a pointer to sbyte pointers; NativeGuidInfo and NativeCertChainInfo build on
 * it.
 */
using nsoftware.Sys.Internal.Public;
using System.Runtime.CompilerServices;
using System.Security;
namespace CodeMessages
{
    internal struct NativeByteArrayInfo
    {
        public uint Count;
        public unsafe sbyte** Identifiers;
    }
}
