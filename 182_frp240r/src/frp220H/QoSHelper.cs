/*
 * Passes QoS updates for a socket pair to NSSystem and closes the QoS handle by reference,
 * resetting it to zero.
 */
namespace frp220H {
    sealed class QoSHelper {
        public static void UpdateQoS(System.Net.Sockets.Socket sndsoc, System.Net.Sockets.Socket rcvsoc, ref nint socketQoSHandle, short tos, ref int cid, int sequenceNumber) {
            // When tos and sequenceNumber are both zero, no call is made and socketQoSHandle and
            // cid stay unchanged.
            var skip = tos == 0 && sequenceNumber == 0;
            if (!skip)
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(sndsoc, rcvsoc, default, ref socketQoSHandle, tos, ref cid, sequenceNumber);
        }
        /// <summary>
        /// A zero handle means nothing to close; resetting it after closing makes a second call do
        /// nothing.
        /// </summary>
        public static void CloseQoSHandle(ref nint handle) { var noHandle = !(handle != System.IntPtr.Zero); if (!noHandle) { nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(handle); handle = default; } }
    }
}
