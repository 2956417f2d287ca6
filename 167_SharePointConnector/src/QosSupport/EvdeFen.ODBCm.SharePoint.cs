/*
 * Applies a quality-of-service setting to a socket pair and later releases it, keeping the native
 * handle in a variable the caller owns and passes by ref to both methods.
 */
namespace QosSupport
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(global::System.Net.Sockets.Socket socket, global::System.Net.Sockets.Socket peerSocket, ref nint qosHandle, short trafficType, ref int flowId, int rate)
        {
            // With trafficType 0 and rate 0 nothing is applied, and qosHandle and flowId stay as
            // they were.
            bool noSettings = trafficType == 0 && rate == 0;
            if (!noSettings)
            {
                global::nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, (global::System.Net.EndPoint)null, ref qosHandle, trafficType, ref flowId, rate);
            }
        }

        public static void CloseQosHandle(ref nint qosHandle)
        {
            bool isClosed = !(qosHandle != global::System.IntPtr.Zero);
            if (!isClosed)
            {
                global::nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Resetting to zero makes a repeated close skip the native call.
                qosHandle = global::System.IntPtr.Zero;
            }
        }
    }
}
