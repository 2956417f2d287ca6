/*
 * Passes socket QoS settings to NSSystem: UpdateQos hands over the handle and flow id by
 * reference, so the call may set them for later use, and CloseQosHandle releases that same handle.
 */
using System;

using System.Runtime.CompilerServices;

namespace QuickBooksAdapter
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket remoteSocket, ref IntPtr qosHandle, short priority, ref int flowId, int rate)
        {
            // When priority and rate are both zero, no call is made and the handle and flow id
            // stay unchanged.
            bool skip = priority == 0 && rate == 0;
            if (!skip)
            {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, remoteSocket, null, ref qosHandle, priority, ref flowId, rate);
            }
        }

        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            bool isZero = !(qosHandle != IntPtr.Zero);
            if (!isZero)
            {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Resetting to zero makes a repeated close skip the release call.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
