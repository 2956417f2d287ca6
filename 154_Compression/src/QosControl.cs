using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace Compression
{
	internal sealed class QosControl
	{
		public static void UpdateQos(Socket socket, Socket otherSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int priority)
		{
			// When both traffic type and priority are zero, no QOS update is made, so qosHandle
			// and flowId keep their incoming values.
			bool flag = trafficType == 0 && priority == 0;
			if (!flag)
			{
				NSSystem.UpdateQOS(socket, otherSocket, null, ref qosHandle, trafficType, ref flowId, priority);
			}
		}

		public static void CloseQosHandle(ref IntPtr qosHandle)
		{
			bool flag = qosHandle != IntPtr.Zero;
			if (flag)
			{
				NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the handle after closing makes a repeated call a no-op instead of
				// closing the same handle twice.
				qosHandle = IntPtr.Zero;
			}
		}

	}
}
