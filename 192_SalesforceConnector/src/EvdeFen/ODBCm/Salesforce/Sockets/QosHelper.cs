using System;
using nsoftware.Sys.Internal.Public;
using System.Net.Sockets;

namespace EvdeFen.ODBCm.Salesforce.Sockets {
    internal sealed class QosHelper {

		public static void UpdateQos( Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int trafficValue ) {
			// The native call is skipped only when traffic type and value are both zero; either
			// one being nonzero is enough to apply settings.
			bool nothingToSet = trafficType == 0 && trafficValue == 0;
			if ( !nothingToSet ) {
				// The handle and flow id go by ref, so values set here reach the caller for later
				// updates and CloseQosHandle.
				NSSystem.UpdateQOS( socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, trafficValue );
			}
		}

		public static void CloseQosHandle( ref IntPtr qosHandle ) {
			bool isEmpty = !( qosHandle != IntPtr.Zero );
			if ( !isEmpty ) {
				NSSystem.QOSCloseHandle( qosHandle );
				// Zeroing the handle turns a repeated close into a no-op.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
