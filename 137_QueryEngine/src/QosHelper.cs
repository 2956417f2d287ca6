/*
 * Wraps quality-of-service calls on a socket pair: ApplyQos forwards settings only when any are
 * set, and CloseQosHandle releases and clears the handle both share.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Net.Sockets;
namespace QueryEngine
{
	internal sealed class QosHelper
	{
		public static void ApplyQos(Socket localSocket, Socket remoteSocket, ref nint qosHandle, short trafficType, ref int flowId, int priority)
		{
			// Zero traffic type and zero priority mean nothing was requested, so the call is
			// skipped and qosHandle and flowId stay unchanged.
			bool flag = trafficType == 0 && priority == 0;
			if (!flag)
			{
				NSSystem.UpdateQOS(localSocket, remoteSocket, null, ref qosHandle, trafficType, ref flowId, priority);
			}
		}

		public static void CloseQosHandle(ref nint qosHandle)
		{
			bool flag = qosHandle != IntPtr.Zero;
			if (flag)
			{
				NSSystem.QOSCloseHandle(qosHandle);
				// Clearing the caller's handle makes a repeated close a no-op.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
