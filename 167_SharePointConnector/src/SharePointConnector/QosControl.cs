/*
 * Applies socket quality-of-service settings through NSSystem, then closes the QoS handle that
 * both methods take by reference.
 */
namespace SharePointConnector {
    using System;
    using System.Net;
    using System.Web;
    using System.Net.Mail;
    using System.Net.Sockets;
    using nsoftware.Sys;
    using nsoftware.Sys.Internal.Public;

    internal sealed class QosControl {

        public static void ApplyQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int rateLimit) {
            // The call is skipped only when both values are zero; trafficType 0 with rateLimit 500
            // still reaches UpdateQOS.
            bool nothingRequested = (0 == trafficType && 0 == rateLimit);
            if (!nothingRequested) {
                NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, rateLimit);
            }
        }
        
        public static void ReleaseQosHandle(ref IntPtr qosHandle) {
            bool isEmpty = !(IntPtr.Zero != qosHandle);
            if (!isEmpty) {
                NSSystem.QOSCloseHandle(qosHandle);
                // Resetting to zero makes a second release do nothing.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
