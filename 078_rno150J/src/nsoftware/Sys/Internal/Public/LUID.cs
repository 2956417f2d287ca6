/*
 * Opaque 64-bit locally unique identifier, low 32 bits first; both halves are private.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[StructLayout(LayoutKind.Sequential)]
	internal struct LUID
	{
		private int LowPart;
		private int HighPart;
	}
}
