/*
 * Wraps native socket QoS calls; callers keep the handle and flow id across update and close
 * calls.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;


namespace SocketQos 
{
	internal sealed class QosHelper 
	{
		public static void UpdateQos(Socket socket,Socket peerSocket,ref IntPtr qosHandle,short trafficType,ref int flowId,int flowRate)
		{
			if(!(trafficType == 0&&flowRate == 0))
				NSSystem.UpdateQOS(socket,peerSocket,null,ref qosHandle,trafficType,ref flowId,flowRate);
		}

		public static void CloseQosHandle(ref IntPtr qosHandle) 
		{
			if(!(qosHandle == IntPtr.Zero))
			{
				NSSystem.QOSCloseHandle(qosHandle);
				// Resetting to zero makes a repeated close a no-op.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
