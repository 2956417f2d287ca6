using System;
using System.Net.Sockets;

namespace frp200W
{
	internal sealed class QosHelper
	{
		public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short dscpValue, ref int flowId, int trafficType)
		{
			// QoS is left untouched only when both the DSCP value and the traffic type are zero;
			// either one being nonzero triggers an update.
			bool flag = dscpValue == 0 && trafficType == 0;
			if (!flag) 
			{
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, dscpValue, ref flowId, trafficType);
			}
		}

		public static void CloseQosHandle(ref IntPtr qosHandle)
		{
			bool flag = qosHandle != IntPtr.Zero;
			if (!flag)
			{
				return;
			}
			nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
			// Resetting to zero makes a repeated close call return early instead of closing the
			// same handle twice.
			qosHandle = IntPtr.Zero;
		}
	}
}
