/*
 * Passes QoS settings for a socket to NSSystem and releases the handle afterward; updates are
 * skipped when nothing is set, and closing zeroes the handle so a second close does nothing.
 */
using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace NetworkQos
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType,
                             ref int flowId, int flags)
        {
            // With both trafficType and flags at zero, no call is made, so qosHandle and flowId
            // keep their values.
            bool skip = trafficType == 0 && flags == 0;
            if (!skip)
            {
                NSSystem.UpdateQOS(socket, peerSocket, (EndPoint)null, ref qosHandle, trafficType, ref flowId, flags);
            }
        }

        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            bool isZero = !(qosHandle != IntPtr.Zero);
            if (!isZero)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
