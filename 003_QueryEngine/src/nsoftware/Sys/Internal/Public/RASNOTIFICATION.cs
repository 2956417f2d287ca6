/*
 * Notification flag bits; Disconnection is implicitly 2, and RASCN_All is 15, the OR of all four
 * bits.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum RASNOTIFICATION
	{
		RASCN_Connection = 1,
		RASCN_Disconnection,
		RASCN_BandwidthAdded = 4,
		RASCN_BandwidthRemoved = 8,
		RASCN_All = 15
	}
}
