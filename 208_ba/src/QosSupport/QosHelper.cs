/*
 * Thin wrappers over NSSystem QoS calls that share a caller-owned handle passed by ref, so
 * updating and closing act on the same variable.
 */
using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace QosSupport {
    #region Internal Classes

    internal sealed class QosHelper {
        public static void UpdateQos(Socket socket, Socket otherSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags) {
            // With both values zero there is nothing to apply, so the handle and flow id are left
            // unchanged.
            bool nothingToSet = trafficType == 0 && flags == 0;
            if (!nothingToSet) {
                NSSystem.UpdateQOS(socket, otherSocket, (EndPoint)null, ref qosHandle, trafficType, ref flowId, flags);
            }

        }

        public static void CloseQosHandle(ref IntPtr qosHandle) {
            bool isOpen = qosHandle != IntPtr.Zero;
            if (isOpen) {
                NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes a second close call do nothing.
                qosHandle = IntPtr.Zero;
            }

        }
    }
    #endregion
}
