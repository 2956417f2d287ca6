/*
 * Extension record: an object identifier held as a byte-string pointer, a critical flag, and a
 * value blob.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_EXTENSION
	{
		public unsafe byte* pszObjId;

		public bool fCritical;

		public CRYPT_BLOB Value;
	}
}
