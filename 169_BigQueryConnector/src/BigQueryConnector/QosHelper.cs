/*
 * Applies QoS settings to a socket pair through the platform helper and later closes the QoS
 * handle, which is passed by reference between these calls.
 */
using System;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using BigQueryConnector;
using nsoftware.Sys.Internal.Public;

namespace BigQueryConnector {
  sealed class QosHelper {
    public static void UpdateSocketQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int qosValue)
    {
      // When both are zero, no QoS is requested, so the platform call is skipped.
      bool nothingToApply = ((trafficType == 0) && (qosValue == 0));
      if (!nothingToApply)
      {
        NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, qosValue);
      }
    }

    public static void CloseQosHandle(ref IntPtr qosHandle)
    {
      bool noHandle = !(qosHandle != IntPtr.Zero);
      if (!noHandle)
      {
        NSSystem.QOSCloseHandle(qosHandle);
        // Resetting to zero makes a repeated close skip the release.
        qosHandle = IntPtr.Zero;
      }
    }
  }
}
