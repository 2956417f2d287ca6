/*
 * Applies QoS settings to a socket through NSSystem and later closes the QoS handle, which both
 * methods take by reference.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys.Internal.NetCommon;

namespace GoogleDrive.Metadata {
  internal sealed class SocketQos {
    public static void ApplyQos(Socket socket, Socket remoteSocket, ref IntPtr qosHandle, short qosType, ref int flowId, int qosValue) {
      // With type and value both zero, no call is made and the handle and flow id stay unchanged.
      if (qosType != 0 || qosValue != 0) {
        NSSystem.UpdateQOS(socket, remoteSocket, null, ref qosHandle, qosType, ref flowId, qosValue);
      }
    }
    
    public static void ReleaseQosHandle(ref IntPtr qosHandle) {
      if(qosHandle != IntPtr.Zero) {
        NSSystem.QOSCloseHandle(qosHandle);
        // Resetting to zero makes a second release a no-op.
        qosHandle = IntPtr.Zero;
      }
    }
  }
}
