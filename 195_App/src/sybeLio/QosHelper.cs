/*
 * Wraps NSSystem QoS calls: UpdateQos tags a socket pair using a handle and flow id kept by the
 * caller, and CloseQosHandle releases that handle.
 */
using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace sybeLio {
  internal sealed class QosHelper {
    public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int priority) {
      // Zero traffic type with zero priority requests no QoS, so the native call is skipped and
      // qosHandle and flowId stay unchanged.
      bool noQos = trafficType == 0 && priority == 0;
      if (!noQos) {
        NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, priority);
      }
    }

    public static void CloseQosHandle(ref IntPtr qosHandle) {
      bool isClosed = !(qosHandle != IntPtr.Zero);
      if (!isClosed) {
        NSSystem.QOSCloseHandle(qosHandle);
        // Resetting to zero makes a second close skip the native call.
        qosHandle = IntPtr.Zero;
      }
    }
  }
}
