/*
 * Applies socket QOS settings through native calls, keeps the native handle in caller-owned state,
 * and closes that handle at most once by resetting it to zero after release.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using nsoftware.Sys.Internal.Public;

namespace jwo220B {
    internal sealed class QosHelper { 
        
        // updates the socket's QOS settings.
        public static void UpdateQos(Socket socket, Socket otherSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flowValue) {
            // When both are zero no native call is made, so qosHandle and flowId keep their
            // passed-in values.
            if ((trafficType != 0) || (flowValue != 0))
                NSSystem.UpdateQOS(socket, otherSocket, null, ref qosHandle, trafficType, ref flowId, flowValue);
        }

        // closes the specified QOS handle.
        public static void CloseQosHandle(ref IntPtr qosHandle) {
            if (qosHandle != IntPtr.Zero) {
                NSSystem.QOSCloseHandle(qosHandle);
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
