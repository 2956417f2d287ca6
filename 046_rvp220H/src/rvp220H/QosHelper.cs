/*
 * Wraps the native QoS calls: the native update is skipped when no QoS is requested, and a closed
 * handle is zeroed so repeated closes are harmless.
 */
using System;
using System.Net.Sockets;
using System.Resources;

using System.Security.Cryptography;
using rvp220H;
using nsoftware.Sys;
using nsoftware.Sys.Internal.Public;

namespace rvp220H
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket sourceSocket, Socket destinationSocket, ref IntPtr qosHandle, short dscp, ref int flowId, int peakBps)
        {
            // A DSCP of 0 with a peak rate of 0 means no QoS, so the native call is skipped.
            bool noQos = ((dscp == 0) && (peakBps == 0));

            if(!noQos)
                NSSystem.UpdateQOS(sourceSocket, destinationSocket, null, ref qosHandle, dscp, ref flowId, peakBps);		

        }		

        public static void CloseQos(ref IntPtr qosHandle)
        {
            bool noHandle = !(qosHandle != IntPtr.Zero);

            if(!noHandle)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle means a second CloseQos call does nothing.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
