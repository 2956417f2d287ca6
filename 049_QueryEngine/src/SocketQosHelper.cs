/*
 * Passes QoS settings for a socket pair to NSSystem, which gets the caller's handle and flow id by
 * reference, and later closes a non-zero handle and clears it.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
    internal sealed class SocketQosHelper
    {
        public static void ApplySocketQos(Socket localSocket, Socket remoteSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags)
        {
            // A zero traffic type with zero flags skips the call and leaves qosHandle and flowId
            // unchanged.
            bool flag = trafficType == 0 && flags == 0;
            if (!flag)
            {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(localSocket, remoteSocket, null, ref qosHandle, trafficType, ref flowId, flags);
            }
        }
        public static void ReleaseQosHandle(ref IntPtr qosHandle)
        {
            bool flag = !(qosHandle != IntPtr.Zero);
            if (!flag)
            {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the caller's handle makes a repeated release do nothing.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
