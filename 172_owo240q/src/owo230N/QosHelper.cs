/*
 * Forwards QoS updates for a socket pair to NSSystem only when the priority or traffic value is
 * nonzero, and closes the shared QoS handle at most once.
 */
using System;
using System.Net.Sockets;

namespace owo230N
{
	internal sealed class QosHelper
	{
		public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short priority, ref int flowId, int trafficValue)
		{
			if ((priority != 0 || trafficValue != 0))
			{
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, priority, ref flowId, trafficValue);
			}
		}

		public static void CloseQosHandle(ref IntPtr qosHandle)
		{
			if (qosHandle != IntPtr.Zero)
			{
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Resetting the handle to zero makes a second close call do nothing.
				qosHandle = IntPtr.Zero;
			}
		}

	}
}
