/*
 * Holds a CERT_TRUST_STATUS and an ElementCount beside a pointer to NativeCertChainInfo pointers,
 * plus an untyped pointer; NativeTrustListInfo points to these.
 */
using nsoftware.Sys.Internal.Public;
using System.Runtime.CompilerServices;
using System.Security;
namespace CodeMessages
{
    internal struct NativeTrustInfo
    {
        public int Size;
        public CERT_TRUST_STATUS TrustStatus;
        public int ElementCount;
        public unsafe NativeCertChainInfo** Elements;
        public unsafe void* TrustListInfo;
    }
}
