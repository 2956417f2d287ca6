/*
 * Mirrors the CryptoAPI key blob header: type and version bytes, a 16-bit reserved field, then a
 * 32-bit algorithm identifier.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[StructLayout(LayoutKind.Sequential)]
	internal struct BLOBHEADER
	{
		internal byte bType;
		internal byte bVersion;
		internal short reserved;
		internal int aiKeyAlg;
	}
}
