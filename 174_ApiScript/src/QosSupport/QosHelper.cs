/*
 * Applies QoS settings to a socket through NSSystem and later releases the QoS handle, which the
 * caller holds and passes by ref to both methods.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace QosSupport
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int dscpValue)
        {
            // When both the traffic type and the DSCP value are zero, nothing was requested and
            // NSSystem is not called.
            bool nothingRequested = trafficType == 0 && dscpValue == 0;
            if (!nothingRequested)
            {
                NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, dscpValue);
            }
        }

        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            bool isEmpty = !(qosHandle != IntPtr.Zero);
            if (!isEmpty)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Resetting the handle to zero makes a repeated close do nothing.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
