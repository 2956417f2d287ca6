/*
 * Applies QoS traffic-type and DSCP marking to a socket pair, keeping the native handle and flow
 * id in caller-held refs, and later releases that handle.
 */
using System;

namespace EvdeFen.ODBC.Core.Internal
{
	internal sealed class QosHelper
	{
		public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int dscpValue)
		{
			// When both values are zero, the native call is skipped and the refs stay unchanged.
			bool nothingToApply = trafficType == 0 && dscpValue == 0;
			if (!nothingToApply)
			{
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, dscpValue);
			}
		}

		public static void CloseQosHandle(ref IntPtr qosHandle)
		{
			bool noHandle = !(qosHandle != IntPtr.Zero);
			if (!noHandle)
			{
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the handle makes a repeated close a no-op.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
