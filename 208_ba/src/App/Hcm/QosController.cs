/*
 * Sets QOS for a socket pair through NSSystem, filling the by-ref handle and flow id that
 * ReleaseQosHandle later closes.
 */
using nsoftware.Sys.Internal.Public;
using System.Net;
using System;
using System.Net.Sockets;

namespace App.Hcm
{
	internal sealed class QosController
	{
		public static void ApplyQos(Socket localSocket, Socket remoteSocket, ref IntPtr hQOS, short trafficType, ref int flowId, int qosFlags)
		{
			// When both are zero nothing is requested, so hQOS and flowId stay unchanged.
			if (trafficType != 0 || qosFlags != 0)
			{
				NSSystem.UpdateQOS(localSocket, remoteSocket, null, ref hQOS, trafficType, ref flowId, qosFlags);
			}
		}

		public static void ReleaseQosHandle(ref IntPtr hQOS)
		{
			if (hQOS != System.IntPtr.Zero)
			{
				NSSystem.QOSCloseHandle(hQOS);
				// Zeroing makes a second release a no-op.
				hQOS = System.IntPtr.Zero;
			}
		}
	}
}
