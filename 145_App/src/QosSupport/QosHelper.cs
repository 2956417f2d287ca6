/*
 * Applies QoS to a socket through NSSystem only when the setting or the options are nonzero, and
 * closes the resulting handle just once.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace QosSupport {
	internal sealed class QosHelper {
		public static void UpdateQos(Socket socket, Socket peer, ref IntPtr qosHandle, short setting, ref int flowId, int options) {
			if (setting != 0 || options != 0) {
				NSSystem.UpdateQOS(socket, peer, null, ref qosHandle, setting, ref flowId, options);
			}
		}

		public static void CloseQosHandle(ref IntPtr qosHandle) {
			if (qosHandle != IntPtr.Zero) {
				NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the handle turns a repeated close into a no-op instead of closing it
				// twice.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
