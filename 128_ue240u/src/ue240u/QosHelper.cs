/*
 * Forwards QoS updates for a socket pair to NSSystem only when a DSCP value is set, and closes the
 * shared QoS handle, zeroing it.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace ue240u
{
	internal sealed class QosHelper
	{
		public static void UpdateQos(Socket s1, Socket s2, ref IntPtr QOSHandle, short DSCP, ref int FlowID, int DSCPInFlowID)
		{
			// With both values zero, the handle and FlowID stay untouched.
			if (DSCP != 0 || DSCPInFlowID != 0)
				NSSystem.UpdateQOS(s1, s2, null, ref QOSHandle, DSCP, ref FlowID, DSCPInFlowID);
		}
		public static void CloseQos(ref IntPtr QOSHandle)
		{
			if (QOSHandle != IntPtr.Zero)
			{
				NSSystem.QOSCloseHandle(QOSHandle);
				// Zeroing the handle turns a repeated CloseQos into a no-op.
				QOSHandle = IntPtr.Zero;
			}
		}
	}
}
