/*
 * The three 32-bit fields that follow a BLOBHEADER in an RSA key blob: magic tag, key length in
 * bits, public exponent.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[StructLayout(LayoutKind.Sequential)]
	internal struct RSAPUBKEY
	{
		public int magic;
		public int bitlen;
		public int pubexp;
	}
}
