/*
 * Algorithm record: an object identifier as a byte-string pointer plus an encoded parameters blob.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CRYPT_ALGORITHM_IDENTIFIER
	{
		public unsafe byte* pszObjId;

		public CRYPT_BLOB Parameters;
	}
}
