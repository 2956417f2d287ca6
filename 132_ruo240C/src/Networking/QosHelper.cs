using System;
using nsoftware.Sys.Internal.Public;
using System.Net.Sockets;

namespace Networking
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short priority, ref int flowId, int trafficType)
        {
            // When priority and traffic type are both zero, the native call is skipped, so
            // qosHandle and flowId keep their current values.
            if (priority != 0 || trafficType != 0)
            {
                // qosHandle and flowId are passed by reference, so this call can replace them for
                // later updates and closing.
                NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, priority, ref flowId, trafficType);
            }
        }
        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            if (qosHandle != IntPtr.Zero)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Resetting to zero makes a repeated close call do nothing.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
