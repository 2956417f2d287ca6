/*
 * Applies QOS settings to a socket pair through NSSystem and closes the QOS handle; an update is
 * skipped when priority and traffic type are both zero.
 */
using System;
using System.Runtime.CompilerServices;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys;
using nsoftware.Sys.Internal;
using nsoftware.Sys.Internal.Public;

namespace NetQos{
 internal sealed class QosHelper{
  public static void UpdateQos(Socket socket, Socket peerSocket,ref IntPtr qosHandle,short priority, ref int flowId,int trafficType){
   bool nothingToApply=priority == 0 && trafficType == 0;
   if (! nothingToApply){
    NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle,priority,ref flowId,trafficType);
   }
  }
  public static void CloseQosHandle(ref IntPtr qosHandle){
   bool noHandle= ! (qosHandle !=System.IntPtr.Zero);
   if (! noHandle){
    NSSystem.QOSCloseHandle(qosHandle);
    // Resetting to zero makes a repeated call a no-op instead of closing the same handle twice.
    qosHandle = System.IntPtr.Zero;
   }
  }
 }
}
