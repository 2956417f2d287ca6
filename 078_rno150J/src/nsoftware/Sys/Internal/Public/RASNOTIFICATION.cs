/*
 * Notification event bits; RASCN_All is 0xF, the OR of the four single-bit events.
 */
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum RASNOTIFICATION
  {
    RASCN_Connection     = 0x00000001,
    RASCN_Disconnection  = 0x00000002,
    RASCN_BandwidthAdded = 0x00000004,
    RASCN_BandwidthRemoved = 0x00000008,
    RASCN_All = 0x0000000F
  }
}
