/*
 * Passes QoS updates for a socket pair to the library, skipping the call when both traffic type
 * and DSCP are zero, and closes the QoS handle.
 */
using System;
using System.Net.Sockets;

namespace EvdeFen.ODBCm.SAPHANA.Network
{
    internal sealed class QosHelper {
        public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int dscpValue) {
            if (!(trafficType == 0 && dscpValue == 0)) nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, dscpValue);
        }

        public static void CloseHandle(ref IntPtr qosHandle) {
            if (qosHandle != IntPtr.Zero) {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle through the ref makes a later call skip instead of closing
                // the same handle again.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
