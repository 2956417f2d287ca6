/*
 * Length-prefixed byte buffer: cbData bytes starting at the native address pbData.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CRYPT_BLOB
	{
		public int cbData;

		public IntPtr pbData;
	}
}
