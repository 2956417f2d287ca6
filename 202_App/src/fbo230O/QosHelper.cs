using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace fbo230O
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int rate)
        {
            // When both the traffic type and the rate are zero, the update is skipped, so
            // qosHandle and flowId keep the values passed in.
            bool nothingRequested = trafficType == 0 && rate == 0;
            if (!nothingRequested)
            {
                NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, rate);
            }
        }

        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            bool isClosed = !(qosHandle != IntPtr.Zero);
            if (!isClosed)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes a second call skip the close, because the check above
                // treats IntPtr.Zero as already closed.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
