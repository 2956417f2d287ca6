/*
 * Passes socket quality-of-service settings to a library routine only when there is something to
 * apply, and closes the returned handle at most once.
 */
namespace QueryRewriting {
    internal sealed class QosHelper {
        public static void ApplyQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket peerSocket, ref nint qosHandle, short trafficType, ref int flowId, int flags) {
            // Traffic type and flags both zero skips the call.
            if (!(trafficType == 0 && flags == 0)) {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, flags);
            }
        }
        public static void ReleaseQosHandle(ref nint qosHandle) {
            if (qosHandle != System.IntPtr.Zero) {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Reset so a second release does nothing.
                qosHandle = System.IntPtr.Zero;
            }
        }
    }
}
