/*
 * Network protocol flags 1, 2 and 4; Ipx takes 2 implicitly.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EntryProtocols
	{
		RASNP_NetBEUI = 1,
		RASNP_Ipx,
		RASNP_Ip = 4
	}
}
