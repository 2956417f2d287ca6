using System;
using System.Net.Sockets;

namespace fi230D
{
	internal sealed class QosHelper
	{
		/// <summary>
		/// Called to update the handle if QOS is being used.
		/// </summary>
		public static void UpdateQos(Socket socket, Socket acceptedSocket, ref IntPtr qosHandle, short priority, ref Int32 flowId, Int32 trafficType)
		{
			// Priority 0 together with traffic type 0 means no quality-of-service was requested,
			// so the socket is left untouched; a non-zero value in either one applies the
			// settings.
			bool qosNotUsed = (priority == 0 &&  trafficType == 0);
			if(!qosNotUsed)
			{
				nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, acceptedSocket, null, ref qosHandle, priority, ref flowId, trafficType);
			}
		}
		/// <summary>
		/// Called to close the handle if it has been opened through UpdateQOS
		/// </summary>
		public static void CloseQosHandle(ref IntPtr qosHandle)
		{
			bool isOpen = (qosHandle != IntPtr.Zero);
			if(isOpen)
			{
				nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the handle keeps a second call from closing it again.
				qosHandle = System.IntPtr.Zero;
			}
		}
	}
}
