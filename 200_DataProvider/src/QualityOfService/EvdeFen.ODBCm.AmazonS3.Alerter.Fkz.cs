/*
 * Wraps two native QoS calls: updating a socket pair's QoS flow, skipped when priority and flow
 * flags are both zero, and closing a nonzero handle.
 */
using System;

namespace QualityOfService
{
  internal sealed class QosHelper
  {
    public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket peerSocket, ref IntPtr qosHandle, short priority, ref int flowId, int flowFlags)
    {
      if ((((priority != 0) || (flowFlags != 0))))
      {
        nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, priority, ref flowId, flowFlags);
      }
    }

    public static void CloseQosHandle(ref IntPtr qosHandle)
    {
      if (qosHandle != IntPtr.Zero)
      {
        nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
        // Zeroing the handle makes a second close call do nothing.
        qosHandle = System.IntPtr.Zero;
      }
    }
  }
}
