using System;
using System.Net.Sockets;
namespace App.Buffers
{
	internal sealed class QosHelper
	{
		public QosHelper()
		{
		}
		public static void UpdateQos(Socket socket, Socket remoteSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flowSetting)
		{
			// When both the traffic type and the flow setting are zero, the call is skipped, so
			// qosHandle and flowId keep their current values.
			bool flag = trafficType == 0 && flowSetting == 0;
			if (!flag)
			{
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, remoteSocket, null, ref qosHandle, trafficType, ref flowId, flowSetting);
			}
		}
		public static void CloseQosHandle(ref IntPtr qosHandle)
		{
			// A zero handle means there is nothing open, so the method returns without calling the
			// close routine.
			bool flag = !(qosHandle != IntPtr.Zero);
			if (!flag)
			{
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// The handle is reset to zero after closing, so a second call does nothing.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
