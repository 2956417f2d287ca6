using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
  /// <summary>
  /// dwSize must be set before use. hwndOwnder is a pointer-sized window handle.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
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
