/*
 * Wraps QoS calls for a socket pair, sharing one handle that updates receive by reference and the
 * close releases.
 */
using System;
using System.Data.SqlClient;
using System.Net.Sockets;

namespace fi240Q
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket socket, Socket socket2, ref IntPtr qosHandle, short qosBE, ref int qosFlowId, int bufferSize)
        {
            // Skips the call entirely when both values are zero, leaving the handle and flow id
            // untouched.
            if (qosBE != 0 || bufferSize != 0)
            {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, socket2, null, ref qosHandle, qosBE, ref qosFlowId, bufferSize);
            }
        }

        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            if (qosHandle != IntPtr.Zero)
            {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes a repeated close a no-op.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
