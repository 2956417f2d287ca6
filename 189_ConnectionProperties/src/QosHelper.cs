/*
 * Passes QoS settings for a pair of sockets to NSSystem and later closes the handle; the intPtr
 * handle, passed by ref to both methods, links applying and releasing.
 */
using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

#pragma warning disable CS1591

namespace ConnectionProperties {
    internal sealed class QosHelper {
        public static void ApplyQos(Socket socket, Socket socket2, ref IntPtr intPtr, short num, ref int num2, int num3)
        {
            // When num and num3 are both zero the call is skipped, leaving intPtr and num2
            // untouched.
            bool flag = num == 0 && num3 == 0;
            if (!flag)
            {
                NSSystem.UpdateQOS(socket, socket2, (EndPoint)null, ref intPtr, num, ref num2, num3);
            }
        }
        public static void ReleaseQosHandle(ref IntPtr intPtr)
        {
            bool flag = intPtr != IntPtr.Zero;
            if (!flag)
            {
                return;
            }
            NSSystem.QOSCloseHandle(intPtr);
            // Zeroing the handle makes a repeat release a no-op.
            intPtr = IntPtr.Zero;
        }
    }
}
