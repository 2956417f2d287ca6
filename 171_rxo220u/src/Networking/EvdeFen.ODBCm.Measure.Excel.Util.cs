/*
 * Wraps NSSystem QoS calls: flows are updated only when priority or flags are nonzero, and handles
 * are closed once, then zeroed.
 */
using System;
using System.Data.Common;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using nsoftware.Sys.Internal.Public;

namespace Networking {
internal sealed class QosHelper {
	public static void UpdateQos(Socket socket, Socket peer, ref IntPtr handle, short priority, ref int flowId, int flags) {
		// Both zero skips the call, leaving handle and flowId unchanged.
		bool skip = (priority == 0 && flags == 0);
		// qos
		if (!skip) {
			NSSystem.UpdateQOS(socket, peer, null, ref handle, priority, ref flowId, flags);
		}
	}
	public static void CloseQosHandle(ref IntPtr handle) {
		bool open = (handle != IntPtr.Zero);
		// qos
		if (open) {
			NSSystem.QOSCloseHandle(handle);
			// A second close then does nothing.
			handle = IntPtr.Zero;
		}
	}
}
}
