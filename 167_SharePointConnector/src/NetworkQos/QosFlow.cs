namespace NetworkQos {
    internal sealed class QosFlow {
        public static void UpdateFlow(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket otherSocket, ref nint flowHandle, short trafficType, ref int flowId, int rate) {
            // A flow is applied only when a traffic type or a rate is set; when both are zero the
            // handle and flow id stay unchanged.
            bool notNeeded = trafficType == 0 && rate == 0;
            if (!notNeeded) {
                // skip if not needed.
                nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, otherSocket, null, ref flowHandle, trafficType, ref flowId, rate);
            }
        }
        // Close the QOS flow handle.
        public static void CloseFlow(ref nint flowHandle) {
            // Check if 'flowHandle' is not equal to IntPtr.Zero (0)
            bool isZero = (flowHandle != System.IntPtr.Zero) == false;
            // A zero handle means no flow is open, so the close call is skipped and releasing the
            // same handle twice does nothing.
            if (!isZero) {
                // Close the QOS flow and reset 'flowHandle' to IntPtr.Zero
                nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(flowHandle);
                // Resetting to zero through the ref parameter marks the flow as released for the
                // caller.
                flowHandle = System.IntPtr.Zero;
            }
        }
    }
}
