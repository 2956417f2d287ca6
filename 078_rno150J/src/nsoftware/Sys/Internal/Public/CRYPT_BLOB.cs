/*
 * Byte count plus a pointer to native bytes, held as IntPtr so the struct needs no unsafe context.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[StructLayout(LayoutKind.Sequential)]
	internal struct CRYPT_BLOB
	{
		public int cbData;
		public IntPtr pbData; // BYTE*
	}
}
