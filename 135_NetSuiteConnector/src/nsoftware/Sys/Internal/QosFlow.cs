using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace nsoftware.Sys.Internal {
	// Private class to support QOS
	internal sealed class QosFlow {
		// Adds or removes a QOS flow associated with a specified socket and source and destination addresses.
		public static void UpdateFlow(Socket socket, Socket remotetsocket, ref IntPtr phFlow, Int16 wDSCPValue, ref Int32 pFlowID, Int32 dwFlags) {
			// When both values are zero, phFlow and pFlowID are left exactly as the caller passed
			// them.
			if (!(wDSCPValue == 0 && dwFlags == 0)) // if the user has not configured anything, there is no need to call this
				NSSystem.UpdateQOS(socket, remotetsocket, null, ref phFlow, wDSCPValue, ref pFlowID, dwFlags);
		}

		// Closes and deletes the QOS flow.
		public static void CloseFlow(ref IntPtr phFlow) {
			if (phFlow != IntPtr.Zero) { // no flow was created, so there is nothing to close
				NSSystem.QOSCloseHandle(phFlow);
				// Resetting the handle makes a second CloseFlow call do nothing, so the same
				// handle is never closed twice.
				phFlow = IntPtr.Zero;
			}
		}
	}
}
