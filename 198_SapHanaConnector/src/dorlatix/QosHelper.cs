/*
 * Passes socket quality-of-service requests to NSSystem: UpdateQos hands over a caller-held handle
 * and flow id by reference, skipping the call when traffic type and flags are both zero, and
 * CloseQosHandle closes that handle.
 */
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace dorlatix
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(
            Socket socket,
            Socket peerSocket,
            ref nint qosHandle,
            short trafficType,
            ref int flowId,
            int flags)
        {
            bool noQos = trafficType == 0 && flags == 0;
            if (!noQos)
            {
                NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, flags);
            }
        }

        public static void CloseQosHandle(ref nint qosHandle)
        {
            bool isEmpty = !(qosHandle != System.IntPtr.Zero);
            if (!isEmpty)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Resetting to zero makes a later close of the same handle do nothing.
                qosHandle = System.IntPtr.Zero;
            }
        }
    }
}
