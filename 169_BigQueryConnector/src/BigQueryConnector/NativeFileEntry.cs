/*
 * Unmanaged record with a size, a counted array of llC entries, flags, a handle and a type.
 */
using nsoftware.Sys.Internal.Public;

namespace BigQueryConnector
{
    internal unsafe struct NativeFileEntry
    {
        public uint Size;
        public llC* Entries;
        public uint Count;
        public uint Flags;
        public nint Handle;
        public uint Type;
    }
}
