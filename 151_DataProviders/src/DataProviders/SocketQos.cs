/*
 * Passes socket QoS settings to NSSystem, which may update the handle and flow id given by
 * reference; CloseQosHandle releases that handle and zeroes it, so a second close does nothing.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace DataProviders
{
   internal sealed class SocketQos
   {
      public static void UpdateQos(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType,
              ref int flowId, int rate)
      {
         // The call is skipped only when both values are zero; rate 0 with traffic type 1 still
         // reaches the library.
         bool noQos = (trafficType == 0) && (rate == 0);
         if (!noQos)
         {
            NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, rate);
         }
      }

      public static void CloseQosHandle(ref IntPtr qosHandle)
      {
         bool isOpen = qosHandle != IntPtr.Zero;

         if (isOpen)
         {
            NSSystem.QOSCloseHandle(qosHandle);
            qosHandle = IntPtr.Zero;
         }
      }
   }
}
