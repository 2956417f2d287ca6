/*
 * Passes rate and variance for a socket pair to a native QOS layer, and releases the QOS handle it
 * tracks.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace ixberia {
    internal sealed class QosHelper {
        /// <summary>Updates the outbound QOS settings applied to a connected socket.</summary>
        public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short rate, ref int errorCode, int variance) {
                                // When rate and variance are both zero, nothing is sent and
                                // qosHandle and errorCode keep their values.
                                if (rate != 0 || variance != 0) {
                        nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, rate, ref errorCode, variance);
                        }
        }

        /// <summary>Deallocates the system-maintained QOS variables in memory.</summary>
        public static void CloseQosHandle(ref IntPtr qosHandle) {
                                if (qosHandle != IntPtr.Zero) {
                        nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                        // Resetting the caller's handle makes a repeated CloseQosHandle call do
                        // nothing.
                        qosHandle = IntPtr.Zero;
                        }
        }
    }
}
