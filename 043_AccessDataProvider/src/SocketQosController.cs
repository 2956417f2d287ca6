/*
 * Applies socket quality-of-service settings through a handle and flow id the caller keeps, passed
 * by reference; ReleaseQosHandle later closes that handle.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Async;
using nsoftware.IPWorks;
using nsoftware.Sys.Internal.Public;

namespace AccessDataProvider {
  internal sealed class SocketQosController {
    public static void ApplyQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int priority) 
    {
      bool skip = false;
      // When both values are zero the update is skipped, leaving the handle and flow id untouched.
      skip = (((trafficType == 0)) && (priority == 0));
      if (!(skip)) {
        NSSystem.UpdateQOS(socket, peerSocket, (EndPoint)null, ref qosHandle, trafficType, ref flowId, priority);
      }
    }
    public static void ReleaseQosHandle(ref IntPtr qosHandle) 
    {
      bool isOpen = false;
      isOpen = (qosHandle != IntPtr.Zero);
      if (isOpen) {
        NSSystem.QOSCloseHandle(qosHandle);
        // Resetting to zero makes a repeated release do nothing.
        qosHandle = IntPtr.Zero;
      }
    }
  }
}
