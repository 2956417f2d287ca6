/*
 * Applies QoS settings to sockets through a native call, with the caller holding the QoS handle
 * and flow id between calls; CloseQosHandle releases that handle.
 */
namespace rcp240Y {
	using System;
	using System.Net;
	using System.Net.Sockets;
	using nsoftware.Sys.Internal.Public;
	
	internal sealed class QosHelper {
		public static void UpdateQos(Socket socket, Socket partnerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int dscpValue) {
			// With both values zero, no native call is made, so qosHandle and flowId stay
			// unchanged.
			bool skip = (trafficType == 0 && dscpValue == 0);
			if (!skip) {
				NSSystem.UpdateQOS(socket, partnerSocket, null, ref qosHandle, trafficType, ref flowId, dscpValue);
			}
		}
		
		public static void CloseQosHandle(ref IntPtr qosHandle) {
			bool isClosed = !(qosHandle != IntPtr.Zero);
			if (!isClosed) {
				NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the handle makes any later call do nothing instead of closing it again.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
