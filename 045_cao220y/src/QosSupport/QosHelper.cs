/*
 * Forwards QoS settings for a socket pair to NSSystem, passing the handle and flow id by
 * reference, and later releases that handle.
 */
using System;
using nsoftware.Sys.Internal.Public;
using System.Net;
using System.Net.Sockets;

namespace QosSupport
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket socket, Socket connectedSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int rate)
        {
            // Skipped only when traffic type and rate are both zero.
            if (!((trafficType == 0) && (rate == 0)))
                NSSystem.UpdateQOS(socket, connectedSocket, null, ref qosHandle, trafficType, ref flowId, rate);
        }

        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            if (qosHandle != IntPtr.Zero)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Zeroed so a second close skips the release call.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
