/*
 * Applies priority and rate settings to a socket connection through a shared handle that later
 * calls reuse and ReleaseQosHandle closes.
 */
using System;
using System.Net.Sockets;

using nsoftware.Sys.Internal.Public;

namespace App.Records {
	/// <summary>
	///  The class sets Quality of Service of a connection.
	/// </summary>
	internal sealed class QosSocketManager {
		public static void ApplyQos(Socket socket, Socket remoteSocket, ref IntPtr qosHandle, short priority, ref int flowId, int rate) {
			var skip = false;
			// Only when both values are zero is the update skipped, leaving qosHandle and flowId
			// untouched; priority 0 with rate 5 still updates.
			skip = (((priority == 0) && (rate == 0)));
			if ((!skip)) {
				NSSystem.UpdateQOS(socket, remoteSocket, null, ref qosHandle, priority, ref flowId, rate);
			}
		}
		public static void ReleaseQosHandle(ref IntPtr qosHandle) {
			var hasHandle = false;
			hasHandle = ((qosHandle != IntPtr.Zero));
			if ((hasHandle)) {
				NSSystem.QOSCloseHandle(qosHandle);
				// Zeroing the handle makes a repeated release call do nothing instead of closing
				// it twice.
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
