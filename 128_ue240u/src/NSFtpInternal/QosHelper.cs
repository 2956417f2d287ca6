/*
 * Passes QoS updates for two sockets to NSSystem and closes the QoS flow handle, which is passed
 * by reference so both calls can change the caller's copy.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace NSFtpInternal
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket winsock, Socket winsock2, ref IntPtr qosFlowId, short qosLevel, ref int remainingBandwidth, int conAddr)
        {
            // Skipped only when both are zero; a nonzero value in either still calls through.
            if (!(qosLevel == 0 && conAddr == 0))
            {
                NSSystem.UpdateQOS(winsock, winsock2, null, ref qosFlowId, qosLevel, ref remainingBandwidth, conAddr);
            }
        }

        public static void CloseQosHandle(ref IntPtr qosFlowId)
        {
            if (qosFlowId != IntPtr.Zero)
            {
                NSSystem.QOSCloseHandle(qosFlowId);
                // Zeroing the handle makes a second close do nothing.
                qosFlowId = IntPtr.Zero;
            }
        }
    }
}
