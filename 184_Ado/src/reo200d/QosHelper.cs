/*
 * Forwards QoS updates to NSSystem unless both traffic type and QoS value are zero, and closes a
 * nonzero QoS handle.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Net;
using System.Net.Sockets;

namespace reo200d{

internal sealed class QosHelper {

	public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int qosValue) {
		bool nothingRequested = trafficType == 0 && qosValue == 0;
		if (nothingRequested) {
			return;
		}
		NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, qosValue);
	}

	public static void CloseQosHandle(ref IntPtr qosHandle) {
		bool isClosed = qosHandle == IntPtr.Zero;
		if (!isClosed) {
			NSSystem.QOSCloseHandle(qosHandle);
			// Resetting the handle to zero makes a repeated close do nothing.
			qosHandle = IntPtr.Zero;
		}
	}
}

}
