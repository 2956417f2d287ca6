/*
 * Wraps two native QoS calls: it updates a flow between two sockets only when a priority or
 * bandwidth is asked for, and it closes a handle and then clears it.
 */
using System;
using System.Net.Sockets;

using nsoftware.Sys.Internal.Public;

namespace sx200R
{
    /// <summary>
    /// QoS class.
    /// </summary>
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket sender, Socket receiver, ref IntPtr qosHandle, short flowPriority, ref int flowId, int guaranteedBandwidth)
        {
            // When both values are zero there is nothing to request, so the call is skipped and
            // qosHandle and flowId keep their values.
            if (flowPriority != 0 || guaranteedBandwidth != 0)
            {
                NSSystem.UpdateQOS(sender, receiver, null, ref qosHandle, flowPriority, ref flowId, guaranteedBandwidth);
            }
        }

        public static void CloseQosHandle(ref IntPtr handle)
        {
            if (handle != IntPtr.Zero)
            {
                NSSystem.QOSCloseHandle(handle);
                // Clearing the caller's handle makes a second close a no-op.
                handle = IntPtr.Zero;
            }
        }
    }
}
