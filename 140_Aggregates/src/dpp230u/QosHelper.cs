/*
 * Forwards QoS updates for a socket pair to NSSystem, skipping them when traffic type and rate are
 * both zero, and closes a non-zero QoS handle.
 */
namespace dpp230u {
  using System;

  using nsoftware.Sys.Internal.Public;

  sealed class QosHelper {
    public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket peerSocket, ref nint qosHandle, short trafficType, ref int flowId, int rate) {
      bool noQos = trafficType == 0 && rate == 0;
      if (!noQos) {
        NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, rate);
      }
    }
    public static void CloseQosHandle(ref nint qosHandle) {
      bool noHandle = !(qosHandle != System.IntPtr.Zero);
      if (!noHandle) {
        NSSystem.QOSCloseHandle(qosHandle);
        // Reset so a second close call does nothing.
        qosHandle = System.IntPtr.Zero;
      }
    }
  }
}
