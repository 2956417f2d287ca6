/*
 * Wraps native QoS calls on a socket: Update forwards settings unless traffic type and flags are
 * both zero, and Close releases a nonzero handle.
 */
using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace DriverInternals
{
    internal sealed class QosHandle
    {
        public static void Update(Socket socket, Socket otherSocket, ref IntPtr handle, short trafficType, ref int flowId, int flags)
        {
            // With both values zero, handle and flowId are left unchanged.
            bool skip = trafficType == 0 && flags == 0;
            if (!skip)
            {
                NSSystem.UpdateQOS(socket, otherSocket, null, ref handle, trafficType, ref flowId, flags);
            }
        }

        public static void Close(ref IntPtr handle)
        {
            bool skip = !(handle != IntPtr.Zero);
            if (!skip)
            {
                NSSystem.QOSCloseHandle(handle);
                // Zeroing the caller's handle makes a second Close do nothing.
                handle = IntPtr.Zero;
            }
        }
    }
}
