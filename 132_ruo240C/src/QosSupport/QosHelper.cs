/*
 * Forwards socket QoS updates to NSSystem and closes the resulting handle. The handle is passed by
 * ref, so both methods share it and a close resets it.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace QosSupport {
    internal sealed class QosHelper {
        public static void UpdateQos(Socket socket, Socket peer, ref IntPtr qosHandle, short priority, ref int flowId, int rate) {
            // When priority and rate are both 0 the call is skipped, leaving qosHandle and flowId
            // unchanged.
            bool noQos = priority == 0 && rate == 0;
            if (!noQos) {
                NSSystem.UpdateQOS(socket, peer, null, ref qosHandle, priority, ref flowId, rate);
            }
        }

        public static void CloseQosHandle(ref IntPtr qosHandle) {
            bool isClosed = !(qosHandle != IntPtr.Zero);
            if (!isClosed) {
                NSSystem.QOSCloseHandle(qosHandle);
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
