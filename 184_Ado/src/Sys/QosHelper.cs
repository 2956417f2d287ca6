/*
 * Wraps NSSystem quality-of-service calls for sockets, skipping the update when priority and DSCP
 * are both zero, and closing a handle at most once.
 */
namespace Sys
{
	using System;
	using System.Net.Sockets;
	using nsoftware.Sys.Internal.Public;
	
	internal sealed class QosHelper
	{
		public static void UpdateQos(Socket socket, Socket secondarySocket, ref IntPtr qosHandle, short qosPriority, ref int qosFlowId, int qosDscp) 
		{
			if (qosPriority != 0 || qosDscp != 0)
				NSSystem.UpdateQOS(socket, secondarySocket, null, ref qosHandle, qosPriority, ref qosFlowId, qosDscp);
		}
		
		public static void CloseQosHandle(ref IntPtr handle)
		{
			if (handle != IntPtr.Zero)
			{
				NSSystem.QOSCloseHandle(handle);
				// Clearing the caller's handle through ref makes any later call do nothing.
				handle = IntPtr.Zero;
			}
		}
	}
}
