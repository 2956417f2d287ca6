/*
 * Passes QoS settings for a socket and its peer to NSSystem, keeping a handle and flow id that
 * callers hold by reference; CloseQosHandle releases that handle.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace rys220G {
	internal sealed class QosHelper {

		public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int dscpValue) {
			bool skip;
			// When both are zero, the update is skipped and qosHandle and flowId keep their
			// values.
			skip = (trafficType == 0 && dscpValue == 0);

			if (!skip) {
				NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, dscpValue);
			}
		}

		public static void CloseQosHandle(ref IntPtr qosHandle) {
			bool hasHandle;
			hasHandle = (qosHandle != IntPtr.Zero);

			if (!hasHandle) {
				return;
			}

			NSSystem.QOSCloseHandle(qosHandle);
			// Zeroing the handle makes a repeated call return early instead of closing the same
			// handle twice.
			qosHandle = IntPtr.Zero;
		}

	}
}
