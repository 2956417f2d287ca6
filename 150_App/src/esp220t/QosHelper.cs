/*
 * Forwards QoS updates and handle closing to NSSystem, skipping the update when priority and
 * traffic type are both zero, and skipping the close when no handle is held.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace esp220t
{
	internal sealed class QosHelper
	{
		public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket boundSocket, ref System.IntPtr qosHandle, short priority, ref int flowId, int trafficType)
		{
			bool nothingToSet = priority == 0 && trafficType == 0;
			if (!nothingToSet) {
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, boundSocket, null, ref qosHandle, priority, ref flowId, trafficType);
			}
		}
		public static void CloseQosHandle(ref System.IntPtr qosHandle)
		{
			bool noHandle = !(qosHandle != System.IntPtr.Zero);
			if (!noHandle) {
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Clearing the handle makes a repeated call do nothing, so the same handle is
				// never closed twice.
				qosHandle = System.IntPtr.Zero;
			}
		}
	}
}
