/*
 * Passes QoS updates and handle closing on to NSSystem, skipping the update when there is nothing
 * to apply and clearing a flow handle once it is closed.
 */
namespace dds240O {
    using System;

    internal sealed class QosHelper {
        public static void UpdateQos(global::System.Net.Sockets.Socket socket, global::System.Net.Sockets.Socket socket2, ref IntPtr dwFlow, short statusFlags, ref int bufferSize, int bufferPointer) {
            // When statusFlags and bufferPointer are both zero, no call is made and dwFlow and
            // bufferSize stay unchanged.
            bool q = ((statusFlags != 0) || (bufferPointer != 0));
            if (q) {
                global::nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, socket2, null, ref dwFlow, statusFlags, ref bufferSize, bufferPointer);
            }
        }

        public static void CloseQosHandle(ref IntPtr dwFlow) {
            bool q = dwFlow != IntPtr.Zero;
            if (q) {
                global::nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(dwFlow);
                // Resetting to zero makes a later call return without closing the same handle
                // twice.
                dwFlow = IntPtr.Zero;
            }
        }
    }
}
