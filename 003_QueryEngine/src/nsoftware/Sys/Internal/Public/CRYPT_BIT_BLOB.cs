/*
 * Bit string: a byte count, a data pointer, and the number of unused bits in the last byte.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CRYPT_BIT_BLOB
	{
		public int cbData;

		public unsafe byte* pbData;

		public int cUnusedBits;
	}
}
