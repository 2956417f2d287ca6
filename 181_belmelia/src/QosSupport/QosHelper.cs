using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace QosSupport
{
	internal sealed class QosHelper
	{
		public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short priority, ref int flowId, int flags)
		{
			// When priority and flags are both zero, the native call is skipped and qosHandle and
			// flowId keep their current values.
			if (priority != 0 || flags != 0)
			{
				EndPoint remoteEndPoint = null;
				NSSystem.UpdateQOS(socket, peerSocket, remoteEndPoint, ref qosHandle, priority, ref flowId, flags);
				return;
			}
		}

		public static void CloseQosHandle(ref IntPtr qosHandle)
		{
			if (qosHandle != IntPtr.Zero)
			{
				NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the handle makes a repeated call a no-op, so the same handle is never
				// closed twice.
				qosHandle = IntPtr.Zero;
				return;
			}
		}
	}
}
