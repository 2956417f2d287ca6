/*
 * Requests QoS for a socket pair through NSSystem only when a traffic type or priority is set, and
 * closes the shared handle by reference.
 */
using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace DataProvider.Metadata
{
    internal sealed class QosHelper
    {
        public static void UpdateQualityOfService(Socket socket, Socket remoteSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int priority)
        {
            // When both are zero, no call is made and qosHandle and flowId stay as they were.
            bool flag = trafficType != 0 || priority != 0;
            if (flag)
            {
                NSSystem.UpdateQOS(socket, remoteSocket, null, ref qosHandle, trafficType, ref flowId, priority);
            }
        }

        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            bool flag = qosHandle != IntPtr.Zero;
            if (flag)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes a repeated close call do nothing.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
