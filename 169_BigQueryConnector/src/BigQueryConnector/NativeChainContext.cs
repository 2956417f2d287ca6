/*
 * Unmanaged chain holding a trust status and ElementCount pointers to NativeCertEntry values.
 */
using nsoftware.Sys.Internal.Public;

namespace BigQueryConnector
{
    internal unsafe struct NativeChainContext
    {
        public int Size;
        public CERT_TRUST_STATUS TrustStatus;
        public int ElementCount;
        public NativeCertEntry** Elements;
        public void* TrustListInfo;
    }
}
