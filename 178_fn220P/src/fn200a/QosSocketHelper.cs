/*
 * Passes socket QoS updates and handle closing to NSSystem, skipping the call when nothing is
 * requested or no handle is open.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace fn200a {
	internal sealed class QosSocketHelper {

		public static void UpdateQos(Socket socket, Socket peerSocket, ref nint qosHandle, short trafficType, ref int flowId, int flags) {
			if (trafficType == 0 && flags == 0) return;
			NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, flags);
		}

		public static void CloseQosHandle(ref nint qosHandle) {
			if (qosHandle == IntPtr.Zero) return;
			NSSystem.QOSCloseHandle(qosHandle);
			// Zeroing the handle makes a repeat close return early.
			qosHandle = IntPtr.Zero;
		}
	}
}
