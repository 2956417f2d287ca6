/*
 * Applies DSCP/TOS QoS settings to two sockets through an nsoftware system helper, then releases
 * the resulting handle. The handle is passed by reference, so the update call can fill it in and
 * the close call frees it and resets it.
 */
namespace ExcelOnline.Settings {
    internal sealed class QosNative {

        public static void UpdateQos(
            System.Net.Sockets.Socket socket,
            System.Net.Sockets.Socket socket2,
            ref System.IntPtr QOS_handle,
            short DSCPValue,
            ref int flowId,
            int TOS)
        {
            // When both values are zero, the native update is skipped and QOS_handle and flowId
            // keep their values.
            bool noQosRequested = (DSCPValue == 0 && TOS == 0);
            if (!noQosRequested) {
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(
                    socket,
                    socket2,
                    null,
                    ref QOS_handle,
                    DSCPValue,
                    ref flowId,
                    TOS);
            }
        }

        public static void CloseQosHandle(ref System.IntPtr QOS_handle) {
            bool noHandle = !(QOS_handle != System.IntPtr.Zero);
            if (!noHandle) {
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(QOS_handle);
                // Resetting to zero makes a repeated close call do nothing rather than pass the
                // freed handle again.
                QOS_handle = System.IntPtr.Zero;
            }
        }

    }
}
