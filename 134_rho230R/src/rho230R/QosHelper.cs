/*
 * Guards two QoS calls: an update is skipped when traffic type and flags are both zero, and a
 * handle is closed only if it is nonzero.
 */
using System;

namespace rho230R {
	internal sealed class QosHelper {
		public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket peerSocket, ref nint qosHandle, short trafficType, ref int flowId, int flags) {
			bool noQos = trafficType == 0 && flags == 0;
			if (!noQos) {
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, flags);
			}
		}

		public static void CloseQosHandle(ref nint qosHandle) {
			bool isEmpty = !(qosHandle != System.IntPtr.Zero);
			if (!isEmpty) {
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Resetting to zero makes a repeated close a no-op.
				qosHandle = System.IntPtr.Zero;
			}
		}
	}
}
