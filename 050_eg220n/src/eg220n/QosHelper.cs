/*
 * Applies QOS settings to a socket pair only when a traffic type or rate is given, and releases a
 * QOS handle at most once by zeroing it after closing.
 */
using System;
using nsoftware.Sys.Internal.Public;
using System.Net.Sockets;
using System.Net;

namespace eg220n {
	internal sealed class QosHelper {
		public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int rate)
		{
			// With both values zero the call is skipped, leaving qosHandle and flowId unchanged.
			if (trafficType != 0 || rate != 0) {
				NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, rate);
			}
		}

		public static void CloseQosHandle(ref IntPtr qosHandle)
		{
			if (qosHandle != IntPtr.Zero) {
				NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing makes a repeated close do nothing.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
