/*
 * Mirrors the Windows CERT_CHAIN_POLICY_STATUS structure. Its void pointer field requires
 * compiling with unsafe code enabled.
 */
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_CHAIN_POLICY_STATUS
	{
		public int cbSize;

		public uint dwError;

		public uint lChainIndex;

		public uint lElementIndex;

		public unsafe void* pvExtraPolicyStatus;
	}
}
