/*
 * Applies QoS settings to a socket pair and releases the QoS handle, which callers keep in a
 * variable passed by ref so both calls can update it.
 */
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace NetworkQos {
    internal sealed class QosHelper {
        public static void UpdateQos(Socket socket, Socket peerSocket, ref nint qosHandle, short trafficType, ref int flowId, int dscpValue) {
            // With traffic type and DSCP both zero, nothing is applied and the ref values stay
            // unchanged.
            bool skip = trafficType == 0 && dscpValue == 0;
            if (!skip) {
                NSSystem.UpdateQOS(socket, peerSocket, (System.Net.EndPoint) null, ref qosHandle, trafficType, ref flowId, dscpValue);
            }
        }
        public static void CloseQosHandle(ref nint qosHandle) {
            bool isEmpty = !(qosHandle != System.IntPtr.Zero);
            if (!isEmpty) {
                NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes a repeat call a no-op.
                qosHandle = System.IntPtr.Zero;
            }
        }
    }
}
