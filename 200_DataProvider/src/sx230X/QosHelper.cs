/*
 * Wraps NSSystem QoS calls for a socket pair: UpdateQos applies a traffic type and rate through a
 * handle and flow id held by the caller, and CloseQos releases that handle and resets it.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace sx230X
{
	internal sealed class QosHelper
	{
		public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int trafficRate)
		{
			bool nothingToApply = trafficType == 0 && trafficRate == 0;
			// The call is skipped only when both type and rate are zero; if either one is nonzero,
			// the update still goes through.
			if (!nothingToApply)
			{
				NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, trafficRate);
			}
		}

		public static void CloseQos(ref IntPtr qosHandle)
		{
			bool isEmpty = !(qosHandle != IntPtr.Zero);
			if (!isEmpty)
			{
				NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the handle makes a repeated CloseQos call do nothing.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
