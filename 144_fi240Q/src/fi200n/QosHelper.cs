using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace fi200n {
	/// <summary>
	/// Static helper; callers own the flow handle and flow id, which are passed by ref so the
	/// native calls can set or clear them.
	/// </summary>
	internal sealed class QosHelper {
		// Updates the QOS policies for the given sockets.
		public static void UpdateQos(Socket socket, Socket remoteSocket, ref IntPtr flowHandle, short priority, ref int flowId, int trafficType) {
			// With both priority and traffic type zero, no QOS call is made and the handle and
			// flow id keep their values.
			if(priority != 0 || trafficType != 0)
				NSSystem.UpdateQOS(socket, remoteSocket, null, ref flowHandle, priority, ref flowId, trafficType);
		}

		// Closes the QOS flow handle if it exists.
		public static void CloseQosHandle(ref IntPtr flowHandle) {
			if(flowHandle != IntPtr.Zero) {
				NSSystem.QOSCloseHandle(flowHandle);
				// Resetting to zero makes repeat calls harmless, so the handle is never closed
				// twice.
				flowHandle = IntPtr.Zero;
			}
		}
  }
}
