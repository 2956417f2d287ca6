/*
 * Applies and releases quality-of-service settings for a socket through library calls, keeping the
 * handle and flow id in variables the caller owns and passes by ref.
 */
namespace Networking
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket remoteSocket, ref nint qosHandle, short priority, ref int flowId, int trafficType)
        {
            // When priority and traffic type are both zero, no QoS is requested and the library is
            // never called.
            bool noQos = priority == 0 && trafficType == 0;

            if (!noQos)
            {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, remoteSocket, (System.Net.EndPoint)null, ref qosHandle, priority, ref flowId, trafficType);
            }
        }

        public static void CloseQos(ref nint qosHandle)
        {
            bool isEmpty = !(qosHandle != System.IntPtr.Zero);

            if (!isEmpty)
            {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes a repeated close skip the release.
                qosHandle = System.IntPtr.Zero;
            }
        }
    }
}
