/*
 * Forwards quality-of-service settings for a socket to NSSystem, and later closes the handle that
 * those calls fill in.
 */
using System;
using nsoftware.Sys.Internal.Public;
namespace dpp220Y
{
    internal sealed class QosHelper
    {
        public static void ApplyQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int priority)
        {
            // When both values are zero, no QoS was asked for, so the update is skipped and the
            // handle and flowId stay unchanged.
            bool noQos = (trafficType == 0) && (priority == 0);
            if (!noQos)
            {
                NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, priority);
            }
        }

        public static void ReleaseQosHandle(ref IntPtr qosHandle)
        {
            bool isClosed = !(qosHandle != IntPtr.Zero);
            if (!isClosed)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes a repeated release do nothing.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
