/*
 * Applies or updates QOS settings on a socket pair through NSSystem, and releases the resulting
 * handle, which the caller holds and passes back by reference.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Net;
using System.Net.Sockets;

namespace rto200H
{
	internal sealed class QosHelper
	{
		public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short priority, ref int flowId, int bandwidth)
		{
			// Zero priority and zero bandwidth means nothing is requested, so the call is skipped
			// and qosHandle and flowId keep their values.
			bool flag = priority == 0 && bandwidth == 0;
			if (!flag)
			{
				NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, priority, ref flowId, bandwidth);
			}
		}

		public static void CloseQosHandle(ref IntPtr qosHandle)
		{
			bool flag = !(qosHandle != IntPtr.Zero);
			if (!flag)
			{
				NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the handle makes a later call skip the close.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
