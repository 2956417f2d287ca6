/*
 * Bit flags for framing protocols; Slip takes the implicit value 2.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EntryFramingProtocols
	{
		RASFP_Ppp = 1,
		RASFP_Slip,
		RASFP_Ras = 4
	}
}
