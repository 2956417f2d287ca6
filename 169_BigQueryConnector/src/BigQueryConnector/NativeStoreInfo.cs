/*
 * Unmanaged block with counted arrays of certificate contexts, stores and NativeFileEntry records,
 * plus a callback pointer, flags, options and display flags.
 */
using nsoftware.Sys.Internal.Public;

namespace BigQueryConnector
{
    internal unsafe struct NativeStoreInfo
    {
        public uint Size;
        public uint Flags;
        public uint ContextCount;
        public CERT_CONTEXT** Contexts;
        public void* Callback;
        public uint StoreCount;
        public void** Stores;
        public uint Options;
        public uint DisplayFlags;
        public uint FileCount;
        public NativeFileEntry* Files;
    }
}
