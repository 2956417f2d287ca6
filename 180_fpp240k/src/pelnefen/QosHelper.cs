using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace pelnefen
{
  internal sealed class QosHelper
  {
    public static void UpdateQos(Socket socket, Socket peerSocket, ref nint qosHandle, short trafficType, ref int flowId, int flags)
    {
      // When trafficType and flags are both zero, there is no QoS to apply, so the native call is
      // skipped and qosHandle and flowId are left unchanged.
      bool nothingToApply = trafficType == 0 && flags == 0;
      if (!nothingToApply)
      {
        NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, flags);
      }
    }

    public static void CloseQosHandle(ref nint qosHandle)
    {
      bool hasHandle = qosHandle != IntPtr.Zero;
      if (hasHandle)
      {
        NSSystem.QOSCloseHandle(qosHandle);
        // Resetting to zero after closing means a repeated call will not close the same handle
        // twice.
        qosHandle = IntPtr.Zero;
      }
    }
  }
}
