/*
 * Forwards QoS updates to NSSystem only when a traffic type or flags are given, and closes a QoS
 * handle and then zeroes the caller's reference.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace Net
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket socket, Socket remoteSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags)
        {
            // When both values are zero, nothing is called and qosHandle and flowId stay
            // unchanged.
            if (trafficType != 0 || flags != 0)
            {
                NSSystem.UpdateQOS(socket, remoteSocket, null, ref qosHandle, trafficType, ref flowId, flags);
            }
        }

        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            if (qosHandle != IntPtr.Zero)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes a repeat call on the same variable do nothing.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
