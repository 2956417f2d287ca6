/*
 * Applies a socket's QoS priority and traffic class through the library and later releases the QoS
 * handle the two methods share by ref.
 */
namespace App.Records
{
    internal sealed class QosHelper
    {
        public static void UpdateSocketQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket otherSocket, ref nint qosHandle, short priority, ref int flowId, int trafficClass)
        {
            bool noQos = priority == 0 && trafficClass == 0;
            // When priority and traffic class are both zero, the call is skipped and the handle
            // and flow id stay unchanged.
            if (!noQos)
            {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, otherSocket, null, ref qosHandle, priority, ref flowId, trafficClass);
            }
        }

        public static void CloseQosHandle(ref nint qosHandle)
        {
            bool noHandle = !(qosHandle != System.IntPtr.Zero);
            if (!noHandle)
            {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing makes a repeated close a no-op.
                qosHandle = System.IntPtr.Zero;
            }
        }
    }
}
