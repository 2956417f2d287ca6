/*
 * Chain element layout: a CERT_CONTEXT pointer, a CERT_TRUST_STATUS, an nint, two
 * NativeByteArrayInfo pointers and a char pointer. NativeTrustInfo holds arrays of pointers to it.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Runtime.CompilerServices;
using System.Security;
namespace CodeMessages
{
    internal struct NativeCertChainInfo
    {
        public int Size;
        public unsafe CERT_CONTEXT* CertContext;
        public CERT_TRUST_STATUS TrustStatus;
        public nint RevocationInfo;
        public unsafe NativeByteArrayInfo* IssuanceUsage;
        public unsafe NativeByteArrayInfo* ApplicationUsage;
        public unsafe char* ExtendedErrorInfo;
    }
}
