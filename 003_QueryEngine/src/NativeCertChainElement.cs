/*
 * Certificate chain element: a certificate context pointer, its trust status, a revocation info
 * handle, two usage lists held as NativePointerPair pointers, and an error text pointer.
 */
using System;
using System.Windows.Forms;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal struct NativeCertChainElement
	{
		public int Size;
		public unsafe CERT_CONTEXT* Certificate;
		public CERT_TRUST_STATUS TrustStatus;
		public IntPtr RevocationInfo;
		public unsafe NativePointerPair* IssuanceUsage;
		public unsafe NativePointerPair* ApplicationUsage;
		public unsafe char* ErrorInfo;
	}
}
