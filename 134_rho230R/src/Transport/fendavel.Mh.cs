/*
 * Applies and releases socket quality-of-service settings through NSSystem, keeping the handle in
 * the caller's qosHandle variable.
 */
namespace Transport
{
	internal sealed class QosHelper
	{
		public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket boundSocket, ref nint qosHandle, short trafficType, ref int flowId, int rate)
		{
			// With traffic type and rate both zero, the call is skipped and qosHandle and flowId
			// stay unchanged.
			bool nothingToApply = trafficType == 0 && rate == 0;
			if (!nothingToApply)
			{
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, boundSocket, null, ref qosHandle, trafficType, ref flowId, rate);
			}
		}
		public static void CloseQosHandle(ref nint qosHandle)
		{
			bool noHandle = !(qosHandle != System.IntPtr.Zero);
			if (!noHandle)
			{
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the handle makes a second close do nothing.
				qosHandle = System.IntPtr.Zero;
			}
		}
	}
}
