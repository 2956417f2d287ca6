/*
 * Unmanaged block with counted arrays of certificate pointers, store pointers and property ids,
 * each count stored just before its array, followed by flags, options, display flags, mode,
 * timeout and state.
 */
using nsoftware.Sys.Internal.Public;

namespace BigQueryConnector
{
    internal unsafe struct NativeStoreContext
    {
        public uint Size;
        public uint CertificateCount;
        public CERT_CONTEXT** Certificates;
        public void* Reserved;
        public uint StoreCount;
        public void** Stores;
        public uint PropertyCount;
        public uint* PropertyIds;
        public int Flags;
        public int Options;
        public int DisplayFlags;
        public uint Mode;
        public uint Timeout;
        public uint State;
    }
}
