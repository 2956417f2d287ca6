/*
 * Forwards QOS updates for a socket pair to NSSystem only when a traffic type or priority is set,
 * and closes a non-zero QOS handle, then resets it to zero so a repeated close does nothing.
 */
using System;
using nsoftware.Sys.Internal.Public;
using System.Net.Sockets;

namespace App.Interop {
    internal sealed class SocketQosHelper {
        public static void UpdateSocketQos(Socket socket, Socket connectedSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int priority) {
            // With both values zero the update is skipped, leaving qosHandle and flowId exactly as
            // passed in.
            bool skip = trafficType == 0 && priority == 0;
            if (!skip) {
                NSSystem.UpdateQOS(socket, connectedSocket, null, ref qosHandle, trafficType, ref flowId, priority);
            }
        }
        public static void CloseQosHandle(ref IntPtr qosHandle) {
            bool noHandle = !(qosHandle != IntPtr.Zero);
            if (!noHandle) {
                NSSystem.QOSCloseHandle(qosHandle);
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
