/*
 * Forwards QoS updates for a socket pair to NSSystem.UpdateQOS, skipping them when both traffic
 * type and rate are zero, and closes a QoS handle passed by reference.
 */
using System;
using System.Net;
using System.Net.Sockets;
using static nsoftware.Sys.Internal.Public.NSSystem;

namespace qualaria
{
	internal sealed class QosHelper
	{
		public static void UpdateQos(Socket socket, Socket remoteSocket, ref nint qosHandle, short trafficType, ref int flowId, int rate)
		{
			bool skip = trafficType == 0 && rate == 0;
			if (!skip)
			{
				UpdateQOS(socket, remoteSocket, null, ref qosHandle, trafficType, ref flowId, rate);
			}
		}

		public static void CloseQosHandle(ref nint qosHandle)
		{
			bool isZero = !(qosHandle != IntPtr.Zero);
			if (!isZero)
			{
				QOSCloseHandle(qosHandle);
				// Zeroing the caller's handle makes a repeated close call skip QOSCloseHandle.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
