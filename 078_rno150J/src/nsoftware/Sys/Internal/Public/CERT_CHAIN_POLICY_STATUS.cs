/*
 * Sequential layout for a chain policy status result: a size field, an error code, a chain index
 * and an element index, then an untyped extra-status pointer, which makes the struct unsafe.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct CERT_CHAIN_POLICY_STATUS
	{
		public int cbSize;
		public uint dwError;
		public uint lChainIndex;
		public uint lElementIndex;
		public void* pvExtraPolicyStatus; // void* pointer
	}
}
