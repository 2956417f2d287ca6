/*
 * Applies QoS settings to a socket through NSSystem and later releases the QoS handle. The handle
 * and flow id are passed by ref so the caller keeps that state between calls.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Sockets;
using System.Resources;
using nsoftware.Async.Internal;
using nsoftware.Sys.Internal;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys.Internal.Private;

namespace NetworkQos {
    internal sealed class QosHelper {
        public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket otherSocket, ref nint qosHandle, short trafficType, ref int flowId, int priority) {
            // Only a zero traffic type together with a zero priority skips the native call; if
            // either is nonzero, the update runs.
            bool noSettings = trafficType == 0 && priority == 0;
            if(!noSettings) {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, otherSocket, (System.Net.EndPoint) null, ref qosHandle, trafficType, ref flowId, priority);
            }
        }
        public static void CloseQosHandle(ref nint qosHandle) {
            // A zero handle means no QoS handle is open.
            bool isClosed = !(qosHandle != System.IntPtr.Zero);
            if(!isClosed) {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Resetting to zero makes a second close do nothing instead of releasing the same
                // handle twice.
                qosHandle = System.IntPtr.Zero;
            }
        }
    }
}
