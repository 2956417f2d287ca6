/*
 * Update passes a caller-held QOS handle and flow id by reference to the native update, and Close
 * releases that handle and resets it to zero so repeated Close calls do nothing.
 */
using System;
using System.Net;
using System.Net.Sockets;

using nsoftware.Sys.Internal.Public;

using renreVex;

namespace renreVex {
	// an internal class with a few of the basic QOS methods
	sealed class Qos {

		public static void Update(Socket socket, Socket boundSocket, ref IntPtr handle, short trafficType, ref int flowId, int dscpValue) {
			// When both the traffic type and the DSCP value are zero, no native call is made and
			// the handle stays as it was.
			if (trafficType != 0 || dscpValue != 0) {
				NSSystem.UpdateQOS(socket, boundSocket, null, ref handle, trafficType, ref flowId, dscpValue);
			}
		}

		public static void Close(ref IntPtr handle) {
			if (handle != IntPtr.Zero) {
				NSSystem.QOSCloseHandle(handle);
				handle = IntPtr.Zero;
			}
		}
	}
}
