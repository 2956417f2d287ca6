/*
 * Forwards QoS settings for a socket pair to NSSystem, which updates the caller's handle and flow
 * id by reference; CloseQosHandle releases that handle afterwards.
 */
using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace dds220b
{
    internal sealed class QosTools
    {
        public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int qosValue)
        {
            // With both traffic type and QoS value zero, no native call is made and the handle and
            // flow id stay as passed.
            bool nothingRequested = trafficType == 0 && qosValue == 0;

            if (!nothingRequested)
            {
                NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, qosValue);
            }
        }

        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            bool noHandle = !(qosHandle != System.IntPtr.Zero);

            if (!noHandle)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes a second close call do nothing.
                qosHandle = System.IntPtr.Zero;
            }
        }
    }
}
