namespace ODBCm.Net {
	internal sealed class QosHelper
	{
		public static void CloseQosHandle(ref nint handle)
		{
			// Only a nonzero handle is closed; a zero handle is left alone.
			bool isEmpty = !(handle != System.IntPtr.Zero);
			if (!isEmpty)
			{
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(handle);
				// Zeroing the caller's handle makes a repeated close do nothing.
				handle = System.IntPtr.Zero;
			}
		}

		public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket remoteSocket, ref nint handle, short trafficType, ref int flowId, int rate)
		{
			// When trafficType and rate are both 0, no call is made, so handle and flowId stay
			// unchanged.
			bool nothingToApply = trafficType == 0 && rate == 0;
			if (!nothingToApply)
			{
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, remoteSocket, null, ref handle, trafficType, ref flowId, rate);
			}
		}
	}
}
