/*
 * Guards calls to NSSystem quality-of-service routines: updates are skipped when traffic type and
 * rate are both zero, and a handle is closed only while nonzero.
 */
using System;
using nsoftware.Sys.Internal.Public;
using System.Net.Sockets;

namespace ehp200V {
  internal sealed class QosHelper {
    public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int rate) {
      bool skip = trafficType == 0 && rate == 0;
      if (!skip) {
        NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, rate);
      }
    }
    public static void CloseQosHandle(ref IntPtr qosHandle) {
      bool isClosed = qosHandle == IntPtr.Zero;
      if (!isClosed) {
        NSSystem.QOSCloseHandle(qosHandle);
        // Resetting to zero makes a second close do nothing.
        qosHandle = IntPtr.Zero;
      }
    }
  }
}
