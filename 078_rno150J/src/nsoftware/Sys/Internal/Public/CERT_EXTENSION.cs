/*
 * Native layout of one certificate extension: a null-terminated ANSI object identifier pointer, a
 * critical flag and the encoded value blob.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct CERT_EXTENSION
	{
		public byte* pszObjId;      // __nullterminated char* pointer
		public bool fCritical;
		public CRYPT_BLOB Value;
	}
}
