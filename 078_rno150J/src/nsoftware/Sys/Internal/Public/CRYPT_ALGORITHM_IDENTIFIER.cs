/*
 * Names an algorithm by a null-terminated ANSI object identifier pointer, plus a blob with its
 * encoded parameters.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct CRYPT_ALGORITHM_IDENTIFIER
	{
		public byte* pszObjId; // LPSTR -> __nullterminated char* pointer
		public CRYPT_BLOB Parameters;
	}
}
