/*
 * Wraps QoS calls for a socket and its peer, passing the caller's handle and flow id by reference
 * so the call can update them.
 */
using System;
using System.Security.Cryptography;
using System.Net.Sockets;
using nsoftware.Sys.Internal;

#nullable enable annotations

namespace DynamoDbDriver {
internal sealed class QosHelper {
	public static void UpdateQos(Socket socket, Socket peerSocket, ref nint qosHandle, short trafficType, ref int flowId, int flags) {
		var nothingToSet = (trafficType == 0) && (flags == 0);

		if (!nothingToSet) {
			Public.NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, flags);
		}
	}
	public static void CloseQosHandle(ref nint qosHandle) {
		var isOpen = (qosHandle == (nint)0) == false;

		if (isOpen) {
			Public.NSSystem.QOSCloseHandle(qosHandle);
			// Zeroing the handle makes any later close call skip it.
			qosHandle = (nint)0;
		}
	}
}

} /* namespace DynamoDbDriver */
