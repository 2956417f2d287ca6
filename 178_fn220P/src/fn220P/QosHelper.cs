/*
 * Forwards QoS settings for a socket pair to native calls and releases the resulting handle, which
 * callers keep through ref parameters.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace fn220P
{
	internal sealed class QosHelper
	{
		public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, Int16 trafficType, ref int flowId, int flowRate)
		{
			// A zero traffic type with a zero flow rate means no QoS, so qosHandle and flowId stay
			// untouched.
			bool qosNotRequested = trafficType == 0 && flowRate == 0;
			if (!qosNotRequested)
			{
				NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, flowRate);
			}
		}

		public static void CloseQosHandle(ref IntPtr qosHandle)
		{
			bool handleIsEmpty = !(qosHandle != IntPtr.Zero);
			if (!handleIsEmpty)
			{
				NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing after closing turns a repeated call into a no-op.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
