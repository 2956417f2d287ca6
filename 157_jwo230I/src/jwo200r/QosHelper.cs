/*
 * Passes socket QoS updates and handle closing to NSSystem, and skips an update when the traffic
 * type and QoS value are both zero.
 */
using System;

namespace jwo200r
{
	/// <summary>
	/// Applies and releases quality-of-service settings on sockets.
	/// </summary>
	internal sealed class QosHelper
	{
		public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket otherSocket, ref nint qosHandle, short trafficType, ref int flowId, int qosValue)
		{
			bool nothingToApply = trafficType == 0 && qosValue == 0;
			if (!nothingToApply) {
				// The handle and flow id are passed by reference, so any values the call writes
				// back reach the caller.
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, otherSocket, null, ref qosHandle, trafficType, ref flowId, qosValue);
			}
		}

		public static void CloseQosHandle(ref nint qosHandle)
		{
			bool noHandle = !(qosHandle != System.IntPtr.Zero);
			if (!noHandle) {
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Resetting the handle to zero makes a second close call do nothing.
				qosHandle = System.IntPtr.Zero;
			}
		}
	}
}
