/*
 * Top of the pointer chain: a ChainCount beside a pointer to NativeTrustInfo pointers, together
 * with a CERT_TRUST_STATUS.
 */
using nsoftware.Sys.Internal.Public;
using System.Runtime.CompilerServices;
using System.Security;
namespace CodeMessages
{
    internal struct NativeTrustListInfo
    {
        public int Size;
        public CERT_TRUST_STATUS TrustStatus;
        public int ChainCount;
        public unsafe NativeTrustInfo** Chains;
    }
}
