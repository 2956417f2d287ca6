/*
 * Passes socket QoS settings to the nsoftware system library and closes the handle it returns.
 * qosHandle and flowId are passed by ref so callers keep them between calls.
 */
namespace EvdeFen.ODBCm.Snowflake
{
    internal sealed class QosHelper
    {
        public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket peerSocket, ref nint qosHandle, short trafficType, ref int flowId, int flowRate)
        {
            // With both traffic type and rate at zero, nothing is sent and qosHandle and flowId
            // stay unchanged.
            bool flag = trafficType == 0 && flowRate == 0;
            if (!flag)
            {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, flowRate);
            }
        }
        public static void CloseQosHandle(ref nint qosHandle)
        {
            bool flag = !(qosHandle != System.IntPtr.Zero);
            if (!flag)
            {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
                // Zeroing the handle makes a repeated close call do nothing.
                qosHandle = System.IntPtr.Zero;
            }
        }
    }
}
