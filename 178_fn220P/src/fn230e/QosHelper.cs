/*
 * Passes socket QoS updates to NSSystem and closes the handle those updates fill in; both methods
 * share that handle by reference.
 */
namespace fn230e {
    internal sealed class QosHelper  {
        public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket peerSocket, ref System.IntPtr qosHandle, short trafficType, ref int flowId, int flags) {
            // A zero traffic type with zero flags makes no call, so qosHandle and flowId keep
            // their values.
            System.Boolean skip = trafficType == 0 && flags == 0;
            if(!skip) {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, flags);
            }
            
        }
        
        public static void CloseQosHandle(ref System.IntPtr qosHandle) {
            System.Boolean isEmpty = !(qosHandle != System.IntPtr.Zero);
            if(!isEmpty) {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes a repeat close call do nothing.
                qosHandle = System.IntPtr.Zero;
            }
            
        }
    }
}
