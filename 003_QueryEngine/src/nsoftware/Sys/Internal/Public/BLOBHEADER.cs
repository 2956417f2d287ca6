/*
 * Key blob header: a one-byte type, a one-byte version, a reserved short and the key algorithm id,
 * eight bytes in total.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct BLOBHEADER
	{
		internal byte bType;

		internal byte bVersion;

		internal short reserved;

		internal int aiKeyAlg;
	}
}
