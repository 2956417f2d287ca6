/*
 * Forwards socket QoS updates to NSSystem with no endpoint, and closes a QoS handle once, zeroing
 * it afterward.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace Networking
{
#nullable disable
  internal sealed class QosHelper
  {
    public static void UpdateQos(
      System.Net.Sockets.Socket socket,
      System.Net.Sockets.Socket remoteSocket,
      ref IntPtr qosHandle,
      short qosType,
      ref int flowId,
      int qosValue)
    {
      // Skipped only when type and value are both zero; type 0 with value 5 still updates.
      if (!((int) qosType == 0 & qosValue == 0))
        NSSystem.UpdateQOS(socket, remoteSocket, (System.Net.EndPoint) null, ref qosHandle, qosType, ref flowId, qosValue);
    }

    public static void CloseQosHandle(ref IntPtr qosHandle)
    {
      if (!(qosHandle != IntPtr.Zero))
        return;
      NSSystem.QOSCloseHandle(qosHandle);
      // Zeroing makes a repeated call return early instead of closing again.
      qosHandle = IntPtr.Zero;
    }
  }
}
