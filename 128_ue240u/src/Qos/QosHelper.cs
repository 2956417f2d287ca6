/*
 * Passes QoS updates for a socket pair to NSSystem and closes the resulting handle, resetting it
 * to zero so that a repeated close does nothing.
 */
using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace Qos
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket localSocket, Socket remoteSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags)
        {
            // When both values are zero, NSSystem is not called and qosHandle and flowId stay
            // unchanged.
            bool flag = trafficType != 0 || flags != 0;
            if (flag)
            {
                NSSystem.UpdateQOS(localSocket, remoteSocket, null, ref qosHandle, trafficType, ref flowId, flags);
            }
        }

        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            bool flag = qosHandle != IntPtr.Zero;
            if (flag)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
