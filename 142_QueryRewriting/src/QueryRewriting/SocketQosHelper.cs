/*
 * Wraps NSSystem QoS calls, passing the handle and flow id by ref to the update, and closing the
 * handle once before zeroing it.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace QueryRewriting
{
    sealed class SocketQosHelper
    {
        public static void UpdateSocketQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags)
        {
            // The update runs unless trafficType and flags are both zero.
            bool skipUpdate = (trafficType == 0) && (flags == 0);

            if (!skipUpdate)
            {
                NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, flags);
            }
        }

        public static void CloseQosHandle(ref IntPtr ctx)
        {
            bool hasHandle = !(ctx == IntPtr.Zero);
            if (!hasHandle) return;

            NSSystem.QOSCloseHandle(ctx);
            // Zeroing makes a repeated close return early.
            ctx = IntPtr.Zero;
        }
    }
}
