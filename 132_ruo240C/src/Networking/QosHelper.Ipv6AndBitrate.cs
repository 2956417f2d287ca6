namespace Networking {
	using System;
	using System.Net.Sockets;
	using System.Net;
	internal sealed class QosHelper {
		// If a bitrate limit or a QOS value was requested,
		// use the QOS API to tag the sockets accordingly.
		public static void UpdateQos(Socket socket, Socket socket6, ref IntPtr qosHandle, short qosValue, ref int flowId, int maxBitrate) {
			// With both values zero nothing is tagged, and qosHandle and flowId stay unchanged.
			if ((maxBitrate != 0 || qosValue != 0)) {
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, socket6, (EndPoint)null, ref qosHandle, qosValue, ref flowId, maxBitrate);
			}
		}
		public static void CloseQosHandle(ref IntPtr qosHandle) {
			if ((qosHandle != IntPtr.Zero)) {
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Reset so a repeated close is a no-op and later UpdateQos calls get a fresh
				// handle instead of reusing a closed one.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
