/*
 * Chain record: trust status, ElementCount, a pointer to an array of NativeCertChainElement
 * pointers, and a trust-list pointer.
 */
using System.Windows.Forms;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal struct NativeChainInfo
	{
		public int Size;
		public CERT_TRUST_STATUS TrustStatus;
		public int ElementCount;
		public unsafe NativeCertChainElement** Elements;
		public unsafe void* TrustListInfo;
	}
}
