/*
 * Top-level chain record: trust status, ChainCount, and a pointer to an array of NativeChainInfo
 * pointers.
 */
using System.Windows.Forms;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal struct NativeChainStatus
	{
		public int Size;
		public CERT_TRUST_STATUS TrustStatus;
		public int ChainCount;
		public unsafe NativeChainInfo** Chains;
	}
}
