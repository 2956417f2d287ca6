/*
 * Forwards a socket pair's QoS priority and traffic type to native code only when either value is
 * nonzero, and releases a held QoS handle.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace QosSupport{
    internal sealed class QosHelper{
    public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short priority, ref int flowId, int trafficType) {
        bool nothingToSet = priority == 0 && trafficType == 0;
        if (!nothingToSet) {
            NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, priority, ref flowId, trafficType);
        }
    }
    public static void CloseQosHandle(ref IntPtr qosHandle) {
        bool noHandle = !(qosHandle != IntPtr.Zero);
        if (!noHandle) {
            NSSystem.QOSCloseHandle(qosHandle);
            // Zeroing the handle makes a repeated call do nothing, so the same handle is not
            // closed twice.
            qosHandle = IntPtr.Zero;
        }
    }
}
}
