/*
 * Forwards QoS updates and handle closing to NSSystem, skipping updates that set neither priority
 * nor rate.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace dbo230h
{
	internal sealed class QosHelper
	{
		public static void UpdateQos(Socket socket, Socket remoteSocket, ref IntPtr qosHandle, short priority, ref int flowId, int rate)
		{
			bool flag2 = priority == 0 && rate == 0;
			if (!flag2)
			{
				NSSystem.UpdateQOS(socket, remoteSocket, null, ref qosHandle, priority, ref flowId, rate);
			}
		}

		public static void CloseQosHandle(ref IntPtr qosHandle)
		{
			bool flag2 = qosHandle != IntPtr.Zero;
			if (flag2)
			{
				NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the caller's handle makes a second close call do nothing.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
