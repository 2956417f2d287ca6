/*
 * Applies and releases socket quality-of-service settings through an external system helper; both
 * methods share a handle the caller holds by reference, which UpdateQos may set and CloseQosHandle
 * releases.
 */
#region Using Directives

using System;

using System.Net;
using System.Net.Sockets;

#endregion Using Directives

namespace SalesforceConnector
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(Socket socket, Socket remoteSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags)
        {
            // When traffic type and flags are both zero, the call is skipped, leaving the handle
            // and flow id unchanged.
            bool skip = trafficType == 0 && flags == 0;
            if (!skip)
            {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, remoteSocket, null, ref qosHandle, trafficType, ref flowId, flags);
            }
        }

        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            bool skip = !(qosHandle != IntPtr.Zero);
            if (!skip)
            {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes a repeated close do nothing.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
