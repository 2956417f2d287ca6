/*
 * 64-bit timestamp split into unsigned halves; the full value is ((ulong)dwHighDateTime << 32) |
 * dwLowDateTime.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct MYFILETIME
	{
		public uint dwLowDateTime;

		public uint dwHighDateTime;
	}
}
