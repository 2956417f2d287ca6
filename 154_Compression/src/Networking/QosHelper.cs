/*
 * Forwards QoS settings for a socket pair to NSSystem, keeping the handle and flow id in the
 * caller's variables, and later closes that handle.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace Networking
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags)
        {
            // Traffic type 0 with flags 0 skips the native call, leaving qosHandle and flowId
            // unchanged.
            bool skip = (trafficType == (short)0) && (flags == 0);
            if (!skip)
            {
                NSSystem.UpdateQOS(socket, peerSocket, (System.Net.EndPoint)null, ref qosHandle, trafficType, ref flowId, flags);
            }
        }

        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            bool isEmpty = !(qosHandle != IntPtr.Zero);
            if (!isEmpty)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes a second close do nothing.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
