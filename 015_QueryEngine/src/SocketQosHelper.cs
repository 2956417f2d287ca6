/*
 * Updates socket QoS through NSSystem only when a traffic type or flags are set, and closes a QoS
 * handle at most once by zeroing it.
 */
using System;
using System.Net.Sockets;
using nsoftware.Async;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine {
	internal sealed class SocketQosHelper {
		public static void UpdateSocketQos(Socket socket, Socket connectedSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags) {
			// When both are zero, the call is skipped and qosHandle and flowId stay unchanged.
			if (!(trafficType == 0 && flags == 0))
				NSSystem.UpdateQOS(socket, connectedSocket, null, ref qosHandle, trafficType, ref flowId, flags);
		}

		public static void CloseQosHandle(ref IntPtr qosHandle) {
			if (!(qosHandle == IntPtr.Zero)) {
				NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the handle makes later calls do nothing.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}// End Class
