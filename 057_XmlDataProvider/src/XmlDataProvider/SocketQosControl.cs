/*
 * Guards two socket QoS calls: settings reach NSSystem.UpdateQOS only if qos or trafficValue is
 * nonzero, and a QoS handle is closed only when set.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security;

namespace XmlDataProvider {
	using NSSystem = nsoftware.Sys.Internal.Public.NSSystem;

	internal sealed class SocketQosControl {
		public static void ApplyQos( Socket socket, Socket boundSocket, ref IntPtr pQOS, short qos, ref int errout, int trafficValue ) {
			if (qos != 0 || trafficValue != 0) {
				NSSystem.UpdateQOS( socket, boundSocket, null, ref pQOS, qos, ref errout, trafficValue );
			}
		}

		public static void ReleaseQosHandle( ref IntPtr cQOS ) {
			if (cQOS != IntPtr.Zero) {
				NSSystem.QOSCloseHandle( cQOS );
				// Clearing the handle turns a repeat call into a no-op, so it is not closed twice.
				cQOS = IntPtr.Zero;
			}
		}
	}
}
