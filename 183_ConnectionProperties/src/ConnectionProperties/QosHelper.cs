/*
 * Applies QoS settings to a socket pair only when requested, and closes the QoS handle once,
 * resetting it.
 */
namespace ConnectionProperties {
    internal sealed class QosHelper {
        public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket remoteSocket, ref nint qosHandle, short trafficType, ref int flowId, int flowRate) {
            // With both values zero, qosHandle and flowId are left unchanged.
            bool skipUpdate = trafficType == 0 && flowRate == 0;
            if (!skipUpdate) {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, remoteSocket, null, ref qosHandle, trafficType, ref flowId, flowRate);
            }
        }
        public static void CloseQosHandle(ref nint qosHandle) {
            bool isEmpty = !(qosHandle != System.IntPtr.Zero);
            if (!isEmpty) {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing makes a second close call do nothing.
                qosHandle = System.IntPtr.Zero;
            }
        }
    }
}
