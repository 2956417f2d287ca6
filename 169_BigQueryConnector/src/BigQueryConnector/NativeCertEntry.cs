/*
 * Unmanaged certificate chain element: certificate, trust status, revocation data, usage lists and
 * an extended error string.
 */
using nsoftware.Sys.Internal.Public;

namespace BigQueryConnector
{
    internal unsafe struct NativeCertEntry
    {
        public int Size;
        public CERT_CONTEXT* Certificate;
        public CERT_TRUST_STATUS TrustStatus;
        public nint RevocationInfo;
        public NativeNameList* IssuanceUsage;
        public NativeNameList* ApplicationUsage;
        public char* ExtendedErrorInfo;
    }
}
