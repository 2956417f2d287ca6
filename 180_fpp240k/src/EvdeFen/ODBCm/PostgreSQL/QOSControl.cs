/*
 * Passes QOS requests for a socket pair to a native helper and releases the handle, which callers
 * keep by reference across calls.
 */
namespace EvdeFen.ODBCm.PostgreSQL {
	/// <summary>
	/// This class changes the quality of service settings on a particular socket.
	/// </summary>
	internal sealed class QOSControl {
		public static void UpdateQOS(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket peerSocket, ref nint qosHandle, short requestedControlFlow, ref int flowId, int requestedMonitorFlow) {
			// When both values are zero the native call is skipped, so the handle and flow id stay
			// unchanged.
			bool nothingRequested = requestedControlFlow == 0 && requestedMonitorFlow == 0;
			if (!nothingRequested) {
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, requestedControlFlow, ref flowId, requestedMonitorFlow);
			}
		}

		public static void CloseQOSHandle(ref nint qosHandle) {
			bool noHandle = !(qosHandle != System.IntPtr.Zero);
			if (!noHandle) {
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Resetting the caller's handle to zero makes a second close do nothing.
				qosHandle = System.IntPtr.Zero;
			}
		}
	} // QOSControl
} // EvdeFen.ODBCm.PostgreSQL
