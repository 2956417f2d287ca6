/*
 * Applies socket QoS settings through native calls and closes the QoS handle; callers pass the
 * handle by reference, so an update may store one and a close resets it to zero.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Net.Sockets;
using System.Net.Security;
using System.Security;
using nsoftware.Sys.Internal.Public;
using System.Security.Cryptography.X509Certificates;

namespace calvidex {
internal sealed class QosHelper {
  public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short priority, ref int flowId, int rate) {
    // When priority and rate are both zero, the native update is skipped and qosHandle and flowId
    // keep their values.
    bool nothingToApply = priority == 0 && rate == 0;
    if (!nothingToApply) {
      NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, priority, ref flowId, rate);
    }
  }
  public static void CloseQosHandle(ref IntPtr qosHandle) {
    bool noHandle = !(qosHandle != IntPtr.Zero);
    if (!noHandle) {
      NSSystem.QOSCloseHandle(qosHandle);
      // Zeroing the handle makes a repeated close do nothing.
      qosHandle = IntPtr.Zero;
    }
  }
}
}
