using System;
using System.Net;
using nsoftware.Sys.Internal.Public;
using System.Net.Sockets;

namespace dto230v {
#pragma warning disable
  /// <summary>
  /// Static helpers that leave QoS state untouched when no setting applies, and treat IntPtr.Zero
  /// as the marker for "no handle".
  /// </summary>
  internal sealed class QosHelper {
    
    // <summary>
    // This method updates the QoS state if the traffic type or the flags are non-zero.
    // </summary>
    public static void UpdateQos(Socket listenSocket, Socket socket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags) {
      // Only both zero skips the call, so a nonzero traffic type or nonzero flags alone is enough.
      if ( ! (trafficType == 0 && flags == 0)) {
        NSSystem.UpdateQOS(listenSocket, socket, (EndPoint)null, ref qosHandle, trafficType, ref flowId, flags);
      }
    }
    
    // <summary>
    // This method closes the QoS handle if it is valid and then marks it as invalid.
    // </summary>
    // <param name="qosHandle">The handle that will be closed if it is valid.</param>
    public static void CloseQosHandle(ref IntPtr qosHandle) {
      if ( ! (qosHandle == IntPtr.Zero)) {
        NSSystem.QOSCloseHandle(qosHandle);
        // Resetting to zero makes a second close a no-op rather than closing the same handle
        // twice.
        qosHandle = IntPtr.Zero;
      }
    }
    
  }
}
