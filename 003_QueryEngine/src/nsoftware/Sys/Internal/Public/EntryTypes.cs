/*
 * Sequential entry kinds 1 to 4, counting up from Phone; they are not combinable flags.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EntryTypes
	{
		RASET_Phone = 1,
		RASET_Vpn,
		RASET_Direct,
		RASET_Internet
	}
}
