/*
 * 64-bit identifier split into private low and high 32-bit halves.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct LUID
	{
		private int LowPart;

		private int HighPart;
	}
}
