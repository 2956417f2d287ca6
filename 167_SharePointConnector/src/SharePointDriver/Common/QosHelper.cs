/*
 * Guards two NSSystem quality-of-service calls: updates are forwarded only when something is
 * requested, and a handle is closed only if nonzero.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;
namespace SharePointDriver.Common
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags)
        {
            // With traffic type and flags both zero, no call is made and qosHandle and flowId stay
            // unchanged.
            bool skip = trafficType == 0 && flags == 0;
            if (!skip)
            {
                NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, flags);
            }
        }

        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            bool skip = !(qosHandle != IntPtr.Zero);
            if (!skip)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Clearing the handle makes a repeated close skip the call.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
