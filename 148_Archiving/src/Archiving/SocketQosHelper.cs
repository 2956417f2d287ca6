/*
 * Applies QoS traffic settings to a socket pair unless both type and rate are zero, and closes a
 * held QoS handle once, then zeroes it.
 */
using System;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using nsoftware.Sys.Internal.Public;

namespace Archiving
{
	internal sealed class SocketQosHelper
	{
		public static void ApplyQos(Socket socket, Socket secondarySocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flowRate)
		{
			// With both zero, handle and flow id stay unchanged.
			bool flag = trafficType == 0 && flowRate == 0;
			if (!flag)
			{
				NSSystem.UpdateQOS(socket, secondarySocket, null, ref qosHandle, trafficType, ref flowId, flowRate);
			}
		}

		public static void CloseQosHandle(ref IntPtr qosHandle)
		{
			bool flag = qosHandle != IntPtr.Zero;
			if (flag)
			{
				NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing makes a repeat close do nothing.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
