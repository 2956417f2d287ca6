/*
 * Applies native QoS settings to a socket pair and releases the returned handle, with the handle
 * and flow id passed by reference so callers keep them between calls.
 */
using System;
using nsoftware.Sys.Internal.Public;
using System.Net.Sockets;

namespace owo240q {
    internal sealed class QosHelper
    {

        public static void UpdateQos(Socket socket, Socket remoteSocket, ref IntPtr qosHandle, short priority, ref int flowId, int rate)
        {
            // When both priority and rate are zero, no native call is made and the handle and flow
            // id stay unchanged.
            if (priority != 0 || rate != 0) NSSystem.UpdateQOS(socket, remoteSocket, null, ref qosHandle, priority, ref flowId, rate);
        }

        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            if (qosHandle != IntPtr.Zero)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes any later close call do nothing.
                qosHandle = IntPtr.Zero;
            }
        }

    }
}
