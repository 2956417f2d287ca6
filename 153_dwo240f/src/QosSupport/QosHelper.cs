/*
 * Updates socket QoS through an external system call only when a priority or traffic type is
 * requested, and closes a held QoS handle at most once.
 */
namespace QosSupport {
	internal sealed class QosHelper {
		public static void UpdateQos( System.Net.Sockets.Socket socket, System.Net.Sockets.Socket otherSocket, ref nint qosHandle, short priority, ref int flowId, int trafficType ) {
			// Both values zero means no QoS change, so the call is skipped.
			bool nothingRequested = priority == 0 && trafficType == 0;
			if ( !nothingRequested ) {
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS( socket, otherSocket, (System.Net.EndPoint)null, ref qosHandle, priority, ref flowId, trafficType );
			}
		}
		public static void CloseQosHandle( ref nint qosHandle ) {
			bool noHandle = !( qosHandle != System.IntPtr.Zero );
			if ( !noHandle ) {
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle( qosHandle );
				// Resetting the handle to zero makes any later call a no-op.
				qosHandle = System.IntPtr.Zero;
			}
		}
	}
}
