/*
 * Applies QoS settings to a socket pair through native calls and later releases the QoS handle,
 * with the caller's ref variables holding the handle and flow id between calls.
 */
using System;
using System.Data.Common;

namespace zenrovik
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(System.Net.Sockets.Socket localSocket, System.Net.Sockets.Socket remoteSocket, ref nint qosHandle, short trafficType, ref int flowId, int flags)
        {
            // When traffic type and flags are both zero, the native call is skipped and the handle
            // and flow id stay unchanged.
            bool flag = trafficType != 0 || flags != 0;
            if (flag)
            {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(localSocket, remoteSocket, null, ref qosHandle, trafficType, ref flowId, flags);
            }
        }

        public static void CloseQosHandle(ref nint qosHandle)
        {
            bool flag = qosHandle != IntPtr.Zero;
            if (flag)
            {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes a repeated close do nothing.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
