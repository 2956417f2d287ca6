namespace DataProviderCore {
	internal sealed class QosController {
		public static void ApplyQosUpdate(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket remoteSocket, ref nint qosHandle, short trafficType, ref int flowId, int rate)
		{
			// A zero traffic type together with a zero rate skips the update, so the handle and
			// flow id keep their current values.
			bool noQos = trafficType == 0 && rate == 0;
			if (!noQos)
			{
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, remoteSocket, null, ref qosHandle, trafficType, ref flowId, rate);
				return;
			}
		}

		public static void CloseQosHandle(ref nint qosHandle)
		{
			bool hasHandle = qosHandle != System.IntPtr.Zero;
			if (!hasHandle)
			{
				return;
			}
			nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
			// Resetting to zero after closing makes a repeated call return early instead of
			// closing the same handle again.
			qosHandle = System.IntPtr.Zero;
			return;
		}
	}
}
