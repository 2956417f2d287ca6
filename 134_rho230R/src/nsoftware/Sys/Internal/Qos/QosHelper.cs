/*
 * Calls NSSystem to update QoS on a socket pair only when a traffic type or rate is set, and
 * closes a QoS handle once, zeroing it after.
 */
using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace nsoftware.Sys.Internal.Qos
{
	internal sealed class  QosHelper
	{
		public static void UpdateQos(Socket socket, Socket otherSocket, ref nint qosHandle, short trafficType, ref int flowId, int rate)
		{
			// With both values zero the update is skipped, so qosHandle and flowId keep their
			// passed values.
			bool hasQos = trafficType != 0 || rate != 0;
			if (hasQos)
			{
				NSSystem.UpdateQOS(socket, otherSocket, null, ref qosHandle, trafficType, ref flowId, rate);
			}
    	}
	    public static void CloseHandle(ref IntPtr qosHandle)
	    {
		    bool isEmpty = !(qosHandle != IntPtr.Zero);
			if (!isEmpty)
			{
				NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing makes a second CloseHandle call do nothing.
				qosHandle = IntPtr.Zero;
			}
    	}
	}
}
