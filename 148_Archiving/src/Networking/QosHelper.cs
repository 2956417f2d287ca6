using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace Networking
{
	sealed class QosHelper
	{
		public static void UpdateQos(Socket socket, Socket otherSocket, ref IntPtr qosHandle, 
			short trafficType, ref int flowId, int flags)
		{
			// With both trafficType and flags zero, no QoS update is made and qosHandle and flowId
			// stay as they were.
			bool skip = trafficType == 0 && flags == 0;
			
			if (!skip)
			{
				NSSystem.UpdateQOS(socket, otherSocket, null, ref qosHandle, trafficType, ref flowId, flags);
			}
		}
		
		public static void CloseQosHandle(ref IntPtr qosHandle) 
		{
			bool isEmpty = qosHandle == IntPtr.Zero;
			
			if (!isEmpty)
			{
				NSSystem.QOSCloseHandle(qosHandle);
				// Resetting to zero makes a second close call do nothing instead of closing the
				// same handle again.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
