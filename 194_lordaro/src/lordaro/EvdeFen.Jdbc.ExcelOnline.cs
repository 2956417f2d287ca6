/*
 * Passes QoS updates to the platform only when a traffic type or flags are set, and closes a
 * nonzero QoS handle, then zeroes it.
 */
namespace lordaro {
	sealed class QosHelper {
		public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket socket2, ref nint qosHandle, short trafficType, ref int flowId, int flags) {
			bool flag = trafficType != 0 || flags != 0;
			if (flag) {
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, socket2, null, ref qosHandle, trafficType, ref flowId, flags);
			}
		}
		public static void CloseQosHandle(ref nint qosHandle) {
			bool flag = qosHandle != 0;
			if (flag) {
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the handle makes any repeat call skip the close.
				qosHandle = 0;
			}
		}
	}
}
