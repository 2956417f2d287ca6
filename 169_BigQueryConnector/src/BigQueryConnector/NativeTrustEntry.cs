/*
 * Trust status plus a counted array of pointers to NativeChainContext values.
 */
using nsoftware.Sys.Internal.Public;

namespace BigQueryConnector
{
    internal unsafe struct NativeTrustEntry
    {
        public int Size;
        public CERT_TRUST_STATUS TrustStatus;
        public int ChainCount;
        public NativeChainContext** Chains;
    }
}
