/*
 * Result of a chain policy check: cbSize holds the struct size, and dwError together with the
 * chain and element indexes reports the outcome.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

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
