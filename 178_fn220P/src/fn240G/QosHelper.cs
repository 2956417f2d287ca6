/*
 * Wraps the NSSystem QOS calls, where the caller keeps the QOS handle and flow id and passes them
 * by reference to both methods.
 */
using System;
using System.Net;
using nsoftware.Sys.Internal.Public;
using System.Net.Sockets;

namespace fn240G {
  #region QosHelper
  internal sealed class QosHelper {
    // UpdateQOS
    public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flowRate) {
      // When traffic type and flow rate are both zero, the call is skipped.
      if (trafficType != 0 || flowRate != 0)
        NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, flowRate);
    }
    // QOSCloseHandle
    public static void CloseQosHandle(ref IntPtr qosHandle) {
      if (qosHandle != IntPtr.Zero) {
        NSSystem.QOSCloseHandle(qosHandle);
        // Zeroing the handle makes a second close call do nothing.
        qosHandle = IntPtr.Zero;
      }
    }
  }
  #endregion
}
