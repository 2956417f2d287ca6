using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace fx220J
{
    internal sealed class SocketQos
    {
        // Apply the sending rate and token bucket size when either of them is set.
        public static void Update(Socket socket, Socket peerSocket, ref IntPtr handle, short rate, ref int flowId, int bucketSize)
		{
           
			// A rate and bucket size of zero both mean no limit, so the QoS call is skipped and
			// the handle and flowId are left unchanged.
			bool noLimits = (rate == 0 && bucketSize == 0);
			if (!noLimits)
			{
				NSSystem.UpdateQOS(socket, peerSocket, null, ref handle, rate, ref flowId, bucketSize);
			}
		}






        // Close the QoS handle if one has been opened.
        public static void Close(ref IntPtr handle)
		{
            
			bool isOpen = handle != IntPtr.Zero;
			if (isOpen)
			{
				NSSystem.QOSCloseHandle(handle);
				// Reset to zero after closing so a second Close call skips the handle instead of
				// closing it twice.
				handle = IntPtr.Zero;
			}
		}
    }
}
