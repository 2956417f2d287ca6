/*
 * Wraps NSSystem QoS calls for sockets, applying QoS only when a traffic type or priority is
 * nonzero, and closing a nonzero handle before resetting it.
 */
using nsoftware.Sys.Internal.Public;
using System.Net.Sockets;
namespace AmazonS3Metadata {
  internal sealed class QosHelper {
    public static void UpdateSocketQos(Socket socket, Socket parentSocket, ref nint qosHandle, short trafficType, ref int flowId, int priority) {
      bool skipQos = trafficType == 0 && priority == 0;
      if (!skipQos)
        NSSystem.UpdateQOS(socket, parentSocket, null, ref qosHandle, trafficType, ref flowId, priority);
    }

    public static void CloseQosHandle(ref nint qosHandle) {
      bool hasHandle = qosHandle != System.IntPtr.Zero;
      if (hasHandle) {
        NSSystem.QOSCloseHandle(qosHandle);
        // Zeroing through ref makes a repeated close skip the native call.
        qosHandle = System.IntPtr.Zero;
      }
    }
  }
}
