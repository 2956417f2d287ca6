/*
 * Sequential struct holding an int size, two uint fields and an unsafe char pointer.
 */
using nsoftware.Sys.Internal.Public;
using System.Runtime.CompilerServices;
using System.Security;
namespace CodeMessages
{
    internal struct NativeSizeInfo
    {
        public int Size;
        public uint AuthType;
        public uint Checks;
        public unsafe char* ServerName;
    }
}
