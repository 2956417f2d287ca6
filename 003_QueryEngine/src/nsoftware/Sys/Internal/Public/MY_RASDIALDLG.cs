/*
 * Dialog parameter block whose dwSize is set to the struct size; the three IntPtr fields make that
 * size differ between 32-bit and 64-bit processes, so compute it with Marshal.SizeOf rather than
 * using a constant.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// hwndOwnder is a pointer-sized window handle.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct MY_RASDIALDLG
	{
		public int dwSize;
		public IntPtr hwndOwnder;
		public int dwFlags;
		public int xDlg;
		public int yDlg;
		public int dwSubEntry;
		public int dwError;
		public IntPtr reserved1;
		public IntPtr reserved2;
	}
}
