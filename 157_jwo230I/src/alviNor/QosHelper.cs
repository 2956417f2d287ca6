/*
 * Applies and releases socket quality-of-service settings through NSSystem, with the handle and
 * flow id held in the caller's ref variables between calls.
 */
using System;
using System.Net;
using System.Net.Sockets;

using nsoftware.Sys.Internal.Public;

namespace alviNor
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket socket, Socket peer, ref IntPtr qosHandle, short dscp, ref int flowId, int burstSize)
        {
            // With both values zero the native call is skipped, leaving qosHandle and flowId
            // unchanged.
            bool nothingRequested = dscp == 0x0 && burstSize == 0x0;

            if (!nothingRequested)
            {
                NSSystem.UpdateQOS(socket,
                    peer,
                    null,
                    ref qosHandle,
                    dscp,
                    ref flowId,
                    burstSize);
            }
        }

        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            bool notOpen = !(qosHandle != IntPtr.Zero);

            if (!notOpen)
            {
                NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes a repeated close a no-op.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
