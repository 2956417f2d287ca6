/*
 * Applies and releases socket QoS through NSSystem, passing the handle and flow id by ref so the
 * caller's variables carry them between calls.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace EvdeFen.ODBCm.MySQL.Net
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket socket, Socket acceptedSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int priority)
        {
            // A zero traffic type with zero priority means no QoS, so nothing is sent; trafficType
            // 1 with priority 0 still updates.
            bool noQos = trafficType == 0 && priority == 0;
            if (!noQos)
            {
                NSSystem.UpdateQOS(socket, acceptedSocket, null, ref qosHandle, trafficType, ref flowId, priority);
            }
        }

        public static void CloseQos(ref IntPtr qosHandle)
        {
            bool noHandle = !(qosHandle != IntPtr.Zero);
            if (!noHandle)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Resetting to zero turns a repeat close into a no-op.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
