/*
 * Applies and releases quality-of-service settings on a socket through native calls. The handle
 * returned by UpdateQos is the one CloseQosHandle later closes and clears.
 */
using System;

using System.Net.Sockets;

namespace Networking
{

    #pragma warning disable 1591
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags)
        {
            // With both values zero, the native call is skipped, leaving qosHandle and flowId
            // unchanged.
            bool flag = trafficType == 0 && flags == 0;

            if (!flag)
            {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, flags);
            }
        }


        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            bool flag = !(qosHandle == IntPtr.Zero);

            if (flag)
            {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes a repeat call a no-op.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
