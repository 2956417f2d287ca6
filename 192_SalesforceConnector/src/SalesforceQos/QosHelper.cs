/*
 * Applies a traffic type or DSCP mark to a socket pair only when one is set, and later closes the
 * handle that the QoS call writes.
 */
using System;
using System.Net.Sockets;

namespace SalesforceQos {
	internal sealed class QosHelper {
		public static void UpdateQos(Socket socket, Socket peerSocket, ref System.IntPtr qosHandle, short trafficType, ref int flowId, int dscpValue) {
			// If both values are zero, no QoS is applied, and qosHandle and flowId stay unchanged.
			bool noQos = trafficType == 0 && dscpValue == 0;
			if (!noQos) {
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, dscpValue);
			}
		}
		public static void CloseQosHandle(ref System.IntPtr qosHandle) {
			bool noHandle = !(qosHandle != IntPtr.Zero);
			if (!noHandle) {
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Resetting to zero makes a repeated close call skip the handle.
				qosHandle = IntPtr.Zero;
			}
		}
		public QosHelper() {
		}
	}

}
