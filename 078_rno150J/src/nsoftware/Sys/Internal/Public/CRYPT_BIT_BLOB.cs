/*
 * Byte-counted bit string: cbData bytes at pbData, of which cUnusedBits bits in the last byte are
 * unused.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct CRYPT_BIT_BLOB
	{
		public int cbData;
		public byte* pbData; // BYTE* pointer
		public int cUnusedBits;
	}
}
