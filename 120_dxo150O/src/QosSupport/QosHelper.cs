/*
 * Passes socket QoS settings to native calls, applying traffic type and DSCP unless both are zero,
 * and closes a held QoS handle.
 */
namespace QosSupport {
	using System;
	using nsoftware.Sys.Internal.Public;
	using System.Net;
	using System.Net.Sockets;

	internal sealed class QosHelper {
		internal static char[] charTable;
		public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int dscpValue) {
			bool noSettings = trafficType == 0 && dscpValue == 0;
			if (!noSettings) {
				NSSystem.UpdateQOS(socket, peerSocket, (EndPoint)null, ref qosHandle, trafficType, ref flowId, dscpValue);
			}
		}
		public static void CloseQosHandle(ref IntPtr qosHandle) {
			bool noHandle = !(qosHandle != IntPtr.Zero);
			if (!noHandle) {
				NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the caller's handle makes a repeated close call do nothing.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
