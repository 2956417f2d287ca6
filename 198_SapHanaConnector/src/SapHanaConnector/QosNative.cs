namespace SapHanaConnector {
	using System;
	
	internal sealed class QosNative {
		public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int rate) {
			// The native QoS update is skipped when both the traffic type and rate are zero,
			// leaving qosHandle and flowId unchanged.
			bool nothingRequested  = (((trafficType == 0) && (rate == 0)));
			if (!nothingRequested) {
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, rate);
			}
		}
		
		public static void CloseQosHandle(ref IntPtr qosHandle) {
			bool noHandle  = !(qosHandle != IntPtr.Zero);
			// A zero handle means none is open, so the close call is skipped.
			if (!noHandle) {
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Resetting to zero makes a repeat call a no-op instead of closing the same handle
				// twice.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
