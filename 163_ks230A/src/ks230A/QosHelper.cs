using System;
using System.Net;

#pragma warning disable 1591

namespace ks230A
{
	internal sealed class QosHelper
	{
		/// <summary>
		/// Update the QOS settings related to the supplied sockets.
		///
		/// Nothing is done when neither a DSCP value nor a flow is given.
		/// </summary>
		public static void UpdateQos(System.Net.Sockets.Socket pSendingSocket,System.Net.Sockets.Socket pReceivingSocket,ref IntPtr hQOS, short pDSCP, ref int pPeakBandwidth, int pFlow)
		{
			// The call is made only when a DSCP or a flow is non-zero.
			if (!((pDSCP == 0 && pFlow == 0)))
			{
				// The destination endpoint is passed as null.
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(pSendingSocket, pReceivingSocket , null, ref hQOS, pDSCP, ref pPeakBandwidth, pFlow );
			}
		}

		public static void CloseQosHandle(ref IntPtr hQOS)
		{
			if ((hQOS != IntPtr.Zero))
			{
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(hQOS);
				// Zeroing the handle after closing makes repeated calls do nothing, so the same
				// handle is never closed twice.
				hQOS = IntPtr.Zero;
			}
		}

	}
}
