namespace QosSupport {
	internal sealed class QosHelper {
		public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket remoteSocket, ref nint qosHandle, short trafficType, ref int flowId, int bandwidth) {
			// The update is skipped only when both traffic type and bandwidth are zero; a nonzero
			// value in either passes the handle and flow id by reference for updating.
			bool noQos = trafficType == 0 && bandwidth == 0;
			if (!noQos) {
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, remoteSocket, (System.Net.EndPoint)null, ref qosHandle, trafficType, ref flowId, bandwidth);
			}
		}

		public static void CloseQosHandle(ref nint qosHandle) {
			// A zero handle means nothing is open, so nothing is closed.
			bool isZero = !(qosHandle != System.IntPtr.Zero);
			if (!isZero) {
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Resetting to zero makes a repeated call do nothing.
				qosHandle = System.IntPtr.Zero;
			}
		}
	}
}
