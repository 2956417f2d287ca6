/*
 * An int size followed by a NativeGuidInfo held by value.
 */
using nsoftware.Sys.Internal.Public;
using System.Runtime.CompilerServices;
using System.Security;
namespace CodeMessages
{
    internal struct NativeTimeInfo
    {
        public int Size;
        public NativeGuidInfo RequestedUsage;
    }
}
