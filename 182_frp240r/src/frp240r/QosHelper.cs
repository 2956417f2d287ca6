/*
 * Passes QoS updates for a socket pair to NSSystem only when a traffic type or bandwidth is given,
 * and closes a QoS handle once, then clears it.
 */
using System;
using System.Net.Sockets;

using nsoftware.Sys.Internal.Public;

namespace frp240r
{
  internal sealed class QosHelper
  {
    public static void UpdateQos(Socket socket, Socket remoteSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int bandwidth)
    {
      bool noSettings;
      // When both values are zero, the update is skipped and qosHandle and flowId keep their
      // passed values.
      noSettings = trafficType == 0 && bandwidth == 0;
      bool flag = !noSettings;
      if (flag)
      {
        NSSystem.UpdateQOS(socket, remoteSocket, null, ref qosHandle, trafficType, ref flowId, bandwidth);
      }
    }

    public static void CloseQosHandle(ref IntPtr qosHandle)
    {
      bool isClosed;
      isClosed = !(qosHandle != IntPtr.Zero);
      bool flag = !isClosed;
      if (flag)
      {
        NSSystem.QOSCloseHandle(qosHandle);
        // Clearing the handle makes any later call a no-op.
        qosHandle = IntPtr.Zero;
      }
    }

  }
}
