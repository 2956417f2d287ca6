/*
 * Applies QoS settings to a socket pair through a library call and later releases the handle; the
 * handle and flow id are passed by ref so the caller holds them between calls.
 */
using System;

namespace ProviderMetadata
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket remoteSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int bandwidth)
        {
            // Only both zero skips the call; bandwidth 500 with type 0 still updates.
            var nothingToUpdate = trafficType == 0 && bandwidth == 0;
            if (!nothingToUpdate)
            {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, remoteSocket, null, ref qosHandle, trafficType, ref flowId, bandwidth);
            }
        }

        public static void CloseQosHandle(ref IntPtr qosHandle)
        {
            var handleIsEmpty = !(qosHandle != IntPtr.Zero);
            if (!handleIsEmpty)
            {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Resetting the caller's handle makes a second close do nothing.
                qosHandle = IntPtr.Zero;
            }
        }
    }
}
