using System;
using System.Data.Odbc;
using System.ComponentModel.Design;


namespace DataProvider{
	using Socket = System.Net.Sockets.Socket;

	/// <summary>
	/// Provides a set of static methods for applying and releasing QoS settings on a Socket.
	/// </summary>
	internal sealed class QosHelper {
		/// <summary>
		/// Skips the call only when both flowId and dscp are zero; a nonzero value in either one
		/// applies QoS, and qosHandle and filterId may be updated through ref.
		/// </summary>
		public static void ApplyQos(Socket socket, Socket peerSocket, ref nint qosHandle, short flowId, ref int filterId, int dscp) {
			bool noQos = flowId == 0 && dscp == 0;
			if (!noQos) {
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, flowId, ref filterId, dscp);
			}
		}
		
		public static void CloseQosHandle(ref nint qosHandle) {
			bool isClosed = !(qosHandle != System.IntPtr.Zero);
			if (!isClosed) {
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Resetting to zero makes a repeated call a no-op instead of closing the same
				// handle twice.
				qosHandle = System.IntPtr.Zero;
			}
		}
	}

}
