/*
 * Passes a socket's QoS settings to NSSystem only when there is something to set, and closes the
 * resulting handle exactly once by zeroing it afterward.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace SocketQos
{
	internal sealed class QosHelper
	{
		public static void UpdateQos(Socket socket, Socket otherSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int qosValue)
		{
			// With both values zero, the handle and flow id are left unchanged.
			if (trafficType != 0 || qosValue != 0)
			{
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, otherSocket, null, ref qosHandle, trafficType, ref flowId, qosValue);
			}
		}

		public static void CloseQosHandle(ref IntPtr qosHandle)
		{
			if (qosHandle != IntPtr.Zero)
			{
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the handle makes a second call a no-op, because the guard above skips a
				// zero handle.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
