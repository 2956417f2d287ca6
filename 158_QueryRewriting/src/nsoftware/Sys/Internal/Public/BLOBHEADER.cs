/*
 * Mirrors the Windows CryptoAPI BLOBHEADER: a type, a version, a reserved short and a key
 * algorithm id, in native field order.
 */
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct BLOBHEADER
	{
		internal byte bType;

		internal byte bVersion;

		internal short reserved;

		internal int aiKeyAlg;
	}
}
