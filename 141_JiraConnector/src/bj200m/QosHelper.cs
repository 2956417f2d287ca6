/*
 * Forwards QOS updates to NSSystem, skipping them when priority and rate are both zero, and closes
 * a QOS handle at most once by zeroing it after release.
 */
namespace bj200m {
	using System;

	internal sealed class QosHelper {
		// Call NSSystem.UpdateQOS with some existing connection/handle and parameters.
		public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket otherSocket, ref IntPtr handle, short priority, ref int flowId, int rate) {
			// Either value being nonzero, e.g. priority 0 with rate 100, still forwards the
			// update.
			bool skip = (((priority == 0))  &&  ((rate == 0)));
			if (!skip) {
				global::nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, otherSocket, null, ref handle, priority, ref flowId, rate);
			}
		}

		public static void CloseQosHandle(ref IntPtr handle) {
			bool isClosed = !(handle != System.IntPtr.Zero);
			if (!isClosed) {
				global::nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(handle);
				// Resetting to zero makes later calls skip the close.
				handle = System.IntPtr.Zero;
			}
		}
	}
}
