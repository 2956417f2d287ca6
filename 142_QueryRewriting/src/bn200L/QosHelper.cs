/*
 * Forwards QOS updates for a socket pair and closes the QOS handle, passing the handle and flow id
 * by reference so the caller's copies change.
 */
namespace bn200L
{
    using System;
    using nsoftware.Sys.Internal.Public;

    internal sealed class QosHelper {
      public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket remoteSocket, ref IntPtr handle, Int16 priority, ref Int32 flowId, Int32 bandwidth)
      {
        // With priority and bandwidth both zero, no call runs and handle and flowId stay as
        // passed.
        bool nothingRequested = priority == 0 && bandwidth == 0;
        if (!nothingRequested)
        {
          nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, remoteSocket, null, ref handle, priority, ref flowId, bandwidth);
        }
      }
      
      public static void CloseQosHandle(ref IntPtr handle)
      {
        bool isClosed = !(handle != IntPtr.Zero);
        if (!isClosed)
        {
          nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(handle);
          // Zeroing the caller's handle makes a second close a no-op.
          handle = IntPtr.Zero;
        }
      }
    }
}
