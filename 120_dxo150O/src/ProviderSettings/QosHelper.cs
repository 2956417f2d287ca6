/*
 * Wraps native quality-of-service calls for sockets: one applies a traffic setting and fills in a
 * handle, the other closes that handle.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace ProviderSettings {
    internal sealed class QosHelper {
        public static void UpdateSocketQos(Socket socket, Socket remoteSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int qosIndex) {
            // When trafficType and qosIndex are both zero, the update is skipped and qosHandle and
            // flowId stay unchanged.
            if (trafficType != 0 || qosIndex != 0) {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, remoteSocket, null, ref qosHandle, trafficType, ref flowId, qosIndex);
            }
        }

        public static void ReleaseQosHandle(ref IntPtr qosHandle) {
            if (qosHandle != IntPtr.Zero) {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the caller's handle makes a repeated release do nothing rather than
                // close the handle twice.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
