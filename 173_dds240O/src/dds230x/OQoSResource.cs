/*
 * Forwards socket QoS updates to NSSystem only when an operation or template flag is nonzero, and
 * releases a nonzero QoS handle.
 */
using System;
namespace dds230x {
    internal sealed class OQoSResource {
	public static void ConfigureQOS(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket socket2, ref nint qos, short op, ref int errorCode, int qosTemplateFlag) {
		if (op != 0 || qosTemplateFlag != 0) {
			nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, socket2, null, ref qos, op, ref errorCode, qosTemplateFlag);
		}
	}
	public static void CloseQOSHandle(ref nint qos) {
		if (qos != IntPtr.Zero) {
			nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qos);
			// Zeroing the handle makes a repeated call skip the close.
			qos = IntPtr.Zero;
		}
	}
	}
}
