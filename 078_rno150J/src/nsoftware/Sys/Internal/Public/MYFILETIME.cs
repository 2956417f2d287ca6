/*
 * FILETIME layout: one 64-bit tick count split into low and high unsigned 32-bit halves.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[StructLayout(LayoutKind.Sequential)]
	internal struct MYFILETIME
	{
		public uint dwLowDateTime;
		public uint dwHighDateTime;
	}
}
