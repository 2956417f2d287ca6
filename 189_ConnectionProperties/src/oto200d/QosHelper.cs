/*
 * Applies QoS settings to a socket through NSSystem and releases the QoS handle that results.
 */
using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace oto200d
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket socket, Socket otherSocket, ref IntPtr qosHandle, short priority, ref int flowId, int trafficType)
        {
            // Priority 0 with traffic type 0 skips the call, so qosHandle and flowId keep their
            // values.
            bool noQos = priority == 0 && trafficType == 0;
            if (!noQos)
            {
                NSSystem.UpdateQOS(socket, otherSocket, null, ref qosHandle, priority, ref flowId, trafficType);
            }
        }
        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            bool isZero = !(qosHandle != IntPtr.Zero);
            if (!isZero)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Resetting to zero makes a second close do nothing.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
