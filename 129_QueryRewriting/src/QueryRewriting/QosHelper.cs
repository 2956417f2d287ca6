/*
 * Wraps two native QoS calls: applying a traffic type or flags to a socket pair, and closing the
 * resulting QoS handle.
 */
using System;
using System.Net.Sockets;
using System.Net;
using nsoftware.Sys.Internal.Public;

namespace QueryRewriting
{
	internal sealed class QosHelper
	{
		public static void UpdateQos(Socket socket, Socket targetSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags)
		{
			// When both are zero, no call is made and qosHandle and flowId keep their values.
			if (trafficType != 0 || flags != 0)
			{
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, targetSocket, null, ref qosHandle, trafficType, ref flowId, flags);
			}
		}
		public static void ReleaseQosHandle(ref IntPtr qosHandle)
		{
			if (qosHandle != IntPtr.Zero)
			{
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the handle makes a second release call do nothing.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
